// Stand-in for the SNMP library's MIB lexer and parser internals (used by Mib.Parser).
using System.Collections.Generic;
using System.Text;

namespace Lextm.SharpSnmpLib.Mib
{
    internal enum TokenKind { Word, Number, Text, Symbol }

    internal sealed class Token
    {
        public Token(TokenKind kind, string text, int line)
        {
            Kind = kind;
            Text = text;
            Line = line;
        }

        public TokenKind Kind { get; }
        public string Text { get; }
        public int Line { get; }
    }

    /// <summary>
    /// Tokenizes one file and scans its modules: IMPORTS, OID-valued assignments and the
    /// SEQUENCE types that mark conceptual rows. MACRO bodies, type assignments and clauses that
    /// carry no OID are passed over.
    /// </summary>
    internal sealed class MibReader
    {
        // Macros whose value is an OBJECT IDENTIFIER (TRAP-TYPE's value is a number).
        private static readonly HashSet<string> OidMacros = new HashSet<string>
        {
            "OBJECT-TYPE", "MODULE-IDENTITY", "OBJECT-IDENTITY", "NOTIFICATION-TYPE", "OBJECT-GROUP",
            "NOTIFICATION-GROUP", "MODULE-COMPLIANCE", "AGENT-CAPABILITIES"
        };

        private static readonly HashSet<string> SyntaxEnd = new HashSet<string> { "UNITS", "MAX-ACCESS", "ACCESS", "STATUS" };

        private readonly string _file;
        private readonly List<Token> _tokens;
        private int _pos;

        public MibReader(string file, string text)
        {
            _file = file;
            _tokens = Tokenize(text);
        }

        public void ReadModules(List<IModule> modules)
        {
            while (_pos < _tokens.Count)
            {
                modules.Add(ReadModule());
            }
        }

        private MibException Error(string message, Token at)
        {
            int line = at != null ? at.Line : (_tokens.Count > 0 ? _tokens[_tokens.Count - 1].Line : 1);
            return new MibException(_file + "(" + line + "): " + message);
        }

        private MibException Error(string message, int line) => new MibException(_file + "(" + line + "): " + message);

        private bool Is(int offset, string text)
        {
            int i = _pos + offset;
            return i < _tokens.Count && _tokens[i].Kind != TokenKind.Text && _tokens[i].Text == text;
        }

        private Token Next()
        {
            if (_pos >= _tokens.Count) throw Error("unexpected end of file", null);
            return _tokens[_pos++];
        }

        private Token Expect(string text)
        {
            Token t = Next();
            if (t.Kind == TokenKind.Text || t.Text != text) throw Error("'" + text + "' expected, found " + t.Text, t);
            return t;
        }

        private Token ExpectWord(string what)
        {
            Token t = Next();
            if (t.Kind != TokenKind.Word) throw Error(what + " expected, found " + t.Text, t);
            return t;
        }

        private MibModule ReadModule()
        {
            Token name = ExpectWord("module name");
            if (Is(0, "{")) SkipGroup();
            Expect("DEFINITIONS");
            while (!Is(0, "::=")) Next();
            Next();
            Expect("BEGIN");

            MibModule module = new MibModule(name.Text);
            HashSet<string> rowTypes = new HashSet<string>();
            while (true)
            {
                if (_pos >= _tokens.Count) throw Error("END of module " + name.Text + " expected", null);
                Token t = Next();
                if (t.Kind == TokenKind.Symbol && t.Text == ";") continue;
                if (t.Kind != TokenKind.Word) throw Error("unexpected " + t.Text, t);
                if (t.Text == "END") break;
                if (t.Text == "IMPORTS") ReadImports(module);
                else if (t.Text == "EXPORTS") while (!Is(0, ";")) Next();
                else ReadAssignment(t, module, rowTypes);
            }
            MarkColumns(module, rowTypes);
            return module;
        }

        private void ReadImports(MibModule module)
        {
            List<string> seen = new List<string>();
            while (!Is(0, ";"))
            {
                Token t = Next();
                if (t.Text == "::=") throw Error("';' expected after IMPORTS", t);
                if (t.Kind != TokenKind.Word || t.Text != "FROM") continue;
                Token from = ExpectWord("module name");
                if (!seen.Contains(from.Text))
                {
                    seen.Add(from.Text);
                    module.DependentAdd(from.Text);
                }
                if (Is(0, "{")) SkipGroup();
            }
            Next();
        }

