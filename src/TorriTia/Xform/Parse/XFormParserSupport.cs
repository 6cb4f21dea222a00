/*
 * Tracks the body's controls while the instance is built, and turns instance XML, label markup and
 * answer text into model objects. BuildNode walks the instance XML recursively, and each node
 * whose position-free reference matches a control becomes a shallow copy of that control. The
 * first match takes the control out of the map and into usedControls, so later copies, such as
 * repeat instances, find it there through its Bind. GetTemplateText keeps output references so
 * labels can be filled in later. ParseData reads answer text by data type, and NewSelection ties
 * each selected value to the question's choice.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Trigger;
using TorriTia.Model.Xform;

namespace TorriTia.Xform.Parse
{
    /// <summary>
    /// The parser's record of the body's controls and instances while a form is read, and the
    /// reading of answer text as typed answers.
    /// </summary>
    public partial class XFormParser
    {
        /// <summary>
        /// The controls of the body by the reference (without positions) they stand for.
        /// </summary>
        private Dictionary<string, FormElementBase> controls;

        private readonly List<FormElementBase> usedControls = new List<FormElementBase>();

        private XElement instanceXml;

        private readonly List<XElement> secondaryInstances = new List<XElement>();

        private XPathReference BindRef(string bindId, XElement e)
        {
            DataBinding b;
            // An unknown bind id stops parsing with an XFormParseException that names the id and
            // the element.
            if (!bindings.TryGetValue(bindId, out b))
            {
                throw new XFormParseException("No bind with id " + bindId, e);
            }
            return b.NodeSet;
        }

        /// <summary>
        /// Builds the node for an element; where the body has a control for the element's
        /// reference the node is a copy of that control.
        /// </summary>
        private TreeElement BuildNode(XElement x, TreeElement parent, Dictionary<string, FormElementBase> controlMap)
        {
            return BuildNode(x, parent, controlMap, usedControls);
        }

        private static TreeElement BuildNode(XElement x, TreeElement parent, Dictionary<string, FormElementBase> controlMap, List<FormElementBase> used)
        {
            string name = x.Name.LocalName;
            TreeElement node;
            FormElementBase proto = null;
            if (controlMap != null)
            {
                // Positions are left open, so every repeat copy of the same element maps to the
                // same key.
                string key = FormDef.Generic(parent.GetRef().ExtendRef(name, 0)).ToString();
                if (controlMap.TryGetValue(key, out proto))
                {
                    node = proto.ShallowCopy();
                    // Removing the key means only the first node takes the control from the map;
                    // its later copies are matched through used below.
                    controlMap.Remove(key);
                    used.Add(proto);
                }
                else
                {
                    // The match is on the control's Bind text, so a control with no Bind is never
                    // reused here; with no match the node is a plain FormElementBase named after
                    // the element.
                    proto = used.FirstOrDefault(u => u.Bind != null && u.Bind.ToString() == key);
                    node = proto != null ? proto.ShallowCopy() : new FormElementBase(name);
                }
            }
            else
            {
                node = new TreeElement(name);
            }
            node.Name = name;
            parent.AddChild(node);
            // The node has already been added, so it is skipped by identity; template siblings are
            // not counted. For example, after one template and two ordinary "item" children, a new
            // "item" gets Multiplicity 2.
            int count = 0;
            for (int i = 0; i < parent.GetNumChildren(); i++)
            {
                TreeElement c = parent.GetChildAt(i);
                if (c != node && c.Name == name && c.Multiplicity != TreeReference.INDEX_TEMPLATE) count++;
            }
            node.Multiplicity = count;

            foreach (XAttribute a in x.Attributes())
            {
                if (a.IsNamespaceDeclaration) continue;
                // Namespace declarations are skipped, and attributes with no namespace are stored
                // with a null namespace.
                node.SetAttribute(a.Name.NamespaceName.Length == 0 ? null : a.Name.NamespaceName, a.Name.LocalName, a.Value);
            }
            // Elements with children recurse with the same map and used list; a leaf with text
            // gets that text as a StringData, and an empty leaf gets no value.
            if (x.HasElements)
            {
                foreach (XElement c in x.Elements())
                {
                    BuildNode(c, node, controlMap, used);
                }
            }
            else if (x.Value.Length > 0)
            {
                node.SetValue(new StringData(x.Value));
            }
            node.EnsureRangeIndexEnabled(true);
            parent.EnsureRangeIndexEnabled(true);
            return node;
        }

        /// <summary>
        /// A label's text with any &lt;output value="..."/&gt; kept in place, for filling in later.
        /// </summary>
        private static string GetTemplateText(XElement e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (XNode n in e.Nodes())
            {
                XText t = n as XText;
                XElement o = n as XElement;
                if (t != null)
                {
                    sb.Append(t.Value);
                }
                else if (o != null && o.Name.LocalName == "output")
                {
                    // The value attribute is used, falling back to ref; any other child element
                    // adds only its text, dropping its markup.
                    sb.Append("<output value=\"" + ((string)o.Attribute("value") ?? (string)o.Attribute("ref")) + "\"/>");
                }
                else if (o != null)
                {
                    sb.Append(o.Value);
                }
            }
            // Trimming happens before the "{empty}" marker is removed, so text that is only the
            // marker becomes an empty string.
            return sb.ToString().Trim().Replace("{empty}", "");
        }

        /// <summary>
        /// No action is registered for an event unless the form's model asks for one.
        /// </summary>
        private FormAction ParseActionSet(string eventName)
        {
            // A null event name gives no action.
            return eventName == null ? null : new FormAction { Event = eventName };
        }

        /// <summary>
        /// Answer text as an answer of the node's data type: numbers for integer and decimal
        /// nodes, selections (tied to the question's choices) for selects, text otherwise.
        /// </summary>
        public static IAnswerData ParseData(string text, int dataType, TreeElement node)
        {
            if (text == null)
            {
                return null;
            }
            QuestionDef q = node as QuestionDef;
            switch (dataType)
            {
                case Constants.DATATYPE_INTEGER:
                case Constants.DATATYPE_LONG:
                    long l;
                    // Text that does not parse, such as "12a", is kept as a StringData with its
                    // original, untrimmed text instead of failing.
                    return long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? (IAnswerData)new IntegerData(l) : new StringData(text);
                case Constants.DATATYPE_DECIMAL:
                case Constants.DATATYPE_DOUBLE:
                    double d;
                    // The invariant culture is used, so "3.5" parses and "3,5" falls back to text.
                    return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (IAnswerData)new DecimalData(d) : new StringData(text);
                case Constants.DATATYPE_CHOICE:
                    // Blank or whitespace-only text gives no answer.
                    return text.Trim().Length == 0 ? null : new SelectOneData(NewSelection(text.Trim(), q));
                case Constants.DATATYPE_CHOICE_LIST:
                    List<Selection> list = new List<Selection>();
                    // Runs of spaces are dropped, so "a  b" gives two selections, and blank text
                    // gives an empty SelectMultiData.
                    foreach (string v in text.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        list.Add(NewSelection(v, q));
                    }
                    return new SelectMultiData(list);
                default:
                    return new StringData(text);
            }
        }

        private static Selection NewSelection(string value, QuestionDef q)
        {
            Selection s = new Selection(value);
            // A choice is attached only when the node is a QuestionDef that has one for the value;
            // otherwise the selection holds just the value.
            SelectChoice c = q == null ? null : q.GetChoiceForValue(value);
            if (c != null)
            {
                s.AttachChoice(c);
            }
            return s;
        }
    }
}
