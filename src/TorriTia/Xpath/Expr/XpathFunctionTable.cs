/*
 * Holds one shared table of built-in XPath functions, each stored by name as a FunctionHandler
 * around a lambda that gets the already evaluated arguments and the evaluation context.
 * getInstance creates the table on its first call and fills it once in the private constructor.
 * The indexer returns null for an unknown name instead of throwing. Num, Str and Bool convert
 * values through XPathExpression, and Values spreads node-set arguments into their node values so
 * that concat, join, min and max see each node. Only some functions check their argument count
 * with Arity. The exported map marks current, position and instance with "1".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Xpath.Expr
{
	/// <summary>
	/// A function that XPathFuncExpr calls with its evaluated arguments. Path arguments arrive as
	/// XPathNodeset.
	/// </summary>
	public interface IFunctionHandler
	{
		object Eval(object[] args, EvaluationContext ec);
	}

	/// <summary>
	/// A function that reads outside data; it gets the full context and may return null.
	/// </summary>
	public interface IExternalDataReader
	{
		object Eval(object[] args, EvaluationContext ec);
	}

	/// <summary>
	/// Wraps a delegate as an IFunctionHandler so that each built-in can be registered as a lambda.
	/// </summary>
	public class FunctionHandler : IFunctionHandler
	{
		private readonly Func<object[], EvaluationContext, object> body;

		public FunctionHandler(Func<object[], EvaluationContext, object> body)
		{
			this.body = body;
		}

		public object Eval(object[] args, EvaluationContext ec)
		{
			return body(args, ec);
		}
	}

	/// <summary>
	/// A lookup that gives null for a missing key.
	/// </summary>
	public class FunctionNames : Dictionary<string, string>
	{
		/// <summary>
		/// Hides Dictionary's indexer, so a null or missing key reads as null; this holds only when
		/// the object is used through a FunctionNames reference, and a Dictionary reference still
		/// throws.
		/// </summary>
		public new string this[string key]
		{
			get
			{
				string v;
				return key != null && TryGetValue(key, out v) ? v : null;
			}
			set { base[key] = value; }
		}
	}

	/// <summary>
	/// The built-in XPath functions, by name. Functions marked "1" in exported get the caller's
	/// own context (current(), instance(), position()).
	/// </summary>
	public class XpathFunctionTable
	{
		/// <summary>
		/// Created by the first getInstance call and reused after that.
		/// </summary>
		private static XpathFunctionTable instance;

		private readonly Dictionary<string, object> handlers = new Dictionary<string, object>();

		public readonly FunctionNames exported = new FunctionNames();

		public readonly HashSet<string> pivot = new HashSet<string>();

		public static XpathFunctionTable getInstance()
		{
			if (instance == null)
				instance = new XpathFunctionTable();
			return instance;
		}

		public object this[string name]
		{
			get
			{
				object h;
				// The null check comes first because TryGetValue throws on a null key.
				return name != null && handlers.TryGetValue(name, out h) ? h : null;
			}
		}

		/// <summary>
		/// Registering the same name again replaces the earlier handler.
		/// </summary>
		private void Add(string name, Func<object[], EvaluationContext, object> body)
		{
			handlers[name] = new FunctionHandler(body);
		}

		private static double Num(object o) { return XPathExpression.ToNum(o); }
		private static string Str(object o) { return XPathExpression.ToStr(o); }
		private static bool Bool(object o) { return XPathExpression.ToBool(o); }

		/// <summary>
		/// Keeps argument order. For example, 'a' followed by a node-set holding 'b' and 'c' gives
		/// [a, b, c].
		/// </summary>
		private static List<object> Values(object[] args)
		{
			List<object> values = new List<object>();
			foreach (object a in args)
			{
				XPathNodeset ns = a as XPathNodeset;
				if (ns != null) values.AddRange(ns.ToArgList());
				else values.Add(a);
			}
			return values;
		}

		/// <summary>
		/// fn only names the function in the error message.
		/// </summary>
		private static XPathNodeset Nodes(object o, string fn)
		{
			XPathNodeset ns = o as XPathNodeset;
			if (ns == null)
				throw new XPathTypeMismatchException(fn + "() needs a node-set");
			return ns;
		}

		private static string[] Choices(object o)
		{
			// Splits on spaces only and drops empty pieces, so "a  b " gives [a, b].
			return Str(o).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Both bounds are inclusive. For example, selected with one argument fails with
		/// "selected() takes 2 arguments, given 1".
		/// </summary>
		private static void Arity(string fn, object[] args, int min, int max)
		{
			if (args.Length < min || args.Length > max)
				throw new XPathUnhandledException(fn + "() takes " + min + (max != min ? " to " + max : "") + " arguments, given " + args.Length);
		}

		private XpathFunctionTable()
		{
			Add("true", (a, ec) => { Arity("true", a, 0, 0); return true; });
			Add("false", (a, ec) => { Arity("false", a, 0, 0); return false; });
			Add("not", (a, ec) => { Arity("not", a, 1, 1); return XPathFuncExpr.BoolNot(Bool(a[0])); });
			Add("boolean", (a, ec) => { Arity("boolean", a, 1, 1); return Bool(a[0]); });
			// Case-sensitive exact match: only "true" or "1" give true.
			Add("boolean-from-string", (a, ec) => { string s = Str(a[0]); return s == "true" || s == "1"; });
			Add("number", (a, ec) => { Arity("number", a, 1, 1); return Num(a[0]); });
			Add("int", (a, ec) => XPathFuncExpr.ToInt(Num(a[0])));
			Add("string", (a, ec) => { Arity("string", a, 1, 1); return Str(a[0]); });
			Add("round", (a, ec) =>
			{
				// Multiplies by 10^digits, rounds halves away from zero, then divides back. For
				// example, round(1.25, 1) gives 12.5, then 13, then 1.3, and round(-2.5) gives -3.
				double digits = a.Length > 1 ? Num(a[1]) : 0;
				double f = Math.Pow(10, digits);
				return Math.Round(Num(a[0]) * f, MidpointRounding.AwayFromZero) / f;
			});
			Add("floor", (a, ec) => Math.Floor(Num(a[0])));
			Add("ceiling", (a, ec) => Math.Ceiling(Num(a[0])));
			Add("abs", (a, ec) => Math.Abs(Num(a[0])));
			Add("sqrt", (a, ec) => Math.Sqrt(Num(a[0])));
			Add("pow", (a, ec) => Math.Pow(Num(a[0]), Num(a[1])));
			Add("concat", (a, ec) => string.Concat(Values(a).Select(Str)));
			// The first argument is the separator. For example, join(', ', 'a', 'b') gives "a, b".
			Add("join", (a, ec) => string.Join(Str(a[0]), Values(a.Skip(1).ToArray()).Select(Str)));
			Add("string-length", (a, ec) => XPathFuncExpr.StringLength(Str(a[0])));
			Add("contains", (a, ec) => Str(a[0]).Contains(Str(a[1])));
			Add("starts-with", (a, ec) => Str(a[0]).StartsWith(Str(a[1]), StringComparison.Ordinal));
			Add("ends-with", (a, ec) => Str(a[0]).EndsWith(Str(a[1]), StringComparison.Ordinal));
			// Trims the string, then turns each whitespace run into one space, so "  a \n b "
			// becomes "a b".
			Add("normalize-space", (a, ec) => Regex.Replace(Str(a[0]).Trim(), "\\s+", " "));
			Add("substr", (a, ec) =>
			{
				string s = Str(a[0]);
				// Uses zero-based indices with an exclusive end, and both are clamped to the
				// string's bounds. For example, substr('hello', 1, 3) gives "el", and
				// substr('hello', 3, 1) gives "" because end is raised to start.
				int start = Math.Max(0, Math.Min(s.Length, (int)Num(a[1])));
				int end = a.Length > 2 ? Math.Max(start, Math.Min(s.Length, (int)Num(a[2]))) : s.Length;
				return s.Substring(start, end - start);
			});
			Add("regex", (a, ec) => XPathFuncExpr.RunRegex(Str(a[0]), Str(a[1])));
			// The second argument is trimmed and matched exactly against the space-separated list,
			// so selected('a b c', ' b') is true.
			Add("selected", (a, ec) => { Arity("selected", a, 2, 2); return Choices(a[0]).Contains(Str(a[1]).Trim()); });
			Add("count-selected", (a, ec) => (double)Choices(a[0]).Length);
			Add("selected-at", (a, ec) =>
			{
				string[] c = Choices(a[0]);
				// The index is zero-based and truncated to an integer. For example, selected-at('a
				// b', 1) gives "b", and index 2 gives "".
				int i = (int)Num(a[1]);
				return i >= 0 && i < c.Length ? c[i] : "";
			});
			Add("count", (a, ec) => { Arity("count", a, 1, 1); return (double)Nodes(a[0], "count").Count; });
			// An empty node-set sums to 0.
			Add("sum", (a, ec) => Nodes(a[0], "sum").ToArgList().Sum(v => Num(v)));
			Add("min", (a, ec) => { List<double> v = Values(a).Select(Num).ToList(); return v.Count == 0 ? double.NaN : v.Min(); });
			Add("max", (a, ec) => { List<double> v = Values(a).Select(Num).ToList(); return v.Count == 0 ? double.NaN : v.Max(); });
			// Both branches are already evaluated when if runs. It returns the chosen argument
			// unconverted.
			Add("if", (a, ec) => { Arity("if", a, 3, 3); return Bool(a[0]) ? a[1] : a[2]; });
			// Returns the first argument itself, not its string, when that string is non-empty.
			Add("coalesce", (a, ec) => Str(a[0]).Length > 0 ? a[0] : a[1]);
			Add("uuid", (a, ec) => Guid.NewGuid().ToString());
			Add("today", (a, ec) => DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			Add("now", (a, ec) => DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
			Add("date", (a, ec) =>
			{
				// A number counts days from 1970-01-01, so 1 gives "1970-01-02" and fractional
				// days are dropped by the format. Any other value is returned as its string.
				object v = XPathExpression.UnpackValue(a[0]);
				if (v is double)
					return new DateTime(1970, 1, 1).AddDays((double)v).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				return Str(v);
			});

			// these read the caller's own context
			Add("current", (a, ec) => new XPathNodeset(new List<TreeReference> { ec.OriginalContext }, ec.MainInstance, ec));
			Add("position", (a, ec) =>
			{
				// The context position wins when there is no argument. Otherwise the reference's
				// last multiplicity is turned from zero-based into one-based, so multiplicity 2
				// gives 3.
				if (a.Length == 0 && ec.ContextPosition > 0)
					return (double)ec.ContextPosition;
				TreeReference r = a.Length > 0 ? Nodes(a[0], "position").Nodes.FirstOrDefault() : ec.ContextRef;
				return r == null || r.Size() == 0 ? double.NaN : (double)(r.GetMultLast() + 1);
			});
			Add("instance", (a, ec) =>
			{
				FormInstance inst = ec.GetInstance(Str(a[0]));
				if (inst == null)
					throw new XPathException("No instance named '" + Str(a[0]) + "'");
				// The result is the root reference, resolved in the named instance rather than the
				// main one.
				return new XPathNodeset(new List<TreeReference> { TreeReference.RootRef() }, inst, ec);
			});
			Add("once", (a, ec) => a[0]);
			exported["current"] = "1";
			exported["position"] = "1";
			exported["instance"] = "1";
		}
	}
}
