using System.Collections.Generic;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Xpath
{
    /// <summary>
    /// The instance a node-set's references resolve in, its size, and its nodes by position for
    /// the repeat functions.
    /// </summary>
    public partial class XPathNodeset
    {
        public XPathNodeset() : this(new List<TreeReference>(), new FormInstance(), null)
        {
        }

        public FormInstance Instance
        {
            get { return mModel; }
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public NodesByPosition cachedNodes
        {
            get { return new NodesByPosition(nodes); }
        }

        public override string ToString()
        {
            return DescribeNodes();
        }

        /// <summary>
        /// The nodes keyed by their position in the set.
        /// </summary>
        public class NodesByPosition
        {
            private readonly List<TreeReference> refs;

            public NodesByPosition(List<TreeReference> refs)
            {
                this.refs = refs;
                mult = new List<int>();
                for (int i = 0; i < refs.Count; i++) mult.Add(i);
            }

            public List<int> mult { get; private set; }

            public TreeReference this[int position]
            {
                get { return refs[position]; }
            }
        }
    }
}
