using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using TinyMessenger;

namespace Synotec.Mobile.Presenters
{
	public class DetailVPage : VPage
	{
		public VDynamicLayout<VDetailLine> Lines { get; set; }
	}

	public class VDetailLine : VLayout
	{
		public VImage ThumbLeft { get; set; }
		public VLabel TitleLeft { get; set; }
		public VLabel TitleRight { get; set; }
		public VButton RightBtn { get; set; }
		public VImage Image { get; set; }
	}

	/// <summary>
	/// Presenter for a DetailScreen design, rendered into the lines of a DetailVPage.
	/// </summary>
	public class DetailPR : ScreenPresenterBase<DetailScreen, DetailVPage>
	{
		private string contextTable;
		private RowData context;
		private List<HeaderConfig> headers;
		private DataSource dataSource;
		/// <summary>
		/// A TinyMessenger subscription stays live until its token is unsubscribed or disposed, so
		/// both tokens are kept as fields.
		/// </summary>
		private TinyMessageSubscriptionToken tokenDSChanged;
		private TinyMessageSubscriptionToken tokenDSUpdating;


		private List<DetailDesignControl> dataLines;
		private bool refreshNeeded;

		public DetailPR()
		{
		}

		/// <summary>
		/// Starts as true, so the presenter counts as loaded until something clears it.
		/// </summary>
		public bool IsLoaded { get; set; } = true;

		protected override void InitialiseModel(object[] parameters)
		{
		}

		protected override void InitialisePage()
		{
		}

		public override bool Reload(bool callerIsBackground, bool force)
		{
			return true;
		}

		public void Load()
		{
		}

		private void OnActionTapped(DetailDesignControl control, VDetailLine line)
		{
		}

		protected override ScreenDesignControlBase GetNavBarDesign()
		{
			return null;
		}

		protected override bool EvalBoolean(string formula)
		{
			return true;
		}

		public string EvalText(ScreenDesignTranslationText stt)
		{
			return null;
		}

		public override void OnResume()
		{
		}

		public virtual void HandleTapped(object parameter)
		{
		}

		protected override ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value)
		{
			return null;
		}

		private void HandleRowDataSourceChanged()
		{
		}

		private void HandleDataSourceUpdating()
		{
		}

		public override void Release()
		{
		}

		private void GoToLinkedDS()
		{
		}

		private bool HandleLinkedDsSelection(RowData row)
		{
			return true;
		}

		/// <summary>
		/// Receives the message TinyMessenger publishes when a data source update starts.
		/// </summary>
		private void HandleDataSourceUpdateStarting(DSUpdateStartMessage message)
		{
		}

		/// <summary>
		/// Receives the matching message when that data source update ends.
		/// </summary>
		private void HandleDataSourceUpdateFinished(DSUpdateEndMessage message)
		{
		}
	}
}
