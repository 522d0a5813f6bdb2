// Stand-in for the SNMP library's data types: versions, type codes, OIDs, octet strings, integers and variable bindings (SMIv2 values as BER content, X.690).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>SNMP version; the number is the value of the version field on the wire.</summary>
    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V3 = 3
    }

    /// <summary>BER tags of the SNMP data types and of the PDUs used here.</summary>
    public enum SnmpType
    {
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 0x30,
        IPAddress = 0x40,
        Counter32 = 0x41,
        Gauge32 = 0x42,
        TimeTicks = 0x43,
        Opaque = 0x44,
        Counter64 = 0x46,
        NoSuchObject = 0x80,
        NoSuchInstance = 0x81,
        EndOfMibView = 0x82,
        GetRequestPdu = 0xA0,
        GetNextRequestPdu = 0xA1,
        ResponsePdu = 0xA2,
        GetBulkRequestPdu = 0xA5,
        ReportPdu = 0xA8
    }

    /// <summary>A value as it travels: its tag and its content octets.</summary>
    public interface ISnmpData
    {
        SnmpType TypeCode { get; }

        /// <summary>The content octets, without tag and length.</summary>
        byte[] ToBytesOnly();
    }

    public sealed class Integer32 : ISnmpData
    {
        private readonly int value;

        public Integer32(int value)
        {
            this.value = value;
        }

        public SnmpType TypeCode => SnmpType.Integer32;

        public int ToInt32() => value;

        public byte[] ToBytesOnly() => Ber.SignedContent(value);

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] raw;

        public OctetString(string text)
        {
            // A null text gives an empty value in this stub, whereas the library's OctetString
            // throws ArgumentNullException for null content.
            raw = Encoding.UTF8.GetBytes(text ?? "");
        }

        public OctetString(byte[] raw)
        {
            // A null array gives an empty value in this stub, whereas the library's OctetString
            // throws ArgumentNullException for a null byte array.
            this.raw = raw == null ? new byte[0] : (byte[])raw.Clone();
        }

        public SnmpType TypeCode => SnmpType.OctetString;

        public byte[] ToBytesOnly() => (byte[])raw.Clone();

        public override string ToString() => Encoding.UTF8.GetString(raw);

        internal byte[] Raw => raw;
    }

    public sealed class ObjectIdentifier : ISnmpData
    {
        private readonly uint[] arcs;

        /// <summary>Parses dotted text such as ".1.3.6.1.2.1" (the leading dot is optional).</summary>
        public ObjectIdentifier(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            string s = text.Trim();
            if (s.StartsWith(".", StringComparison.Ordinal))
                s = s.Substring(1);
            string[] parts = s.Split('.');
            arcs = new uint[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0 || !uint.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out arcs[i]))
                    throw new ArgumentException("invalid object identifier: " + text, nameof(text));
            }
            Check(arcs, text);
        }

        /// <summary>
        /// This constructor is internal in this stub, so only dotted text can build an OID from
        /// outside, whereas the library's ObjectIdentifier(uint[]) constructor is public.
        /// </summary>
        internal ObjectIdentifier(uint[] arcs)
        {
            Check(arcs, null);
            this.arcs = arcs;
        }

        private static void Check(uint[] arcs, string text)
        {
            if (arcs.Length < 2 || arcs[0] > 2 || (arcs[0] < 2 && arcs[1] >= 40))
                throw new ArgumentException("invalid object identifier: " + (text ?? string.Join(".", arcs)));
        }

        public SnmpType TypeCode => SnmpType.ObjectIdentifier;

        /// <summary>BER content: first two arcs as 40*X+Y, then base-128 groups.</summary>
        public byte[] ToBytesOnly()
        {
            var bytes = new List<byte>();
            AddBase128(bytes, arcs[0] * 40UL + arcs[1]);
            for (int i = 2; i < arcs.Length; i++)
                AddBase128(bytes, arcs[i]);
            return bytes.ToArray();
        }

        private static void AddBase128(List<byte> bytes, ulong v)
        {
            int start = bytes.Count;
            bytes.Add((byte)(v & 0x7F));
            for (v >>= 7; v != 0; v >>= 7)
                bytes.Insert(start, (byte)(0x80 | (v & 0x7F)));
        }

        internal static ObjectIdentifier FromContent(byte[] buf, int offset, int length)
        {
            var list = new List<uint>();
            ulong v = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = buf[offset + i];
                v = (v << 7) | (uint)(b & 0x7F);
                if (v > uint.MaxValue + 80UL)
                    throw new FormatException("object identifier arc too large");
                if ((b & 0x80) == 0)
                {
                    if (list.Count == 0)
                    {
                        uint first = v < 40 ? 0u : v < 80 ? 1u : 2u;
                        list.Add(first);
                        list.Add((uint)(v - first * 40));
                    }
                    else
                    {
                        list.Add(checked((uint)v));
                    }
                    v = 0;
                }
                else if (i == length - 1)
                {
                    throw new FormatException("truncated object identifier");
                }
            }
            return new ObjectIdentifier(list.ToArray());
        }

        /// <summary>Lexicographic order of the arcs.</summary>
        internal int CompareTo(ObjectIdentifier other)
        {
            int n = Math.Min(arcs.Length, other.arcs.Length);
            for (int i = 0; i < n; i++)
            {
                if (arcs[i] != other.arcs[i])
                    return arcs[i] < other.arcs[i] ? -1 : 1;
            }
            return arcs.Length.CompareTo(other.arcs.Length);
        }

        /// <summary>True when this OID lies strictly below root.</summary>
        internal bool IsBelow(ObjectIdentifier root)
        {
            if (arcs.Length <= root.arcs.Length)
                return false;
            for (int i = 0; i < root.arcs.Length; i++)
            {
                if (arcs[i] != root.arcs[i])
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (uint a in arcs)
                sb.Append('.').Append(a.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }
    }

    /// <summary>A variable binding: an OID and its value (NULL in requests).</summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id)
            : this(id, new SimpleData(SnmpType.Null, new byte[0]))
        {
        }

        /// <summary>
        /// This constructor is internal in this stub, so outside code can only build request
        /// bindings whose value is NULL, whereas the library's Variable(ObjectIdentifier,
        /// ISnmpData) constructor is public.
        /// </summary>
        internal Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Data = data;
        }

        public ObjectIdentifier Id { get; }

        public ISnmpData Data { get; }
    }

    /// <summary>The other value types, kept as tag and content octets.</summary>
    internal sealed class SimpleData : ISnmpData
    {
        private readonly byte[] content;

        internal SimpleData(SnmpType type, byte[] content)
        {
            TypeCode = type;
            this.content = content;
            switch (type)
            {
                case SnmpType.IPAddress:
                    if (content.Length != 4)
                        throw new FormatException("IpAddress must have 4 octets");
                    break;
                case SnmpType.Counter32:
                case SnmpType.Gauge32:
                case SnmpType.TimeTicks:
                    if (Ber.Unsigned(content, 0, content.Length) > uint.MaxValue)
                        throw new FormatException(type + " out of range");
                    break;
                case SnmpType.Counter64:
                    Ber.Unsigned(content, 0, content.Length);
                    break;
            }
        }

        public SnmpType TypeCode { get; }

        public byte[] ToBytesOnly() => (byte[])content.Clone();

        public override string ToString()
        {
            switch (TypeCode)
            {
                case SnmpType.IPAddress:
                    return string.Join(".", content[0], content[1], content[2], content[3]);
                case SnmpType.Counter32:
                case SnmpType.Gauge32:
                case SnmpType.TimeTicks:
                case SnmpType.Counter64:
                    return Ber.Unsigned(content, 0, content.Length).ToString(CultureInfo.InvariantCulture);
                case SnmpType.Opaque:
                    return BitConverter.ToString(content).Replace('-', ' ');
                default:
                    return TypeCode.ToString();
            }
        }
    }
}
