using System;

namespace LANLANIA
{
    /// <summary>
    /// An SNMPv3 option that can't be used as it is set (no user name).
    /// </summary>
    [Serializable]
    public sealed class SnmpV3SettingException : Exception
    {
        public SnmpV3SettingException(string message) : base(message)
        {
        }
    }
}
