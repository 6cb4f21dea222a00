using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model.Condition;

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
        /// <summary>
        /// The values of the pin's row opened last (a form an interaction opens takes them), until
        /// the screen shows again.
        /// </summary>
        public override object Data => _rowDataForTitleAndColors == null ? null : DataSource?.GetRowValues(_rowDataForTitleAndColors);
        bool _pinHtmlSupport;
        bool _pinDesignBad;
        GeoMapType _mapTypeEnum;
        bool _hideTabsWhenSearching;

        public bool IsUserInteracting { get; set; } = true;
        public MappingDesignControl PinControl { get; set; }
        public object PreviousMapLocationData { get; set; }

        /// <summary>
        /// Raised when the markers change; the page draws them.
        /// </summary>
        public event Action<VDynamicLayout<VMapAnnotation>> OnPinsChanged;

        /// <summary>
        /// Set while a filter other than "everything" applies.
        /// </summary>
        public bool IsUsingFilter { get; set; }

        /// <summary>
        /// The search typed in the search box.
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// Parameters, in any order: the mapping screen (or its id or key) and the data source to
        /// show when the design names none.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            parameters = parameters ?? new object[0];
            var screen = ScreenParameters.ScreenFrom<MappingScreen>(parameters);
            Model = screen ?? new MappingScreen { ScreenType = ScreenType.Mapping };
            var layout = Model.Layout;
            PinControl = layout?.GetPin();
            FilterBar = layout?.GetFilterBar();
            DataSource = parameters.OfType<DataSource>().FirstOrDefault();
            if (screen != null)
            {
                var dsName = PinControl?.DataSource ?? FilterBar?.DataSource;
                DataSource = ScreenParameters.DataSourceNamed(dsName)
                    ?? Model.DataSourceIds.Select(DataSource.Get).FirstOrDefault(d => d != null) ?? DataSource;
            }
            InitialiseData(true);
            Title = layout?.Title ?? Model.Name ?? DataSource?.Name;
            Page = new MappingVPage();
        }

        /// <summary>
        /// The columns of a pin (coordinate, title, subtitle, colour) and their styles, from the
        /// pin design, else from the data source's display positions.
        /// </summary>
        void InitialiseData(bool first)
        {
            if (!first && DataSource != null)
                DataSource = DataSource.Get(DataSource.Id) ?? DataSource;
            var ds = DataSource;
            Func<int?, RowDisplayPosition, int> col = (bind, at) => bind ?? (ds == null ? -1 : ds.GetHeaderIndexForDisplayAt(at));
            CoordColumnIndex = PinControl?.CoordBind ?? (ds?.Headers == null ? -1 : ds.Headers.FindIndex(h => h.DataType == ItemDataType.GeoCoordinate || h.DataType == ItemDataType.Geo));
            TitleColumnIndex = col(PinControl?.TitleBind, RowDisplayPosition.Title);
            SubtitleColumnIndex = col(PinControl?.SubtitleBind, RowDisplayPosition.SubLeft);
            PinColorColumnIndex = PinControl?.PinColorBind ?? -1;
            _detailsColumnIndex = col(null, RowDisplayPosition.SubRight);
            TitleStyle = PinControl?.TitleStyle;
            SubtitleStyle = PinControl?.SubtitleStyle;
            PinStyle = PinControl?.ClusterStyle;
            _mapTypeEnum = PinControl?.MapType ?? default(GeoMapType);
            _pinDesignBad = CoordColumnIndex < 0;
        }

        protected override void InitialisePage()
        {
            Page.Map.MapType = _mapTypeEnum;
            Page.Map.ShowUserLocation = PinControl?.ShowUser == true;
            Page.Map.SelectionChanged = HandleMapPinTapped;
            Page.Map.PopupTapped = HandlePopupTapped;
            Page.SearchBox.Visible = FilterBar == null || FilterBar.ShowSearch != false;
            Page.SearchBox.TextChanged = v => { SearchText = v.Text; RestartSearchTimer(); };
            Page.SearchBox.EditEnded = () => SearchText_Completed(Page.SearchBox);
            Page.FilterBtn.Visible = FilterBar?.AllowFilter == true;
            Page.FilterBtn.Tapped = OpenContextOptions;
            Page.MoreInfo.Visible = false;
            if (AppConfig.MessengerHub != null)
            {
                _dataSourceUpdateStart = AppConfig.MessengerHub.Subscribe<DSUpdateStartMessage>(DataSourceUpdateStart);
                _dataSourceUpdateEnd = AppConfig.MessengerHub.Subscribe<DSUpdateEndMessage>(DataSourceUpdateEnd);
                _filterChange = AppConfig.MessengerHub.Subscribe<FilterState>(FilterChange);
            }
            Load();
        }

        protected override ScreenDesignControlBase GetNavBarDesign()
        {

            return Model?.Layout?.GetTitleBar();
        }

        public override bool Reload(bool callerIsBackground, bool force)
        {
            if (!force && IsLoaded)
                return true;
            if (callerIsBackground)
                ScreenRun(Load);
            else
                Load();
            return true;
        }

        /// <summary>
        /// Applies the filters and the search to the data source's rows and shows their pins.
        /// </summary>
        public void Load()
        {
            LoadFilters();
            SetupItems();
            IsLoaded = true;
        }

        /// <summary>
        /// The filters kept with the data source, else the design's default filter (which also
        /// goes first when the design overrides the kept ones); read on the first load, then the
        /// user's filter stands.
        /// </summary>
        List<RowFormula> CreateFormulas()
        {
            List<RowFormula> formulae = DataSource?.ReadFilters() ?? new List<RowFormula>();
            if ((formulae.Count == 0 || FilterBar?.OverrideDefaultFilter == true) && !string.IsNullOrEmpty(FilterBar?.DefaultFilter))
            {
                try { formulae = ServiceStackCommon.Deserialize<List<RowFormula>>(FilterBar.DefaultFilter) ?? formulae; }
                catch (Exception e) { WriteToGenericErrorLog(e, "DefaultFilter"); }
            }

            return formulae;
        }


        private void LoadFilters()
        {
            _formulas = _formulas ?? CreateFormulas();
            IsUsingFilter = _formulas.Any(f => f.InUse);
        }

        /// <summary>
        /// The rows that pass the filters and the search and have a position.
        /// </summary>
        public void SetupItems()
        {
            var ds = DataSource;
            if (ds == null || ds.Headers == null || _pinDesignBad)
            {
                FilteredRows = new List<RowData>();
                SetupPins(FilteredRows);
                return;
            }
            List<RowData> rows;
            lock (ds.GetLockObj())
            {
                ds.LoadRows(ds.AllColumnIndexes, true, _formulas.FacetsGetValidFilters(ds.Headers.Count));
                rows = ds.Rows ?? new List<RowData>();
            }
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var cols = new[] { TitleColumnIndex, SubtitleColumnIndex }.Where(c => c >= 0).ToList();
                rows = rows.Where(r => r.MatchesText(SearchText.Trim(), cols.Count > 0 ? cols : ds.AllColumnIndexes)).ToList();
            }
            FilteredRows = rows.Where(r => Position(r) != null).ToList();
            SetupPins(FilteredRows);
        }

        /// <summary>
        /// The row's position: its coordinate column read as "lat lon" (or "lat,lon").
        /// </summary>
        public GeoPoint Position(RowData row)
        {
            return CoordColumnIndex >= 0 && CoordColumnIndex < row.Data.Count && !string.IsNullOrEmpty(row.Data[CoordColumnIndex])
                ? GeoPoint.FromDataString(row.Data[CoordColumnIndex]) : null;
        }

        void SetupPins(List<RowData> rows)
        {
            var pins = new VDynamicLayout<VMapAnnotation>();
            foreach (var row in rows)
            {
                var annotation = CreateAnnotation(row);
                if (annotation != null) pins.Add(annotation);
            }
            ScreenRun(() =>
            {
                if (Page == null) return;
                Page.Map.Annotations = pins;
                Page.MoreInfo.Text = rows.Count + " items";
                Page.MoreInfo.Visible = true;
                OnPinsChanged?.Invoke(pins);
            });
        }

        /// <summary>
        /// A marker for the row: at its position, titled from its title and subtitle columns; its
        /// Index is the row's place among the rows shown. Null for a row without a position.
        /// </summary>
        public VMapAnnotation CreateAnnotation(RowData row)
        {
            var position = Position(row);
            if (position == null)
                return null;
            var annotation = new VMapAnnotation(position)
            {
                Index = FilteredRows.IndexOf(row),
                Title = new VLabel { Text = TitleColumnIndex >= 0 && TitleColumnIndex < row.Data.Count ? row.Data[TitleColumnIndex] : DataSource?.GetDefaultTitleText(row) },
                Subtitle = new VLabel { Text = SubtitleColumnIndex >= 0 && SubtitleColumnIndex < row.Data.Count ? row.Data[SubtitleColumnIndex] : null },
                IsTapEnabled = true
            };
            var colour = PinColorColumnIndex >= 0 && PinColorColumnIndex < row.Data.Count && PinControl?.DisableCondStyles != true ? row.Data[PinColorColumnIndex] : null;
            annotation.BgColor = colour ?? PinControl?.PinColor;
            return annotation;
        }


        #region Methods
        /// <summary>
        /// Prepares the interaction.
        /// </summary>
        /// <param name="interaction">Interaction.</param>
        /// <param name="value">Value.</param>
        protected override ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value)
        {
            // A null interaction stays null. Any other interaction is returned with its value
            // taken from the tapped row's bound column when the design binds one.
            if (interaction == null)
                return null;

            var bind = interaction.InteractValueBind;
            if (_rowDataForTitleAndColors != null && bind >= 0 && bind < _rowDataForTitleAndColors.Data.Count)
                return new ScreenDesignInteraction { InteractionType = interaction.InteractionType, InteractScreen = interaction.InteractScreen, InteractValue = _rowDataForTitleAndColors.Data[bind.Value], InteractValueBind = bind, ReloadDatanames = interaction.ReloadDatanames };

            return interaction;
        }


        /// <summary>
        /// Called when the view is resuming use
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            _rowDataForTitleAndColors = null;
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

            return v == null ? null : (string.IsNullOrEmpty(v.Placeholder) ? "Search" : v.Placeholder);
        }

        void RestartSearchTimer()
        {
            if (_searchTimer == null)
            {
                _searchTimer = new Timer(300) { AutoReset = false };
                _searchTimer.Elapsed += SearchTimerElapsed;
            }
            _searchTimer.Stop();
            _searchTimer.Start();
        }

        void SearchTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ApplySearch();
        }

        /// <summary>
        /// The search runs off the UI thread; the pins are then shown on it.
        /// </summary>
        void ApplySearch()
        {
            System.Threading.Tasks.Task.Run(() => SetupItems());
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

        /// <summary>
        /// A tap on a marker's popup opens its row, as a tap on the marker does.
        /// </summary>
        public void HandlePopupTapped(VMapView v)
        {
            HandleMapPinTapped(v);
        }

        void CalculateStringsToApplyFormulaOn()
        {
            _hideTabsWhenSearching = !string.IsNullOrWhiteSpace(SearchText);
        }

        /// <summary>
        /// The row shown at the marker at that position; null when none is.
        /// </summary>
        public RowData RowAt(GeoPoint selected)
        {
            if (selected == null) return null;
            return FilteredRows?.FirstOrDefault(r =>
            {
                var p = Position(r);
                return p != null && Math.Abs(p.Latitude - selected.Latitude) < 1e-9 && Math.Abs(p.Longitude - selected.Longitude) < 1e-9;
            });
        }

        /// <summary>
        /// Opens the row as the pin's interaction says (else the data source's for the row): a
        /// screen is shown on the row, a form gets its values.
        /// </summary>
        public void OpenRow(RowData row)
        {
            if (row == null) return;
            _rowDataForTitleAndColors = row;
            var interaction = PinControl?.Interaction != null && PinControl.Interaction.InteractionType != InteractionType.None
                ? PinControl.Interaction : DataSource?.GetInteractionForRow(row);
            if (interaction == null || interaction.InteractionType == InteractionType.None) return;
            var title = TitleColumnIndex >= 0 && TitleColumnIndex < row.Data.Count ? row.Data[TitleColumnIndex] : Title;
            var prepared = PrepareInteraction(interaction, title);
            if (prepared == null) return;
            if (prepared.InteractionType == InteractionType.OpenScreen && ListingPR.OpenScreenForRow(prepared, row, DataSource)) return;
            RunInteraction(prepared, prepared.InteractValue, title);
        }

        void WriteToGenericErrorLog(Exception e, string location)
        {
            AppConfig.Logger?.Error(location, e);
        }

        void HideProgressBar()
        {
            SetBusy(false, null);
        }

        void ShowProgressBar()
        {
            SetBusy(true, "Updating...");
        }

        /// <summary>
        /// Tears down the messenger subscriptions and the search timer before the base release
        /// runs. Stale data-source, filter or search callbacks then cannot reach this screen after
        /// it has been released.
        /// </summary>
        public override void Release()
        {
            MessagingCenterExtensions.Unsubscribe(_dataSourceUpdateStart);
            MessagingCenterExtensions.Unsubscribe(_dataSourceUpdateEnd);
            MessagingCenterExtensions.Unsubscribe(_filterChange);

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
            if (obj.Source == this || IsDataSource(obj.Source, DataSource))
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
                    // Update-end messages reach every subscribed screen. Only the screen whose data
                    // source (or screen id, the message's PageId) it is rebuilds its data.
                    if ((Model != null && Model.Id == obj.PageId) || IsDataSource(obj.Source, DataSource))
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
                    // logged here and shown to the user.
                    WriteToGenericErrorLog(e as Exception, "DSUpdate");

                    ShowAlert(e.Message);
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
            // Only the filter of this screen's data source applies.
            if (DataSource == null || (a.DataSourceId != Guid.Empty && a.DataSourceId != DataSource.Id)) return;
            AppConfig.Logger?.Debug("FilterChange - Screen Id: " + Model?.Id);

            // The filter counts as in use whenever any option is deselected. When everything is
            // selected, the screen is treated as unfiltered.
            IsUsingFilter = !a.IsAllSelected;
            _formulas = a.On ? (a.Filters ?? new List<RowFormula>()) : new List<RowFormula>();
            DataSource.WriteFilters(_formulas);

            // Reloading runs on a background task so the filter-change callback does not block.
            System.Threading.Tasks.Task.Run(() =>
            {
                Load();
            });
        }
        #endregion

        void SearchText_Completed(VTextBox obj)
        {
            SearchText = obj.Text;
            CalculateStringsToApplyFormulaOn();
            ApplySearch();
        }

        bool SearchText_Focused(VVisualElement arg)
        {
            IsUserInteracting = true;
            return true;
        }


        void Entry_Unfocused(VVisualElement v)
        {
            IsUserInteracting = false;
        }

        /// <summary>
        /// The marker tapped is found by its position; its row is opened.
        /// </summary>
        void HandleMapPinTapped(VMapView v)
        {
            var row = RowAt(v.Selected);
            if (row == null) return;
            OpenRow(row);
        }

        void RefreshPins()
        {
            SetupPins(FilteredRows ?? new List<RowData>());
        }

        /// <summary>
        /// The filter button: the filter screen on this data source and its filters.
        /// </summary>
        void OpenContextOptions(object obj)
        {
            AppConfig.Navigation?.Navigate(AppView.Filter, new object[] { DataSource, (_formulas ?? new List<RowFormula>()).ToList() });
        }

        void GetCurrentLocationOfOtherUser()
        {

        }

        /// <summary>
        /// The user's pin shows where the device is.
        /// </summary>
        void UpdateUserLocation()
        {
            var last = AppConfig.Geo?.LastPosition;
            if (last != null && Page != null)
                Page.Map.UserLocation = new VMapAnnotation(last);
        }
    }
}
