using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;
using Lextm.SharpSnmpLib.Messaging;
using LANLANIA;

/// <summary>
/// make request base on NetworkAgentOption.
/// </summary>
internal sealed partial class SnmpWalker
{
    NetworkAgentOption network_agent_option;

    /// <summary>
    /// error messages
    /// handle the message to sting and send the message out by the 
    /// errormessage to the caller
    /// </summary>
    internal List<String> errorMessages = new List<string>();

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="network_agent_option">agent</param>
    internal SnmpWalker(NetworkAgentOption network_agent_option)
    {
        this.network_agent_option = network_agent_option;
    }

    /// <summary>
    /// start probe
    /// for different version ,system engin ,work process
    /// </summary>
    /// <returns>return a dictionary contain all of required value</returns>
    internal Dictionary<String, NetworkDeviceParameter> ReadDeviceParameters()
    {
        IList<Variable> result = null;
        Dictionary<string,NetworkDeviceParameter>result_parameter = new Dictionary<string, NetworkDeviceParameter>();
        /////////////// start

        try {
            /// means it is not idtenfiy device
            bool flag = network_agent_option.version != SNMPVersion.Unknown
                     && network_agent_option.version != SNMPVersion.UnsupportedDevice;
            // Devices that are not identified yield an empty dictionary, and no request is sent.
            if (!flag)                /// if not identified will return an empty parameter
            {
                return result_parameter;
            }
            else                        /// if identified will go on
            {
                result = null;
                /// walk when no oid is given
                if (network_agent_option.OIDs.Count == 0)
                {
                    // With no OIDs configured, one walk starts from AppConfig.oidStartBulkCollect. The loop
                    // below then does nothing.
                    result = ActionWalk(network_agent_option, AppConfig.oidStartBulkCollect, OIDAction.Walk);
                    if (result != null)
                    {
                        SnmpResponseToDevParams(result, result_parameter);
                    }
                }
                /// more
                /// will normal it with switch
                for (int i = 0; i < network_agent_option.OIDs.Count; i++)
                {
                    OIDAction type = network_agent_option.OIDs[i].action;
                    // Each oid has its own try block, so one failing oid does not stop the ones
                    // after it.
                    try
                    {
                        if (type == OIDAction.GetSubtree || type == OIDAction.Walk)
                        {
                            result = ActionWalk(network_agent_option, network_agent_option.OIDs[i].oid, type);
                        }
                        else 
                        {
                            if (network_agent_option.OIDs[i].action == OIDAction.Get) {
                                result = ActionGet(network_agent_option, network_agent_option.OIDs[i]);
                            }
                            else if (network_agent_option.OIDs[i].action == OIDAction.GetNext) {
                                result = ActionGetNext(network_agent_option, network_agent_option.OIDs[i]);
                            }
                        }
                        if (result != null)
                        {
                            SnmpResponseToDevParams(result, result_parameter);
                        }
                    }
                    catch (Exception e)
                    {
                        SaveError(e, network_agent_option, String.Empty, ResourceStrings.ResolveString(429111796));
                        Trace.TraceInformation(e.ToString());
                    }
                }/// for
            }/// else
        }// try
        catch (Exception ee)
        {
            // Errors outside the per-oid loop are recorded too. Whatever was collected before them
            // is still returned.
            SaveError(ee, network_agent_option, String.Empty, ResourceStrings.ResolveString(429111749));
        }

        return result_parameter;
    }

