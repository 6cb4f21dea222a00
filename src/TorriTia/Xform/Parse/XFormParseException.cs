using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TorriTia.Xform.Parse
{
  public class XFormParseException : Exception
  {
    internal XElement element;

    /// <summary>
    /// Marks a problem with the document as a whole rather than with one node.
    /// </summary>
    public static readonly XElement INDETERMINATE_DOCUMENT_LEVEL_PROBLEM = new XElement("document");

    private readonly string message;

    /// <summary>
    /// The node the problem was found at, when one is known.
    /// </summary>
    public XElement ProblemNode
    {
      get { return element; }
      set { element = value; }
    }

    public XFormParseException(Exception inner) : base(inner.Message, inner)
    {
      message = inner.Message;
    }

    public XFormParseException(string msg, Exception inner) : base(msg, inner)
    {
      message = msg;
    }

    /// <summary>
    /// A problem with a form element at an index.
    /// </summary>
    public XFormParseException(string msg, TorriTia.Core.Model.FormElementBase formElement, TorriTia.Core.Model.FormIndex index)
    {
      message = msg + (index != null ? " (at " + index + ")" : "");
    }

    /// <summary>
    /// A short hint of where in a document the problem is: its first line.
    /// </summary>
    public static string GetVagueLocationText(string text)
    {
      if (string.IsNullOrEmpty(text))
        return "";
      string first = text.Split('\n')[0];
      return " Near: " + (first.Length > 80 ? first.Substring(0, 80) + "..." : first);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public XFormParseException()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public XFormParseException(string msg)
    {
      message = msg;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public XFormParseException(string msg, XElement e)
    {
      message = msg;
      element = e;
    }

    /// <summary>
    /// Overrides Exception.Message, so catch blocks and loggers read whatever this getter returns.
    /// </summary>
    public override string Message
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        string m = message ?? base.Message;
        return element == null || element == INDETERMINATE_DOCUMENT_LEVEL_PROBLEM ? m : m + XFormParser.GetVagueLocation(element);
      }
    }
  }
}
