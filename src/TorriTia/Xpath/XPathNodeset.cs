/*
 * Holds the tree references produced by evaluation, together with the form instance and evaluation
 * context they came from, and turns them into values when asked. GetValAt resolves one reference
 * in the instance and converts its answer, and Unpack and ToArgList build on it.
 */
using System.Collections.Generic;
using TorriTia.Core;
using TorriTia.Core.Util;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;
using System.Runtime.CompilerServices;
using TorriTia.Core.Model.Condition;
using TorriTia.Xpath.Expr;

namespace TorriTia.Xpath
{
    public partial class XPathNodeset {
        private FormInstance mModel;

        private EvaluationContext mEvalContext;
	
        private List<TreeReference> nodes;

        internal List<TreeReference> Nodes {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return nodes;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set {
                nodes = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathNodeset(List<TreeReference> nodes, FormInstance instance, EvaluationContext ec)  {
            // A null list becomes an empty one, so the Count checks below never meet null.
            Nodes = nodes ?? new List<TreeReference>();
            mModel = instance;
            mEvalContext = ec;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XPathNodeset FromGenericRef(TreeReference genericRef, FormInstance model, EvaluationContext evalContext) {
            // Expands the reference against the model into the list of nodes it matches.
            return new XPathNodeset(model.ExpandReference(genericRef), model, evalContext);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDataName() {
            // Name of the first node, or null for an empty set.
            return nodes.Count > 0 ? nodes[0].GetNameLast() : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Unpack() {
            // An empty set unpacks to the empty string, otherwise to the first node's value; the
            // other nodes are ignored.
            return nodes.Count == 0 ? "" : GetValAt(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object[] ToArgList() {
            object[] args = new object[nodes.Count];
            for (int i = 0; i < args.Length; i++) {
                args[i] = GetValAt(i);
            }
            return args;
        }
	
        [MethodImpl(MethodImplOptions.NoInlining)]
	    public virtual object GetValAt(int i)
        {
            TreeElement node = mModel.ResolveReference(nodes[i]);
            // A reference that resolves to no element reads as the empty string.
            return node == null ? "" : XPathExpression.AnswerToValue(node.GetValue());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DescribeNodes() {
            // Joins each reference's ToString(true) with ", ".
            return string.Join(", ", nodes.ConvertAll(n => n.ToString(true)));
        }
    }
}
