using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Timers;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model.Condition;
using Xamarin.Forms;

namespace Synotec.Mobile.Presenters
{
    public class MappingPR : ScreenPresenterBase<Models.MappingScreen, MappingVPage>
    {
        TinyMessenger.TinyMessageSubscriptionToken _dataSourceUpdateStart;
        TinyMessenger.TinyMessageSubscriptionToken _dataSourceUpdateEnd;
        TinyMessenger.TinyMessageSubscriptionToken _filterChange;

        Timer _searchTimer;
        List<RowFormula> _formulas;
        RowFormula _designFormulas;
        RowData _rowDataForTitleAndColors;
        bool _pinHtmlSupport;
        bool _pinDesignBad;
        GeoMapType _mapTypeEnum;
        bool _hideTabsWhenSearching;

        public bool IsUserInteracting { get; set; } = true;
        public MappingDesignControl PinControl { get; set; }
        public object PreviousMapLocationData { get; set; }


        protected override void InitialiseModel(object[] parameters)
        {
            
        }

        protected override void InitialisePage()
        {
        }

        protected override ScreenDesignControlBase GetNavBarDesign()
        {

            return null;
        }

        public override bool Reload(bool callerIsBackground, bool force)
        {

            return true;
        }

        public void Load()
        {

        }

        List<RowFormula> CreateFormulas()
        {
            List<RowFormula> formulae = null;

            return formulae;
        }


        private void LoadFilters()
        {

        }

        public void SetupItems()
        {

        }



        void SetupPins(List<RowData> rows)
        {

        }

        public VMapAnnotation CreateAnnotation(RowData row)
        {

            return null;
        }


        #region Methods
        /// <summary>
        /// Prepares the interaction.
        /// </summary>
        /// <param name="interaction">Interaction.</param>
        /// <param name="value">Value.</param>
        protected override ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value)
        {
            // A null interaction stays null. Any other interaction is returned unchanged.
            if (interaction == null)
                return null;


            return interaction;
        }


        /// <summary>
        /// Called when the view is resuming use
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
        }
        #endregion

        public DataSource DataSource
        {
            get; set;
        }

        public bool IsLoaded { get; set; }


        public string StartAtKey { get; private set; }

        public MappingDesignControl FilterBar { get; private set; }

        public string SearchHint(VTextBox v)
        {

            return null;
        }

        void SearchTimerElapsed(object sender, ElapsedEventArgs e)
        {

        }

        void ApplySearch()
        {

        }

        public int TitleColumnIndex
        {
            get; private set;
        }

        public int SubtitleColumnIndex
        {
            get; private set;
        }

        public int CoordColumnIndex
        {
            get; private set;
        }

        public int PinColorColumnIndex
        {
            get; private set;
        }

        int _detailsColumnIndex;

        public ScreenDesignFontStyle TitleStyle { get; private set; }
        public ScreenDesignFontStyle SubtitleStyle { get; private set; }
        public ScreenDesignFontStyle PinStyle { get; private set; }

        public List<RowData> FilteredRows { get; private set; }

        public void HandlePopupTapped(VMapView v)
        {


        }

        void CalculateStringsToApplyFormulaOn()
        {
        }

        /// <summary>
        /// Tears down the messenger subscriptions and the search timer before the base release
        /// runs. Stale data-source, filter or search callbacks then cannot reach this screen after
        /// it has been released.
        /// </summary>
        public override void Release()
        {
            MessengerService.Unsubscribe(_dataSourceUpdateStart);
            MessengerService.Unsubscribe(_dataSourceUpdateEnd);
            MessengerService.Unsubscribe(_filterChange);

            if (_searchTimer != null)
            {
                // The handler is detached before the timer is stopped and disposed, so later ticks
                // cannot call SearchTimerElapsed.
                _searchTimer.Elapsed -= SearchTimerElapsed;
                _searchTimer.Stop();
                _searchTimer.Dispose();
                // Clearing the field makes a second Release skip this block instead of disposing
                // the timer twice.
                _searchTimer = null;
            }

            base.Release();
        }

        #region Messages
        private void DataSourceUpdateStart(DSUpdateStartMessage obj)
        {
            ShowProgressBar();
        }

        private void DataSourceUpdateEnd(DSUpdateEndMessage obj)
        {
            // The rebuild runs on a background task so the messenger callback returns at once.
            // InitialiseData and Load therefore run off the UI thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // Update-end messages reach every subscribed screen. Only the screen whose ID
                    // equals the message's PageId rebuilds its data.
                    if (ID == obj.PageId)
                    {

                        // The screen is marked as not loaded before its data is rebuilt and
                        // reloaded.
                        IsLoaded = false;
                        InitialiseData(false);


                        Load();
                    }
                }
                catch (Exception e)
                {

                    // Exceptions thrown inside Task.Run are not seen by the caller. They are
                    // logged here and rebroadcast, wrapped with ScreenBeingBuiltMessage, as an
                    // ExceptionMessage.
                    WriteToGenericErrorLog(e as Exception, "DSUpdate");

                    MessengerService.Broadcast(new Mobile.Models.ExceptionMessage { ExceptionData = new Exception(ScreenBeingBuiltMessage, e) });
                }
                finally
                {
                    // This runs on success, on failure and when the PageId does not match. The
                    // progress bar shown by DataSourceUpdateStart is always hidden again.
                    HideProgressBar();
                }
            });
        }

        private void FilterChange(FilterState a)
        {
            MessagingCenter.Send(Mobile.Models.Message.EventLog, "FilterChange", " - Screen Id: " + ID);
            PrintMessage("Screen Id: " + ID);

            // The filter counts as in use whenever any option is deselected. When everything is
            // selected, the screen is treated as unfiltered.
            IsUsingFilter = !a.IsAllSelected;

            // Reloading runs on a background task so the filter-change callback does not block.
            System.Threading.Tasks.Task.Run(() =>
            {
                Load();
            });
        }
        #endregion

        void SearchText_Completed(VTextBox obj)
        {


        }

        bool SearchText_Focused(VVisualElement arg)
        {


            return true;
        }


        void Entry_Unfocused(VVisualElement v)
        {

        }

        void HandleMapPinTapped(VMapView v)
        {

            // DataItem must be a VMapAnnotation with a Row. The cast gives null for any other
            // value, and reading Row then throws. The selected row's ID is broadcast as the chosen
            // assignment.
            MessengerService.Broadcast(Synotec.Common.ServiceModel.Merapi.Message.INFORM_ASSIGNMENT_SELECTED, (v.DataItem as VMapAnnotation).Row.ID);
        }

        void RefreshPins()
        {

        }

        void OpenContextOptions(object obj)
        {

        }

        void GetCurrentLocationOfOtherUser()
        {

        }

        void UpdateUserLocation()
        {

        }
    }
}
