using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Synotec.Common;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Services.Locale;
using TorriTia.Form.Api;
using TorriTia.Model.Trigger;
using TorriTia.Xform.Parse;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;

namespace TorriTia.Core.Model
{
	/// <summary>
	/// A parsed form: its main instance (whose nodes are the form's questions and groups), its
	/// bindings (calculations, relevance, required and read-only conditions, constraints), texts
	/// and secondary instances. It walks the instance in document order for the entry controller
	/// and re-evaluates the bindings whenever an answer or a repeat changes.
	/// </summary>
	public class FormDef : FormElementBase, IFormElementStateListener
	{
		private FormInstance mainInstance;
		private FormInstance dataSourceInstance;
		private EvaluationContext evaluationContext;
		private readonly List<DataBinding> bindings = new List<DataBinding>();
		private readonly Localizer localizer = new Localizer();
		private bool recomputing;

		public FormDef()
		{
			Name = "form";
			evaluationContext = new EvaluationContext(null, null);
			LocalTextProcessor = new TextProcessor(this);
			EventNotifierResolver = new EventNotifierResolver();
		}

		public string Title { get; set; }

		public FormInstance MainInstance
		{
			get { return mainInstance; }
		}

		/// <summary>
		/// Puts the parsed main instance in place, taking over its nodes as this form's elements.
		/// </summary>
		public void SetMainInstance(FormInstance instance)
		{
			mainInstance = instance;
			instance.Root.Parent = null;
			((FormElementBase)instance.Root).Form = this;
			evaluationContext.MainInstance = instance;
			Reindex(instance.Root);
		}

		/// <summary>
		/// The holder of the data-source instances attached after parsing.
		/// </summary>
		public void SetInstance(FormInstance instance)
		{
			dataSourceInstance = instance;
			if (dataSourceInstance.Root == null)
				dataSourceInstance.Root = new FormElementBase();
		}

		/// <summary>
		/// A data source's choices as a secondary instance: instance('name')/root/item with a
		/// value and a label per choice.
		/// </summary>
		public void AddDataSourceInstance(string name, IDataSource dataSource)
		{
			TreeElement root = new TreeElement();
			TreeElement top = new TreeElement("root");
			root.AddChild(top);
			top.Multiplicity = 0;
			int i = 0;
			if (dataSource != null && dataSource.Choices != null)
			{
				foreach (SelectChoice c in dataSource.Choices)
				{
					TreeElement item = new TreeElement("item");
					top.AddChild(item);
					item.Multiplicity = i++;
					TreeElement value = new TreeElement("value");
					item.AddChild(value);
					value.Multiplicity = 0;
					value.SetValue(new StringData(c.value));
					TreeElement label = new TreeElement("label");
					item.AddChild(label);
					label.Multiplicity = 0;
					label.SetValue(new StringData(c.GetDisplayText()));
					item.EnsureRangeIndexEnabled(true);
				}
			}
			top.EnsureRangeIndexEnabled(true);
			root.EnsureRangeIndexEnabled(true);
			AddSecondaryInstance(name, new FormInstance(root) { InstanceName = name, Name = name });
		}

		public void AddSecondaryInstance(string name, FormInstance instance)
		{
			evaluationContext.SetInstance(name, instance);
		}

		public List<DataBinding> Bindings
		{
			get { return bindings; }
		}

		public Localizer Localizer
		{
			get { return localizer; }
		}

		public Localizer Locate()
		{
			return localizer;
		}

		public TextProcessor LocalTextProcessor { get; private set; }

		public EventNotifierResolver EventNotifierResolver { get; private set; }

		public SubmissionProfile SubmissionProfile { get; set; }

		public TreeReference InstanceReference { get; set; }

		public TreeReference BaseReference { get; set; }

		public EvaluationContext EvaluationContext
		{
			get { return evaluationContext; }
		}

