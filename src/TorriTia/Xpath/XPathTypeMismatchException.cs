/*
 * Thrown when a result has the wrong type, as when EvalNodeset gets a value that is not a
 * node-set.
 */
using System;
using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    public class XPathTypeMismatchException : XPathException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathTypeMismatchException() : base()  {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathTypeMismatchException(String s) : base(s)  {
        }
    }
}
