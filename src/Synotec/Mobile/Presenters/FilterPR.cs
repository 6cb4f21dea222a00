using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using Synotec.Common;
using Synotec.Resources;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Presenter for the filter page. Each row of Page.FilterLines is a VFilterLine (header
    /// picker, type picker, value picker or value box, remove button). FilterLines[i] belongs to
    /// Page.FilterLines row i, so both lists must stay the same length and in the same order.
    /// </summary>
    public class FilterPR : PagePresenterBase<DataSource, FilterVPage>
    {
        #region Properties

        #region Constructors.
        public FilterPR() { } 
        #endregion

        /// <summary>
        /// Raised each time a line is added to the page's filter lines; the page shows the newest.
        /// </summary>
        public event Action<VDynamicLayout<VFilterLine>> OnFilterLayoutChanged;

        /// <summary>
        /// Apply needs a data source; clear needs a line to clear.
        /// </summary>
        public bool CanApplyFilter => TheDS != null && TheDS.Headers != null;

        public bool CanClearFilter => FilterLines != null && FilterLines.Count > 0;

        /// <summary>
        /// The data source filtered (the model).
        /// </summary>
        public DataSource TheDS => Model;

        #region Method overrides.
        /// <summary>
        /// Parameters: the data source to filter and the listing's current lines (copied, so the
        /// listing keeps its own until the filter is applied); without lines, those kept with the
        /// data source.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            parameters = parameters ?? new object[0];
            Model = parameters.OfType<DataSource>().FirstOrDefault() ?? new DataSource();
            _dataSourceId = Model.Id;
            AllHeaders = Model.Headers ?? new List<HeaderConfig>();
            var lines = parameters.OfType<List<RowFormula>>().FirstOrDefault() ?? (Model.Headers == null ? new List<RowFormula>() : Model.ReadFilters());
            FilterLines = lines.Select(Copy).ToList();
            _selectedOptions = new Dictionary<Guid, DataSource>();
            Page = new FilterVPage();
            Title = "Filter " + Model.Name;
        }

        protected override void InitialisePage()
        {
            Page.AddBtn.Text = "Add";
            Page.ApplyBtn.Text = "Apply";
            Page.ClearBtn.Text = "Clear";
            Page.AddBtn.Tapped = v => AddFilterLine();
            Page.ApplyBtn.Tapped = v => ApplyFilter();
            Page.ClearBtn.Tapped = v => ClearFilter();
            DrawFilterLines();
        }
        #endregion

        /// <summary>
        /// Builds one page row per filter line; with none, the page is told its lines are gone.
        /// </summary>
        public void DrawFilterLines()
        {
            Page.FilterLines.Clear();
            if (FilterLines.Count == 0)
                OnFilterLayoutChanged?.Invoke(Page.FilterLines);
            for (int i = 0; i < FilterLines.Count; i++)
                AddPageLine(i);
        }

        private void AddPageLine(int idx)
        {
            var line = new VFilterLine
            {
                HeaderPckr = new VPicker(),
                TypePckr = new VPicker(),
                ValuePckr = new VMultiPicker(),
                ValueBox = new VTextBox(),
                RemoveBtn = new VButton(),
                Index = idx
            };
            line.HeaderPckr.Parent = line;
            line.TypePckr.Parent = line;
            line.ValuePckr.Parent = line;
            line.ValueBox.Parent = line;
            line.HeaderPckr.Items = GetHeaderItems(idx);
            line.HeaderPckr.SelectedIndex = GetHeaderSelectedIndex(idx);
            line.HeaderPckr.SelectionChanged = HeaderChanged;
            line.TypePckr.SelectionChanged = TypeChanged;
            line.ValuePckr.SelectionChanged = ValuePickerChanged;
            line.ValueBox.TextChanged = ValueBoxChanged;
            line.RemoveBtn.Text = "X";
            line.RemoveBtn.Tapped = v => RemoveFilterLine(Page.FilterLines.IndexOf(line));
            Page.FilterLines.Add(line);
            DrawFilterLineItemTexts(idx);
            OnFilterLayoutChanged?.Invoke(Page.FilterLines);
        }

        /// <summary>
        /// A new line on the first filterable column.
        /// </summary>
        public void AddFilterLine()
        {
            var first = FilterableHeaders().FirstOrDefault();
            if (first == null) return;
            FilterLines.Add(new RowFormula { Header = AllHeaders.IndexOf(first), HeaderName = first.Name, HeaderType = first.DataType, FilterType = SupportedTypes(first)[0], DataValue = "", InUse = true });
            AddPageLine(FilterLines.Count - 1);
        }

        public void RemoveFilterLine(int idx)
        {
            if (idx < 0 || idx >= FilterLines.Count) return;
            FilterLines.RemoveAt(idx);
            DrawFilterLines();
        }

        /// <summary>
        /// Publishes the lines that carry a value as the data source's filter state (on), then
        /// leaves the screen; the listing applies it.
        /// </summary>
        public void ApplyFilter()
        {
            foreach (var f in FilterLines)
                f.InUse = !string.IsNullOrEmpty(f.DataValue) || (f.DataValues != null && f.DataValues.Count > 0);
            Publish(new FilterState { DataSourceId = _dataSourceId, Filters = FilterLines.ToList(), On = true });
            ExitPage();
        }

        /// <summary>
        /// Drops every line and publishes the filter as off.
        /// </summary>
        public void ClearFilter()
        {
            FilterLines.Clear();
            DrawFilterLines();
            Publish(new FilterState { DataSourceId = _dataSourceId, Filters = new List<RowFormula>(), On = false });
        }

        private static void Publish(FilterState state)
        {
            AppConfig.MessengerHub?.Publish(state);
        }

        #region Handle visual interactions - VPicker events
        /// <summary>
        /// Returns the VFilterLine of row a, or null past the last row.
        /// </summary>
        private VFilterLine FilterLine(int a)
        {
            return a >= 0 && a < Page.FilterLines.Count ? Page.FilterLines[a] : null;
        }

        /// <summary>
        /// The row of the line holding the picker or box.
        /// </summary>
        private int IndexOfLine(VElement control)
        {
            return Page.FilterLines.Children.FindIndex(l => l == control.Parent || l.HeaderPckr == control || l.TypePckr == control || l.ValuePckr == control || l.ValueBox == control);
        }

        /// <summary>
        /// Moves focus to the next row's value picker. On the last row it does nothing. The bound
        /// is FilterLines.Count, which relies on the row/line pairing.
        /// </summary>
        private void FBAfter(int a)
        {
            if (a + 1 < FilterLines.Count)
                FilterLine(a + 1).FocusValuePicker();
        }

        /// <summary>
        /// Moves focus to the previous row's value picker. On the first row it does nothing.
        /// </summary>
        private void FBBefore(int a)
        {
            if (a - 1 >= 0)
                FilterLine(a - 1).FocusValuePicker();
        }

        // Header picker.
        public int GetHeaderSelectedIndex(int filterIdx)
        {
            var h = GetDSHeaderForFilter(filterIdx);
            if (h == null)
                return -1;

            var hIdx = FilterableHeaders().IndexOf(h);
            return hIdx;
        }

        /// <summary>
        /// The row index is the position of the picker's line in the page's lines.
        /// </summary>
        public void HeaderChanged(VPicker vpckr)
        {
            var idx = IndexOfLine(vpckr);
            if (idx < 0 || vpckr.SelectedIndex < 0) return;
            var h = FilterableHeaders()[vpckr.SelectedIndex];
            // h0 is resolved before the header is overwritten, so it holds the header the line had
            // before this change.
            var h0 = this.GetDSHeaderForFilter(idx);

            // PrevDataValue keeps the previous value only when a header was already set, so the
            // first choice leaves it as it was.
            if (h0 != null)
                FilterLines[idx].PrevDataValue = FilterLines[idx].DataValue;
            FilterLines[idx].Header = AllHeaders.IndexOf(h);
            FilterLines[idx].HeaderName = h.Name;
            FilterLines[idx].HeaderType = h.DataType;
            
            // Reselecting the same header keeps the operator and values. A new header resets the
            // operator to the first of its supported types and clears the values.
            if (h0 != h)
            {
                FilterLines[idx].FilterType = SupportedTypes(h)[0];
                FilterLines[idx].DataValue = "";
                FilterLines[idx].DataValues = null;

                DrawFilterLineItemTexts(idx);
            }
            // Focus advances even when the header did not change.
            FBAfter(idx);
        }

        public List<VPickerItem> GetHeaderItems(int idx)
        {
            // Index is the header's position among the filterable headers, the same index
            // GetHeaderSelectedIndex returns.
            var headers = FilterableHeaders();
            return headers.Select(h2 => new VPickerItem() { ID = AllHeaders.IndexOf(h2).ToString(), Index = headers.IndexOf(h2), Text = h2.Name }).ToList();
        }

        /// <summary>
        /// The columns a filter can use: those not set to DisableFilter.
        /// </summary>
        private List<HeaderConfig> FilterableHeaders()
        {
            return AllHeaders.Where(h => !h.DisableFilter).ToList();
        }

        // Type picker.
        public int GetTypeSelectedIndex(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (idx > -1 && h != null)
            {
                var ti = SupportedTypes(h).IndexOf(FilterLines[idx].FilterType);
                return ti;
            }

            return -1;
        }

        /// <summary>
        /// The operators a column's type supports (RowFilterType codes): numbers and dates
        /// compare, text also matches parts and patterns.
        /// </summary>
        public static List<string> SupportedTypes(HeaderConfig h)
        {
            switch (h.DataType)
            {
                case ItemDataType.Number:
                case ItemDataType.Duration:
                case ItemDataType.DateTime:
                    return new List<string> { RowFilterType.EQUALS, RowFilterType.NOT_EQUALS, RowFilterType.LESS_THAN, RowFilterType.LESS_THEN_EQUAL, RowFilterType.GREATER_THAN, RowFilterType.GREATER_THAN_EQUAL, RowFilterType.IN, RowFilterType.NOT_IN };
                default:
                    return new List<string> { RowFilterType.EQUALS, RowFilterType.NOT_EQUALS, RowFilterType.CONTAINS, RowFilterType.NOT_CONTAINS, RowFilterType.STARTS_WITH, RowFilterType.IN, RowFilterType.NOT_IN, RowFilterType.REGEX };
            }
        }

        /// <summary>
        /// The selected index is taken into the header's supported types. Any operator change,
        /// even to the same operator, clears the values.
        /// </summary>
        public void TypeChanged(VPicker vpckr)
        {
            var idx = IndexOfLine(vpckr);
            var h = GetDSHeaderForFilter(idx);
            if (h == null || vpckr.SelectedIndex < 0) return;
            var opType = SupportedTypes(h)[vpckr.SelectedIndex];
            FilterLines[idx].FilterType = opType;
            FilterLines[idx].DataValue = "";
            FilterLines[idx].DataValues = null;

            DrawFilterLineItemTexts(idx);

            FBAfter(idx);
        }

        /// <summary>
        /// Lists each operator of the header in order, its text the operator's display name. ID is
        /// the operator's code.
        /// </summary>
        public List<VPickerItem> GetTypeItems(int idx)
        {
            List<VPickerItem> vpis = new List<VPickerItem>();
            var h = GetDSHeaderForFilter(idx);
            if (h == null) return vpis;

            SupportedTypes(h).ForEach(v => vpis.Add(new VPickerItem() { ID = v, Index = vpis.Count, Text = RowFilterType.DisplayNames[v] }));

            return vpis;
        }

        // Value picker.
        /// <summary>
        /// Values are chosen from a list for equality and in/not in; other operators take typed
        /// text.
        /// </summary>
        public bool ValuePickerVisible(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (idx == -1 || h == null)
                return false;

            var op = FilterLines[idx].FilterType;
            return op == RowFilterType.EQUALS || op == RowFilterType.NOT_EQUALS || op == RowFilterType.IN || op == RowFilterType.NOT_IN;
        }

        /// <summary>
        /// Every operator compares against a value.
        /// </summary>
        public bool FilterNeedsValue(int idx)
        {
            return GetDSHeaderForFilter(idx) != null;
        }

        /// <summary>
        /// With no header, the value type defaults to String.
        /// </summary>
        public ItemDataType GetValueType(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (idx == -1 || h == null)
                return ItemDataType.String;

            return h.DataType;
        }

        /// <summary>
        /// The value shown: several values (in/not in) joined with ", ".
        /// </summary>
        public string GetValueSelectedText(int idx)
        {
            if (idx < 0)
                return "";

            if (FilterNeedsValue(idx) == false)
                return "";

            var h = GetDSHeaderForFilter(idx);
            if (h == null)
                return "";

            var f = FilterLines[idx];
            if (f.DataValues != null && f.DataValues.Count > 0)
                return string.Join(", ", f.DataValues);

            return f.DataValue ?? "";
        }

        /// <summary>
        /// The data source linked by ID; null when there is none.
        /// </summary>
        private DataSource FormOption(Guid a)
        {
            DataSource ds;
            if (!_selectedOptions.TryGetValue(a, out ds))
                _selectedOptions[a] = ds = DataSource.Get(a);
            return ds;
        }

        /// <summary>
        /// The choices for a line's value: a column linked to another data source lists that
        /// source's titles; a date column offers yesterday, today and tomorrow first; then the
        /// column's distinct values in all the data source's rows (not only those filtered).
        /// </summary>
        public List<VPickerItem> GetValueItems(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (h == null)
                return new List<VPickerItem>();

            var values = new List<KeyValuePair<string, string>>();
            if (h.RefId != null && FormOption(h.RefId.Value) != null)
            {
                var ds = FormOption(h.RefId.Value);  // Get linked datasource.
                values.AddRange((ds.Rows ?? new List<RowData>()).Select(r => new KeyValuePair<string, string>(ds.GetDefaultTitleText(r) ?? r.Data.FirstOrDefault(), ds.GetDefaultTitleText(r) ?? r.Data.FirstOrDefault())));
            }
            else
            {
                if (h.DataType == ItemDataType.DateTime)
                {
                    var format = TheDS.GetDateFormat() ?? "yyyy-MM-dd";
                    values.Add(new KeyValuePair<string, string>(Strings.Yesterday, DateTime.Today.AddDays(-1).ToString(format)));
                    values.Add(new KeyValuePair<string, string>(Strings.Today, DateTime.Today.ToString(format)));
                    values.Add(new KeyValuePair<string, string>(Strings.Tomorrow, DateTime.Today.AddDays(1).ToString(format)));
                }
                var col = AllHeaders.IndexOf(h);
                values.AddRange((TheDS.HashRows ?? new HashSet<RowData>()).Where(r => col < r.Data.Count && !string.IsNullOrEmpty(r.Data[col]))
                    .Select(r => r.Data[col]).Distinct().OrderBy(v => v).Select(v => new KeyValuePair<string, string>(v, v)));
            }
            var model = values.GroupBy(v => v.Value).Select(g => g.First()).Select((v, i) => new VPickerItem() { Text = v.Key, ID = v.Value, Index = i + 1 }).ToList();
            model.Insert(0, new VPickerItem() { Text = Strings.Select, ID = "", Index = 0 });
            return model;
        }

        /// <summary>
        /// The IDs of the chosen items, the "Select" entry (empty ID) left out.
        /// </summary>
        private List<string> SelectedValues(VMultiPicker picker)
        {
            var items = picker.Items ?? new List<VPickerItem>();
            return picker.SelectedIndices.Where(i => i >= 0 && i < items.Count).Select(i => items[i].ID).Where(v => !string.IsNullOrEmpty(v)).ToList();
        }

        public void ValuePickerChanged(VMultiPicker vpckr)
        {
            var idx = IndexOfLine(vpckr);
            if (idx < 0) return;
            var selecteds = SelectedValues(vpckr);
            var op = FilterLines[idx].FilterType;

            // An empty selection clears the value. In and not in take every chosen value; the
            // other operators the first.
            if (selecteds.Count == 0)
            {
                FilterLines[idx].DataValue = "";
                FilterLines[idx].DataValues = null;
            }
            else if (op == RowFilterType.IN || op == RowFilterType.NOT_IN)
            {
                FilterLines[idx].DataValues = selecteds;
                FilterLines[idx].DataValue = string.Join(",", selecteds);
            }
            else
            {
                FilterLines[idx].DataValue = selecteds[0];
                FilterLines[idx].DataValues = null;
            }
            FilterLines[idx].InUse = selecteds.Count > 0;

            FBAfter(idx);
        }

        public void ValueBoxChanged(VTextBox box)
        {
            var idx = IndexOfLine(box);
            if (idx < 0) return;
            FilterLines[idx].DataValue = box.Text ?? "";
            FilterLines[idx].DataValues = null;
            FilterLines[idx].InUse = !string.IsNullOrEmpty(box.Text);
        }

        /// <summary>
        /// Shows the line's header, operator and value, and which value control it uses.
        /// </summary>
        private void DrawFilterLineItemTexts(int idx)
        {
            var line = FilterLine(idx);
            if (line == null) return;
            line.HeaderPckr.SelectedIndex = GetHeaderSelectedIndex(idx);
            line.TypePckr.Items = GetTypeItems(idx);
            line.TypePckr.SelectedIndex = GetTypeSelectedIndex(idx);
            var pick = ValuePickerVisible(idx);
            line.ValuePckr.Visible = pick;
            line.ValueBox.Visible = !pick && FilterNeedsValue(idx);
            if (pick)
            {
                var items = GetValueItems(idx);
                var chosen = FilterLines[idx].DataValues ?? new List<string> { FilterLines[idx].DataValue };
                line.ValuePckr.Items = items;
                line.ValuePckr.SelectedIndices = items.Where(i => !string.IsNullOrEmpty(i.ID) && chosen.Contains(i.ID)).Select(i => i.Index).ToList();
            }
            else
            {
                line.ValueBox.Text = GetValueSelectedText(idx);
            }
        }
        #endregion

        /// <summary>
        /// The header the line filters on; null when its column is not among the filterable
        /// headers.
        /// </summary>
        public HeaderConfig GetDSHeaderForFilter(int idx)
        {
            if (idx < 0 || idx >= FilterLines.Count)
                return null;
            var col = FilterLines[idx].Header;
            var dsh = col >= 0 && col < AllHeaders.Count ? AllHeaders[col] : null;
            if (dsh != null)
            {
                var hs = FilterableHeaders();
                if (hs.Contains(dsh) == false)
                {
                    var ho = hs.Where(h => h.Name == dsh.Name).FirstOrDefault();
                    if (ho != null)
                        return ho;
                }
                else
                    return dsh;
            }
            return null;
        }

        private static RowFormula Copy(RowFormula f)
        {
            return new RowFormula { Header = f.Header, HeaderName = f.HeaderName, HeaderType = f.HeaderType, FilterType = f.FilterType, DataName = f.DataName, DataValue = f.DataValue, PrevDataValue = f.PrevDataValue, InUse = f.InUse, DataValues = f.DataValues?.ToList() };
        }

        #region Release
        public override void Release()
        {
            OnFilterLayoutChanged = null;
            _selectedOptions?.Clear();
            base.Release();
        }
        #endregion

        private Guid _dataSourceId;
        private System.Collections.Generic.Dictionary<string, string> _filters;
        private List<RowFormula> FilterLines { get; set; }
        private List<HeaderConfig> AllHeaders { get; set; }
        private Dictionary<Guid, DataSource> _selectedOptions;
        #endregion
    }
}
