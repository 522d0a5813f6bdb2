using Lextm.SharpSnmpLib;

namespace LANLANIA
{
    /// <summary>
    /// One value read from a device: its OID, its type, its text and its bare bytes.
    /// </summary>
    public class NetworkDeviceParameter
    {
        public string oid;
        public string oidValueString = "";
        public byte[] oidValue = new byte[0];
        public SnmpType oidType;

        public NetworkDeviceParameter(string oid)
        {
            this.oid = oid;
        }

        /// <summary>
        /// False for the answers that carry no value: noSuchObject, noSuchInstance, endOfMibView
        /// and null.
        /// </summary>
        public bool isData
        {
            get
            {
                return oidType != SnmpType.NoSuchObject && oidType != SnmpType.NoSuchInstance
                    && oidType != SnmpType.EndOfMibView && oidType != SnmpType.Null;
            }
        }

        /// <summary>
        /// The value as a number, or defaultValue when it is none; type gets the SNMP type code.
        /// </summary>
        public int CastOidValue(int defaultValue, ref int type)
        {
            type = (int)oidType;
            int ret;
            return int.TryParse(oidValueString, out ret) ? ret : defaultValue;
        }

        public string TestString()
        {
            return "oid=" + oid + "; type=" + oidType + "; value=" + oidValueString;
        }

        public override string ToString()
        {
            return oidValueString;
        }
    }
}
