/*
 * Lists the form entries kept on the device that are unfinished, or completed but not yet
 * transferred, and lets the user open, restart or delete one. InitialisePage wires the list's item
 * builder and tap handler, then loads the entries. OnResume loads them again so that changes made
 * on other screens appear. A tap stores the chosen entry and its id in fields, which the later
 * dialog callbacks read, so they act on the last entry tapped. Deleting passes through a second,
 * confirming dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	public class SavedEntriesVPage : VPage
	{
		public VListView EntryList { get; set; }
	}

	public class SavedEntriesPR : PagePresenterBase<List<FormEntry>, SavedEntriesVPage>
	{
		private Guid tappedEntryId;
		private FormEntry tappedEntry;

		protected override void InitialiseModel(object[] parameters)
		{
			Model = new List<FormEntry>();
			Page = new SavedEntriesVPage { EntryList = new VListView() };
		}

		protected override void InitialisePage()
		{
			Title = "Saved entries";
			Page.EntryList.EmptyLabel = "No saved entries";
			Page.EntryList.GetItemFn = BuildItem;
			Page.EntryList.ItemTapped = ItemTapped;
			LoadEntries();
		}

		/// <summary>
		/// The unfinished entries and the completed ones not sent yet, the one saved last first.
		/// </summary>
		private void LoadEntries()
		{
			// Clearing first keeps repeated loads, as on resume, from listing an entry twice.
			Model.Clear();
			Model.AddRange(FormEntry.GetEntries(false));
			// A completed entry with no transfer record gives null, which is not Transferred, so
			// it stays listed.
			Model.AddRange(FormEntry.GetEntries(true).Where(e => Transfer.Get(e.Id, TransferType.FormEntry)?.TransferStatus != TransferStatus.Transferred));
			Page.EntryList.SetModel(Model);
		}

		private VListItem BuildItem(int a)
		{
			// The index is a position in Model, which is the list set on the view in LoadEntries.
			var entry = Model[a];
			var item = new VListItem();
			item.TitleLeft.Text = entry.DisplayTitle;
			item.SubLeft.Text = entry.FormScreen?.Name;
			item.TitleRight.Text = entry.IsComplete ? "Completed " + entry.CompleteTimeDisplay() : "Started " + entry.StartTimeDisplay();
			item.SubRight.Text = entry.IsComplete ? "Not sent" : "Unfinished";
			return item;
		}

		public override void OnResume()
		{
			base.OnResume();
			LoadEntries();
		}

		public void ItemTapped(VListView v, int position)
		{
			tappedEntry = Model[position];
			tappedEntryId = tappedEntry.Id;
			ShowFormDecisionDialog();
		}

		public void ShowFormDecisionDialog()
		{
			Page.Dialog.Title = tappedEntry.DisplayTitle;
			Page.Dialog.Message = "Open the entry to carry on, restart it from the beginning, or delete it.";
			Page.Dialog.Option1 = "Open";
			Page.Dialog.Option2 = "Restart";
			Page.Dialog.Option3 = "Delete";
			Page.Dialog.OptionSelected = SaveAction;
			Page.Dialog.Show();
		}

		public void ShowConfirmDeleteDialog()
		{
			Page.Dialog.Title = "Delete entry";
			Page.Dialog.Message = "Delete " + tappedEntry.DisplayTitle + "? Its answers and files are removed.";
			Page.Dialog.Option1 = "Cancel";
			Page.Dialog.Option2 = "Delete";
			Page.Dialog.Option3 = "";
			Page.Dialog.OptionSelected = DeleteAction;
			Page.Dialog.Show();
		}

		private void DeleteAction(int a)
		{
			// Only index 1, the Delete option, removes anything; Cancel leaves the entry as it is.
			if (a != 1)
				return;
			// The transfer record goes first, then the entry, and the list is reloaded so the row
			// disappears.
			Transfer.DeleteByTransferId(tappedEntryId);
			tappedEntry.Delete(true);
			LoadEntries();
		}

		private void SaveAction(int a)
		{
			// The cases follow the option order of the decision dialog: open, restart, then delete
			// with confirmation.
			switch (a)
			{
				case 0:
					AppConfig.Navigation.OpenEntry(tappedEntryId);
					break;
				case 1:
					AppConfig.Navigation.ShowFormEntryConfirmDeleteDialog(tappedEntry);
					break;
				case 2:
					ShowConfirmDeleteDialog();
					break;
			}
		}
	}
}
