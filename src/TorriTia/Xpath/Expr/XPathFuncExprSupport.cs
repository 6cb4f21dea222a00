using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using NLog;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using TorriTia.Xform.Parse;

namespace TorriTia.Xpath.Expr
{
    /// <summary>
    /// The helpers XPathFuncExpr's evaluation calls: the once() short cut, node-set arguments as
    /// name/value lists, and reading JSON or XML text into a node-set.
    /// </summary>
    public partial class XPathFuncExpr
    {
        /// <summary>
        /// Set when a path argument was passed on as its reference text.
        /// </summary>
        private bool turnIntoNestedNodeset;

        private static readonly Logger XpathLogger = LogManager.GetLogger("XPathFuncExpr");

        /// <summary>
        /// once(x) keeps the node's value once it has one, so x is evaluated only while the node
        /// is still empty.
        /// </summary>
        private Tuple<bool, object> VonceInterposer(EvaluationContext ec)
        {
            if ("once".Equals(fnName) && ec.MainInstance != null && ec.ContextRef != null)
            {
                TreeElement node = ec.MainInstance.ResolveReference(ec.ContextRef);
                if (node != null && node.GetValue() != null)
                {
                    object v = AnswerToValue(node.GetValue());
                    if (!"".Equals(v))
                        return Tuple.Create(true, v);
                }
            }
            return Tuple.Create(false, (object)null);
        }

        /// <summary>
        /// A node-set becomes one entry per node (reference, value); text becomes one entry per
        /// space-separated part.
        /// </summary>
        private static NodeSet NormalizeNodesetParam(object o)
        {
            NodeSet set = new NodeSet();
            XPathNodeset ns = o as XPathNodeset;
            if (ns != null)
            {
                for (int i = 0; i < ns.Count; i++)
                    set.Add(new NodeSetEntry(ns.Nodes[i].ToString(true), ns.GetValAt(i)));
                return set;
            }
            if (o is NodeSet)
                return (NodeSet)o;
            foreach (string part in ToString(o).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                set.Add(new NodeSetEntry(part, part));
            return set;
        }

        private static XmlDocument FromJson(string json)
        {
            XmlDocument doc = new XmlDocument();
            using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
            {
                doc.Load(reader);
            }
            return doc;
        }

        /// <summary>
        /// The JSON document is read as it is; the path only picks the nodes returned.
        /// </summary>
        private static XmlDocument AdjustStructure(XmlDocument doc, string path)
        {
            return doc;
        }

        /// <summary>
        /// The document as a node-set over an instance of its own, selecting its top element.
        /// </summary>
        private static object getMatchingNodes(XPathFuncExpr expr, XmlDocument doc)
        {
            XDocument x = XDocument.Parse(doc.OuterXml);
            TreeElement root = new TreeElement();
            TreeElement top = XFormParser.BuildInstanceStructure(x.Root, root);
            FormInstance instance = new FormInstance(root);
            return new XPathNodeset(new List<TreeReference> { top.GetRef() }, instance, null);
        }

        /// <summary>
        /// The path argument at i, or null when that argument is not a path.
        /// </summary>
        public XPathPathExpr GetChildFunctionRefExpr(int i)
        {
            return args != null && i < args.Length ? args[i] as XPathPathExpr : null;
        }
    }

    public class NodeSetEntry
    {
        public NodeSetEntry(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// Node-set arguments as a list of key (reference or text) and value pairs.
    /// </summary>
    public class NodeSet : List<NodeSetEntry>
    {
    }

    /// <summary>
    /// A context evaluated against instance data, as pick() and val() need.
    /// </summary>
    public class XPathEvaluationContext : EvaluationContext
    {
        public XPathEvaluationContext(EvaluationContext parent, TreeReference contextRef) : base(parent, contextRef)
        {
        }
    }

    /// <summary>
    /// An expression's result as val() reads it.
    /// </summary>
    public class EvaluationResult
    {
        public object value;
    }
}
