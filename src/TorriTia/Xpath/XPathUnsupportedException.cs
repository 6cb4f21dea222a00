/*
 * Thrown for syntax that parses but that the engine doesn't support, as when ParseStep meets an
 * axis it has no mapping for.
 */
using System;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    public class XPathUnsupportedException : XPathException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathUnsupportedException() : base()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathUnsupportedException(String s) : base(s)  {
        }
    }
}
