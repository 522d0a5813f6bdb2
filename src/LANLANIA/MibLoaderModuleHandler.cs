/*
 * Turns the objects of a MIB module into numeric OIDs, and first those of every module it lists as
 * Dependents, taking the parsed modules from MibLoader's static module cache. The constructor
 * starts a depth-first walk in which each module is explored only after the modules it lists. Each
 * entity's parent is split into its nearest name and the trailing numbers. Its OID is built from
 * that name's cached OID and written to the static caches and to the given loader's session
 * dictionaries. Passes repeat while they still resolve entities, and those that never resolve go
 * to the loader's error list.
 */
using System;
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using System.Diagnostics;

namespace LANLANIA
{
    class MibLoaderModuleHandler
    {
        MibLoader mloader;
        string pathMib;

        /// <summary>
        /// Each module reached in the walk gets an entry. It is false while the module is being
        /// walked or when the module cache has no module of that name, and true once the module has
        /// been explored. The lookup at the start of the walk stops repeats and cycles.
        /// </summary>
        internal Dictionary<string, bool> handledModules = new Dictionary<string, bool>();
        internal bool success = false;

        internal MibLoaderModuleHandler(MibLoader mloader, string pathMib, string mod_name)
        {
            this.mloader = mloader;
            this.pathMib = pathMib;
            // The whole walk runs inside the constructor, so success and handledModules are final
            // as soon as the object exists.
            success = HandleModuleAndDependencies(mod_name);
        }
        /// <summary>
        /// Handle module by name and its dependants
        /// </summary>
        /// <param name="mod_name"></param>
        private bool HandleModuleAndDependencies(string mod_name)
        {
            bool success = true;

            if (handledModules.ContainsKey(mod_name))
            {
                return true;
            }
            // A name that the module cache lacks is recorded, but it counts as handled, so the
            // walk carries on without it.
            if (!MibLoader.modname_module_cache.ContainsKey(mod_name))
            {
                handledModules[mod_name] = false;
                return true;
            }
            // The module is marked before recursing, so a chain of Dependents that leads back to
            // it stops at the check above instead of recursing forever.
            handledModules[mod_name] = false;
            IModule module = MibLoader.modname_module_cache[mod_name];
            // handle dependencies if any
            foreach (string s in module.Dependents)
            {
                success = HandleModuleAndDependencies(s);
                if (!success) return false;
            }
            // Entities are explored after every listed module, so the parents they name from those
            // modules are already in the static name-to-OID cache.
            handledModules[mod_name] = true;
            ExploreMibModule(module);
            return success;
        }
        /// <summary>
        /// Repeated passes over all entities contained in module while the number of unresolved ones decreases;
        /// resolved entities are added to Snmp session library, the remaining ones are reported as errors
        /// </summary>
        /// <param name="module"></param>
        private void ExploreMibModule(IModule module)
        {
            List<IEntity> entities = new List<IEntity>(module.Entities);
            List<IEntity> rejected_entities = new List<IEntity>();
            string se;
            do
            {
                rejected_entities = ExploreMibModule(entities);
                // Another pass runs only while the unresolved count shrinks. For example, with 10
                // entities, 4 are left unresolved and those 4 are retried; if that pass again
                // leaves 4, the loop stops and the 4 are reported. A later pass helps when a
                // parent is defined further down the same module.
                if (rejected_entities.Count > 0 && rejected_entities.Count < entities.Count ) entities = rejected_entities;
                else 
                {
                    break;
                }
            } while (true);
            if (rejected_entities.Count > 0)
            {
                // The module's Dependents list is added to each message, naming where the missing
                // parent was looked for.
                string s = String.Join(",", new List<string>(module.Dependents).ToArray());
                foreach (IEntity t in rejected_entities)
                {
                    se = String.Format(pathMib + ": Module '" + module.Name + "': " + LANLANIA.Properties.Resources.STR_MIB_ERR_OID_NOT_FOUND, t.Name, t.Parent, s);
                    mloader.AddErrorToList(pathMib, se);
                }
            }
        }
        /// <summary>
        /// One pass over the entries: each resolved entry is added to Snmp session library
        /// </summary>
        /// <param name="entries"></param>
        /// <returns>entries that could not be resolved</returns>
        private List<IEntity> ExploreMibModule(IList<IEntity> entries)
        {
            List<IEntity> unresolved_entries = new List<IEntity>();
            bool success_session_add = true;
            foreach (IEntity enty in entries)
            {
                string en_parent = enty.Parent;
                string en_name = enty.Name;
                uint en_value = enty.Value;
                string numeralPartOfParent = "";
                // On return en_parent holds the nearest named ancestor, or is empty, and
                // numeralPartOfParent holds the numbers after it, each with a leading dot.
                DefineParentAndNumeralPart(ref en_parent, ref numeralPartOfParent);
                success_session_add = FillSessionsAndCachesByOids(en_parent, numeralPartOfParent, en_name, en_value);

                if (!success_session_add)
                {
                    // Unresolved entities keep their input order for the next pass.
                    unresolved_entries.Add(enty);
                }
            }

            return unresolved_entries;
        }
        /// <summary>
        /// Splits the parent to the last named part and the trailing numeric part (numeralPartOfParent).
        /// Named parts with a number in (...) are registered in the caches first.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="numeralPartOfParent"></param>
        private void DefineParentAndNumeralPart(ref string parent, ref string numeralPartOfParent)
        {
            //--------- special case 1 !  Masked parent enty scopes
            string p = parent;
            string[] s = p.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Bracketed segments are registered first. For 'internet.private(4).enterprises(1)',
            // 'private' is cached as internet's OID + '.4', then 'enterprises' as private's OID +
            // '.1'.
            if (parent.IndexOf('(') > -1)
            {
                for (int ip1 = 0; ip1 < s.Length; ip1++)
                {
                    string s1 = s[ip1];
                    int ind1 = s1.IndexOf('(');
                    if (ind1 > -1)
                    {
                        string s_numer = "";
                        string sa = "";
                        int ind2 = s1.IndexOf(')');
                        if (ind2 > -1 && ind2 > ind1)
                        {
                            // Walks left from the bracketed segment: numeric segments are put in
                            // front of sa, and the first name found becomes the parent passed to
                            // the registration.
                            for (int ip = ip1 - 1; ip >= 0; ip--)
                            {
                                string s2 = s[ip];
                                int iss;
                                if (int.TryParse(s2, out iss))
                                {
                                    s_numer = "";
                                    sa = "." + s2 + sa;
                                    continue;
                                }
                                else
                                {
                                    s_numer = s2;
                                    break;
                                }
                            }
                            // The '(n)' is stripped in place, so the next bracketed segment can
                            // use this name as its parent, and the trailing loop below sees a
                            // plain name.
                            s[ip1] = s1.Substring(0, ind1);
                            string si = s[ip1];
                            string s_exp = s1.Substring(ind1 + 1, ind2 - ind1 - 1).Trim();
                            uint num;
                            if (!uint.TryParse(s_exp, out num))
                            {
                                Trace.TraceWarning(pathMib + ": name=" + si + ": Warning handling special case 1: expression in (...) not numeric: " + s_exp);
                                // A non-numeric expression skips registration, but the segment has
                                // already been stripped to its name.
                                continue;
                            }
                            bool success = FillSessionsAndCachesByOids(s_numer, sa, si, num);
                            if (!success)
                            {
                                Trace.TraceWarning(pathMib + ": name=" + si + ": Error handling special case 1: error caches filling.");
                                continue;
                            }
                        }
                    }
                }
            }
            // Builds the result from the right end. 'enterprises.9.2' gives parent 'enterprises'
            // and '.9.2'. An all-numeric '1.3.6' gives parent '' and '.1.3.6'. With no segments,
            // both values stay as they came in.
            for (int ip = s.Length - 1; ip >= 0; ip--)
            {
                string s1 = s[ip];
                int ss;
                if (int.TryParse(s1, out ss))
                {
                    parent = "";
                    numeralPartOfParent = "." + s1 + numeralPartOfParent;
                    continue;
                }
                else
                {
                    parent = s1;
                    break;
                }
            }
        }
        /// <summary>
        /// Builds en_name's OID and records it through FillDicts. It returns false only when the
        /// parent is a name the static cache does not yet hold, or when the parent and the numbers
        /// are both empty; such entities are retried on a later pass.
        /// </summary>
        private bool FillSessionsAndCachesByOids(string en_parent, string numeralPartOfParent, string en_name, uint en_value)
        {
            bool result = true;

            // An entity named 'iso' is counted as resolved without being cached.
            if (en_name == "iso")
                return result;
            if (MibLoader.name_oid_cache.ContainsKey(en_parent))
            {
                // For example, a parent cached as '.1.2', numbers '.5' and value 7 give
                // '.1.2.5.7'. A name seen again overwrites its earlier OID. The caches are static,
                // so names resolved by earlier loaders also serve as parents here.
                MibLoader.name_oid_cache[en_name] = MibLoader.name_oid_cache[en_parent] + numeralPartOfParent + "." + en_value;
                FillDicts(en_name);
            }
            else
            {
                if (!(en_parent.Length == 0 && numeralPartOfParent.Length > 0))
                {
                    result = false;
                }
                else
                {
                    // With no named parent, the numbers are the absolute path: '.1.3' and value 6
                    // give '.1.3.6'.
                    MibLoader.name_oid_cache[en_name] = numeralPartOfParent + "." + en_value;
                    FillDicts(en_name);
                }
            }
            return result;
        }
        /// <summary>
        /// Заполняет сессионные словари и кэш имен по OID для указанного имени
        /// </summary>
        private void FillDicts(string en_name)
        {
            mloader.name_oid_session[en_name] = MibLoader.name_oid_cache[en_name];
            // false marks a single-name OID. Omission reads this flag to choose between a ".0" and
            // a ".*" suffix. A module met again as another file's dependency keeps its columns' true.
            if (!mloader.loadedOids_session.ContainsKey(mloader.name_oid_session[en_name]))
                mloader.loadedOids_session[mloader.name_oid_session[en_name]] = false;
            
            // Picks the display name for the OID. For 'abc[2]', 'abc' is used when the cache holds
            // 'abc' with the same OID; otherwise the full 'abc[2]' is kept.
            string i = en_name;
            int ind = i.IndexOf('[');
            if (ind > -1)
            {
                i = i.Remove(ind);
                if (!MibLoader.name_oid_cache.ContainsKey(i) || MibLoader.name_oid_cache[en_name] != MibLoader.name_oid_cache[i])
                {
                    i = en_name;
                }
            }
            // The reverse maps keep one name per OID, so a later entity with the same OID replaces
            // the earlier name.
            MibLoader.oid_name_cache[mloader.name_oid_session[en_name]] = i;
            mloader.oid_name_session[mloader.name_oid_session[en_name]] = i;
        }
    }
}
