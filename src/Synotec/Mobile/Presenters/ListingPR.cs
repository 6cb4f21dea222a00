using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Synotec.Common;
using Synotec.Common.ServiceModel.Control;
using Synotec.Common.ServiceModel.Layouts;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.Services;
using Synotec.Mobile.Services.Data;
using Synotec.Mobile.Services.Interfaces;
using Synotec.Mobile.UI;
using Synotec.Mobile.Utilities;
using Synotec.Mobile.Presenters.List;
using HelperKit;
using Shared;
using TinyMessenger;
using Xamarin.Forms;
using WrapLayout = Synotec.Mobile.UI.WrapLayout;

namespace Synotec.Mobile.Presenters
{
    public partial class ListingPR : ScreenPresenterBase<ListingScreen, ListingVPage>{
        private TinyMessageSubscriptionToken _updateStartToken;
        private TinyMessageSubscriptionToken _updateEndToken;
        private TinyMessageSubscriptionToken _filterStateToken;
        private List<RowFormula> _sortFormulas;
        private RowFormula _sortFormula;
        private RowData _selectedRow;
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
        /// Returns at once if already released. The page background is reset to the screen colour
        /// only when the model has no controls.
        /// </summary>
        public override void Release(){
            if (IsReleased) return;
            if (Model.Controls == null || Model.Controls.Count <= 0){
                Page.Background = (Color) ColorUtility.Parse(CurrentColors.BackgroundColor);
            }
            ClearRows();
            ClearFilters();
            ClearHeader();
            page.ListEmptyView = null;
            page.ListHeaderView = null;
            UpdateActivity(false);
            if (Model.DataOperations != null){
                if (Model.DataOperations.BeforeListItemTap != null) Model.DataOperations.BeforeListItemTap.Dispose();
                if (Model.DataOperations.AfterListItemTap != null) Model.DataOperations.AfterListItemTap.Dispose();
            }
            // Dispose runs while the reference is still held. Assigning null then goes through the
            // setter, which detaches OnDataSourceChanged and clears the cached sort formulas.
            if (DataSource != null) DataSource.Dispose();
            DataSource = null;
            if (InteractionSource != null) InteractionSource.InteractionEnded -= OnInteractionEnded;
            if (RefreshSubscription != null) RefreshSubscription.Dispose();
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
        }

        /// <summary>
        /// PreviousScreen is the first presenter found among the parameters, or null if none. All
        /// presenters are stripped before the model sees them: [presenter, "a", 3] gives the model
        /// ["a", 3].
        /// </summary>
        protected override void InitialiseModel(object[] parameters){
            ScreenModel = new ListingScreen(this);
            PreviousScreen = (ScreenPresenterBase) parameters.FirstOrDefault(a=>a is ScreenPresenterBase);
            parameters = parameters.Where(a =>!(a is ScreenPresenterBase)).ToArray();
            Model.InitFromParameters(parameters);
        }

        /// <summary>
        /// The keyboard Changed handler is kept in Changed so DetachKeyboard can remove it. It
        /// creates the bottom spacer lazily, so Changing only toggles visibility after the first
        /// Changed.
        /// </summary>
        protected override void InitialisePage(){
            Changed = a =>
                {
                    if (BottomSpacer == null) BottomSpacer = new VPage.BottomContainer();
                    BottomSpacer.Height = a;
                    page.BottomContainer = BottomSpacer;
                };
            page.Keyboard.Changed += Changed;
            page.Keyboard.Changing += (bool changing) =>{
                if (BottomSpacer != null){
                    BottomSpacer.Visible = changing ? "True" : "False";
                    page.BottomContainer = BottomSpacer;
                }
            };
            _maxResultsReached = false;
            _isUserInteracting = false;
            base.InitialisePage();
            page.Parent = PreviousScreen;
            ContentBox = new VBox() { Spacing = 0, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
            UpdateActivity();
            // Assigning through the property hooks Changed and syncs the sort order.
            DataSource = new DataSource(this, (IEnumerable<DataItem>) Model.Items, Model.DataSetName, Model.Filter, Model.NullRowVisible);
            DataSource.Override = Model.Override;
            UpdateTitle();
            if (Model.SearchVisible){
                Page.SearchBar.Enabled = Model.SearchEnabled;
                Page.SearchBar.Visible = "True";
                // Both events are wired, so the search runs on every edit and again after typing
                // pauses.
                Page.SearchBar.TextChanged += OnSearchTextChanged;
                Page.SearchBar.AfterTextChangePaused += OnSearchTextChanged;
            }
            page.BindableLayout.ItemSpacing = 0;
            page.ListView.ItemClick += ItemTapped;
            page.SwipeController = new SwipeController((View) page.ListView );
            page.SwipeController.Swipe += (a, d) => { OnSwipe(a, d); };
            BuildFilterBar();
            page.AddHeader();
            page.ListHeaderView = page.CreateHeaderView();
            // Set last, because Reload ignores calls until this point.
            isLoaded = true;
        }

        protected override ScreenDesignControlBase GetNavBarDesign() {
            ScreenDesignControlBase design = base.GetNavBarDesign();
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
                DataSource.ReSort(false);
                if (DataSource.Override != null) DataSource.Override = DataSource.Override;
            }
            Load();
            return true;
        }

