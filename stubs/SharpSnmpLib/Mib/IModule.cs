// Stand-in for the SNMP library's IModule: one parsed MIB module.
using System.Collections.Generic;
using Lextm.SharpSnmpLib.Mib;

namespace Lextm.SharpSnmpLib
{
    public interface IModule
    {
        /// <summary>Module name, as in "NAME DEFINITIONS ::= BEGIN".</summary>
        string Name { get; }

        /// <summary>Names of the modules listed after FROM in IMPORTS.</summary>
        IEnumerable<string> Dependents { get; }

        /// <summary>Every definition with an OBJECT IDENTIFIER value.</summary>
        IEnumerable<IEntity> Entities { get; }

        /// <summary>The OBJECT-TYPE definitions among <see cref="Entities"/>.</summary>
        IEnumerable<ObjectType> Objects { get; }
    }
}
