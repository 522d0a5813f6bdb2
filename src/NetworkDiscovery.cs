using System;
using System.Collections.Generic;
using System.Threading;
using LANLANIA;

/// <summary>
/// Runs one discovery pass and exposes its outcome through HasErrors, ErrorLog and the private
/// networkScanner that the nested collectors read.
/// </summary>
internal sealed class NetworkDiscovery
{
    /// <summary>
    /// A route whose type column holds this number as text is skipped by NextHopCollector and
    /// RouteCollector. The comparison is against the string form of the number, not a parsed
    /// integer.
    /// </summary>
    private const int InvalidRouteType = 2;

    /// <summary>
    /// Set to true by Discover when the scanner reports messages. Nothing in this class resets it,
    /// so it stays true once set.
    /// </summary>
    internal bool HasErrors = false;
    /// <summary>
    /// Collects a header from LogError followed by every scanner message, one per line. It is only
    /// appended to, never cleared.
    /// </summary>
    internal string ErrorLog = String.Empty;
    /// <summary>
    /// Read once when the instance is created, so a later assignment to AppLauncher.TaskInfo does
    /// not reach this object. It supplies the agent list and the paramOidLabels keys that Discover
    /// and ParameterCollector iterate.
    /// </summary>
    private CTaskInfo taskInfo = AppLauncher.TaskInfo;
    /// <summary>
    /// Stays null until Discover reaches the point where it builds the scanner. Every collector
    /// dereferences it, so calling a Collect method before a successful Discover ends in a
    /// DiscoveryException.
    /// </summary>
    private NetworkScanner networkScanner = null;

    internal NetworkDiscovery()
    {
    }

