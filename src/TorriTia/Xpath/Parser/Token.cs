/*
 * A lexical token: an integer type from the constants below, numbered 1 to 32 in alphabetical
 * order, and an optional value, which is the name for Qname, Nswildcard and Var, the text for Str
 * and a double for Num.
 */
using System.Linq.Expressions;
using TorriTia.Xpath;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser
{
    public class Token
    {
        public const int And = 1;

        public const int At = 2;

        public const int Comma = 3;

        public const int DblColon = 4;

        public const int DblDot = 5;

        public const int DblSlash = 6;

        public const int Div = 7;

        public const int Dot = 8;

        public const int Eq = 9;

        public const int Gt = 10;

        public const int Gte = 11;

        public const int Lbrack = 12;

        public const int Lparen = 13;

        public const int Lt = 14;

        public const int Lte = 15;

        public const int Minus = 16;

        public const int Mod = 17;

        public const int Mult = 18;

        public const int Neq = 19;

        public const int Nswildcard = 20;

        public const int Num = 21;

        public const int Or = 22;

        public const int Plus = 23;

        public const int Qname = 24;

        public const int Rbrack = 25;

        public const int Rparen = 26;

        public const int Slash = 27;

        public const int Str = 28;

        public const int Uminus = 29;

        public const int Union = 30;

        public const int Var = 31;

        public const int Wildcard = 32;

        /// <summary>
        /// One of the constants above; Lexer and Parser compare against it.
        /// </summary>
        public int type;

        /// <summary>
        /// Null for tokens that carry no value.
        /// </summary>
        public object val;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Token(int type)  {
            this.type = type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Token(int type,object val)  {
            this.type = type;
            this.val = val;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() {
            // Used in error messages: a Num token for 3 prints "[21:3]" and a Comma prints "[3]".
            return val == null ? "[" + type + "]" : "[" + type + ":" + val + "]";
        }
    }
}
