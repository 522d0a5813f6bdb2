// Stand-in for the SNMP library's Messenger: message/request ID counters, the get-next walk (v1) and the get-bulk walk (v2c, v3, RFC 3416 4.2.3).
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    public static class Messenger
    {
        private static int messageId = new Random().Next(1, int.MaxValue / 2);
        private static int requestId = new Random().Next(1, int.MaxValue / 2);

        public static int NextMessageId => Next(ref messageId);

        public static int NextRequestId => Next(ref requestId);

        private static int Next(ref int counter)
        {
            int v = Interlocked.Increment(ref counter) & int.MaxValue;
            return v == 0 ? Next(ref counter) : v;
        }

        /// <summary>Get-next walk from table; each variable is added to list as it arrives. Returns the number added.</summary>
        public static int Walk(VersionCode version, IPEndPoint endpoint, OctetString community, ObjectIdentifier table, IList<Variable> list, int timeout, WalkMode mode)
        {
            if (version == VersionCode.V3)
                throw new NotSupportedException("an SNMPv3 walk goes through BulkWalk");
            int added = 0;
            ObjectIdentifier last = table;
            while (true)
            {
                var pdu = new SnmpPdu(SnmpType.GetNextRequestPdu, NextRequestId, 0, 0, new List<Variable> { new Variable(last) });
                ISnmpMessage reply = Transport.Community(version, community ?? new OctetString(""), pdu, timeout, endpoint);
                int status = reply.Pdu.ErrorStatus.ToInt32();
                if (status == 2 && version == VersionCode.V1)
                    return added; // noSuchName: end of the MIB view in SNMPv1
                if (status != 0)
                    throw ErrorException.Create("error in response", endpoint.Address, reply);
                if (reply.Pdu.Variables.Count == 0 || !Accept(reply.Pdu.Variables[0], table, last, mode, endpoint, reply))
                    return added;
                list.Add(reply.Pdu.Variables[0]);
                last = reply.Pdu.Variables[0].Id;
                added++;
            }
        }

        /// <summary>Get-bulk walk from table (v2c with community, v3 with user, providers and discovery report); adds to list as answers arrive.</summary>
        public static int BulkWalk(VersionCode version, IPEndPoint endpoint, OctetString community, ObjectIdentifier table, IList<Variable> list, int timeout, int maxRepetitions, WalkMode mode, ProviderPair privacy, ISnmpMessage report)
        {
            if (version == VersionCode.V1)
                throw new NotSupportedException("SNMPv1 has no get-bulk");
            ReportMessage discovery = null;
            if (version == VersionCode.V3)
            {
                discovery = report as ReportMessage ?? throw new ArgumentException("SNMPv3 needs the discovery report", nameof(report));
                privacy = privacy ?? new ProviderPair(null, null);
            }
            community = community ?? new OctetString("");
            int added = 0;
            ObjectIdentifier last = table;
            while (true)
            {
                var pdu = new SnmpPdu(SnmpType.GetBulkRequestPdu, NextRequestId, 0, Math.Max(0, maxRepetitions), new List<Variable> { new Variable(last) });
                ISnmpMessage reply = version == VersionCode.V3
                    ? Transport.User(NextMessageId, community, pdu, privacy, discovery, timeout, endpoint)
                    : Transport.Community(version, community, pdu, timeout, endpoint);
                if (reply.Pdu.ErrorStatus.ToInt32() != 0)
                    throw ErrorException.Create("error in response", endpoint.Address, reply);
                if (reply.Pdu.Variables.Count == 0)
                    return added;
                foreach (Variable v in reply.Pdu.Variables)
                {
                    if (!Accept(v, table, last, mode, endpoint, reply))
                        return added;
                    list.Add(v);
                    last = v.Id;
                    added++;
                }
            }
        }

        /// <summary>False at the end of the walk; throws when the agent does not move forward.</summary>
        private static bool Accept(Variable v, ObjectIdentifier table, ObjectIdentifier last, WalkMode mode, IPEndPoint endpoint, ISnmpMessage reply)
        {
            SnmpType t = v.Data.TypeCode;
            if (t == SnmpType.EndOfMibView || t == SnmpType.NoSuchObject || t == SnmpType.NoSuchInstance)
                return false;
            if (mode == WalkMode.WithinSubtree && !v.Id.IsBelow(table))
                return false;
            if (v.Id.CompareTo(last) <= 0)
                throw ErrorException.Create("the agent returned an OID that does not increase: " + v.Id, endpoint.Address, reply);
            return true;
        }
    }
}
