// Stand-in for the SNMP library's Mib.ObjectType: an OBJECT-TYPE definition.
namespace Lextm.SharpSnmpLib.Mib
{
    public sealed class ObjectType : IEntity
    {
        internal ObjectType(string name, string moduleName, string parent, uint value, string syntax)
        {
            Name = name;
            ModuleName = moduleName;
            Parent = parent;
            Value = value;
            Syntax = syntax;
        }

        public string Name { get; set; }

        public string Parent { get; }

        public uint Value { get; }

        public string ModuleName { get; }

        /// <summary>The SYNTAX clause as written, e.g. "INTEGER (0..255)" or "SEQUENCE OF IfEntry".</summary>
        public string Syntax { get; }

        /// <summary>True for a column: an object whose parent is a conceptual row (a table entry).</summary>
        public bool isColumnOfTable { get; internal set; }
    }

    /// <summary>Any other OID-valued definition (OBJECT IDENTIFIER, MODULE-IDENTITY, NOTIFICATION-TYPE, ...).</summary>
    internal sealed class OidEntity : IEntity
    {
        internal OidEntity(string name, string moduleName, string parent, uint value)
        {
            Name = name;
            ModuleName = moduleName;
            Parent = parent;
            Value = value;
        }

        public string Name { get; set; }

        public string Parent { get; }

        public uint Value { get; }

        public string ModuleName { get; }
    }
}