    /// <summary>
    /// make agent to be exactly what it is then use
    /// </summary>
    /// <param name="timeout">use different time out value to find</param>
    /// <returns>version for this device</returns>
    internal SNMPVersion DetectVersion(int timeout)
    {
        /// trace information
        Trace.TraceInformation(ResourceStrings.ResolveString(429111766));
        /// initail return value as the current version
        SNMPVersion result = network_agent_option.version;
        /// deep copy the agent for later use
        network_agent_option = new NetworkAgentOption(network_agent_option);
        /// set time out value
        network_agent_option.timeout = timeout;
        // The probe sends a single GetNext for one fixed identifier. Any configured OIDs are
        // dropped so detection costs one request.
        network_agent_option.OIDs.Clear();
        network_agent_option.OIDs.Add(new NetworkAgentOption.OID(ResourceStrings.ResolveString(429119778), OIDAction.GetNext));
        ReadDeviceParameters();
        string logs = string.Empty;
        // The outcome is decided only by whether any error message exists, not by the values
        // returned. Nothing in this method clears errorMessages, so messages recorded earlier on
        // this instance also mark the device unsupported.
        if (errorMessages.Count > 0)
            result = SNMPVersion.UnsupportedDevice;
        foreach (string er in this.errorMessages)
            logs = logs + Environment.NewLine + er;
        /// trace for the final status
        Trace.TraceInformation(ResourceStrings.ResolveString(429111732) + result + logs);
        return result;
    }

    /// <summary>
    /// convert the internal version to Lextm's 
    /// </summary>
    /// <param name="version">version that defined in NetworkVersion</param>
    /// <returns>the version that this system can read</returns>
    internal static VersionCode ToVersionCode(SNMPVersion version)
    {
        // Unknown and UnsupportedDevice fall through to V2. Callers check for those values before
        // relying on this result.
        VersionCode result = VersionCode.V2;
        if (version == SNMPVersion.V1)
            result = VersionCode.V1;
        else if (version == SNMPVersion.V2)
            result = VersionCode.V2;
        else if (version == SNMPVersion.V3)
            result = VersionCode.V3;
        return result;
    }

    /// <summary>
    /// read a version and convert it into what i can use
    /// </summary>
    /// <param name="lextm_version">how lextm version code call </param>
    /// <returns>how i version code call </returns>
    internal static SNMPVersion FromVersionCode(VersionCode lextm_version)
    {
        // Any version code other than V1, V2 or V3 is reported as V2.
        SNMPVersion result = SNMPVersion.V2;
        if (lextm_version == VersionCode.V1)
            result = SNMPVersion.V1;
        else if (lextm_version == VersionCode.V2)
            result = SNMPVersion.V2;
        else if (lextm_version == VersionCode.V3)
            result = SNMPVersion.V3;
        return result;
    }

    /// <summary>
    /// Make a GET Version 1, Version 2 or Version 3 Request
    /// </summary>
    /// <param name="network_agent_option">origianl agent</param>
    /// <param name="oidinfo">oid to be </param>
    /// <returns>result</returns>
    private List<Variable> ActionGet(NetworkAgentOption network_agent_option, NetworkAgentOption.OID oidinfo)
    {
        VersionCode code = default(VersionCode);
        ISnmpMessage riquestresult = null;
        /// return value return by the request
        List<Variable> vars = new List<Variable>();

        bool flag = network_agent_option.version != SNMPVersion.Unknown
                 && network_agent_option.version != SNMPVersion.UnsupportedDevice;

        //////////
        if (!flag)
        {
            Trace.TraceWarning(AppLauncher.GetCallerName() + ResourceStrings.ResolveString(429111702) + network_agent_option.version);
            return vars;
        }

        try {
            code = ToVersionCode(network_agent_option.version);

            IPEndPoint ip = new IPEndPoint(IPAddress.Parse(network_agent_option.ip), network_agent_option.port);
            int timeout = network_agent_option.timeout;

            // vars first serves as the request's variable binding list. It is cleared and refilled
            // with the response below.
            Variable var = new Variable(new ObjectIdentifier(oidinfo.oid));
            vars.Add(var);

            if (network_agent_option.version != SNMPVersion.V3)
            {
                // Version 1 and 2c requests use request id 0 and the read community string.
                GetRequestMessage readrequest = new GetRequestMessage(0, code,
                    new OctetString(network_agent_option.communityRead), vars);
                riquestresult = readrequest.GetResponse(network_agent_option.timeout, ip);
            }
            else if (network_agent_option.version == SNMPVersion.V3)
            {
                ProviderPair pair; string user; ReportMessage report;
                // Version 3 needs a discovery report and provider pair before the request can be
                // built. This can throw, and the catch below records it.
                GetSecurityOptions(network_agent_option, out pair, out report, out user);
                GetRequestMessage readrequest = new GetRequestMessage(code,
                    Messenger.NextMessageId, Messenger.NextRequestId, 
                    new OctetString(user), vars, pair, report);
                riquestresult = readrequest.GetResponse(timeout, ip);
            }
        }
        catch (Exception exception) {
            SaveError(exception, network_agent_option, 
                ResourceStrings.ResolveString(429111671) + oidinfo.oid, ResourceStrings.ResolveString(429111674));
            Trace.TraceError(exception.ToString());
        }

        /// make the value empty and add result if there is any
        vars.Clear();
        // A null response means the request failed and an error is already recorded.
        if (riquestresult != null)
        {
            vars.AddRange(riquestresult.Pdu.Variables);
        }

        return vars;/// just return whatever i have got
    }

