// Stand-in for the SNMP library's messages: get, get-next and get-bulk requests (RFC 1157, RFC 3416), SNMPv3 discovery and reports (RFC 3412, RFC 3414), and the errors they raise.
using System;
using System.Collections.Generic;
using System.Net;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    public enum WalkMode
    {
        Default,
        WithinSubtree
    }

    /// <summary>
    /// This interface exposes only the bindings and the error status, whereas the library's PDU
    /// interface also gives the request ID, the error index and the type code.
    /// </summary>
    public interface ISnmpPdu
    {
        IList<Variable> Variables { get; }

        Integer32 ErrorStatus { get; }
    }

    public interface ISnmpMessage
    {
        ISnmpPdu Pdu { get; }
    }

    /// <summary>The agent answered with an error status or a report.</summary>
    public sealed class ErrorException : Exception
    {
        private ErrorException(string message, ISnmpMessage body)
            : base(message)
        {
            Body = body;
        }

        public ISnmpMessage Body { get; }

        /// <summary>
        /// The agent argument is ignored and not kept, whereas the library's exception keeps the
        /// agent address for callers to read.
        /// </summary>
        public static ErrorException Create(string message, IPAddress agent, ISnmpMessage body)
        {
            if (body == null)
                throw new ArgumentNullException(nameof(body));
            return new ErrorException(message, body);
        }
    }

    /// <summary>No matching answer arrived in time.</summary>
    public sealed class TimeoutException : Exception
    {
        /// <summary>
        /// This exception carries only a message, whereas the library's timeout exception also
        /// reports the agent and the timeout value.
        /// </summary>
        internal TimeoutException(string message)
            : base(message)
        {
        }
    }

    public sealed class GetRequestMessage : ISnmpMessage
    {
        private readonly Request request;

        public GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        {
            request = Request.Community(SnmpType.GetRequestPdu, requestId, version, community, 0, 0, variables);
        }

        public GetRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName, IList<Variable> variables, ProviderPair privacy, ReportMessage report)
        {
            request = Request.User(SnmpType.GetRequestPdu, version, messageId, requestId, userName, 0, 0, variables, privacy, report);
        }

        public ISnmpPdu Pdu => request.Pdu;

        public ISnmpMessage GetResponse(int timeout, IPEndPoint receiver) => request.Send(timeout, receiver);
    }

    public sealed class GetNextRequestMessage : ISnmpMessage
    {
        private readonly Request request;

        public GetNextRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        {
            request = Request.Community(SnmpType.GetNextRequestPdu, requestId, version, community, 0, 0, variables);
        }

        public GetNextRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName, IList<Variable> variables, ProviderPair privacy, ReportMessage report)
        {
            request = Request.User(SnmpType.GetNextRequestPdu, version, messageId, requestId, userName, 0, 0, variables, privacy, report);
        }

        public ISnmpPdu Pdu => request.Pdu;

        public ISnmpMessage GetResponse(int timeout, IPEndPoint receiver) => request.Send(timeout, receiver);
    }

    public sealed class GetBulkRequestMessage : ISnmpMessage
    {
        private readonly Request request;

        public GetBulkRequestMessage(int requestId, VersionCode version, OctetString community, int nonRepeaters, int maxRepetitions, IList<Variable> variables)
        {
            if (version == VersionCode.V1)
                throw new ArgumentException("SNMPv1 has no get-bulk", nameof(version));
            request = Request.Community(SnmpType.GetBulkRequestPdu, requestId, version, community, nonRepeaters, maxRepetitions, variables);
        }

        public ISnmpPdu Pdu => request.Pdu;

        public ISnmpMessage GetResponse(int timeout, IPEndPoint receiver) => request.Send(timeout, receiver);
    }

    /// <summary>A report PDU; from discovery it also carries the agent's engine ID, boots and time.</summary>
    public sealed class ReportMessage : ISnmpMessage
    {
        private readonly object sync = new object();
        private byte[] engineId;
        private int boots;
        private int time;
        private DateTime received;

        internal ReportMessage(V3Frame frame)
        {
            Pdu = frame.Pdu;
            Update(frame);
        }

        public ISnmpPdu Pdu { get; }

        internal void Update(V3Frame frame)
        {
            lock (sync)
            {
                engineId = frame.EngineId;
                boots = frame.Boots;
                time = frame.Time;
                received = DateTime.UtcNow;
            }
        }

        /// <summary>The agent's engine ID, boots and its time now (RFC 3414 2.3).</summary>
        internal void Engine(out byte[] id, out int engineBoots, out int engineTime)
        {
            lock (sync)
            {
                id = engineId;
                engineBoots = boots;
                long now = time + (long)(DateTime.UtcNow - received).TotalSeconds;
                engineTime = (int)Math.Min(now, int.MaxValue);
            }
        }
    }

    /// <summary>SNMPv3 engine discovery: an empty, unauthenticated request answered by a report.</summary>
    public sealed class Discovery
    {
        private readonly int messageId;
        private readonly int requestId;

        public Discovery(int messageId, int requestId)
        {
            this.messageId = messageId;
            this.requestId = requestId;
        }

        public ReportMessage GetResponse(int timeout, IPEndPoint receiver)
        {
            var pdu = new SnmpPdu(SnmpType.GetRequestPdu, requestId, 0, 0, new List<Variable>());
            var pair = new ProviderPair(DefaultAuthenticationProvider.Instance, DefaultPrivacyProvider.Instance);
            byte[] datagram = V3Frame.Encode(messageId, Levels.Reportable, new byte[0], 0, 0, new byte[0], pdu, pair);
            V3Frame reply = Transport.Exchange(datagram, receiver, timeout, (buf, n) => V3Frame.Decode(buf, n, pair, messageId));
            if (reply.EngineId.Length == 0)
                throw new InvalidOperationException("the agent sent no engine ID");
            return new ReportMessage(reply);
        }
    }

    internal sealed class ResponseMessage : ISnmpMessage
    {
        internal ResponseMessage(SnmpPdu pdu)
        {
            Pdu = pdu;
        }

        public ISnmpPdu Pdu { get; }
    }

    /// <summary>A PDU (RFC 3416 3); get-bulk keeps non-repeaters and max-repetitions in the error fields.</summary>
    internal sealed class SnmpPdu : ISnmpPdu
    {
        internal SnmpPdu(SnmpType type, int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
        {
            Type = type;
            RequestId = requestId;
            ErrorStatus = new Integer32(errorStatus);
            ErrorIndex = new Integer32(errorIndex);
            Variables = new List<Variable>(variables ?? throw new ArgumentNullException(nameof(variables)));
        }

        internal SnmpType Type { get; }

        internal int RequestId { get; }

        internal Integer32 ErrorIndex { get; }

        public Integer32 ErrorStatus { get; }

        public IList<Variable> Variables { get; }

        internal byte[] Encode()
        {
            var binds = new List<byte[]>();
            foreach (Variable v in Variables)
                binds.Add(Ber.Sequence((byte)SnmpType.Sequence, Ber.Data(v.Id), Ber.Data(v.Data)));
            return Ber.Sequence((byte)Type,
                Ber.Integer(RequestId),
                Ber.Integer(ErrorStatus.ToInt32()),
                Ber.Integer(ErrorIndex.ToInt32()),
                Ber.Sequence((byte)SnmpType.Sequence, binds.ToArray()));
        }

        internal static SnmpPdu Decode(byte[] buf, ref int pos, int limit)
        {
            Tlv pdu = Ber.Read(buf, ref pos, limit);
            if (pdu.Tag < 0xA0 || pdu.Tag > 0xA8)
                throw new FormatException("not a PDU");
            int p = pdu.Start;
            long requestId = Ber.ReadInteger(buf, ref p, pdu.End);
            long status = Ber.ReadInteger(buf, ref p, pdu.End);
            long index = Ber.ReadInteger(buf, ref p, pdu.End);
            Tlv list = Ber.Expect(buf, ref p, pdu.End, (byte)SnmpType.Sequence);
            var variables = new List<Variable>();
            for (int q = list.Start; q < list.End;)
            {
                Tlv bind = Ber.Expect(buf, ref q, list.End, (byte)SnmpType.Sequence);
                int r = bind.Start;
                Tlv id = Ber.Expect(buf, ref r, bind.End, (byte)SnmpType.ObjectIdentifier);
                ISnmpData data = Ber.ReadData(buf, ref r, bind.End);
                variables.Add(new Variable(ObjectIdentifier.FromContent(buf, id.Start, id.Length), data));
            }
            return new SnmpPdu((SnmpType)pdu.Tag, checked((int)requestId), checked((int)status), checked((int)index), variables);
        }
    }

    /// <summary>What a request message needs to be sent: community (v1/v2c) or user with security (v3).</summary>
    internal sealed class Request
    {
        private VersionCode version;
        private OctetString name;
        private int messageId;
        private ProviderPair pair;
        private ReportMessage report;

        internal SnmpPdu Pdu { get; private set; }

        internal static Request Community(SnmpType type, int requestId, VersionCode version, OctetString community, int status, int index, IList<Variable> variables)
        {
            if (version == VersionCode.V3)
                throw new ArgumentException("SNMPv3 needs a user, security and a discovery report", nameof(version));
            return new Request
            {
                version = version,
                name = community ?? new OctetString(""),
                Pdu = new SnmpPdu(type, requestId, status, index, variables)
            };
        }

        internal static Request User(SnmpType type, VersionCode version, int messageId, int requestId, OctetString user, int status, int index, IList<Variable> variables, ProviderPair pair, ReportMessage report)
        {
            if (version != VersionCode.V3)
                throw new ArgumentException("this constructor is for SNMPv3", nameof(version));
            return new Request
            {
                version = version,
                name = user ?? new OctetString(""),
                messageId = messageId,
                pair = pair ?? new ProviderPair(null, null),
                report = report ?? throw new ArgumentNullException(nameof(report)),
                Pdu = new SnmpPdu(type, requestId, status, index, variables)
            };
        }

        internal ISnmpMessage Send(int timeout, IPEndPoint receiver)
        {
            if (version == VersionCode.V3)
                return Transport.User(messageId, name, Pdu, pair, report, timeout, receiver);
            return Transport.Community(version, name, Pdu, timeout, receiver);
        }
    }
}
