/*
 * Feeds the formula helper base with one form entry's answers and a display date formatter.
 */
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.Utils;
using Synotec.Mobile.Models;
using Synotec.Mobile.Workers;

namespace Synotec.Mobile
{
	public class FormulaHelper : FormulaHelperBase<FormAnswer>
	{
		protected override List<FormAnswer> FormAnswers => FormEntry.Answers;

		protected override IDateTimeFormatter DateTimeFormatter => new DisplayDateTimeFormatter();

		private FormEntry FormEntry { get; set; } = null;

		public FormulaHelper()
		{
		}

		/// <summary>
		/// Call this before use: FormAnswers reads FormEntry.Answers, and FormEntry starts null.
		/// Returns this helper, so calls can be chained.
		/// </summary>
		public FormulaHelper InitContext(FormEntry entry)
		{
			FormEntry = entry;

			return this;
		}
	}
}
