/*
 * Shows the stored history entries in a list, newest CompleteTime first, and opens the tapped one
 * on the HistoryEntry view. InitialiseModel loads Model, and InitialisePage wires the list to it.
 * The rows then take entries by position from Model re-sorted the same way. OnResume reloads Model
 * and resets the list. The clear dialog deletes every stored entry and empties the list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.UI;
using Synotec.Mobile.Models;
using Synotec.Common;
using Synotec.Mobile.Abstraction;

namespace Synotec.Mobile.Presenters
{
    public class HistoryVPage : VPage
    {
        public VButton ClearAllBtn { get; set; }
        public VListView EntryList { get; set; }
    }

    /// <summary>
    /// Lists the history entries (the completed entries sent), newest first; expired ones are
    /// dropped first.
    /// </summary>
    public class HistoryPR : PagePresenterBase<List<HistoryEntry>, HistoryVPage>
    {
        public HistoryPR() : base() { }

        protected override void InitialiseModel(object[] parameters)
        {
            // Expired entries are deleted before loading, so they never reach Model here; OnResume
            // reloads without this step.
            HistoryEntry.DeleteExpired();
            Model = HistoryEntry.GetEntries();
            Page = new HistoryVPage { ClearAllBtn = new VButton(), EntryList = new VListView() };
        }

        protected override void InitialisePage()
        {
            this.Title = AppStrings.Current.History;

            Page.ClearAllBtn.Text = AppStrings.Current.ClearAll;
            Page.ClearAllBtn.Tapped = v => this.ShowClearHistoryDialog();

            Page.EntryList.GetItemFn = GetEntryItem;
            Page.EntryList.ItemTapped = ItemTapped;

            // The placeholder shows only when there are no entries.
            Page.EntryList.EmptyLabel = AppStrings.Current.NoResults;
            this.Page.EntryList.SetModel(Model.OrderByDescending(de => de.CompleteTime).ToList());
        }

        protected override void SetNavBar()
        {
            NavBar.Title.Text = Title;
        }

        /// <summary>
        /// Left empty, so nav bar button taps have no effect on this page.
        /// </summary>
        protected override void NavBtnTapped(int btnIndex)
        {
        }

        private VListItem GetEntryItem(int a)
        {
            // Model is re-sorted on each call, so index a is the a-th entry by CompleteTime,
            // newest first. OrderByDescending is stable, so entries with equal times keep Model's
            // order and match the list set in InitialisePage.
            return new VRecentFormEntry() { TheEntry = Model.OrderByDescending(de => de.CompleteTime).ElementAt(a) };
        }

        public void ItemTapped(VListView v, int position)
        {
            // Uses the same ordering as GetEntryItem so the tapped row maps to the same entry.
            var entryInfo = Model.OrderByDescending(d => d.CompleteTime).ElementAt(position);
            AppConfig.Navigation.Navigate(AppView.HistoryEntry, new object[] { entryInfo });
        }

        public override void OnResume()
        {
            base.OnResume();
            Model = HistoryEntry.GetEntries();
            Page.EntryList.SetModel(Model.OrderByDescending(de => de.CompleteTime).ToList());
        }

        public void ShowClearHistoryDialog()
        {
            Page.Dialog.Title = AppStrings.Current.ClearHistory;
            Page.Dialog.Message = AppStrings.Current.History;
            Page.Dialog.Option1 = AppStrings.Current.Cancel;
            Page.Dialog.Option2 = AppStrings.Current.Clear;
            Page.Dialog.Option3 = "";
            Page.Dialog.OptionSelected = option =>
            {
                // Only option index 1 clears; any other choice returns without change.
                if (option != 1)
                    return;
                HistoryEntry.DeleteAll();
                // Model is emptied in place and passed to the list, which then shows EmptyLabel.
                Model.Clear();
                Page.EntryList.SetModel(Model);
            };
            Page.Dialog.Show();
        }
    }
}