    /// <summary>
    /// Runs in a fixed order: gather ranges, ping them and wait, map live addresses to agents,
    /// build one option per endpoint, then refresh devices through NetworkScanner. Messages from
    /// the scanner are recorded in HasErrors and ErrorLog without throwing. Any exception thrown
    /// along the way becomes a DiscoveryException.
    /// </summary>
    internal void Discover()
    {
        IpRangeSet ranges = null;
        ChangeTracker tracker = null;
        System.Threading.Thread loader = null;
        System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429108159));
        // progress is a running record of which steps have finished. If an exception occurs, it is
        // passed to LogException so the trace shows how far the method got.
        String progress = ResourceStrings.ResolveString(429118070);
        progress = progress + ResourceStrings.ResolveString(429108127);
        Dictionary<string, NetworkAgentOption> agentsByEndpoint;
        Dictionary<string, int> rangeCounts;
        Dictionary<string, IpRangeSet> rangesByAgent;
        NetworkAgentOption option;
        string endpoint;
        int rangeCount;

        try
        {
            // ranges is both passed to the ping thread as its state object and logged by its
            // TotalCount.
            ranges = FolderScanner.GetIPs_Gather();
            progress = progress + ResourceStrings.ResolveString(429108065);
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429108075) + ranges.TotalCount);
            // tracker is shared with the worker thread. Its aliveIPs keys are read only after
            // Join, and they drive the address loop below.
            tracker = new ChangeTracker();
            progress = progress + ResourceStrings.ResolveString(429108048);
            Exception loadError = null;
            loader = new System.Threading.Thread(delegate (object state)
            {
                try
                {
                    tracker.AsyncPing(state);
                }
                catch (Exception loadEx)
                {
                    loadError = loadEx;
                }
            });
            loader.Start(ranges);
            // Join blocks until AsyncPing returns, so aliveIPs is complete before it is
            // read below. An exception thrown inside AsyncPing is kept on that thread and raised
            // again here, so the catch block of this method turns it into a DiscoveryException.
            loader.Join();
            loader = null;
            if (loadError != null)
            {
                throw loadError;
            }
            progress = progress + ResourceStrings.ResolveString(429108058);
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429108012) + tracker.aliveIPs.Count);
            // agentsByEndpoint holds the chosen option per endpoint, rangeCounts holds the
            // TotalCount of the range that chose it, and rangesByAgent maps each agent's ip to
            // that agent's IpRangeSet.
            agentsByEndpoint = new Dictionary<string, NetworkAgentOption>();
            rangeCounts = new Dictionary<string, int>();
            rangesByAgent = new Dictionary<string, IpRangeSet>();
            progress = progress + ResourceStrings.ResolveString(429107979);

            // Every agent in lstAgentOption gets an entry keyed by its ip. This lets the
            // rangesByAgent indexer in the loop below find each agent without a
            // KeyNotFoundException. Agents that share an ip overwrite one another with a set built
            // from the same ip.
            foreach (NetworkAgentOption agent in taskInfo.lstAgentOption)
            {
                rangesByAgent[agent.ip] = new IpRangeSet(agent.ip);
            }
            progress = progress + ResourceStrings.ResolveString(429107997);

            // Each live address is tested against every agent, so one address can yield several
            // candidate options, one per agent whose range contains it.
            foreach (string address in tracker.aliveIPs.Keys)
            {
                foreach (NetworkAgentOption agent in taskInfo.lstAgentOption)
                {
                    // An agent only handles addresses that fall inside the IpRangeSet built from
                    // its own ip. Agents whose range excludes the address are passed over.
                    if (!rangesByAgent[agent.ip].Contains(address))
                    {
                        continue;
                    }
                    option = new NetworkAgentOption(agent, address);
                    // The list is cleared so that only the OIDs added here are requested for this
                    // address: every key of paramOidLabels, one single value and three subtrees.
                    option.OIDs.Clear();
                    foreach (object oid in taskInfo.paramOidLabels.Keys)
                    {
                        option.OIDs.Add(new NetworkAgentOption.OID(oid.ToString(), OIDAction.Get));
                    }
                    option.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429119083), OIDAction.Get));
                    option.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429107943), OIDAction.GetSubtree));
                    option.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429107960), OIDAction.GetSubtree));
                    option.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429107922), OIDAction.GetSubtree));
                    // Options are deduplicated on this endpoint key, which joins option.ip and
                    // option.port. Candidates that produce the same key compete for a single slot.
                    endpoint = option.ip + ResourceStrings.ResolveString(429121651) + option.port;
                    // The size of the agent's range serves as the tiebreaker: the smaller the
                    // range, the more specific the agent is taken to be for that endpoint.
                    rangeCount = rangesByAgent[agent.ip].TotalCount;
                    if (!agentsByEndpoint.ContainsKey(endpoint))
                    {
                        // The first candidate for an endpoint is stored. A later one replaces it
                        // only when its range count is strictly smaller. For example, if agent A
                        // with 256 addresses is stored first and agent B with 16 produces the same
                        // endpoint, B replaces A because 16 < 256. Equal counts keep the earlier
                        // option.
                        rangeCounts[endpoint] = rangeCount;
                        agentsByEndpoint[endpoint] = option;
                    }
                    else if (!rangeCounts.ContainsKey(endpoint) || rangeCounts[endpoint] > rangeCount)
                    {
                        rangeCounts[endpoint] = rangeCount;
                        agentsByEndpoint[endpoint] = option;
                    }
                }
            }
            progress = progress + ResourceStrings.ResolveString(429107892);
            // The scanner gets exactly one option per distinct endpoint, taken from the winners in
            // agentsByEndpoint.
            networkScanner = new NetworkScanner(new List<NetworkAgentOption>(agentsByEndpoint.Values));
            // After this call, networkScanner.Devices and networkScanner.Messages hold the results
            // that the collectors and the checks below read.
            networkScanner.RefreshDevices();
            progress = progress + ResourceStrings.ResolveString(429107902);
            // Scanner messages are treated as soft errors. The header from LogError is added once,
            // only when at least one message exists, and Discover still returns normally.
            if (networkScanner.Messages.Count > 0)
            {
                HasErrors = true;
                ErrorLog = ErrorLog + LogError(ObjectTypes.SNMPData.ToString());
            }
            // Each message is both appended to ErrorLog on its own line and traced as an error.
            foreach (string message in networkScanner.Messages)
            {
                ErrorLog = ErrorLog + message + Environment.NewLine;
                System.Diagnostics.Trace.TraceError(message);
            }
            // Both lines log a count taken from networkScanner.Devices, one through Count and one
            // through Values.Count.
            progress = progress + ResourceStrings.ResolveString(429107840) + networkScanner.Devices.Count.ToString() + ResourceStrings.ResolveString(429123269);
            progress = progress + ResourceStrings.ResolveString(429107869) + networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
            progress = progress + ResourceStrings.ResolveString(429117679);
        }
        catch (Exception ex)
        {
            // LogException traces the full exception with the progress text and returns a shorter
            // message. That message becomes the DiscoveryException text, and the original
            // exception is kept as its inner exception.
            string error = LogException(ex, progress, ObjectTypes.SNMPData.ToString());
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429107825));

            throw new DiscoveryException(error, ex);
        }

        System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429107798));
    }

    /// <summary>
    /// Builds a display list from names while leaving out two excluded values. Writing S for the
    /// string resolved from 429116751, names [a, b] with current c give a S b S c. With current a,
    /// the result is a S b S, because the substring check finds a, and the last two characters are
    /// then cut. An empty names array with an excluded current returns an empty string.
    /// </summary>
    private static string JoinNames(string[] names, string current)
    {
        string result = string.Empty;

        foreach (string name in names)
        {
            // These are the same two values that GetSortedNames drops, so the joined list and
            // SortedKeys agree on what is left out.
            if (name != ResourceStrings.ResolveString(429128384) && name != ResourceStrings.ResolveString(429118544))
            {
                result = result + name + ResourceStrings.ResolveString(429116751);
            }
        }
        // The test is a substring Contains on the joined text, not a list lookup. current is
        // therefore skipped whenever its text already occurs anywhere in result.
        if (!result.Contains(current) && current != ResourceStrings.ResolveString(429128384) && current != ResourceStrings.ResolveString(429118544))
        {
            result = result + current;
        }
        // Removes the two characters at the end of result, but only when result ends with the
        // string added after each name.
        if (result.EndsWith(ResourceStrings.ResolveString(429116751)))
        {
            result = result.Substring(0, result.Length - 2);
        }

        return result;
    }

    /// <summary>
    /// Keys of device.IPs without the two excluded names. Array.Sort uses the default string
    /// comparer, which is culture-sensitive, so the order can differ between cultures.
    /// </summary>
    private static string[] GetSortedNames(Device device)
    {
        List<string> names = new List<string>();
        foreach (string name in device.IPs.Keys)
        {
            if (name != ResourceStrings.ResolveString(429128384) && name != ResourceStrings.ResolveString(429118544))
            {
                names.Add(name);
            }
        }
        string[] sorted = names.ToArray();
        Array.Sort<string>(sorted);

        return sorted;
    }

    /// <summary>
    /// Reads one OID value from a device and never throws. It returns ExtractValue of the stored
    /// oidValueString when the key exists, a warning-backed fallback string when it is absent, and
    /// a different fallback string if any exception occurs. Callers therefore always get text, even
    /// for a missing column.
    /// </summary>
    private static string GetParameterValue(Device device, string oid, string parameterName, ObjectTypes objectType)
    {
        string value = string.Empty;
        try
        {
            // GetParameters() is called again for the lookup below rather than stored, so both
            // calls must return the same parameters for the value to match the check.
            if (!device.GetParameters().ContainsKey(oid))
            {
                // parameterName and oid are passed as format arguments to the resolved message.
                // objectType only prefixes the warning text.
                System.Diagnostics.Trace.TraceWarning(objectType.ToString() + ResourceStrings.ResolveString(429107764), parameterName, oid);
                value = ResourceStrings.ResolveString(429107722);
            }
            else
            {
                value = ChangeReportWriter.ExtractValue(device.GetParameters()[oid].oidValueString);
            }
        }
        catch (Exception)
        {
            // Any exception from GetParameters, the indexer or ExtractValue ends here, so a
            // failure reading one column never stops a collector's loop.
            value = ResourceStrings.ResolveString(429107682);
        }
        return value;
    }

    /// <summary>
    /// Returns the last four dot-separated parts of an OID, which the collectors use as the per-row
    /// key for route and address table entries.
    /// </summary>
    private static string GetIpSuffix(string oid)
    {
        return GetLastParts(oid, 4);
    }

    /// <summary>
    /// Returns the last part of an OID, which InterfaceCollector uses to group interface-table
    /// columns by interface index.
    /// </summary>
    private static string GetIndexSuffix(string oid)
    {
        return GetLastParts(oid, 1);
    }

    /// <summary>
    /// Splits oid on '.' and concatenates its last count parts in their original order, each
    /// followed by the resolved string, then cuts one trailing character when result ends with that
    /// string. For "a.b.c.d.e.f" and count 4, it reads parts[2] through parts[5], that is c, d, e
    /// and f. An OID with fewer than count parts throws IndexOutOfRangeException, which the calling
    /// collector turns into a DiscoveryException.
    /// </summary>
    private static string GetLastParts(string oid, int count)
    {
        string result = string.Empty;
        string[] parts = oid.Split(new char[] { '.' });
        // remaining counts down from count to 1, so parts.Length - remaining moves forward from
        // the earliest wanted part to the last one.
        for (int remaining = count; remaining > 0; remaining--)
        {
            result = result + parts[parts.Length - remaining] + ResourceStrings.ResolveString(429122777);
        }
        if (result.EndsWith(ResourceStrings.ResolveString(429122777)))
        {
            result = result.Substring(0, result.Length - 1);
        }
        return result;
    }

    /// <summary>
    /// Formats a header from AppResources.ResourceText011 with objectType. It traces that header
    /// with progress and the full exception.ToString(), and returns only the header plus
    /// exception.Message for use as the DiscoveryException text.
    /// </summary>
    private static string LogException(Exception exception, string progress, string objectType)
    {
        string message = string.Format(AppResources.ResourceText011(), objectType) + Environment.NewLine;
        System.Diagnostics.Trace.TraceError(message + ResourceStrings.ResolveString(429107710) + progress + Environment.NewLine + exception.ToString());
        return message + ResourceStrings.ResolveString(429115665) + exception.Message + ResourceStrings.ResolveString(429115665);
    }

    /// <summary>
    /// Builds the same header LogException uses, traces it as an error and returns it. Discover
    /// calls it once before appending scanner messages to ErrorLog.
    /// </summary>
    private static string LogError(string objectType)
    {
        string message = string.Format(AppResources.ResourceText011(), objectType) + Environment.NewLine;
        System.Diagnostics.Trace.TraceError(ResourceStrings.ResolveString(429107657) + message);
        return message;
    }

    /// <summary>
    /// Builds one row per device and per paramOidLabels key found in that device's
    /// GetParameters() dictionary. Keys the
    /// device lacks are skipped silently.
    /// </summary>
    internal sealed class ParameterCollector
    {
        /// <summary>
        /// The NetworkDiscovery whose taskInfo and networkScanner this collector reads. Being
        /// nested, it can reach those private fields directly.
        /// </summary>
        private NetworkDiscovery owner;
        internal bool IsSet = false;
        internal string Summary = String.Empty;

        internal ParameterCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            IsSet = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// Loops over every device and, inside that, every paramOidLabels key, so row order follows
        /// devices first and then label keys. Label comes from the paramOidLabels entry and
        /// OidValue is the raw oidValueString, not passed through ExtractValue.
        /// </summary>
        internal List<ParameterCollector.ParameterRow> CollectParameters()
        {
            int count = 0;
            List<ParameterCollector.ParameterRow> rows = new List<ParameterCollector.ParameterRow>();
            ParameterCollector.ParameterRow row = null;
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119287));
            String progress = ResourceStrings.ResolveString(429118070);
            try
            {
                // Both the ParameterCollector and the other collectors start progress with the
                // device count; the first dereference of networkScanner happens here, inside the
                // try.
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                // header keeps the text up to the device count, so each later reset drops the
                // accumulated per-device text.
                string header = progress;
                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    foreach (string oid in owner.taskInfo.paramOidLabels.Keys)
                    {
                        if (!device.GetParameters().ContainsKey(oid))
                        {
                            continue;
                        }
                        row = new ParameterCollector.ParameterRow();
                        // progress gains the device text before the row is filled, so an exception
                        // while reading this device's values leaves the device named in the log.
                        progress = progress + device.ToString() + ResourceStrings.ResolveString(429123269);
                        row.Label = owner.taskInfo.paramOidLabels[oid].ToString();
                        row.OidValue = device.GetParameters()[oid].oidValueString;
                        row.Identifier = device.sysName + ResourceStrings.ResolveString(429116398) + owner.taskInfo.paramOidLabels[oid];
                        // Title joins deviceID, Kind and the OID, so two rows of one device differ by
                        // their OID.
                        row.Title = device.deviceID + ResourceStrings.ResolveString(429116390) + row.Kind + ResourceStrings.ResolveString(429116390) + oid;
                        rows.Add(row);
                        // Resetting to header plus the running row count keeps progress from
                        // growing with every row. After a failure it shows how many rows had been
                        // completed.
                        progress = header + ResourceStrings.ResolveString(429117726) + (++count).ToString() + ResourceStrings.ResolveString(429123269);
                    }
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                // Failures are tagged with NetworkParameter as the object type in the logged
                // header.
                string error = LogException(ex, progress, ObjectTypes.NetworkParameter.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119200));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119190));

            return rows;
        }

        /// <summary>
        /// A plain data holder for one device and label pair. Kind defaults to NetworkParameter,
        /// and CollectParameters places it in Title.
        /// </summary>
        internal sealed class ParameterRow
        {
            public ObjectTypes Kind = ObjectTypes.NetworkParameter;
            public string Title = String.Empty;
            public string Identifier = String.Empty;
            public string Label = String.Empty;
            public string OidValue = String.Empty;
        }
    }

    /// <summary>
    /// Produces one NextHopRow per device listing the distinct next-hop values in its route table,
    /// excluding the device's own names.
    /// </summary>
    internal sealed class NextHopCollector
    {
        private NetworkDiscovery owner;
        internal bool HasRoutes = false;
        internal string Summary = String.Empty;

        internal NextHopCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            HasRoutes = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// Groups each device's route-table OIDs by destination, drops routes typed as invalid, and
        /// reads each remaining next hop. Hops are kept once each in a dictionary used as a set. A
        /// row is added for every device, even one with no usable routes.
        /// </summary>
        internal List<NextHopCollector.NextHopRow> CollectNextHops()
        {
            int count = 0;
            List<NextHopCollector.NextHopRow> rows = new List<NextHopCollector.NextHopRow>();
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429117440));
            String progress = ResourceStrings.ResolveString(429118070);
            // nextHopPrefix and routeTypePrefix are column prefixes inside the route table.
            // Appending a destination key to them gives the full OID of that column for that
            // route.
            string routeTable = ResourceStrings.ResolveString(429119456);
            string nextHopPrefix = routeTable + ResourceStrings.ResolveString(429117967);
            string routeTypePrefix = routeTable + ResourceStrings.ResolveString(429117968);

            try
            {
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                string header = progress;

                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    progress = progress + device.ToString() + ResourceStrings.ResolveString(429123269);
                    // routes maps each destination key to every route-table OID of the device that
                    // ends with it, so all columns of one route sit together.
                    Dictionary<string, Dictionary<string, NetworkDeviceParameter>> routes = new Dictionary<string, Dictionary<string, NetworkDeviceParameter>>();
                    foreach (string oid in device.GetParameters().Keys)
                    {
                        if (!oid.StartsWith(routeTable))
                        {
                            continue;
                        }
                        // Two OIDs that share their last four parts fall into the same destination
                        // group, whatever column they belong to.
                        string destination = GetIpSuffix(oid);
                        if (!routes.ContainsKey(destination))
                        {
                            routes[destination] = new Dictionary<string, NetworkDeviceParameter>();
                        }
                        routes[destination][oid] = device.GetParameters()[oid];
                    }

                    // The device's own names, plus one value GetSortedNames excludes, form the set
                    // of next hops to ignore. The match is exact through List.Contains.
                    List<string> ownNames = new List<string>(GetSortedNames(device));
                    ownNames.Add(ResourceStrings.ResolveString(429128384));
                    NextHopCollector.NextHopRow row = new NextHopCollector.NextHopRow();
                    // hops serves as a set: only the keys matter, and a repeated next hop
                    // overwrites its own entry.
                    Dictionary<string, int> hops = new Dictionary<string, int>();

                    foreach (KeyValuePair<string, Dictionary<string, NetworkDeviceParameter>> route in routes)
                    {
                        string destination = route.Key;
                        Dictionary<string, NetworkDeviceParameter> values = route.Value;
                        if (!values.ContainsKey(routeTypePrefix + destination))
                        {
                            // A route with no type column is still processed after the warning.
                            // Only a type column whose text equals InvalidRouteType causes a skip.
                            System.Diagnostics.Trace.TraceWarning(ObjectTypes.NetworkRoute.ToString() + ResourceStrings.ResolveString(429119436) + routeTypePrefix + destination);
                        }
                        else if (values[routeTypePrefix + destination].oidValueString == InvalidRouteType.ToString())
                        {
                            continue;
                        }

                        // A missing next-hop column yields GetParameterValue's fallback text. That
                        // text is then kept as a hop unless it matches one of ownNames.
                        string hop = GetParameterValue(device, nextHopPrefix + destination, ResourceStrings.ResolveString(429119382), row.Kind);
                        if (!ownNames.Contains(hop))
                        {
                            hops[hop] = 0;
                        }
                    }
                    // Entries gets each distinct hop once, after every route of this device has
                    // been examined.
                    foreach (string hop in hops.Keys)
                    {
                        row.Entries.Add(hop);
                    }
                    // Description and Title are set even when Entries is empty, so every device
                    // has a NextHop row.
                    row.Description = device.sysName + ResourceStrings.ResolveString(429119331);
                    row.Title = device.deviceID + ResourceStrings.ResolveString(429116390) + row.Kind;
                    rows.Add(row);
                    // progress is reset to the header with the number of devices completed,
                    // dropping the device text appended above.
                    progress = header + ResourceStrings.ResolveString(429117726) + (++count).ToString() + ResourceStrings.ResolveString(429123269);
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                string error = LogException(ex, progress, ObjectTypes.NextHop.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119356));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119313));

            return rows;
        }

        /// <summary>
        /// Data for one device. Kind defaults to NextHop and is used both in Title and as the
        /// object type in GetParameterValue warnings.
        /// </summary>
        internal sealed class NextHopRow
        {
            public ObjectTypes Kind = ObjectTypes.NextHop;
            public string Title = String.Empty;
            public string Description = String.Empty;
            public List<string> Entries = new List<string>();
        }
    }

    /// <summary>
    /// Produces one InterfaceRow per interface index found in each device's interface table, with
    /// the address table used to gather aliases.
    /// </summary>
    internal sealed class InterfaceCollector
    {
        private NetworkDiscovery owner;
        internal bool HasInterfaces = false;
        internal string Summary = String.Empty;

        internal InterfaceCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            HasInterfaces = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// Works in three passes per device: group interface-table OIDs by index, map address-table
        /// entries to the interface index each reports, then build one row per index from the
        /// interface columns.
        /// </summary>
        internal List<InterfaceCollector.InterfaceRow> CollectInterfaces()
        {
            List<InterfaceCollector.InterfaceRow> rows = new List<InterfaceCollector.InterfaceRow>();
            InterfaceCollector.InterfaceRow row = null;

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429118093));
            String progress = ResourceStrings.ResolveString(429118070);
            // Every interface column prefix below is interfaceTable plus a column string. The
            // row's index is appended to each to form the full OID.
            string interfaceTable = ResourceStrings.ResolveString(429118079);
            string ipAddressPrefix = interfaceTable + ResourceStrings.ResolveString(429118033);
            string netMaskPrefix = interfaceTable + ResourceStrings.ResolveString(429118042);
            string mtuPrefix = interfaceTable + ResourceStrings.ResolveString(429117987);
            string speedPrefix = interfaceTable + ResourceStrings.ResolveString(429118004);
            string physicalAddressPrefix = interfaceTable + ResourceStrings.ResolveString(429118013);
            string adminStatusPrefix = interfaceTable + ResourceStrings.ResolveString(429117958);
            string operStatusPrefix = interfaceTable + ResourceStrings.ResolveString(429117967);
            string interfaceTypePrefix = interfaceTable + ResourceStrings.ResolveString(429117968);
            string descriptionPrefix = interfaceTable + ResourceStrings.ResolveString(429117977);
            string addressTable = ResourceStrings.ResolveString(429117923);
            string addressIndexPrefix = addressTable + ResourceStrings.ResolveString(429118042);

            try
            {
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                string header = progress;
                int count = 0;

                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    // Grouping by GetIndexSuffix puts every column of one interface under its
                    // index. The inner dictionaries only decide which indexes exist; the row
                    // values are read again through GetParameterValue.
                    Dictionary<string, Dictionary<string, NetworkDeviceParameter>> interfaces = new Dictionary<string, Dictionary<string, NetworkDeviceParameter>>();
                    foreach (string oid in device.GetParameters().Keys)
                    {
                        if (!oid.StartsWith(interfaceTable))
                        {
                            continue;
                        }
                        // The last part of each OID is taken as the interface index, for example f
                        // from "a.b.c.d.e.f".
                        string index = GetIndexSuffix(oid);
                        if (!interfaces.ContainsKey(index))
                        {
                            interfaces[index] = new Dictionary<string, NetworkDeviceParameter>();
                        }
                        interfaces[index][oid] = device.GetParameters()[oid];
                    }

                    // The address table holds several columns per address, so seenAddresses makes
                    // sure each address key is handled once.
                    Dictionary<string, int> seenAddresses = new Dictionary<string, int>();
                    // Maps the index value each address reports to that address, or to several
                    // addresses joined with the resolved separator.
                    Dictionary<string, string> addressesByIndex = new Dictionary<string, string>();
                    foreach (string oid in device.GetParameters().Keys)
                    {
                        if (!oid.StartsWith(addressTable))
                        {
                            continue;
                        }
                        // The address key is the last four parts of the address-table OID, the
                        // same suffix form used for route destinations.
                        string address = GetIpSuffix(oid);
                        if (seenAddresses.ContainsKey(address))
                        {
                            continue;
                        }
                        seenAddresses[address] = 0;
                        // A missing index column returns GetParameterValue's fallback string.
                        // Addresses with no index therefore gather under that fallback as their
                        // key.
                        string interfaceIndex = GetParameterValue(device, addressIndexPrefix + address, ResourceStrings.ResolveString(429117906), new InterfaceCollector.InterfaceRow().Kind);
                        // The first address for an index becomes its value, and continue skips the
                        // append step below.
                        if (!addressesByIndex.ContainsKey(interfaceIndex))
                        {
                            addressesByIndex[interfaceIndex] = address;
                            continue;
                        }
                        // A later address is appended only when its text does not already occur in
                        // the joined value, tested with a substring Contains.
                        if (!addressesByIndex[interfaceIndex].Contains(address))
                        {
                            addressesByIndex[interfaceIndex] = addressesByIndex[interfaceIndex] + ResourceStrings.ResolveString(429116751) + address;
                        }
                    }

                    // One row is built per index key, each filled through GetParameterValue, so
                    // missing columns get fallback text instead of failing.
                    foreach (KeyValuePair<string, Dictionary<string, NetworkDeviceParameter>> entry in interfaces)
                    {
                        row = new InterfaceCollector.InterfaceRow();
                        progress = progress + device.ToString() + ResourceStrings.ResolveString(429123269);
                        string index = entry.Key;
                        // Each field is the interface's column OID, that is prefix plus index,
                        // read through GetParameterValue with this row's Kind for warnings.
                        row.IpAddress = GetParameterValue(device, ipAddressPrefix + index, ResourceStrings.ResolveString(429117871), row.Kind);
                        row.NetMask = GetParameterValue(device, netMaskPrefix + index, ResourceStrings.ResolveString(429117885), row.Kind);
                        row.Mtu = GetParameterValue(device, mtuPrefix + index, ResourceStrings.ResolveString(429117827), row.Kind);
                        row.Speed = GetParameterValue(device, speedPrefix + index, ResourceStrings.ResolveString(429117840), row.Kind);
                        row.PhysicalAddress = GetParameterValue(device, physicalAddressPrefix + index, ResourceStrings.ResolveString(429117796), row.Kind);
                        row.AdminStatus = GetParameterValue(device, adminStatusPrefix + index, ResourceStrings.ResolveString(429117802), row.Kind);
                        row.OperStatus = GetParameterValue(device, operStatusPrefix + index, ResourceStrings.ResolveString(429117766), row.Kind);
                        row.InterfaceType = GetParameterValue(device, interfaceTypePrefix + index, ResourceStrings.ResolveString(429117778), row.Kind);
                        row.InterfaceDescription = GetParameterValue(device, descriptionPrefix + index, ResourceStrings.ResolveString(429117741), row.Kind);
                        // Alias is set only when addressesByIndex has a key equal to this row's
                        // IpAddress text. Otherwise it stays empty.
                        if (addressesByIndex.ContainsKey(row.IpAddress))
                        {
                            row.Alias = addressesByIndex[row.IpAddress];
                        }
                        // Detail always has sysName and IpAddress. The NetMask part is added only
                        // when NetMask is not blank after Trim, and the Alias part only when Alias
                        // is not blank.
                        row.Detail = device.sysName + ResourceStrings.ResolveString(429117758) + row.IpAddress + ResourceStrings.ResolveString(429115665) + (row.NetMask.Trim().Length > 0 ? ResourceStrings.ResolveString(429120097) + row.NetMask + ResourceStrings.ResolveString(429120106) : string.Empty) + (row.Alias.Trim().Length > 0 ? ResourceStrings.ResolveString(429117706) + row.Alias + ResourceStrings.ResolveString(429115665) : string.Empty);
                        // Including the index makes Title unique for each interface of one device.
                        row.Title = device.deviceID + ResourceStrings.ResolveString(429116390) + row.Kind + ResourceStrings.ResolveString(429116390) + index;
                        rows.Add(row);
                        progress = header + ResourceStrings.ResolveString(429117726) + (++count).ToString() + ResourceStrings.ResolveString(429123269);
                    }
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                string error = LogException(ex, progress, ObjectTypes.NetworkInterface.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429117682));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429117656));

            return rows;
        }

        /// <summary>
        /// Data for one interface. Every field starts as an empty string, so Alias and the Trim
        /// checks in Detail never meet null.
        /// </summary>
        internal sealed class InterfaceRow
        {
            public ObjectTypes Kind = ObjectTypes.NetworkInterface;
            public string Title = String.Empty;
            public string Detail = String.Empty;
            public string IpAddress = String.Empty;
            public string NetMask = String.Empty;
            public string Mtu = String.Empty;
            public string Speed = String.Empty;
            public string PhysicalAddress = String.Empty;
            public string AdminStatus = String.Empty;
            public string OperStatus = String.Empty;
            public string InterfaceType = String.Empty;
            public string InterfaceDescription = String.Empty;
            public string Alias = String.Empty;
        }
    }

    /// <summary>
    /// Produces one DeviceRow per scanned device, with identity, SNMP version, ping state and a
    /// display string.
    /// </summary>
    internal sealed class DeviceCollector
    {
        private NetworkDiscovery owner;
        internal bool HasDevices = false;
        internal string Summary = String.Empty;

        internal DeviceCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            HasDevices = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// Copies per-device properties into a row and builds Display from sysName plus either the
        /// joined key names or representingIP, depending on the SNMP version.
        /// </summary>
        internal List<DeviceCollector.DeviceRow> CollectDevices()
        {
            int count = 0;
            List<DeviceCollector.DeviceRow> rows = new List<DeviceCollector.DeviceRow>();
            DeviceCollector.DeviceRow row = null;
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119109));
            String progress = ResourceStrings.ResolveString(429118070);
            try
            {
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                string header = progress;
                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    row = new DeviceCollector.DeviceRow();
                    progress = progress + device.ToString() + ResourceStrings.ResolveString(429123269);
                    row.IsPing = device.isPing;
                    row.Version = device.supportedSnmp.ToString();
                    row.DeviceID = device.deviceID;
                    row.Hostname = device.sysName;
                    row.Status = device.Status;
                    // SortedKeys is computed once here and also feeds JoinNames for Display.
                    row.SortedKeys = GetSortedNames(device);
                    // SysName stays null when the device lacks this parameter, because
                    // DeviceRow.SysName has no initializer.
                    if (device.GetParameters().ContainsKey(ResourceStrings.ResolveString(429119083)))
                    {
                        row.SysName = device.GetParameters()[ResourceStrings.ResolveString(429119083)].oidValueString;
                    }
                    row.Display = device.sysName + ResourceStrings.ResolveString(429116398);
                    // Only devices whose version is neither UnsupportedDevice nor Unknown get the
                    // joined key names. For those two, Display carries device.representingIP alone.
                    if (device.supportedSnmp != SNMPVersion.UnsupportedDevice && device.supportedSnmp != SNMPVersion.Unknown)
                    {
                        row.Display = row.Display + JoinNames(row.SortedKeys, device.representingIP);
                    }
                    else
                    {
                        row.Display = row.Display + device.representingIP;
                    }
                    // Title uses a different separator string from the other collectors' titles.
                    row.Title = device.deviceID + ResourceStrings.ResolveString(429124701) + row.Kind;
                    rows.Add(row);
                    progress = header + ResourceStrings.ResolveString(429117726) + (++count).ToString() + ResourceStrings.ResolveString(429123269);
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                string error = LogException(ex, progress, ObjectTypes.NetworkDevice.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119052));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119031));

            return rows;
        }

        /// <summary>
        /// Data for one device. SortedKeys, Status and SysName start as null, unlike the string
        /// fields that start empty.
        /// </summary>
        internal sealed class DeviceRow
        {
            public ObjectTypes Kind = ObjectTypes.NetworkDevice;
            public string Title = String.Empty;
            public string Display = String.Empty;
            public string[] SortedKeys;
            public string Status;
            public string SysName;
            internal string Version = SNMPVersion.Unknown.ToString();
            internal bool IsPing = true;
            public string DeviceID = String.Empty;
            public string Hostname = String.Empty;
        }
    }

    /// <summary>
    /// Produces one SubnetRow per device listing the distinct subnets built from its address table.
    /// </summary>
    internal sealed class SubnetCollector
    {
        private NetworkDiscovery owner;
        internal bool HasSubnets = false;
        internal string Summary = String.Empty;

        internal SubnetCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            HasSubnets = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// For each unique address in a device's address table, it reads the mask and tries to
        /// build a Subnet; if that fails, it keeps raw address and mask text. A row is added for
        /// every device, even one with no address entries.
        /// </summary>
        internal List<SubnetCollector.SubnetRow> CollectSubnets()
        {
            List<SubnetCollector.SubnetRow> rows = new List<SubnetCollector.SubnetRow>();
            SubnetCollector.SubnetRow row = null;
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429117575));
            String progress = ResourceStrings.ResolveString(429118070);
            string addressTable = ResourceStrings.ResolveString(429117923);
            string addressIndexPrefix = addressTable + ResourceStrings.ResolveString(429118042);
            // netMaskPrefix shares addressTable with the index prefix but uses a different column
            // string, so it reads the mask for each address key.
            string netMaskPrefix = addressTable + ResourceStrings.ResolveString(429117987);

            try
            {
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                // Unlike the other collectors, progress is not updated per device here, so a
                // failure logs only the device count.
                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    row = new SubnetCollector.SubnetRow();
                    // seenAddresses skips the extra address-table columns that repeat the same
                    // address key.
                    Dictionary<string, int> seenAddresses = new Dictionary<string, int>();
                    // subnets works as a set of subnet text, so two addresses that produce the
                    // same text give one member.
                    Dictionary<string, int> subnets = new Dictionary<string, int>();

                    foreach (string oid in device.GetParameters().Keys)
                    {
                        if (!oid.StartsWith(addressTable))
                        {
                            continue;
                        }
                        string address = GetIpSuffix(oid);
                        if (seenAddresses.ContainsKey(address))
                        {
                            continue;
                        }
                        seenAddresses[address] = 0;
                        string interfaceIndex = GetParameterValue(device, addressIndexPrefix + address, ResourceStrings.ResolveString(429117906), row.Kind);
                        string netMask = GetParameterValue(device, netMaskPrefix + address, ResourceStrings.ResolveString(429117542), row.Kind);
                        string subnetText = string.Empty;
                        // A mask that is missing, and so comes back as fallback text, or a mask
                        // the Subnet type rejects, lands in the catch instead of aborting the
                        // device.
                        try
                        {
                            Subnet subnet = new Subnet(address, netMask);
                            subnetText = subnet.ToShortString();
                        }
                        catch (Exception)
                        {
                            // The fallback keeps the raw address and mask joined by a resolved
                            // string, so the member is still listed.
                            subnetText = address + ResourceStrings.ResolveString(429120720) + netMask;
                        }
                        subnets[subnetText] = 0;
                    }
                    // Members gets each distinct subnet text once, after all of the device's
                    // addresses have been examined.
                    foreach (string subnetText in subnets.Keys)
                    {
                        row.Members.Add(subnetText);
                    }
                    row.Description = device.sysName + ResourceStrings.ResolveString(429117567);
                    row.Title = device.deviceID + ResourceStrings.ResolveString(429116390) + row.Kind;
                    rows.Add(row);
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                string error = LogException(ex, progress, ObjectTypes.Subnets.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429117519));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429117475));

            return rows;
        }

        /// <summary>
        /// Data for one device. Kind defaults to Subnets, and Members starts empty so devices with
        /// no addresses still get a valid list.
        /// </summary>
        internal sealed class SubnetRow
        {
            public ObjectTypes Kind = ObjectTypes.Subnets;
            public string Title = String.Empty;
            public string Description = String.Empty;
            public List<string> Members = new List<string>();
        }
    }

    /// <summary>
    /// Produces one SnmpDataRow per device, carrying its full parameter dictionary together with
    /// display and identity fields.
    /// </summary>
    internal sealed class SnmpDataCollector
    {
        private NetworkDiscovery owner;
        internal bool HasSnmpData = false;
        internal string Summary = String.Empty;

        internal SnmpDataCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            HasSnmpData = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// Mirrors CollectDevices for identity, SortedKeys and Display, but also stores the
        /// device's parameter dictionary and puts a resolved prefix in front of Title.
        /// </summary>
        internal List<SnmpDataCollector.SnmpDataRow> CollectSnmpData()
        {
            int count = 0;
            List<SnmpDataCollector.SnmpDataRow> rows = new List<SnmpDataCollector.SnmpDataRow>();
            SnmpDataCollector.SnmpDataRow row = null;
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429119003));
            String progress = ResourceStrings.ResolveString(429118070);
            try
            {
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                string header = progress;
                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    row = new SnmpDataCollector.SnmpDataRow();
                    progress = progress + device.ToString() + ResourceStrings.ResolveString(429123269);
                    row.IsPing = device.isPing;
                    row.Version = device.supportedSnmp.ToString();
                    row.DeviceID = device.deviceID;
                    row.Hostname = device.sysName;
                    row.SortedKeys = GetSortedNames(device);
                    // Parameters holds whatever GetParameters returns for this device, replacing
                    // the empty dictionary from the field initializer.
                    row.Parameters = device.GetParameters();
                    row.Display = device.sysName + ResourceStrings.ResolveString(429116398);
                    // The same version rule as in CollectDevices applies: the joined names are
                    // used only for versions other than UnsupportedDevice and Unknown.
                    if (device.supportedSnmp != SNMPVersion.UnsupportedDevice && device.supportedSnmp != SNMPVersion.Unknown)
                    {
                        row.Display = row.Display + JoinNames(row.SortedKeys, device.representingIP);
                    }
                    else
                    {
                        row.Display = row.Display + device.representingIP;
                    }
                    // The resolved prefix in front of deviceID gives these titles a different form
                    // from the DeviceRow titles of the same device.
                    row.Title = ResourceStrings.ResolveString(429118912) + device.deviceID + ResourceStrings.ResolveString(429116390) + row.Kind;
                    rows.Add(row);
                    progress = header + ResourceStrings.ResolveString(429117726) + (++count).ToString() + ResourceStrings.ResolveString(429123269);
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                string error = LogException(ex, progress, ObjectTypes.SNMPData.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429118923));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429118901));

            return rows;
        }

        /// <summary>
        /// Data for one device's raw SNMP values. SortedKeys starts as null; Parameters starts as
        /// an empty dictionary.
        /// </summary>
        internal sealed class SnmpDataRow
        {
            public string[] SortedKeys;
            public ObjectTypes Kind = ObjectTypes.SNMPData;
            public string Title = String.Empty;
            public string Display = String.Empty;
            internal string Version = SNMPVersion.Unknown.ToString();
            internal bool IsPing = true;
            public string DeviceID = String.Empty;
            public string Hostname = String.Empty;
            public Dictionary<string, NetworkDeviceParameter> Parameters = new Dictionary<string, NetworkDeviceParameter>();
        }
    }

    /// <summary>
    /// Produces RouteRow entries for every route of each device whose type is not InvalidRouteType,
    /// with duplicates per device merged on a composite key.
    /// </summary>
    internal sealed class RouteCollector
    {
        private NetworkDiscovery owner;
        internal bool HasRoutes = false;
        internal string Summary = String.Empty;

        internal RouteCollector(NetworkDiscovery discovery)
        {
            owner = discovery;
            HasRoutes = false;
            Summary = String.Empty;
        }

        /// <summary>
        /// Groups route-table OIDs by destination like CollectNextHops, then reads all route
        /// columns for each kept destination. Each route is turned into subnet text, and rows that
        /// build the same Key within one device are reduced to a single row.
        /// </summary>
        internal List<RouteCollector.RouteRow> CollectRoutes()
        {
            List<RouteCollector.RouteRow> rows = new List<RouteCollector.RouteRow>();

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429118873));
            String progress = ResourceStrings.ResolveString(429118070);
            // Each prefix is routeTable plus a column string. Some column strings are shared with
            // the interface prefixes in CollectInterfaces, but here they follow routeTable.
            string routeTable = ResourceStrings.ResolveString(429119456);
            string destinationPrefix = routeTable + ResourceStrings.ResolveString(429118033);
            string maskPrefix = routeTable + ResourceStrings.ResolveString(429118042);
            string protocolPrefix = routeTable + ResourceStrings.ResolveString(429117987);
            string agePrefix = routeTable + ResourceStrings.ResolveString(429118004);
            string weightPrefix = routeTable + ResourceStrings.ResolveString(429118013);
            string flagsPrefix = routeTable + ResourceStrings.ResolveString(429117958);
            string nextHopPrefix = routeTable + ResourceStrings.ResolveString(429117967);
            string routeTypePrefix = routeTable + ResourceStrings.ResolveString(429117968);
            string descriptionPrefix = routeTable + ResourceStrings.ResolveString(429119483);
            string summaryPrefix = routeTable + ResourceStrings.ResolveString(429118790);
            string namePrefix = routeTable + ResourceStrings.ResolveString(429118792);
            string statusPrefix = routeTable + ResourceStrings.ResolveString(429118802);
            string detailsPrefix = routeTable + ResourceStrings.ResolveString(429118756);

            try
            {
                progress = progress + ResourceStrings.ResolveString(429117894) + owner.networkScanner.Devices.Values.Count.ToString() + ResourceStrings.ResolveString(429123269);
                string header = progress;
                int count = 0;

                foreach (Device device in owner.networkScanner.Devices.Values)
                {
                    progress = progress + device.ToString() + ResourceStrings.ResolveString(429123269);
                    // routes maps each four-part destination suffix to all route-table OIDs of
                    // this device ending in it.
                    Dictionary<string, Dictionary<string, NetworkDeviceParameter>> routes = new Dictionary<string, Dictionary<string, NetworkDeviceParameter>>();
                    foreach (string oid in device.GetParameters().Keys)
                    {
                        if (!oid.StartsWith(routeTable))
                        {
                            continue;
                        }
                        string destination = GetIpSuffix(oid);
                        if (!routes.ContainsKey(destination))
                        {
                            routes[destination] = new Dictionary<string, NetworkDeviceParameter>();
                        }
                        routes[destination][oid] = device.GetParameters()[oid];
                    }

                    // routesByKey is rebuilt for each device, so merging on Key only happens
                    // within one device.
                    Dictionary<string, RouteCollector.RouteRow> routesByKey = new Dictionary<string, RouteCollector.RouteRow>();
                    foreach (KeyValuePair<string, Dictionary<string, NetworkDeviceParameter>> route in routes)
                    {
                        string destination = route.Key;
                        Dictionary<string, NetworkDeviceParameter> values = route.Value;
                        // As in CollectNextHops, a route with no type column is kept after a
                        // warning, and only a type value equal to InvalidRouteType is skipped.
                        if (!values.ContainsKey(routeTypePrefix + destination))
                        {
                            System.Diagnostics.Trace.TraceWarning(ObjectTypes.NetworkRoute.ToString() + ResourceStrings.ResolveString(429119436) + routeTypePrefix + destination);
                        }
                        else if (values[routeTypePrefix + destination].oidValueString == InvalidRouteType.ToString())
                        {
                            continue;
                        }

                        // Every column is read through GetParameterValue, so missing columns
                        // become fallback text rather than exceptions.
                        RouteCollector.RouteRow row = new RouteCollector.RouteRow();
                        row.Destination = GetParameterValue(device, destinationPrefix + destination, ResourceStrings.ResolveString(429118766), row.Kind);
                        row.Mask = GetParameterValue(device, maskPrefix + destination, ResourceStrings.ResolveString(429118776), row.Kind);
                        row.Gateway = GetParameterValue(device, nextHopPrefix + destination, ResourceStrings.ResolveString(429119382), row.Kind);
                        row.Protocol = GetParameterValue(device, protocolPrefix + destination, ResourceStrings.ResolveString(429118741), row.Kind);
                        row.Age = GetParameterValue(device, agePrefix + destination, ResourceStrings.ResolveString(429118690), row.Kind);
                        row.Weight = GetParameterValue(device, weightPrefix + destination, ResourceStrings.ResolveString(429118719), row.Kind);
                        row.Flags = GetParameterValue(device, flagsPrefix + destination, ResourceStrings.ResolveString(429118676), row.Kind);
                        // RouteOwner is read from the same type column that the skip check above
                        // inspects.
                        row.RouteOwner = GetParameterValue(device, routeTypePrefix + destination, ResourceStrings.ResolveString(429118625), row.Kind);
                        row.RouteDescription = GetParameterValue(device, descriptionPrefix + destination, ResourceStrings.ResolveString(429118643), row.Kind);
                        row.RouteSummary = GetParameterValue(device, summaryPrefix + destination, ResourceStrings.ResolveString(429118606), row.Kind);
                        row.RouteName = GetParameterValue(device, namePrefix + destination, ResourceStrings.ResolveString(429118623), row.Kind);
                        row.RouteStatus = GetParameterValue(device, statusPrefix + destination, ResourceStrings.ResolveString(429118569), row.Kind);
                        row.RouteDetails = GetParameterValue(device, detailsPrefix + destination, ResourceStrings.ResolveString(429118534), row.Kind);

                        string subnetText = string.Empty;
                        // A Destination equal to this resolved value, one of the two values
                        // GetSortedNames excludes, is used as the subnet text directly with no
                        // Subnet parsing.
                        if (row.Destination == ResourceStrings.ResolveString(429118544))
                        {
                            subnetText = row.Destination;
                        }
                        else
                        {
                            // Subnet is built from Destination and RouteName. Any exception falls
                            // back to the two raw values joined by a resolved string.
                            try
                            {
                                Subnet subnet = new Subnet(row.Destination, row.RouteName);
                                subnetText = subnet.ToShortString();
                            }
                            catch (Exception)
                            {
                                subnetText = row.Destination + ResourceStrings.ResolveString(429120720) + row.RouteName;
                            }
                        }

                        // Key combines sysName, Mask, subnetText and Gateway. Two routes of one
                        // device that agree on all four collapse into one row.
                        row.Key = device.sysName + ResourceStrings.ResolveString(429118502) + row.Mask + ResourceStrings.ResolveString(429118517) + subnetText + ResourceStrings.ResolveString(429118522) + row.Gateway + ResourceStrings.ResolveString(429115665);
                        row.Title = device.deviceID + ResourceStrings.ResolveString(429116390) + subnetText + ResourceStrings.ResolveString(429116390) + row.Kind;
                        // When a Key repeats, the later route overwrites the earlier row, so the
                        // last one read wins.
                        routesByKey[row.Key] = row;
                    }

                    // Rows are appended device by device, after all of that device's routes have
                    // been merged.
                    foreach (RouteCollector.RouteRow row in routesByKey.Values)
                    {
                        rows.Add(row);
                    }
                    // progress is reset to the header with the number of devices completed.
                    progress = header + ResourceStrings.ResolveString(429117726) + (++count).ToString() + ResourceStrings.ResolveString(429123269);
                }
                progress = progress + ResourceStrings.ResolveString(429117679);
            }
            catch (Exception ex)
            {
                string error = LogException(ex, progress, ObjectTypes.NetworkRoute.ToString());
                System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429118487));

                throw new DiscoveryException(error, ex);
            }

            System.Diagnostics.Trace.TraceInformation(ResourceStrings.ResolveString(429108209));

            return rows;
        }

        /// <summary>
        /// Data for one route. Key drives the merge in CollectRoutes, and Title includes subnetText
        /// and Kind.
        /// </summary>
        internal sealed class RouteRow
        {
            public ObjectTypes Kind = ObjectTypes.NetworkRoute;
            public string Title = String.Empty;
            public string Key = String.Empty;
            public string Tag = String.Empty;
            public string Destination = String.Empty;
            public string Mask = String.Empty;
            public string Gateway = String.Empty;
            /// <summary>
            /// Protocol, Age, Weight, Flags and RouteStatus start with a resolved default instead
            /// of an empty string. CollectRoutes overwrites all of them with GetParameterValue
            /// results.
            /// </summary>
            public string Protocol = ResourceStrings.ResolveString(429118864);
            public string Age = ResourceStrings.ResolveString(429118864);
            public string Weight = ResourceStrings.ResolveString(429118864);
            public string Flags = ResourceStrings.ResolveString(429118864);
            public string RouteOwner = String.Empty;
            public string RouteDescription = String.Empty;
            public string RouteSummary = String.Empty;
            public string RouteName = String.Empty;
            public string RouteStatus = ResourceStrings.ResolveString(429118864);
            public string RouteDetails = String.Empty;
        }
    }
}