    /// <summary>
    /// Make a GetNext Version 1, Version 2 or Version 3 Request
    /// </summary>
    /// <param name="network_agent_option">origianl agent</param>
    /// <param name="oidinfo">oid to be </param>
    /// <returns>result</returns>
    private List<Variable> ActionGetNext(NetworkAgentOption network_agent_option, NetworkAgentOption.OID oidinfo)
    {
        VersionCode code = default(VersionCode);
        /// return value return by the request
        ISnmpMessage riquestresult = null;
        List<Variable> vars = new List<Variable>();

        bool flag = network_agent_option.version != SNMPVersion.Unknown
                 && network_agent_option.version != SNMPVersion.UnsupportedDevice;

        if (!flag)
        {
            Trace.TraceWarning(AppLauncher.GetCallerName() + ResourceStrings.ResolveString(429111702) + network_agent_option.version);
            return vars;
        }

        try
        {
            code = ToVersionCode(network_agent_option.version);
            IPEndPoint point = new IPEndPoint(IPAddress.Parse(network_agent_option.ip), network_agent_option.port);
            int timeout = network_agent_option.timeout;
            Variable variable = new Variable(new ObjectIdentifier(oidinfo.oid));

            vars.Add(variable);
            /// v1 v2 difference
            if (network_agent_option.version != SNMPVersion.V3)
            {
                // Version 1 and 2c use the read community string with request id 0.
                GetNextRequestMessage getnextrequestmessage = new GetNextRequestMessage(0, code, new OctetString(network_agent_option.communityRead), vars);
                riquestresult = getnextrequestmessage.GetResponse(network_agent_option.timeout, point);
            }
            else if (network_agent_option.version == SNMPVersion.V3)
            {

                ProviderPair pair; string user; ReportMessage report;
                // The user name used on the wire comes from the v3 settings through the out
                // parameter.
                GetSecurityOptions(network_agent_option, out pair, out report, out user);
                GetNextRequestMessage getnextrequestmessage = new GetNextRequestMessage(code,
                    Messenger.NextMessageId, Messenger.NextRequestId, 
                    new OctetString(user), vars, pair, report);
                riquestresult = getnextrequestmessage.GetResponse(timeout, point);
            }
        }
        catch (Exception e)
        {
            SaveError(e, network_agent_option,
                ResourceStrings.ResolveString(429111671) + oidinfo.oid, ResourceStrings.ResolveString(429111627));
            Trace.TraceError(e.ToString());
        }

        // On failure the list ends empty, so the requested oid is never returned as if it were a
        // value.
        vars.Clear();

        if (riquestresult != null)
        {
            vars.AddRange(riquestresult.Pdu.Variables);
        }
        return vars;/// just return whatever i have got
    }

