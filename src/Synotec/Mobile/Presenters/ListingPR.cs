using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using HelperKit;
using TinyMessenger;
using Xamarin.Forms;

namespace Synotec.Mobile.Presenters
{
    public partial class ListingPR : ScreenPresenterBase<ListingScreen, ListingVPage>{
        private TinyMessageSubscriptionToken _updateStartToken;
        private TinyMessageSubscriptionToken _updateEndToken;
        private TinyMessageSubscriptionToken _filterStateToken;
        private List<RowFormula> _sortFormulas;
        private RowFormula _sortFormula;
        private RowData _selectedRow;
        /// <summary>
        /// The values of the row opened last (a form an interaction opens takes them), until the
        /// screen shows again.
        /// </summary>
        public override object Data => _selectedRow == null ? null : DataSource?.GetRowValues(_selectedRow);
        private System.Timers.Timer _refreshTimer;
        private bool isLoaded;
        private bool _isUserInteracting;
        private bool _maxResultsReached;
        private DataSource _dataSource;
        private bool _hasCustomSort;
        private string _startAtKey;
        private ListingDesignControl _rowLine;
        private int _titleColumnIndex;
        private ListingDesignControl _filterBar;
        private RowSortOrder _orderBy;
        private RowSortOrder _groupBy;
        private int _subLeftColumnIndex;
        private int _titleRightColumnIndex;
        private int _subRightColumnIndex;
        private int _filteredCount;
        private int _thumbColumnIndex;
        private ItemDataType _thumbColumnType;
        private ScreenDesignFontStyle _titleStyle;
        private ScreenDesignFontStyle _titleRightStyle;
        private ScreenDesignFontStyle _subLeftStyle;
        private ScreenDesignFontStyle _subRightStyle;
        private ScreenDesignFontStyle _groupByStyle;
        private List<RowData> _filteredRows;
        private string _searchText;
        private string _defaultRowBackgroundColor;

        public bool IsUserInteracting {
            get { return _isUserInteracting; }
            set { _isUserInteracting = value; }
        }

        /// <summary>
        /// Returns at once if already released.
        /// </summary>
        public override void Release(){
            if (IsReleased) return;
            IsReleased = true;
            ClearRows();
            ClearFilters();
            page.ListEmptyView = null;
            UpdateActivity(false);
            // Assigning null goes through the setter, which clears the cached sort formulas.
            DataSource = null;
            if (_refreshTimer != null) _refreshTimer.Dispose();
            SyncSortOrder();
            // Each token must be handed to Unsubscribe before its field is cleared below. Clearing
            // it first would leave the subscription live with no handle to remove it.
            if (_updateStartToken != null) MessagingCenterExtensions.Unsubscribe(_updateStartToken);
            if (_updateEndToken != null) MessagingCenterExtensions.Unsubscribe(_updateEndToken);
            if (_filterStateToken != null) MessagingCenterExtensions.Unsubscribe(_filterStateToken);
            if (_updateStartToken != null) _updateStartToken = null;
            if (_updateEndToken != null) _updateEndToken = null;
            if (_filterStateToken != null) _filterStateToken = null;
            if (_sortFormulas != null) _sortFormulas = null;
            if (_sortFormula != null) _sortFormula = null;
            if (_selectedRow != null) _selectedRow = null;
            if (_refreshTimer != null) _refreshTimer = null;
            base.Release();
        }

        /// <summary>
        /// PrevPresenter is the first presenter found among the parameters, if any. All
        /// presenters are stripped before the model sees them: [presenter, "a", 3] gives the model
        /// ["a", 3].
        /// </summary>
        protected override void InitialiseModel(object[] parameters){
            parameters = parameters ?? new object[0];
            PrevPresenter = (IPagePresenter) parameters.FirstOrDefault(a=>a is IPagePresenter) ?? PrevPresenter;
            parameters = parameters.Where(a =>!(a is IPagePresenter)).ToArray();
            InitFromParameters(parameters);
            if (Page == null) Page = new ListingVPage();
        }

