// Stand-in for the SNMP library's UDP exchange and message framing: v1/v2c community messages (RFC 1157, RFC 1901) and v3 messages with the User-based Security Model (RFC 3412, RFC 3414).
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    internal static class Transport
    {
        /// <summary>Sends one datagram and waits for the first answer that match accepts (non-null).</summary>
        internal static T Exchange<T>(byte[] datagram, IPEndPoint receiver, int timeout, Func<byte[], int, T> match) where T : class
        {
            if (receiver == null)
                throw new ArgumentNullException(nameof(receiver));
            if (timeout <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeout), "the timeout must be positive (milliseconds)");
            using (var socket = new Socket(receiver.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.SendTo(datagram, receiver);
                var buf = new byte[65536];
                Stopwatch watch = Stopwatch.StartNew();
                while (true)
                {
                    long left = timeout - watch.ElapsedMilliseconds;
                    if (left <= 0 || !socket.Poll((int)Math.Min(left * 1000, int.MaxValue), SelectMode.SelectRead))
                        throw new TimeoutException("no answer from " + receiver + " within " + timeout + " ms");
                    EndPoint from = new IPEndPoint(receiver.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                    int n;
                    try
                    {
                        n = socket.ReceiveFrom(buf, ref from);
                    }
                    catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                    {
                        continue; // ICMP port unreachable: keep waiting until the timeout
                    }
                    T result;
                    try
                    {
                        result = match(buf, n);
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
                    {
                        continue; // not a well-formed SNMP message
                    }
                    if (result != null)
                        return result;
                }
            }
        }

        /// <summary>v1/v2c: SEQUENCE { version, community, PDU }.</summary>
        internal static ISnmpMessage Community(VersionCode version, OctetString community, SnmpPdu pdu, int timeout, IPEndPoint receiver)
        {
            byte[] datagram = Ber.Sequence((byte)SnmpType.Sequence, Ber.Integer((int)version), Ber.Octets(community.Raw), pdu.Encode());
            return Exchange(datagram, receiver, timeout, (buf, n) =>
            {
                int pos = 0;
                Tlv msg = Ber.Expect(buf, ref pos, n, (byte)SnmpType.Sequence);
                int p = msg.Start;
                if (Ber.ReadInteger(buf, ref p, msg.End) != (int)version)
                    return null;
                Ber.ReadOctets(buf, ref p, msg.End);
                SnmpPdu reply = SnmpPdu.Decode(buf, ref p, msg.End);
                return reply.Type == SnmpType.ResponsePdu && reply.RequestId == pdu.RequestId ? new ResponseMessage(reply) : null;
            });
        }

        /// <summary>v3: sends with the user's security; resends once when the agent reports a stale engine time or ID.</summary>
        internal static ISnmpMessage User(int messageId, OctetString user, SnmpPdu pdu, ProviderPair pair, ReportMessage report, int timeout, IPEndPoint receiver)
        {
            for (int attempt = 0; ; attempt++)
            {
                int id = attempt == 0 ? messageId : Messenger.NextMessageId;
                report.Engine(out byte[] engineId, out int boots, out int time);
                byte[] datagram = V3Frame.Encode(id, pair.Levels, engineId, boots, time, user.Raw, pdu, pair);
                V3Frame reply = Exchange(datagram, receiver, timeout, (buf, n) => V3Frame.Decode(buf, n, pair, id));
                if (reply.Pdu.Type != SnmpType.ReportPdu)
                    return new ResponseMessage(reply.Pdu);
                string problem = ReportText(reply.Pdu);
                if (attempt == 0 && (problem == "not in time window" || problem == "unknown engine ID") && reply.EngineId.Length > 0)
                {
                    report.Update(reply);
                    continue;
                }
                throw ErrorException.Create(problem, receiver.Address, new ReportMessage(reply));
            }
        }

        private static string ReportText(ISnmpPdu pdu)
        {
            string[] names = { "unsupported security level", "not in time window", "unknown user name", "unknown engine ID", "wrong digest", "decryption error" };
            if (pdu.Variables.Count == 0)
                return "report";
            string oid = pdu.Variables[0].Id.ToString();
            const string usmStats = ".1.3.6.1.6.3.15.1.1.";
            if (oid.StartsWith(usmStats, StringComparison.Ordinal) && oid.EndsWith(".0", StringComparison.Ordinal)
                && int.TryParse(oid.Substring(usmStats.Length, oid.Length - usmStats.Length - 2), out int n) && n >= 1 && n <= names.Length)
                return names[n - 1];
            return "report " + oid;
        }
    }

    /// <summary>An SNMPv3 message (RFC 3412 6) with USM security parameters (RFC 3414 2.4).</summary>
    internal sealed class V3Frame
    {
        internal int MessageId;
        internal Levels Flags;
        internal byte[] EngineId;
        internal int Boots;
        internal int Time;
        internal byte[] User;
        internal Tlv AuthParams;
        internal byte[] PrivParams;
        internal Tlv Data;
        internal SnmpPdu Pdu;

        internal static byte[] Encode(int messageId, Levels flags, byte[] engineId, int boots, int time, byte[] user, SnmpPdu pdu, ProviderPair pair)
        {
            byte[] scoped = Ber.Sequence((byte)SnmpType.Sequence, Ber.Octets(engineId), Ber.Octets(new byte[0]), pdu.Encode());
            byte[] privParams = new byte[0];
            byte[] data = scoped;
            if ((flags & Levels.Privacy) != 0)
                data = Ber.Octets(((IEncryptor)pair.Privacy).Encrypt(scoped, engineId, boots, time, out privParams));
            bool auth = (flags & Levels.Authentication) != 0;
            byte[] usm = Ber.Sequence((byte)SnmpType.Sequence,
                Ber.Octets(engineId), Ber.Integer(boots), Ber.Integer(time), Ber.Octets(user),
                Ber.Octets(new byte[auth ? 12 : 0]), Ber.Octets(privParams));
            byte[] header = Ber.Sequence((byte)SnmpType.Sequence,
                Ber.Integer(messageId), Ber.Integer(MaxSize), Ber.Octets(new[] { (byte)flags }), Ber.Integer(3));
            byte[] message = Ber.Sequence((byte)SnmpType.Sequence, Ber.Integer(3), header, Ber.Octets(usm), data);
            if (auth)
            {
                Tlv place = Parse(message, message.Length).AuthParams;
                byte[] digest = Usm.Digest((IAuthenticator)pair.Authentication, engineId, message);
                Buffer.BlockCopy(digest, 0, message, place.Start, 12);
            }
            return message;
        }

        private const int MaxSize = 65507;

        /// <summary>Reads the frame; returns null for another message ID; checks the digest and decrypts.</summary>
        internal static V3Frame Decode(byte[] buf, int length, ProviderPair pair, int expectedId)
        {
            V3Frame f = Parse(buf, length);
            if (f.MessageId != expectedId)
                return null;
            if ((f.Flags & Levels.Authentication) != 0)
            {
                if (!(pair.Authentication is IAuthenticator auth) || f.AuthParams.Length != 12)
                    throw new CryptographicException("the reply is authenticated but no matching authentication is configured");
                byte[] copy = Ber.Slice(buf, 0, length);
                Array.Clear(copy, f.AuthParams.Start, 12);
                if (!Usm.Same(Usm.Digest(auth, f.EngineId, copy), Ber.Slice(buf, f.AuthParams.Start, 12)))
                    throw new CryptographicException("the reply failed authentication");
            }
            try
            {
                byte[] b = buf;
                Tlv s = f.Data;
                if ((f.Flags & Levels.Privacy) != 0)
                {
                    if (!(pair.Privacy is IEncryptor priv) || f.Data.Tag != (byte)SnmpType.OctetString)
                        throw new CryptographicException("the reply is encrypted but no matching privacy is configured");
                    b = priv.Decrypt(Ber.Slice(buf, f.Data.Start, f.Data.Length), f.EngineId, f.Boots, f.Time, f.PrivParams);
                    int pos = 0;
                    s = Ber.Expect(b, ref pos, b.Length, (byte)SnmpType.Sequence);
                }
                else if (s.Tag != (byte)SnmpType.Sequence)
                {
                    throw new FormatException("expected a scoped PDU");
                }
                int p = s.Start;
                Ber.ReadOctets(b, ref p, s.End);
                Ber.ReadOctets(b, ref p, s.End);
                f.Pdu = SnmpPdu.Decode(b, ref p, s.End);
            }
            catch (FormatException) when ((f.Flags & Levels.Privacy) != 0)
            {
                throw new CryptographicException("the reply could not be decrypted");
            }
            return f;
        }

        private static V3Frame Parse(byte[] buf, int length)
        {
            var f = new V3Frame();
            int pos = 0;
            Tlv msg = Ber.Expect(buf, ref pos, length, (byte)SnmpType.Sequence);
            int p = msg.Start;
            if (Ber.ReadInteger(buf, ref p, msg.End) != 3)
                throw new FormatException("not an SNMPv3 message");
            Tlv header = Ber.Expect(buf, ref p, msg.End, (byte)SnmpType.Sequence);
            int h = header.Start;
            f.MessageId = checked((int)Ber.ReadInteger(buf, ref h, header.End));
            Ber.ReadInteger(buf, ref h, header.End);
            byte[] flags = Ber.ReadOctets(buf, ref h, header.End);
            if (flags.Length != 1)
                throw new FormatException("bad msgFlags");
            f.Flags = (Levels)(flags[0] & 7);
            if (Ber.ReadInteger(buf, ref h, header.End) != 3)
                throw new FormatException("not the user-based security model");
            Tlv sec = Ber.Expect(buf, ref p, msg.End, (byte)SnmpType.OctetString);
            int q = sec.Start;
            Tlv usm = Ber.Expect(buf, ref q, sec.End, (byte)SnmpType.Sequence);
            int u = usm.Start;
            f.EngineId = Ber.ReadOctets(buf, ref u, usm.End);
            f.Boots = checked((int)Ber.ReadInteger(buf, ref u, usm.End));
            f.Time = checked((int)Ber.ReadInteger(buf, ref u, usm.End));
            f.User = Ber.ReadOctets(buf, ref u, usm.End);
            f.AuthParams = Ber.Expect(buf, ref u, usm.End, (byte)SnmpType.OctetString);
            f.PrivParams = Ber.ReadOctets(buf, ref u, usm.End);
            f.Data = Ber.Read(buf, ref p, msg.End);
            return f;
        }
    }
}
