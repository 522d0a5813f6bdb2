using System.Collections.Generic;

namespace LANLANIA
{
    /// <summary>
    /// One SNMP agent, or a range of them: its address (an IP, "a.b.c.d - a.b.c.e" or "a.b.c.d/nn"),
    /// how to read it and what to read.
    /// </summary>
    public class NetworkAgentOption
    {
        public class OID
        {
            public string oid;
            public OIDAction action = OIDAction.Get;

            public OID()
            {
            }

            public OID(string oid) : this(oid, OIDAction.Get)
            {
            }

            public OID(string oid, OIDAction action)
            {
                this.oid = oid;
                this.action = action;
            }
        }

        public class SecurityV3
        {
            public string userName = "";
            public V3AuthAlgorithm authAlgorithm = V3AuthAlgorithm.None;
            public string authPassword = "";
            public V3PrivacyAlgorithm privAlgorithm = V3PrivacyAlgorithm.None;
            public string privPassword = "";

            internal SecurityV3 Copy()
            {
                return (SecurityV3)MemberwiseClone();
            }
        }

        public string ip = "";
        public int port = 161;
        public string communityRead = "public";
        public SNMPVersion version = SNMPVersion.V2;
        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int timeout = 3000;
        public int maxRepetitions = 10;
        public int nonRepeaters = 0;
        public List<OID> OIDs = new List<OID>();
        public SecurityV3 securityV3 = new SecurityV3();

        public NetworkAgentOption()
        {
        }

        public NetworkAgentOption(string ip)
        {
            this.ip = ip;
        }

        public NetworkAgentOption(string ip, SNMPVersion version)
        {
            this.ip = ip;
            this.version = version;
        }

        /// <summary>
        /// Deep copy: the copy's OIDs and v3 settings can change without touching the source.
        /// </summary>
        public NetworkAgentOption(NetworkAgentOption src)
        {
            ip = src.ip;
            port = src.port;
            communityRead = src.communityRead;
            version = src.version;
            timeout = src.timeout;
            maxRepetitions = src.maxRepetitions;
            nonRepeaters = src.nonRepeaters;
            foreach (OID item in src.OIDs)
                OIDs.Add(new OID(item.oid, item.action));
            securityV3 = src.securityV3.Copy();
        }

        /// <summary>
        /// The template's settings for the one address ip.
        /// </summary>
        public NetworkAgentOption(NetworkAgentOption template, string ip) : this(template)
        {
            this.ip = ip;
        }

        public override string ToString()
        {
            return "ip=" + ip + "; port=" + port + "; version=" + version + "; timeout=" + timeout + "; OIDs=" + OIDs.Count;
        }
    }
}
