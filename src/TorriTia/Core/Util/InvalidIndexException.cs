/*
 * Exception that carries, next to its message, an index string which callers read back through
 * GetIndex.
 */
namespace TorriTia.Core.Util
{
    using System;

    public class InvalidIndexException : Exception
    {
        internal string index;

        public InvalidIndexException(String message, String index) : base(message)
        {
            this.index = index;
        }

        public virtual string GetIndex()
        {
            return this.index;
        }
    }
}
