using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	/// <summary>
	/// The type arguments tie this presenter to a HistoryEntry model and a HistoryEntryVPage.
	/// </summary>
	public class HistoryEntryPR : PagePresenterBase<HistoryEntry, HistoryEntryVPage>
	{
		protected override void InitialiseModel(object[] parameters)
		{
		}

		protected override void InitialisePage()
		{
		}

		protected override void SetNavBar()
		{
		}

		public override void OnResume()
		{
		}

		protected override void NavBtnTapped(int btnIndex)
		{
		}

		private VDynamicLayout<HistoryEntryAnswerVView> GetAnswerPanel()
		{
			return null;
		}
	}
}
