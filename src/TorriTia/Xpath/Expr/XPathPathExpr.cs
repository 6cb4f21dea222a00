using System.Collections.Generic;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Xpath.Expr
{
	/// <summary>
	/// One step of a location path: an axis, a name test and predicates.
	/// </summary>
	public class XPathStep
	{
		public const int AXIS_CHILD = 0;
		public const int AXIS_ATTRIBUTE = 1;
		public const int AXIS_SELF = 2;
		public const int AXIS_PARENT = 3;
		public const int AXIS_DESCENDANT_OR_SELF = 4;

		public int axis;
		/// <summary>
		/// The name tested, or null for any node.
		/// </summary>
		public string name;
		public XPathExpression[] predicates = new XPathExpression[0];

		public XPathStep(int axis, string name)
		{
			this.axis = axis;
			this.name = name;
		}

		public override string ToString()
		{
			string s;
			switch (axis)
			{
				case AXIS_SELF: s = "."; break;
				case AXIS_PARENT: s = ".."; break;
				case AXIS_ATTRIBUTE: s = "@" + (name ?? "*"); break;
				case AXIS_DESCENDANT_OR_SELF: s = ""; break;
				default: s = name ?? "*"; break;
			}
			foreach (XPathExpression p in predicates) s += "[" + p + "]";
			return s;
		}
	}

	/// <summary>
	/// A location path, absolute, relative to the context node, or following a filter expression.
	/// Evaluates to the node-set it selects.
	/// </summary>
	public class XPathPathExpr : XPathExpression
	{
		public const int INIT_CONTEXT_ROOT = 0;
		public const int INIT_CONTEXT_RELATIVE = 1;
		public const int INIT_CONTEXT_EXPR = 2;

		public int initContext;
		public XPathStep[] steps;
		public XPathFilterExpr filtExpr;

		/// <summary>
		/// Marks a path argument to be passed to a function as its reference text.
		/// </summary>
		public bool init;

		public bool unpackIsPredicateMode;

		public XPathPathExpr(int initContext, XPathStep[] steps)
		{
			this.initContext = initContext;
			this.steps = steps;
		}

		public XPathPathExpr(XPathFilterExpr filtExpr, XPathStep[] steps) : this(INIT_CONTEXT_EXPR, steps)
		{
			this.filtExpr = filtExpr;
		}

		/// <summary>
		/// The path's reference, without positions.
		/// </summary>
		public object Id
		{
			get { return getRef(); }
		}

		/// <summary>
		/// The reference this path names: absolute from the root, or relative with one level per
		/// leading "..". Predicates are dropped.
		/// </summary>
		public TreeReference getRef()
		{
			TreeReference r = new TreeReference();
			if (initContext == INIT_CONTEXT_ROOT)
				r.SetRefLevel(TreeReference.REF_ABSOLUTE);
			bool leading = true;
			foreach (XPathStep step in steps)
			{
				if (step.axis == XPathStep.AXIS_PARENT && leading && initContext == INIT_CONTEXT_RELATIVE)
				{
					r.IncrementRefLevel();
					continue;
				}
				if (step.axis == XPathStep.AXIS_SELF)
					continue;
				leading = false;
				if (step.axis == XPathStep.AXIS_PARENT)
				{
					r.RemoveLastLevel();
					continue;
				}
				r.Add(step.name ?? TreeReference.NAME_WILDCARD,
					step.axis == XPathStep.AXIS_ATTRIBUTE ? TreeReference.INDEX_ATTRIBUTE : TreeReference.INDEX_UNBOUND);
			}
			return r;
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			FormInstance instance = model;
			List<TreeElement> nodes = new List<TreeElement>();
			if (initContext == INIT_CONTEXT_EXPR)
			{
				XPathNodeset start = filtExpr.Eval(model, evalContext) as XPathNodeset;
				if (start == null)
					throw new XPathTypeMismatchException("path continues from a value that is not a node-set: " + filtExpr);
				instance = start.Instance;
				foreach (TreeReference r in start.Nodes)
				{
					TreeElement n = instance.ResolveReference(r);
					if (n != null) nodes.Add(n);
				}
			}
			else if (initContext == INIT_CONTEXT_ROOT)
			{
				// an absolute path is in the main instance, even in a predicate over another one
				if (evalContext != null && evalContext.MainInstance != null)
					instance = evalContext.MainInstance;
				if (instance.Root != null) nodes.Add(instance.Root);
			}
			else
			{
				TreeElement ctx = evalContext.ContextRef == null ? null : model.ResolveReference(evalContext.ContextRef);
				if (ctx == null) ctx = model.Root;
				if (ctx != null) nodes.Add(ctx);
			}

			foreach (XPathStep step in steps)
			{
				List<TreeElement> next = new List<TreeElement>();
				foreach (TreeElement n in nodes)
				{
					List<TreeElement> found = new List<TreeElement>();
					switch (step.axis)
					{
						case XPathStep.AXIS_SELF:
							found.Add(n);
							break;
						case XPathStep.AXIS_PARENT:
							if (n.Parent != null) found.Add(n.Parent);
							break;
						case XPathStep.AXIS_ATTRIBUTE:
							for (int i = 0; i < n.GetAttributeCount(); i++)
							{
								if (step.name == null || n.GetAttributeName(i) == step.name)
									found.Add(n.GetAttribute(n.GetAttributeNamespace(i), n.GetAttributeName(i)));
							}
							break;
						case XPathStep.AXIS_DESCENDANT_OR_SELF:
							AddDescendants(n, found);
							break;
						default:
							for (int i = 0; i < n.GetNumChildren(); i++)
							{
								TreeElement c = n.GetChildAt(i);
								if (c.Multiplicity == TreeReference.INDEX_TEMPLATE)
									continue;
								if (step.name == null || c.Name == step.name)
									found.Add(c);
							}
							break;
					}
					found = ApplyPredicates(found, step.predicates, instance, evalContext);
					foreach (TreeElement f in found)
						if (!next.Contains(f)) next.Add(f);
				}
				nodes = next;
			}
			return new XPathNodeset(nodes.ConvertAll(n => n.GetRef()), instance, evalContext);
		}

		private static void AddDescendants(TreeElement n, List<TreeElement> found)
		{
			found.Add(n);
			for (int i = 0; i < n.GetNumChildren(); i++)
			{
				TreeElement c = n.GetChildAt(i);
				if (c.Multiplicity != TreeReference.INDEX_TEMPLATE)
					AddDescendants(c, found);
			}
		}

		/// <summary>
		/// Keeps the nodes each predicate accepts: a number keeps the node at that position
		/// (from 1), anything else is taken as true or false, evaluated at the node.
		/// </summary>
		internal static List<TreeElement> ApplyPredicates(List<TreeElement> nodes, XPathExpression[] predicates, FormInstance instance, EvaluationContext evalContext)
		{
			foreach (XPathExpression p in predicates)
			{
				List<TreeElement> kept = new List<TreeElement>();
				for (int i = 0; i < nodes.Count; i++)
				{
					EvaluationContext ec = evalContext.ForPredicate(nodes[i].GetRef());
					ec.ContextPosition = i + 1;
					object v = p.Eval(instance, ec);
					if (v is double ? (double)v == i + 1 : ToBool(v))
						kept.Add(nodes[i]);
				}
				nodes = kept;
			}
			return nodes;
		}

		public override bool Equals(object o)
		{
			return o is XPathPathExpr && o.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		public override string ToString()
		{
			string s = initContext == INIT_CONTEXT_EXPR ? filtExpr.ToString() + "/" : initContext == INIT_CONTEXT_ROOT ? "/" : "";
			for (int i = 0; i < steps.Length; i++)
			{
				s += steps[i].ToString();
				if (i < steps.Length - 1) s += "/";
			}
			return s;
		}
	}
}
