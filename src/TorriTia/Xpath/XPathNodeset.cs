using System.Collections.Generic;
using TorriTia.Core;
using TorriTia.Core.Util;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;
using System.Runtime.CompilerServices;
using TorriTia.Core.Model.Condition;

namespace TorriTia.Xpath
{
    public class XPathNodeset {
        private FormInstance mModel;

        private EvaluationContext mEvalContext;
	
        private List<TreeReference> nodes;

        /// <summary>
        /// The setter is private, so the list reference is replaced only from inside XPathNodeset.
        /// </summary>
        internal List<TreeReference> Nodes {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return default(List<TreeReference>);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set {
            }
        }

        /// <summary>
        /// Keeps the model and evaluation context next to the node list, so later calls on this
        /// nodeset can use them without taking them again as arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XPathNodeset(List<TreeReference> nodes, FormInstance instance, EvaluationContext ec)  {
        }

        /// <summary>
        /// A static factory that takes a generic reference in place of a ready node list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XPathNodeset FromGenericRef(TreeReference genericRef, FormInstance model, EvaluationContext evalContext) {
            return default(XPathNodeset);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDataName() {
            return default(string);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Unpack() {
            return default(object);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object[] ToArgList() {
            return null;
        }
	
        /// <summary>
        /// i is an index into the node set. The valid range is set by the node list held here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
	    public virtual object GetValAt(int i)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DescribeNodes() {
            return default(string);
        }
    }
}
