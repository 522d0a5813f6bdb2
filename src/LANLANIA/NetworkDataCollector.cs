/*
 * Discovers network devices over SNMP in stages and gathers their data into a shared device table.
 * CollectDevices starts one thread per agent option to check for an agent, read the system name
 * and interface count, and walk the interface and IP address tables. After joining all of those,
 * it starts one thread per distinct IP set to run each option's own OID queries and file the
 * device under an ID built from its first real MAC address and port. It then trims each SNMP
 * device's parameters against the static include and exclude OID lists. Worker threads share
 * m_lock to guard the device table, the error list and the first stage's dictionaries.
 */
#region #libraries
using System;
using System.Diagnostics;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;
using System.Threading;
using System.Net.NetworkInformation;
#endregion

namespace LANLANIA
{
    class NetworkDataCollector
    {
        /// <summary>
        /// Include list: when it has entries, only parameters whose OID matches a key (exactly or
        /// through the Omission check) are kept. It is static, so every collector instance shares
        /// it.
        /// </summary>
        internal static Dictionary<string, bool> oidsCollect = new Dictionary<string, bool>();
        /// <summary>
        /// Exclude list: parameters whose OID matches a key here are dropped. It is static and
        /// applied after oidsCollect.
        /// </summary>
        internal static Dictionary<string, bool> oidsNoCollect = new Dictionary<string, bool>();
        /// <summary>
        /// Explored devices keyed by the ID from DefineDeviceID; written by worker threads under
        /// m_lock, so a later device with the same ID replaces an earlier one.
        /// </summary>
        internal Dictionary<string, NetworkDevice> devices = new Dictionary<string, NetworkDevice>();
        /// <summary>
        /// Error texts from every stage and from SnmpQuery instances; worker threads append to it
        /// under m_lock.
        /// </summary>
        internal List<string> lstErrors = new List<string>();
        /// <summary>
        /// Private variables
        /// </summary>
        List<NetworkAgentOption> inDevOptions = new List<NetworkAgentOption>();
        /// <summary>
        /// Single lock shared by all worker threads for devices, lstErrors and the usedIPs and
        /// localDevices dictionaries of the first stage.
        /// </summary>
        object m_lock = new object();

