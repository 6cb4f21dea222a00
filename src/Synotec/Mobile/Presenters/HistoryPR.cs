using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.UI;
using Synotec.Mobile.Models;
using Synotec.Common;
using Synotec.Resources;

namespace Synotec.Mobile.Presenters
{
    public class HistoryVPage : VPage
    {
        public VButton ClearAllBtn { get; set; }
        public VListView EntryList { get; set; }
    }

    /// <summary>
    /// Lists AllDataViewingEntries, newest first.
    /// </summary>
    public class HistoryPR : PagePresenterBase<List<HistoryEntry>, HistoryVPage>
    {
        public HistoryPR() : base(true) { }

        protected override void InitialiseModel(object[] parameters)
        {
            PageData = ApplicationModel.History;
        }

        protected override void InitialisePage()
        {
            this.Title = Strings.Forms_Recent;

            Page.ClearAllBtn.OnTapped += v => this.ShowClearHistoryDialog();

            Page.EntryList.GetItem = GetEntryItem;
            Page.EntryList.ItemTemplate = new VRecentFormEntry();
            Page.EntryList.OnItemTapped = ItemTapped;

            // The placeholder is hidden only when entries exist. Ordering does not change Count.
            if (ApplicationModel.AllDataViewingEntries.OrderByDescending(de => de.DateTimeCreated).Count() > 0)
                Page.EntryList.Placeholder.IsVisible = false;
            this.Page.EntryList.Count = ApplicationModel.AllDataViewingEntries.OrderByDescending(de => de.DateTimeCreated).Count();
        }

        protected override void SetNavBar()
        {
            SetNavBarStandard(Title, "E36305", "Find");

            NavBar.BtnTapped += delegate (int btnIndex) {
                NavBtnTapped(btnIndex);
            };
        }

        protected override void NavBtnTapped(int btnIndex)
        {
        }

        /// <summary>
        /// Position a counts in newest-first order and must use the same ordering as ItemTapped.
        /// </summary>
        private VListItem GetEntryItem(int a)
        {
            return new HistoryEntryInfo() { TheEntry = ApplicationModel.AllDataViewingEntries.OrderByDescending(de => de.DateTimeCreated).ElementAt(a) };
        }

        public void ItemTapped(VListView v, int position)
        {
            // Uses the same ordering as GetEntryItem so the tapped row maps to the same entry.
            // Navigation goes through the first WelcomePR, and ElementAt(0) throws if none is
            // registered.
            var entryInfo = ApplicationModel.AllDataViewingEntries.OrderByDescending(d => d.DateTimeCreated).ElementAt(position);
            ApplicationModel.PagePresenters.Values.Where(p => p is WelcomePR).ElementAt(0).GoTo("FilledFormActionsPR", entryInfo);
        }

        public override void OnResume()
        {
            Page.EntryList.RefreshAll();
        }

        /// <summary>
        /// Cancel does nothing. Clear empties the entries and redraws the list.
        /// </summary>
        public void ShowClearHistoryDialog()
        {
            Page.Device.PresentAlertOrSheet(Strings.Clear_History_, Strings.Forms_H, new List<Triplet<string, VAlertActionStyle, Action>>() {
                new Triplet<string, VAlertActionStyle, Action>(Strings.Cancel, VAlertActionStyle.Cancel, (Action)(() => { })),
                new Triplet<string, VAlertActionStyle, Action>(Strings.Clear, VAlertActionStyle.Destructive, (Action)(() =>
                {
                    ApplicationModel.AllDataViewingEntries.Clear();
                    Page.EntryList.RefreshAll();
                }))
            });
        }
    }
}