    /// <summary>
    /// Aks snmp(Ver 1, Ver 2 or Ver3) to enum
    /// </summary>
    /// <param name="network_agent_option">the Device</param>
    /// <param name="oid">what do i want to ask this device</param>
    /// <param name="type">how does this oid should be asked</param>
    /// <returns>return any variable</returns>
    private IList<Variable> ActionWalk(NetworkAgentOption network_agent_option, string oid, OIDAction type)
    {
        IList<Variable> result_var = new List<Variable>();
        WalkMode mode = WalkMode.Default;
        /// find walkmode
        if (type == OIDAction.GetSubtree)
        {
            mode = WalkMode.WithinSubtree;
        }
        else if (type == OIDAction.Walk)
        {
            mode = WalkMode.Default;
        }

        /// Version Discrimination
        if (network_agent_option.version == SNMPVersion.V1)
        {
            // Version 1 has no GetBulk. A bulk size of 0 sends BulkAccum down the plain Walk path.
            BulkAccum(network_agent_option, oid, 0, mode, result_var);
        }
        else if (network_agent_option.version == SNMPVersion.V2
              || network_agent_option.version == SNMPVersion.V3) /// v2 v3
        {
            // Versions 2 and 3 start the bulk walk with the configured maxRepetitions. BulkAccum may
            // lower it on failure.
            BulkAccum(network_agent_option, oid, network_agent_option.maxRepetitions, mode, result_var);
        }
        // Versions other than V1, V2 and V3 send nothing and return an empty list.
        Trace.TraceInformation(ResourceStrings.ResolveString(429111588) + result_var.Count);
        return result_var;
    }

