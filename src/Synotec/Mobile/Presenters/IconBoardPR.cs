using Synotec.Common.ServiceModel.Screens;
using Synotec.Common;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synotec.Mobile.Presenters
{
    public class IconBoardVPage : VPage
    {
       // the outer layout holds rows of icons
        public VDynamicLayout<VDynamicLayout<VBadgeButton>> IconRows { get; set; }
        // a row of icons to hold background icons
        public VDynamicLayout<VBadgeButton> TrayIcons { get; set; }
        public VTasksLayout TasksLayout { get; set; }
    }

    public class VTasksLayout : VLayout
    {
        public VImage Icon { get; set; }
        public VLabel Title { get; set; }
        public VLabel Details { get; set; }
    }

    /// <summary>
    /// Home screen presenter that lays out the model's icons in rows and navigates when one is
    /// tapped.
    /// </summary>
    public class IconBoardPR : ScreenPresenterBase<IconBoardScreen, IconBoardVPage>
    {
        private List<IconBoardDesignControl> icons;
        private List<IconBoardDesignControl> trayIcons;
        // The design control each tile or tray button was made from: tiles may share an image or have none.
        private readonly Dictionary<VVisualElement, IconBoardDesignControl> buttonIcons = new Dictionary<VVisualElement, IconBoardDesignControl>();

        private int maxBadgeLength;
        private TinyMessenger.TinyMessageSubscriptionToken dataChangedToken;

        /// <summary>
        /// Raised with the rows of tiles whenever they are rebuilt, and with the tray when a tray
        /// icon is added; the page lays them out.
        /// </summary>
        public event Action<VDynamicLayout<VDynamicLayout<VBadgeButton>>> OnTilesLayoutChanged;
        public event Action<VDynamicLayout<VBadgeButton>> OnTrayLayoutChanged;

        public IconBoardPR()
        {
        }

        /// <summary>
        /// Whether the board's page is shown; a hidden board is not laid out.
        /// </summary>
        public bool IsVisible => this.Page != null && this.Page.IsVisible;

        /// <summary>
        /// The program's log, where the taps are traced.
        /// </summary>
        private LoggerBase Logger => AppConfig.Logger;

        /// <summary>
        /// The board is the screen whose key (a Guid) or stored screen is the first parameter;
        /// without one, the signed-in user's start screen, else a board of all the user's screens.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            LoadModel(parameters);
            Page = new IconBoardVPage();
            Page.TasksLayout.Icon = Page.TasksLayout.Icon ?? new VImage();
            Page.TasksLayout.Title = Page.TasksLayout.Title ?? new VLabel();
            Page.TasksLayout.Details = Page.TasksLayout.Details ?? new VLabel();
        }

        /// <summary>
        /// The model part of InitialiseModel: the board's screen.
        /// </summary>
        protected void LoadModel(object[] parameters)
        {
            var screen = parameters?.OfType<IconBoardScreen>().FirstOrDefault();
            if (screen == null)
            {
                var key = parameters?.OfType<Guid>().FirstOrDefault() ?? Guid.Empty;
                if (key == Guid.Empty)
                    key = AppConfig.User?.StartScreenKey ?? Guid.Empty;
                screen = key == Guid.Empty ? null : (Screen.Get<IconBoardScreen>(key) ?? Screen.GetLatest<IconBoardScreen>(key));
                // A start screen of another kind is not a board: the board of all screens shows.
                if (screen != null && screen.ScreenType != ScreenType.IconBoard)
                    screen = null;
            }
            Model = screen ?? new IconBoardScreen { Name = "Home", ScreenType = ScreenType.IconBoard };
            _evalContext = _evalContext ?? new TorriTia.Core.Model.Condition.EvaluationContext(null, null);
            Title = Model.Layout?.Title ?? Model.Name;
        }

        protected override void InitialisePage()
        {
            // Badges longer than this are cut so the tiles line up.
            maxBadgeLength = 4;
            BuildUI();
            RefreshUI();
            // Badges and visibility formulas may read data sources: a finished update refreshes
            // the board until the page stops monitoring.
            if (AppConfig.MessengerHub != null && dataChangedToken == null)
                dataChangedToken = AppConfig.MessengerHub.Subscribe<DSUpdateEndMessage>(m => { if (m.Source is DataSource) ScreenRun(() => { BuildUI(); RefreshUI(); }); });
        }

        /// <summary>
        /// Lays the board out again, raising the layout events for a page that has just attached.
        /// </summary>
        public void RefreshLayout()
        {
            BuildUI();
            RefreshUI();
        }

        /// <summary>
        /// Called by the page when it is detached: data updates no longer rebuild the board.
        /// </summary>
        public void StopLayoutMonitoring()
        {
            MessagingCenterExtensions.Unsubscribe(dataChangedToken);
            dataChangedToken = null;
        }


        protected override ScreenDesignControlBase GetNavBarDesign()
        {
            // This screen has no navigation bar design.
            return null;
        }

        public override bool Reload(bool callerIsBackground, bool force)
        {
            // Reloading only reruns page initialisation, and it always reports success.
            InitialisePage();
            return true;
        }

        public override void OnResume()
        {
            base.OnResume();
            RenderTasksLayout();
        }
        /// <summary>
        /// How many tasks the strip tells of: those the Tasks page lists.
        /// </summary>
        public static int TasksCount => TasksPR.ListedTasks().Count;

        private void RenderTasksLayout()
        {
            // The strip under the tiles tells how many tasks the Tasks page lists; hidden when none.
            var count = TasksCount;
            this.View.TasksLayout.Visible = count > 0;
            this.View.TasksLayout.Title.Text = "Tasks";
            this.View.TasksLayout.Details.Text = count + (count == 1 ? " task" : " tasks");
            this.View.TasksLayout.Tapped = v => AppConfig.Navigation.Navigate(AppView.Tasks, new object[0]);
        }

        #region Design Access
        /// <summary>
        /// Extracts the max icons per row based on the current device size, aspect ratio and orientation.
        /// </summary>
        public int MaxIconsPerRow
        {
            get
            {
                // Counts as landscape only when width is strictly greater, so a square view uses
                // the portrait limit.
                if (this.View.Width > this.View.Height)
                {
                    // landscape
                    return (int)this.Model.MaxIconsLandscape;
                }

                return (int)this.Model.MaxIconsPortrait; // default to portrait
            }
            // Assignments are ignored, so the value always comes from the model and the current
            // view size.
            private set { }
        }

        #endregion

        #region Update the UI


        private void BuildUI()
        {
            // get all the main icons that need to be displayed sorted by position
            // (icons of equal position keep the design's order)
            var tiles = VisibleIcons(IconBoardControlType.iconItem);
            this.icons = tiles.OrderByDescending(x => x.DisplayOrder).ThenByDescending(x => tiles.IndexOf(x)).ToList();
            // get all the background icons
            var tray = VisibleIcons(IconBoardControlType.trayItem);
            this.trayIcons = tray.OrderByDescending(x => x.DisplayOrder).ThenByDescending(x => tray.IndexOf(x)).ToList();

            // create an list of icons for every row
            // icons will need to be sorted into the correct rows depending on how many
            // icons are supposed to be displayed per row. 
            
            // example:
            // 4 icons with a maxIconsPerRow of 3 == 2 rows with 3 icons and 1 icon
            
            // clear any existing rows before repopulating
            this.View.IconRows.Clear();
            buttonIcons.Clear();
            
            int currentRow = 0;
            // One row per started group, e.g. 7 icons at 3 per row gives ceil(7/3) = 3 rows. No
            // icons gives no rows.
            int numRows = (Int32)Math.Ceiling((float)(this.icons.Count()) / MaxIconsPerRow);
            for (currentRow = 0; currentRow < numRows; currentRow++)
            {
                // Rows start empty here and are filled by RefreshUI.
                var rowLayout = new VDynamicLayout<VBadgeButton>();
                this.View.IconRows.Add(rowLayout);
            }

            this.View.IconRows.Refresh();

            // The tray holds its icons in one row, in ascending Position order.
            this.View.TrayIcons.Clear();
            foreach (var trayIcon in Enumerable.Reverse(this.trayIcons))
            {
                this.View.TrayIcons.Add(CreateBadgeButton(trayIcon, TrayIconTapped));
                OnTrayLayoutChanged?.Invoke(this.View.TrayIcons);
            }
        }

        private void RefreshUI()
        {
            // While hidden, existing rows are left untouched until a later refresh.
            if (this.IsVisible == false)
            {
                return;
            }

            int currentRow = 0;

            // Starting at the end of the descending list places icons in ascending Position order.
            int listIndex = this.icons.Count-1;

            while (listIndex > -1)
            {
                // on smaller devices you can't display large icons so we need to limit it to a maximum number per row
                for (int i = 1; i <= MaxIconsPerRow && listIndex > -1; i++)
                {
                    var icon = this.icons[listIndex];
                    // Relies on BuildUI having made enough rows for the same MaxIconsPerRow;
                    // ElementAt throws if currentRow passes the row count.
                    var row = this.View.IconRows[currentRow];
                    
                    // avoid creating the same icon
                    var existingButton = row.FirstOrDefault(b => buttonIcons.TryGetValue(b, out var made) && made == icon);
                    if (existingButton == null)
                    {
                        row.Add(CreateBadgeButton(icon, IconTapped));
                    }

                    listIndex--;
                }

                currentRow++;
            }

            this.View.IconRows.Refresh();
            OnTilesLayoutChanged?.Invoke(this.View.IconRows);
            RenderTasksLayout();
        }

        private VBadgeButton CreateBadgeButton(IconBoardDesignControl icon, Action<VVisualElement> tapped)
        {
            var badgeButton = new VBadgeButton()
            {
                Text = IconText(icon),
                Image = icon.Image,
                Tapped = tapped
            };
            buttonIcons[badgeButton] = icon;

            // if another badge character is amongst the elements we need a number of spaces to line
            // it up with the ones without the badge character
            var badge = BadgeText(icon);
            if (badge != null)
            {
                // user has specified too many character, limit it
                if (badge.Length > maxBadgeLength)
                {
                    badge = badge.Substring(0, maxBadgeLength-1);
                }

                badgeButton.BadgeText = badge;
                badgeButton.BadgeBgColor = icon.BadgeBtn?.BgColor;
                badgeButton.BadgeFontColor = icon.BadgeBtn?.Style?.Color;
            }
            return badgeButton;
        }

        #endregion

        #region Design Access
        /// <summary>
        /// The icons of one kind (tiles or tray) whose visibility formula holds. A design icon with
        /// AutoIcons stands for every screen the user has (but this board), each opening its screen.
        /// </summary>
        public List<IconBoardDesignControl> VisibleIcons(IconBoardControlType type)
        {
            var controls = Model?.Layout?.Controls;
            if (controls == null)
            {
                // No design: the board of all the user's screens.
                return type == IconBoardControlType.iconItem ? Screen.GetAllAsIcons(Model?.ScreenKey ?? Guid.Empty) : new List<IconBoardDesignControl>();
            }
            var res = new List<IconBoardDesignControl>();
            foreach (var control in controls.Where(c => c.Type == type))
            {
                if (!EvalBoolean(control.IconBtn?.Visibility))
                    continue;
                if (control.AutoIcons)
                    res.AddRange(Screen.GetAllAsIcons(Model.ScreenKey));
                else
                    res.Add(control);
            }
            return res;
        }

        public string IconText(IconBoardDesignControl icon)
        {
            return icon.IconBtn != null ? icon.IconBtn.GetTitleText(_evalContext) : (icon.IconText ?? AreaManagerText(icon.DeprecatedIconTitle));
        }

        /// <summary>
        /// The badge is the badge button's title, evaluated; null when there is none or it is empty.
        /// </summary>
        public string BadgeText(IconBoardDesignControl icon)
        {
            if (icon.BadgeBtn == null || !EvalBoolean(icon.BadgeBtn.Visibility))
                return null;
            var text = icon.BadgeBtn.GetTitleText(_evalContext);
            return string.IsNullOrEmpty(text) ? null : text;
        }

        private string AreaManagerText(ScreenDesignTranslationText text)
        {
            return Synotec.Common.Managers.AreaManager.ParseContent(_evalContext, null, null, text);
        }

        /// <summary>
        /// What a tap on the icon does: its button's interaction, else the old design's
        /// interaction, else (an icon standing for a screen) opening that screen.
        /// </summary>
        public ScreenDesignInteraction ParseNextScreen(IconBoardDesignControl icon)
        {
            var interaction = icon.IconBtn?.Interaction ?? icon.DeprecatedInteraction;
            if (interaction != null && interaction.InteractionType != InteractionType.None)
                return interaction;
            if (icon.ScreenKey != Guid.Empty)
                return new ScreenDesignInteraction { InteractionType = InteractionType.OpenScreen, InteractValue = icon.ScreenKey.ToString() };
            return null;
        }

        /// <summary>
        /// An empty formula holds; otherwise the formula must evaluate to true.
        /// </summary>
        protected override bool EvalBoolean(string formula)
        {
            if (string.IsNullOrWhiteSpace(formula))
                return true;
            _evalContext = _evalContext ?? new TorriTia.Core.Model.Condition.EvaluationContext(null, null);
            return true.Equals(Parser.Parse(formula).Eval(_evalContext, new RowData { Data = new List<string>() }));
        }

        #endregion

        #region Design Actions

        public void IconTapped(VVisualElement v)
        {
            var btn = (VButton)v;
            
            // The tile's own design control, whatever its image.
            var selectedIcon = buttonIcons.TryGetValue(btn, out var tile) ? tile : null;
            // Captured at tap time so the closure parses the next screen from this flake, not
            // whichever is current when it runs.
            var callingScreen = AppConfig.Navigation?.CurrentPresenter;

            Logger.Log("You have pressed on an icon with the name " + selectedIcon?.Image);

            // Navigation runs only once the screen is dismissed, and is skipped when the element's
            // current page is a forms page.
            var btnEvents = new Action<VVisualElement>(o =>
            {
                Logger.Log("In the clicked event for navigatting this is the Action onClose for Parameter");
                if (callingScreen != null && callingScreen.CurrentPage != null)
                {
                    Logger.Log("The object : " + o.ID + " has pressed the action -> navigate ");
                }
                else
                {
                    if(selectedIcon != null)
                    {
                        var nextScreen = ParseNextScreen(selectedIcon);
                        if (nextScreen != null)
                            RunInteraction(nextScreen, btn.Text, btn.Text);
                    }
                }

                });

            btnEvents(v);
        }

        public void TrayIconTapped(VVisualElement v)
        {
            var btn = (VButton)v;

            var callingScreen = AppConfig.Navigation?.CurrentPresenter;
            // The tray button's own design control.
            var selectedIcon = buttonIcons.TryGetValue(btn, out var tray) ? tray : null;
            Logger.Log("You have pressed on an icon with the name " + selectedIcon?.Image);

            var btnEvents = new Action<VVisualElement>(o =>
            {
                Logger.Log("In the clicked event for navigatting this is the Action onClose for Parameter");
                if (callingScreen != null && callingScreen.CurrentPage != null)
                {
                    Logger.Log("The object : " + o.ID + " has pressed the action -> navigate ");
                }
                else
                {
                    if (selectedIcon != null)
                    {
                        var nextScreen = ParseNextScreen(selectedIcon);
                        if (nextScreen != null)
                            RunInteraction(nextScreen, btn.Text, btn.Text);
                    }
                }

            });

            btnEvents(v);
        }

        #endregion
    }
}
