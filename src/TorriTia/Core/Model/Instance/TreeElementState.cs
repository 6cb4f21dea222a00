using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Form.Api;
using TorriTia.Model.Xform;

namespace TorriTia.Core.Model.Instance
{
	/// <summary>
	/// The members the entry controller, model and prompts read from a node: its read-only flag,
	/// constraint, entry event type and repeat counts.
	/// </summary>
	public partial class TreeElement
	{
		private bool mReadOnly;

		public bool ReadOnly
		{
			get { return mReadOnly; }
			set { mReadOnly = value; }
		}

		public Constraint Constraint
		{
			get { return GetConstraint(); }
			set { SetConstraint(value); }
		}

		/// <summary>
		/// Set on the repeat instance just added, until the next one is added.
		/// </summary>
		public bool NewRepeat { get; set; }

		public virtual bool IsReadOnly()
		{
			return mReadOnly;
		}

		public virtual bool IsEmpty()
		{
			return GetValue() == null;
		}

		/// <summary>
		/// A plain node opens the form; questions, groups, repeats and the form itself override
		/// this with their own event.
		/// </summary>
		public virtual int GetFormEntryType()
		{
			return FormEntryController.EVENT_BEGIN_OF_FORM;
		}

		public virtual int GetControlType()
		{
			return Constants.CONTROL_UNTYPED;
		}

		/// <summary>
		/// The number of instances (the template left out) of this node's name under its parent.
		/// </summary>
		public virtual int GetChildMultiplicity(int level)
		{
			if (mParent == null || mParent.mChildren == null)
				return 1;
			int count = 0;
			foreach (TreeElement sibling in mParent.mChildren)
			{
				if (sibling.mName == mName && sibling.mMult != TreeReference.INDEX_TEMPLATE)
					count++;
			}
			return count;
		}

		public int ChildMultiplicity
		{
			get { return GetChildMultiplicity(0); }
		}

		public int GroupMultiplicity
		{
			get { return mMult; }
		}

		public FormElementBase asSingleTypeFormContainer()
		{
			return this as GroupDef;
		}

		/// <summary>
		/// The reference of this node, under the name of the bind attribute asked for.
		/// </summary>
		public XPathReference GetBind(string attribute)
		{
			return new XPathReference(GetRef());
		}

		/// <summary>
		/// A copied template becomes an ordinary first instance.
		/// </summary>
		public TreeElement GetTemplate()
		{
			if (mMult == TreeReference.INDEX_TEMPLATE)
				mMult = 0;
			return this;
		}

		/// <summary>
		/// Puts a value in place without telling listeners, to test a constraint against it.
		/// </summary>
		internal IAnswerData SwapValue(IAnswerData value)
		{
			IAnswerData old = mValue;
			mValue = value;
			return old;
		}

		internal void RemoveAttribute(string _namespace, string name)
		{
			TreeElement a = GetAttribute(_namespace, name);
			if (a != null)
				m_apAttrs.Remove(a);
		}

		/// <summary>
		/// Adds a child right after another (at the end when that one is not a child here).
		/// </summary>
		internal void AddChildAfter(TreeElement child, TreeElement after)
		{
			int at = mChildren == null || after == null ? -1 : mChildren.IndexOf(after);
			if (at < 0)
			{
				AddChild(child);
				return;
			}
			child.Parent = this;
			mChildren.Insert(at + 1, child);
		}
	}
}
