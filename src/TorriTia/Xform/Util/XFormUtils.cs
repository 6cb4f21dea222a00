using Synotec.Common;
using Microsoft.VisualBasic.CompilerServices;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Xform;
using TorriTia.Xform.Model;
using TorriTia.Xform.Parse;
using TorriTia.XForm.Util.XPath;
using TorriTia.Xpath;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace TorriTia.Xform.Util
{
  public static class XFormUtils
  {
    /// <summary>
    /// Compare attributes against this namespaced XName, because LINQ to XML names include their
    /// namespace and a bare "template" would not match.
    /// </summary>
    public static readonly XName JrTemplateXName = XName.Get("template", XFormParser.NSJAVAROSA);

    /// <summary>
    /// Matches the xmlns:jr declaration attribute itself, since LINQ to XML files namespace
    /// declarations under the xmlns namespace.
    /// </summary>
    public static readonly XName JrXmlNsXName = XNamespace.Xmlns + "jr";

    /// <summary>
    /// Static, so one factory instance is shared by every caller in the AppDomain.
    /// </summary>
    private static IXFormParserFactory parserFactory = new XFormParserFactory();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IXFormParserFactory SetXFormParserFactory(IXFormParserFactory factory)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static FormDef GetFormFromInputStream(Stream stream, Dictionary<string, IDataSource> dataSources, bool runChecks)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ShowUnusedAttributeWarning(XElement e, List<string> usedAtts)
    {
      return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<object> GetAttributeList(XElement e)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<object> GetUnusedAttributes(XElement e, List<string> usedAtts)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string UnusedAttWarning(XElement e, List<string> usedAtts)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsOutput(XElement e)
    {
      return true;
    }

    /// <summary>
    /// Extension on string; swapInPlaceholder stays false unless a caller passes it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string CleanXPathForDisplay(this string xpathStmt, bool swapInPlaceholder = false)
    {
      return null;
    }

    /// <summary>
    /// Overloads let a context reference, a tree reference or a plain data name each produce the
    /// same exception type; isFormulaError defaults to true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XPathException GetCleanFormEngineException(this XPathReference contextRef, string errMessage, bool isFormulaError = true)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XPathException GetCleanFormEngineException(this TreeReference treeRef, string errMessage, bool isFormulaError = true)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XPathException GetCleanFormEngineException(this string dataname, string errMessage, bool isFormulaError = true)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XElement LoadInstanceWithFieldParams(XElement instanceRoot, List<KeyValue> fieldParams)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XElement GetInstanceRoot(XElement root)
    {
      return null;
    }
  }
}
