/*
 * Shows one saved form entry: a header with provider, form name and version, who completed it and
 * when, followed by one view for each relevant answer. InitialiseModel resolves the entry and its
 * answers, then builds the empty views. InitialisePage must run after it, because it fills those
 * views. The print button and forward navigation both lead to NavBtnTapped with index 1, which
 * opens the print screen only when the entry allows printing. The public properties read back the
 * header texts and answer views once the page is filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Abstraction;
using Synotec.Context.ReStore;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	public class HistoryEntryPR : PagePresenterBase<HistoryEntry, HistoryEntryVPage>
	{
		protected override void InitialiseModel(object[] parameters)
		{
			// The entry comes as the first parameter, or its id.
			var param = parameters != null && parameters.Length > 0 ? parameters[0] : null;
			// A HistoryEntry parameter is used as it is, and a Guid is looked up with
			// HistoryEntry.Get. Any other parameter, or none, leaves Model null.
			Model = param as HistoryEntry ?? (param is Guid ? HistoryEntry.Get((Guid)param) : null);
			// Answers already on the entry are kept; they are read from disk only when the entry
			// has none.
			Model.Answers = Model.Answers ?? ReadAnswers(Model);
			// All the header labels are created empty here, so InitialisePage can set their texts
			// without checking for null.
			var header = new HistoryEntryHeaderVView
			{
				ProviderLogo = new VImage(), ProviderName = new VLabel(), FormName = new VLabel(), FormVersion = new VLabel(),
				CompletedByLabel = new VLabel(), CompletedBy = new VLabel(), StartedAtLabel = new VLabel(), StartedAt = new VLabel(),
				CompletedAtLabel = new VLabel(), CompletedAt = new VLabel()
			};
			Page = new HistoryEntryVPage { Header = header, Answers = GetAnswerPanel() };
		}

		/// <summary>
		/// The answers saved with the entry: the answers.json of its data folder.
		/// </summary>
		internal static List<FormAnswer> ReadAnswers(HistoryEntry entry)
		{
			var path = Path.Combine(entry.DataDirectory, "answers.json");
			// A missing file gives an empty list, so the page shows only the header instead of
			// failing.
			return File.Exists(path) ? JsonConvert.DeserializeObject<List<FormAnswer>>(File.ReadAllText(path)) : new List<FormAnswer>();
		}

		protected override void InitialisePage()
		{
			var header = Page.Header;
			header.ProviderName.Text = XPlatUtils.PersistentValues.CurrentProvider?.Name;
			header.FormName.Text = Model.FormName;
			// A FormVersion of 3 shows as "v3".
			header.FormVersion.Text = "v" + Model.FormVersion;
			header.CompletedByLabel.Text = AppStrings.Current.CompletedBy;
			// First and last name are joined by a space; the text is null when no user is set.
			header.CompletedBy.Text = AppConfig.User == null ? null : AppConfig.User.FirstName + " " + AppConfig.User.LastName;
			header.StartedAtLabel.Text = AppStrings.Current.StartedAt;
			header.StartedAt.Text = Model.StartTimeDisplay();
			header.CompletedAtLabel.Text = AppStrings.Current.CompletedAt;
			header.CompletedAt.Text = Model.CompleteTimeDisplay();

			var formatter = new DisplayDateTimeFormatter();
			// The answers go through the same Flatten as the print screen. Only answers whose
			// Irrelevant is true are skipped; null or false are shown.
			foreach (var answer in FormEntryPrintPR.Flatten(Model.Answers).Where(a => a.Irrelevant != true))
			{
				// AnswerElement is created as a VLabel, which the cast two lines below relies on.
				var view = new HistoryEntryAnswerVView { TitleText = new VLabel(), AnswerElement = new VLabel(), FooterText = new VLabel() };
				view.TitleText.Text = answer.QuestionText ?? answer.Name;
				((VLabel)view.AnswerElement).Text = answer.GetAnswerText(formatter);
				// The order of adding sets the display order: question, answer, then the footer,
				// which is left empty.
				view.Children.Add(view.TitleText);
				view.Children.Add(view.AnswerElement);
				view.Children.Add(view.FooterText);
				Page.Answers.Add(view);
			}
		}

		protected override void SetNavBar()
		{
			Title = AppStrings.Current.HistoryEntry;
			NavBar.Title.Text = Title;
			if (NavBar.RightBtn0 != null)
			{
				NavBar.RightBtn0.Text = AppStrings.Current.Print;
				// The button exists on every bar but is shown only for printable entries.
				NavBar.RightBtn0.Visible = Model.CanPrint;
			}
		}

		/// <summary>
		/// The nav bar's right button prints the entry.
		/// </summary>
		protected override void NavigateForward()
		{
			NavBtnTapped(1);
		}

		public override void OnResume()
		{
			base.OnResume();
		}

		/// <summary>
		/// The nav bar's print button prints the entry.
		/// </summary>
		protected override void NavBtnTapped(int btnIndex)
		{
			// CanPrint is checked again so that a tap on a hidden button never opens printing; any
			// other button goes to the base handling.
			if (btnIndex == 1 && Model.CanPrint)
			{
				AppConfig.Navigation.Navigate(AppView.FormEntryPrint, new object[] { Model });
				return;
			}
			base.NavBtnTapped(btnIndex);
		}

		/// <summary>
		/// These read the texts set in InitialisePage, so they are only meaningful after it has
		/// run.
		/// </summary>
		public string ProviderName => Page.Header.ProviderName.Text;
		public string FormName => Page.Header.FormName.Text;
		public string FormVersion => Page.Header.FormVersion.Text;
		public string CompletedBy => Page.Header.CompletedBy.Text;
		public string StartedAt => Page.Header.StartedAt.Text;
		public string CompletedAt => Page.Header.CompletedAt.Text;

		/// <summary>
		/// The answers shown, one view each (question, answer, footer).
		/// </summary>
		public List<HistoryEntryAnswerVView> Widgets => Page.Answers.Children;

		private VDynamicLayout<HistoryEntryAnswerVView> GetAnswerPanel()
		{
			return new VDynamicLayout<HistoryEntryAnswerVView>();
		}
	}
}
