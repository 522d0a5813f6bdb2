namespace LANLANIA
{
    /// <summary>
    /// V1, V2 and V3 carry the names and numbers of the SNMP library's VersionCode.
    /// </summary>
    public enum SNMPVersion
    {
        V1 = 0,
        V2 = 1,
        V3 = 3,
        Unknown = 100,
        UnsupportedDevice = 101
    }

    public enum OIDAction
    {
        Get,
        GetNext,
        GetSubtree,
        Walk
    }

    public enum V3AuthAlgorithm
    {
        None,
        MD5,
        SHA
    }

    public enum V3PrivacyAlgorithm
    {
        None,
        DES,
        AES
    }
}
