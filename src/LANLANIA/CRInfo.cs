using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Net;

namespace LANLANIA
{
    internal class CRInfo
    {
        private CTaskInfo TaskInfo = Program.ti;
        internal CRInfo()
        {
        }
        private static string InvalidCollectInfoForTraceAndAttach(Exception ex, string traceInfo, string resource)
        {
            string H = String.Format(LANLANIA.Properties.Resources.STR_CRINFO_ERR_COLLECT, "", resource, "") + Environment.NewLine;
            Trace.TraceError(H + "Trace info: " + traceInfo + Environment.NewLine + ex.ToString());

            return H + "'" + ex.Message + "'";
        }
        private static string InvalidCollectInfoHeaderForTraceAndAttach(string resource)
        {
            string strHeader1 = String.Format(LANLANIA.Properties.Resources.STR_CRINFO_ERR_COLLECT, "", resource, "") + Environment.NewLine;
            Trace.TraceError("InvalidCollectInfoHeaderForTraceAndAttach: " + strHeader1);

            return strHeader1;
        }
        internal class NetworkDeviceInstance
        {
            private CRInfo im;
            internal bool isInvalid = false;
            internal string invalid = "";
            int counterTraceByTimer = 0;
            internal NetworkDeviceInstance(CRInfo im)
            {
                this.im = im;
                this.isInvalid = false;
                this.invalid = "";
            }
            private void TraceByTimer(object state)
            {
                Trace.TraceInformation("Collect counterTraceByTimer=" + (counterTraceByTimer++));
            }
            internal class Details
            {
                public DetailsType detailsType = DetailsType.NetworkDevice;
                public string[] IPs;
                public string invalid = "";
                public bool isInvalid = false;
                public string key = "";
                public string object_path = "";
                internal string supportedSnmpVersion = SNMPVersion.Unknown.ToString();
                internal bool isPing = true;
                public string deviceID = "";
                public string name = "";
                public string status;
                public Dictionary<string, NetworkDeviceParameter> parameters = new Dictionary<string, NetworkDeviceParameter>();
            }
            internal List<NetworkDeviceInstance.Details> GetDetails()
            {
                List<NetworkDeviceInstance.Details> lstDetails = new List<NetworkDeviceInstance.Details>();
                NetworkDeviceInstance.Details newDetails = null;
                String trace = "00";
                Timer timerTrace = null;
                trace += "-01";
                try
                {
                    CTaskInfo taskInfo = Program.ti;
                    IPRange IPsGather = Omission.GetIPs_Gather();
                    trace += "-02";

#if TRACE
                    Trace.TraceInformation("Ping started. Number of pings=" + IPsGather.includeResultCount);
#endif
                    AsyncPingWorker asyncPingWorker = new AsyncPingWorker();
                    trace += "-03";
                    Thread threadPing = new Thread(new ParameterizedThreadStart(asyncPingWorker.AsyncPing));
                    threadPing.Start(IPsGather);
                    threadPing.Join();
                    threadPing = null;
                    trace += "-04";

#if TRACE
                    Trace.TraceInformation("Ping ended. Number of alive IPs=" + asyncPingWorker.aliveIPs.Count);
#endif
                    Dictionary<String, NetworkAgentOption> newLstAgentOption = new Dictionary<string, NetworkAgentOption>();
                    Dictionary<String, Int32> lstAgentOption_tempIncludeResultCount = new Dictionary<string, int>();
                    Dictionary<String, IPRange> lstAgentOption_tempIPRange = new Dictionary<string, IPRange>();
                    trace += "-05";
                    foreach (NetworkAgentOption opt in taskInfo.lstAgentOption)
                        lstAgentOption_tempIPRange[opt.ip] = new IPRange(opt.ip);
                    trace += "-06";
                    foreach (String activeIP in asyncPingWorker.aliveIPs.Keys)
                    {
                        foreach (NetworkAgentOption opt in taskInfo.lstAgentOption)
                            if (lstAgentOption_tempIPRange[opt.ip].RangeContains(activeIP))
                            {
                                NetworkAgentOption option = new NetworkAgentOption(opt, activeIP);
                                String optKey = option.ip + ":" + option.port;
                                int tempIncludeResultCount = lstAgentOption_tempIPRange[opt.ip].includeResultCount;
                                if (!newLstAgentOption.ContainsKey(optKey))
                                {
                                    lstAgentOption_tempIncludeResultCount[optKey] = tempIncludeResultCount;
                                    newLstAgentOption[optKey] = option;
                                }
                                else
                                    if (lstAgentOption_tempIncludeResultCount.ContainsKey(optKey) && lstAgentOption_tempIncludeResultCount[optKey] > tempIncludeResultCount
                                      || !lstAgentOption_tempIncludeResultCount.ContainsKey(optKey))
                                    {
                                        lstAgentOption_tempIncludeResultCount[optKey] = tempIncludeResultCount;
                                        newLstAgentOption[optKey] = option;
                                    }
                            }
                    }
                    trace += "-20";
                    NetworkDataCollector dataCollector = new NetworkDataCollector(new List<NetworkAgentOption>(newLstAgentOption.Values));
                    dataCollector.CollectDevices();
                    trace += "-25";
                    if (dataCollector.lstErrors.Count > 0)
                    {
                        this.isInvalid = true;
                        this.invalid += InvalidCollectInfoHeaderForTraceAndAttach(DetailsType.NetworkDevice.ToString());
                    }
                    foreach (string error in dataCollector.lstErrors)
                    {
                        this.invalid += error + Environment.NewLine;
                        Trace.TraceError(error);
                    }

                    trace += "Values.Count=" + dataCollector.devices.Values.Count + "-";
                    String trace2 = trace;
                    int j = 0;
                    foreach (NetworkDevice dev in dataCollector.devices.Values)
                    {
                        newDetails = new NetworkDeviceInstance.Details();
                        trace += dev.ToString() + "-";
                        newDetails.isPing = dev.isPing;
                        newDetails.supportedSnmpVersion = dev.supportedSnmp.ToString();
                        newDetails.deviceID = dev.deviceID;
                        newDetails.name = dev.sysName;
                        newDetails.status = dev.Status;
                        newDetails.IPs = GetArrayIPs(dev);
                        newDetails.parameters = dev.parameters;
                        newDetails.key = newDetails.detailsType + "_" + dev.deviceID;
                        if (dev.supportedSnmp != SNMPVersion.UnsupportedDevice && dev.supportedSnmp != SNMPVersion.Unknown)
                        {
                            newDetails.object_path = GetStringIPs(newDetails.IPs, dev.representingIP);
                        }
                        else
                        {
                            newDetails.object_path = dev.representingIP;
                        }
                        lstDetails.Add(newDetails);
                        trace = trace2 + ", counter=" + ++j + "-";
                    }
                    trace += "end.";
                }
                catch (Exception e)
                {
                    string invalidInfo = InvalidCollectInfoForTraceAndAttach(e, trace, DetailsType.NetworkDevice.ToString());
                    if (timerTrace != null) timerTrace.Dispose();
                    throw new CollectInfoException(invalidInfo, e);
                }
                if (timerTrace != null) timerTrace.Dispose();
                return lstDetails;
            }
            private string GetStringIPs(string[] IPs, string defaultIP)
            {
                String stringIPs = "";
                foreach (string ip in IPs)
                    if (ip != "127.0.0.1" && ip != "0.0.0.0")
                        stringIPs += ip + ", ";
                if (Array.IndexOf(IPs, defaultIP) < 0 && defaultIP != "127.0.0.1" && defaultIP != "0.0.0.0")
                    stringIPs += defaultIP;
                if (stringIPs.EndsWith(", "))
                    stringIPs = stringIPs.Substring(0, stringIPs.Length - 2);
                return stringIPs;
            }
            private string[] GetArrayIPs(NetworkDevice dev)
            {
                List<string> lstIP = new List<string>();
                foreach (string ip in dev.IPs.Keys)
                    if (ip != "127.0.0.1" && ip != "0.0.0.0")
                        lstIP.Add(ip);
                String[] IPs = lstIP.ToArray();
                Array.Sort(IPs);
                return IPs;
            }
        }
    }
    class NetAddr
    {
        private IPAddress addrIP = null;
        private int _mask = -1;
        private string _strIP;
        private string _strMask;
        private string _rangeIPFirst;
        private string _rangeIPLast;
        private int _rangeIPCount;
        private uint _u_rangeIPFirst;
        private uint _u_rangeIPLast;
        internal string strIP { get { return _strIP; } }
        internal int mask { get { return _mask; } }
        internal string strMask { get { return _strMask; } }
        internal string rangeIPFirst { get { return _rangeIPFirst; } }
        internal string rangeIPLast { get { return _rangeIPLast; } }
        internal int rangeIPCount { get { return _rangeIPCount; } }
        internal uint u_rangeIPFirst { get { return _u_rangeIPFirst; } }
        internal uint u_rangeIPLast { get { return _u_rangeIPLast; } }        
        internal NetAddr(string ip_and_optional_mask)
        {
            string[] strParts = ip_and_optional_mask.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (strParts.Length == 0 || strParts.Length > 2)
                throw new ArgumentException("Invalid argument: " + ip_and_optional_mask);

            string address = strParts[0];
            int mask;
            if (strParts.Length == 2)
            {
                if (!int.TryParse(strParts[1], out mask))
                    throw new ArgumentException("Invalid parse mask: " + strParts[1]);
            }
            else
                mask = 32;
            InitIntMask(mask);
            InitNetAddr(address);
        }
        internal NetAddr(string ip, int mask)
        {
            InitIntMask(mask);
            InitNetAddr(ip);
        }
        private void InitIntMask(int mask)
        {
            if (mask < 8 || mask > 32)
                throw new ArgumentException("Invalid subnet mask: " + mask + ". Error: mask < 8 or > 32");
            this._mask = mask;
            this._strMask = ConvertMaskCidrToStr(mask);
        }
        internal NetAddr(string ip, string mask)
        {
            bool valid = NetAddrValidation.ValidIP(mask);
            if (!valid)
                throw new ArgumentException("Invalid subnet mask: " + mask);
            this._strMask = mask;
            this._mask = ConvertMaskStrToCidr(mask);
            InitNetAddr(ip);
        }
        private void InitNetAddr(string ip)
        {
            this.addrIP = null;
            bool valid = NetAddrValidation.ValidIP(ip, out addrIP);
            if (!valid)
                throw new ArgumentException("Invalid ip: " + ip);
            this._strIP = ip;
            InitGeneratorRangeIP();
        }
        private void InitGeneratorRangeIP()
        {
            if (mask < 32)
            {
                _u_rangeIPFirst = GetSubnetIP_uint() + 1;
                _u_rangeIPLast = GetBroadcastIP_uint() - 1;
            }
            else
            {
                _u_rangeIPFirst = GetSubnetIP_uint();
                _u_rangeIPLast = _u_rangeIPFirst;
            }
            if (mask < 32)
            {
                this._rangeIPFirst = ConvertUIntIPToString(_u_rangeIPFirst);
                this._rangeIPLast = ConvertUIntIPToString(_u_rangeIPLast);
            }
            else
            {
                this._rangeIPFirst = ConvertUIntIPToString(_u_rangeIPFirst);
                this._rangeIPLast = ConvertUIntIPToString(_u_rangeIPLast);
            }
            this._rangeIPCount = (int)(_u_rangeIPLast - _u_rangeIPFirst) + 1;
        }
        public override string ToString()
        {
            return strIP + "/" + mask + " (" + strMask + ")";
        }
        internal string ToCidr()
        {
            return strIP + "/" + mask;
        }
        internal static string ConvertMaskCidrToStr(int mask)
        {
            if (mask > 32 || mask < 8)
                throw new ArgumentOutOfRangeException("cidr mask=" + mask);
            string rt;
            uint ip = UInt32.MaxValue >> (32 - mask) << (32 - mask);
            rt = ConvertUIntIPToString(ip);
            return rt;
        }
        internal static string ConvertUIntIPToString(uint numericIP)
        {
            string rt = (numericIP >> 24).ToString() + ".";
            uint tempIP = (numericIP & 16711680) >> 16;
            rt += tempIP.ToString() + ".";
            tempIP = (numericIP & 65280) >> 8;
            rt += tempIP.ToString() + ".";
            tempIP = numericIP & 255;
            rt += tempIP.ToString();
            return rt;
        }
        internal static int ConvertMaskStrToCidr(string mask)
        {
            int tempres;
            IPAddress addr;
            bool isIP = (IPAddress.TryParse(mask, out addr)
                && mask.Split(new Char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length == 4);
            if (!isIP)
            {
                throw new ArgumentException("error mask parse: " + mask);
            }
            byte[] ipbytes = addr.GetAddressBytes();
            tempres = 0;
            bool foundNullBits = false;
            for (int i = ipbytes.Length - 1; i >= 0; i--)
            {
                byte vByte = ipbytes[i];
                for (int alg = 0; alg < 8; alg++)
                {
                    vByte = (byte)(vByte >> alg + 1 << alg + 1);
                    if (vByte == ipbytes[i])
                        tempres++;
                    else
                    {
                        foundNullBits = true;
                        break;
                    }
                }
                if (foundNullBits)
                    break;
            }
            tempres = 32 - tempres;
            return tempres;
        }
        internal static uint ConvertIPAddressToUInt(IPAddress addrIP)
        {
            byte[] byteIP = addrIP.GetAddressBytes();
            uint ou_ip = ((uint)byteIP[0] << 24) + ((uint)byteIP[1] << 16) + ((uint)byteIP[2] << 8) + byteIP[3];
            return ou_ip;
        }
        internal string GetSubnetIP()
        {
            string strsubnetIP = "";
            uint subnetIP = GetSubnetIP_uint();
            strsubnetIP = ConvertUIntIPToString(subnetIP);
            return strsubnetIP;
        }
        private uint GetSubnetIP_uint()
        {
            uint ou_ip = ConvertIPAddressToUInt(addrIP);
            if (mask < 32)
                ou_ip = (ou_ip >> (32 - mask) << (32 - mask));
            return ou_ip;
        }
        internal string GetBroadcastIP()
        {
            string strbroadcast = "";
            uint broadcast = GetBroadcastIP_uint();
            strbroadcast = ConvertUIntIPToString(broadcast);
            return strbroadcast;
        }
        private uint GetBroadcastIP_uint()
        {
            uint ou_ip = ConvertIPAddressToUInt(addrIP);
            if (mask < 32)
                ou_ip = ((ou_ip >> (32 - mask)) + 1 << (32 - mask)) - 1;
            return ou_ip;
        }
        internal string GetIPFromSubnetRange(int index)
        {
            uint ip = (_u_rangeIPFirst + (uint)index);
            string strIP = rangeIPFirst;
            if (ip >= _u_rangeIPFirst && ip <= _u_rangeIPLast)
                strIP = ConvertUIntIPToString(ip);
            else
                throw new Exception("Out of range... index=" + index);
            return strIP;
        }
        private static NetAddr ConvertCidrToNetAddr(string cidrAddr)
        {
            String[] naddr = cidrAddr.Split(new char[] { '/', '\\' });
            if (naddr.Length != 2)
                throw new Exception("ConvertCidrToNetAddr--naddr.Length != 2. naddr=" + naddr);
            int mask;
            if (Int32.TryParse(naddr[1], out mask))
                return new NetAddr(naddr[0], mask);
            else
                throw new Exception("ConvertCidrToNetAddr-Int32.TryParse(naddr[1])-naddr=" + naddr);
        }
        private static string ConvertCidrToNetAddr(NetAddr addr)
        {
            return addr.ToCidr();
        }
    }
}