        enum KindOfMatching { Match, NoMatch }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="devOptions"></param>
        internal NetworkDataCollector(List<NetworkAgentOption> devOptions)
        {
            // Keeps the caller's list object itself, so later changes to that list are seen by
            // CollectDevices.
            inDevOptions = devOptions;
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="ip"></param>
        internal NetworkDataCollector(string ip)
        {
            // Builds an option from the bare address; everything else comes from
            // NetworkAgentOption's own constructor.
            NetworkAgentOption net_opt = new NetworkAgentOption(ip);
            inDevOptions.Add(net_opt);
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="devOption"></param>
        internal NetworkDataCollector(NetworkAgentOption devOption)
        {
            inDevOptions.Add(devOption);
        }

        /// <summary>
        /// Collect devices from the local network
        /// </summary>
        internal void CollectDevices()
        {
            // Any exception ends the remaining stages; whatever devices were already stored stay
            // in the devices table.
            try
            {
                // Keys are IPsToString results of discovered devices, or the requested ip when
                // discovery returned null; the int value is unused.
                Dictionary<string, int> usedIPs = new Dictionary<string, int>(); //NetInterfaces Ips from the discovered Devices.
                Dictionary<NetworkAgentOption, NetworkDevice> localDevices = new Dictionary<NetworkAgentOption, NetworkDevice>(); //All discovered devices.
                List<Thread> threads = new List<Thread>();
                NetworkAgentOption net_opt;
                int i;
                NetworkDevice dev;

                //Getting Interfaces from devices
                foreach (NetworkAgentOption opt in inDevOptions)
                {
                    // One thread per option, so slow or silent agents are probed in parallel
                    // rather than one after another.
                    threads.Add(new Thread(new ParameterizedThreadStart(GetRequiredDataDevice)));
                    threads[threads.Count - 1].Start(new RequiredDataDeviceThreadParams(opt, usedIPs, localDevices));
                }

                // All first-stage threads must finish before localDevices and usedIPs are read, or
                // the second stage would see a partial result.
                i = 0;
                while (i < threads.Count)
                {
                    threads[i].Join();
                    i++;
                }

                Trace.TraceInformation("EXPLORE:--1--Detected devices: ");
                foreach (NetworkDevice d in localDevices.Values)
                {
                    Trace.TraceInformation(new string(' ', 8) + d.ToString());
                }

                //Exploring in the entire subnet
                threads = new List<Thread>();
                // Two options that reach the same device produce equal IPsToString keys; the first
                // one removes the key from usedIPs and later ones are skipped, so each IP set is
                // explored once.
                foreach (KeyValuePair<NetworkAgentOption, NetworkDevice> pairOptDev in localDevices)
                {
                    net_opt = pairOptDev.Key;
                    dev = pairOptDev.Value;
                    //Avoid re-scaning a known interface
                    if (!usedIPs.ContainsKey(dev.IPsToString())) continue;
                    usedIPs.Remove(dev.IPsToString());
                    // SaveAllDataDevice stores into devices itself, so these threads return
                    // nothing.
                    threads.Add(new Thread(new ParameterizedThreadStart(SaveAllDataDevice)));
                    threads[threads.Count - 1].Start(new AllDataDeviceThreadParams(net_opt, dev));
                }

                // The filtering below walks devices and must not start until every explorer thread
                // has stored its device.
                i = 0;
                while (i < threads.Count)
                {
                    threads[i].Join();
                    i++;
                }

                //Show in log what's discovered
                Trace.TraceInformation("EXPLORE:--2--Devices explored:");
                foreach (NetworkDevice d in devices.Values)
                {
                    Trace.TraceInformation(new string(' ', 8) + d.ToString());
                }

                //Removing unnecessary information
                foreach (KeyValuePair<string, NetworkDevice> pairDevIdDev in devices)
                {
                    dev = pairDevIdDev.Value;

                    // With an include list, every parameter that matches none of its OIDs is
                    // dropped. Devices without SNMP are skipped because they have no walked
                    // parameters.
                    if (oidsCollect.Count > 0)
                    {
                        if (dev.supportedSnmp != SNMPVersion.UnsupportedDevice &&
                            dev.supportedSnmp != SNMPVersion.Unknown)
                        {
                            // The OIDs are collected into a separate list first because removing
                            // keys from dev.parameters while enumerating its keys would throw.
                            List<string> wrongOids = GetListFavoritOids(dev.parameters, oidsCollect, KindOfMatching.NoMatch);
                            foreach (string oid in wrongOids)
                                dev.parameters.Remove(oid);
                        }
                    }
                    if (oidsNoCollect.Count > 0)
                    {
                        if (dev.supportedSnmp != SNMPVersion.UnsupportedDevice &&
                            dev.supportedSnmp != SNMPVersion.Unknown)
                        {
                            // Same two-step removal as above, but this time the matching OIDs are
                            // dropped.
                            List<string> wrongOids = GetListFavoritOids(dev.parameters, oidsNoCollect, KindOfMatching.Match);
                            foreach (string oid in wrongOids)
                                dev.parameters.Remove(oid);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Records only the exception type and message; the full text goes to the trace
                // log.
                lstErrors.Add(e.GetType().Name + ": " + e.Message);
                Trace.TraceInformation(Program.ExString(e));
            }
        }

        /// <summary>
        /// Return all favorites
        /// </summary>
        /// <param name="devparams"></param>
        /// <param name="matchOids"></param>
        /// <param name="Match"></param>
        /// <returns></returns>
        private List<string> GetListFavoritOids(Dictionary<string, NetworkDeviceParameter> devparams, Dictionary<string, bool> matchOids, KindOfMatching kindOfMatching)
        {
            // Builds the result as a new list, so the caller can remove these OIDs from devparams
            // afterwards.
            List<string> lstOids = new List<string>();
            bool match;

            foreach (string oid in devparams.Keys)
            {
                // An OID matches when it is an exact key of matchOids or when the Omission check
                // reports a hit against those keys.
                match = matchOids.ContainsKey(oid);
                match = match || Omission.MaskedTailOrColumnIsFound(oid, matchOids);

                // Match returns the OIDs that hit the list and NoMatch those that miss it, so one
                // routine serves both the exclude and include filters.
                if (kindOfMatching == KindOfMatching.Match && match) //If contains key
                    lstOids.Add(oid);
                else if (kindOfMatching == KindOfMatching.NoMatch && !match) //If doesn't contain key
                    lstOids.Add(oid);
            }

            return lstOids;
        }

        /// <summary>
        /// Defines the ID of a device.
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        private string DefineDeviceID(NetworkDevice dev, NetworkAgentOption opt)
        {
            // Takes the first non-empty NetInterfaces key that is not a generated placeholder,
            // that is the first real MAC address in dictionary order.
            string devID = "";

            foreach (string ndevIp in dev.NetInterfaces.Keys)
            {
                if (ndevIp.Length <= 0 || ndevIp.EndsWith(Globals.devIDFictitious)) continue;
                devID = ndevIp;
                break;
            }

            if (devID.Length == 0)
            {
                // Fallback when every interface key is a generated GUID or there are none, for
                // example an unsupported device.
                devID = "IP_" + opt.ip; //This IP represents the original device for a requested ip.
            }

            // The port is always appended, so the same device queried on two ports yields two IDs,
            // such as "<MAC>:<port>" or "IP_<ip>:<port>".
            devID = devID + ":" + opt.port;

            return devID;
        }

        #region Model Methods

        /// <summary>
        /// Discover a device and catch all oids 
        /// in the sub tree for each entry
        /// </summary>
        /// <param name="ainput"></param>
        /// <returns></returns>
        private void SaveAllDataDevice(object oParam)
        {
            // The device came from GetRequiredDataDevice for this same option, so representingIP
            // is the address the device was asked on.
            AllDataDeviceThreadParams tParams = oParam as AllDataDeviceThreadParams;
            tParams.dev.representingIP = tParams.opt.ip;
            tParams.dev.deviceID = DefineDeviceID(tParams.dev, tParams.opt);

            // Devices with no usable SNMP version keep only their placeholder data and are stored
            // without a query.
            if (tParams.dev.supportedSnmp != SNMPVersion.UnsupportedDevice &&
                tParams.dev.supportedSnmp != SNMPVersion.Unknown)
            {
                ExploreDevice(tParams.opt, tParams.dev);
            }

            // The lock is needed because several explorer threads write into devices at once.
            lock (m_lock)
            {
                devices[tParams.dev.deviceID] = tParams.dev;
            }
        }

        /// <summary>
        /// Thread entry for the first stage: runs the typed overload and records its result into
        /// the shared dictionaries.
        /// </summary>
        private void GetRequiredDataDevice(object oParam)
        {
            RequiredDataDeviceThreadParams oDevListParam = oParam as RequiredDataDeviceThreadParams;
            NetworkDevice tDev = GetRequiredDataDevice(oDevListParam.opt);

            lock (m_lock)
            {
                // A found device marks its IP set as used and is remembered under its option for
                // the second stage.
                if (tDev != null)
                {
                    //Obtiene los IP de los dispositivos
                    oDevListParam.usedIPs[tDev.IPsToString()] = 0;
                    oDevListParam.localDevices[oDevListParam.opt] = tDev;
                }
                else
                {
                    // On failure only the requested ip is marked; no device entry is added, so
                    // nothing is explored for that option.
                    if (oDevListParam.opt.ip != null)
                        oDevListParam.usedIPs[oDevListParam.opt.ip] = 0;
                }
            }
        }

        /// <summary>
        /// Discover All interfaces/NetIPS from a Network Device
        ///  &iso.3.6.1.2.1.4.20.1 (IP-MIB::ipAddrTable)
        /// </summary>
        /// <param name="ainput"></param>
        /// <returns></returns>
        private NetworkDevice GetRequiredDataDevice(NetworkAgentOption opt)
        {
            // Returns null when the agent check failed with errors, a placeholder marked
            // UnsupportedDevice when it failed silently, or a device filled from sysName,
            // ifNumber, ifTable and ipAddrTable.
            string representingIP;
            NetworkDevice tDev;
            SnmpQuery sQuery;
            SNMPVersion version;
            string err;
            int infaceNumber;
            string ifTable, ifDescEntry, ifTypeEntry, ifPhysAddressEntry, ifOperStatusEntry;
            string ipAddressEntry, ifIndexIpEntry;
            string ipAdEntAddrEntry, ipAdEntIfIndexEntry, ipNetmaskEntry;
            Dictionary<string, NetworkDeviceParameter> propsOid_paramValue_ifTable;
            Dictionary<string, NetworkDeviceParameter> propsOid_paramValue_ipAdressTable;
            List<string> ifTableIndexes;
            NetInterface netInterface;
            int intIpAdEntIfIndex;
            string ipAdEntAddr, ipAdEntNetMask;
            IPRecord ipRec;//address
            Trace.TraceInformation("GetRequiredDataDevice--" + opt.ip + ":" + opt.port);
            representingIP = opt.ip;
            tDev = new NetworkDevice();

            //Check for server availability
            sQuery = new SnmpQuery(opt);
            // The SNMP version reported here decides which of the three outcomes is produced.
            version = sQuery.CheckSnmp(Globals.timeoutCheckSnmpCollect);

            if (version == SNMPVersion.Unknown || version == SNMPVersion.UnsupportedDevice)
            {
                // Only a check that produced errors is treated as a failure; the error list gets
                // the status line plus each query error on its own line.
                if (sQuery.lstErrors.Count > 0) //Avoid unnecesary logs
                {
                    tDev.Status = opt.ip + ":" + opt.port + ": " + Properties.Resources.STR_CHECK_NO_AGENT;
                    err = "";
                    foreach (string s in sQuery.lstErrors)
                        err = err + Environment.NewLine + s;
                    lock (m_lock) lstErrors.Add(tDev.Status + err);
                    tDev = null;
                }
                else
                {
                    tDev.supportedSnmp = SNMPVersion.UnsupportedDevice;
                    // The placeholder gets one IP record with interface index -1 and a host mask,
                    // so IPsToString and ID fallback still have an address.
                    tDev.IPs[representingIP] = new IPRecord(-1, representingIP, "255.255.255.255");
                    tDev.sysName = "(Unknown)" + representingIP;
                }
            }
            else
            {
                tDev.supportedSnmp = version;
                infaceNumber = 0;

                // Reads sysName and ifNumber; infaceNumber stays 0 when ifNumber is absent, and
                // then the table walks are skipped.
                GetCommonInfo(opt, tDev, ref infaceNumber);

                if (infaceNumber > 0)
                {
                    // Standard IF-MIB ifEntry and IP-MIB ipAddrEntry subtrees, each walked in one
                    // GetSubtree query.
                    ifTable = ".1.3.6.1.2.1.2.2.1";
                    propsOid_paramValue_ifTable = GetSubtreesOfParams(opt, ifTable);

                    ipAddressEntry = ".1.3.6.1.2.1.4.20.1";
                    propsOid_paramValue_ipAdressTable = GetSubtreesOfParams(opt, ipAddressEntry);

                    // ifEntry columns: 1 ifIndex, 2 ifDescr, 3 ifType, 6 ifPhysAddress and 8
                    // ifOperStatus; the row suffix is appended to each.
                    ifIndexIpEntry = ifTable + ".1"; //iso.3.6.1.2.1.2.2.1
                    ifPhysAddressEntry = ifTable + ".6";
                    ifDescEntry = ifTable + ".2";
                    ifOperStatusEntry = ifTable + ".8";
                    ifTypeEntry = ifTable + ".3";

                    //Get Ids from ifTable.
                    ifTableIndexes = FindRowIndexes(propsOid_paramValue_ifTable, ifIndexIpEntry);

                    // Row suffixes come from the values in the ifIndex column, e.g. ifIndex 3
                    // gives ".3", so the MAC is read from ifTable + ".6.3".
                    foreach (string idx in ifTableIndexes)
                    {
                        netInterface = new NetInterface();
                        //Core.ifIndex
                        if (propsOid_paramValue_ifTable.ContainsKey(ifIndexIpEntry + idx)) 
                            netInterface.ifIndex = OidValue2Int(propsOid_paramValue_ifTable[ifIndexIpEntry + idx], netInterface.ifIndex);

                        //Getting the ifPhysAddress of the iface.
                        if (propsOid_paramValue_ifTable.ContainsKey(ifPhysAddressEntry + idx))
                            netInterface.MAC = OidValue2ToPhysAddress(propsOid_paramValue_ifTable[ifPhysAddressEntry + idx]);

                        //Getting the ifDescr of the iface.
                        if (propsOid_paramValue_ifTable.ContainsKey(ifDescEntry + idx))
                            netInterface.ifDescr = OidValue2String(propsOid_paramValue_ifTable[ifDescEntry + idx]);

                        //Getting the ifOperStatus of the iface: up(1), down(2), testing(3), unknown(4), dormant(5), notPresent(6), lowerLayerDown(7).
                        if (propsOid_paramValue_ifTable.ContainsKey(ifOperStatusEntry + idx))
                            netInterface.ifOperStatus = OidValue2Int(propsOid_paramValue_ifTable[ifOperStatusEntry + idx], netInterface.ifOperStatus);

                        //Getting the ifType of the iface, RFC-3635.
                        if (propsOid_paramValue_ifTable.ContainsKey(ifTypeEntry + idx))
                            netInterface.ifType = OidValue2Int(propsOid_paramValue_ifTable[ifTypeEntry + idx], netInterface.ifType);

                        //If it isn't possible to record the MAC address, System generate a GUID with this aim.
                        if (string.IsNullOrEmpty(netInterface.MAC))
                        {
                            // A generated placeholder keeps the interface in the table; its suffix
                            // makes DefineDeviceID skip it.
                            netInterface.MAC = Guid.NewGuid().ToString() + Globals.devIDFictitious;
                        }

                        // Interfaces are keyed by MAC, so two rows reporting the same address
                        // leave only the later one.
                        tDev.NetInterfaces[netInterface.MAC] = netInterface;
                    }

                    // Get IPs of NetInterfaces -> .1.3.6.1.2.1.4.20.1.
                    if (propsOid_paramValue_ipAdressTable.Count > 0)
                    {
                        // ipAddrEntry columns: 1 ipAdEntAddr, 2 ipAdEntIfIndex and 3
                        // ipAdEntNetMask.
                        ipAdEntAddrEntry = ipAddressEntry + ".1"; //iso.3.6.1.2.1.4.20.1.1
                        ipAdEntIfIndexEntry = ipAddressEntry + ".2";
                        ipNetmaskEntry = ipAddressEntry + ".3";

                        //Get Rows indexes from ipAdEntAddr table.
                        ifTableIndexes = FindRowIndexes(propsOid_paramValue_ipAdressTable, ipAdEntAddrEntry);
                        //Gathering data from each interface.
                        foreach (string idx in ifTableIndexes)
                        {
                            //ipAdEntIfIndex
                            intIpAdEntIfIndex = -1;
                            //ipAdEntAddr
                            ipAdEntAddr = "";
                            //ipAdEntNetMask
                            ipAdEntNetMask = "";

                            //Core.ipAdEntIfIndex
                            if (propsOid_paramValue_ipAdressTable.ContainsKey(ipAdEntIfIndexEntry + idx)) 
                                intIpAdEntIfIndex = OidValue2Int(propsOid_paramValue_ipAdressTable[ipAdEntIfIndexEntry + idx], intIpAdEntIfIndex);

                            //Getting the ipAdEntAddr of the iface.
                            if (propsOid_paramValue_ipAdressTable.ContainsKey(ipAdEntAddrEntry + idx))
                                ipAdEntAddr = OidValue2String(propsOid_paramValue_ipAdressTable[ipAdEntAddrEntry + idx]);

                            //Getting the ipAdEntNetMask address of the iface.
                            if (propsOid_paramValue_ipAdressTable.ContainsKey(ipNetmaskEntry + idx))
                                ipAdEntNetMask = OidValue2String(propsOid_paramValue_ipAdressTable[ipNetmaskEntry + idx]);

                            // Rows without an address are only logged; an IP record needs the
                            // address as its key.
                            if (ipAdEntAddr.Length > 0)
                            {
                                ipRec = new IPRecord(intIpAdEntIfIndex, ipAdEntAddr, ipAdEntNetMask);
                                // Keyed by address, so a repeated address keeps the last row read.
                                tDev.IPs[ipAdEntAddr] = ipRec;
                            }
                            else
                            {
                                Trace.TraceInformation("oid_ipAdEntIfIndex + idx (" + ipAdEntIfIndexEntry + idx + ") is empty (" + "opt.ip" + "=" + representingIP + ")");
                            }
                        }
                    }
                    else
                    {
                        Trace.TraceInformation("Disovery: ipAddrTable not found for ip=" + representingIP);
                    }

                    // Guarantees at least one IP, the requested one with a host mask, when the
                    // agent exposes no usable ipAddrTable rows.
                    if (tDev.IPs.Count == 0)
                    {
                        tDev.IPs[representingIP] = new IPRecord(-1, representingIP, "255.255.255.255");
                    }
                }
            }
            Trace.TraceInformation("--GetRequiredDataDevice>>>" + opt.ip + ":" + opt.port);

            return tDev;
        }

        /// <summary>
        /// Return only those oids that possess a last rowIndex.
        /// </summary>
        /// <param name="dictOidValue"></param>
        /// <returns></returns>
        private List<string> FindRowIndexes(Dictionary<string, NetworkDeviceParameter> dictParams, string baseOid)
        {            
            // Uses each column value, not the OID tail, as the row index: an ipAdEntAddr value of
            // "a.b.c.d" gives ".a.b.c.d", which is also that table's row suffix.
            List<string> lstOids = new List<string>();

            foreach (KeyValuePair<string, NetworkDeviceParameter> pairOidParam in dictParams)
            {
                NetworkDeviceParameter param = pairOidParam.Value;

                // Skips null entries and entries whose isData flag is false, and keeps only OIDs
                // below baseOid + "." so other columns are ignored.
                if (param == null || !param.isData) continue;
                if (!pairOidParam.Key.StartsWith(baseOid + ".")) continue;

                lstOids.Add("." + param.ToString());
            }

            return lstOids;
        }

        /// <summary>
        /// Caller
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string OidValue2String(NetworkDeviceParameter param)
        {
            // Returns an empty string for a null parameter, which the callers treat as a missing
            // value.
            string ret = "";

            if (param != null)
            {
                ret = param.ToString();
            }
            else
            {
                Trace.TraceInformation("OidValue2String: param==null.");
            }

            return ret;
        }

        /// <summary>
        /// Cast Postion two of oid value.
        ///<para> Oid Value 0 is type.</para>
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string OidValue2ToPhysAddress(NetworkDeviceParameter param)
        {
            string ret = "";

            if (param != null)
            {
                byte[] bytes = param.oidValue;
                // PhysicalAddress.ToString gives uppercase hex digits without separators; an empty
                // byte array gives an empty string, which leads to the GUID placeholder.
                ret = (new PhysicalAddress(bytes)).ToString();
            }
            else
            {
                Trace.TraceInformation("OidValue2ToPhysAddress: param==null.");
            }

            return ret;
        }

        /// <summary>
        /// Casts the oid value to an integer.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private int OidValue2Int(NetworkDeviceParameter param,  int defVal)
        {
            // Receives the type code from CastOidValue; that code is not used here.
            int intType = 0;            
            int ret = defVal;

            if (param != null)
            {
                // defVal is passed to CastOidValue, and a null parameter returns it unchanged, so
                // the caller's current field value is kept.
                ret = param.CastOidValue(ret, ref intType);                
            }
            else
            {
                Trace.TraceInformation("OidValue2Int: param==null.");
            }

            return ret;
        }

        /// <summary>
        /// Obtain the substree of an oid table
        /// </summary>
        /// <param name="opt"></param>
        /// <param name="LastOid"></param>
        /// <returns></returns>
        private Dictionary<string, NetworkDeviceParameter> GetSubtreesOfParams(NetworkAgentOption opt, string oidTableEntry)
        {
            // Builds a new option from opt and replaces its OID list with one GetSubtree request
            // for the table entry.
            NetworkAgentOption nopt = new NetworkAgentOption(opt);
            nopt.OIDs.Clear();
            nopt.OIDs.Add(new NetworkAgentOption.OID(oidTableEntry, OIDAction.GetSubtree));

            SnmpQuery sQuery = new SnmpQuery(nopt);
            Dictionary<string, NetworkDeviceParameter> propsOid_paramValue = sQuery.ExecQuery();
            // Query errors are added under the lock because other worker threads write to
            // lstErrors too.
            lock (m_lock) lstErrors.AddRange(sQuery.lstErrors);

            return propsOid_paramValue;
        }

        /// <summary>
        /// Discover the common information of a network device
        /// </summary>
        /// <param name="opt"></param>
        /// <param name="ndev"></param>
        private void GetCommonInfo(NetworkAgentOption opt, NetworkDevice ndev, ref int ifNumber_i)
        {
            // A new option with only two exact scalar OIDs, so a single query reads both values.
            NetworkAgentOption nopt = new NetworkAgentOption(opt);
            nopt.OIDs.Clear();

            // sysName.0 from the SNMPv2-MIB system group.
            string exact_oid_sysName = ".1.3.6.1.2.1.1.5.0";
            nopt.OIDs.Add(new NetworkAgentOption.OID(exact_oid_sysName));

            // ifNumber.0, the interface count the caller uses to decide whether to walk the
            // tables.
            string oid_ifNumber = ".1.3.6.1.2.1.2.1.0";
            nopt.OIDs.Add(new NetworkAgentOption.OID(oid_ifNumber));

            SnmpQuery sQuery = new SnmpQuery(nopt);
            Dictionary<string, NetworkDeviceParameter> propsOid_paramValue = sQuery.ExecQuery();
            lock (m_lock) lstErrors.AddRange(sQuery.lstErrors);
            NetworkDeviceParameter param = null;
            int ifNumber = 0;

            if (propsOid_paramValue.ContainsKey(exact_oid_sysName))
            {
                ndev.sysName = propsOid_paramValue[exact_oid_sysName].ToString();
            }

            if (propsOid_paramValue.ContainsKey(oid_ifNumber))
            {
                param = propsOid_paramValue[oid_ifNumber];

                ifNumber = 0;
                // The out parameter is set only when ifNumber was returned; otherwise it keeps the
                // caller's value.
                ifNumber_i = param.CastOidValue(0, ref ifNumber);
            }
        }

        private void ExploreDevice(NetworkAgentOption opt, NetworkDevice dev)
        {
            // Runs the option's own OID list unchanged, unlike the discovery queries above.
            SnmpQuery sQuery = new SnmpQuery(opt);
            Dictionary<string, NetworkDeviceParameter> propsOid_paramValue = sQuery.ExecQuery();
            lock (m_lock) lstErrors.AddRange(sQuery.lstErrors);

            // Each result goes into parameters by OID, where a repeated OID keeps the last value,
            // and is also appended to parametersTemp in arrival order.
            foreach (NetworkDeviceParameter ndp in propsOid_paramValue.Values)
            {
                dev.parameters[ndp.oid] = ndp;
                dev.parametersTemp.Add(ndp);
            }
        }

        /// <summary>
        /// Bundles the option and device because ParameterizedThreadStart passes only one object to
        /// SaveAllDataDevice.
        /// </summary>
        private class AllDataDeviceThreadParams
        {
            internal NetworkAgentOption opt;
            internal NetworkDevice dev;

            internal AllDataDeviceThreadParams(NetworkAgentOption opt, NetworkDevice dev)
            {
                this.opt = opt;
                this.dev = dev;
            }
        }

        /// <summary>
        /// Carries the option plus the two dictionaries that every first-stage thread shares; they
        /// are written only under m_lock.
        /// </summary>
        private class RequiredDataDeviceThreadParams
        {
            internal NetworkAgentOption opt;
            internal Dictionary<string, int> usedIPs;
            internal Dictionary<NetworkAgentOption, NetworkDevice> localDevices;

            internal RequiredDataDeviceThreadParams(NetworkAgentOption opt, Dictionary<string, int> usedIPs,
                                                 Dictionary<NetworkAgentOption, NetworkDevice> localDevices)
            {
                this.opt = opt;
                this.usedIPs = usedIPs;
                this.localDevices = localDevices;
            }
        }

        #endregion
    }
}
