using System.Collections.Generic;
using System.Xml.Linq;
using TorriTia.Core.Model.Instance;
using TorriTia.Model.Xform;
using TorriTia.Xform.Parse;

namespace TorriTia.Model.Trigger
{
	public class ActionController
	{
		public const string DEFAULT_TYPE = "default";
	}

	/// <summary>
	/// Carries an action out when the form is parsed.
	/// </summary>
	public interface IDataActionHandler
	{
		string LastError { get; }

		bool processAction(XFormParser parser, FormAction action, XElement root);
	}

	/// <summary>
	/// An action from the model, run on an event, on the node at its target.
	/// </summary>
	public class FormAction
	{
		public string Event { get; set; }

		public XPathExpressionTarget TargetReference { get; set; }

		public IDataActionHandler DataActionHandler { get; set; }
	}

	/// <summary>
	/// The target of an action, as a path or a reference.
	/// </summary>
	public class XPathExpressionTarget
	{
		public object Target { get; private set; }

		private XPathExpressionTarget(object target)
		{
			Target = target;
		}

		public static implicit operator XPathExpressionTarget(TorriTia.Xpath.Expr.XPathPathExpr path)
		{
			return new XPathExpressionTarget(path);
		}

		public static implicit operator XPathExpressionTarget(XPathReference reference)
		{
			return new XPathExpressionTarget(reference);
		}
	}

	/// <summary>
	/// Sets a node's value when its event fires.
	/// </summary>
	public class SetValueAction : FormAction
	{
		public string Value { get; set; }
	}

	/// <summary>
	/// The actions registered for each event of a form.
	/// </summary>
	public class EventNotifierResolver
	{
		private readonly Dictionary<string, List<string>> conditions = new Dictionary<string, List<string>>();

		public void Register(string eventName, string type)
		{
			if (!conditions.ContainsKey(eventName))
				conditions[eventName] = new List<string>();
			conditions[eventName].Add(type);
		}

		/// <summary>
		/// The event's name when actions of the type are registered for it, else null.
		/// </summary>
		public string getConditions(string eventName, string type)
		{
			List<string> types;
			return eventName != null && conditions.TryGetValue(eventName, out types) && types.Contains(type) ? eventName : null;
		}
	}
}
