/*
 * Helpers for form parsing: reading a form definition from a stream through a replaceable parser
 * factory, finding attributes an element carries beyond those a caller used, turning XPath text
 * into short names for error messages, and filling a main instance with field values. The factory
 * is static shared state, so SetXFormParserFactory changes the parser that every later
 * GetFormFromInputStream call gets, and it returns the previous factory so a caller can put it
 * back.
 */
using Synotec.Common;
using Microsoft.VisualBasic.CompilerServices;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Xform;
using TorriTia.Xform.Parse;
using TorriTia.Xpath;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Web;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TorriTia.Xform.Util
{
  public static class XFormUtils
  {
    public static readonly XName JrTemplateXName = XName.Get("template", XFormParser.NSJAVAROSA);

    /// <summary>
    /// The attribute name of an xmlns:jr namespace declaration.
    /// </summary>
    public static readonly XName JrXmlNsXName = XNamespace.Xmlns + "jr";

    private static IXFormParserFactory parserFactory = new XFormParserFactory();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IXFormParserFactory SetXFormParserFactory(IXFormParserFactory factory)
    {
      IXFormParserFactory old = parserFactory;
      parserFactory = factory;
      return old;
    }

    /// <summary>
    /// Parses a form definition from the stream, with the data sources as secondary instances.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static FormDef GetFormFromInputStream(Stream stream, Dictionary<string, IDataSource> dataSources, bool runChecks)
    {
      // The StreamReader wraps the caller's stream and is not disposed here.
      XFormParser parser = parserFactory.GetXFormParser(new StreamReader(stream));
      // A null map becomes an empty one, so the parser always receives a dictionary.
      return parser.Parse(dataSources ?? new Dictionary<string, IDataSource>(), runChecks);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ShowUnusedAttributeWarning(XElement e, List<string> usedAtts)
    {
      // True when at least one attribute, namespace declarations aside, is missing from usedAtts.
      return GetUnusedAttributes(e, usedAtts).Count > 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<object> GetAttributeList(XElement e)
    {
      List<object> atts = new List<object>();
      foreach (XAttribute a in e.Attributes())
      {
        // Namespace declarations never count as unrecognized; only local names are kept, so a
        // prefixed attribute matches by its local name alone.
        if (!a.IsNamespaceDeclaration)
          atts.Add(a.Name.LocalName);
      }
      return atts;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<object> GetUnusedAttributes(XElement e, List<string> usedAtts)
    {
      List<object> unused = GetAttributeList(e);
      // The cast holds because GetAttributeList adds only strings; matching is exact and
      // case-sensitive.
      unused.RemoveAll(a => usedAtts.Contains((string)a));
      return unused;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string UnusedAttWarning(XElement e, List<string> usedAtts)
    {
      List<object> unused = GetUnusedAttributes(e, usedAtts);
      // With attributes a and b and usedAtts holding a, this gives "Warning: 1 unrecognized
      // attributes found in element <bind>: b".
      return "Warning: " + unused.Count + " unrecognized attributes found in element <" + e.Name.LocalName + ">: "
             + string.Join(", ", unused);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsOutput(XElement e)
    {
      return e.Name.LocalName == "output";
    }

    /// <summary>
    /// Extension on string; swapInPlaceholder stays false unless a caller passes it.
    /// Absolute paths are shown by their last name ("/data/age" as "age", or "{age}" with
    /// swapInPlaceholder).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string CleanXPathForDisplay(this string xpathStmt, bool swapInPlaceholder = false)
    {
      if (xpathStmt == null)
        return null;
      // The lookbehind skips a slash that follows a word character or quote, so division such as
      // "a/b" stays; "/data/age + 1" becomes "age + 1", or "{age} + 1" with swapInPlaceholder.
      return System.Text.RegularExpressions.Regex.Replace(xpathStmt, "(?<![\\w'\"])/(?:[\\w.-]+/)*([\\w.-]+)",
        m => swapInPlaceholder ? "{" + m.Groups[1].Value + "}" : m.Groups[1].Value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XPathException GetCleanFormEngineException(this XPathReference contextRef, string errMessage, bool isFormulaError = true)
    {
      // Passes the reference's Root on, or null when contextRef is null, which leaves the message
      // with no field prefix.
      return (contextRef == null ? null : contextRef.Root).GetCleanFormEngineException(errMessage, isFormulaError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XPathException GetCleanFormEngineException(this TreeReference treeRef, string errMessage, bool isFormulaError = true)
    {
      // A null or empty reference gives a null name and so no prefix; otherwise the last step's
      // name is used.
      return (treeRef == null || treeRef.Size() == 0 ? null : treeRef.GetNameLast()).GetCleanFormEngineException(errMessage, isFormulaError);
    }

    /// <summary>
    /// An error naming the field it arose in, its paths shown by name.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XPathException GetCleanFormEngineException(this string dataname, string errMessage, bool isFormulaError = true)
    {
      // For dataname "age" and errMessage "/data/age is empty", the text is "Error in the formula
      // of ", the cleaned name, ": " and then "age is empty"; a null errMessage leaves only the
      // prefix.
      string where = dataname == null ? "" : (isFormulaError ? "Error in the formula of " : "Error in ") + dataname.CleanFieldName() + ": ";
      return new XPathException(where + errMessage.CleanXPathForDisplay());
    }

    /// <summary>
    /// Puts each field parameter's value into the instance element of its name (all of them,
    /// in repeats too).
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XElement LoadInstanceWithFieldParams(XElement instanceRoot, List<KeyValue> fieldParams)
    {
      // A null root or list returns the root unchanged.
      if (instanceRoot == null || fieldParams == null)
        return instanceRoot;
      foreach (KeyValue kv in fieldParams)
      {
        if (kv == null || kv.Key == null)
          continue;
        foreach (XElement e in instanceRoot.DescendantsAndSelf())
        {
          // Only leaf elements are set, so a group sharing the name keeps its children; every
          // matching leaf at any depth gets the value, a null value empties it, and with duplicate
          // keys the last entry wins.
          if (e.Name.LocalName == kv.Key && !e.HasElements)
            e.Value = kv.Val ?? "";
        }
      }
      return instanceRoot;
    }

    /// <summary>
    /// The main instance's data element of a form document: the first element of the first
    /// instance with no id.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XElement GetInstanceRoot(XElement root)
    {
      // Descendants runs in document order and excludes root itself, so the first id-less instance
      // below root is chosen.
      foreach (XElement e in root.Descendants())
      {
        if (e.Name.LocalName == "instance" && e.Attribute("id") == null)
        {
          // Returns the instance's first child element; an id-less instance with no child elements
          // is passed over and the search goes on.
          foreach (XElement c in e.Elements())
            return c;
        }
      }
      return null;
    }
  }
}
