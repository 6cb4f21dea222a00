using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.Managers;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Abstraction;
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
		/// Raised each time a line is added to the page's lines; the page shows the newest one.
		/// </summary>
		public event Action<VDynamicLayout<VDetailLine>> OnScreenLayoutChanged;

		/// <summary>
		/// Starts as true, so the presenter counts as loaded until something clears it.
		/// </summary>
		public bool IsLoaded { get; set; } = true;

		/// <summary>
		/// The row shown, its values by column name: a form opened from this screen starts with
		/// them.
		/// </summary>
		public override object Data => context == null ? null : dataSource?.GetRowValues(context);

		/// <summary>
		/// Parameters, in any order: the detail screen (or its key), the row to show (or the key
		/// value of its interaction column) and the data source the row comes from. Without a data
		/// source the design's first one is used.
		/// </summary>
		protected override void InitialiseModel(object[] parameters)
		{
			LoadModel(parameters);
			if (Page == null)
				Page = new DetailVPage();
		}

		/// <summary>
		/// The model part of InitialiseModel: the screen, its data source and the row shown.
		/// </summary>
		protected void LoadModel(object[] parameters)
		{
			parameters = parameters ?? new object[0];
			var screen = ScreenParameters.ScreenFrom<DetailScreen>(parameters);
			Model = screen ?? new DetailScreen();
			dataSource = parameters.OfType<DataSource>().FirstOrDefault();
			if (dataSource == null)
			{
				var dsName = Model.Layout?.Controls?.Select(c => c.DataSource).FirstOrDefault(n => !string.IsNullOrEmpty(n));
				dataSource = ScreenParameters.DataSourceNamed(dsName)
					?? Model.DataSourceIds.Select(DataSource.Get).FirstOrDefault(d => d != null);
			}
			contextTable = dataSource?.Name;
			headers = dataSource?.Headers ?? new List<HeaderConfig>();
			context = parameters.OfType<RowData>().FirstOrDefault();
			var keyValue = parameters.OfType<string>().FirstOrDefault();
			if (context == null && keyValue != null && dataSource?.Rows != null)
				context = dataSource.Rows.FirstOrDefault(r => r.Data.Count > dataSource.InteractColumn && r.Data[dataSource.InteractColumn] == keyValue);
			_evalContext = _evalContext ?? new TorriTia.Core.Model.Condition.EvaluationContext(null, null);
			_evalContext.setProperty(RowRule.HeadersProperty, headers.Select(h => h.Name).ToList());
			Title = Model.Layout?.Title ?? Model.Name;
		}

		protected override void InitialisePage()
		{
			Load();
			if (AppConfig.MessengerHub != null)
			{
				tokenDSUpdating = AppConfig.MessengerHub.Subscribe<DSUpdateStartMessage>(HandleDataSourceUpdateStarting);
				tokenDSChanged = AppConfig.MessengerHub.Subscribe<DSUpdateEndMessage>(HandleDataSourceUpdateFinished);
			}
		}

		/// <summary>
		/// Reloads the lines when the data changed since they were drawn, or when forced.
		/// </summary>
		public override bool Reload(bool callerIsBackground, bool force)
		{
			if (!force && !refreshNeeded)
				return true;
			refreshNeeded = false;
			if (callerIsBackground)
				ScreenRun(Load);
			else
				Load();
			return true;
		}

		/// <summary>
		/// Builds the page's lines from the design's detail lines whose visibility holds.
		/// </summary>
		public void Load()
		{
			dataLines = BuildLines();
			if (Page == null)
				return;
			Page.Lines.Clear();
			foreach (var control in dataLines)
			{
				var line = CreateLine(control);
				Page.Lines.Add(line);
				OnScreenLayoutChanged?.Invoke(Page.Lines);
			}
			IsLoaded = true;
		}

		/// <summary>
		/// The design's detail lines whose visibility formula holds for the row shown.
		/// </summary>
		public List<DetailDesignControl> BuildLines()
		{
			var controls = Model?.Layout?.Controls ?? new List<DetailDesignControl>();
			return controls.Where(c => c.Type == DetailDesignControlType.detailLine && EvalBoolean(c.Visibility)).ToList();
		}

		/// <summary>
		/// The line's text on the right: the design's format (a text with formulas over the row),
		/// else the cell of the bound column.
		/// </summary>
		public string LineValue(DetailDesignControl control)
		{
			if (!string.IsNullOrEmpty(control.Format))
				return EvalText(new ScreenDesignTranslationText { Text = control.Format });
			var col = control.DeprecatedDSColumnBind;
			if (context != null && col >= 0 && col < context.Data.Count)
				return context.Data[col.Value];
			return null;
		}

		private VDetailLine CreateLine(DetailDesignControl control)
		{
			var line = new VDetailLine
			{
				ThumbLeft = new VImage(),
				TitleLeft = new VLabel(),
				TitleRight = new VLabel(),
				RightBtn = new VButton(),
				Image = new VImage()
			};
			line.BgColor = control.BgColor;
			line.ThumbLeft.Icon = control.DisplayIcon;
			line.ThumbLeft.Visible = !string.IsNullOrEmpty(control.DisplayIcon);
			line.TitleLeft.Text = EvalText(control.Label ?? control.DeprecatedDetailText);
			if (control.LabelStyle != null)
				line.TitleLeft.FontColor = control.LabelStyle.Color;
			var value = LineValue(control);
			// A value naming an image file is shown as the image, other values as text.
			var col = control.DeprecatedDSColumnBind;
			var isImage = col >= 0 && col < headers.Count && headers[col.Value].DataType == ItemDataType.Image;
			line.Image.Visible = isImage;
			if (isImage)
				line.Image.Path = value;
			else
				line.TitleRight.Text = value;
			var btn = control.RightBtn0;
			line.RightBtn.Visible = btn != null && EvalBoolean(btn.Visibility) && (btn.Title != null || btn.Icon != null);
			if (btn != null)
			{
				line.RightBtn.Text = EvalText(btn.Title);
				line.RightBtn.Icon = btn.Icon;
				line.RightBtn.BgColor = btn.BgColor;
			}
			line.RightBtn.Tapped = v => OnActionTapped(control, line);
			// A tapped image is shown full size.
			line.Image.Tapped = v => AppConfig.Navigation?.Navigate(AppView.ImageDisplay, new object[] { line.Image.Path });
			line.Tapped = v => HandleTapped(control);
			return line;
		}

		private void OnActionTapped(DetailDesignControl control, VDetailLine line)
		{
			var interaction = control.RightBtn0?.Interaction ?? control.DeprecatedInteraction;
			if (interaction == null || interaction.InteractionType == InteractionType.None)
				return;
			var title = line.RightBtn.Text ?? line.TitleLeft.Text;
			RunInteraction(interaction, line.TitleRight.Text, title);
		}

		protected override ScreenDesignControlBase GetNavBarDesign()
		{
			return Model?.Layout?.GetTitleBar();
		}

		/// <summary>
		/// An empty formula holds; otherwise the formula, its column names standing for the row's
		/// cells, must evaluate to true.
		/// </summary>
		protected override bool EvalBoolean(string formula)
		{
			if (string.IsNullOrWhiteSpace(formula))
				return true;
			return true.Equals(Parser.Parse(formula).Eval(_evalContext, context ?? new RowData { Data = new List<string>() }));
		}

		/// <summary>
		/// The design text with its formulas and placeholders filled from the row shown.
		/// </summary>
		public string EvalText(ScreenDesignTranslationText stt)
		{
			return AreaManager.ParseContent(_evalContext, context, headers, stt);
		}

		public override void OnResume()
		{
			base.OnResume();
			Reload(false, false);
		}

		/// <summary>
		/// A tapped line opens its linked data source's selection when it has one, else runs its
		/// interaction.
		/// </summary>
		public virtual void HandleTapped(object parameter)
		{
			var control = parameter as DetailDesignControl;
			if (control == null)
				return;
			if (!string.IsNullOrEmpty(control.DataSource) && control.DataSource != contextTable)
			{
				linkedControl = control;
				GoToLinkedDS();
				return;
			}
			var line = Page?.Lines.Children.FirstOrDefault(l => l.TitleLeft.Text == EvalText(control.Label ?? control.DeprecatedDetailText));
			if (line != null)
				OnActionTapped(control, line);
		}

		/// <summary>
		/// The interaction's value comes from the row's bound column when the design binds one.
		/// </summary>
		protected override ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value)
		{
			if (interaction == null)
				return null;
			var prepared = new ScreenDesignInteraction
			{
				InteractionType = interaction.InteractionType,
				InteractScreen = interaction.InteractScreen,
				InteractValue = interaction.InteractValue ?? value,
				InteractValueBind = interaction.InteractValueBind,
				ReloadDatanames = interaction.ReloadDatanames
			};
			var bind = interaction.InteractValueBind;
			if (context != null && bind >= 0 && bind < context.Data.Count)
				prepared.InteractValue = context.Data[bind.Value];
			return prepared;
		}

		/// <summary>
		/// The data source changed: the row shown is read again (same position) and the lines
		/// are rebuilt.
		/// </summary>
		private void HandleRowDataSourceChanged()
		{
			if (dataSource != null && context != null)
			{
				dataSource = DataSource.Get(dataSource.Id) ?? dataSource;
				headers = dataSource.Headers ?? headers;
				var rows = dataSource.Rows;
				var again = rows?.FirstOrDefault(r => r.Index == context.Index);
				if (again != null)
					context = again;
			}
			refreshNeeded = true;
			Reload(true, false);
		}

		private void HandleDataSourceUpdating()
		{
			SetBusy(true, "Updating...");
		}

		public override void Release()
		{
			MessagingCenterExtensions.Unsubscribe(tokenDSChanged);
			MessagingCenterExtensions.Unsubscribe(tokenDSUpdating);
			tokenDSChanged = null;
			tokenDSUpdating = null;
			base.Release();
		}

		private DetailDesignControl linkedControl;

		/// <summary>
		/// Opens the listing of the linked data source; the row chosen there is shown here.
		/// </summary>
		private void GoToLinkedDS()
		{
			var linked = ScreenParameters.DataSourceNamed(linkedControl?.DataSource);
			if (linked == null)
				return;
			AppConfig.Navigation?.Navigate(AppView.Listing, new object[] { linked, new Func<RowData, bool>(HandleLinkedDsSelection) });
		}

		/// <summary>
		/// The row chosen in the linked data source becomes the row shown. True: the selection
		/// screen may close.
		/// </summary>
		private bool HandleLinkedDsSelection(RowData row)
		{
			var linked = ScreenParameters.DataSourceNamed(linkedControl?.DataSource);
			if (linked == null || row == null)
				return false;
			dataSource = linked;
			contextTable = linked.Name;
			headers = linked.Headers ?? new List<HeaderConfig>();
			_evalContext.setProperty(RowRule.HeadersProperty, headers.Select(h => h.Name).ToList());
			context = row;
			refreshNeeded = true;
			Reload(true, false);
			return true;
		}

		/// <summary>
		/// Receives the message TinyMessenger publishes when a data source update starts.
		/// </summary>
		private void HandleDataSourceUpdateStarting(DSUpdateStartMessage message)
		{
			if (message.Source == this || IsDataSource(message.Source, dataSource))
				HandleDataSourceUpdating();
		}

		/// <summary>
		/// Receives the matching message when that data source update ends.
		/// </summary>
		private void HandleDataSourceUpdateFinished(DSUpdateEndMessage message)
		{
			if (message.Source == this || IsDataSource(message.Source, dataSource))
			{
				SetBusy(false, null);
				HandleRowDataSourceChanged();
			}
		}
	}
}
