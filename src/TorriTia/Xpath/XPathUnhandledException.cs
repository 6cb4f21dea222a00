/*
 * An XPath error derived from XPathException that carries only an optional message and no data of
 * its own.
 */
using System;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    public class XPathUnhandledException : XPathException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathUnhandledException() : base()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathUnhandledException(String s) : base(s)  {
        }
    }
}
