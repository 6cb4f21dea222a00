using System.Globalization;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;

namespace TorriTia.Form.Api
{
	public enum ValidationResult
	{
		OK,
		CONSTRAINT_VIOLATED,
		CONSTRAINT_VIOLATED_REQUIRED
	}

	/// <summary>
	/// When a form's answers are checked.
	/// </summary>
	public enum ValidationMode
	{
	}

	/// <summary>
	/// The outcome of checking an answer, with the constraint it failed.
	/// </summary>
	public class AnswerValidationResult
	{
		private AnswerValidationResult(ValidationResult result, Constraint constraint)
		{
			Result = result;
			Constraint = constraint;
		}

		public ValidationResult Result { get; private set; }

		public Constraint Constraint { get; private set; }

		public static AnswerValidationResult SuccessResult()
		{
			return new AnswerValidationResult(ValidationResult.OK, null);
		}

		public static AnswerValidationResult FailWithConstraint(ValidationResult result, Constraint constraint)
		{
			return new AnswerValidationResult(result, constraint);
		}
	}

	/// <summary>
	/// How numbers are shown: the least and most digits after the point, the most before it.
	/// </summary>
	public class NumberFormatter
	{
		public int MinFractionDigits { get; set; }

		public int MaxFractionDigits { get; set; } = 10;

		public int MaxIntegerDigits { get; set; }

		public string Format(double value, CultureInfo culture)
		{
			string pattern = "0." + new string('0', MinFractionDigits) + new string('#', System.Math.Max(0, MaxFractionDigits - MinFractionDigits));
			return value.ToString(pattern.TrimEnd('.'), culture ?? CultureInfo.CurrentCulture);
		}
	}

	/// <summary>
	/// The form and index a condition is tested at.
	/// </summary>
	public class DataCaptureMetaData
	{
		public DataCaptureMetaData(FormDef form, FormIndex index)
		{
			Form = form;
			Index = index;
		}

		public FormDef Form { get; private set; }

		public FormIndex Index { get; private set; }
	}

	/// <summary>
	/// Tests a constraint ("path[test]") against the answer at the index.
	/// </summary>
	public class ConditionEvaluate
	{
		private readonly string expression;
		private readonly DataCaptureMetaData metaData;

		public ConditionEvaluate(string expression, DataCaptureMetaData metaData)
		{
			this.expression = expression;
			this.metaData = metaData;
		}

		/// <summary>
		/// True when the constraint holds or the node has no answer to test.
		/// </summary>
		public bool EvaluateConstraint()
		{
			TorriTia.Core.Model.Instance.TreeElement node = metaData.Form.GetChild(metaData.Index);
			if (node == null || node.GetValue() == null || expression == null || expression.IndexOf('[') < 0)
				return true;
			string test = expression.Substring(expression.IndexOf('[') + 1);
			test = test.Substring(0, test.LastIndexOf(']'));
			return metaData.Form.EvaluateConstraint(node, test, node.GetValue());
		}
	}
}
