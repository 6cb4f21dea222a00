using System.Globalization;
using System.Text;
using TorriTia.Core.Model.Instance;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;

namespace TorriTia.Core.Model.Condition
{
	/// <summary>
	/// Evaluates a display formula: backtick-quoted operands (a field's name, which stands for
	/// the field's answer, or a plain value), "quoted" text, numbers, and the operators == != &lt;
	/// &lt;= &gt; &gt;= &amp;&amp; || &amp; | + - * / and parentheses. A true or false result is
	/// given as "True" or "False".
	/// </summary>
	public class FormulaEvaluator
	{
		private readonly EvaluationContext context;

		public FormulaEvaluator(EvaluationContext context)
		{
			this.context = context;
		}

		public string EvalString(string formula)
		{
			if (string.IsNullOrWhiteSpace(formula))
				return "";
			object result = XPathParseTool.ParseXPath(ToXPath(formula)).Eval(context.MainInstance ?? new FormInstance(), context);
			result = XPathExpression.UnpackValue(result);
			if (result is bool)
				return ((bool)result).ToString();
			return XPathExpression.ToStr(result);
		}

		private string ToXPath(string formula)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < formula.Length)
			{
				char c = formula[i];
				char d = i + 1 < formula.Length ? formula[i + 1] : '\0';
				if (c == '`' || c == '"' || c == '\'')
				{
					int end = formula.IndexOf(c, i + 1);
					if (end < 0) end = formula.Length;
					string text = formula.Substring(i + 1, end - i - 1);
					sb.Append(Literal(c == '`' ? Operand(text) : text));
					i = end + 1;
				}
				else if (c == '=' && d == '=') { sb.Append(" = "); i += 2; }
				else if ((c == '&' && d == '&') || (c == '|' && d == '|')) { sb.Append(c == '&' ? " and " : " or "); i += 2; }
				else if (c == '&' || c == '|') { sb.Append(c == '&' ? " and " : " or "); i++; }
				else if (c == '/') { sb.Append(" div "); i++; }
				else if (c == '-' ) { sb.Append(" - "); i++; }
				else { sb.Append(c); i++; }
			}
			return sb.ToString();
		}

		/// <summary>
		/// A field's answer when the text names a field that has one, else the text itself.
		/// </summary>
		private string Operand(string text)
		{
			if (context.MainInstance != null && text.Length > 0)
			{
				TreeElement node = context.MainInstance.AnswerOfId(text, null, null);
				if (node != null)
					return XPathExpression.ToStr(XPathExpression.AnswerToValue(node.GetValue()));
			}
			return text;
		}

		/// <summary>
		/// A number stays a number; any other text becomes an XPath string.
		/// </summary>
		private static string Literal(string value)
		{
			double d;
			if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return value;
			return value.Contains("'") ? "\"" + value + "\"" : "'" + value + "'";
		}
	}
}
