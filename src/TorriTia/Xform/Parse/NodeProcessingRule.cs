/*
 * Holds one node's rule: its name, whether unknown children and child text are allowed, and its
 * child rules keyed by each rule's name, which AddChild fills after construction.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TorriTia.Xform.Parse
{
  public class NodeProcessingRule
  {
    public string name;

    public bool allowUnknownChildren;

    public bool allowChildText;

    public Dictionary<object, object> childRules;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public NodeProcessingRule(string name, bool allowUnknownChildren, bool allowChildText)
    {
      this.name = name;
      this.allowUnknownChildren = allowUnknownChildren;
      this.allowChildText = allowChildText;
      this.childRules = new Dictionary<object, object>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void AddChild(ChildProcessingRule cpr)
    {
      // A second rule with the same name replaces the first, since the indexer overwrites, and a
      // rule with a null name throws ArgumentNullException.
      childRules[cpr.name] = cpr;
    }
  }
}
