using System.Collections.Generic;
using TorriTia.Core.Model.Data;

namespace TorriTia.Core.Model.Instance
{
	/// <summary>
	/// A named tree of nodes.
	/// </summary>
	public class InstanceBase
	{
		public TreeElement Root { get; set; }

		public string InstanceName { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Finds the node at a reference. The root is an unnamed node above the data element, so
		/// a reference starts with the data element's name. Steps at a negative position (other
		/// than the template's) take the first node of that name.
		/// </summary>
		public TreeElement ResolveReference(TreeReference reference)
		{
			if (reference == null || Root == null)
				return null;
			TreeElement node = Root;
			for (int i = 0; i < reference.Size(); i++)
			{
				string name = reference.GetName(i);
				int mult = reference.GetMultiplicity(i);
				if (mult == TreeReference.INDEX_ATTRIBUTE)
				{
					node = node.GetAttribute(null, name);
				}
				else
				{
					node = FindChild(node, name, mult);
				}
				if (node == null)
					return null;
			}
			return node;
		}

		private static TreeElement FindChild(TreeElement node, string name, int mult)
		{
			TreeElement first = null;
			for (int i = 0; i < node.GetNumChildren(); i++)
			{
				TreeElement c = node.GetChildAt(i);
				if (c.Name != name)
					continue;
				if (c.Multiplicity == mult)
					return c;
				if (first == null && c.Multiplicity >= 0)
					first = c;
			}
			return mult < 0 && mult != TreeReference.INDEX_TEMPLATE ? first : null;
		}

		/// <summary>
		/// Every node reference that a generic reference stands for, in document order.
		/// Templates are left out unless includeTemplates is set.
		/// </summary>
		public Vector<TreeReference> ExpandReference(TreeReference reference, bool includeTemplates = false)
		{
			Vector<TreeReference> result = new Vector<TreeReference>();
			if (Root == null)
				return result;
			Expand(Root, TreeReference.RootRef(), reference, 0, includeTemplates, result);
			return result;
		}

		private static void Expand(TreeElement node, TreeReference at, TreeReference pattern, int i, bool includeTemplates, List<TreeReference> result)
		{
			if (i == pattern.Size())
			{
				result.Add(at);
				return;
			}
			string name = pattern.GetName(i);
			int mult = pattern.GetMultiplicity(i);
			for (int c = 0; c < node.GetNumChildren(); c++)
			{
				TreeElement child = node.GetChildAt(c);
				if (name != TreeReference.NAME_WILDCARD && child.Name != name)
					continue;
				if (child.Multiplicity == TreeReference.INDEX_TEMPLATE && !includeTemplates)
					continue;
				if (mult >= 0 && child.Multiplicity != mult)
					continue;
				Expand(child, at.ExtendRef(child.Name, child.Multiplicity), pattern, i + 1, includeTemplates, result);
			}
		}
	}

	/// <summary>
	/// The form's main instance (or a secondary one) with its reference lookups.
	/// </summary>
	public class FormInstance : InstanceBase
	{
		public FormInstance()
		{
		}

		public FormInstance(TreeElement root)
		{
			Root = root;
		}

		/// <summary>
		/// The instance with its repeat templates, for repeat counts and texts.
		/// </summary>
		public FormInstance Template
		{
			get { return this; }
		}

		/// <summary>
		/// Shortcut for the value at a reference.
		/// </summary>
		public IAnswerData GetValue(TreeReference reference)
		{
			TreeElement node = ResolveReference(reference);
			return node != null ? node.GetValue() : null;
		}

		/// <summary>
		/// The first node (not a template) named id, searched under the context node when given,
		/// else under parent, else in the whole instance; null when there is none.
		/// </summary>
		public TreeElement AnswerOfId(string id, TreeReference contextRef, TreeElement parent)
		{
			TreeElement start = contextRef != null ? ResolveReference(contextRef) : parent;
			return FindNamed(start ?? Root, id);
		}

		private static TreeElement FindNamed(TreeElement node, string id)
		{
			if (node == null)
				return null;
			for (int i = 0; i < node.GetNumChildren(); i++)
			{
				TreeElement c = node.GetChildAt(i);
				if (c.Multiplicity == TreeReference.INDEX_TEMPLATE)
					continue;
				if (c.Name == id)
					return c;
				TreeElement f = FindNamed(c, id);
				if (f != null)
					return f;
			}
			return null;
		}

		/// <summary>
		/// The nodes inside repeat templates, by name: the fields that repeat.
		/// </summary>
		public Dictionary<string, TreeElement> TemplateAnswers
		{
			get
			{
				Dictionary<string, TreeElement> found = new Dictionary<string, TreeElement>();
				CollectTemplates(Root, false, found);
				return found;
			}
		}

		private static void CollectTemplates(TreeElement node, bool inTemplate, Dictionary<string, TreeElement> found)
		{
			if (node == null)
				return;
			for (int i = 0; i < node.GetNumChildren(); i++)
			{
				TreeElement c = node.GetChildAt(i);
				bool t = inTemplate || c.Multiplicity == TreeReference.INDEX_TEMPLATE;
				if (t && c.Name != null && !found.ContainsKey(c.Name))
					found[c.Name] = c;
				CollectTemplates(c, t, found);
			}
		}

		public void Accept(ITreeVisitor visitor)
		{
			if (Root != null)
				Root.Accept(visitor);
		}
	}

	/// <summary>
	/// A list under the name the form code gives it.
	/// </summary>
	public class Vector<T> : List<T>
	{
		public Vector()
		{
		}

		public Vector(IEnumerable<T> items) : base(items)
		{
		}
	}
}
