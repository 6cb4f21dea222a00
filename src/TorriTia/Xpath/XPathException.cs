/*
 * Base exception for the XPath errors: the syntax, type mismatch, unhandled and unsupported
 * exceptions all derive from it.
 */
using System;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    public class XPathException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathException() : base()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathException(String s) : base(s)  {
        }
    }
}
