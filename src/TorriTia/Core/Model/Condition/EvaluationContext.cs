using System;
using System.Collections.Generic;
using NLog;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Core.Model.Condition
{
	/// <summary>
	/// Where an expression is evaluated: the context node, the named secondary instances, user
	/// functions and properties, and the logger functions write to.
	/// </summary>
	public class EvaluationContext
	{
		private readonly Dictionary<string, FormInstance> formInstances;
		private readonly Dictionary<string, Func<object[], object>> functions;
		private readonly Dictionary<string, object> properties;

		public EvaluationContext(EvaluationContext parent, TreeReference contextRef)
		{
			if (parent != null)
			{
				formInstances = parent.formInstances;
				functions = parent.functions;
				properties = parent.properties;
				parseOptions = parent.parseOptions;
				MainInstance = parent.MainInstance;
				OriginalContext = parent.OriginalContext;
				Store = parent.Store;
			}
			else
			{
				formInstances = new Dictionary<string, FormInstance>();
				functions = new Dictionary<string, Func<object[], object>>();
				properties = new Dictionary<string, object>();
				parseOptions = new ParseOptions();
				Store = new Dictionary<string, object>();
			}
			ContextRef = contextRef;
			if (OriginalContext == null)
				OriginalContext = contextRef;
		}

		public TreeReference ContextRef { get; private set; }

		/// <summary>
		/// The context node's position (from 1) among the nodes a predicate is testing.
		/// </summary>
		public int ContextPosition { get; set; }

		/// <summary>
		/// The node current() stands for: the context the evaluation started from.
		/// </summary>
		public TreeReference OriginalContext { get; set; }

		public FormInstance MainInstance { get; set; }

		public ParseOptions parseOptions;

		public Dictionary<string, object> Store { get; private set; }

		/// <summary>
		/// Evaluates display formulas in this context.
		/// </summary>
		public FormulaEvaluator Evaluator
		{
			get { return new FormulaEvaluator(this); }
		}

		public QuestionDef[] currentQualifiedValues;

		public long currentRepeatCount;

		public TreeReference[] QualifiedValues;

		public FormInstance GetInstance(string name)
		{
			FormInstance i;
			return name != null && formInstances.TryGetValue(name, out i) ? i : null;
		}

		public void SetInstance(string name, FormInstance instance)
		{
			formInstances[name] = instance;
		}

		/// <summary>
		/// The same context moved to another node, where a new evaluation starts: current() is
		/// that node.
		/// </summary>
		public EvaluationContext Rebase(TreeReference contextRef)
		{
			EvaluationContext ec = new EvaluationContext(this, contextRef);
			ec.OriginalContext = contextRef;
			return ec;
		}

		/// <summary>
		/// The context moved to a node a predicate tests; current() stays where the evaluation
		/// started.
		/// </summary>
		public EvaluationContext ForPredicate(TreeReference contextRef)
		{
			EvaluationContext ec = new EvaluationContext(this, contextRef);
			ec.OriginalContext = OriginalContext;
			return ec;
		}

		public EvaluationContext asUnnamedRepeatContext()
		{
			return this;
		}

		public EvaluationContext asContextRef()
		{
			return this;
		}

		public void addFunctionHandler(string name, Func<object[], object> handler)
		{
			functions[name] = handler;
		}

		public bool isUserDefined(string name)
		{
			return functions.ContainsKey(name);
		}

		public object call(string name, object[] args)
		{
			return functions[name](args);
		}

		public object getProperty(string name)
		{
			object v;
			return properties.TryGetValue(name, out v) ? v : "";
		}

		public void setProperty(string name, object value)
		{
			properties[name] = value;
		}

		public class ParseOptions
		{
			public Logger Logger = LogManager.GetLogger("XPath");
		}
	}

	/// <summary>
	/// A condition on a node: relevance, required or read-only, from an XPath expression
	/// evaluated at the node.
	/// </summary>
	public class Condition
	{
		public const string TYPE_RELEVANT = "relevant";
		public const string TYPE_REQUIRED = "required";
		public const string TYPE_READONLY = "readonly";

		public Condition(TorriTia.Xpath.XPathConditional expr, string type, TreeReference contextRef)
		{
			Expr = expr;
			Type = type;
			ContextRef = contextRef;
		}

		public TorriTia.Xpath.XPathConditional Expr { get; private set; }

		public string Type { get; private set; }

		public TreeReference ContextRef { get; private set; }

		/// <summary>
		/// Evaluates at each node the context reference stands for and applies the result.
		/// </summary>
		public void Apply(FormInstance model, EvaluationContext ec, TreeReference nodeRef)
		{
			TreeElement node = model.ResolveReference(nodeRef);
			if (node == null)
				return;
			bool result = Expr.Eval(model, ec.Rebase(nodeRef));
			switch (Type)
			{
				case TYPE_RELEVANT:
					node.SetRelevant(result);
					break;
				case TYPE_REQUIRED:
					node.SetRequired(result);
					break;
				case TYPE_READONLY:
					node.ReadOnly = result;
					break;
			}
		}
	}

	/// <summary>
	/// A calculation whose result is stored in the node.
	/// </summary>
	public class Recalculate
	{
		public Recalculate(TorriTia.Xpath.XPathConditional expr, TreeReference contextRef)
		{
			Expr = expr;
			ContextRef = contextRef;
		}

		public TorriTia.Xpath.XPathConditional Expr { get; private set; }

		public TreeReference ContextRef { get; private set; }

		public object Evaluate(FormInstance model, EvaluationContext ec, TreeReference nodeRef)
		{
			return Expr.EvalRaw(model, ec.Rebase(nodeRef));
		}
	}

	/// <summary>
	/// A constraint: the expression as the node's path with the test in brackets
	/// ("/data/age[. &gt; 0]"), and the message shown when it fails.
	/// </summary>
	public class Constraint
	{
		public Constraint(string expression, string message)
		{
			Expression = expression;
			Message = message;
		}

		public string Expression { get; set; }

		public string Message { get; set; }
	}
}
