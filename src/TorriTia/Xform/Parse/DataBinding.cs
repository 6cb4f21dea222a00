using System.Collections.Generic;
using System.Xml.Linq;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Xform;

namespace TorriTia.Xform.Parse
{
	/// <summary>
	/// One bind element: the nodes it applies to, their type and the conditions, calculation and
	/// constraint on them, and the controls bound to those nodes.
	/// </summary>
	public class DataBinding
	{
		public string Id { get; set; }

		public XPathReference NodeSet { get; set; }

		public int DataType { get; set; }

		public bool Required { get; set; }

		public bool ReadOnly { get; set; }

		public Condition Relevancy { get; set; }

		public Condition RequiredCondition { get; set; }

		public Condition ReadonlyCondition { get; set; }

		public Recalculate Calculate { get; set; }

		public string Constraint { get; set; }

		public string ConstraintMessage { get; set; }

		public string Preload { get; set; }

		public string PreloadParams { get; set; }

		public List<FormElementBase> Controls { get; set; }

		/// <summary>
		/// The nodeset's reference with every position left open.
		/// </summary>
		public TreeReference GenericRef
		{
			get { return FormDef.Generic(NodeSet.TreeRef); }
		}
	}

	/// <summary>
	/// An itemset of a select: choices read from a secondary instance.
	/// </summary>
	public class ItemsetBinding
	{
		public string NodesetExpression { get; set; }

		public string ValuePath { get; set; }

		public string LabelPath { get; set; }

		public QuestionDef Question { get; set; }
	}

	public interface IElementHandler
	{
		void Handle(XFormParser parser, XElement e, object parent);
	}

	public interface IXFormParserFactory
	{
		XFormParser GetXFormParser(System.IO.StreamReader reader);
	}

	/// <summary>
	/// Which part of the instance a filled form's submission sends.
	/// </summary>
	public class SubmissionProfile
	{
		public SubmissionProfile(XPathReference reference)
		{
			Reference = reference;
		}

		public XPathReference Reference { get; private set; }
	}

	/// <summary>
	/// The submission format registered at startup: a form post or put of the instance XML.
	/// </summary>
	public class IbmSubmissionParser : SubmissionParser
	{
	}

	public static class XFormParserHelper
	{
		/// <summary>
		/// An event name without its namespace prefix ("xforms-ready" from "ev:xforms-ready").
		/// </summary>
		public static string RefineLogsName(string eventName)
		{
			if (eventName == null) return null;
			int i = eventName.IndexOf(':');
			return i >= 0 ? eventName.Substring(i + 1) : eventName;
		}
	}

	public static class SelectAnswerFilterUtility
	{
		/// <summary>
		/// Marks single-choice questions with exactly two choices, which the views show as a
		/// quick toggle.
		/// </summary>
		public static void FindQuickSelectChoiceProviders(FormDef formDef)
		{
			foreach (FormElementBase e in formDef.ParentObjectTree)
			{
				QuestionDef q = e as QuestionDef;
				if (q != null && q.ControlType == Constants.CONTROL_SELECT_ONE && q.Choices != null && q.Choices.Count == 2)
					q.SetProperty("quickselect", "true");
			}
		}
	}
}
