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
        /// Returns List&lt;object&gt; rather than a typed list, so each consumer has to cast its
        /// elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> Lex(string expr)  {
            return default(List<object>);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchSymbol(string c,int at)  {
            return default(int);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchNumber(string expr,int i)  {
            return default(int);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchName(string expr,int i)  {
            return default(int);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int MatchString(string expr,int i)  {
            return default(int);
        }

        /// <summary>
        /// Takes an int, so passing a char converts it implicitly to its UTF-16 code unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsDigit(int c)  {
            return default(bool);
        }

        /// <summary>
        /// Like IsDigit, this takes the character as an int code unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAlpha(int c)  {
            return default(bool);
        }
    }
}
