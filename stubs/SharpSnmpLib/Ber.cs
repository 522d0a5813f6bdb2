// Stand-in for the SNMP library's BER codec: definite-length encoding and decoding per X.690 for the SNMP subset.
using System;
using System.Collections.Generic;
using System.IO;

namespace Lextm.SharpSnmpLib
{
    /// <summary>One decoded tag-length-value; Start and Length locate the content in the buffer.</summary>
    internal struct Tlv
    {
        public byte Tag;
        public int Start;
        public int Length;
        public int End => Start + Length;
    }

    internal static class Ber
    {
        internal static byte[] Encode(byte tag, byte[] content)
        {
            byte[] header = Header(tag, content.Length);
            var result = new byte[header.Length + content.Length];
            Buffer.BlockCopy(header, 0, result, 0, header.Length);
            Buffer.BlockCopy(content, 0, result, header.Length, content.Length);
            return result;
        }

        internal static byte[] Header(byte tag, int length)
        {
            if (length < 0x80)
                return new[] { tag, (byte)length };
            var len = new List<byte>();
            for (int n = length; n != 0; n >>= 8)
                len.Insert(0, (byte)n);
            var header = new List<byte> { tag, (byte)(0x80 | len.Count) };
            header.AddRange(len);
            return header.ToArray();
        }

        internal static byte[] Sequence(byte tag, params byte[][] parts) => Encode(tag, Concat(parts));

        internal static byte[] Concat(params byte[][] parts)
        {
            var ms = new MemoryStream();
            foreach (byte[] p in parts)
                ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        internal static byte[] Integer(long value) => Encode((byte)SnmpType.Integer32, SignedContent(value));

        internal static byte[] Octets(byte[] value) => Encode((byte)SnmpType.OctetString, value);

        internal static byte[] Data(ISnmpData data) => Encode((byte)data.TypeCode, data.ToBytesOnly());

        /// <summary>Minimal two's complement, most significant byte first.</summary>
        internal static byte[] SignedContent(long value)
        {
            var bytes = new List<byte>();
            long v = value;
            do
            {
                bytes.Insert(0, (byte)v);
                v >>= 8;
            }
            while (!((v == 0 && (bytes[0] & 0x80) == 0) || (v == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }

        internal static Tlv Read(byte[] buf, ref int pos, int limit)
        {
            if (pos + 2 > limit)
                throw new FormatException("truncated BER data");
            var tlv = new Tlv { Tag = buf[pos++] };
            if ((tlv.Tag & 0x1F) == 0x1F)
                throw new FormatException("multi-byte tags are not used by SNMP");
            int first = buf[pos++];
            if (first < 0x80)
            {
                tlv.Length = first;
            }
            else
            {
                int n = first & 0x7F;
                if (n == 0 || n > 4 || pos + n > limit)
                    throw new FormatException("unsupported BER length");
                long len = 0;
                for (int i = 0; i < n; i++)
                    len = (len << 8) | buf[pos++];
                if (len > int.MaxValue)
                    throw new FormatException("BER length too large");
                tlv.Length = (int)len;
            }
            tlv.Start = pos;
            if (tlv.End > limit)
                throw new FormatException("BER value exceeds its container");
            pos = tlv.End;
            return tlv;
        }

        internal static Tlv Expect(byte[] buf, ref int pos, int limit, byte tag)
        {
            Tlv t = Read(buf, ref pos, limit);
            if (t.Tag != tag)
                throw new FormatException("expected BER tag 0x" + tag.ToString("X2") + ", found 0x" + t.Tag.ToString("X2"));
            return t;
        }

        internal static long ReadInteger(byte[] buf, ref int pos, int limit)
        {
            Tlv t = Expect(buf, ref pos, limit, (byte)SnmpType.Integer32);
            return Signed(buf, t.Start, t.Length);
        }

        internal static byte[] ReadOctets(byte[] buf, ref int pos, int limit)
        {
            Tlv t = Expect(buf, ref pos, limit, (byte)SnmpType.OctetString);
            return Slice(buf, t.Start, t.Length);
        }

        internal static long Signed(byte[] buf, int offset, int length)
        {
            if (length < 1 || length > 8)
                throw new FormatException("bad INTEGER length");
            long v = (sbyte)buf[offset];
            for (int i = 1; i < length; i++)
                v = (v << 8) | buf[offset + i];
            return v;
        }

        internal static ulong Unsigned(byte[] buf, int offset, int length)
        {
            if (length < 1)
                throw new FormatException("empty unsigned value");
            if ((buf[offset] & 0x80) != 0)
                throw new FormatException("negative unsigned value");
            ulong v = 0;
            for (int i = 0; i < length; i++)
            {
                if ((v >> 56) != 0)
                    throw new FormatException("unsigned value too large");
                v = (v << 8) | buf[offset + i];
            }
            return v;
        }

        internal static byte[] Slice(byte[] buf, int offset, int length)
        {
            var r = new byte[length];
            Buffer.BlockCopy(buf, offset, r, 0, length);
            return r;
        }

        /// <summary>Decodes one value of a variable binding.</summary>
        internal static ISnmpData ReadData(byte[] buf, ref int pos, int limit)
        {
            Tlv t = Read(buf, ref pos, limit);
            var type = (SnmpType)t.Tag;
            switch (type)
            {
                case SnmpType.Integer32:
                    long v = Signed(buf, t.Start, t.Length);
                    if (v < int.MinValue || v > int.MaxValue)
                        throw new FormatException("Integer32 out of range");
                    return new Integer32((int)v);
                case SnmpType.OctetString:
                    return new OctetString(Slice(buf, t.Start, t.Length));
                case SnmpType.ObjectIdentifier:
                    return ObjectIdentifier.FromContent(buf, t.Start, t.Length);
                case SnmpType.Null:
                case SnmpType.NoSuchObject:
                case SnmpType.NoSuchInstance:
                case SnmpType.EndOfMibView:
                case SnmpType.IPAddress:
                case SnmpType.Counter32:
                case SnmpType.Gauge32:
                case SnmpType.TimeTicks:
                case SnmpType.Opaque:
                case SnmpType.Counter64:
                    return new SimpleData(type, Slice(buf, t.Start, t.Length));
                default:
                    throw new FormatException("unknown SNMP value tag 0x" + t.Tag.ToString("X2"));
            }
        }
    }
}
