/*
 * Data records for a discovered device: its interfaces, its IP records (each with interface index
 * and address), SNMP version, ping flag and parameters. Each record also has a one-line text
 * summary.
 */
using System;
using System.Collections.Generic;

namespace LANLANIA
{
    /// <summary>
    /// Numeric fields start at -1 and strings start empty until filled in.
    /// </summary>
    class NetInterface
    {
        internal int ifIndex = -1;
        internal string MAC = "";
        internal string ifDescr = "";
        internal int ifType = -1;
        internal int ifOperStatus = -1;
    }
    
    class NetworkDevice
    {
        internal string IPsToString()
        {
            string str = "";
            
            foreach(string ip in this.IPs.Keys)
                str += ip+", ";
            if (str.EndsWith(", ")) str = str.Substring(0,str.Length-2);
            return str;
        }
        internal SNMPVersion supportedSnmp = SNMPVersion.Unknown;
        internal bool isPing = true;
        /// <summary>
        /// These properties are plain wrappers over the backing fields below, so a setter replaces
        /// the whole collection.
        /// </summary>
        internal Dictionary<string, NetworkDeviceParameter> parameters
        {
            get{ return _parameters;}
            set{ _parameters = value;}
        }
        internal List<NetworkDeviceParameter> parametersTemp
        {
            get { return _parametersTemp; }
            set { _parametersTemp = value; }
        }
        
        internal string deviceID = "";
        internal string representingIP = "";            

        internal string sysName = "";

        internal string Status = "";

        internal SortedDictionary<string, NetInterface> NetInterfaces = new SortedDictionary<string, NetInterface>();
        
        internal SortedDictionary<string, IPRecord> IPs = new SortedDictionary<string, IPRecord>();

        Dictionary<string, NetworkDeviceParameter> _parameters = new Dictionary<string, NetworkDeviceParameter>();

        List<NetworkDeviceParameter> _parametersTemp = new List<NetworkDeviceParameter>();

        /// <summary>
        /// Combines representingIP with the full IPsToString list in parentheses.
        /// </summary>
        public override string ToString()
        {
            return "Device ID: " + deviceID + ";   Status: " + Status + ";   IP: " + representingIP + " (" +
                this.IPsToString() + ")";
        }
        
    }
   
    class IPRecord
    {
        internal int ifIndex;
        internal NetAddr addrIP;

        /// <summary>
        /// The mask goes with the address into NetAddr; ToString gives ifIndex, a colon, then
        /// NetAddr's text.
        /// </summary>
        internal IPRecord(int ifIndex, string ip, string mask)
        {
            this.ifIndex = ifIndex;
            this.addrIP = new NetAddr(ip, mask);
        }
        public override string ToString()
        {
            return ifIndex.ToString() + ":" + addrIP.ToString();
        }
    }
}
