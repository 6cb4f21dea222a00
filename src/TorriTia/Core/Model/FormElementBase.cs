using System.Collections.Generic;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;

namespace TorriTia.Core.Model
{
	/// <summary>
	/// A form element as the entry controller sees it.
	/// </summary>
	public interface IFormElement
	{
		bool Repeatable { get; }

		/// <summary>
		/// The index of the element that holds this one; null above the instance root.
		/// </summary>
		FormIndex getIndex();
	}

	/// <summary>
	/// A question or a group definition.
	/// </summary>
	public interface IQuestionDef
	{
		string TextID { get; set; }
	}

	/// <summary>
	/// A node of the main instance that also carries its form definition: label, text id, bind
	/// reference and design properties. Nodes bound to no control are plain form elements.
	/// </summary>
	public class FormElementBase : TreeElement, IFormElement
	{
		private static int nextId;

		private Dictionary<string, string> properties;

		public FormElementBase()
		{
			ID = ++nextId;
		}

		public FormElementBase(string name) : base(name)
		{
			ID = ++nextId;
		}

		public int ID { get; set; }

		public string TextID { get; set; }

		public string Label { get; set; }

		public string HintText { get; set; }

		public string AppearanceAttr { get; set; }

		/// <summary>
		/// The generic reference (no positions) of the node this element is bound to.
		/// </summary>
		public TreeReference Bind { get; set; }

		/// <summary>
		/// Set on the form definition so elements can find their index.
		/// </summary>
		internal FormDef Form { get; set; }

		public virtual FormElementBase FormElement
		{
			get { return this; }
		}

		public string GetProperty(string name)
		{
			string v;
			return properties != null && name != null && properties.TryGetValue(name, out v) ? v : null;
		}

		public void SetProperty(string name, string value)
		{
			if (properties == null)
				properties = new Dictionary<string, string>();
			properties[name] = value;
		}

		public void AddFormElementStateListener(IFormElementStateListener listener)
		{
			RegisterStateObserver(listener);
		}

		public void RemoveFormElementStateListener(IFormElementStateListener listener)
		{
			UnregisterStateObserver(listener);
		}

		public FormIndex getIndex()
		{
			FormDef f = FindForm();
			if (Parent == null || f == null)
				return null;
			return f.GetFormIndexByReference(Parent.GetRef());
		}

		internal FormDef FindForm()
		{
			TreeElement line = this;
			while (line != null)
			{
				FormElementBase fe = line as FormElementBase;
				if (fe != null && fe.Form != null)
					return fe.Form;
				line = line.Parent;
			}
			return null;
		}

		/// <summary>
		/// Adds a new instance of the repeat at the index, built from the repeat's template, after
		/// the last existing instance.
		/// </summary>
		public void populateTemplate(TreeElement node, FormIndex index)
		{
			FormDef f = FindForm();
			f.CreateRepeat(node);
		}

		public override TreeElement ShallowCopy()
		{
			FormElementBase te = (FormElementBase)System.Activator.CreateInstance(GetType());
			CopyDefinitionTo(te);
			return te;
		}

		protected virtual void CopyDefinitionTo(FormElementBase te)
		{
			te.Name = Name;
			te.Multiplicity = Multiplicity;
			te.DataType = DataType;
			te.Repeatable = Repeatable;
			te.IsAttribute = IsAttribute;
			te.SetConstraint(GetConstraint());
			te.SetPreloadHandler(GetPreloadHandler());
			te.SetPreloadParams(GetPreloadParams());
			te.TextID = TextID;
			te.Label = Label;
			te.HintText = HintText;
			te.AppearanceAttr = AppearanceAttr;
			te.Bind = Bind;
			te.ReadOnly = ReadOnly;
			te.Required = Required;
			te.properties = properties;
		}
	}

	/// <summary>
	/// One choice of a select question.
	/// </summary>
	public class SelectChoice
	{
		public int index;
		public string value;
		public string label;
		public string textID;

		public SelectChoice()
		{
		}

		public SelectChoice(string value) : this(value, value, -1)
		{
		}

		public SelectChoice(string value, string label, int index)
		{
			this.value = value;
			this.label = label;
			this.index = index;
		}

		public string GetDisplayText()
		{
			return label ?? value;
		}

		public override string ToString()
		{
			return GetDisplayText();
		}
	}

	/// <summary>
	/// The definition of a question control: its control type and choices.
	/// </summary>
	public class QuestionDef : FormElementBase, IQuestionDef
	{
		private List<SelectChoice> choices = new List<SelectChoice>();

		public int ControlType { get; set; }

		public List<SelectChoice> Choices
		{
			get { return choices; }
		}

		public void AddSelectChoice(SelectChoice choice)
		{
			if (choices == null)
				choices = new List<SelectChoice>();
			choice.index = choices.Count;
			choices.Add(choice);
		}

		public SelectChoice GetChoice(int i)
		{
			return choices != null && i >= 0 && i < choices.Count ? choices[i] : null;
		}

		public SelectChoice GetChoiceForValue(string value)
		{
			return choices == null ? null : choices.Find(c => c.value == value);
		}

		public override int GetControlType()
		{
			return ControlType;
		}

		/// <summary>
		/// The controls a binding of this question points at: the question alone.
		/// </summary>
		public List<FormElementBase> GetRefLevelNoChildren()
		{
			return new List<FormElementBase> { this };
		}

		protected override void CopyDefinitionTo(FormElementBase te)
		{
			base.CopyDefinitionTo(te);
			QuestionDef q = (QuestionDef)te;
			q.ControlType = ControlType;
			q.choices = choices;
		}
	}

	/// <summary>
	/// A question node of the instance, with the result of its last validation.
	/// </summary>
	public class Question : QuestionDef
	{
		public ValidationResult QuestionValidationResult { get; set; }

		public string ValidationMessage { get; set; }

		public void NotifyStateChanged()
		{
			AlertStateObservers(FormElementStateChange.RuntimeDataChange);
		}

		public override int GetFormEntryType()
		{
			return FormEntryController.EVENT_QUESTION;
		}
	}

	/// <summary>
	/// A group or repeat definition; a repeat's instances and its template are each a GroupDef.
	/// </summary>
	public class GroupDef : FormElementBase, IQuestionDef
	{
		/// <summary>
		/// The name of the repeated child, for counting repeats.
		/// </summary>
		public string ChildID
		{
			get { return Name; }
		}

		public List<FormElementBase> GetRefLevelNoChildren()
		{
			return new List<FormElementBase> { this };
		}

		/// <summary>
		/// A repeat instance (or template) gives the repeat event, any other group the group event.
		/// </summary>
		public override int GetFormEntryType()
		{
			return Repeatable ? FormEntryController.EVENT_REPEAT : FormEntryController.EVENT_GROUP;
		}
	}
}
