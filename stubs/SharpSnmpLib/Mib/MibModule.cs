// Stand-in for the SNMP library's Mib.MibModule: a parsed module that callers can merge into.
using System.Collections.Generic;
using System.Linq;

namespace Lextm.SharpSnmpLib.Mib
{
    public sealed class MibModule : IModule
    {
        private readonly List<IEntity> _entities = new List<IEntity>();
        private readonly List<string> _dependents = new List<string>();

        internal MibModule(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IEnumerable<string> Dependents => _dependents;

        public IEnumerable<IEntity> Entities => _entities;

        public IEnumerable<ObjectType> Objects => _entities.OfType<ObjectType>();

        public void EntityAdd(IEntity entity) => _entities.Add(entity);

        public void DependentAdd(string dependent) => _dependents.Add(dependent);
    }
}
