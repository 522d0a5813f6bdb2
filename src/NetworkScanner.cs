/*
 * Discovers the SNMP agents given as NetworkAgentOption entries and turns each one into a Device
 * keyed by an ID built from its MAC address. Each pass starts one thread per option. That thread
 * probes the agent's SNMP version, interface table and address table, and all threads write into
 * shared dictionaries under one lock. After every thread joins, results are deduplicated by IP
 * string, and each remaining device gets an ID from its interface MACs, an ARP request or a
 * NetBIOS query, with the agent port appended. DiscoverDevices stops there and returns the map.
 * RefreshDevices also reads all configured values in a second threaded phase, stores the devices
 * in Devices, and then prunes their values with the static include and exclude lists. The TRACE
 * define keeps this file's Trace calls compiled in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using LANLANIA;

internal sealed class NetworkScanner
{
    #region dll references

    /// <summary>
    /// Win32 SendARP from the IP Helper library. It returns 0 on success, and on return PhyAddrLen
    /// holds the number of bytes written to pMacAddr.
    /// </summary>
    [DllImport("iphlpapi.dll", EntryPoint = "SendARP", ExactSpelling = true)]
    public static extern int SendArp(int DestIP, int SrcIP, byte[] pMacAddr, ref uint PhyAddrLen);

    #endregion dll references

    /// <summary>
    /// Written only by RequestDevice, under locker, through the indexer. The key is the resolved
    /// ID, which is the MAC followed by the port suffix. RefreshDevices never clears it, so entries
    /// remain from earlier calls.
    /// </summary>
    internal Dictionary<string, Device> Devices = new Dictionary<string, Device>(); // Key is the MAC addr
    /// <summary>
    /// Error and status text from all threads. Worker threads write to it only under locker.
    /// </summary>
    internal List<string> Messages = new List<string>();

    /// <summary>
    /// One entry per agent. Each entry gets one thread in every scan phase.
    /// </summary>
    List<NetworkAgentOption> agentOptions = new List<NetworkAgentOption>();

    /// <summary>
    /// Guards Messages, Devices and the dictionaries shared through ScanTask, all of which worker
    /// threads write concurrently.
    /// </summary>
    object locker = new object();

    internal NetworkScanner(List<NetworkAgentOption> netopts)
    {
        // Keeps the caller's list itself rather than a copy, so later changes to that list affect
        // the next scan.
        this.agentOptions = netopts;
    }

    internal NetworkScanner(string hostname)
    {
        NetworkAgentOption no = new NetworkAgentOption(hostname);
        this.agentOptions.Add(no);
    }

    internal NetworkScanner(NetworkAgentOption netopt)
    {
        this.agentOptions.Add(netopt);
    }

    /// <summary>
    /// Shared by every instance. Keys are OID names or wildcard patterns, matched in
    /// GetKeysToRemove.
    /// </summary>
    internal static Dictionary<string, bool> IncludeNames = new Dictionary<string, bool>();
    internal static Dictionary<string, bool> ExcludeNames = new Dictionary<string, bool>();

    /// <summary>
    /// Discovers the devices, MAC address as Key
    /// </summary>
    /// <returns></returns>
    internal Dictionary<string, Device> DiscoverDevices()
    {
        // Filled by the DiagnoseDevice threads, with one entry for each option whose probe
        // returned a device.
        Dictionary<NetworkAgentOption, Device> probedDevices = new Dictionary<NetworkAgentOption, Device>();
        Dictionary<string, Device> devicesByMac = new Dictionary<string, Device>();
        try
        {
            // Each thread adds its device's IP string with value 0. When the probe failed, it adds
            // the bare option ip instead.
            Dictionary<string, int> seenNames = new Dictionary<string, int>();
            List<Thread> threads = new List<Thread>();
            foreach (NetworkAgentOption netopt in this.agentOptions)
            {
                // Agents are probed in parallel. All threads are joined before the dictionaries
                // are read, because only then are they complete.
                threads.Add(new Thread(DiagnoseDevice));
                threads[threads.Count - 1].Start(new ScanTask(netopt, seenNames, probedDevices));
            }

            for (int i = 0; i < threads.Count; i++)
            {
                threads[i].Join();
            }

            foreach (KeyValuePair<NetworkAgentOption, Device> pair in probedDevices)
            {
                NetworkAgentOption netopt = pair.Key;
                Device raw = pair.Value;

                // seenNames holds each probed name once. Removing it here lets only the first device
                // with a given name through, and later ones with the same name are skipped.
                if (!seenNames.ContainsKey(raw.IPsToString()))
                {
                    continue;
                }

                seenNames.Remove(raw.IPsToString());
                raw.representingIP = netopt.ip;
                // ResolveMacAddress may ping, sleep for a second and start a process, so this loop
                // can take seconds per device.
                raw.deviceID = ResolveMacAddress(raw, netopt);
                // Devices with no resolvable ID are dropped. If two devices resolve to the same
                // ID, Add throws; the catch then records the error and the method returns the
                // devices added so far.
                if (!(raw.deviceID.Length == 0))
                {
                    devicesByMac.Add(raw.deviceID, raw);
                }
            }
        }
        catch (Exception er)
        {
            // The caller sees the exception type and message in Messages. The full formatted
            // exception goes only to the trace.
            this.Messages.Add(er.GetType().Name + ResourceStrings.ResolveString(429116398) + er.Message);
            Trace.TraceInformation(AppLauncher.FormatException(er));
        }
        return devicesByMac;
    }

    /// <summary>
    /// Queries the devices and fills Devices
    /// </summary>
    internal void RefreshDevices()
    {
        try
        {
            // These collections are fresh on each call; only Devices and Messages persist between
            // calls.
            Dictionary<string, int> seenNames = new Dictionary<string, int>();
            Dictionary<NetworkAgentOption, Device> probedDevices = new Dictionary<NetworkAgentOption, Device>();
            List<Thread> threads = new List<Thread>();
            foreach (NetworkAgentOption netopt in agentOptions)
            {
                threads.Add(new Thread(DiagnoseDevice));
                threads[threads.Count - 1].Start(new ScanTask(netopt, seenNames, probedDevices));
            }

            for (int i = 0; i < threads.Count; i++)
            {
                threads[i].Join();
            }

            Trace.TraceInformation(ResourceStrings.ResolveString(429106575) + probedDevices.Count);
            foreach (Device device in probedDevices.Values)
            {
                Trace.TraceInformation(new string(' ', 8) + device.ToString());
            }

            // Second phase: one RequestDevice thread per deduplicated device, each resolving the
            // device's ID and reading all configured values.
            threads = new List<Thread>();
            foreach (KeyValuePair<NetworkAgentOption, Device> pair in probedDevices)
            {
                NetworkAgentOption netopt = pair.Key;
                Device raw = pair.Value;
                // Same first-wins deduplication by IP string as in DiscoverDevices.
                if (!seenNames.ContainsKey(raw.IPsToString()))
                {
                    continue;
                }

                seenNames.Remove(raw.IPsToString());
                threads.Add(new Thread(RequestDevice));
                // The ResolveTask constructor sets the option's maxRepetitions before the thread
                // starts.
                threads[threads.Count - 1].Start(new ResolveTask(netopt, raw));
            }

            // Joining here makes sure Devices is complete before it is traced and filtered.
            for (int i = 0; i < threads.Count; i++)
            {
                threads[i].Join();
            }

            Trace.TraceInformation(ResourceStrings.ResolveString(429106549) + Devices.Count);
            foreach (Device device in Devices.Values)
            {
                Trace.TraceInformation(new string(' ', 8) + device.ToString());
            }

            // Filtering runs after every thread has finished, so no lock is taken. Devices with an
            // unknown or unsupported SNMP version were never queried and are skipped.
            foreach (KeyValuePair<string, Device> pair in Devices)
            {
                Device raw = pair.Value;

                // Example: if IncludeNames holds only "a.b" and ExcludeNames is empty, every value
                // whose OID is neither "a.b" nor matched by a wildcard entry is removed.
                if (IncludeNames.Count > 0)
                {
                    if (!(raw.supportedSnmp == SNMPVersion.UnsupportedDevice || raw.supportedSnmp == SNMPVersion.Unknown))
                    {
                        List<string> removals = GetKeysToRemove(raw.GetParameters(), IncludeNames, FilterMode.Include);

                        // Keys are removed from a separate list, because changing a Dictionary
                        // while enumerating it throws.
                        foreach (string oidkey in removals)
                        {
                            raw.GetParameters().Remove(oidkey);
                        }
                    }
                }

                // Runs after the include step, so an OID matched by both lists ends up removed.
                if (ExcludeNames.Count > 0)
                {
                    if (!(raw.supportedSnmp == SNMPVersion.UnsupportedDevice || raw.supportedSnmp == SNMPVersion.Unknown))
                    {
                        List<string> removals = GetKeysToRemove(raw.GetParameters(), ExcludeNames, FilterMode.Exclude);

                        foreach (string oidkey in removals)
                        {
                            raw.GetParameters().Remove(oidkey);
                        }
                    }
                }
            }
        }
        catch (Exception er)
        {
            this.Messages.Add(er.GetType().Name + ResourceStrings.ResolveString(429116398) + er.Message);
            Trace.TraceInformation(AppLauncher.FormatException(er));
        }
    }

    /// <summary>
    /// Returns keys instead of removing them, so the caller can delete them after enumeration ends.
    /// Include mode returns the keys that miss; Exclude mode returns the keys that hit.
    /// </summary>
    List<string> GetKeysToRemove(Dictionary<string, NetworkDeviceParameter> oidVals, Dictionary<string, bool> names, FilterMode mode)
    {
        List<string> removals = new List<string>();
        foreach (string oid in oidVals.Keys)
        {
            bool hit = names.ContainsKey(oid);
            // A hit is an exact key match or a wildcard match. The bool values in names are never
            // read.
            hit = hit || FolderScanner.HasWildcardEntry(oid, names);

            if (mode == FilterMode.Exclude && hit)
            {
                removals.Add(oid);
            }
            else if (mode == FilterMode.Include && !hit)
            {
                removals.Add(oid);
            }
        }
        return removals;
    }

    /// <summary>
    /// Gets the MAC address of the device, followed by the port
    /// </summary>
    private string ResolveMacAddress(Device raw, NetworkAgentOption netopt)
    {
        // Each source is tried only if the ones before it found nothing: first the device's
        // interface table, then ARP, then the NetBIOS query.
        string mac = string.Empty;
        foreach (string key in raw.Interfaces.Keys)
        {
            // Takes the first interface key that does not end with AppConfig.devIDFictitious and
            // passes IsValidMacAddress. Keys with that ending are the placeholders made in ProbeDevice
            // for rows without a hardware address.
            if (!(key.EndsWith(AppConfig.devIDFictitious) || !IsValidMacAddress(key)))
            {
                mac = key.ToUpper();
                break;
            }
        }

        if (mac.Length == 0)
        {
            // The ping makes the host resolve the target on the network, and the one-second sleep
            // gives the reply time to arrive before SendARP reads the result.
            HostScanner.PingHost(netopt.ip);
            Thread.Sleep(1000);
            string arpMac = GetMacAddress(netopt.ip);
            if (IsValidMacAddress(arpMac))
            {
                mac = arpMac.ToUpper();
            }
        }

        if (mac.Length == 0)
        {
            string nbtMac = GetNbtstatMacAddress(netopt.ip);
            if (IsValidMacAddress(nbtMac))
            {
                mac = nbtMac.ToUpper();
            }
        }

        // The port is appended so that two agents at different ports on one device get different
        // IDs. Example: MAC 00A0C9123456 at port 161 becomes that MAC, then the resolved
        // separator, then 161.
        if (mac.Length > 0)
        {
            mac += ResourceStrings.ResolveString(429121651) + netopt.port;
        }

        return mac;
    }

    private string GetNbtstatMacAddress(string remoteIPAddress)
    {
        // NetBios stat

        string macAddress = string.Empty;

        Trace.TraceInformation(ResourceStrings.ResolveString(429106515));
        try
        {
            // The process starts only for text that Uri.CheckHostName recognises as a host name or
            // IP literal. Anything else returns an empty string.
            if (Uri.CheckHostName(remoteIPAddress) != UriHostNameType.Unknown)
            {
                // Runs an external command with the address as its argument, with no window and
                // with stdout redirected so the output can be parsed line by line.
                System.Diagnostics.ProcessStartInfo processStrtInfo = new System.Diagnostics.ProcessStartInfo();
                processStrtInfo.CreateNoWindow = true;
                processStrtInfo.FileName = ResourceStrings.ResolveString(429106473);
                processStrtInfo.RedirectStandardInput = false;
                processStrtInfo.RedirectStandardOutput = true;
                processStrtInfo.Arguments = ResourceStrings.ResolveString(429106495) + remoteIPAddress;
                processStrtInfo.UseShellExecute = false;

                System.Diagnostics.Process processNT = System.Diagnostics.Process.Start(processStrtInfo);

                int pos = -1;
                // Reads output lines until one contains the marker, compared in lower case. The
                // result is the text after the marker with a resolved substring removed. If the
                // output ends first, the result is an empty string.
                while (pos <= -1)
                {
                    string marker = ResourceStrings.ResolveString(429106433);
                    pos = macAddress.ToLower().IndexOf(marker);
                    if (pos > -1)
                    {
                        macAddress = macAddress.Substring(pos + marker.Length).Replace(ResourceStrings.ResolveString(429123269), string.Empty);
                        break;
                    }
                    macAddress = processNT.StandardOutput.ReadLine();
                    if (macAddress == null)
                    {
                        macAddress = string.Empty;
                        break;
                    }
                }
                processNT.WaitForExit();
                processNT.Close();
                macAddress = macAddress.Trim();
            }
        }
        catch (System.Exception er)
        {
            // Any failure, such as the command not being found, gives an empty string, which
            // IsValidMacAddress rejects.
            System.Diagnostics.Trace.TraceWarning(ResourceStrings.ResolveString(429106443), remoteIPAddress, er.ToString());
            macAddress = string.Empty;
        }
        Trace.TraceInformation(ResourceStrings.ResolveString(429106419));
        return macAddress;
    }

    internal static string GetMacAddress(string remoteIPAddress)
    {
        Trace.TraceInformation(ResourceStrings.ResolveString(429106390));
        string macAddress = string.Empty;

        try
        {
            // Parse throws on text that is not an IP literal, and the catch turns that into an
            // empty result.
            IPAddress dstIP = IPAddress.Parse(remoteIPAddress);

            byte[] macAddr = new byte[6];
            uint macAddrLen = (uint)macAddr.Length;

            // IPAddress.Address works only for IPv4 and throws for IPv6, which also ends in the
            // catch. A SrcIP of 0 lets Windows choose the source interface. A nonzero return means
            // no MAC was found.
            if (SendArp((int)dstIP.Address, 0, macAddr, ref macAddrLen) != 0)
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429106338), remoteIPAddress);
                return string.Empty;
            }

            // macAddrLen now holds the number of bytes actually written, so only those bytes are
            // formatted, each with the resolved format string, and joined without separators.
            string[] strAddr = new string[macAddrLen];
            for (int i = 0; i < macAddrLen; i++)
                strAddr[i] = (macAddr[i].ToString(ResourceStrings.ResolveString(429106320)));

            macAddress = string.Join(string.Empty, strAddr);
        }
        catch (Exception er)
        {
            System.Diagnostics.Trace.TraceWarning(ResourceStrings.ResolveString(429106443), remoteIPAddress, er.ToString());
            macAddress = string.Empty;
        }

        Trace.TraceInformation(ResourceStrings.ResolveString(429106329));
        return macAddress;
    }

    bool IsValidMacAddress(string mac)
    {
        // Valid means non-empty, at most 12 characters and, in upper case, equal to none of three
        // resolved reject values. Example: 12 hex digits pass the length checks, but a dashed form
        // is 17 characters and fails. dbg_msg only records each step for the trace. A null mac
        // throws at the first check; every caller in this class passes a non-null string.
        bool hit = true;
        string dbg_msg = ResourceStrings.ResolveString(429106290);

        hit = hit && mac.Length > 0;
        dbg_msg = dbg_msg + hit.ToString() + ResourceStrings.ResolveString(429106247);
        hit = hit && (mac.Length <= 12);
        dbg_msg = dbg_msg + hit.ToString() + ResourceStrings.ResolveString(429106250);
        hit = hit && (mac.ToUpper() != ResourceStrings.ResolveString(429106269));
        dbg_msg = dbg_msg + hit.ToString() + ResourceStrings.ResolveString(429106216);
        hit = hit && (mac.ToUpper() != ResourceStrings.ResolveString(429106227));
        dbg_msg = dbg_msg + hit.ToString() + ResourceStrings.ResolveString(429106178);
        hit = hit && (mac.ToUpper() != ResourceStrings.ResolveString(429106197));
        dbg_msg = dbg_msg + hit.ToString() + ResourceStrings.ResolveString(429112300);

        Trace.TraceInformation(ResourceStrings.ResolveString(429112311), mac, dbg_msg);
        return hit;
    }

    private void RequestDevice(Object state)
    {
        ResolveTask task = state as ResolveTask;
        NetworkAgentOption netopt = task.Option;
        Device raw = task.Device;

        // Each thread owns its Device, so only the final write to Devices needs the lock.
        raw.representingIP = netopt.ip;
        raw.deviceID = ResolveMacAddress(raw, netopt);
        // A device whose ID cannot be resolved is left out of Devices.
        if (raw.deviceID.Length == 0)
        {
            Trace.TraceWarning(ResourceStrings.ResolveString(429112267) + netopt.ip);
            return;
        }

        // Only agents with a detected SNMP version are queried. The others keep only the data
        // gathered while probing.
        if (!(raw.supportedSnmp == SNMPVersion.UnsupportedDevice || raw.supportedSnmp == SNMPVersion.Unknown))
        {
            QueryDevice(netopt, raw);
        }

        // The indexer overwrites, so when two devices share an ID, the last thread to finish wins.
        lock (locker)
        {
            Devices[raw.deviceID] = raw;
        }
    }

    private void DiagnoseDevice(Object state)
    {
        // Runs once per option on a worker thread. The probe runs outside the lock, so agents are
        // probed in parallel.
        ScanTask task = state as ScanTask;
        Device raw = ProbeDevice(task.Option);

        lock (locker)
        {
            // A failed probe still records the option's ip in SeenNames but adds no device entry.
            if (raw != null)
            {
                task.SeenNames[raw.IPsToString()] = 0;
                task.Devices[task.Option] = raw;
            }
            else if (task.Option.ip != null)
            {
                task.SeenNames[task.Option.ip] = 0;
            }
        }
    }

    private Device ProbeDevice(NetworkAgentOption netopt)
    {
        // Returns null when version detection reports errors. Otherwise it returns a Device with
        // its SNMP version, name, interfaces keyed by MAC and IPs keyed by address.
        Trace.TraceInformation(ResourceStrings.ResolveString(429112244) + netopt.ip + ResourceStrings.ResolveString(429121651) + netopt.port);
        // This changes the caller's option object. ResolveTask later sets maxRepetitions again, to
        // AppConfig.maxRepetitionsCollect, for the query phase.
        netopt.maxRepetitions = 64;

        string ipaddr = netopt.ip;

        Device raw = new Device();
        SnmpWalker connection = new SnmpWalker(netopt);
        SNMPVersion version = connection.DetectVersion(AppConfig.ReadTimeout);

        // Any error message counts as failure, whatever version was returned. The status line and
        // all error lines go to Messages.
        if (connection.errorMessages.Count > 0)
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429112222) + version + ResourceStrings.ResolveString(429112173) + ipaddr);
            raw.Status = netopt.ip + ResourceStrings.ResolveString(429121651) + netopt.port + ResourceStrings.ResolveString(429116398) + AppResources.ResourceText003();

            string details = string.Empty;
            foreach (string msg in connection.errorMessages)
            {
                details = details + Environment.NewLine + msg;
            }

            lock (locker)
            {
                Messages.Add(raw.Status + details);
            }
            raw = null;
        }
        else
        {
            // Unknown or unsupported agents get a placeholder IP entry with index -1 and a sysName
            // built from the version and address, so they still have an IP string for
            // deduplication. The description probe below can still replace sysName.
            if (version == SNMPVersion.Unknown || version == SNMPVersion.UnsupportedDevice)
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429112177) + version + ResourceStrings.ResolveString(429112173) + ipaddr);
                raw.supportedSnmp = version;
                raw.IPs[ipaddr] = new SubnetEntry(-1, ipaddr, ResourceStrings.ResolveString(429112141));
                raw.sysName = ResourceStrings.ResolveString(429129602) + version.ToString() + ResourceStrings.ResolveString(429120106) + ipaddr;
            }
            else
            {
                raw.supportedSnmp = version;
            }

            int interfaceCount = 0;
            // Runs for every detected version, including unknown ones. interfaceCount stays 0 if
            // the device returns no such value, and then the table walks below are skipped.
            this.ProbeFujitsu(false, netopt, raw, ref interfaceCount);

            if (interfaceCount > 0)
            {
                string oid_prefix = ResourceStrings.ResolveString(429107943);
                // Two subtree walks: the first supplies the interface columns, the second the
                // address columns.
                Dictionary<string, NetworkDeviceParameter> ndp = this.queryTree(false, netopt, oid_prefix);
                string oid_prefix2 = ResourceStrings.ResolveString(429107960);
                Dictionary<string, NetworkDeviceParameter> ndp2 = this.queryTree(false, netopt, oid_prefix2);

                string vTable_index = oid_prefix + ResourceStrings.ResolveString(429119831);
                string vTable_mac = oid_prefix + ResourceStrings.ResolveString(429112155);
                string vTable_descr = oid_prefix + ResourceStrings.ResolveString(429112108);
                string vTable_operStatus = oid_prefix + ResourceStrings.ResolveString(429112117);
                string vTable_type = oid_prefix + ResourceStrings.ResolveString(429112126);
                // Row indexes come from the values in the index column, not from key suffixes.
                List<string> rowIndexes = getDataIndexes(ndp, vTable_index);

                foreach (string ifIndex in rowIndexes)
                {
                    // Each column is optional. A missing column leaves the ScanOptions default for
                    // that field.
                    ScanOptions entry = new ScanOptions();

                    if (ndp.ContainsKey(vTable_index + ifIndex))
                    {
                        entry.ifIndex = ToInt(ndp[vTable_index + ifIndex], entry.ifIndex);
                    }

                    if (ndp.ContainsKey(vTable_mac + ifIndex))
                    {
                        entry.MAC = ToMacString(ndp[vTable_mac + ifIndex]);
                    }

                    if (ndp.ContainsKey(vTable_descr + ifIndex))
                    {
                        entry.ifDescr = ToText(ndp[vTable_descr + ifIndex]);
                    }

                    if (ndp.ContainsKey(vTable_operStatus + ifIndex))
                    {
                        entry.ifOperStatus = ToInt(ndp[vTable_operStatus + ifIndex], entry.ifOperStatus);
                    }

                    if (ndp.ContainsKey(vTable_type + ifIndex))
                    {
                        entry.ifType = ToInt(ndp[vTable_type + ifIndex], entry.ifType);
                    }

                    // A row without a MAC gets a random GUID plus the devIDFictitious suffix. This
                    // keeps its key unique and lets ResolveMacAddress skip it.
                    if (string.IsNullOrEmpty(entry.MAC))
                    {
                        entry.MAC = Guid.NewGuid().ToString() + AppConfig.devIDFictitious;
                    }

                    // Keyed by MAC, so when two rows share a MAC, only the later one is kept.
                    raw.Interfaces[entry.MAC] = entry;
                }

                if (ndp2.Count > 0)
                {
                    string aTable_addr = oid_prefix2 + ResourceStrings.ResolveString(429119831);
                    string aTable_index = oid_prefix2 + ResourceStrings.ResolveString(429112108);
                    string aTable_mask = oid_prefix2 + ResourceStrings.ResolveString(429112126);
                    // Address rows are indexed by the values of the address column.
                    rowIndexes = getDataIndexes(ndp2, aTable_addr);

                    foreach (string ifIndex in rowIndexes)
                    {
                        int index = -1;
                        string address = string.Empty;
                        string mask = string.Empty;

                        if (ndp2.ContainsKey(aTable_index + ifIndex))
                        {
                            index = ToInt(ndp2[aTable_index + ifIndex], index);
                        }

                        if (ndp2.ContainsKey(aTable_addr + ifIndex))
                        {
                            address = ToText(ndp2[aTable_addr + ifIndex]);
                        }

                        if (ndp2.ContainsKey(aTable_mask + ifIndex))
                        {
                            mask = ToText(ndp2[aTable_mask + ifIndex]);
                        }

                        // Rows without an address are traced and skipped. The interface index
                        // stays -1 when its column is absent.
                        if (address.Length > 0)
                        {
                            raw.IPs[address] = new SubnetEntry(index, address, mask);
                        }
                        else
                        {
                            Trace.TraceInformation(ResourceStrings.ResolveString(429112071) + aTable_index + ifIndex + ResourceStrings.ResolveString(429112032) + ipaddr + ResourceStrings.ResolveString(429120106));
                        }
                    }
                }
                else
                {
                    Trace.TraceInformation(ResourceStrings.ResolveString(429112058) + ipaddr);
                }

                // Falls back to the probed address, so a device whose interface count was read
                // always has at least one IP.
                if (raw.IPs.Count == 0)
                {
                    raw.IPs[ipaddr] = new SubnetEntry(-1, ipaddr, ResourceStrings.ResolveString(429112141));
                }
            }
        }

        Trace.TraceInformation(ResourceStrings.ResolveString(429111976) + netopt.ip + ResourceStrings.ResolveString(429121651) + netopt.port);
        return raw;
    }

    /// <summary>
    /// Collects the indexes of the data values below the given prefix
    /// </summary>
    List<string> getDataIndexes(Dictionary<string, NetworkDeviceParameter> nmp, string oid_prefix)
    {
        // Keeps entries marked isData whose key lies under the prefix plus the resolved separator,
        // and turns each value into the separator followed by the value text. Example: an entry
        // under the index column with value 7 yields the separator then 7, which ProbeDevice
        // appends to each column prefix to find that row.
        List<string> datalist = new List<string>();
        foreach (KeyValuePair<string, NetworkDeviceParameter> item in nmp)
        {
            NetworkDeviceParameter ngd = item.Value;
            if (ngd != null && ngd.isData)
            {
                if (item.Key.StartsWith(oid_prefix + ResourceStrings.ResolveString(429122777)))
                {
                    datalist.Add(ResourceStrings.ResolveString(429122777) + ngd.ToString());
                }
            }
        }
        return datalist;
    }

    private string ToText(NetworkDeviceParameter parameter)
    {
        // A null parameter gives an empty string and a trace line instead of an exception.
        string text = string.Empty;
        if (parameter != null)
        {
            text = parameter.ToString();
        }
        else
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429111946));
        }
        return text;
    }

    private string ToMacString(NetworkDeviceParameter parameter)
    {
        string text = string.Empty;
        if (parameter != null)
        {
            byte[] bytes = parameter.oidValue;
            // PhysicalAddress.ToString gives upper-case hex with no separators, so six bytes give
            // 12 characters, which passes the length checks in IsValidMacAddress.
            text = new PhysicalAddress(bytes).ToString();
        }
        else
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429111926));
        }
        return text;
    }

    private int ToInt(NetworkDeviceParameter parameter, int defaultValue)
    {
        // The caller passes its current field value as the default. The status from CastOidValue
        // is not read.
        int status = 0;
        int value = defaultValue;
        if (parameter != null)
        {
            value = parameter.CastOidValue(value, ref status);
        }
        else
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429111897));
        }
        return value;
    }

    /// <summary>
    /// Query Tree
    /// </summary>
    /// <param name="verbose">Keeps the error messages</param>
    /// <param name="netOption"></param>
    /// <param name="oid_prefix"></param>
    private Dictionary<string, NetworkDeviceParameter> queryTree(bool verbose, NetworkAgentOption netOption, string oid_prefix)
    {
        // Works on a new option built from netOption, with its OID list replaced by one subtree
        // request under oid_prefix.
        NetworkAgentOption netOption2 = new NetworkAgentOption(netOption);
        netOption2.OIDs.Clear();
        netOption2.OIDs.Add(new NetworkAgentOption.OID(oid_prefix, OIDAction.GetSubtree));

        SnmpWalker data = new SnmpWalker(netOption2);
        Dictionary<string, NetworkDeviceParameter> nmd = data.ReadDeviceParameters();

        // Walker errors reach Messages only when verbose is true; both calls in ProbeDevice pass
        // false.
        if (verbose)
        {
            lock (locker)
            {
                Messages.AddRange(data.errorMessages);
            }
        }
        return nmd;
    }

    /// <summary>
    /// Gets the device description and interface count
    /// </summary>
    private void ProbeFujitsu(bool verbose, NetworkAgentOption netopt, Device raw, ref int interfaceCount)
    {
        // Reads two single values with one walker: a description that becomes sysName, and a count
        // that becomes interfaceCount.
        NetworkAgentOption netOption2 = new NetworkAgentOption(netopt);

        netOption2.OIDs.Clear();
        string descriptionOid = ResourceStrings.ResolveString(429111866);
        netOption2.OIDs.Add(new NetworkAgentOption.OID(descriptionOid));
        string interfaceCountOid = ResourceStrings.ResolveString(429111827);
        netOption2.OIDs.Add(new NetworkAgentOption.OID(interfaceCountOid));

        SnmpWalker data = new SnmpWalker(netOption2);
        Dictionary<string, NetworkDeviceParameter> ndp = data.ReadDeviceParameters();

        if (verbose)
        {
            lock (locker)
            {
                Messages.AddRange(data.errorMessages);
            }
        }

        if (ndp.ContainsKey(descriptionOid))
        {
            raw.sysName = ndp[descriptionOid].ToStringFromBase64();
        }

        // interfaceCount keeps its incoming value when the count is absent. ProbeDevice passes 0,
        // which then skips the table walks.
        if (ndp.ContainsKey(interfaceCountOid))
        {
            int status = 0;
            interfaceCount = ndp[interfaceCountOid].CastOidValue(0, ref status);
        }
    }

    /// <summary>
    /// Reads all values of the device
    /// </summary>
    void QueryDevice(NetworkAgentOption netOption, Device raw)
    {
        // Uses the agent's own OID list, unlike the probes, and always adds the walker's errors to
        // Messages under the lock.
        SnmpWalker data = new SnmpWalker(netOption);
        Dictionary<string, NetworkDeviceParameter> parameters = data.ReadDeviceParameters();

        lock (locker)
        {
            Messages.AddRange(data.errorMessages);
        }

        // Values are keyed by OID in the device's parameter map, so a repeated OID keeps the last
        // value.
        foreach (NetworkDeviceParameter parameter in parameters.Values)
        {
            raw.GetParameters()[parameter.oid] = parameter;
        }
    }

    /// <summary>
    /// Carries one option and its probed device into a RequestDevice thread.
    /// </summary>
    private sealed class ResolveTask
    {
        internal NetworkAgentOption Option;
        internal Device Device;

        internal ResolveTask(NetworkAgentOption option, Device device)
        {
            Option = option;
            // This changes the shared option object, so any later use of this option sees
            // AppConfig.maxRepetitionsCollect.
            Option.maxRepetitions = AppConfig.maxRepetitionsCollect;
            Device = device;
        }
    }

    /// <summary>
    /// Carries one option plus the two dictionaries shared by every DiagnoseDevice thread of a
    /// pass. Writes to those dictionaries go through locker.
    /// </summary>
    private sealed class ScanTask
    {
        internal NetworkAgentOption Option;
        internal Dictionary<string, int> SeenNames;
        internal Dictionary<NetworkAgentOption, Device> Devices;

        internal ScanTask(NetworkAgentOption option, Dictionary<string, int> seenNames, Dictionary<NetworkAgentOption, Device> devices)
        {
            Option = option;
            SeenNames = seenNames;
            Devices = devices;
        }
    }

    /// <summary>
    /// Selects whether GetKeysToRemove returns matching or non-matching keys.
    /// </summary>
    private enum FilterMode
    {
        Exclude = 0,
        Include = 1
    }
}