    /// <summary>
    /// walk version 1, 2 and 3
    /// </summary>
    /// <param name="network_agent_option">device</param>
    /// <param name="oid">what to ask in this device</param>
    /// <param name="maxRepetitions">0 for version 1</param>
    /// <param name="mode">how to be asked</param>
    /// <param name="varresult">the variables location to store</param>
    private void BulkAccum(NetworkAgentOption network_agent_option, string oid,
        int maxRepetitions, WalkMode mode, IList<Variable> varresult)
    {
        Trace.TraceInformation(ResourceStrings.ResolveString(429111615) + network_agent_option.ToString()
            + ResourceStrings.ResolveString(429111561) + oid + ResourceStrings.ResolveString(429111524) + maxRepetitions);
        Trace.TraceInformation(AppLauncher.BuildCallTrace(ResourceStrings.ResolveString(429111538)));
        bool flag = network_agent_option.version != SNMPVersion.Unknown
                 && network_agent_option.version != SNMPVersion.UnsupportedDevice;


        ////////////////////start
        if (!flag)
            Trace.TraceWarning(AppLauncher.GetCallerName() + ResourceStrings.ResolveString(429111702) + network_agent_option.version);
        else
        {
            VersionCode version = ToVersionCode(network_agent_option.version);
            IPEndPoint point = new IPEndPoint(IPAddress.Parse(network_agent_option.ip), network_agent_option.port);
            ObjectIdentifier start = new ObjectIdentifier(oid);
            List<Variable> result = new List<Variable>();
            string user = null;

            if (network_agent_option.version == SNMPVersion.V1)
            {
                user = network_agent_option.communityRead;
                try
                {
                    // The version 1 walk is not retried. A failure keeps the rows read so far and
                    // records an error.
                    Messenger.Walk(version, point, new OctetString(user), start, result, network_agent_option.timeout, mode);
                }
                catch (Exception e)
                {
                    SaveError(e, network_agent_option, string.Empty, ResourceStrings.ResolveString(429111495));
                    log_this_walk(e, network_agent_option, oid, 0, result.Count);
                }
                // Rows are copied even after an exception, so a partial version 1 walk still
                // reaches the caller.
                foreach (Variable var in result)
                    varresult.Add(var);
            }
            else if (network_agent_option.version == SNMPVersion.V2
                || network_agent_option.version == SNMPVersion.V3)
            {
                /// make v3 report
                ReportMessage report = null;
                ProviderPair result_pair = null;

                if (network_agent_option.version == SNMPVersion.V2)
                {
                    user = network_agent_option.communityRead;
                }
                else if (network_agent_option.version == SNMPVersion.V3)
                {
                    user = network_agent_option.securityV3.userName;
                    // For v3 the credential sent is the user name that GetSecurityOptions returns,
                    // together with its provider pair and discovery report.
                    GetSecurityOptions(network_agent_option, out result_pair, out report, out user);
                }
                try
                {
                    // The report and provider pair are null for version 2, which uses the
                    // community string only.
                    Messenger.BulkWalk(version, point, new OctetString(user), start, result, network_agent_option.timeout, maxRepetitions, mode, result_pair, report);
                    foreach (Variable variable in result)
                        varresult.Add(variable);
                }
                catch (Exception e)
                {
                    // Keep whatever the bulk walk gathered before it failed. The retry below only
                    // continues after these rows.
                    foreach (Variable variable in result)
                        varresult.Add(variable);
                    // varresult.Count here is the running total across all retries of this walk,
                    // not just this attempt.
                    log_this_walk(e, network_agent_option, oid, maxRepetitions, varresult.Count);
                    string oldstr = oid;
                    /// recursive the oid for update
                    if (result.Count > 0)
                    {
                        // The id of the last row returned is both the progress check and the
                        // resume point.
                        oldstr = result[result.Count - 1].Id.ToString();
                    }
                    // No progress means nothing came back, or the last returned id equals the
                    // start oid. Only then is the bulk size cut. If the walk got further, the
                    // retry keeps the same size and just resumes.
                    if (result.Count == 0 || (result.Count > 0 && oldstr == oid))
                    {
                        if (result.Count > 0 && oldstr == oid)
                        {
                            Trace.TraceInformation(ResourceStrings.ResolveString(429111504) + oid);
                        }
                        if (maxRepetitions > 1)
                        {
                            // Halve the bulk size when the walk made no progress. Math.Round uses
                            // banker's rounding, so 10 goes to 5, then 2 (2.5 rounds to even),
                            // then 1, then 0. 3 goes to 2 (1.5 rounds to 2), then 1, then 0.
                            maxRepetitions = (int)Math.Round(maxRepetitions / 2d, 0);
                        }
                        else
                        {
                            maxRepetitions = 0;
                        }
                    }
                    // Retry only while at least one repetition is left. Each failure without
                    // progress halves the size, so those retries end once it reaches 0.
                    if (maxRepetitions >= 1)
                    {
                        // Resume from the last id received rather than the original start oid, so
                        // rows already gathered are not fetched again.
                        if (result.Count > 0)
                        {
                            oid = oldstr;
                        }
                        // The recursive call appends straight into varresult. That is why the
                        // partial rows of this attempt were copied there first.
                        BulkAccum(network_agent_option, oid, maxRepetitions, mode, varresult);
                    }
                    else
                    {
                        // An error is recorded only once the bulk size is exhausted. Failures that
                        // a retry recovers from are traced but leave no message.
                        SaveError(e, network_agent_option, string.Empty, ResourceStrings.ResolveString(429111473) + maxRepetitions + ResourceStrings.ResolveString(429111442));
                        Trace.TraceError(ResourceStrings.ResolveString(429111451));
                        Trace.TraceError(e.ToString());
                    }
                }/// catch
            }/// 3
        }
    }

