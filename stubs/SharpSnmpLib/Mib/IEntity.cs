// Stand-in for the SNMP library's IEntity: one OID-valued definition of a MIB module.
namespace Lextm.SharpSnmpLib
{
    public interface IEntity
    {
        string Name { get; set; }

        /// <summary>The "::= { ... }" components except the last, joined with '.', e.g. "iso.org(3).dod(6)".</summary>
        string Parent { get; }

        /// <summary>The last sub-identifier of the value.</summary>
        uint Value { get; }

        string ModuleName { get; }
    }
}
