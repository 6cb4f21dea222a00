using System;
using Xamarin.Forms;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.UI;
using Synotec.Mobile.Models;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common;
using TinyMessenger;
using System.Threading.Tasks;

namespace Synotec.Mobile.Presenters
{
    public abstract class ScreenPresenterBase<M, V> : PagePresenterBase<M, V>, IScreenPresenter
        where M : Screen, new()
        where V : VPage
    {
        #region Members
        protected ScreenDesignButton _navLeft0;
        protected ScreenDesignButton _navRight0;
        protected ScreenDesignButton _navRight1;

        protected TorriTia.Core.Model.Condition.EvaluationContext _evalContext;

        protected DateTime _lastRefresh;

        /// <summary>
        /// The text a designer gives a button to leave it unset.
        /// </summary>
        protected const string DesignNoneText = "(none)";

        /// <summary>
        /// The signed-in user.
        /// </summary>
        protected AppUser ActiveUser
        {
            get { return AppConfig.User; }
        }

        protected abstract ScreenDesignControlBase GetNavBarDesign();


        #endregion

        #region Methods
        /// <summary>
        /// Initialises the model.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        protected override void InitialiseModel(object[] parameters)
        {
            // Navigation opens a screen with its id first (then the key value it is opened for).
            if (parameters != null && parameters.Length > 0 && parameters[0] is Guid)
                Model = Screen.Get<M>((Guid)parameters[0]);
        }

        /// <summary>
        /// Reload the specified screen
        /// This method can only be called from a background thread
        /// </summary>
        /// <param name="callerIsBackground">This method is called from a background thread</param>
        /// <param name="force">Force a reload</param>
        /// <returns></returns>
        public virtual bool Reload(bool callerIsBackground, bool force)
        {
            return true;
        }

        /// <summary>
        /// Called when the view is resuming use
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

        }

        #region Nav Bar
        protected override void SetNavBar()
        {
            // The design's title bar buttons (left, right, second right) go on the nav bar, each
            // tap reaching NavBtnTapped with its index; an unset button leaves its place empty.
            var design = GetNavBarDesign();
            _navLeft0 = design?.LeftBtn0;
            _navRight0 = design?.RightBtn0;
            _navRight1 = design?.RightBtn1;
            _navButtons = 0;
            if (NavBar != null)
                foreach (var btn in new[] { _navLeft0, _navRight0, _navRight1 })
                {
                    if (btn != null && CanDisplayButton(btn) && !String.IsNullOrEmpty(btn.Title?.Text) && btn.Title.Text != DesignNoneText)
                        AddNavBarButton(btn.Icon, btn.Title.Text);
                    else
                        _navButtons++;
                }
            // The start screen (the icon board when the user has none) leads to the settings.
            if (NavBar == null || ActiveUser == null || !(IsStartScreen || ActiveUser.StartScreenKey == Guid.Empty && this is IconBoardPR))
                return;
            NavBar.RightBtn0.Text = AppStrings.Current?.Settings;
            NavBar.RightBtn0.Visible = true;
            NavBar.RightBtn0.Tapped = e => AppConfig.Navigation.Navigate(AppView.Settings, new object[0]);
        }

        #endregion

        #region Properties
        /// <summary>
        /// The key for this screen
        /// </summary>
        public Guid ScreenKey
        {
            get
            {
                return Model.ScreenKey;
            }
        }

        /// <summary>
        /// Is this the starting screen in the users app
        /// </summary>
        public bool IsStartScreen
        {
            get
            {
                // This is true only when the active user's configured start screen key equals this
                // screen's model key.
                return ActiveUser.StartScreenKey == Model.ScreenKey;
            }
        }

        /// <summary>
        /// Controls whether the title logo or screen title is displayed
        /// </summary>
        public virtual bool TitleLogoEnabled
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// nav bar buttons pages
        /// </summary>
        /// <param name="btnIndex"></param>
        protected override void NavBtnTapped(int btnIndex)
        {
            // The button lookup and the interaction run on a background task, so the tap handler
            // returns immediately.
            System.Threading.Tasks.Task.Run(() =>
            {
                ScreenDesignButton btn = null;

                // Index 0 is the left button, and 1 and 2 are the right buttons. Any other index
                // leaves btn null, and RunInteraction reads btn.Title without a null check.
                switch (btnIndex)
                {
                    case 0:
                        btn = _navLeft0;
                        break;
                    case 1:
                        btn = _navRight0;
                        break;
                    case 2:
                        btn = _navRight1;
                        break;
                }


                // the interaction shows its screen from the UI thread
                ScreenRun(() => RunInteraction(btn));
                
            });
        }

        protected void RunInteraction(ScreenDesignButton btn, Action<string> result = null)
        {

            // A button with empty text, or with the DesignNoneText placeholder, counts as unset
            // and does nothing.
            if (String.IsNullOrEmpty(btn.Title?.Text) || btn.Title.Text == DesignNoneText)
                return;

            // The interaction is the button's own. A null Model or no interaction ends the call
            // silently.
            var interaction = Model == null ? null : btn.Interaction;

            if (interaction == null)
                return;

            // The button text is passed as both the value and the title of the interaction.
            RunInteraction(interaction, btn.Title.Text, btn.Title.Text, result);
        }

        protected void RunInteraction(ScreenDesignInteraction interaction, string value, string title, Action<string> result = null)
        {
            // A prepared interaction of null was consumed by the screen itself.
            var prepared = PrepareInteraction(interaction, value);
            if (prepared != null)
                AppConfig.Navigation.NavigateInteractionAsync(prepared, title, result ?? (flag => { }));
        }

        /// <summary>
        /// Prepares the interaction.
        /// </summary>
        /// <param name="interaction">Interaction.</param>
        /// <param name="value">Value.</param>
        protected virtual ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value)
        {
            // Unchanged by default; screens that bind a row's value override this.
            return interaction;
        }

        /// <summary>
        /// Whether a hub message's source is the screen's data source (the same id).
        /// </summary>
        protected static bool IsDataSource(object source, DataSource dataSource)
        {
            var ds = source as DataSource;
            return ds != null && dataSource != null && ds.Id == dataSource.Id;
        }

        protected virtual bool EvalBoolean(string formula)
        {
            bool result = false;


            return result;
        }

        protected bool CanDisplayButton(ScreenDesignButton btn)
        {


            return true;
        }

        void WriteMessage(string message)
        {

        }
        #endregion





    }

}