    /// <summary>
    /// create an error message
    /// </summary>
    /// <param name="e">Expetion</param>
    /// <param name="nao">network agent option</param>
    /// <param name="oid">oid</param>
    /// <param name="log">log message</param>
    private void SaveError(Exception e, NetworkAgentOption nao, string oid, string log)
    {
        String result = string.Empty;
        if (e is ErrorException)
        {
            // One specific library message is swapped for a friendlier resource text. Any other
            // error message gets a suffix instead.
            result = e.Message == ResourceStrings.ResolveString(429124810)
                ? AppResources.ResourceText098()
                : e.Message + ResourceStrings.ResolveString(429111369);
            ErrorException errorException = (ErrorException)e;
            // When the error response carries variable bindings, the id of the first one is put
            // ahead of the passed oid. Otherwise a note is appended to the message instead.
            if (errorException.Body.Pdu.Variables.Count > 0)
            {
                oid = ResourceStrings.ResolveString(429111379) + errorException.Body.Pdu.Variables[0].Id.ToString()
                    + ResourceStrings.ResolveString(429111340) + oid;
            }
            else
            {
                result += ResourceStrings.ResolveString(429111350);
            }
        }
        else if (e is SnmpV3SettingException)
            result = e.Message;
        else if (e is Lextm.SharpSnmpLib.Messaging.TimeoutException)
            result = AppResources.ResourceText099();
        else
            result = e.Message;

        string message = nao.ip + ResourceStrings.ResolveString(429121651) + nao.port + ResourceStrings.ResolveString(429111359) + nao.version
                            + ResourceStrings.ResolveString(429111318) + (String.Format(AppResources.ResourceText097(), result))
                            + ResourceStrings.ResolveString(429124701) + oid;
        // Identical messages are kept once. Repeated failures against the same device and oid
        // therefore do not flood the report.
        if (!this.errorMessages.Contains(message)) this.errorMessages.Add(message);
        Trace.TraceError(log + message);
    }

    /// <summary>
    /// make version 3 requests
    /// </summary>
    /// <param name="agent">device</param>
    /// <param name="pair">v3 provider pair</param>
    /// <param name="version3_report">the report create status</param>
    /// <param name="userName">user name</param>
    private static void GetSecurityOptions(NetworkAgentOption agent,
        out ProviderPair pair, out ReportMessage version3_report, out string userName)
    {
        userName = agent.securityV3.userName;
        bool flag = string.IsNullOrEmpty(userName);
        // A missing v3 user name fails before any network traffic. The exception type is turned
        // into its plain message by SaveError.
        if (flag) throw new SnmpV3SettingException(AppResources.ResourceText100());
        IPEndPoint receiver = new IPEndPoint(IPAddress.Parse(agent.ip), agent.port);
        int timeout = agent.timeout;
        Levels security_level = GetSecurityLevel(agent);
        IAuthenticationProvider auth_provider = DefaultAuthenticationProvider.Instance;
        flag = ((security_level & Levels.Authentication) == Levels.Authentication);
        if (flag)
        {
            /// create an auth provider
            auth_provider = GetAuthenticationProvider
                (agent.securityV3.authAlgorithm, agent.securityV3.authPassword);
        }
        IPrivacyProvider priv_provider = DefaultPrivacyProvider.Instance;
        flag = ((security_level & Levels.Authentication) == Levels.Authentication);
        if (flag)
        {
            priv_provider = GetPrivacyProvider(agent.securityV3.privAlgorithm,
                agent.securityV3.privPassword, auth_provider);
        }
        Discovery discovery = new Discovery(Messenger.NextMessageId, Messenger.NextRequestId);

        /// get report with this
        version3_report = discovery.GetResponse(timeout, receiver);
        pair = new ProviderPair(auth_provider, priv_provider);
    }

    /// <summary>
    /// match structure SNMPAgentSingleSetting.V3AuthAlgorithm and SecurityLevel
    /// </summary>
    /// <param name="agent"></param>
    /// <returns></returns>
    private static Levels GetSecurityLevel(NetworkAgentOption agent)
    {
        // No algorithms at all means Reportable only, i.e. no authentication and no privacy.
        Levels level = Levels.Reportable;

        // Any auth or privacy algorithm selects at least Authentication. Privacy is added only
        // when a privacy algorithm is set, even if the auth algorithm is None.
        if (agent.securityV3.authAlgorithm != V3AuthAlgorithm.None
            || agent.securityV3.privAlgorithm != V3PrivacyAlgorithm.None)
        {
            /// this v3 has info 
            /// require auth
            if (agent.securityV3.privAlgorithm == V3PrivacyAlgorithm.None)
            {
                level = Levels.Authentication | Levels.Reportable;
            }
            else
            {
                level = Levels.Authentication | Levels.Privacy | Levels.Reportable;
            }
        }
        else /// V3 not required auth
        {
            level = Levels.Reportable;
        }
        return level;
    }

