using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using Synotec.Mobile.Helpers;
using Synotec.Common;
using Synotec.Resources;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Presenter for the filter page. Each row of Page.FilterStack is a VLayout whose child 0 is
    /// the VFilterLine and child 2 is the value control. FilterLines[i] belongs to FilterStack row
    /// i, so both lists must stay the same length and in the same order.
    /// </summary>
    public class FilterPR : PagePresenterBase<DataSource, FilterVPage>
    {
        #region Properties

        #region Constructors.
        public FilterPR() { } 
        #endregion
        
        #region Method overrides.
        protected override void InitialiseModel(object[] parameters)
        {
        }

        protected override void InitialisePage()
        {
        }
        #endregion

        #region Handle visual interactions - VPicker events
        /// <summary>
        /// Returns the VFilterLine of row a. Each step uses an "as" cast, so a row laid out
        /// differently gives null rather than a cast exception.
        /// </summary>
        private VFilterLine FilterLine(int a)
        {
            return ((((Page.FilterStack.Children[a]) as VLayout).Children[0]) as VFilterLine);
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

            var hIdx = TheDS.Headers.IndexOf(h);
            return hIdx;
        }

        /// <summary>
        /// The row index is the position of the picker's grandparent, the row VLayout, in the
        /// stack.
        /// </summary>
        public void HeaderChanged(VPicker vpckr)
        {
            var idx = Page.FilterStack.IndexOf(vpckr.Parent.Parent);
            var h = TheDS.Headers[vpckr.SelectedItems[0]];
            // h0 is resolved before IDSH is overwritten, so it holds the header the line had
            // before this change.
            var h0 = this.GetDSHeaderForFilter(idx);

            // PreviousIDSH changes only when a header was already set, so the first choice leaves
            // it as it was.
            if (FilterLines[idx].IDSH != null)
                FilterLines[idx].PreviousIDSH = FilterLines[idx].IDSH;
            FilterLines[idx].IDSH = h;
            
            // Reselecting the same header keeps the operator and values. A new header resets the
            // operator to the first entry of its comma-separated SupportedTypes and clears both
            // values.
            if (h0 != h)
            {
                FilterLines[idx].Operator = Common.Array.ParseString<ItemDataFilterType>(h.SupportedTypes.Split(',')[0])[0];
                FilterLines[idx].Value = "";
                FilterLines[idx].Value2 = "";

                // Visibility, resize and text updates are grouped between BeginUpdate and
                // EndUpdate.
                Page.FilterStack.BeginUpdate();

                (Page.FilterStack.Children[idx] as VLayout).Children[2].IsVisible = FilterNeedsValue(idx);
                (Page.FilterStack.Children[idx] as VLayout).Children[2].Resize();
                (Page.FilterStack.Children[idx] as VLayout).ChildrenNeedResizing = true;

                DrawFilterLineItemTexts(idx);

                Page.FilterStack.EndUpdate();
            }
            // Focus advances even when the header did not change.
            FBAfter(idx);
        }

        public List<VPickerItem> GetHeaderItems(int idx)
        {
            // Position is the header's index in TheDS.Headers, the same index
            // GetHeaderSelectedIndex returns.
            return this.TheDS.Headers.Where(h => h.HINDEX == -1 || (TheDS.Headers.FirstOrDefault(th => th.HINDEX == h.HINDEX) == null)).Select(h2 => new VPickerItem() { ID = h2.ID.ToString(), Position = this.TheDS.Headers.IndexOf(h2), Value = h2.HTITL }).ToList();
        }

        // Type picker.
        public int GetTypeSelectedIndex(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (idx > -1 && h != null && (FilterLines[idx].Value != "" || FilterLines[idx].Value2 != ""))
            {
                List<ItemDataFilterType> types = h.SupportedTypes.Split(',').Select(s => Enum.Parse(typeof(ItemDataFilterType), s)).Cast<ItemDataFilterType>().ToList();
                var ti = types.IndexOf(FilterLines[idx].Operator);
                return ti;
            }

            return -1;
        }

        /// <summary>
        /// The selected index is taken into the comma-split SupportedTypes. Any operator change,
        /// even to the same operator, clears Value and Value2.
        /// </summary>
        public void TypeChanged(VPicker vpckr)
        {
            var idx = Page.FilterStack.IndexOf(vpckr.Parent.Parent);
            var h = GetDSHeaderForFilter(idx);
            var opType = (ItemDataFilterType)Enum.Parse(typeof(ItemDataFilterType), h.SupportedTypes.Split(',')[vpckr.SelectedItems[0]]);
            FilterLines[idx].Operator = opType;
            FilterLines[idx].Value = "";
            FilterLines[idx].Value2 = "";

            Page.FilterStack.BeginUpdate();

            (Page.FilterStack.Children[idx] as VLayout).Children[2].IsVisible = FilterNeedsValue(idx);
            (Page.FilterStack.Children[idx] as VLayout).Children[2].Resize();
            (Page.FilterStack.Children[idx] as VLayout).ChildrenNeedResizing = true;

            DrawFilterLineItemTexts(idx);

            Page.FilterStack.EndUpdate();
            FBAfter(idx);
        }

        /// <summary>
        /// Lists each operator whose name occurs in SupportedTypes, in enum declaration order. ID
        /// is the operator's integer value.
        /// </summary>
        public List<VPickerItem> GetTypeItems(int idx)
        {
            List<VPickerItem> vpis = new List<VPickerItem>();
            var h = GetDSHeaderForFilter(idx);

            Enum.GetValues(typeof(ItemDataFilterType))
                .OfType<ItemDataFilterType>()
                .Where(type => h.SupportedTypes.Contains(type.ToString())).ToList()
                .ForEach(v => vpis.Add(new VPickerItem() { ID = ((int)v).ToString(), Value = v.ToString() }));

            return vpis;
        }

        // Value picker.
        public bool ValuePickerVisible(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (idx == -1 || h == null)
                return false;

            if (FilterLines[idx].Operator == ItemDataFilterType.Between)
                return true;

            return !(h == null || h.TypeEnum == ItemDataType.Boolean || h.TypeEnum == ItemDataType.Date || FilterLines[idx].Operator == ItemDataFilterType.IsNull || FilterLines[idx].Operator == ItemDataFilterType.NotNull);
        }

        /// <summary>
        /// With no header, the value type defaults to String. A LinkFromView column takes integer
        /// values when the operator is Between, or when it links to a data source by ID.
        /// </summary>
        public ItemDataType GetValueType(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (idx == -1 || h == null)
                return ItemDataType.String;

            if (h.Type == ItemDataType.LinkFromView)
            {
                if (FilterLines[idx].Operator == ItemDataFilterType.Between)
                    return ItemDataType.Integer;

                if (h.TypeEnum == ItemDataType.LinkFromView && (h as HeaderView).PreValue == PreValue.DataSource && (h as HeaderView).DataSourceUseId == true)
                    return ItemDataType.Integer;
            }

            return h.TypeEnum;
        }

        /// <summary>
        /// Boolean and Date values are returned as stored, which is the picker ID, for example
        /// "true" or "Date.Today".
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

            if (h.TypeEnum == ItemDataType.Boolean)
                return FilterLines[idx].Value;
            else if (h.TypeEnum == ItemDataType.Date)
                return FilterLines[idx].Value;

            // For ID-keyed links, Value holds a row ID. The text shown comes from the parent data
            // source's primary display column, and Value must match an existing row ID.
            if (h.Type == ItemDataType.LinkFromView && (h as HeaderView).PreValue == PreValue.DataSource && (h as HeaderView).DataSourceUseId == true)
            {
                var ds = ApplicationModel.AllDataSources.Where(d => d.ID == Common.RAZ.ParseString<Guid>(EVControl<VPicker>(Page.FilterStack, idx).SelectedItems[0])).FirstOrDefault();
                if (ds == null)
                    return "";

                var pHdrDS = ApplicationModel.AllDataSources.Where(d => d.IsParentDataSource == true && (d.ID == h.Value || d.DataSourceID == h.Value)).First();
                var opts = ds.Data.Select(r => new VPickerItem() { Value = r.Values[pHdrDS.Headers.IndexOf(pHdrDS.Headers.Where(h2 => h2.HTITL == pHdrDS.PrimaryDisplayHeader).First())], ID = r.ID.ToString() });
                return opts.Where(o => o.ID == FilterLines[idx].Value).First().Value;
            }

            return FilterLines[idx].Value;
        }

        /// <summary>
        /// First throws InvalidOperationException when no data source has the given ID.
        /// </summary>
        private DataSource FormOption(Guid a)
        {
            return ApplicationModel.AllDataSources.Where(d => d.ID == a).First();
        }

        /// <summary>
        /// Each list begins with a "Select" entry whose ID is empty, meaning no value chosen. Types
        /// not handled here return null rather than an empty list.
        /// </summary>
        public List<VPickerItem> GetValueItems(int idx)
        {
            var h = GetDSHeaderForFilter(idx);
            if (h == null)
                return new List<VPickerItem>();

            if (h.TypeEnum == ItemDataType.Boolean)
                return new List<VPickerItem>() {
                    new VPickerItem() { Value = Strings.Select, ID = "" },
                    new VPickerItem() { Value = Strings.True, ID = "true" },
                    new VPickerItem() { Value = Strings.False, ID = "false" }
                };
            else if (h.TypeEnum == ItemDataType.Date)
                return new List<VPickerItem>()
                {
                    new VPickerItem() { Value = Strings.Select, ID = "" },
                    new VPickerItem() { Value = Strings.Yesterday, ID = "Date.Yesterday" },
                    new VPickerItem() { Value = Strings.Today, ID = "Date.Today" },
                    new VPickerItem() { Value = Strings.Tomorrow, ID = "Date.Tomorrow" },
                    new VPickerItem() { Value = Strings.LastWeek, ID = "Date.LastWeek" },
                    new VPickerItem() { Value = Strings.ThisWeek, ID = "Date.ThisWeek" },
                    new VPickerItem() { Value = Strings.NextWeek, ID = "Date.NextWeek" },
                    new VPickerItem() { Value = Strings.LastMonth, ID = "Date.LastMonth" },
                    new VPickerItem() { Value = Strings.ThisMonth, ID = "Date.ThisMonth" },
                    new VPickerItem() { Value = Strings.NextMonth, ID = "Date.NextMonth" },
                };            
            else if (h.Type == ItemDataType.LinkFolder)
            {
                // The linked data source is the one whose DataSourceID equals this data source's
                // ID.
                var ds = ApplicationModel.AllDataSources.Where(d => d.DataSourceID == this.TheDS.ID).First();  // Get linked datasource.
                var opts = ds.ToPickerModel();

                opts.Insert(0, new VPickerItem() { Value = Strings.Select, ID = "" });
                return opts;
            }
            else if (h.Type == ItemDataType.LinkFromView)
            {
                if ((h as HeaderView).PreValue == PreValue.DataSource)
                {
                    DataSource ds = ApplicationModel.AllDataSources.Where(d => d.Name == h.ValueSource || d.ID == h.Value).First();
                    var opts = ds.ToPickerModel((h as HeaderView).DataSourceUseId == true);

                    opts.Insert(0, new VPickerItem() { Value = Strings.Select, ID = "" });
                    return opts;
                }
                else if ((h as HeaderView).PreValue == PreValue.DataSourceVertical)
                {
                    DataSource ds = ApplicationModel.AllDataSources.Where(d => d.Name == h.ValueSource || d.ID == h.Value).First();

                    string column = (h as HeaderView).PreValueDatasourceVerticalColumn;

                    // Find index of settings column.
                    int colIdx = ApplicationModel.AllDataSources.Where(d => d.DataSourceID == ds.ID && d.DataSourceType == DataSourceType.Settings).ElementAt(0).Headers.IndexOf(ds.Headers.FirstOrDefault(c => c.HINDEX == ds.Headers.IndexOf(ds.Headers.FirstOrDefault(h2 => h2.HTITL == column))));

                    // Rows are listed in RVINT order. ID and Value are both the cell text, so the
                    // text itself is stored as the filter value.
                    Func<RowData, int> cmp = r => r.RVINT;

                    var model = ds.Data.OrderBy(cmp).Select(r => new VPickerItem() { ID = r.Values[colIdx], Value = r.Values[colIdx] }).ToList();
                    model.Insert(0, new VPickerItem() { Value = Strings.Select, ID = "" });

                    return model;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the selected GUID strings to row indexes in TheDS.Rows. An ID with no matching row
        /// gives -1.
        /// </summary>
        private List<int> SelectedRowIndexes(int a)
        {
            return (EVControl<VMultiPicker>(Page.FilterStack, a).SelectedItems.Select(s => (TheDS.Rows.FindIndex(r => r.ID == Common.RAZ.ParseString<Guid>(s))))).ToList();
        }

        /// <summary>
        /// Returns the selected rows in TheDS.Rows order, not in selection order. b is set only for
        /// LinkFromView headers with a DataSource pre-value and is null otherwise.
        /// </summary>
        private List<RowData> SelectedRows(int a, out DataSource b)
        {
            var h = GetDSHeaderForFilter(a);
            var headerIndex = this.TheDS.Headers.IndexOf(h);

            var selectedIndexes = EVControl<VMultiPicker>(Page.FilterStack, a).SelectedItems.Select(s => (TheDS.Rows.FindIndex(r => r.ID == Common.RAZ.ParseString<Guid>(s))));
            var selecteds = this.TheDS.Rows.Where(r => selectedIndexes.Contains(this.TheDS.Rows.IndexOf(r))).ToList();

            DataSource ds = null;
            if (h.Type == ItemDataType.LinkFromView)
            {
                var viewDSHeader = (h as HeaderView);
                if (viewDSHeader.PreValue == PreValue.DataSource)
                    ds = ApplicationModel.AllDataSources.Where(d => d.ID == viewDSHeader.Value).First();
            }

            b = ds;
            return selecteds;
        }

        public void ValuePickerChanged(VMultiPicker vpckr)
        {
            var idx = Page.FilterStack.IndexOf(vpckr.Parent.Parent);
            var h = GetDSHeaderForFilter(idx);

            // The link branch covers only EqualTo and Between on LinkFromView headers. All other
            // cases take the else branch.
            if (System.Array.IndexOf(new ItemDataFilterType[] { ItemDataFilterType.EqualTo, ItemDataFilterType.Between }, FilterLines[idx].Operator) != -1 && h.Type == ItemDataType.LinkFromView)
            {
                var hv = (h as HeaderView);
                DataSource ds;
                var selecteds = SelectedRows(idx, out ds);

                if (System.Array.IndexOf(new PreValue[]{ PreValue.DataSource }, hv.PreValue) != -1)
                {
                    // Narrows the selection to the first selected row. This needs at least one row
                    // selected.
                    EVControl<VMultiPicker>(Page.FilterStack, idx).SelectedItems.Clear();
                    EVControl<VMultiPicker>(Page.FilterStack, idx).SelectedItems.Add(selecteds[0].ID.ToString());

                    var pDS = ApplicationModel.AllDataSources.Where(d => d.IsParentDataSource == true && (d.ID == hv.Value || d.DataSourceID == hv.Value)).First();
                    var pDSHeader = pDS.Headers.Where(h2 => h2.HTITL == pDS.PrimaryDisplayHeader).First();
                    var pDSHeaderIndex = pDS.Headers.IndexOf(pDSHeader);

                    // Value becomes that row's cell at the parent's primary display header index.
                    FilterLines[idx].Value = selecteds[0][pDSHeaderIndex];
                    DrawFilterLineItemTexts(idx);
                }
            }
            else
            {
                var selectedIndexes = EVControl<VMultiPicker>(Page.FilterStack, idx).SelectedItems.Select(s => (TheDS.Rows.FindIndex(r => r.ID == Common.RAZ.ParseString<Guid>(s))));
                var selecteds = this.TheDS.Rows.Where(r => selectedIndexes.Contains(this.TheDS.Rows.IndexOf(r))).ToList();

                // An empty selection clears only Value. Value2 is kept and the texts are not
                // redrawn.
                if (selecteds.Count() == 0)
                    FilterLines[idx].Value = "";
                else
                {
                    FilterLines[idx].Value = selecteds[0][TheDS.Headers.IndexOf(h)];

                    // Between takes Value from the first selected row and Value2 from the second,
                    // both in data-source row order, so it needs two selections.
                    if (System.Array.IndexOf(new ItemDataFilterType[] { ItemDataFilterType.Between }, FilterLines[idx].Operator) != -1)
                        FilterLines[idx].Value2 = selecteds[1][TheDS.Headers.IndexOf(h)];

                    DrawFilterLineItemTexts(idx);
                }
            }

            FBAfter(idx);
        }
        #endregion

        /// <summary>
        /// Resolves the stored IDSH against the headers offered in the picker. If IDSH is not among
        /// them, it falls back to an offered header with the same title and an HINDEX other than
        /// -1. Returns null when IDSH is unset or nothing matches.
        /// </summary>
        public HeaderConfig GetDSHeaderForFilter(int idx)
        {
            var dsh = FilterLines[idx].IDSH;
            if (dsh != null)
            {
                var hs = TheDS.Headers.Where(h => h.HINDEX == -1 || TheDS.Headers.FirstOrDefault(th => th.HINDEX == h.HINDEX) == null).ToList();
                if (hs.Contains(dsh) == false)
                {
                    var ho = hs.Where(h => h.HINDEX != -1 && h.HTITL == dsh.HTITL).FirstOrDefault();
                    if (ho != null)
                        return ho;
                }
                else
                    return dsh;
            }
            return null;
        }

        #region Release
        public override void Release()
        {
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