        /// <summary>
        /// Wires the search box, the list and the filter button, subscribes to the data source
        /// and filter messages on the hub, then loads the rows.
        /// </summary>
        protected override void InitialisePage(){
            _maxResultsReached = false;
            _isUserInteracting = false;
            UpdateActivity();
            UpdateTitle();
            Page.SearchBox.Visible = Model.SearchVisible;
            if (Model.SearchVisible){
                Page.SearchBox.Enabled = true;
                // Both events are wired, so the search runs on every edit and again after typing
                // pauses.
                Page.SearchBox.TextChanged += OnSearchBoxChanged;
                Page.SearchBox.AfterTextChange += OnSearchBoxChanged;
            }
            Page.ItemsList.GetItemFn = CreateListItem;
            Page.ItemsList.ItemTapped = ItemTapped;
            BuildFilterBar();
            if (AppConfig.MessengerHub != null){
                _updateStartToken = AppConfig.MessengerHub.Subscribe<DSUpdateStartMessage>(OnUpdateStart);
                _updateEndToken = AppConfig.MessengerHub.Subscribe<DSUpdateEndMessage>(OnUpdateEnd);
                _filterStateToken = AppConfig.MessengerHub.Subscribe<FilterState>(OnFilterStateChanged);
            }
            // Set last, because Reload ignores calls until this point.
            isLoaded = true;
            Load();
        }

        protected override ScreenDesignControlBase GetNavBarDesign() {
            ScreenDesignControlBase design = null;
            if ((design == null) && ScreenModel != null){
                design = ScreenModel.NavBarDesign;
            }
            return design;
        }

        /// <summary>
        /// Does nothing before InitialisePage has finished. It resets the max-results flag so that
        /// the next data change refreshes rows again, and re-sorts before Load.
        /// </summary>
        public override bool Reload(bool callerIsBackground, bool force){
            if (!isLoaded) return true;
            base.Reload(callerIsBackground, force);
            UpdateActivity(false);
            _maxResultsReached = false;
            if (DataSource != null){
                SyncSortOrder();
            }
            Load();
            return true;
        }

        /// <summary>
        /// Loads the rows in the background: the load is announced on the hub
        /// (DSUpdateStartMessage, then DSUpdateEndMessage with the rows), and OnUpdateEnd shows
        /// them.
        /// </summary>
        public void Load(){
            if (DataSource != null){
                // Derived only when no default exists. An empty list from GetDefaultSortField
                // counts as set and is not recomputed.
                if (this.Model.DefaultSortField == null) {
                    this.Model.DefaultSortField = GetDefaultSortField();
                }
                ApplyDataSource( updateRows:true, sort:false);
            }
        }

