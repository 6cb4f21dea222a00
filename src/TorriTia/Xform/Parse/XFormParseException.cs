using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TorriTia.Xform.Parse
{
  public class XFormParseException : Exception
  {
    internal XElement element;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public XFormParseException()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public XFormParseException(string msg)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public XFormParseException(string msg, XElement e)
    {
    }

    /// <summary>
    /// Overrides Exception.Message, so catch blocks and loggers read whatever this getter returns.
    /// </summary>
    public override string Message
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return null;
      }
    }
  }
}
