// Stand-in for the SNMP library's Mib.Parser: reads SMIv1/SMIv2 module files (RFC 1155, 1212, 2578-2580).
using System;
using System.Collections.Generic;
using System.IO;

namespace Lextm.SharpSnmpLib.Mib
{
    public sealed class Parser
    {
        /// <summary>
        /// Parses each file into its modules. A file that cannot be read or parsed adds one
        /// MibException naming the file and line; modules it completed before the error are kept.
        /// </summary>
        public IEnumerable<IModule> ParseToModules(IEnumerable<string> files, out IEnumerable<MibException> errors)
        {
            List<IModule> modules = new List<IModule>();
            List<MibException> failures = new List<MibException>();
            foreach (string file in files)
            {
                try
                {
                    new MibReader(file, File.ReadAllText(file)).ReadModules(modules);
                }
                catch (MibException e)
                {
                    failures.Add(e);
                }
                catch (Exception e)
                {
                    failures.Add(new MibException(file + ": " + e.Message));
                }
            }
            errors = failures;
            return modules;
        }
    }
}
