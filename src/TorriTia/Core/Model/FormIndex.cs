using TorriTia.Core.Model.Instance;

namespace TorriTia.Core.Model
{
	/// <summary>
	/// A position in a form: the beginning, the end, or one node of the main instance (a
	/// question, a group, a repeat instance, or a repeat's template, where a new repeat can be
	/// added).
	/// </summary>
	public class FormIndex
	{
		private const int BEGINNING = 0;
		private const int IN_FORM = 1;
		private const int END = 2;

		private readonly int kind;
		private readonly TreeReference reference;
		private readonly FormDef form;

		private FormIndex(int kind, TreeReference reference, FormDef form)
		{
			this.kind = kind;
			this.reference = reference;
			this.form = form;
		}

		public static FormIndex CreateBeginningOfFormIndex()
		{
			return new FormIndex(BEGINNING, null, null);
		}

		internal static FormIndex CreateBeginningOfFormIndex(FormDef form)
		{
			return new FormIndex(BEGINNING, null, form);
		}

		internal static FormIndex CreateEndOfFormIndex(FormDef form)
		{
			return new FormIndex(END, null, form);
		}

		internal static FormIndex CreateIndex(TreeReference reference, FormDef form)
		{
			return new FormIndex(IN_FORM, reference, form);
		}

		/// <summary>
		/// The reference of the node at this index; null at the beginning and the end.
		/// </summary>
		public TreeReference Reference
		{
			get { return reference; }
		}

		/// <summary>
		/// The reference expressions are evaluated at while this index is current.
		/// </summary>
		public TreeReference TargetForm
		{
			get { return reference; }
		}

		public bool IsInForm
		{
			get { return kind == IN_FORM; }
		}

		public bool InForm
		{
			get { return kind == IN_FORM; }
		}

		public bool IsBeginningOfFormIndex
		{
			get { return kind == BEGINNING; }
		}

		public bool IsEndOfFormIndex
		{
			get { return kind == END; }
		}

		/// <summary>
		/// True at a repeat's template, where the user is asked to add a new repeat.
		/// </summary>
		public bool IsRepeatJuncture
		{
			get { return reference != null && reference.Size() > 0 && reference.GetMultLast() == TreeReference.INDEX_TEMPLATE; }
		}

		public FormIndex Next()
		{
			return form == null ? null : form.Next(this);
		}

		/// <summary>
		/// The index of the innermost repeat instance (or template) that holds this one, or null.
		/// </summary>
		public FormIndex RepeatParent
		{
			get
			{
				if (form == null || reference == null)
					return null;
				TreeReference r = reference.Clone();
				while (r.Size() > 0)
				{
					TreeElement e = form.MainInstance.ResolveReference(r);
					if (e != null && e.Repeatable)
						return CreateIndex(r, form);
					r.RemoveLastLevel();
				}
				return null;
			}
		}

		/// <summary>
		/// The position of the innermost repeat instance holding this index (0 outside repeats).
		/// </summary>
		public int LocalIndex
		{
			get
			{
				FormIndex rp = RepeatParent;
				return rp == null ? 0 : rp.reference.GetMultLast();
			}
		}

		public int Multiplicity
		{
			get { return LocalIndex; }
		}

		public FormIndex NextLevel
		{
			get { return this; }
		}

		public int LevelCount
		{
			get { return reference == null ? 0 : reference.Size(); }
		}

		/// <summary>
		/// The index of the element that holds this one; the beginning above the top level.
		/// </summary>
		public FormIndex parent()
		{
			if (reference == null || reference.Size() <= 2)
				return new FormIndex(BEGINNING, null, form);
			return CreateIndex(reference.GetParentRef(), form);
		}

		public FormIndex BeginningOfScope
		{
			get { return this; }
		}

		/// <summary>
		/// Whether this index lies at or under the container (anywhere in the form for null).
		/// </summary>
		public bool IsInScope(FormIndex container)
		{
			if (container == null || container.reference == null)
				return kind != END;
			return reference != null && (reference.Equals(container.reference) || container.reference.IsParentOf(reference, true));
		}

		/// <summary>
		/// The index itself: an index is already local to its form.
		/// </summary>
		public static FormIndex getLocalReference(FormIndex index)
		{
			return index;
		}

		public override bool Equals(object o)
		{
			FormIndex other = o as FormIndex;
			if (other == null)
				return false;
			return kind == other.kind && (reference == null ? other.reference == null : reference.Equals(other.reference));
		}

		public override int GetHashCode()
		{
			return kind * 31 + (reference == null ? 0 : reference.GetHashCode());
		}

		public static bool operator ==(FormIndex a, FormIndex b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(FormIndex a, FormIndex b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return kind == BEGINNING ? "BEGINNING" : kind == END ? "END" : reference.ToString(true);
		}
	}
}
