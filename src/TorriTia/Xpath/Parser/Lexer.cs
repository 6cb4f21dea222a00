/*
 * Splits an XPath string into a flat list of Token objects, scanning left to right with one
 * character of lookahead. Lex picks a branch by the current character, asks the Match helpers for
 * the length of a number, name, string or keyword, and moves forward by that length. A context
 * value, updated after every token, decides whether '-', '*' and the words and, or, div and mod
 * are operators or parts of a value, because the same text means either one depending on what came
 * before it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser
{
    public class Lexer {
        /**
        * Prev token was an identifier, or one of . .. ) ] * for which if
        * followed by an operator symbols, the operator symbol such as '*'
        * is to be treated as an operator and not something else (such a
        * multiply operator, an axis wildcard, and so forth)
        */
        public const int LexContextVal = 1;

        /**
        * Prev token was a symbol which is an operator token (such as '*')
        * for which if an operator symbol is seen, it's to be treated as
        * something else (such as an axis wildcard).
        */
        public const int LexContextOp = 2;


        /// <summary>
        /// Returns the tokens in source order, and whitespace yields none. Throws
        /// XPathSyntaxException for an unknown character, an empty variable name or a string with
        /// no closing quote. Example: "a[1] * 2" gives Qname a, Lbrack, Num 1, Rbrack, Mult, Num 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> Lex(string expr)  {
            List<object> tokens = new List<object>();
            int i = 0;
            // Starts in operator context, so a leading '*' is a wildcard and a leading '-' is a
            // unary minus.
            int context = LexContextOp;

            while (i < expr.Length) {
                int c = expr[i];
                // Lookahead character, or 0 past the end, which none of the two-character tests
                // matches.
                int d = (i + 1 < expr.Length ? expr[i + 1] : 0);
                Token token = null;
                // Number of characters this token consumes; two-character tokens and matched runs
                // overwrite it.
                int skip = 1;

                if (c == ' ' || c == '\n' || c == '\t' || c == '\f' || c == '\r') {
                    i++;
                    continue;
                } else if (c == '=') {
                    token = new Token(Token.Eq);
                } else if (c == '!' && d == '=') {
                    token = new Token(Token.Neq);
                    skip = 2;
                } else if (c == '<') {
                    if (d == '=') { token = new Token(Token.Lte); skip = 2; }
                    else token = new Token(Token.Lt);
                } else if (c == '>') {
                    if (d == '=') { token = new Token(Token.Gte); skip = 2; }
                    else token = new Token(Token.Gt);
                } else if (c == '+') {
                    token = new Token(Token.Plus);
                } else if (c == '-') {
                    // '-' after a value is subtraction and elsewhere negation: "3 - 1" gives
                    // Minus, "- 1" gives Uminus. Names may contain '-', so "a-1" lexes as one
                    // name.
                    token = new Token(context == LexContextVal ? Token.Minus : Token.Uminus);
                } else if (c == '*') {
                    // '*' after a value is multiplication, otherwise a wildcard node test. Because
                    // a wildcard itself counts as a value, "* * *" gives Wildcard, Mult, Wildcard.
                    token = new Token(context == LexContextVal ? Token.Mult : Token.Wildcard);
                } else if (c == '|') {
                    token = new Token(Token.Union);
                } else if (c == '/') {
                    if (d == '/') { token = new Token(Token.DblSlash); skip = 2; }
                    else token = new Token(Token.Slash);
                } else if (c == '[') {
                    token = new Token(Token.Lbrack);
                } else if (c == ']') {
                    token = new Token(Token.Rbrack);
                } else if (c == '(') {
                    token = new Token(Token.Lparen);
                } else if (c == ')') {
                    token = new Token(Token.Rparen);
                } else if (c == '.') {
                    // '..' is the parent step, a '.' followed by a digit starts a number such as
                    // .5, and any other '.' is the self step.
                    if (d == '.') { token = new Token(Token.DblDot); skip = 2; }
                    else if (IsDigit(d)) { skip = MatchNumber(expr, i); token = new Token(Token.Num, double.Parse(expr.Substring(i, skip), System.Globalization.CultureInfo.InvariantCulture)); }
                    else token = new Token(Token.Dot);
                } else if (c == '@') {
                    token = new Token(Token.At);
                } else if (c == ',') {
                    token = new Token(Token.Comma);
                } else if (c == ':' && d == ':') {
                    token = new Token(Token.DblColon);
                    skip = 2;
                } else if (context == LexContextVal && (skip = MatchSymbol(expr, i)) > 0) {
                    string sym = expr.Substring(i, skip);
                    // MatchSymbol only matches these four words, so the last fallback is mod.
                    token = new Token(sym == "and" ? Token.And : sym == "or" ? Token.Or : sym == "div" ? Token.Div : Token.Mod);
                } else if (c == '$') {
                    // The name starts after the '$' and leaves it out, and skip adds 1 for the
                    // sign: "$x1" gives Var "x1" and skip 3.
                    int len = MatchName(expr, i + 1);
                    if (len == 0) throw new XPathSyntaxException("invalid variable name at " + i);
                    token = new Token(Token.Var, expr.Substring(i + 1, len));
                    skip = len + 1;
                } else if (c == '\'' || c == '\"') {
                    int len = MatchString(expr, i);
                    if (len == -1) throw new XPathSyntaxException("unterminated string literal");
                    // len counts both quotes and the value drops them: "'ab'" has len 4 and yields
                    // "ab". No escape is recognized, so a string can't contain its own quote
                    // character.
                    token = new Token(Token.Str, expr.Substring(i + 1, len - 2));
                    skip = len;
                } else if (IsDigit(c)) {
                    skip = MatchNumber(expr, i);
                    // The invariant culture keeps '.' as the decimal point whatever the current
                    // culture is.
                    token = new Token(Token.Num, double.Parse(expr.Substring(i, skip), System.Globalization.CultureInfo.InvariantCulture));
                } else if (IsAlpha(c) || c == '_') {
                    int len = MatchName(expr, i);
                    string name = expr.Substring(i, len);
                    // A prefix directly followed by ":*" is a namespace wildcard: "ns:*" gives
                    // Nswildcard "ns" and skip 4. MatchName stops before the ':' here because '*'
                    // can't start a name, and the bounds test keeps both lookups inside the
                    // string.
                    if (name.IndexOf(':') == -1 && len + i + 1 < expr.Length && expr[len + i] == ':' && expr[len + i + 1] == '*') {
                        token = new Token(Token.Nswildcard, name);
                        skip = len + 2;
                    } else {
                        token = new Token(Token.Qname, name);
                        skip = len;
                    }
                } else {
                    throw new XPathSyntaxException("unrecognized character '" + (char)c + "' at " + i);
                }

                tokens.Add(token);
                i += skip;

                // After a value (a name, a number, a closing bracket or a dot) an operator symbol
                // is an operator; after an operator it is part of a value.
                switch (token.type) {
                    case Token.Qname: case Token.Num: case Token.Str: case Token.Var:
                    case Token.Rparen: case Token.Rbrack: case Token.Dot: case Token.DblDot:
                    case Token.Wildcard: case Token.Nswildcard:
                        context = LexContextVal;
                        break;
                    // Operators, '(', '[', '@', ',', '/', '//' and '::' leave operator context, so
                    // a '*' or '-' after them starts a value.
                    default:
                        context = LexContextOp;
                        break;
                }
            }
            return tokens;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchSymbol(string c,int at)  {
            foreach (string sym in new[] { "and", "or", "div", "mod" }) {
                if (string.CompareOrdinal(c, at, sym, 0, sym.Length) == 0
                    && (at + sym.Length == c.Length || !(IsAlpha(c[at + sym.Length]) || IsDigit(c[at + sym.Length]) || c[at + sym.Length] == '_' || c[at + sym.Length] == '-'))) {
                    return sym.Length;
                }
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchNumber(string expr,int i)  {
            int j = i;
            while (j < expr.Length && IsDigit(expr[j])) j++;
            if (j < expr.Length && expr[j] == '.') {
                j++;
                while (j < expr.Length && IsDigit(expr[j])) j++;
            }
            return j - i;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchName(string expr,int i)  {
            int j = i;
            if (j >= expr.Length || !(IsAlpha(expr[j]) || expr[j] == '_')) return 0;
            j++;
            while (j < expr.Length) {
                int c = expr[j];
                if (IsAlpha(c) || IsDigit(c) || c == '_' || c == '-' || c == '.') {
                    j++;
                } else if (c == ':' && j + 1 < expr.Length && (IsAlpha(expr[j + 1]) || expr[j + 1] == '_')) {
                    j++;
                } else {
                    break;
                }
            }
            // a trailing dot belongs to the next token
            while (j > i + 1 && expr[j - 1] == '.') j--;
            // Example: in "a../b" the run "a.." is cut back to 1, so ".." lexes as its own token.
            return j - i;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchString(string expr,int i)  {
            // Looks for the next copy of the opening quote character and returns the length
            // including both quotes, or -1 when none follows.
            int end = expr.IndexOf(expr[i], i + 1);
            return end == -1 ? -1 : end - i + 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsDigit(int c)  {
            return c >= '0' && c <= '9';
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAlpha(int c)  {
            // char.IsLetter accepts any Unicode letter, while IsDigit accepts only ASCII '0' to
            // '9'.
            return char.IsLetter((char)c);
        }
    }
}
