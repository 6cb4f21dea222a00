/*
 * Declares the view shapes for a history entry's page: a header of labels with a provider logo,
 * and a growing list of answer views. HistoryEntryPR creates and fills these views.
 */
namespace Synotec.Mobile.Presenters
{
	using Synotec.Mobile.Models;
	using Synotec.Mobile.UI;

	public class HistoryEntryVPage : VPage
	{
		public HistoryEntryHeaderVView Header { get; set; }
		public VDynamicLayout<HistoryEntryAnswerVView> Answers { get; set; }
	}

	public class HistoryEntryAnswerVView : VLayout
	{
		public VLabel TitleText { get; set; }
		/// <summary>
		/// Typed as a general element; HistoryEntryPR puts a VLabel here and casts back to it.
		/// </summary>
		public VVisualElement AnswerElement { get; set; }
		public VLabel FooterText { get; set; }
	}

	public class HistoryEntryHeaderVView : VLayout
	{
		public VImage ProviderLogo { get; set; }
		public VLabel ProviderName { get; set; }
		public VLabel FormName { get; set; }
		public VLabel FormVersion { get; set; }
		public VLabel CompletedByLabel { get; set; }
		public VLabel CompletedBy { get; set; }
		public VLabel StartedAtLabel { get; set; }
		public VLabel StartedAt { get; set; }
		public VLabel CompletedAtLabel { get; set; }
		public VLabel CompletedAt { get; set; }
	}
}