		/// <summary>
		/// Keeps the instances and functions of the form's context, at the new context node.
		/// </summary>
		public void setEvaluationContext(EvaluationContext ec)
		{
			EvaluationContext merged = evaluationContext.Rebase(ec.ContextRef);
			merged.MainInstance = mainInstance;
			evaluationContext = merged;
		}

		public override int GetFormEntryType()
		{
			return FormEntryController.EVENT_END_OF_FORM;
		}

		#region Navigation

		/// <summary>
		/// The element at an index: the instance root at the beginning, the form itself at the end.
		/// </summary>
		public FormElementBase GetChild(FormIndex index)
		{
			if (index == null || mainInstance == null)
				return null;
			if (index.IsBeginningOfFormIndex)
				return mainInstance.Root as FormElementBase;
			if (index.IsEndOfFormIndex)
				return this;
			return mainInstance.ResolveReference(index.Reference) as FormElementBase;
		}

		public FormIndex GetFormIndexByReference(TreeReference reference)
		{
			if (reference == null || reference.Size() <= 1)
				return FormIndex.CreateBeginningOfFormIndex(this);
			return FormIndex.CreateIndex(reference, this);
		}

		/// <summary>
		/// Questions, groups, repeat instances and repeat junctures in document order; with
		/// relevantOnly, a node that is not relevant is left out with all it holds.
		/// </summary>
		public List<FormIndex> GetIndices(bool relevantOnly)
		{
			List<FormIndex> list = new List<FormIndex>();
			if (mainInstance != null)
				Walk(mainInstance.Root, relevantOnly, list);
			return list;
		}