        /// <summary>
        /// The list layout is created only on the first call. Its style key is built from the model
        /// id, so id 12 gives "List_Row_12".
        /// </summary>
        public void Load(){
            base.Load();
            page.BindableLayout = page.BindableLayout == null ? new VList{ StyleKey = "List_Row_" + this.Model.Id } : page.BindableLayout;
            if (DataSource != null){
                DataSource.AfterChanged += (a, b) => 
                    {
                        _filteredCount = FilteredListing.Count;
                        // Once the maximum result count has been reached, a change only stops the
                        // activity indicator. Rows keep their content until Reload clears the
                        // flag.
                        if (_maxResultsReached) {
                            page.ActivityIndicator.Running = false;
                            return;
                        }
                        LastChangeSource = a;
                        RefreshRows();
                    };
                // Derived only when no default exists. An empty list from GetDefaultSortField
                // counts as set and is not recomputed.
                if (this.Model.DefaultSortField == null) {
                    this.Model.DefaultSortField = GetDefaultSortField();
                }
                ApplyDataSource( updateRows:true, sort:false);
                if(DataSource.Override != null){
                    FilterPanel.ApplyOverride(DataSource.Override);
                }
            }
        }

        /// <summary>
        /// Collects Sort-type interactions from BeforeListItemTap in their order. When an
        /// interaction has no field, its evaluated result is used as a string field. The Value
        /// "Desc" (compared with SameText) makes the sort descending. Formulas already in the list
        /// are skipped, and the result is empty, never null, when there are no data operations.
        /// </summary>
        private List<RowFormula> GetDefaultSortField() { 
            List<RowFormula> values = new List<RowFormula>();
            if (Model.DataOperations != null){
                SortableList<DataOperationInteraction> beforeListItemTap = Model.DataOperations.BeforeListItemTap;
                int Length = (beforeListItemTap != null) ? beforeListItemTap.Length : 0;
                if (Length > 0){
                    for (int i = 0; i < Length; i++){
                        DataOperationInteraction interaction = beforeListItemTap.Data[i];
                        if (interaction.OperationType != DataOperationType.Sort) continue;
                        RowFormula formula;
                        if (interaction.Field == null){
                            InteractionEvaluator targetVal = new InteractionEvaluator((Base) interaction.Model, this);
                            formula = BuildFieldSyntax(targetVal.Evaluate(false), Literal.String);
                        }
                        else{
                            formula = BuildFieldSyntax(interaction.Field, interaction.FieldType);
                        }
                        if (formula == null) continue;
                        formula.Desc = HelperKit.StringValue.SameText(interaction.Value, "Desc");
                        if (!values.Contains(formula)) {
                            values.Add(formula);
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Filter interactions are consumed here and return null, so nothing further handles them.
        /// The filter name is set only when it evaluates to non-null, while every parameter is
        /// pushed to the data source regardless. Other interactions return their prepared
        /// parameters.
        /// </summary>
        protected override ScreenDesignInteraction PrepareInteraction(ScreenDesignInteraction interaction, string value) {
            InteractionEvaluator evaluator = new InteractionEvaluator(interaction, this);
            ScreenDesignInteraction parameters = evaluator.Prepare(value);
            if (HelperKit.StringValue.SameText(interaction.OperationType, "Filter")){
                string filterName = evaluator.Evaluate(interaction.Field, false);
                if (filterName != null){
                    DataSource.SetParameter("Filter", filterName);
                }
                foreach (string key in interaction.GetParametersOfTypeAll())
                    DataSource.SetParameter(key, evaluator.Evaluate(parameters.Parameters[key]));
                return null;
            }
            return parameters;
        }

        public override void OnResume(){
            UpdateTitle();
        }

        /// <summary>
        /// The getter returns null without syncing when there is no source, and otherwise syncs the
        /// sort order before returning it. The setter ignores the same instance. On a new one it
        /// moves the Changed handler and clears cached sort formulas, and it calls SyncSortOrder
        /// while the field still holds the previous source.
        /// </summary>
        public DataSource DataSource {
            get { if (_dataSource == null) return null;
                SyncSortOrder();
                return _dataSource; } 
            set { if (_dataSource == value) return;
                if (_dataSource != null) _dataSource.Changed -= OnDataSourceChanged;
                if (_sortFormulas != null) {
                    _sortFormulas.Clear();
                }
                _sortFormula = null;
                if (value != null){
                    value.Changed += OnDataSourceChanged;
                    SyncSortOrder();
                }

                _dataSource = value;
                RaisePropertyChanged("DataSource", true);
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
            get { return _filteredRows; }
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

        private string SearchText {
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
                v.Padding = new Thickness(0, 10, 0, 10);
            }
            if (Model.ShowDividers){
                v.BackgroundColor = CurrentColors.ListDividerColorParsed;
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
        /// Only handles messages from this presenter. Hiding the list is posted to the main thread,
        /// but the empty view is cleared immediately on the calling thread.
        /// </summary>
        private void OnUpdateStart(DSUpdateStartMessage a) {
            if (a.Source != this) return;
            Device.BeginInvokeOnMainThread(() =>{ SetListVisible(false); });
            page.ListEmptyView = null;
        }

        /// <summary>
        /// Only handles messages from this presenter. LoadedCallback fires once and is then
        /// cleared, before the result is applied. The list is shown again even on error. When an
        /// error carries an exception, a dialog appears and OnReloaded is skipped. An error with no
        /// exception still reaches OnReloaded.
        /// </summary>
        private void OnUpdateEnd(DSUpdateEndMessage a) {
            if (a.Source != this) return;
            if (LoadedCallback != null) {
                LoadedCallback(this, new EventArgs());
                LoadedCallback = null;
            }
            ApplyResult(a.Result);
            Device.BeginInvokeOnMainThread(()=>{ SetListVisible(true); });
            if (a.Error && a.Exception != null){
                Device.BeginInvokeOnMainThread(() => Dialog.ErrorA("Sorry", a.Exception.Message, "Ok", () => { }));
                return;
            }
            base.OnReloaded();
        }

        /// <summary>
        /// A null state is ignored. Filters are reapplied through the callback once the state is
        /// applied.
        /// </summary>
        private void OnFilterStateChanged(FilterState a) {
            if (a != null){
                ApplyFilterState(a.State, a.On, new Action(() =>{
                                                                    ApplyFilters(false);
                                                                }));
            }
        }

        private void OnSearchBoxChanged(VTextBox a) {
            ApplySearch();
        }

        /// <summary>
        /// Does nothing without an element or a row template. Binding and template application run
        /// on the main thread.
        /// </summary>
        private void BindElement(VVisualElement a) { if (a == null || this.RowTemplate == null) return;
                            Device.BeginInvokeOnMainThread(() =>{
                                                                var obj = (VListItem) a.ContainerItem;
                                                                if (obj != null){
                                                                    obj.Tag = a.ListItem.Tag;
                                                                    a.Tag = obj;
                                                                    a.BindingContext = ((DataItem) a.Tag).DataObject;
                                                                }
                                                                ApplyTemplate(a.FirstVisualElement, this.RowTemplate);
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
        /// Afterwards Changed is null and DetachKeyboard does nothing, so detaching has to happen
        /// before this runs.
        /// </summary>
        private void OnKeyboardDisposed(Object a) {
            if (KeyboardWatcher != null){
                KeyboardWatcher.Dispose();
                KeyboardWatcher = null;
            }
            Changed = null;
        }

        private void DetachKeyboard() {
            if (page != null && Changed != null){
                page.Keyboard.Changed -= Changed;
            }
        }

        /// <summary>
        /// New-row marking applies only without a custom sort and with no BeforeListItemTap
        /// operations. A row counts as new when "~~LastAccess" equals "~New~", and a null row never
        /// does.
        /// </summary>
        private bool IsNewRow(RowData a) { bool r1 = !_hasCustomSort && (Model.DataOperations == null || Model.DataOperations.BeforeListItemTap == null || Model.DataOperations.BeforeListItemTap.Length <= 0);
                       if (r1 && a != null && HelperKit.StringValue.SameText(a["~~LastAccess"], "~New~")) {
                           return true;
                       }
                       return false;
        }
    }
}