        private void ReadAssignment(Token name, MibModule module, HashSet<string> rowTypes)
        {
            if (Is(0, "MACRO"))
            {
                while (!Is(0, "END")) Next();
                Next();
                return;
            }
            if (Is(0, "::="))
            {
                // Type assignment (TEXTUAL-CONVENTION, SEQUENCE, CHOICE, tagged types, ...).
                Next();
                if (Is(0, "SEQUENCE") && Is(1, "{")) rowTypes.Add(name.Text);
                SkipType();
                return;
            }

            int start = _pos;
            int depth = 0;
            while (true)
            {
                Token t = Next();
                if (t.Kind == TokenKind.Text) continue;
                if (t.Text == "{" || t.Text == "(") depth++;
                else if (t.Text == "}" || t.Text == ")")
                {
                    if (--depth < 0) throw Error("unbalanced " + t.Text, t);
                }
                else if (depth == 0 && t.Text == "::=") break;
                else if (depth == 0 && _pos - 1 > start && StartsValueAssignment(_pos - 1))
                {
                    throw Error("'::=' expected in the definition of " + name.Text, t);
                }
            }
            List<Token> header = _tokens.GetRange(start, _pos - 1 - start);

            string kind = null;
            if (header.Count == 2 && header[0].Text == "OBJECT" && header[1].Text == "IDENTIFIER") kind = "OBJECT IDENTIFIER";
            else if (header.Count > 0 && header[0].Kind == TokenKind.Word && OidMacros.Contains(header[0].Text)) kind = header[0].Text;
            if (kind == null)
            {
                // Other value assignments, e.g. TRAP-TYPE ::= 3 or INTEGER ::= 5.
                if (Is(0, "{")) SkipGroup();
                else Next();
                return;
            }

            Token open = Expect("{");
            List<string> parts = new List<string>();
            while (true)
            {
                Token t = Next();
                if (t.Text == "}" && t.Kind == TokenKind.Symbol) break;
                if (t.Kind == TokenKind.Number) parts.Add(t.Text);
                else if (t.Kind == TokenKind.Word && Is(0, "("))
                {
                    Next();
                    Token n = Next();
                    if (n.Kind != TokenKind.Number) throw Error("number expected in " + t.Text + "(...)", n);
                    Expect(")");
                    parts.Add(t.Text + "(" + n.Text + ")");
                }
                else if (t.Kind == TokenKind.Word) parts.Add(t.Text);
                else throw Error("invalid OID component " + t.Text + " in the value of " + name.Text, t);
            }
            if (parts.Count == 0) throw Error("empty OID value of " + name.Text, open);

            string last = parts[parts.Count - 1];
            int paren = last.IndexOf('(');
            if (paren < 0 && !char.IsDigit(last[0]) && last[0] != '-') return; // "{ otherName }" gives no sub-identifier
            string number = paren < 0 ? last : last.Substring(paren + 1, last.Length - paren - 2);
            if (!uint.TryParse(number, out uint value)) throw Error("sub-identifier out of range: " + last, open);
            string parent = string.Join(".", parts.GetRange(0, parts.Count - 1));

            if (kind == "OBJECT-TYPE") module.EntityAdd(new ObjectType(name.Text, module.Name, parent, value, SyntaxOf(header)));
            else module.EntityAdd(new OidEntity(name.Text, module.Name, parent, value));
        }

        /// <summary>A word that begins "name MACRO-KEYWORD", "name MACRO" or "name OBJECT IDENTIFIER ::=".</summary>
        private bool StartsValueAssignment(int i)
        {
            if (i + 1 >= _tokens.Count || _tokens[i].Kind != TokenKind.Word) return false;
            Token next = _tokens[i + 1];
            if (next.Kind != TokenKind.Word) return false;
            if (next.Text == "MACRO" || next.Text == "TRAP-TYPE" || OidMacros.Contains(next.Text)) return true;
            return next.Text == "OBJECT" && i + 3 < _tokens.Count && _tokens[i + 2].Text == "IDENTIFIER" && _tokens[i + 3].Text == "::=";
        }

        /// <summary>Skips a type definition up to the next assignment or the module's END.</summary>
        private void SkipType()
        {
            int depth = 0;
            while (_pos < _tokens.Count)
            {
                Token t = _tokens[_pos];
                if (t.Kind != TokenKind.Text)
                {
                    if (t.Text == "{" || t.Text == "(" || t.Text == "[") depth++;
                    else if (t.Text == "}" || t.Text == ")" || t.Text == "]")
                    {
                        if (--depth < 0) throw Error("unbalanced " + t.Text, t);
                    }
                    else if (depth == 0 && (t.Text == "END" || StartsValueAssignment(_pos) || (t.Kind == TokenKind.Word && Is(1, "::=")))) return;
                }
                _pos++;
            }
        }

