/*
 * Parses MIB files with SharpSnmpLib and turns them into name/OID lookups for one loader instance.
 * Parsed modules are kept in static caches keyed by file path and module name, which every
 * instance shares until ClearCaches runs. Modules with the same name are merged into the first one
 * cached. The constructor passes the paths to Omission.OmitMibFiles_Load, may clear the caches,
 * and then runs LoadMIBs. LoadMIBs parses the uncached files, then fills this instance's session
 * maps for every path. Errors are gathered per path, and GetOidNameFromMib converts a numeric OID
 * to dotted names using the session map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Mib;
using System.Windows.Forms;

namespace LANLANIA
{
    class MibLoader
    {
        /// <summary>
        /// Turns on the unclosed-quote check in LoadMIBs; the constructor sets it back to false, so
        /// it applies to one load only.
        /// </summary>
        public static   bool testChecker = false;
        /// <summary>
        /// Holds only the names from PreDefineOidNames, so GetOidNameFromMib can tell built-in
        /// names from names a MIB defined.
        /// </summary>
        static Dictionary<string, string> oid_name_default = new Dictionary<string, string>() ;
        public static Dictionary<string, string> oid_name_cache = new Dictionary<string, string>();
        public static Dictionary<string, string> name_oid_cache = new Dictionary<string, string>();
        public static Dictionary<string, IModule> modname_module_cache = new Dictionary<string, IModule>();
        /// <summary>
        /// A path present here is never parsed again; its value lists the module names that file
        /// produced.
        /// </summary>
        public static Dictionary<string, List<string>> path_modname_cache = new Dictionary<string, List<string>>();
        public static Dictionary<string, Dictionary<string, string>> path_oids_checker = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Keyed by numeric OID, taken from name_oid_session, for the table columns of the loaded
        /// modules.
        /// </summary>
        public Dictionary<string, bool> loadedOids_session = new Dictionary<string, bool>();
        public Dictionary<string, string> oid_name_session = new Dictionary<string, string>();
        public Dictionary<string, string> name_oid_session = new Dictionary<string, string>();
        public Dictionary<string, IModule> modname_module_session = new Dictionary<string, IModule>();
        /// <summary>
        /// Keyed by MIB path; general failures in LoadMIBs are stored under the empty string.
        /// </summary>
        public Dictionary<string, List<string>> lstErrors = new Dictionary<string, List<string>>();
        public List<string> pathMibs;
        /// <summary>
        /// Caches are cleared before LoadMIBs so a reload parses every file again; an empty path
        /// list skips loading.
        /// </summary>
        public MibLoader(List<string> pathMibs, bool clearCaches )
        {
            LANLANIA.Omission.OmitMibFiles_Load(pathMibs);
            this.pathMibs = pathMibs;


            if (clearCaches) ClearCaches();
            if (pathMibs.Count>0) LoadMIBs();
            testChecker = false;
        }
        public MibLoader(List<string> pathMibs)
            : this(pathMibs, false)
        {

        }


        /// <summary>
        /// Leaves oid_name_default and every instance's session maps untouched.
        /// </summary>
        public static void ClearCaches()
        {
            oid_name_cache.Clear();
            name_oid_cache.Clear();
            modname_module_cache.Clear();
            path_modname_cache.Clear();
            path_oids_checker.Clear();
        }
        public void ClearSession()
        {
            loadedOids_session.Clear();
            modname_module_session.Clear();
            name_oid_session.Clear();
            oid_name_session.Clear();
        }

        /// <summary>
        /// Runs in two phases: first it parses and caches files not yet cached, then it builds
        /// session data for every requested path, including cached ones.
        /// </summary>
        void LoadMIBs() 
        {
            List<string> aPath = new List<string>(pathMibs);
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = aPath.Count-1; i >= 0; i--)
            {
                if (path_modname_cache.ContainsKey(aPath[i]))
                {
                    aPath.RemoveAt(i); //sacar de la lista los que ya estan en cache
                }
            } 


            try
            {
                for (int i = 0; i < aPath.Count; i++ ) //cargar todos los mibs
                {
                    Parser parser = new Parser();
                    {
                        List<string> lstText = new List<string>();
                        // Each file gets a new Parser and is parsed on its own.
                        lstText.Add(aPath[i]); //un archivo mib - debe cargarse independientemente pq si hay dependencias da error. Cuando vengan de TreeView se añaden todos juntos
                        IEnumerable<MibException> enuMibException;
                        List<IModule> list = null;
                        try
                        {
                            // Errors reported by the parser and exceptions thrown by it are both
                            // recorded under this path; either one makes the check below skip
                            // caching.
                            list = (List<IModule>)parser.ParseToModules(lstText, out enuMibException); // error rising due to mib problems
                            List<MibException> lstMibExceptions = (List<MibException>)enuMibException;
                            foreach (MibException e in lstMibExceptions)
                            {
                                string err = string.Format(LANLANIA.Properties.Resources.STR_MIB_ERR_PARSING, lstText[0], "") + Environment.NewLine + e.ToString();
                                AddErrorToList(aPath[i], err);
                                Trace.TraceWarning(err + e.StackTrace + Environment.NewLine + e.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            string err = string.Format(LANLANIA.Properties.Resources.STR_MIB_ERR_PARSING, lstText[0], "") + Environment.NewLine + e.Message;
                            AddErrorToList(aPath[i], err);
                             Trace.TraceWarning(err + e.StackTrace + Environment.NewLine + e.ToString());
                        }

                        // When ExtractOidsFromMib returns true, an unclosed-quotes error is added,
                        // which also keeps the file out of the cache.
                        if (testChecker) 
                            if (MibLoaderChecker.ExtractOidsFromMib(aPath[i], path_oids_checker))
                            AddErrorToList(aPath[i], "### Unclosed quotes. " + aPath[i]);

                        // A file with errors is not added to path_modname_cache, so a later load
                        // will try to parse it again.
                        if (lstErrors.ContainsKey(aPath[i])) //problemas
                        {
                            continue;
                        }
                        if (!(path_modname_cache.ContainsKey(aPath[i]) && path_modname_cache[aPath[i]] != null))
                            path_modname_cache[aPath[i]] = new List<string>();

                        Hashtable hListEntityNames = new Hashtable();
                        foreach (Lextm.SharpSnmpLib.IModule mod in list)
                        {
                            
                            // The first module with a given name becomes the cache entry; later
                            // modules with that name are merged into it rather than replacing it.
                            if (!modname_module_cache.ContainsKey(mod.Name)) //la 1ª vez crea cache
                            {
                                modname_module_cache[mod.Name] = mod;
                            }
                            else
                            {
                                //se mezclan distintas mibs cuando tienen el mismo nombre de modem ( 2 o mas moules con el mismo nombre)
                                MibModule mm1 = (MibModule)modname_module_cache[mod.Name]; 
                                hListEntityNames.Clear();
                                // Maps each entity name in the cached module, as it was before
                                // this merge, to its parent.
                                foreach (IEntity ppp in mm1.Entities) hListEntityNames[ppp.Name]= ppp.Parent; 

                                bool existsAnNewEntity = false;
                                // Names not yet present are appended directly; a name already
                                // present under a different parent is marked for renaming in the
                                // next pass.
                                foreach (IEntity ppp in mod.Entities) if (!hListEntityNames.ContainsKey(ppp.Name))  //no in mudles volcados
                                    {
                                        existsAnNewEntity = true;
                                        mm1.EntityAdd(ppp);
                                    }
                                    else if ((string)hListEntityNames[ppp.Name] != ppp.Parent) existsAnNewEntity = true; // to be renamed below

                                if (existsAnNewEntity)
                                {
                                    existsAnNewEntity = false;
                                    foreach (IEntity ppp in mod.Entities)
                                    {
                                        // Entities appended just above are not in the map, so the
                                        // null check skips them. For example, "ifEntry" cached
                                        // under "ifTable" and arriving under "xTable" becomes
                                        // "ifEntry[0]". If "ifEntry[0]" is already a cached name,
                                        // it becomes "ifEntry[1]", and so on.
                                        if (hListEntityNames[ppp.Name] != null && (string)hListEntityNames[ppp.Name] != ppp.Parent) // si es null ya se duplico antes
                                        {
                                            // The loop ends because the map holds a finite number
                                            // of names.
                                            for (int g = 0; ; g++)
                                            {
                                                string sname = ppp.Name + "[" + g.ToString() + "]";//renombrar los q estan en conflicto dejando el original con su nombre, ya volcado
                                                if (!hListEntityNames.Contains(sname))
                                                {
                                                    ppp.Name = sname;
                                                    break;
                                                }
                                            }
                                            // anexar el parametro al cache conflictivo de los nuevos duplicados
                                            mm1.EntityAdd(ppp);
                                        }
                                    }
                                }
                                hListEntityNames.Clear();
                                // The same table is reused as a set, so only dependents the cached
                                // module lacks are appended.
                                foreach (string s2 in mm1.Dependents) hListEntityNames[s2]=0;
                                foreach (string s2 in mod.Dependents) if (!hListEntityNames.ContainsKey(s2)) mm1.DependentAdd(s2); //anexar solo los dependientes que aun no estan
                            }
                            // The name is recorded even after a merge, so the path resolves to the
                            // merged cache entry.
                            path_modname_cache[aPath[i]].Add(mod.Name);
                        }

                    }

                }

                // The built-in names are written after parsing and before the module handlers run.
                PreDefineOidNames();

                // Iterates the full pathMibs list rather than aPath, so paths served from cache
                // still fill this instance's session.
                for (int i = 0; i < pathMibs.Count; i++)
                {
                    if (lstErrors.ContainsKey(pathMibs[i])) continue; //con errores


                    //select path (if there are many modules), if Oid names were already load, recover it from session
                    List<string> lstModules = new List<string>();
                    if (path_modname_cache.ContainsKey(pathMibs[i])) lstModules = path_modname_cache[pathMibs[i]]; 
                    else  System.Diagnostics.Trace.TraceWarning("?? path not found in the cache: " + pathMibs[i]);


                    //recuperar primero los modulos del cache y ponerlos como session (necesario q eel treeview traque los mib ya cargados)
                    List<IModule> lstTreeModules = new List<IModule>();
                    foreach (string s in lstModules)  
                    {
                       
                        if (modname_module_cache.ContainsKey(s))
                        {
                            lstTreeModules.Add(modname_module_cache[s]);
                            // Copying cached modules into the session lets a new instance see
                            // modules that an earlier loader parsed.
                            modname_module_session[s] = modname_module_cache[s];
                        }
                        else System.Diagnostics.Trace.TraceWarning("?? module name not found in the cache: " + s);
                    }
                    if (lstTreeModules.Count == 0) continue;


                    //define oid names - first try       
                    foreach (Lextm.SharpSnmpLib.IModule mod in lstTreeModules) //normalmente cada mib solo contiene un módulo
                    {
                        // The handler's constructor does the work; when one module fails, the
                        // remaining modules of this path are skipped.
                        MibLoaderModuleHandler m = new MibLoaderModuleHandler(this, pathMibs[i], mod.Name);
                        if (!m.success) break;
                    }

                    //save session 
                    foreach (Lextm.SharpSnmpLib.IModule mod2 in lstTreeModules)
                        foreach (ObjectType o in mod2.Objects)
                        {
                            // Only table columns are marked as loaded.
                            if (!o.isColumnOfTable) continue; //solo los columns of table (son los q apareceran en grid)

                            if (name_oid_session.ContainsKey(o.Name))
                            {
                                // A column counts as loaded only if its name already resolved to
                                // an OID in this session.
                                loadedOids_session[name_oid_session[o.Name]] = true;
                            }
                        }
                }
            


            }
            catch (Exception ex)
            {
                string err = string.Format(LANLANIA.Properties.Resources.STR_MIB_ERR_GENERAL, ex.Message);
                AddErrorToList("", err);
                Trace.TraceError(Program.MethodName() + err + ex.StackTrace);
            }
        }

        /// <summary>
        /// Flattens the messages of every path into one list.
        /// </summary>
        public List<string> GetErrorList()
        {
            List<string> errors = new List<string>();
            foreach (var v in lstErrors.Values) 
            {
                errors.AddRange(v);
            }
            return errors;
        }

        /// <summary>
        /// Creates the per-path list on the first error; later errors for that path are appended to
        /// the same list.
        /// </summary>
        public void AddErrorToList(string pathMib, string serr)
        {
            List<string> lstErr = new List<string>();
            if (lstErrors.ContainsKey(pathMib))
                lstErr = lstErrors[pathMib];
            else
                lstErrors[pathMib] = lstErr;
            if (lstErr == null) lstErr = new List<string>();
            lstErr.Add(serr);
            Trace.TraceWarning(pathMib + ":" + serr);
        }
        #region nombresOID
        //---------------------------------------------oids predefinidos por si q un modulo use su padre pero no haya definido el xml q los incluye
        void PreDefineOidNames()
        {
            // A module can refer to these top-level arcs without loading the MIB that defines
            // them.
            DefineOidName(".0", "ccitt");
            DefineOidName(".1", "iso");
            DefineOidName(".1.0", "std");
            DefineOidName(".1.3", "org");
            DefineOidName(".1.3.6", "dod");
            DefineOidName(".1.3.6.1", "internet");
            DefineOidName(".1.3.6.1.1", "directory");
            DefineOidName(".1.3.6.1.2", "mgmt");
            DefineOidName(".1.3.6.1.2.1", "mib-2");
            DefineOidName(".1.3.6.1.3", "experimental");
            DefineOidName(".1.3.6.1.4", "private");
            DefineOidName(".1.3.6.1.4.1", "enterprises");
            DefineOidName(".1.3.6.1.5", "security");
            DefineOidName(".1.3.6.1.6", "snmpV2");

        }

        /// <summary>
        /// Writes both directions into the session maps and the static caches, and also records the
        /// name as built-in.
        /// </summary>
        void DefineOidName(string soid, string mname)
        {
            name_oid_session[mname] = soid;
            oid_name_session[soid] = mname;
            name_oid_cache[mname] = soid;
            oid_name_cache[soid] = mname;
            oid_name_default[soid] = mname;

        }

        /// <summary>
        /// Builds a prefix one arc at a time and uses the session name for any prefix that has one,
        /// or the number otherwise. A leading dot in the input does not matter. Example:
        /// ".1.3.6.1.2.1.2" with "interfaces" defined for the full OID gives
        /// ".iso.org.dod.internet.mgmt.mib-2.interfaces".
        /// </summary>
        public  string GetOidNameFromMib(string numeric_oid)
        {
            string sname = "";
            string soid = "";
            string[] astr = numeric_oid.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            bool noHardcodedNames = true; // se mantiene si solo se han encontrado nombres predefinidos
            foreach (string ss in astr)
            {
                soid = soid + "." + ss;
                if (oid_name_session.ContainsKey(soid))
                {
                        sname = sname + "." + oid_name_session[soid] ;
                        if (!oid_name_default.ContainsKey(soid)) noHardcodedNames = false; // nombre propio de un mib
                }
                else sname = sname + "." + ss;
            }
            // Without a MIB-defined name, e.g. ".1.3.6.1.2.1.99", the partly named string is
            // dropped and the input comes back unchanged; an empty input also returns itself.
            if (noHardcodedNames) sname = numeric_oid; // solo nombres predefinidos: devolver el oid numerico
            return sname;
        }
        #endregion
    }
}
