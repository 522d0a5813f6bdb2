// Stand-in for the SNMP library's Mib.MibException: a MIB file that could not be parsed.
using System;

namespace Lextm.SharpSnmpLib.Mib
{
    public sealed class MibException : Exception
    {
        internal MibException(string message) : base(message)
        {
        }
    }
}
