/*
 * A parse error in XPath text, thrown by Lexer and Parser for characters, tokens or shapes they
 * can't accept.
 */
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath.Parser
{
    public class XPathSyntaxException : XPathException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathSyntaxException()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathSyntaxException(string message) : base(message)  {
        }
    }
}