    /// <summary>
    /// match structure SNMPAgentSingleSetting.V3PrivacyAlgorithm and PrivacyProvider
    /// </summary>
    /// <param name="privacyAlgorithm"></param>
    /// <returns></returns>
    private static IPrivacyProvider GetPrivacyProvider(V3PrivacyAlgorithm privacyAlgorithm, string passwordpriv, IAuthenticationProvider authProvider)
    {
        /// match priv provider 
        IPrivacyProvider privacyProvider = DefaultPrivacyProvider.Instance;
        /// determine pravicy
        if (privacyAlgorithm == V3PrivacyAlgorithm.DES)
            privacyProvider = new DESPrivacyProvider(new OctetString(passwordpriv), authProvider);
        else if (privacyAlgorithm == V3PrivacyAlgorithm.AES)
            privacyProvider = new AESPrivacyProvider(new OctetString(passwordpriv), authProvider);
        else if (privacyAlgorithm == V3PrivacyAlgorithm.None)
            /// default privacy provider
            ;
        /// after totally norlmal a result 
        return privacyProvider;
    }

    /// <summary>
    /// // match the auth provider
    /// </summary>
    /// <param name="authAlgorithm">algorithm that required from the device </param>
    /// <param name="passwordauth">password that by the normalor</param>
    /// <returns>auth provider</returns>
    private static IAuthenticationProvider GetAuthenticationProvider(V3AuthAlgorithm authAlgorithm, string passwordauth)
    {
        /// match the auth provider
        IAuthenticationProvider result_auth_provider = DefaultAuthenticationProvider.Instance;

        if (authAlgorithm == V3AuthAlgorithm.MD5)
        {
            result_auth_provider = new MD5AuthenticationProvider(new OctetString(passwordauth));
        }
        else if (authAlgorithm == V3AuthAlgorithm.SHA)
        {
            result_auth_provider = new SHA1AuthenticationProvider(new OctetString(passwordauth));
        }
        else if (authAlgorithm == V3AuthAlgorithm.None)
        {
            /// default auth provider
            ;
        }
        return result_auth_provider;
    }

    /// <summary>
    /// convert snmp result into dictionary
    /// </summary>
    /// <param name="result"></param>
    /// <param name="result_parameter"></param>
    private static void SnmpResponseToDevParams(IList<Variable> result, 
        Dictionary<string, NetworkDeviceParameter> result_parameter)
    {
        foreach (Variable var in result)
        {
            NetworkDeviceParameter parameter = new NetworkDeviceParameter(var.Id.ToString());
            ISnmpData data = var.Data;
            // oidValue always holds the raw bytes, whatever the type. oidValueString is only a
            // readable form of them.
            parameter.oidValue = data.ToBytesOnly();
            /// deal with string byte value
            if (data.TypeCode == SnmpType.OctetString || data.TypeCode == SnmpType.Opaque)
            {
                /// put bytearray in
                parameter.oidValueString = ResourceStrings.ResolveString(429120027) + data.TypeCode.ToString() + ResourceStrings.ResolveString(429107381) 
                                      + Convert.ToBase64String(parameter.oidValue);
            }
            else
            {
                parameter.oidValueString = data.ToString();
            }
            parameter.oidType = data.TypeCode;
            // The oid string is the key, so a later variable with the same id replaces an earlier
            // one. Rows fetched twice, for example the resume point of a retried walk, end up as
            // one entry.
            result_parameter[parameter.oid] = parameter;
        }
    }
}