        /// <summary>
        /// The sort of the rows: the design's order-by column (in its direction), else the data
        /// source's own sort order. Columns already in the list are skipped, and the result is
        /// empty, never null, when nothing sorts.
        /// </summary>
        private List<RowSortOrder> GetDefaultSortField() { 
            List<RowSortOrder> values = new List<RowSortOrder>();
            var orderBind = RowLine != null ? RowLine.DSOrderBind : null;
            if (orderBind == null && FilterBar != null) orderBind = FilterBar.DSOrderBind;
            if (orderBind != null && orderBind.Type != RowSortType.None){
                values.Add(new RowSortOrder { Header = orderBind.Header, Type = orderBind.Type });
            }
            // The field, not the property: reading the property syncs the sort order, which
            // comes here.
            if (_dataSource != null && _dataSource.SortOrder != null){
                foreach (var order in _dataSource.SortOrder){
                    if (!values.Any(v => v.Header == order.Header)) {
                        values.Add(order);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// A refresh interaction is consumed here and returns null, so nothing further handles it:
        /// the rows are loaded again. Other interactions return their prepared parameters, the
        /// value taken from the tapped row's bound column when the design binds one.
        /// </summary>
        protected override ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value) {
            if (interaction == null) return null;
            if (interaction.InteractionType == InteractionType.RefreshScreen){
                Reload(false, true);
                return null;
            }
            ScreenDesignInteraction parameters = new ScreenDesignInteraction { InteractionType = interaction.InteractionType, InteractScreen = interaction.InteractScreen, InteractValue = interaction.InteractValue, InteractValueBind = interaction.InteractValueBind, ReloadDatanames = interaction.ReloadDatanames };
            var bind = interaction.InteractValueBind;
            if (_selectedRow != null && bind >= 0 && bind < _selectedRow.Data.Count)
                parameters.InteractValue = _selectedRow.Data[bind.Value];
            else if (string.IsNullOrEmpty(parameters.InteractValue))
                parameters.InteractValue = value;
            return parameters;
        }

        public override void OnResume(){
            base.OnResume();
            _selectedRow = null;
            UpdateTitle();
        }

        /// <summary>
        /// The getter returns null without syncing when there is no source, and otherwise syncs the
        /// sort order before returning it. The setter ignores the same instance. On a new one it
        /// clears cached sort formulas, and the sort order is taken from the new source.
        /// </summary>
        public DataSource DataSource {
            get { if (_dataSource == null) return null;
                SyncSortOrder();
                return _dataSource; } 
            set { if (_dataSource == value) return;
                if (_sortFormulas != null) {
                    _sortFormulas.Clear();
                }
                _sortFormula = null;

                _dataSource = value;
                if (value != null){
                    SyncSortOrder();
                }
            }
        }

        public bool IsLoaded {
            get { return isLoaded; }
            set { isLoaded = value; }
        }

        public string StartAtKey { 
            get { return _startAtKey; }
            set { _startAtKey = value; }
        }

        /// <summary>
        /// Looked up from the screen model on first read. A null result is queried again on every
        /// read.
        /// </summary>
        public ListingDesignControl FilterBar {
            get { if(_filterBar == null) {
                                _filterBar = ScreenModel.GetControl(ListingDesignControl.ControlTypes.FilterBar);
                          }
                return _filterBar; }
            private set { if (_filterBar == value) return; _filterBar = value; }
        }

        /// <summary>
        /// Null for a null box. When the result limit is reached, the fallback text appears only if
        /// the box has no hint of its own.
        /// </summary>
        public string SearchHint(VTextBox v)
        {
            if (v == null)
                return null;

            if (_maxResultsReached)
                return (!string.IsNullOrEmpty(v.Hint)) ? v.Hint : "Maximum results loaded.";

            return v.Hint;
        }

        public ListingDesignControl RowLine {
            get {  return _rowLine; }
            private set { if (_rowLine == value) return; _rowLine = value; }
        }

        public RowSortOrder OrderBy {
            get { return _orderBy; }
            private set { _orderBy = value; }
        }

        public RowSortOrder GroupBy {
            get { return _groupBy; }
            private set { _groupBy = value; }
        }

        public int TitleColumnIndex {
            get { return _titleColumnIndex; }
            private set { _titleColumnIndex = value; }
        }

        public int TitleRightColumnIndex {
            get { return _titleRightColumnIndex; }
            private set { _titleRightColumnIndex = value; }
        }

        public int SubLeftColumnIndex {
            get { return _subLeftColumnIndex; }
            private set { _subLeftColumnIndex = value; }
        }

        public int SubRightColumnIndex {
            get { return _subRightColumnIndex; }
            private set { _subRightColumnIndex = value; }
        }

        public int ThumbColumnIndex {
            get { return _thumbColumnIndex; }
            private set { _thumbColumnIndex = value; }
        }

        public ItemDataType ThumbColumnType {
            get { return _thumbColumnType; }
            private set { _thumbColumnType = value; }
        }

        public ScreenDesignFontStyle TitleStyle {
            get { return _titleStyle; }
            private set { _titleStyle = value; }
        }

        public ScreenDesignFontStyle TitleRightStyle {
            get { return _titleRightStyle; }
            private set { _titleRightStyle = value; }
        }

        public ScreenDesignFontStyle SubLeftStyle {
            get { return _subLeftStyle; }
            private set { _subLeftStyle = value; }
        }

        public ScreenDesignFontStyle SubRightStyle {
            get { return _subRightStyle; }
            private set { _subRightStyle = value; }
        }

        public ScreenDesignFontStyle GroupByStyle {
            get { return _groupByStyle; }
            private set { _groupByStyle = value; }
        }

        public List<RowData> FilteredRows {
            get { return _filteredRows ?? (_filteredRows = new List<RowData>()); }
            private set { if (_filteredRows == value) return; _filteredRows = value; }
        }

        public bool InteractionEnabled => _isUserInteracting == false;

        /// <summary>
        /// A position of -1 opens the first row. When CheckLargeSelection returns true, opening is
        /// left to the callback passed to it; otherwise the row opens directly.
        /// </summary>
        public void ItemTapped(VListView v, int position){
            if (position == -1) position = 0;
            if (CheckLargeSelection("This will launch " + FilteredRows.Count + " screens.", () => {
                OpenRow(position);
            })) return;
            OpenRow(position);
        }

        public string SearchText {
            get { return _searchText; }
            set { _searchText = value; }
        }

        /// <summary>
        /// Extra space adds 10 units above and below. Dividers come from painting the item
        /// background in the divider colour.
        /// </summary>
        private VListItem CreateListItem(int a){
            VListItem v = new VListItem();
            if (Model.ShowExtraSpace){
                Thickness padding = new Thickness(0, 10, 0, 10);
                v.Padding = new VMargin((int)padding.Top, (int)padding.Right, (int)padding.Bottom, (int)padding.Left);
            }
            if (Model.ShowDividers){
                v.BgColor = CurrentColors.ListDividerColor;
            }
            if (a >= 0 && a < ShownRows.Count){
                BindRow(v, ShownRows[a]);
            }

            return v;
        }

        /// <summary>
        /// Falls back to the screen background when no row colour is set.
        /// </summary>
        public string GetRowBackgroundColor(RowData item) {
            string str = CurrentColors.RowBackgroundColor;
            if (str != null) return str;
            return CurrentColors.BackgroundColor;
        }

        /// <summary>
        /// Cached on first read, so later changes to the current colours are not seen until the
        /// setter resets the value to null.
        /// </summary>
        private string DefaultRowBackgroundColor {
            get {
                if (_defaultRowBackgroundColor == null) {
                    string str = CurrentColors.RowBackgroundColor;
                    _defaultRowBackgroundColor = str ?? CurrentColors.BackgroundColor;
                }
                return _defaultRowBackgroundColor;
            }
            set { _defaultRowBackgroundColor = value; }
        }

        /// <summary>
        /// Falls back to the title label colour. The group-by font style likewise falls back to the
        /// TitleRight style.
        /// </summary>
        public string GetGroupByBackgroundColor(RowData item) {
            string str = CurrentColors.GroupByBackgroundColor;
            if (str != null) return str;
            return CurrentColors.TitleLabelColor;
        }

        public ScreenDesignFontStyle GetGroupByStyle(RowData item) {
            ScreenDesignFontStyle r1 = CurrentFontStyles.GroupBy;
            if (r1 != null) return r1;
            return CurrentFontStyles.TitleRight;
        }

        /// <summary>
        /// Only handles messages from this presenter or about its data source. Hiding the list and
        /// clearing the empty view are posted to the UI thread.
        /// </summary>
        private void OnUpdateStart(DSUpdateStartMessage a) {
            if (a.Source != this && !IsDataSource(a.Source, DataSource)) return;
            ScreenRun(() =>{ SetListVisible(false);
                             if (Page != null) page.ListEmptyView = null; });
        }

        /// <summary>
        /// An update of its data source (a sync) reloads the rows. Otherwise only handles messages
        /// from this presenter. LoadedCallback fires once and is then
        /// cleared, before the result is applied. The list is shown again even on error. When an
        /// error carries an exception, a dialog appears and OnReloaded is skipped. An error with no
        /// exception still reaches OnReloaded.
        /// </summary>
        private void OnUpdateEnd(DSUpdateEndMessage a) {
            // A sync that updated this screen's data source loads the rows again.
            if (a.Source != this && IsDataSource(a.Source, DataSource)) {
                ScreenRun(() => Reload(false, true));
                return;
            }
            if (a.Source != this) return;
            if (LoadedCallback != null) {
                LoadedCallback(this, new EventArgs());
                LoadedCallback = null;
            }
            ApplyResult(a.Result);
            ScreenRun(()=>{ SetListVisible(true); });
            if (a.Error && a.Exception != null){
                UpdateActivity(false);
                ScreenRun(() => ShowAlert(a.Exception.Message));
                return;
            }
            OnReloaded();
        }

        /// <summary>
        /// A null state is ignored. Filters are reapplied through the callback once the state is
        /// applied.
        /// </summary>
        private void OnFilterStateChanged(FilterState a) {
            if (a != null && (DataSource == null || a.DataSourceId == Guid.Empty || a.DataSourceId == DataSource.Id)){
                ApplyFilterState(a.State, a.On, new Action(() =>{
                                                                    ApplyFilters(false);
                                                                }));
            }
        }

        private void OnSearchBoxChanged(VTextBox a) {
            SearchText = a.Text;
            ApplySearch();
        }

        /// <summary>
        /// Does nothing without an element or a row. Binding runs on the UI thread.
        /// </summary>
        private void BindElement(VListItem a, RowData row) { if (a == null || row == null) return;
                            ScreenRun(() =>{
                                                                BindRow(a, row);
                                                            });
        }

        /// <summary>
        /// Events are detached before Release tears down the data source and subscriptions.
        /// </summary>
        private void Shutdown() {
            DetachEvents();
            Release();
        }

        /// <summary>
        /// New-row marking applies only without a custom sort and with no sort columns. A row
        /// counts as new when "~~LastAccess" equals "~New~", and a null row never does.
        /// </summary>
        private bool IsNewRow(RowData a) { bool r1 = !_hasCustomSort && (DefaultSortField == null || DefaultSortField.Count <= 0);
                       if (r1 && a != null && HelperKit.StringValue.SameText(CellOf(a, "~~LastAccess"), "~New~")) {
                           return true;
                       }
                       return false;
        }
    }
}
