using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// The rest of the listing: where its screen, data source and row columns come from, the rows
    /// shown (filter, search, sort, paging), and what a tapped row opens.
    /// </summary>
    public partial class ListingPR
    {
        /// <summary>
        /// Rows shown per page; "more" below the list shows the next page.
        /// </summary>
        public const int PageSize = 100;

        /// <summary>
        /// Above this many rows a tap asks before it launches.
        /// </summary>
        public const int LargeSelectionCount = 1000;

        private int _pagesShown = 1;
        private List<RowFormula> _filterLines = new List<RowFormula>();

        /// <summary>
        /// Set once Release has run; a second Release does nothing.
        /// </summary>
        public bool IsReleased { get; private set; }

        /// <summary>
        /// When set (a screen opened this listing to choose a row), a tapped row goes to it instead
        /// of its interaction; true closes the listing.
        /// </summary>
        public Func<RowData, bool> SelectionCallback { get; set; }

        /// <summary>
        /// Called once when the first load ends.
        /// </summary>
        public EventHandler LoadedCallback { get; set; }

        /// <summary>
        /// The filter lines applied (the filter screen's state), and whether the filter is on.
        /// </summary>
        public List<RowFormula> FilterLines {
            get { return _filterLines; }
            set { _filterLines = value ?? new List<RowFormula>(); }
        }

        public bool FilterOn { get; set; } = true;

        /// <summary>
        /// The sort of the rows (design's order-by column, then the data source's sort order).
        /// </summary>
        public List<RowSortOrder> DefaultSortField {
            get { return Model?.DefaultSortField; }
            set { if (Model != null) Model.DefaultSortField = value; }
        }

        /// <summary>
        /// The listing's screen and its design.
        /// </summary>
        private ListingScreen ScreenModel => Model;

        /// <summary>
        /// The listing's page.
        /// </summary>
        private ListingVPage page => Page;

        public ListingColors CurrentColors { get; private set; } = new ListingColors();

        public ListingFontStyles CurrentFontStyles { get; private set; } = new ListingFontStyles();

        /// <summary>
        /// The rows on the pages shown so far.
        /// </summary>
        public List<RowData> ShownRows => FilteredRows.Take(PageSize * _pagesShown).ToList();

        /// <summary>
        /// Parameters, in any order: the listing screen (or its id or key), the data source to list
        /// when the design names none, and a selection callback.
        /// </summary>
        protected void InitFromParameters(object[] parameters)
        {
            var screen = ScreenParameters.ScreenFrom<ListingScreen>(parameters);
            SelectionCallback = parameters.OfType<Func<RowData, bool>>().FirstOrDefault();
            var ds = parameters.OfType<DataSource>().FirstOrDefault();
            Model = screen ?? new ListingScreen { Name = ds?.Name, ScreenType = ScreenType.Listing };
            var layout = Model.Layout;
            RowLine = layout?.Controls == null ? null : layout.GetRowLine();
            if (screen != null)
            {
                var dsName = RowLine?.DataSource ?? FilterBar?.DataSource;
                ds = ScreenParameters.DataSourceNamed(dsName)
                    ?? Model.DataSourceIds.Select(DataSource.Get).FirstOrDefault(d => d != null) ?? ds;
            }
            DataSource = ds;
            SetColumns();
        }

        /// <summary>
        /// The columns of a row: the design's binds, else the data source's display positions.
        /// </summary>
        private void SetColumns()
        {
            var ds = DataSource;
            Func<int?, RowDisplayPosition, int> col = (bind, at) => bind ?? (ds == null ? -1 : ds.GetHeaderIndexForDisplayAt(at));
            TitleColumnIndex = col(RowLine?.DSTitleBind, RowDisplayPosition.Title);
            TitleRightColumnIndex = col(RowLine?.DSTitleRightBind, RowDisplayPosition.TitleRight);
            SubLeftColumnIndex = col(RowLine?.DSSubtitleBind, RowDisplayPosition.SubLeft);
            SubRightColumnIndex = col(RowLine?.DSSubtitleRightBind, RowDisplayPosition.SubRight);
            ThumbColumnIndex = col(RowLine?.DSThumbnailBind, RowDisplayPosition.Thumb);
            ThumbColumnType = ds?.Headers != null && ThumbColumnIndex >= 0 && ThumbColumnIndex < ds.Headers.Count ? ds.Headers[ThumbColumnIndex].DataType : ItemDataType.String;
            TitleStyle = RowLine?.DSTitleStyle;
            TitleRightStyle = RowLine?.DSTitleRightStyle;
            SubLeftStyle = RowLine?.DSSubtitleStyle;
            SubRightStyle = RowLine?.DSSubtitleRightStyle;
            GroupByStyle = FilterBar?.DSGroupStyle ?? RowLine?.DSGroupStyle;
            GroupBy = FilterBar?.DSGroupBind ?? RowLine?.DSGroupBind;
            OrderBy = RowLine?.DSOrderBind ?? FilterBar?.DSOrderBind;
            CurrentColors = new ListingColors
            {
                RowBackgroundColor = RowLine?.DSRowBg,
                GroupByBackgroundColor = FilterBar?.DSGroupBg ?? RowLine?.DSGroupBg,
                TitleLabelColor = TitleStyle?.Color
            };
            CurrentFontStyles = new ListingFontStyles { GroupBy = GroupByStyle, TitleRight = TitleRightStyle };
        }

        /// <summary>
        /// The filters that apply: the lines in use that name a column, when the filter is on.
        /// </summary>
        public List<RowFormula> ActiveFilters()
        {
            var count = DataSource?.Headers?.Count ?? 0;
            return FilterOn ? FilterLines.FacetsGetValidFilters(count) : new List<RowFormula>();
        }

        /// <summary>
        /// The columns the search looks in: those a row shows, else every column.
        /// </summary>
        public List<int> SearchColumns()
        {
            var cols = new[] { TitleColumnIndex, TitleRightColumnIndex, SubLeftColumnIndex, SubRightColumnIndex }.Where(c => c >= 0).Distinct().ToList();
            return cols.Count > 0 ? cols : (DataSource?.AllColumnIndexes ?? new List<int>());
        }

        /// <summary>
        /// The listing's rows: the data source's rows passing the filters, then the search (every
        /// word in a searched column), grouped then sorted.
        /// </summary>
        public List<RowData> QueryRows()
        {
            var ds = DataSource;
            if (ds == null || ds.Headers == null || ds.Headers.Count == 0)
                return new List<RowData>();
            List<RowData> rows;
            lock (ds.GetLockObj())
            {
                ds.LoadRows(ds.AllColumnIndexes, false, ActiveFilters());
                rows = (ds.Rows ?? new List<RowData>()).ToList();
            }
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var cols = SearchColumns();
                rows = rows.Where(r => r.MatchesText(SearchText.Trim(), cols)).ToList();
            }
            var sorts = new List<RowSortOrder>();
            if (GroupBy != null && GroupBy.Type != RowSortType.None && GroupBy.Header >= 0)
                sorts.Add(GroupBy);
            sorts.AddRange(DefaultSortField ?? GetDefaultSortField());
            rows.FastSort(ds.Headers, sorts, ds.GetDateFormat());
            return rows;
        }

        /// <summary>
        /// Loads the rows in the background, announcing the load on the hub: start, then end with
        /// the rows (OnUpdateEnd shows them). Without a hub the end is handled at once.
        /// </summary>
        private void ApplyDataSource(bool updateRows, bool sort)
        {
            if (sort) SyncSortOrder();
            if (!updateRows) { RefreshRows(); return; }
            Publish(new DSUpdateStartMessage { Sender = this, Source = this }, OnUpdateStart);
            System.Threading.Tasks.Task.Run(() =>
            {
                DSUpdateEndMessage end;
                try
                {
                    end = new DSUpdateEndMessage { Sender = this, Source = this, Result = QueryRows() };
                }
                catch (Exception e)
                {
                    end = new DSUpdateEndMessage { Sender = this, Source = this, Error = true, Exception = e, Result = new List<RowData>() };
                }
                Publish(end, OnUpdateEnd);
            });
        }

        private static void Publish<T>(T message, Action<T> direct) where T : class, TinyMessenger.ITinyMessage
        {
            if (AppConfig.MessengerHub != null)
                AppConfig.MessengerHub.Publish(message);
            else
                direct(message);
        }

        private void ApplyResult(List<RowData> rows)
        {
            FilteredRows = rows ?? new List<RowData>();
            _filteredCount = FilteredRows.Count;
            RefreshRows();
        }

        /// <summary>
        /// Shows the rows of the pages shown so far, and below them how many there are.
        /// </summary>
        private void RefreshRows()
        {
            var page = Page;
            if (page == null) return;
            var shown = ShownRows;
            _maxResultsReached = shown.Count < FilteredRows.Count;
            ScreenRun(() =>
            {
                page.ItemsList.EmptyLabel = FilteredRows.Count == 0 ? "No items" : null;
                page.ItemsList.SetModel(shown);
                page.MoreInfo.Text = _maxResultsReached ? "Showing " + shown.Count + " of " + FilteredRows.Count + " (tap for more)" : FilteredRows.Count + " items";
                page.MoreInfo.Tapped = v => LoadMore();
            });
        }

        /// <summary>
        /// Shows the next page of rows.
        /// </summary>
        public void LoadMore()
        {
            if (!_maxResultsReached) return;
            _pagesShown++;
            RefreshRows();
        }

        private void SetListVisible(bool visible)
        {
            if (Page != null) Page.ItemsList.Visible = visible;
        }

        private void OnReloaded()
        {
            UpdateActivity(false);
            _lastRefresh = DateTime.Now;
        }

        /// <summary>
        /// Takes the filter screen's state: its lines (kept with the data source for next time)
        /// and whether the filter is on; then the callback applies it.
        /// </summary>
        private void ApplyFilterState(List<RowFormula> state, bool on, Action applied)
        {
            FilterLines = state;
            FilterOn = on;
            DataSource?.WriteFilters(FilterLines);
            applied?.Invoke();
        }

        private void ApplyFilters(bool keepPage)
        {
            if (!keepPage) _pagesShown = 1;
            _maxResultsReached = false;
            Load();
        }

        /// <summary>
        /// The search runs once typing pauses (300 ms after the last change).
        /// </summary>
        private void ApplySearch()
        {
            if (_refreshTimer == null)
            {
                _refreshTimer = new System.Timers.Timer(300) { AutoReset = false };
                _refreshTimer.Elapsed += (s, e) => ApplyFilters(false);
            }
            _refreshTimer.Stop();
            _refreshTimer.Start();
        }

        private void ClearRows()
        {
            FilteredRows = new List<RowData>();
            var page = Page;
            if (page != null) ScreenRun(() => page.ItemsList.SetModel(new List<RowData>()));
        }

        private void ClearFilters()
        {
            FilterLines = new List<RowFormula>();
        }

        private void UpdateActivity(bool busy = true)
        {
            SetBusy(busy, busy ? "Loading..." : null);
        }

        private void UpdateTitle()
        {
            Title = Model?.Layout?.Title ?? Model?.Name ?? DataSource?.Name;
            if (NavBar?.Title != null && Title != null) NavBar.Title.Text = Title;
        }

        private void SyncSortOrder()
        {
            DefaultSortField = GetDefaultSortField();
            _hasCustomSort = OrderBy != null && OrderBy.Type != RowSortType.None;
        }

        /// <summary>
        /// The filter button shows when the design allows filtering, and opens the filter screen
        /// on this data source and lines. The lines start as kept with the data source, else (or
        /// when the design overrides them) as the design's default filter.
        /// </summary>
        private void BuildFilterBar()
        {
            Page.FilterBtn.Visible = FilterBar != null && FilterBar.AllowFilter == true;
            Page.FilterBtn.Tapped = v => AppConfig.Navigation?.Navigate(AppView.Filter, new object[] { DataSource, FilterLines.ToList() });
            FilterLines = DataSource?.ReadFilters();
            if ((FilterLines.Count == 0 || FilterBar?.OverrideDefaultFilter == true) && !string.IsNullOrEmpty(FilterBar?.DefaultFilter))
            {
                try { FilterLines = ServiceStackCommon.Deserialize<List<RowFormula>>(FilterBar.DefaultFilter); }
                catch (Exception e) { AppConfig.Logger?.Error(e); }
            }
        }

        private void DetachEvents()
        {
            if (Page == null) return;
            Page.SearchBox.TextChanged -= OnSearchBoxChanged;
            Page.SearchBox.AfterTextChange -= OnSearchBoxChanged;
            Page.ItemsList.ItemTapped = null;
        }

        private string CellOf(RowData row, string headerName)
        {
            var idx = DataSource?.Headers?.FindIndex(h => h.Name == headerName) ?? -1;
            return idx >= 0 && idx < row.Data.Count ? row.Data[idx] : null;
        }

        private static string Cell(RowData row, int col)
        {
            return col >= 0 && col < row.Data.Count ? row.Data[col] : null;
        }

        /// <summary>
        /// Fills a list item from a row: its columns, the design's styles and the data source's
        /// cell colour and style rules.
        /// </summary>
        private void BindRow(VListItem v, RowData row)
        {
            v.TitleLeft.Text = Cell(row, TitleColumnIndex) ?? DataSource?.GetDefaultTitleText(row);
            v.TitleRight.Text = Cell(row, TitleRightColumnIndex);
            v.SubLeft.Text = Cell(row, SubLeftColumnIndex);
            v.SubRight.Text = Cell(row, SubRightColumnIndex);
            if (ThumbColumnIndex >= 0)
                v.Thumb.Path = Cell(row, ThumbColumnIndex);
            var disable = RowLine?.DSDisableCondStyles == true;
            if (DataSource?.Headers != null && TitleColumnIndex >= 0 && TitleColumnIndex < DataSource.Headers.Count)
            {
                var style = DataSource.GetStyleForRow(row, TitleColumnIndex, TitleStyle, disable);
                v.TitleLeft.FontColor = DataSource.GetColourForRow(row, TitleColumnIndex, style?.Color);
            }
            var bg = RowLine?.DSRowBgBind != null ? Cell(row, RowLine.DSRowBgBind.Value) : null;
            v.BgColor = bg ?? GetRowBackgroundColor(row);
            if (IsNewRow(row)) v.TitleLeft.FontStyle = VFontStyle.Bold;
        }

        private bool CheckLargeSelection(string message, Action launch)
        {
            if (FilteredRows.Count <= LargeSelectionCount || AppConfig.Navigation == null)
                return false;
            AppConfig.Navigation.ShowDialog(message, new List<KeyValuePair<string, Action>> { new KeyValuePair<string, Action>("OK", launch), new KeyValuePair<string, Action>("Cancel", null) }, 0, true);
            return true;
        }

        /// <summary>
        /// What a tap on the row does: the design's row interaction, else the data source's (its
        /// interaction rules for the row).
        /// </summary>
        public ScreenDesignInteraction RowInteraction(RowData row)
        {
            if (RowLine?.Interaction != null && RowLine.Interaction.InteractionType != InteractionType.None)
                return RowLine.Interaction;
            return DataSource?.GetInteractionForRow(row);
        }

        /// <summary>
        /// Opens the row at position of the rows shown: to the selection callback when one waits
        /// for it, else as its interaction says (a screen gets the row, a form the row's values).
        /// </summary>
        public void OpenRow(int position)
        {
            if (position < 0 || position >= FilteredRows.Count) return;
            var row = FilteredRows[position];
            _selectedRow = row;
            if (SelectionCallback != null)
            {
                if (SelectionCallback(row)) ExitPage();
                return;
            }
            var interaction = RowInteraction(row);
            if (interaction == null || interaction.InteractionType == InteractionType.None) return;
            var title = Cell(row, TitleColumnIndex) ?? Title;
            var prepared = PrepareInteraction(interaction, title);
            if (prepared == null) return;
            if (prepared.InteractionType == InteractionType.OpenScreen && OpenScreenForRow(prepared, row, DataSource)) return;
            RunInteraction(prepared, prepared.InteractValue, title);
        }

        /// <summary>
        /// The screen the interaction names (its screen, by id, key or name): a form opens a new
        /// entry with the row's values by column name; another screen is shown on the row (a
        /// listing or map on its own design's data source).
        /// </summary>
        public static bool OpenScreenForRow(ScreenDesignInteraction interaction, RowData row, DataSource dataSource)
        {
            var screen = FindScreen(interaction.InteractScreen) ?? FindScreen(interaction.InteractValue);
            if (screen == null || AppConfig.Navigation == null) return false;
            if (screen.ScreenType == ScreenType.Form || screen.ScreenType == ScreenType.SharedForm)
            {
                AppConfig.Navigation.OpenForm(screen.ScreenKey, dataSource?.GetRowValues(row) ?? new List<KeyValue>());
                return true;
            }
            AppConfig.Navigation.Navigate(screen.AppView, new object[] { screen.Id, row, dataSource });
            return true;
        }

        private static Screen FindScreen(string idKeyOrName)
        {
            if (string.IsNullOrEmpty(idKeyOrName)) return null;
            Guid id;
            if (Guid.TryParse(idKeyOrName, out id))
                return Screen.Get<Screen>(id) ?? Screen.GetLatest<Screen>(id);
            return Screen.GetAll<Screen>().FirstOrDefault(s => s.Name == idKeyOrName);
        }
    }

    /// <summary>
    /// The listing's colours, from its design.
    /// </summary>
    public class ListingColors
    {
        public string BackgroundColor { get; set; } = "#FFFFFF";
        public string RowBackgroundColor { get; set; }
        public string GroupByBackgroundColor { get; set; }
        public string TitleLabelColor { get; set; }
        public string ListDividerColor { get; set; } = "#E0E0E0";
    }

    /// <summary>
    /// The listing's font styles, from its design.
    /// </summary>
    public class ListingFontStyles
    {
        public ScreenDesignFontStyle GroupBy { get; set; }
        public ScreenDesignFontStyle TitleRight { get; set; }
    }
}
