/*
 * Queries one SNMP agent described by a NetworkAgentOption and gathers the returned variables into
 * a dictionary keyed by OID string. ExecQuery either walks from a global start OID or runs each
 * configured OID as a Get, GetNext, walk or subtree walk, and passes each reply to
 * SnmpResponseToDevParams. Walks go through ActionWalk into BulkAccum, which uses a plain walk for
 * v1 and bulk walks for v2c and v3, retrying a failed bulk walk with fewer repetitions. For v3,
 * GetSecurityOptions builds authentication and privacy providers from the options and runs a
 * discovery exchange before each Get, GetNext or walk. Failures reach callers not as exceptions
 * but as messages in lstErrors through SaveError, and CheckSnmp uses those messages to judge
 * whether the device answers SNMP.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using System.Diagnostics;


namespace LANLANIA
{
    partial class SnmpQuery
    {
        /// <summary>
        /// Agent address, port, version, credentials, timeout and OID list used by every request;
        /// CheckSnmp replaces it with a modified copy.
        /// </summary>
        private NetworkAgentOption opt;
        /// <summary>
        /// Distinct error messages built by SaveError; entries persist across calls on the same
        /// instance, and CheckSnmp treats any entry as a failed check.
        /// </summary>
        internal List<string> lstErrors = new List<string>();

        internal SnmpQuery(NetworkAgentOption opt)
        {
            this.opt = opt;
        }
        /// <summary>
        /// Execute all requests
        /// </summary>
        internal Dictionary<string, NetworkDeviceParameter> ExecQuery()
        {
            // Results are keyed by OID string, so an OID returned by several requests keeps only
            // the value stored last.
            Dictionary<string, NetworkDeviceParameter> ret = new Dictionary<string, NetworkDeviceParameter>();
            try
            {
                // An unknown or unsupported version sends nothing and yields an empty dictionary
                // without recording an error.
                if (opt.version == SNMPVersion.Unknown || opt.version == SNMPVersion.UnsupportedDevice)
                    return ret;
                IList<Variable> response_vars = null;
                // With no OIDs configured, the whole collection is one walk (WalkMode.Default)
                // starting at Globals.oidStartBulkCollect.
                if (opt.OIDs.Count == 0)
                {
                    response_vars = ActionWalk(opt, Globals.oidStartBulkCollect, OIDAction.Walk);
                    if (response_vars != null)
                        SnmpResponseToDevParams(response_vars, ret);
                }
                else
                {
                    // Each OID is handled in its own try block, so an exception on one entry is
                    // recorded under error_001 and the remaining entries still run.
                    for (int item_idx = 0; item_idx < opt.OIDs.Count; item_idx++)
                    {
                        OIDAction currAction = opt.OIDs[item_idx].action;
                        try
                        {
                            // GetSubtree and Walk share ActionWalk, which maps them to
                            // WithinSubtree and Default walk modes respectively.
                            if (currAction == OIDAction.GetSubtree || currAction == OIDAction.Walk)
                                response_vars = ActionWalk(opt, opt.OIDs[item_idx].oid, currAction);
                            else if (opt.OIDs[item_idx].action == OIDAction.Get)
                                response_vars = ActionGet(opt, opt.OIDs[item_idx]);
                            else if (opt.OIDs[item_idx].action == OIDAction.GetNext)
                                response_vars = ActionGetNext(opt, opt.OIDs[item_idx]);
                            // Get and GetNext return an empty list rather than null when they
                            // fail, so this check mainly guards the walk path.
                            if (response_vars != null)
                                SnmpResponseToDevParams(response_vars, ret);
                        }
                        catch(Exception ex)
                        {
                            SaveError(ex, opt, "", "error_001:");
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Catches failures outside the per-OID loop, such as a throw from the initial
                // walk, and still returns whatever was collected.
                SaveError(ex, opt, "", "error_002:");
            }
            return ret;
        }

        /// <summary>
        /// Check SNMP on specified ip
        /// </summary>
        internal SNMPVersion CheckSnmp(int timeout)
        {
            // The configured version is the answer unless the probe below records an error.
            SNMPVersion ret = this.opt.version;
            // Copying the options keeps the caller's object unchanged, but the probe's copy, with
            // its timeout and single OID, stays in this instance's opt field after the check.
            opt = new NetworkAgentOption(opt);
            opt.timeout = timeout;
            opt.OIDs.Clear();
            // A GetNext on .1.3 asks for the first object after that prefix, so any agent with
            // standard MIB content should answer with one variable.
            opt.OIDs.Add(new NetworkAgentOption.OID(".1.3", OIDAction.GetNext));
            // The returned values are ignored; only whether lstErrors gains entries matters. If
            // the version is Unknown, ExecQuery returns at once, no error is recorded, and Unknown
            // is returned.
            ExecQuery();
            string err_s = "";
            if (lstErrors.Count > 0)
            {
                // Any recorded error, including one left by an earlier call on this instance,
                // marks the device as UnsupportedDevice.
                ret = SNMPVersion.UnsupportedDevice;
                foreach (var item in lstErrors)
                {
                    err_s += Environment.NewLine + item;
                }
            }
            Trace.TraceInformation("Check snmp: version=" + ret + err_s);
            return ret;
        }

        /// <summary>
        /// Converts SNMPVersion from lanlania enum to SNMP lib enum
        /// </summary>
        /// <param name="lanlaniaVersion"></param>
        internal static VersionCode ConvertLanlaniaSnmpVersionToSharpLib(SNMPVersion lanlaniaVersion)
        {
            // Versions with no library counterpart, such as Unknown or UnsupportedDevice, fall
            // through to V2.
            VersionCode ret = VersionCode.V2; // Default v2
            if (lanlaniaVersion == SNMPVersion.V1) ret = VersionCode.V1;
            else if (lanlaniaVersion == SNMPVersion.V2) ret = VersionCode.V2;
            else if (lanlaniaVersion == SNMPVersion.V3) ret = VersionCode.V3;
            return ret;
        }

        /// <summary>
        /// Converts SNMPVersion from SNMP lib enum to lanlania enum 
        /// </summary>
        /// <param name="sharpVersion"></param>
        internal static SNMPVersion ConvertSharpLibSnmpVersionToLanlania(VersionCode sharpVersion)
        {
            // Any library version code other than V1, V2 or V3 maps to V2.
            SNMPVersion ret = SNMPVersion.V2;
            if (sharpVersion == VersionCode.V1) ret = SNMPVersion.V1;
            else if (sharpVersion == VersionCode.V2) ret = SNMPVersion.V2;
            else if (sharpVersion == VersionCode.V3) ret = SNMPVersion.V3;
            return ret;
        }

        /// <summary>
        /// Use Get action
        /// </summary>
        /// <param name="opt"></param>
        /// <param name="oid"></param>
        private List<Variable> ActionGet(NetworkAgentOption opt, NetworkAgentOption.OID oid)
        {
            // Stays null when the request throws, which makes the method return an empty list.
            ISnmpMessage reply = null;
            List<Variable> res_vars = new List<Variable>();
            if (opt.version == SNMPVersion.Unknown || opt.version == SNMPVersion.UnsupportedDevice)
            {
                Trace.TraceWarning(Program.MethodName() + "Unsupported SNMP version: " + opt.version);
                return res_vars;
            }

            try
            {
                VersionCode curVersion = ConvertLanlaniaSnmpVersionToSharpLib(opt.version);
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(opt.ip), opt.port);
                int timeout = opt.timeout;
                // The request variable carries only the OID; the agent fills in the value in its
                // reply.
                Variable vars = new Variable(new ObjectIdentifier(oid.oid));
                res_vars.Add(vars);
                
                if (opt.version != SNMPVersion.V3)
                {
                    // v1 and v2c requests use request id 0 and authenticate with the read
                    // community string.
                    GetRequestMessage m = new GetRequestMessage(0, curVersion, new OctetString(opt.communityRead), res_vars);
                    reply = m.GetResponse(opt.timeout, endPoint);
                }
                else if (opt.version == SNMPVersion.V3)
                {
                    ProviderPair securityRecord;
                    ReportMessage report;
                    string user;
                    // Throws SnmpV3SettingException when no user name is set; the catch below
                    // records it under error_004 and the method returns an empty list.
                    GetSecurityOptions(opt, out securityRecord, out report, out user);
                    GetRequestMessage message = new GetRequestMessage(curVersion,
                        Messenger.NextMessageId, Messenger.NextRequestId, new OctetString(user), res_vars, securityRecord, report);
                    // The user name goes in the community position of the v3 constructor, with the
                    // discovery report and provider pair supplying the security parameters.
                    reply = message.GetResponse(timeout, endPoint);
                }

            }
            catch (Exception ex)
            {
                SaveError(ex, opt, "OID=" + oid.oid, "error_004:");
            }
            // The request list is cleared before the reply is copied in, so the caller sees only
            // what the agent returned and never the empty request variable.
            res_vars.Clear();
            if (reply != null)
            {
                res_vars.AddRange(reply.Pdu.Variables);
            }
            return res_vars;
        }

        /// <summary>
        /// Use GetNext action
        /// </summary>
        /// <param name="opt"></param>
        /// <param name="oid"></param>
        private List<Variable> ActionGetNext(NetworkAgentOption opt, NetworkAgentOption.OID oid)
        {
            // Mirrors ActionGet except that it sends GetNext, which returns the object following
            // the given OID rather than the OID itself.
            ISnmpMessage reply = null;
            List<Variable> res_vars = new List<Variable>();
            if (opt.version == SNMPVersion.Unknown || opt.version == SNMPVersion.UnsupportedDevice)
            {
                Trace.TraceWarning(Program.MethodName() + "Unsupported SNMP version: " + opt.version);
                return res_vars;
            }

            try
            {
                VersionCode curVersion = ConvertLanlaniaSnmpVersionToSharpLib(opt.version);
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(opt.ip), opt.port);
                int timeout = opt.timeout;
                Variable vars = new Variable(new ObjectIdentifier(oid.oid));
                res_vars.Add(vars);
                
                if (opt.version != SNMPVersion.V3)
                {
                    // v1 and v2c GetNext use request id 0 and the read community string.
                    GetNextRequestMessage m = new GetNextRequestMessage(0, curVersion, new OctetString(opt.communityRead), res_vars);
                    reply = m.GetResponse(opt.timeout, endPoint);
                }
                else if (opt.version == SNMPVersion.V3)
                {
                    ProviderPair securityRecord;
                    ReportMessage report;
                    string user;
                    // A missing v3 user name raises here and is recorded under error_005.
                    GetSecurityOptions(opt, out securityRecord, out report, out user);
                    GetNextRequestMessage message = new GetNextRequestMessage(curVersion,
                        Messenger.NextMessageId, Messenger.NextRequestId, new OctetString(user), res_vars, securityRecord, report);
                    reply = message.GetResponse(timeout, endPoint);
                }

            }
            catch (Exception ex)
            {
                // The OID is added to the message so the failing entry can be identified among
                // several.
                SaveError(ex, opt, "OID=" + oid.oid, "error_005:");
            }
            res_vars.Clear();
            if (reply != null)
            {
                res_vars.AddRange(reply.Pdu.Variables);
            }
            return res_vars;
        }

        /// <summary>
        /// Translates the configured walk action into a library walk mode and picks repetitions and
        /// security by version; for Unknown or UnsupportedDevice none of the branches runs and an
        /// empty list is returned.
        /// </summary>
        private IList<Variable> ActionWalk(NetworkAgentOption opt, string sOidStart, OIDAction modeWalk)
        {
            IList<Variable> accumulatedVars = new List<Variable>();
            // Any action other than GetSubtree keeps Default, which lets the walk continue past
            // the start OID's subtree.
            WalkMode walkMode = WalkMode.Default;
            if (modeWalk == OIDAction.GetSubtree) walkMode = WalkMode.WithinSubtree;
            else if(modeWalk == OIDAction.Walk) walkMode = WalkMode.Default;

            if (opt.version == SNMPVersion.V1)
            {
                // v1 has no GetBulk, so the repetition count is unused and BulkAccum performs a
                // plain walk.
                BulkAccum(opt, sOidStart, 0, walkMode, null, null, accumulatedVars);
            }
            else if (opt.version == SNMPVersion.V2)
            {
                BulkAccum(opt, sOidStart, opt.maxRepetitions, walkMode, null, null, accumulatedVars);
            }
            else if (opt.version == SNMPVersion.V3)
            {
                ProviderPair securityRecord;
                ReportMessage report;
                string user;
                // Discovery and provider setup run once per walk; recursive retries in BulkAccum
                // reuse the same provider pair and report. A missing user name throws out of this
                // method to ExecQuery's catch.
                GetSecurityOptions(opt, out securityRecord, out report, out user);
                BulkAccum(opt, sOidStart, opt.maxRepetitions, walkMode, securityRecord, report, accumulatedVars);
            }
            Trace.TraceInformation("Walk res_vars.Count=" + accumulatedVars.Count);
            return accumulatedVars;
        }
        /// <summary>
        /// Collects walk results into accumulatedVars and, on a failed v2c/v3 bulk walk, retries
        /// with half the repetitions from the last OID received. Example: 20 gives 10, then 5, then
        /// 2 (Math.Round(2.5) is 2), then 1, then 0 stops.
        /// </summary>
        void BulkAccum(NetworkAgentOption opt, string sOidStart, int maxRepetitions, WalkMode mode, ProviderPair record, ISnmpMessage report, IList<Variable> accumulatedVars)
        {
            Trace.TraceInformation("BulkAccum: " + opt.ToString() + "; sOidStart=" + sOidStart + "maxRepetitions=" + maxRepetitions);
            if (opt.version == SNMPVersion.Unknown || opt.version == SNMPVersion.UnsupportedDevice)
            {
                Trace.TraceWarning(Program.MethodName() + "Unsupported SNMP version: " + opt.version);
                return;
            }

            VersionCode curVersion = ConvertLanlaniaSnmpVersionToSharpLib(opt.version);
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(opt.ip), opt.port);
            ObjectIdentifier startOid = new ObjectIdentifier(sOidStart);
            // Filled by the library walk; on an exception it holds whatever arrived before the
            // failure, which is why it is copied into the accumulator in both the success and
            // catch paths.
            IList<Variable> result = new List<Variable>();
            string user = null;
            // v1 and v2c identify with the read community, v3 with the security user name; both go
            // to the library as an OctetString.
            if (opt.version == SNMPVersion.V1)
            {
                user = opt.communityRead;
            }
            else if (opt.version == SNMPVersion.V2)
            {
                user = opt.communityRead;
            }
            else if (opt.version == SNMPVersion.V3)
            {
                user = opt.securityV3.userName;
            }
            if (opt.version == SNMPVersion.V1)
            {
                try
                {
                    // A v1 failure is recorded but not retried; rows received before the failure
                    // are still kept.
                    Messenger.Walk(curVersion, endPoint, new OctetString(user), startOid, result, opt.timeout, mode);
                }
                catch (Exception ex)
                {
                    SaveError(ex, opt, "", "error_006:");
                    BulkAccum_Trace(ex, opt, sOidStart, 0, result.Count);
                }

                // следание к аккумулятору первичного 
                foreach (Variable v in result)
                    accumulatedVars.Add(v);
            }
            if (opt.version == SNMPVersion.V2 || opt.version == SNMPVersion.V3)
            {
                try
                {
                    // maxRepetitions sets how many rows each GetBulk response may carry; smaller
                    // values mean smaller responses on retry.
                    Messenger.BulkWalk(curVersion, endPoint, new OctetString(user), startOid, result, opt.timeout, maxRepetitions, mode, record, report);
                    foreach (Variable v in result)
                        accumulatedVars.Add(v);
                }
                catch (Exception ex)
                {
                    foreach (Variable v in result)
                        accumulatedVars.Add(v);
                    // The count passed here covers all rows accumulated by this and earlier retry
                    // levels, not just this attempt.
                    BulkAccum_Trace(ex, opt, sOidStart, maxRepetitions, accumulatedVars.Count);
                    // A timeout after some rows arrived, or any error other than a v3 settings
                    // error or timeout, allows a retry; a v3 settings error or a timeout with
                    // nothing accumulated ends the walk.
                    bool to_accum = GetAccumFlag(ex, accumulatedVars.Count);
                    if (to_accum)
                    {                        
                        // Halving uses banker's rounding by default, so 5 (2.5) becomes 2 and 3
                        // (1.5) becomes 2; any value of 1 or less drops to 0 and ends the retries.
                        if (maxRepetitions > 1)
                            maxRepetitions = (int)Math.Round(((double)maxRepetitions) / 2, 0);
                        else
                            maxRepetitions = 0;
                        if (maxRepetitions >= 1)
                        {
                            // Resuming from the last received OID avoids fetching rows already
                            // accumulated; if nothing arrived, or the walk keeps within the subtree
                            // of its start OID, the retry restarts from that OID, and the rows
                            // fetched again are merged by OID.
                            if (result.Count > 0 && mode != WalkMode.WithinSubtree)
                            {
                                // Example: if the last row received is .1.3.6.1.2.1.2.2.1.10.3,
                                // the retry walks onward from that OID with half the repetitions.
                                sOidStart = result[result.Count - 1].Id.ToString();
                            }
                            BulkAccum(opt, sOidStart, maxRepetitions, mode, record, report, accumulatedVars);
                        }
                        else
                        {
                            // Recorded only once halving has reached 0, meaning the retry chain
                            // started at 1 or was exhausted.
                            SaveError(ex, opt, "", "error_003 (maxRepetitions=" + maxRepetitions + "):");
                            Trace.TraceError("It's bulk fatal error: maxRepetitions=0" );
                        }
                    }
                    else
                    {
                        SaveError(ex, opt, "", "error_003.1 (maxRepetitions=" + maxRepetitions + "):");
                        Trace.TraceError("It's bulk fatal error: to_accum=false");
                    }


                }
            }
        }


        

        /// <summary>
        /// Builds a readable message for the agent, adds it to lstErrors only if the same text is
        /// not already there, and traces it with the caller's prefix such as error_004.
        /// </summary>
        private void SaveError(Exception ex, NetworkAgentOption opt, string add_info, string trace_prefix)
        {
            string err = "";
            if (ex is ErrorException)
            {
                // An agent error reply is reported through a resource format string with the PDU
                // error status and the agent's IP.
                if (ex.Message == "error in response")
                    err = String.Format(LANLANIA.Properties.Resources.STR_SNMP_ERR_RESPONSE, ((ErrorException)ex).Body.Pdu.ErrorStatus, opt.ip);
                else
                    err = ex.Message + "(*)";
                ErrorException errr = (ErrorException)ex;
                // When the error reply carries variables, the first one's OID is placed before the
                // caller's extra information to point at the failing object.
                if (errr.Body.Pdu.Variables.Count > 0)
                    add_info = " for OID='" + errr.Body.Pdu.Variables[0].Id.ToString() + "'. " + add_info;
                else
                    err += ". ";
            }
            else if (ex is SnmpV3SettingException)
            {
                err = ex.Message;
            }
            else if (ex is Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                // Timeouts get a resource-based message naming only the IP, not the library's
                // text.
                err = String.Format(LANLANIA.Properties.Resources.STR_SNMP_ERR_TIMEOUT, opt.ip);
            }
            else
            {
                err = ex.Message;
            }
            // The message starts with ip:port and the SNMP version, so errors from different
            // agents or versions stay distinct under the duplicate check.
            string err_s = opt.ip + ":" + opt.port + " (SNMP version: " + opt.version + "): " + LANLANIA.Properties.Resources.STR_SNMP_ERR_COMPLETING + " " + err + " " + add_info;
            if(!lstErrors.Contains(err_s)) lstErrors.Add(err_s);
            Trace.TraceError(trace_prefix + err_s);
        }

        /// <summary>
        /// Decides whether BulkAccum may retry with fewer repetitions. Example: a timeout with 0
        /// accumulated rows gives false, with 37 rows gives true; a v3 settings error always gives
        /// false; every other exception gives true.
        /// </summary>
        private static bool GetAccumFlag(Exception ex, int vars_count)
        {
            bool to_accum = true;

            if (ex is SnmpV3SettingException)
            {
                to_accum = false;
            }
            else if (ex is Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                to_accum = vars_count > 0;
            }
            return to_accum;
        }

        /// <summary>
        /// Produces everything a v3 request needs: the user name, a provider pair for
        /// authentication and privacy, and a report from an engine discovery exchange sent to the
        /// agent.
        /// </summary>
        private static void GetSecurityOptions(NetworkAgentOption opt, out ProviderPair record, out ReportMessage report, out string user)
        {
            user = opt.securityV3.userName;
            if (String.IsNullOrEmpty(user))
            {
                // Raised before any network traffic, so a missing user name fails fast and
                // GetAccumFlag refuses a retry.
                throw new SnmpV3SettingException(LANLANIA.Properties.Resources.STR_SNMPV3_NEED_USERNAME);
            }
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(opt.ip), opt.port);
            int timeout = opt.timeout;
            Levels level = GetSecurityLevel(opt);
            IAuthenticationProvider authentication = DefaultAuthenticationProvider.Instance;
            // With no authentication bit in the level, the default provider stays in place.
            if ((level & Levels.Authentication) == Levels.Authentication)
            {
                // need auth
                authentication = GetAuthenticationProvider(opt.securityV3.authAlgorithm, opt.securityV3.authPassword);
            }
            IPrivacyProvider privacy = DefaultPrivacyProvider.Instance;
            if ((level & Levels.Authentication) == Levels.Authentication)
            {
                // need enc
                privacy = GetPrivacyProvider(opt.securityV3.privAlgorithm, opt.securityV3.privPassword, authentication);
            }
            // The discovery exchange sends its own request and waits up to the configured timeout;
            // a timeout here throws the library's TimeoutException out of this method.
            Discovery discovery = new Discovery(Messenger.NextMessageId, Messenger.NextRequestId);
            report = discovery.GetResponse(timeout, endPoint);
            record = new ProviderPair(authentication, privacy);
        }



        /// <summary>
        /// Maps the configured algorithms to v3 security level flags. Example: auth MD5 with
        /// privacy None gives Reportable|Authentication, while any privacy algorithm other than
        /// None adds Privacy and Authentication whatever the auth setting.
        /// </summary>
        private static Levels GetSecurityLevel(NetworkAgentOption opt)
        {
            Levels level = Levels.Reportable;
            if (opt.securityV3.authAlgorithm == V3AuthAlgorithm.None && opt.securityV3.privAlgorithm == V3PrivacyAlgorithm.None)
            {
                level = Levels.Reportable;
            }
            else if (opt.securityV3.privAlgorithm == V3PrivacyAlgorithm.None)
            {
                level = Levels.Reportable | Levels.Authentication;
            }
            else
            {
                level = Levels.Reportable | Levels.Privacy | Levels.Authentication;
            }
            return level;
        }

        /// <summary>
        /// The privacy provider is built on top of the authentication provider, so authentication
        /// must be resolved first as GetSecurityOptions does.
        /// </summary>
        private static IPrivacyProvider GetPrivacyProvider(V3PrivacyAlgorithm privacyMethodV3, string phrase, IAuthenticationProvider auth)
        {
            IPrivacyProvider privacy = DefaultPrivacyProvider.Instance;
            if (privacyMethodV3 == V3PrivacyAlgorithm.DES)
            {
                privacy = new DESPrivacyProvider(new OctetString(phrase), auth);
            }
            else if (privacyMethodV3 == V3PrivacyAlgorithm.AES)
            {
                privacy = new AESPrivacyProvider(new OctetString(phrase), auth);
            }
            else if (privacyMethodV3 == V3PrivacyAlgorithm.None)
            {

            }
            // None, or any value not matched above, leaves the default provider, which performs no
            // encryption.
            return privacy;
        }

        /// <summary>
        /// Maps the configured algorithm to a library provider keyed by the passphrase; None or an
        /// unmatched value keeps the default provider.
        /// </summary>
        private static IAuthenticationProvider GetAuthenticationProvider(V3AuthAlgorithm authMethodV3, string phrase)
        {
            IAuthenticationProvider auth = DefaultAuthenticationProvider.Instance;
            if (authMethodV3 == V3AuthAlgorithm.MD5)
            {
                auth = new MD5AuthenticationProvider(new OctetString(phrase));
            }
            else if (authMethodV3 == V3AuthAlgorithm.SHA)
            {
                auth = new SHA1AuthenticationProvider(new OctetString(phrase));
            }
            else if (authMethodV3 == V3AuthAlgorithm.None)
            {
            }
            return auth;
        }
        
        /// <summary>
        /// Converts each returned variable into a NetworkDeviceParameter with its value as text,
        /// its raw bytes and its type code, merging them into the shared dictionary.
        /// </summary>
        private static void SnmpResponseToDevParams(IList<Variable> response_vars, Dictionary<string,NetworkDeviceParameter> devParams)
        {
            foreach (Variable item in response_vars)
            {
                NetworkDeviceParameter param = new NetworkDeviceParameter(item.Id.ToString())
                {
                    oidValueString = item.Data.ToString(),
                    oidValue = item.Data.ToBytesOnly(),
                    oidType = item.Data.TypeCode
                };
                // The indexer inserts or replaces, so a repeated OID overwrites the earlier entry
                // instead of throwing as Add would.
                devParams[param.oid] = param;
            }
        }
    }
}
