using System;
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	public class SavedEntriesVPage : VPage
	{
		public VListView EntryList { get; set; }
	}

	/// <summary>
	/// The model is the list of saved FormEntry items that EntryList displays.
	/// </summary>
	public class SavedEntriesPR : PagePresenterBase<List<FormEntry>, SavedEntriesVPage>
	{
		private Guid tappedEntryId;
		private FormEntry tappedEntry;

		protected override void InitialiseModel(object[] parameters)
		{
		}

		protected override void InitialisePage()
		{
		}

		private VListItem BuildItem(int a)
		{
			return null;
		}

		public override void OnResume()
		{
		}

		/// <summary>
		/// Called with the list view and the position of the tapped item.
		/// </summary>
		public void ItemTapped(VListView v, int position)
		{
		}

		public void ShowFormDecisionDialog()
		{
		}

		public void ShowConfirmDeleteDialog()
		{
		}

		private void DeleteAction(int a)
		{
		}

		private void SaveAction(int a)
		{
		}
	}
}