        private void SkipGroup()
        {
            Token open = Expect("{");
            int depth = 1;
            while (depth > 0)
            {
                if (_pos >= _tokens.Count) throw Error("'}' expected for '{'", open);
                Token t = Next();
                if (t.Kind != TokenKind.Symbol) continue;
                if (t.Text == "{") depth++;
                else if (t.Text == "}") depth--;
            }
        }

        /// <summary>The SYNTAX clause of an OBJECT-TYPE header, written on one line.</summary>
        private static string SyntaxOf(List<Token> header)
        {
            int i = header.FindIndex(t => t.Kind == TokenKind.Word && t.Text == "SYNTAX");
            if (i < 0) return "";
            StringBuilder sb = new StringBuilder();
            string prev = null;
            int depth = 0;
            for (i++; i < header.Count; i++)
            {
                string s = header[i].Text;
                if (depth == 0 && header[i].Kind == TokenKind.Word && SyntaxEnd.Contains(s)) break;
                if (s == "{" || s == "(") depth++;
                else if (s == "}" || s == ")") depth--;
                bool glue = prev == null || prev == "(" || prev == ".." || s == ")" || s == "," || s == ".."
                            || (s == "(" && char.IsLower(prev[0]));
                if (!glue) sb.Append(' ');
                sb.Append(s);
                prev = s;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Marks columns: OBJECT-TYPEs whose parent is an OBJECT-TYPE row, i.e. one whose SYNTAX is
        /// a SEQUENCE type of this module or whose own parent's SYNTAX is "SEQUENCE OF ...".
        /// </summary>
        private static void MarkColumns(MibModule module, HashSet<string> rowTypes)
        {
            Dictionary<string, ObjectType> byName = new Dictionary<string, ObjectType>();
            foreach (ObjectType o in module.Objects)
            {
                if (!byName.ContainsKey(o.Name)) byName[o.Name] = o;
            }
            foreach (ObjectType o in module.Objects)
            {
                if (!byName.TryGetValue(o.Parent, out ObjectType row)) continue;
                o.isColumnOfTable = rowTypes.Contains(row.Syntax)
                    || (byName.TryGetValue(row.Parent, out ObjectType table) && table.Syntax.StartsWith("SEQUENCE OF "));
            }
        }

        private List<Token> Tokenize(string s)
        {
            List<Token> tokens = new List<Token>();
            int line = 1;
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '\n')
                {
                    line++;
                    i++;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                char d = i + 1 < s.Length ? s[i + 1] : '\0';
                int start = i;
                if (c == '-' && d == '-')
                {
                    // Comment: to the end of the line or to the next "--".
                    for (i += 2; i < s.Length && s[i] != '\n' && s[i] != '\r'; i++)
                    {
                        if (s[i] == '-' && i + 1 < s.Length && s[i + 1] == '-')
                        {
                            i += 2;
                            break;
                        }
                    }
                    continue;
                }
                if (c == '"' || c == '\'')
                {
                    // Quoted text ("" inside stands for one quote) or a 'bits'B / 'hex'H string.
                    int startLine = line;
                    for (i++; ; i++)
                    {
                        if (i >= s.Length) throw Error("unterminated quoted text", startLine);
                        if (s[i] == '\n') line++;
                        else if (s[i] == c)
                        {
                            if (c == '"' && i + 1 < s.Length && s[i + 1] == '"') i++;
                            else break;
                        }
                    }
                    i++;
                    if (c == '\'' && i < s.Length && char.IsLetter(s[i])) i++;
                    tokens.Add(new Token(TokenKind.Text, s.Substring(start, i - start), startLine));
                    continue;
                }
                if (char.IsLetter(c))
                {
                    for (i++; i < s.Length; i++)
                    {
                        char e = s[i];
                        if (e == '-' ? i + 1 < s.Length && s[i + 1] == '-' : !(char.IsLetterOrDigit(e) || e == '_')) break;
                    }
                    tokens.Add(new Token(TokenKind.Word, s.Substring(start, i - start), line));
                    continue;
                }
                if (char.IsDigit(c) || (c == '-' && char.IsDigit(d)))
                {
                    for (i++; i < s.Length && char.IsDigit(s[i]); i++) { }
                    tokens.Add(new Token(TokenKind.Number, s.Substring(start, i - start), line));
                    continue;
                }
                int len = c == ':' && d == ':' && i + 2 < s.Length && s[i + 2] == '=' ? 3 : c == '.' && d == '.' ? 2 : 1;
                tokens.Add(new Token(TokenKind.Symbol, s.Substring(i, len), line));
                i += len;
            }
            return tokens;
        }
    }
}
