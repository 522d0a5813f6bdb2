/*
 * Checks IPv4 address, range, subnet and endpoint text, and loads SNMP MIB module files into
 * name/OID lookup tables. ValidateEndpoint splits off an optional port and passes the host part to
 * ValidIP_Range, which accepts either a single subnet string or two dotted addresses sharing their
 * first three octets. MibLoader.LoadModules parses each not-yet-seen file into static caches
 * shared by all instances (GlobalModules, ModuleDependencies), merging modules that share a name.
 * It then imports every listed file's modules into the instance's own maps. Warnings are gathered
 * per file through AddWarning, and any warning recorded for a file keeps that file's modules out
 * of the caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

internal static partial class NetworkValidator
{
    /// <summary>
    /// Delegates to TryParseIpAddress and drops the parsed address, so both methods accept exactly
    /// the same strings.
    /// </summary>
    internal static bool IsIpAddress(string s)
    {
        IPAddress address = null;
        return NetworkValidator.TryParseIpAddress(s, out address);
    }

    internal static bool TryParseIpAddress(string s, out System.Net.IPAddress address)
    {
        // IPAddress.TryParse alone accepts shorthand such as "10.1", so the extra check demands
        // exactly four non-empty dot-separated parts; "10.1" parses but yields two parts and
        // fails, and addresses written without dots never pass.
        return IPAddress.TryParse(s, out address) && (s.Length > 0) && (s.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length == 4);
    }

    internal static ValidationResult ValidIP_Range(string value)
    {
        // Dashes and spaces both separate the ends, so "a - b" and "a-b" give the same two tokens;
        // an empty value gives zero tokens and falls through to InvalidIP.
        string[] strArray = value.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Exactly one token is treated as subnet text; any count other than one or two is rejected
        // as InvalidIP.
        if (strArray.Length != 1)
        {
            if (strArray.Length != 2)
            {
                return ValidationResult.InvalidIP;
            }
            else if (!(NetworkValidator.IsIpAddress(strArray[0]) && NetworkValidator.IsIpAddress(strArray[1])))
            {
                return ValidationResult.InvalidRange;
            }
            else
            {
                // Both ends passed IsIpAddress, so each split is known to yield four parts and
                // indexes 0 to 2 are in range.
                string[] strArray2 = strArray[0].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArray3 = strArray[1].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (((strArray2[0] != strArray3[0]) || (strArray2[1] != strArray3[1])) || (strArray2[2] != strArray3[2]))
                {
                    return ValidationResult.InvalidRange;
                }
            }
            return ValidationResult.Valid;
        }
        // A single token is valid only if the Subnet constructor accepts it without throwing; any
        // exception maps to InvalidIP.
        try
        {
            new Subnet(strArray[0]);
        }
        catch (Exception)
        {
            return ValidationResult.InvalidIP;
        }
        return ValidationResult.Valid;
    }

    /// <summary>
    /// Text before the first colon is the address or range and the text after it the port; parts
    /// after a second colon are ignored.
    /// </summary>
    internal static ValidationResult ValidateEndpoint(string value)
    {
        string[] strArray = value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
        // An empty value or one made only of colons gives no parts, so an empty string is
        // validated and returns InvalidIP.
        ValidationResult result = NetworkValidator.ValidIP_Range(strArray.Length > 0 ? strArray[0] : string.Empty);
        if ((result == ValidationResult.Valid) && (strArray.Length > 1))
        {
            if (!NetworkValidator.IsValidPortText(strArray[1]))
            {
                return ValidationResult.InvalidPort;
            }
        }
        return result;
    }

    /// <summary>
    /// Non-numeric text such as "http" fails TryParse and returns false; numeric text is
    /// range-checked, so "0" and "70000" also return false.
    /// </summary>
    internal static bool IsValidPortText(string strPort)
    {
        int port;
        if (int.TryParse(strPort, out port))
        {
            return NetworkValidator.IsValidPortNumber(port);
        }
        return false;
    }

    /// <summary>
    /// Accepts 1 through 65535; port 0 is rejected.
    /// </summary>
    internal static bool IsValidPortNumber(int port)
    {
        return ((port >= 1) && (port <= 0xffff));
    }
}

/// <summary>
/// Plain holder for scanned items and three change counters, all starting at zero; the list is
/// created in the constructor so it is never null on a new instance.
/// </summary>
public sealed class ScanStatistics
{
    public ArrayList Items;
    public long added = 0L;
    public long removed = 0L;
    public long modified = 0L;

    public ScanStatistics()
    {
        this.Items = new ArrayList();
    }
}

internal sealed class MibLoader
{
    /// <summary>
    /// Instance maps below hold what this loader imported; the static maps are shared by every
    /// MibLoader and survive until ClearStaticCaches.
    /// </summary>
    private List<string> moduleFiles;
    internal Dictionary<string, bool> TableColumnFlags = new Dictionary<string, bool>();
    internal Dictionary<string, string> ObjectNameByOid = new Dictionary<string, string>();
    internal Dictionary<string, string> OidByObjectName = new Dictionary<string, string>();
    internal Dictionary<string, Lextm.SharpSnmpLib.IModule> ImportedModules = new Dictionary<string, Lextm.SharpSnmpLib.IModule>();
    internal Dictionary<string, List<string>> ModuleMessages = new Dictionary<string, List<string>>();
    internal static bool SkipValidation = false;
    /// <summary>
    /// OIDs registered by RegisterStandardGroups; ResolveQualifiedName uses it to tell standard
    /// names from others, and ClearStaticCaches does not empty it.
    /// </summary>
    private static Dictionary<string, string> standardNameByOid = new Dictionary<string, string>();
    internal static Dictionary<string, string> NameByOidCache = new Dictionary<string, string>();
    internal static Dictionary<string, string> OidByNameCache = new Dictionary<string, string>();
    /// <summary>
    /// Merged modules keyed by module name, shared across loaders; ModuleDependencies maps a file
    /// path to the module names it produced.
    /// </summary>
    internal static Dictionary<string, Lextm.SharpSnmpLib.IModule> GlobalModules = new Dictionary<string, Lextm.SharpSnmpLib.IModule>();
    internal static Dictionary<string, List<string>> ModuleDependencies = new Dictionary<string, List<string>>();
    internal static Dictionary<string, Dictionary<string, string>> ModuleSymbols = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Hashes of warnings already written to the trace, so AddWarning writes each distinct warning
    /// in full only once per process.
    /// </summary>
    private static Hashtable loggedMessages = new Hashtable();

    internal MibLoader(List<string> files, bool clearCaches)
    {
        Trace.TraceInformation(ResourceStrings.ResolveString(429120114));

        Trace.TraceInformation(ResourceStrings.ResolveString(429120090));
    }

    /// <summary>
    /// Empties the shared caches so files are parsed again on the next load; standardNameByOid and
    /// loggedMessages are kept.
    /// </summary>
    internal static void ClearStaticCaches()
    {
        NameByOidCache.Clear();
        OidByNameCache.Clear();
        GlobalModules.Clear();
        ModuleDependencies.Clear();
        ModuleSymbols.Clear();
    }

    internal void ResetInstanceState()
    {
        TableColumnFlags.Clear();
        ImportedModules.Clear();
        OidByObjectName.Clear();
        ObjectNameByOid.Clear();
        ModuleMessages.Clear();
    }

    /// <summary>
    /// Two phases: first parse files not yet in ModuleDependencies and merge their modules into
    /// GlobalModules, then for every file in moduleFiles import its cached modules and flag table
    /// columns.
    /// </summary>
    private void LoadModules()
    {
        List<string> dependlist;
        List<string> list = new List<string>(this.moduleFiles);
        List<Lextm.SharpSnmpLib.IModule> parsedModules = null;
        try
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; files parsed
            // by any earlier loader are skipped here but still imported in the second phase.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (ModuleDependencies.ContainsKey(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
            for (int j = 0; j < list.Count; j++)
            {
                Lextm.SharpSnmpLib.Mib.Parser parser = new Lextm.SharpSnmpLib.Mib.Parser();
                dependlist = new List<string>();
                dependlist.Add(list[j]);
                parsedModules = null;
                try
                {
                    IEnumerable<Lextm.SharpSnmpLib.Mib.MibException> exceptions;
                    // Each file is parsed on its own; parser-reported errors and thrown exceptions
                    // both become warnings under the file's path, which keeps that file out of the
                    // caches below.
                    parsedModules = (List<Lextm.SharpSnmpLib.IModule>)parser.ParseToModules(dependlist, out exceptions);
                    foreach (Lextm.SharpSnmpLib.Mib.MibException exception in (List<Lextm.SharpSnmpLib.Mib.MibException>)exceptions)
                    {
                        string message = string.Concat(new string[]
                        {
                            ResourceStrings.ResolveString(429129602),
                            AppConfig.LogFilePath,
                            ResourceStrings.ResolveString(429115904),
                            string.Format(AppResources.ResourceText071(), dependlist[0]),
                            System.Environment.NewLine,
                            exception.ToString()
                        });
                        this.AddWarning(list[j], message, System.Environment.NewLine + exception.StackTrace + System.Environment.NewLine + exception.ToString());
                    }
                }
                catch (Exception exception2)
                {
                    string str3 = string.Concat(new string[]
                    {
                        ResourceStrings.ResolveString(429129602),
                        AppConfig.LogFilePath,
                        ResourceStrings.ResolveString(429115904),
                        string.Format(AppResources.ResourceText071(), dependlist[0]),
                        System.Environment.NewLine,
                        exception2.Message
                    });
                    this.AddWarning(list[j], str3, System.Environment.NewLine + exception2.StackTrace + System.Environment.NewLine + exception2.ToString());
                }
                // When SkipValidation is set and SettingsParser.ParseFile returns true, the logged
                // message also marks the file as having messages, so it is skipped at the next
                // check.
                if (SkipValidation && SettingsParser.ParseFile(list[j], ModuleSymbols))
                {
                    this.LogModuleMessage(list[j], ResourceStrings.ResolveString(429120007) + list[j]);
                }
                // Any message recorded for this file skips cache registration; this also protects
                // the loop below, since parsedModules is null after a thrown exception and
                // AddWarning has already recorded that file.
                if (this.ModuleMessages.ContainsKey(list[j]))
                {
                    continue;
                }
                // Ensures a non-null list exists for the file even if it yields no modules, so a
                // later load treats the file as already parsed.
                if (!(ModuleDependencies.ContainsKey(list[j]) && (ModuleDependencies[list[j]] != null)))
                {
                    ModuleDependencies[list[j]] = new List<string>();
                }
                Hashtable hashtable = new Hashtable();
                foreach (Lextm.SharpSnmpLib.IModule newModule in parsedModules)
                {
                    if (!GlobalModules.ContainsKey(newModule.Name))
                    {
                        GlobalModules[newModule.Name] = newModule;
                    }
                    else
                    {
                        // A module of the same name already exists, so its entities are merged
                        // instead of replacing it; the cached object is cast to MibModule to reach
                        // EntityAdd and DependentAdd.
                        Lextm.SharpSnmpLib.Mib.MibModule existing = (Lextm.SharpSnmpLib.Mib.MibModule)GlobalModules[newModule.Name];
                        hashtable.Clear();
                        foreach (Lextm.SharpSnmpLib.IEntity entity in existing.Entities)
                        {
                            hashtable[entity.Name] = entity.Parent;
                        }
                        // Set when the new module adds entities or redefines an existing name
                        // under a different parent; entities with the same name and parent are
                        // ignored.
                        bool flag = false;
                        foreach (Lextm.SharpSnmpLib.IEntity entity in newModule.Entities)
                        {
                            if (!hashtable.ContainsKey(entity.Name))
                            {
                                flag = true;
                                existing.EntityAdd(entity);
                            }
                            else if (((string)hashtable[entity.Name]) != entity.Parent)
                            {
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            flag = false;
                            foreach (Lextm.SharpSnmpLib.IEntity entity in newModule.Entities)
                            {
                                // Only names that already existed under another parent are
                                // renamed; names added just above are not in the hashtable and are
                                // skipped.
                                if ((hashtable[entity.Name] != null) && (((string)hashtable[entity.Name]) != entity.Parent))
                                {
                                    // Tries counters 0, 1, 2 and so on between the two resolved
                                    // strings until the built name is not an existing entity name,
                                    // then adds the renamed entity.
                                    int suffix = 0;
                                    while (true)
                                    {
                                        string key = entity.Name + ResourceStrings.ResolveString(429120027) + suffix.ToString() + ResourceStrings.ResolveString(429119971);
                                        if (!hashtable.Contains(key))
                                        {
                                            entity.Name = key;
                                            break;
                                        }
                                        suffix++;
                                    }
                                    existing.EntityAdd(entity);
                                }
                            }
                        }
                        // The hashtable is reused as a set of existing dependents so only new ones
                        // are appended.
                        hashtable.Clear();
                        foreach (string str4 in existing.Dependents)
                        {
                            hashtable[str4] = 0;
                        }
                        foreach (string str5 in newModule.Dependents)
                        {
                            if (!hashtable.ContainsKey(str5))
                            {
                                existing.DependentAdd(str5);
                            }
                        }
                    }
                    // Records the module name under the file whether it was added fresh or merged.
                    ModuleDependencies[list[j]].Add(newModule.Name);
                }
            }
            // Standard names are registered before importing, so they are present in this
            // instance's maps during the import step.
            RegisterStandardGroups();
            // Iterates moduleFiles, not the filtered list, so files parsed by an earlier loader
            // are imported too.
            for (int k = 0; k < moduleFiles.Count; k++)
            {
                if (this.ModuleMessages.ContainsKey(this.moduleFiles[k]))
                {
                    continue;
                }
                dependlist = new List<string>();
                // A file never registered, for example because its parse raised an error inside
                // the outer try, gets a trace warning and is skipped.
                if (ModuleDependencies.ContainsKey(this.moduleFiles[k]))
                {
                    dependlist = ModuleDependencies[this.moduleFiles[k]];
                }
                else
                {
                    Trace.TraceWarning(ResourceStrings.ResolveString(429119979) + moduleFiles[k]);
                    continue;
                }
                parsedModules = new List<Lextm.SharpSnmpLib.IModule>();
                foreach (string str6 in dependlist)
                {
                    if (GlobalModules.ContainsKey(str6))
                    {
                        parsedModules.Add(GlobalModules[str6]);
                        this.ImportedModules[str6] = GlobalModules[str6];
                        continue;
                    }
                    Trace.TraceWarning(ResourceStrings.ResolveString(429119954) + str6);
                }
                // Only modules still present in GlobalModules are used; a file whose modules are
                // all missing is skipped.
                if (parsedModules.Count == 0)
                {
                    continue;
                }
                foreach (Lextm.SharpSnmpLib.IModule module5 in parsedModules)
                {
                    // Imports each module for this file in order; the first unsuccessful import
                    // stops the remaining imports, but column flagging below still runs.
                    ModuleImporter importer = new ModuleImporter(this, this.moduleFiles[k], module5.Name);
                    if (!importer.Succeeded)
                    {
                        break;
                    }
                }
                foreach (Lextm.SharpSnmpLib.IModule module6 in parsedModules)
                {
                    foreach (Lextm.SharpSnmpLib.Mib.ObjectType type in module6.Objects)
                    {
                        if (!type.isColumnOfTable)
                        {
                            continue;
                        }
                        // Only columns whose name already has an OID in OidByObjectName are
                        // flagged, keyed by that OID.
                        if (OidByObjectName.ContainsKey(type.Name))
                        {
                            TableColumnFlags[this.OidByObjectName[type.Name]] = true;
                        }
                    }
                }
            }
        }
        catch (Exception exception3)
        {
            string message = string.Format(AppResources.ResourceText069(), exception3.Message);
            AddWarning(string.Empty, message, Environment.NewLine + AppLauncher.GetCallerName() + exception3.StackTrace);
        }
    }

    /// <summary>
    /// Flattens every file's messages into one list in the dictionary's enumeration order.
    /// </summary>
    internal List<string> GetAllMessages()
    {
        List<string> collection = new List<string>();
        foreach (List<string> list2 in this.ModuleMessages.Values)
        {
            collection.AddRange(list2);
        }
        return collection;
    }

    internal void LogModuleMessage(string gm_name, string logmessage)
    {
        AddWarning(gm_name, logmessage, string.Empty);
    }

    /// <summary>
    /// Always appends the message to the list for gm_name (an empty name collects load-wide
    /// failures); the trace output is deduplicated separately.
    /// </summary>
    internal void AddWarning(string gm_name, string logmessage, string innerexcep)
    {
        int num;
        List<string> list = new List<string>();
        if (ModuleMessages.ContainsKey(gm_name))
        {
            list = ModuleMessages[gm_name];
        }
        else
        {
            ModuleMessages[gm_name] = list;
        }
        if (list == null)
        {
            list = new List<string>();
        }
        list.Add(logmessage);
        // The hash of name, message and inner text identifies a warning, so the same warning from
        // another loader instance is also treated as a repeat.
        num = (gm_name + logmessage + innerexcep).GetHashCode();
        if (!loggedMessages.ContainsKey(num))
        {
            loggedMessages[num] = 0;
            Trace.TraceWarning(string.Concat(new object[]
            {
                ResourceStrings.ResolveString(429119875),
                num,
                ResourceStrings.ResolveString(429115904),
                gm_name,
                ResourceStrings.ResolveString(429121651),
                logmessage,
                innerexcep
            }));
        }
        else
        {
            // Repeats are traced only with their hash so the full text appears once.
            Trace.TraceWarning(ResourceStrings.ResolveString(429119902) + num);
        }
    }

    /// <summary>
    /// Registers fourteen fixed OID/name pairs into instance, static and standard maps; the first
    /// argument of each pair is the OID.
    /// </summary>
    private void RegisterStandardGroups()
    {
        RegisterName(ResourceStrings.ResolveString(429119866), ResourceStrings.ResolveString(429119811));
        RegisterName(ResourceStrings.ResolveString(429119831), ResourceStrings.ResolveString(429115717));
        RegisterName(ResourceStrings.ResolveString(429124807), ResourceStrings.ResolveString(429119832));
        RegisterName(ResourceStrings.ResolveString(429119778), ResourceStrings.ResolveString(429119797));
        RegisterName(ResourceStrings.ResolveString(429119807), ResourceStrings.ResolveString(429119756));
        RegisterName(ResourceStrings.ResolveString(429119766), ResourceStrings.ResolveString(429119717));
        RegisterName(ResourceStrings.ResolveString(429119732), ResourceStrings.ResolveString(429119685));
        RegisterName(ResourceStrings.ResolveString(429119701), ResourceStrings.ResolveString(429119654));
        RegisterName(ResourceStrings.ResolveString(429119657), ResourceStrings.ResolveString(429119620));
        RegisterName(ResourceStrings.ResolveString(429119624), ResourceStrings.ResolveString(429119641));
        RegisterName(ResourceStrings.ResolveString(429119604), ResourceStrings.ResolveString(429119557));
        RegisterName(ResourceStrings.ResolveString(429119563), ResourceStrings.ResolveString(429119526));
        RegisterName(ResourceStrings.ResolveString(429119536), ResourceStrings.ResolveString(429119489));
        RegisterName(ResourceStrings.ResolveString(429119504), ResourceStrings.ResolveString(429121505));
    }

    /// <summary>
    /// Writes the pair in both directions to the instance maps and the static caches; a later call
    /// with the same name or OID overwrites the earlier entry.
    /// </summary>
    private void RegisterName(string oid, string name)
    {
        OidByObjectName[name] = oid;
        ObjectNameByOid[oid] = name;
        OidByNameCache[name] = oid;
        NameByOidCache[oid] = name;
        standardNameByOid[oid] = name;
    }

    /// <summary>
    /// Builds a name-qualified form by growing the lookup key one dotted part at a time; each part
    /// is replaced by the mapped name when the prefix up to it is known, otherwise kept as a
    /// number.
    /// </summary>
    internal string ResolveQualifiedName(string oid)
    {
        char[] separator = new char[] { '.' };
        string str = string.Empty;
        string key = string.Empty;
        string[] strArray = oid.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        bool flag = true;
        // With separator S and parts 1, 3, 6 where only the key for the first two parts maps to a
        // non-standard name x, the result is S1 S x S6, one segment per part.
        foreach (string str3 in strArray)
        {
            key = key + ResourceStrings.ResolveString(429122777) + str3;
            if (ObjectNameByOid.ContainsKey(key))
            {
                str = str + ResourceStrings.ResolveString(429122777) + ObjectNameByOid[key];
                if (!standardNameByOid.ContainsKey(key))
                {
                    flag = false;
                }
                continue;
            }
            str = str + ResourceStrings.ResolveString(429122777) + str3;
        }
        // If no prefix matched, or every match was a standard group, the original OID string is
        // returned unchanged.
        if (flag)
        {
            str = oid;
        }
        return str;
    }
}