		private void Walk(TreeElement node, bool relevantOnly, List<FormIndex> list)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < node.GetNumChildren(); i++)
			{
				string n = node.GetChildAt(i).Name;
				if (!names.Contains(n)) names.Add(n);
			}
			foreach (string name in names)
			{
				TreeElement template = null;
				List<TreeElement> instances = new List<TreeElement>();
				for (int i = 0; i < node.GetNumChildren(); i++)
				{
					TreeElement c = node.GetChildAt(i);
					if (c.Name != name) continue;
					if (c.Multiplicity == TreeReference.INDEX_TEMPLATE) template = c;
					else instances.Add(c);
				}
				instances.Sort((a, b) => a.Multiplicity.CompareTo(b.Multiplicity));
				foreach (TreeElement c in instances)
				{
					if (relevantOnly && !c.IsRelevant())
						continue;
					if (c is Question || c is GroupDef)
						list.Add(FormIndex.CreateIndex(c.GetRef(), this));
					if (!(c is Question))
						Walk(c, relevantOnly, list);
				}
				if (template is GroupDef)
					list.Add(FormIndex.CreateIndex(template.GetRef(), this));
			}
		}

		public FormIndex Next(FormIndex index)
		{
			return Next(index, false);
		}

		/// <summary>
		/// The index after this one, or the end of the form.
		/// </summary>
		public FormIndex Next(FormIndex index, bool relevantOnly)
		{
			if (index.IsEndOfFormIndex)
				return index;
			List<FormIndex> all = GetIndices(relevantOnly);
			int at = index.IsBeginningOfFormIndex ? -1 : PositionOf(index, relevantOnly);
			return at + 1 < all.Count ? all[at + 1] : FormIndex.CreateEndOfFormIndex(this);
		}

		/// <summary>
		/// The relevant index before this one, or the beginning of the form.
		/// </summary>
		public FormIndex Previous(FormIndex index)
		{
			if (index.IsBeginningOfFormIndex)
				return index;
			List<FormIndex> all = GetIndices(true);
			int at = index.IsEndOfFormIndex ? all.Count : PositionOf(index, true);
			return at > 0 ? all[at - 1] : FormIndex.CreateBeginningOfFormIndex(this);
		}

		/// <summary>
		/// Where an index stands among the indices; one left out as not relevant stands after the
		/// last index that comes before it in the whole form.
		/// </summary>
		private int PositionOf(FormIndex index, bool relevantOnly)
		{
			List<FormIndex> all = GetIndices(relevantOnly);
			int at = all.IndexOf(index);
			if (at >= 0 || !relevantOnly)
				return at;
			List<FormIndex> full = GetIndices(false);
			int fullAt = full.IndexOf(index);
			for (int i = fullAt - 1; i >= 0; i--)
			{
				int j = all.IndexOf(full[i]);
				if (j >= 0) return j;
			}
			return -1;
		}

		/// <summary>
		/// The last relevant index in the element (the element's own when it holds none).
		/// </summary>
		public FormIndex DescendIndex(TreeElement element)
		{
			if (element is FormDef)
			{
				List<FormIndex> all = GetIndices(true);
				return all.Count > 0 ? all[all.Count - 1] : FormIndex.CreateBeginningOfFormIndex(this);
			}
			FormIndex own = FormIndex.CreateIndex(element.GetRef(), this);
			FormIndex last = own;
			foreach (FormIndex i in GetIndices(true))
			{
				if (own.Reference.IsParentOf(i.Reference, true)) last = i;
			}
			return last;
		}

		public int getMult(FormIndex index, int level)
		{
			return index == null || index.Reference == null || index.Reference.Size() == 0 ? 0 : index.Reference.GetMultLast();
		}

		#endregion

		#region Repeats

		/// <summary>
		/// Adds a repeat instance after the last one, copied from the repeat's template with its
		/// default answers (or, with no template, from the first instance without its answers).
		/// </summary>
		public TreeElement CreateRepeat(TreeElement repeat)
		{
			TreeElement parent = repeat.Parent;
			TreeElement template = null;
			TreeElement first = null;
			TreeElement last = null;
			int count = 0;
			for (int i = 0; i < parent.GetNumChildren(); i++)
			{
				TreeElement c = parent.GetChildAt(i);
				if (c.Name != repeat.Name) continue;
				if (c.Multiplicity == TreeReference.INDEX_TEMPLATE) template = c;
				else
				{
					count++;
					c.NewRepeat = false;
					if (first == null) first = c;
					last = c;
				}
			}
			TreeElement source = template ?? first;
			TreeElement copy = source.DeepCopy(true);
			if (template != null)
				CopyValues(template, copy);
			parent.AddChildAfter(copy, last ?? template);
			copy.Multiplicity = count;
			copy.NewRepeat = true;
			Renumber(copy);
			Reindex(parent);
			Recompute();
			return copy;
		}

		/// <summary>
		/// Removes instance n of the repeat at the index and moves the later ones up.
		/// </summary>
		public void DeleteRepeat(FormIndex repeatIndex, int n)
		{
			if (repeatIndex == null || repeatIndex.Reference == null)
				return;
			TreeElement repeat = mainInstance.ResolveReference(repeatIndex.Reference);
			if (repeat == null)
				return;
			TreeElement parent = repeat.Parent;
			TreeElement victim = null;
			for (int i = 0; i < parent.GetNumChildren(); i++)
			{
				TreeElement c = parent.GetChildAt(i);
				if (c.Name == repeat.Name && c.Multiplicity == n) victim = c;
			}
			if (victim == null)
				return;
			parent.RemoveChild(victim);
			for (int i = 0; i < parent.GetNumChildren(); i++)
			{
				TreeElement c = parent.GetChildAt(i);
				if (c.Name == repeat.Name && c.Multiplicity > n) c.Multiplicity--;
			}
			Reindex(parent);
			Recompute();
		}

		/// <summary>
		/// A copy leaves the answers behind; a template's default answers go into its copy.
		/// </summary>
		private static void CopyValues(TreeElement from, TreeElement to)
		{
			to.SwapValue(from.GetValue() == null ? null : from.GetValue().Clone());
			for (int i = 0; i < from.GetNumChildren() && i < to.GetNumChildren(); i++)
				CopyValues(from.GetChildAt(i), to.GetChildAt(i));
		}

		/// <summary>
		/// Gives the children of each node positions from 0 per name, the template kept apart.
		/// </summary>
		internal static void Renumber(TreeElement node)
		{
			Dictionary<string, int> seen = new Dictionary<string, int>();
			for (int i = 0; i < node.GetNumChildren(); i++)
			{
				TreeElement c = node.GetChildAt(i);
				if (c.Multiplicity == TreeReference.INDEX_TEMPLATE || c.IsAttribute)
				{
					Renumber(c);
					continue;
				}
				int m;
				seen.TryGetValue(c.Name, out m);
				c.Multiplicity = m;
				seen[c.Name] = m + 1;
				Renumber(c);
			}
		}

		/// <summary>
		/// Rebuilds the child lookups under the node and has the form told of its answer changes.
		/// </summary>
		internal static void Reindex(TreeElement node)
		{
			node.EnsureRangeIndexEnabled(true);
			FormElementBase fe = node as FormElementBase;
			FormDef form = fe != null ? fe.FindForm() : null;
			if (form != null)
				node.RegisterStateObserver(form);
			for (int i = 0; i < node.GetNumChildren(); i++)
				Reindex(node.GetChildAt(i));
		}

		/// <summary>
		/// While set, answer changes do not re-evaluate the bindings (a saved instance is loading).
		/// </summary>
		internal bool Loading { get; set; }

		/// <summary>
		/// An answer changed: calculations and conditions are evaluated again.
		/// </summary>
		public void FormElementStateChanged(TreeElement question, FormElementStateChange changeFlag)
		{
			if (changeFlag == FormElementStateChange.DataChanged && !Loading)
				Recompute();
		}

		#endregion

		#region Bindings

		public void AddBinding(DataBinding binding)
		{
			if (!bindings.Contains(binding))
				bindings.Add(binding);
		}

		/// <summary>
		/// The form element bound at a reference (positions ignored), or null.
		/// </summary>
		public FormElementBase FindElementByRef(TreeReference reference)
		{
			if (reference == null || mainInstance == null)
				return null;
			foreach (TreeReference r in mainInstance.ExpandReference(Generic(reference), true))
			{
				FormElementBase e = mainInstance.ResolveReference(r) as FormElementBase;
				if (e is Question || e is GroupDef)
					return e;
			}
			return null;
		}

		/// <summary>
		/// The reference with every position left open.
		/// </summary>
		public static TreeReference Generic(TreeReference reference)
		{
			TreeReference g = reference.Clone();
			for (int i = 0; i < g.Size(); i++)
			{
				if (g.GetMultiplicity(i) != TreeReference.INDEX_ATTRIBUTE)
					g.SetMultiplicity(i, TreeReference.INDEX_UNBOUND);
			}
			return g;
		}

		/// <summary>
		/// References into child instances are not re-pointed: a form's secondary instances are
		/// reached through instance().
		/// </summary>
		public FormIndex GetChildInstanceRef(TreeReference reference)
		{
			return null;
		}

		/// <summary>
		/// Every question and group of the main instance.
		/// </summary>
		public IEnumerable<FormElementBase> ParentObjectTree
		{
			get
			{
				List<FormElementBase> list = new List<FormElementBase>();
				if (mainInstance != null)
					Collect(mainInstance.Root, list);
				return list;
			}
		}

		private static void Collect(TreeElement node, List<FormElementBase> list)
		{
			for (int i = 0; i < node.GetNumChildren(); i++)
			{
				TreeElement c = node.GetChildAt(i);
				if (c is Question || c is GroupDef)
					list.Add((FormElementBase)c);
				Collect(c, list);
			}
		}

		/// <summary>
		/// Re-evaluates every binding over the instances it stands for: calculations first,
		/// repeated until none changes (so a calculation may use one written after it), then
		/// relevance, required and read-only conditions.
		/// </summary>
		public void Recompute()
		{
			if (mainInstance == null || recomputing || Loading)
				return;
			recomputing = true;
			try
			{
				EvaluationContext ec = evaluationContext;
				for (int pass = 0; pass < bindings.Count + 1; pass++)
				{
					bool changed = false;
					foreach (DataBinding b in bindings)
					{
						if (b.Calculate == null)
							continue;
						foreach (TreeReference r in mainInstance.ExpandReference(b.GenericRef))
						{
							TreeElement node = mainInstance.ResolveReference(r);
							object v = b.Calculate.Evaluate(mainInstance, ec, r);
							IAnswerData data = ToAnswer(v, node.DataType);
							if (!Equals(Text(node.GetValue()), Text(data)))
							{
								node.SetValue(data);
								changed = true;
							}
						}
					}
					if (!changed)
						break;
				}
				foreach (DataBinding b in bindings)
				{
					List<TorriTia.Core.Model.Condition.Condition> conditions = new List<TorriTia.Core.Model.Condition.Condition> { b.Relevancy, b.RequiredCondition, b.ReadonlyCondition };
					foreach (TorriTia.Core.Model.Condition.Condition c in conditions)
					{
						if (c == null)
							continue;
						foreach (TreeReference r in mainInstance.ExpandReference(b.GenericRef))
							c.Apply(mainInstance, ec, r);
					}
				}
			}
			finally
			{
				recomputing = false;
			}
		}

		private static string Text(IAnswerData data)
		{
			return data == null ? null : XPathExpression.ToStr(XPathExpression.AnswerToValue(data));
		}

		/// <summary>
		/// An expression's result as an answer of the node's data type; "" and NaN give no answer.
		/// </summary>
		private static IAnswerData ToAnswer(object v, int dataType)
		{
			if (v == null || "".Equals(v) || (v is double && double.IsNaN((double)v)))
				return null;
			switch (dataType)
			{
				case Constants.DATATYPE_INTEGER:
				case Constants.DATATYPE_LONG:
					double n = XPathExpression.ToNum(v);
					return double.IsNaN(n) ? null : new IntegerData((long)Math.Round(n));
				case Constants.DATATYPE_DECIMAL:
				case Constants.DATATYPE_DOUBLE:
					double d = XPathExpression.ToNum(v);
					return double.IsNaN(d) ? null : new DecimalData(d);
				default:
					return new StringData(XPathExpression.ToStr(v));
			}
		}

		/// <summary>
		/// Whether the value passes a constraint test ("." being the value), evaluated at the node.
		/// </summary>
		public bool EvaluateConstraint(TreeElement node, string test, IAnswerData value)
		{
			IAnswerData old = node.SwapValue(value);
			try
			{
				return new XPathConditional(test).Eval(mainInstance, evaluationContext.Rebase(node.GetRef()));
			}
			finally
			{
				node.SwapValue(old);
			}
		}

		#endregion

		#region Texts

		/// <summary>
		/// Replaces each &lt;output value="..."/&gt; in a text with its value at the reference.
		/// </summary>
		public string fillTemplateString(string template, TreeReference contextRef)
		{
			if (template == null)
				return null;
			return Regex.Replace(template, "<output\\s+value=\"([^\"]*)\"\\s*/>", m =>
			{
				try
				{
					return new XPathConditional(m.Groups[1].Value).EvalReadable(mainInstance, evaluationContext.Rebase(contextRef));
				}
				catch (Exception)
				{
					return "";
				}
			});
		}

		public string fillTemplateString(string template, TreeReference contextRef, FormIndex index)
		{
			return fillTemplateString(template, index != null && index.Reference != null ? index.Reference : contextRef);
		}

		/// <summary>
		/// Finds a text by id in the form's translations.
		/// </summary>
		public class TextProcessor
		{
			private readonly FormDef form;

			public TextProcessor(FormDef form)
			{
				this.form = form;
			}

			public DisplayableData getText(string textID)
			{
				return textID != null && form.localizer.HasText(textID) ? new DisplayableData(form.localizer, textID) : null;
			}
		}

		#endregion
	}

	/// <summary>
	/// A text id and the localizer that holds it.
	/// </summary>
	public class DisplayableData
	{
		public DisplayableData(object root, string id)
		{
			Root = root;
			Id = id;
		}

		public object Root { get; private set; }

		public string Id { get; private set; }
	}
}
