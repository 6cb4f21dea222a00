/*
 * Expression tree nodes whose Eval takes a form instance and an evaluation context and returns a
 * double, string, bool, DateTime or XPathNodeset. Operators evaluate their operand subtrees first,
 * then convert the results through the shared static ToBool, ToNum and ToStr. Those converters
 * first reduce a node-set to its first node's value. Path, filter and union expressions produce
 * node-sets, and filters and paths share XPathPathExpr.ApplyPredicates. AnswerToValue turns stored
 * answers into values that these converters understand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Util.Externalizable;

namespace TorriTia.Xpath.Expr
{
	/// <summary>
	/// A parsed XPath expression. Eval gives a double, a string, a bool, or an XPathNodeset for
	/// paths.
	/// </summary>
	public abstract class XPathExpression : Externalizable
	{
		public abstract object Eval(FormInstance model, EvaluationContext evalContext);

		/// <summary>
		/// By default the pivots list and sentinal are left untouched, and the result is the plain
		/// evaluation.
		/// </summary>
		public virtual object Pivot(FormInstance model, EvaluationContext evalContext, List<object> pivots, object sentinal)
		{
			return Eval(model, evalContext);
		}

		public virtual void ReadExternal(BinaryReader dataIn, PrototypeFactory pf)
		{
			// Reading and writing both throw, so an expression tree cannot be sent through the
			// Externalizable stream.
			throw new NotSupportedException("Expressions are stored as their text");
		}

		public virtual void WriteExternal(BinaryWriter dataOut)
		{
			throw new NotSupportedException("Expressions are stored as their text");
		}

		/// <summary>
		/// A node-set becomes the value of its first node; other values are returned as they are.
		/// </summary>
		public static object UnpackValue(object o)
		{
			XPathNodeset ns = o as XPathNodeset;
			return ns != null ? ns.Unpack() : o;
		}

		public static bool ToBool(object o)
		{
			XPathNodeset ns = o as XPathNodeset;
			// A node-set is true only if it is non-empty and its first node's value is true, so a
			// node-set whose first node holds "" is false.
			if (ns != null)
				return ns.Count > 0 && ToBool(ns.Unpack());
			if (o is bool) return (bool)o;
			// Zero and NaN are false.
			if (o is double) { double d = (double)o; return d != 0 && !double.IsNaN(d); }
			if (o is string) return ((string)o).Length > 0;
			if (o is DateTime) return true;
			// Any other non-null object, such as a DateTime above, counts as true.
			return o != null;
		}

		public static double ToNum(object o)
		{
			o = UnpackValue(o);
			if (o is double) return (double)o;
			if (o is bool) return (bool)o ? 1 : 0;
			if (o is long) return (long)o;
			if (o is int) return (int)o;
			// A date becomes days since 1970-01-01, including the fraction of a day: 1970-01-02
			// 12:00 gives 1.5.
			if (o is DateTime) return ((DateTime)o - new DateTime(1970, 1, 1)).TotalDays;
			string s = o as string;
			double r;
			// Text is trimmed and parsed with the invariant culture, so " 3.5 " gives 3.5, while
			// "3,5", null and unknown types give NaN.
			if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out r))
				return r;
			return double.NaN;
		}

		public static string ToStr(object o)
		{
			o = UnpackValue(o);
			if (o == null) return "";
			if (o is bool) return (bool)o ? "true" : "false";
			if (o is double)
			{
				double d = (double)o;
				if (double.IsNaN(d)) return "NaN";
				// Whole numbers below 1e15 print without a decimal part (3.0 gives "3"); other
				// values use round-trip format (0.1 gives "0.1").
				if (d == Math.Floor(d) && Math.Abs(d) < 1e15) return ((long)d).ToString(CultureInfo.InvariantCulture);
				return d.ToString("R", CultureInfo.InvariantCulture);
			}
			// Dates print as the day only, and the time of day is dropped.
			if (o is DateTime) return ((DateTime)o).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			return o.ToString();
		}

		/// <summary>
		/// The XPath value of an answer: numbers for numeric answers, the chosen values for
		/// selects, and the answer text otherwise; no answer is "".
		/// </summary>
		public static object AnswerToValue(IAnswerData data)
		{
			// A missing answer counts as empty text, which ToBool treats as false and ToNum as
			// NaN.
			if (data == null) return "";
			object v = data.Value;
			// Integer answers are widened to double so that XPathEqExpr takes its numeric branch
			// for them.
			if (v is long) return (double)(long)v;
			if (v is int) return (double)(int)v;
			if (v is double) return v;
			if (v is bool) return v;
			if (v is Selection) return ((Selection)v).GetValue();
			if (v is List<Selection>)
			{
				List<string> parts = new List<string>();
				foreach (Selection s in (List<Selection>)v) parts.Add(s.GetValue());
				// A multiple-choice answer becomes its values joined by single spaces: choices a
				// and b give "a b".
				return string.Join(" ", parts);
			}
			if (v is DateTime) return v;
			UncastData u = data.Uncast();
			// Any other answer falls back to its uncast text, and "" when that text is null.
			return u != null && u.GetString() != null ? u.GetString() : "";
		}
	}

	public class XPathQName
	{
		private readonly string name;

		public XPathQName(string name)
		{
			this.name = name;
		}

		public string getLocalPart()
		{
			// Only the part after the first colon is kept: "jr:itext" gives "itext".
			int i = name.IndexOf(':');
			return i >= 0 ? name.Substring(i + 1) : name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// A string literal.
	/// </summary>
	public class XPathLiteralExpr : XPathExpression
	{
		public readonly string s;

		public XPathLiteralExpr(string s)
		{
			this.s = s;
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			return s;
		}

		public override bool Equals(object o)
		{
			// Two literals are equal when they hold the same text.
			return o is XPathLiteralExpr && ((XPathLiteralExpr)o).s == s;
		}

		public override int GetHashCode()
		{
			return s == null ? 0 : s.GetHashCode();
		}

		public override string ToString()
		{
			return "'" + s + "'";
		}
	}

	public class XPathStringLiteral : XPathLiteralExpr
	{
		public XPathStringLiteral(string s) : base(s)
		{
		}
	}

	public class XPathNumericLiteral : XPathExpression
	{
		public readonly double d;

		public XPathNumericLiteral(double d)
		{
			this.d = d;
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			return d;
		}

		public override string ToString()
		{
			return ToStr(d);
		}
	}

	/// <summary>
	/// A $name reference, read from the context's properties.
	/// </summary>
	public class XPathVariableReference : XPathExpression
	{
		public readonly string id;

		public XPathVariableReference(string id)
		{
			this.id = id;
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			// The value comes from the context's properties under this id, and the leading $ is
			// not part of the id.
			return evalContext.getProperty(id);
		}

		public override string ToString()
		{
			return "$" + id;
		}
	}

	public abstract class XPathBinaryOpExpr : XPathExpression
	{
		public int op;
		public XPathExpression a;
		public XPathExpression b;

		protected XPathBinaryOpExpr(int op, XPathExpression a, XPathExpression b)
		{
			this.op = op;
			this.a = a;
			this.b = b;
		}
	}

	public class XPathArithExpr : XPathBinaryOpExpr
	{
		public const int ADD = 0;
		public const int SUBTRACT = 1;
		public const int MULTIPLY = 2;
		public const int DIVIDE = 3;
		public const int MODULO = 4;

		public XPathArithExpr(int op, XPathExpression a, XPathExpression b) : base(op, a, b)
		{
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			// Both operands are converted with ToNum, so IEEE rules apply: dividing by zero gives
			// Infinity or NaN instead of throwing.
			double x = ToNum(a.Eval(model, evalContext));
			double y = ToNum(b.Eval(model, evalContext));
			switch (op)
			{
				case ADD: return x + y;
				case SUBTRACT: return x - y;
				case MULTIPLY: return x * y;
				case DIVIDE: return x / y;
				// Any op outside 0 to 3 is treated as modulo, but ToString indexes its symbol
				// array with op, so only 0 to 4 can be printed.
				default: return x % y;
			}
		}

		public override string ToString()
		{
			return "(" + a + " " + new[] { "+", "-", "*", "div", "mod" }[op] + " " + b + ")";
		}
	}

	public class XPathBoolExpr : XPathBinaryOpExpr
	{
		public const int AND = 0;
		public const int OR = 1;

		public XPathBoolExpr(int op, XPathExpression a, XPathExpression b) : base(op, a, b)
		{
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			bool x = ToBool(a.Eval(model, evalContext));
			// The second operand is evaluated only when the first does not decide the result.
			if (op == AND && !x) return false;
			if (op == OR && x) return true;
			return ToBool(b.Eval(model, evalContext));
		}

		public override string ToString()
		{
			return "(" + a + (op == AND ? " and " : " or ") + b + ")";
		}
	}

	public class XPathCmpExpr : XPathBinaryOpExpr
	{
		public const int LT = 0;
		public const int GT = 1;
		public const int LTE = 2;
		public const int GTE = 3;

		public XPathCmpExpr(int op, XPathExpression a, XPathExpression b) : base(op, a, b)
		{
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			object av = UnpackValue(a.Eval(model, evalContext));
			object bv = UnpackValue(b.Eval(model, evalContext));
			double x = ToNum(av);
			double y = ToNum(bv);
			// two texts that are not numbers (dates written as text) compare as text
			if (double.IsNaN(x) && double.IsNaN(y) && av is string && bv is string)
			{
				// Both sides are non-numeric text here, so the ordinal comparison result stands in
				// for x against 0: "2020-01-05" < "2020-02-01" gives a negative x, and LT is true.
				int c = string.CompareOrdinal((string)av, (string)bv);
				x = c;
				y = 0;
			}
			// If only one side is non-numeric, x or y is NaN and every comparison below is false.
			switch (op)
			{
				case LT: return x < y;
				case GT: return x > y;
				case LTE: return x <= y;
				default: return x >= y;
			}
		}

		public override string ToString()
		{
			return "(" + a + " " + new[] { "<", ">", "<=", ">=" }[op] + " " + b + ")";
		}
	}

	public class XPathEqExpr : XPathBinaryOpExpr
	{
		/// <summary>
		/// op 0 means "=" and op 1 means "!=".
		/// </summary>
		public XPathEqExpr(bool equal, XPathExpression a, XPathExpression b) : base(equal ? 0 : 1, a, b)
		{
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			object av = UnpackValue(a.Eval(model, evalContext));
			object bv = UnpackValue(b.Eval(model, evalContext));
			bool eq;
			// A boolean on either side makes both sides compare by truth value, so 'abc' = true()
			// is true.
			if (av is bool || bv is bool)
				eq = ToBool(av) == ToBool(bv);
			else if (av is double || bv is double)
			{
				double x = ToNum(av);
				double y = ToNum(bv);
				// Here "5.0" = 5 is true; two NaN sides are equal only when their text matches.
				eq = x == y || (double.IsNaN(x) && double.IsNaN(y) && ToStr(av) == ToStr(bv));
			}
			else
				eq = ToStr(av) == ToStr(bv);
			return op == 0 ? eq : !eq;
		}

		public override string ToString()
		{
			return "(" + a + (op == 0 ? " = " : " != ") + b + ")";
		}
	}

	public class XPathNumNegExpr : XPathExpression
	{
		public XPathExpression a;

		public XPathNumNegExpr(XPathExpression a)
		{
			this.a = a;
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			return -ToNum(a.Eval(model, evalContext));
		}

		public override string ToString()
		{
			return "-" + a;
		}
	}

	public class XPathUnionExpr : XPathBinaryOpExpr
	{
		public XPathUnionExpr(XPathExpression a, XPathExpression b) : base(0, a, b)
		{
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			XPathNodeset x = a.Eval(model, evalContext) as XPathNodeset;
			XPathNodeset y = b.Eval(model, evalContext) as XPathNodeset;
			// Both sides must be node-sets; a value such as a number or text throws.
			if (x == null || y == null)
				throw new XPathTypeMismatchException("union of non-nodesets");
			// The result keeps a's nodes in order and then adds b's nodes that a lacks, all taken
			// from a's instance.
			List<TreeReference> refs = new List<TreeReference>(x.Nodes);
			foreach (TreeReference r in y.Nodes)
				if (!refs.Contains(r)) refs.Add(r);
			return new XPathNodeset(refs, x.Instance, evalContext);
		}

		public override string ToString()
		{
			return a + " | " + b;
		}
	}

	/// <summary>
	/// A value expression followed by predicates, such as instance('x') or (a | b)[1].
	/// </summary>
	public class XPathFilterExpr : XPathExpression
	{
		public XPathExpression x;
		public XPathExpression[] predicates;

		public XPathFilterExpr(XPathExpression x, XPathExpression[] predicates)
		{
			this.x = x;
			this.predicates = predicates;
		}

		public override object Eval(FormInstance model, EvaluationContext evalContext)
		{
			object v = x.Eval(model, evalContext);
			XPathNodeset ns = v as XPathNodeset;
			// Without predicates, or when x gives a plain value, that value passes through
			// unchanged and no predicate is applied.
			if (predicates.Length == 0 || ns == null)
				return v;
			List<TreeElement> nodes = new List<TreeElement>();
			foreach (TreeReference r in ns.Nodes)
			{
				// References that no longer resolve in the instance are dropped before filtering.
				TreeElement n = ns.Instance.ResolveReference(r);
				if (n != null) nodes.Add(n);
			}
			// Predicates run against the node-set's own instance, so an instance('x') filter tests
			// nodes of that secondary instance.
			nodes = XPathPathExpr.ApplyPredicates(nodes, predicates, ns.Instance, evalContext);
			return new XPathNodeset(nodes.ConvertAll(n => n.GetRef()), ns.Instance, evalContext);
		}

		public override string ToString()
		{
			string s = x.ToString();
			foreach (XPathExpression p in predicates) s += "[" + p + "]";
			return s;
		}
	}
}
