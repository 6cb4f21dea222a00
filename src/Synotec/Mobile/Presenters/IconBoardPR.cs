using Synotec.Common.Localisation;
using Synotec.Common.ServiceModel.Screens;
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

        private int maxBadgeLength;

        public IconBoardPR()
        {
        }

        protected override void InitialiseModel(object[] parameters)
        {
        }

        protected override void InitialisePage()
        {
            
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
        }
        private void RenderTasksLayout()
        {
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
            this.icons = this.Model.Icons.Where(p => p.ParentParameterName == "" || p.ParentParameterName == null ).OrderByDescending(x => x.Position).ToList();
            // get all the background icons
            this.trayIcons = this.Model.Icons.Where(p => p.ParentParameterName == "tray" ).OrderByDescending(x => x.Position).ToList();

            // create an list of icons for every row
            // icons will need to be sorted into the correct rows depending on how many
            // icons are supposed to be displayed per row. 
            
            // example:
            // 4 icons with a maxIconsPerRow of 3 == 2 rows with 3 icons and 1 icon
            
            // clear any existing rows before repopulating
            this.View.IconRows.Clear();
            
            int currentRow = 0;
            // One row per started group, e.g. 7 icons at 3 per row gives ceil(7/3) = 3 rows. No
            // icons gives no rows.
            int numRows = (Int32)Math.Ceiling((float)(this.icons.Count()) / MaxIconsPerRow);
            for (currentRow = 0; currentRow < numRows; currentRow++)
            {
                // Rows start empty here and are filled by RefreshUI.
                var rowLayout = new VDynamicLayout<VBadgeButton>(new VLayout() {});
                this.View.IconRows.Add(rowLayout);
            }

            this.View.IconRows.Refresh();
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
                    var row = this.View.IconRows.ElementAt(currentRow).Value;
                    
                    // avoid creating the same icon
                    var existingButton = (VBadgeButton)row.FindChild(icon.Image);
                    if (existingButton == null)
                    {
                        var badgeButton = new VBadgeButton()
                        {
                            Text = icon.Text,
                            Image = icon.Image,
                            IconPosition = icon.ImagePosition ?? Synotec.Common.ServiceModel.Screens.ButtonPosition.Top,
                            Tapped = IconTapped
                        };

                        row.Add(badgeButton);

                        // if another badge character is amongst the elements we need a number of spaces to line
                        // it up with the ones without the badge character
                        if (icon.Badge != null)
                        {
                            // user has specified too many character, limit it
                            if (icon.Badge.Length > maxBadgeLength)
                            {
                                icon.Badge = icon.Badge.Substring(0, maxBadgeLength-1);
                            }

                            badgeButton.SetBadge(icon.Badge, icon.BadgeBackground, icon.BadgeForeground);
                        }
                    }

                    listIndex--;
                }

                currentRow++;
            }

            this.View.IconRows.Refresh();
            RenderTasksLayout();
        }

        #endregion

        #region Design Actions

        public void IconTapped(VVisualElement v)
        {
            var btn = (VButton)v;
            
            // Matches by image; if images repeat, the last match in the descending list, the
            // lowest Position, wins.
            var selectedIcon = this.icons.LastOrDefault( p => p.Image == btn.Image);
            // Captured at tap time so the closure parses the next screen from this flake, not
            // whichever is current when it runs.
            var callingScreen = App.FlakesManager.CurrentFlake;

            Logger.Log("You have pressed on an icon with the name " + selectedIcon.Image);

            // Navigation runs only once the screen is dismissed, and is skipped when the element's
            // current page is a forms page.
            var btnEvents = new Action<VVisualElement>(o =>
            {
                Logger.Log("In the clicked event for navigatting this is the Action onClose for Parameter");
                if (Navigator.IsFormsPage(o.CurrentPage))
                {
                    Logger.Log("The object : " + o.ID + " has pressed the action -> navigate ");
                }
                else
                {
                    if(selectedIcon != null)
                    {
                        var nextScreen = selectedIcon.ParseNextScreen(callingScreen);
                        this.Navigator.PreloadThenNavigateTo(nextScreen);
                    }
                }

                });

            this.Model.OnScreenDismiss(Screen.OnClosedAction.Navigate, btnEvents);
        }

        public void TrayIconTapped(VVisualElement v)
        {
            var btn = (VButton)v;

            var callingScreen = App.FlakesManager.CurrentFlake;
            // This searches all model icons, not just the tray list.
            var selectedIcon = this.Model.Icons.LastOrDefault(p => p.Image == btn.Image);
            Logger.Log("You have pressed on an icon with the name " + selectedIcon.Image);

            var btnEvents = new Action<VVisualElement>(o =>
            {
                Logger.Log("In the clicked event for navigatting this is the Action onClose for Parameter");
                if (Navigator.IsFormsPage(o.CurrentPage))
                {
                    Logger.Log("The object : " + o.ID + " has pressed the action -> navigate ");
                }
                else
                {
                    if (selectedIcon != null)
                    {
                        var nextScreen = selectedIcon.ParseNextScreen(callingScreen);
                        this.Navigator.PreloadThenNavigateTo(nextScreen);
                    }
                }

            });

            this.Model.OnScreenDismiss(Screen.OnClosedAction.Navigate, btnEvents);
        }

        #endregion
    }
}
