// Stand-in for the vendor library's AD_Utils: edition check, wildcard matching, dump-field escaping and BOM detection.
using System;
using System.IO;
using System.Text;

namespace NetWrixLib
{
    public static class AD_Utils
    {
        private const char EscapeChar = '%';

        /// <summary>Only the free edition exists here.</summary>
        public static bool IsFullVersion(string productCode)
        {
            return false;
        }

        /// <summary>Whole-string, case-insensitive match: '*' matches any run (also empty), '?' exactly one character, everything else is literal.</summary>
        public static bool IsInWildcards(string text, string pattern)
        {
            if (text == null || pattern == null)
                return false;
            int t = 0, p = 0;
            int starP = -1, starT = 0;
            while (t < text.Length)
            {
                if (p < pattern.Length && pattern[p] == '*')
                {
                    starP = p++;
                    starT = t;
                }
                else if (p < pattern.Length && (pattern[p] == '?' || SameChar(pattern[p], text[t])))
                {
                    p++;
                    t++;
                }
                else if (starP >= 0)
                {
                    p = starP + 1;
                    t = ++starT;
                }
                else
                    return false;
            }
            while (p < pattern.Length && pattern[p] == '*')
                p++;
            return p == pattern.Length;
        }

        private static bool SameChar(char a, char b)
        {
            return a == b
                || char.ToUpperInvariant(a) == char.ToUpperInvariant(b)
                || char.ToLowerInvariant(a) == char.ToLowerInvariant(b);
        }

        /// <summary>
        /// Makes text safe for a dump field: '#', '~', ';', '%' and control characters (CR, LF...)
        /// become "%XX" (hex code). Null gives an empty string.
        /// </summary>
        public static string EscapeString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            StringBuilder sb = null;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (NeedsEscape(c))
                {
                    if (sb == null)
                        sb = new StringBuilder(text, 0, i, text.Length + 8);
                    sb.Append(EscapeChar).Append(((int)c).ToString("X2"));
                }
                else if (sb != null)
                    sb.Append(c);
            }
            return sb == null ? text : sb.ToString();
        }

        private static bool NeedsEscape(char c)
        {
            return c == '#' || c == '~' || c == ';' || c == EscapeChar || c < ' ' || c == '\x7F';
        }

        /// <summary>Reverses EscapeString. A '%' not followed by two hex digits is kept as it is.</summary>
        public static string UnescapeString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            if (text.IndexOf(EscapeChar) < 0)
                return text;
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                int hi, lo;
                if (text[i] == EscapeChar && i + 2 < text.Length && (hi = HexValue(text[i + 1])) >= 0 && (lo = HexValue(text[i + 2])) >= 0)
                {
                    sb.Append((char)(hi * 16 + lo));
                    i += 2;
                }
                else
                    sb.Append(text[i]);
            }
            return sb.ToString();
        }

        private static int HexValue(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            return -1;
        }

        /// <summary>
        /// Encoding of a file from its byte order mark: FF FE gives Encoding.Unicode, EF BB BF gives
        /// Encoding.UTF8 (the shared instances, so callers can compare by reference). Without a BOM, or if the file cannot be read, Encoding.Default.
        /// </summary>
        public static Encoding DetectEncoding(string path)
        {
            byte[] bom = new byte[3];
            int n = 0;
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int r;
                    while (n < bom.Length && (r = fs.Read(bom, n, bom.Length - n)) > 0)
                        n += r;
                }
            }
            catch (Exception)
            {
                n = 0;
            }
            if (n >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
                return Encoding.Unicode;
            if (n >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
                return Encoding.UTF8;
            Encoding enc = Encoding.Default;
            // Callers take a reference-equal UTF8/Unicode result as "has a BOM"; a BOM-less file must never look like that.
            if (ReferenceEquals(enc, Encoding.UTF8) || ReferenceEquals(enc, Encoding.Unicode))
                enc = new UTF8Encoding(false);
            return enc;
        }
    }
}
