/*
 * Shows a table question built from comma-separated lines held on the element, with optional
 * paging and a search box driven by element attributes. InitialiseView joins the DB, file, query
 * and remote text, skips its first line and makes one TableRow per remaining line; _locateRows
 * then lays out the current page (every row when paging is off) and _sentData writes DB values
 * into matching cells. A search stores the box text, and ResetGrid clears the row lists and runs
 * InitialiseView again, while Previous and Next move CurrentPage and lay out again.
 * PropogateRowData fills cells that a '!' search matches from file, remote or query rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorriTia.Core.Model;
using TorriTia.Core.Model.Visit;
using TorriTia.Core.Model.Logic;
using TorriTia.Core.Model.Data;


using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Services;
using Synotec.Mobile.Services.Data;
using Synotec.Mobile.Platforms;
using Synotec.Mobile.Services.Repository;
using Synotec.Mobile.Presenters.FormPages;
using Synotec.Mobile.Presenters.FormPageItems;
using Synotec.Mobile.Presenters.Questions;

using Synotec.Common;
using System.Data;
using System.Collections;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class TableSectionWidgetPR : FormWidgetPresenter<TableSectionVWidget>
    {
        private VButton _previousBtn;
        private VButton _nextBtn;
        private VButton _searchBtn;
        private VLabel _lblPgNum;
        
        /// <summary>
        /// The search box; _sentData compares its text with _lastSearch to decide whether a search
        /// is new.
        /// </summary>
        VTextBox sbar;
        private VView _stackView;
        /// <summary>
        /// The response label added by AddResponse, kept so a later run can remove it before adding
        /// its replacement.
        /// </summary>
        private StringVWidget _response;
        
        /// <summary>
        /// Row lists. _TableRows holds the rows built from the element's text and laid out by
        /// _locateRows; _dbrows, when not empty, replaces the raw DB lines in _sentData;
        /// _remoterows is built on demand by PropogateRowData for 'R' cells, and the query lists
        /// are read for 'L' and 'RQ' cells. ResetGrid clears them all.
        /// </summary>
        private List<TableRow> _dbrows;
        private List<TableRow> _fileRows;
        private List<TableRow> _remoterows;
        private List<TableRow> _localQueryRows;
        private List<TableRow> _remoteQueryRows;
        private List<TableRow> _TableRows;

        private List<VLabel> columnHeaders;
        private List<Answer> answers;

        /// <summary>
        /// When not empty, _locateRows narrows the columns to those of the first shown row whose
        /// position is in this list.
        /// </summary>
        private List<int> hiddenColumnIndexes { get; set; }
        /// <summary>
        /// When true, InitialiseView loads no rows, a '!' search passes the search key instead of
        /// the matched value, and remote rows drop their first cell.
        /// </summary>
        private Boolean LimitReturnedColumns { get; set; }
        public bool PagingAndSearchEnabled { get; set; }
        public PageDirection PageDirection { get; set; }
        private string _lastSearch;        

        public int PageSize { get; private set; }
        public int CurrentPage { get; private set; }
        /// <summary>
        /// Zero-based index of the last page: 10 rows at PageSize 5 give 2 - 1 = 1, 11 rows give 2
        /// - 0 = 2, and 0 rows give -1.
        /// </summary>
        public int LastPage
        {
            get
            {
                return (int)((double)_TableRows.Count() / (double)PageSize) - (_TableRows.Count() % PageSize == 0 ? 1 : 0);
            }
        }

        /// <summary>
        /// Parsed FromFileValues, filled on the first 'F' cell PropogateRowData meets and reused
        /// after; each RowData keeps the first field as ItemKey and the rest as MetaData.
        /// </summary>
        private List<List<RowData>> fileData = new List<List<RowData>>();
        private Boolean UseQuery { get; set; }
        private String QueryName { get; set; }
        private string Search { get; set; }
        private List<string> filter_values { get; set; }
        private List<string> filter_columns { get; set; }
        private int FilterColumn { get; set; }
        private string FilterValue { get; set; }

        private List<IndexedRow> FileEntries { get; set; }
        private List<IndexedRow> RemoteEntries { get; set; }
        private List<IndexedRow> QueryEntries { get; set; }

        protected override void InitialiseView()
        {
            //Occurs when a table has been set to hidden in the DB, dont setup the table and just return
            if (this.Element.Attributes.ContainsKey("TABLE_HIDDEN") && this.Element.Attributes["TABLE_HIDDEN"].ToLower() == "true")
            {
                return;
            }

            // Container for the response, search form and paging controls; it must be present in
            // the layout, since later steps use it without a null check.
            _stackView = View.FindName<VView>("paddingVStackLayout");

            View.Enabled = true;
            // Fresh lists on each run, including runs started by ResetGrid after a search.
            this._TableRows = new List<TableRow>();
            this._dbrows = new List<TableRow>();
            this._fileRows = new List<TableRow>();
            this._localQueryRows = new List<TableRow>();
            this._remoteQueryRows = new List<TableRow>();
            this._remoterows = new List<TableRow>();
            this.answers = new List<Answer>();
            this.filter_values = new List<string>();
            this.filter_columns = new List<string>();
            this.hiddenColumnIndexes = new List<int>();

            this._lastSearch = "";

            // ResetGrid sets 2 or 3 after this method returns.
            View.ColumnCount = 1;

            AttributesDictionary attr = this.Element.Attributes;

            // Are we paging and searching?
            PagingAndSearchEnabled = bool.Parse(attr.SafeGetValue("PAGINATE_SEARCH", "false"));
            // Row direction is set on every run, before any of the direction checks below.
            PageDirection = PageDirection.Row;
            
            // We may wish to limit the number of columns we are displaying.
            LimitReturnedColumns = (attr.SafeGetValue("LIMIT_COLUMNS", "false").ToLower() == "true");

            if (PagingAndSearchEnabled)
            {
                // Display the pagination and search bar.
                var PageingView = View.FindName<VView>("PageingView");
                // PAGE_SIZE defaults to 5; int.Parse throws on a non-numeric value.
                PageSize = int.Parse(attr.SafeGetValue("PAGE_SIZE", "5"));
                PageingView.Visible = true;                

                _searchBtn = View.FindName<VButton>("searchbutton");
                _searchBtn.Id = DisplayQuestionnaire.GenerateElementId("SearchButton", Element.Prefix, Element.Index);
                _searchBtn.WithClass(attr.SafeGetValue("SEARCH_BUTTON_COLOUR", "submit_button_search"));

                sbar = View.FindName<VTextBox>("searchbutton_text");
                sbar.Id = DisplayQuestionnaire.GenerateElementId("TextBox", Element.Prefix, Element.Index);

                // Set, not added: ResetGrid runs this again on each search, and one handler stays.
                _searchBtn.Events[TableSectionVWidget.SearchEvent] = (EventHandler)((x, b) => LoadSearch());

                PageSize = int.Parse(attr.SafeGetValue("PAGE_SIZE", "5"));
                CurrentPage = 0;
                
                _previousBtn = View.FindName<VButton>("previousbutton");
                _nextBtn = View.FindName<VButton>("nextbutton");
                _previousBtn.Id = DisplayQuestionnaire.GenerateElementId("PreviousButton", Element.Prefix, Element.Index);
                _nextBtn.Id = DisplayQuestionnaire.GenerateElementId("NextButton", Element.Prefix, Element.Index);
                _previousBtn.WithClass(attr.SafeGetValue("PREVIOUS_BUTTON_COLOUR", "submit_button_previous"));
                _nextBtn.WithClass(attr.SafeGetValue("NEXT_BUTTON_COLOUR", "submit_button_next"));
                // No rows are loaded yet, so with PageSize 5 CurrentPage 0 and LastPage 0/5 - 1 =
                // -1 hide both buttons; Next is set again once rows exist.
                _previousBtn.Visible = CurrentPage > 0;
                _nextBtn.Visible = CurrentPage < LastPage;
                _previousBtn.Text = "Previous";
                _nextBtn.Text = "Next";
                View.FindName<VLabel>("pageslabel").WithClass(attr.SafeGetValue("PAGE_COUNT_COLOUR", "page_count"));

                // Any value but exactly VERTICAL sets up the bold page label and the Previous/Next
                // tap handlers; with VERTICAL neither is set up here. Before rows load the label
                // reads Page 1 of 0.
                if (attr.SafeGetValue("PAGINATE_DIRECTION", "HORIZONTAL") != "VERTICAL")
                {
                    _lblPgNum = View.FindName<VLabel>("pageslabel");
                    _lblPgNum.TextDecorators.Add(new BoldDecorator()); 

                    // Handlers are set, not added, so a rerun leaves one handler per button.
                    _previousBtn.Events[TableSectionVWidget.ButtonTappedEvent] = (EventHandler)ButtonPressed;
                    _nextBtn.Events[TableSectionVWidget.ButtonTappedEvent] = (EventHandler)ButtonPressed;

                    //page number
                    _lblPgNum.Text = "Page " + (CurrentPage + 1) + " of " + (LastPage + 1);
                }
            }


            // Rows are only loaded here when column limiting is off.
            if (!LimitReturnedColumns)
            {
                // Adds the element's response label to the stack; skipped, like row loading, when
                // LIMIT_COLUMNS is on.
                AddResponse();

                // Get ready to import some rows.
                if (Element.FromDBValues != null)
                {
                    // The four sources are joined with no separator, so each relies on its own
                    // line breaks; a null source adds nothing to the string.
                    string csv = Element.FromDBValues + Element.FromFileValues + Element.FromDBQueryValues + Element.FromRemoteDBValues;
                    // Blank lines are dropped; the Trim below also removes a trailing \r from the
                    // last cell of CRLF text.
                    string[] sampleData = csv.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

                    int index = 0;
                    List<List<String>> values = new List<List<string>>();

                    foreach (string row in sampleData)
                    {
                        values.Add(row.Split(',').Select(s => s.Trim()).ToList());
                    }

                    // One slot per line after the first: a header plus three lines gives three
                    // slots, filled as rows 1 to 3 at positions 0 to 2; Math.Max keeps an empty
                    // text at zero slots.
                    _TableRows = new TableRow[Math.Max(values.Count() - 1, 0)].ToList();
                    foreach (List<String> row in values)
                    {
                        if (index == 0) index++;
                        else
                        {
                            // Each row gets the whole DB text, its line number, its trimmed cells,
                            // the column names, the filter and the element's answer as text.
                            var _row = new TableRow(Element.FromDBValues, index, row.ToArray(), column_names: Element.TableColumns, filter: Element.Filter, answer: Element.Answer.ToString());
                            _row.Hidden = false;
                            _TableRows[index - 1] = _row;
                            index++;
                        }
                    }
                }


                // Display the first page of the results, if there are any.
                if (_TableRows.Count() != 0)
                {
                    //display labels for all table rows
                    _locateRows();
                    
                    //fill columns with data
                    _sentData();

                    // Now that rows exist, Next and the page label are set again: 12 rows at
                    // PageSize 5 give LastPage 2 and Page 1 of 3.
                    if (PagingAndSearchEnabled)
                    {
                        _nextBtn.Visible = CurrentPage < LastPage;
                        if (_lblPgNum != null)
                            _lblPgNum.Text = "Page " + (CurrentPage + 1) + " of " + (LastPage + 1);
                    }
                }
            }

            // The Column layout puts Previous, the page label and Next into the stack once; the
            // label's presence there marks that it was done. For the Row layout, Previous goes to
            // the front of hLayout only past the first page.
            if (!_stackView.Controls.Contains(_lblPgNum) &&
                    PageDirection == PageDirection.Column &&
                    PagingAndSearchEnabled &&
                    _TableRows.Count() > 0)
               {
                   _stackView.Controls.Add(_previousBtn);
                   _stackView.Controls.Add(_lblPgNum);
                   _stackView.Controls.Add(_nextBtn);
               }

            else if (PagingAndSearchEnabled &&
                PageDirection == PageDirection.Row)
                if (CurrentPage > 0)
                    View.FindName<VView>("hLayout").Controls.Insert(0, _previousBtn);

            // For the Row layout the search form goes to the top of the stack and hLayout, holding
            // the page label and buttons, is appended, each only if not already there, so reruns
            // add nothing twice.
            if (PageDirection == PageDirection.Row && PagingAndSearchEnabled)
            {
                if (!_stackView.Controls.Contains(View.FindName<VView>("searchform")))
                    _stackView.Controls.Insert(0, View.FindName<VView>("searchform"));
                if (!_stackView.Controls.Contains(_lblPgNum) &&
                    !_stackView.Controls.Contains(View.FindName<VView>("hLayout")))
                    _stackView.Controls.Add(View.FindName<VView>("hLayout")); //page number and buttons
            }

            // _locateRows rebuilds the headers on each call when paging is on; when it is off a
            // null list makes each row use its own cells.
            columnHeaders = null; //clean memory
        }

        #region Form Logic Core

        public override void Initialise()
        {
        }

        public override IAnswerData GetAnswer()
        {
            return null;
        }

        public override void ClearAnswer()
        {
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
        }

        #endregion


        #region app functions
        /// <summary>
        /// Create visual design for the rows of the table.
        /// </summary>
        /// optional params:
        /// high: end index of requested row set
        /// low: start index of requested row sets
        private void _locateRows(Boolean reset = false,
                                    int high = -1,
                                    int low = -1)
        {

            // Nothing is laid out for an empty table.
            if (_TableRows.Count == 0) return;

            // The default window is the current page, from PageSize*CurrentPage up to but not
            // including PageSize*(CurrentPage+1), e.g. 10 to 15 for page 2 at size 5; with paging
            // off it covers rows 0 to 999999. An explicit low beyond the row count returns when
            // paging.
            if (high == -1) high = PagingAndSearchEnabled ? PageSize * (CurrentPage + 1) : 1000000;
            if (low == -1) low = PagingAndSearchEnabled ? PageSize * CurrentPage : 0;
            else if (PagingAndSearchEnabled && low > _TableRows.Count()) return;

            // The window is clamped to the rows: 12 rows on page 2 at size 5 turn high 15 into 12
            // and CurrentPage into 11/5 = 2; low is pulled to high - 1 when it reaches high, so
            // the last row still shows.
            if (high >= this._TableRows.Count())
            {
                high = this._TableRows.Count();
                if (low >= high) low = high - 1;
                if (PagingAndSearchEnabled)
                    CurrentPage = (int)((double)(high - 1) / PageSize);
            }

            // Null when no column positions are listed; otherwise the cells of row low whose first
            // position in that row is listed.
            var columns_subset = hiddenColumnIndexes != null && hiddenColumnIndexes.Count > 0 ?
                                _TableRows[low].ColumnData.Where(p => hiddenColumnIndexes.Contains(_TableRows[low].ColumnData.IndexOf(p))).ToArray() : null;

            int row_cout = 0;
            if (PagingAndSearchEnabled)
            {
                columnHeaders = new List<VLabel>();
                // Headers come from the first entry of _TableRows, each as a bold label; rows
                // exist here, so the ternary picks 0.
                foreach (string header in _TableRows[(_TableRows.Count() > 0) ? 0 : low].ColumnData)
                {
                    var label = new VLabel();
                    label.Text = header;
                    label.TextDecorators.Add(new BoldDecorator());
                    columnHeaders.Add(label);
                }
            }


            //pages only:
            if (PagingAndSearchEnabled)
            {
                // The header row is laid out with row_count low - 1, so its even/odd parity is the
                // opposite of the first data row's (e.g. 9 and 10); the returned cells are not
                // kept. The Column layout passes the headers with low instead.
                if (PageDirection == PageDirection.Row)
                {
                    //create initial row
                    var initailRow = new TableRow(
                                        columnData: columnHeaders.ToArray());

                    setupRowSection(initailRow.TableRowData, (_TableRows.Count() > 0) ? low - 1 : low);
                }
                else if (PageDirection == PageDirection.Column)
                    setupRowSection(columnHeaders, low);
            }
            //for the horz layout
            if (PageDirection == PageDirection.Row)
            {
                //for groups with multiple entries, create a row for each entry
                foreach (var _row in _TableRows)
                {
                    // row_cout counts every row from the start, so rows before low are skipped and
                    // counting stops at high.
                    if (row_cout >= high) break;
                    else if (row_cout >= low)
                    {
                        // With paging off each row uses its own cells with SetDecorators(true);
                        // with paging on it is built from the header labels, narrowed by Intersect
                        // with columns_subset when there is one.
                        var row = new TableRow(
                                       columnData: columnHeaders == null ?
                                                    _row.ColumnData.Select(p => p.SetDecorators(true)).ToArray() :
                                                    columnHeaders != null && columns_subset != null ?
                                                    columnHeaders.Intersect(columns_subset).ToArray() :
                                                    columnHeaders.ToArray());


                        // A link question gets this row's primary key under its own variable name,
                        // plus the questionnaire ID as FPPID and this element's index as FEI.
                        if (this.Element.LinkQuestion != null && _row.PrimaryKey != null)
                        {
                            var queryString = Element.LinkQuestion.QueryString;
                            queryString[Element.LinkQuestion.QueryStringVariable] = _row.PrimaryKey;
                            queryString["FPPID"] = DisplayQuestionnaire.ID.ToString();
                            queryString["FEI"] = Element.Index.ToString();
                        }
                        else if (_row.PrimaryKey == null)
                        {
                            // Reached for any row in the window with a null PrimaryKey, whether or
                            // not a link question is set.
                            throw new InvalidOperationException("Primary Key can be been null");
                        }

                        // Cells are laid out with the row's position in the whole table, which
                        // fixes their parity in setupRowSection.
                        var cells = setupRowSection(row.TableRowData, row_cout);
                        row.TableCellData = cells;
                    }

                    row_cout++;
                }
            }
        }


        /// <summary>
        /// seperate parent function to allow dynamic functionality for table visuals
        /// </summary>
        /// <param name="rowSet">column values of a table row</param>
        /// <param name="row_count"></param>
        /// <returns></returns>
        private List<VLabel> setupRowSection(
            List<VLabel> rowSet,
            int row_count)
        {
            var key = "";
            var clean_cells = new List<VLabel>();

            int jcount = 0;
            var hide_cell = false;
            // Parity of the position: 10 is even, 9 is odd; it picks which side of the
            // ROW_CHARACTERS count hides cells.
            var even_row = row_count % 2 == 0;

            //cycle through cell values
            foreach (var cell in rowSet)
            {
                // Attribute keys use the column name taken from the cell text by
                // GetColumnNameHack.
                key = GetColumnNameHack(cell.Text);

                // Only columns named in a ROW_CHARACTERS_ or ROW_WIDTH_ attribute get the
                // responsive class and the steps below.
                if (Element.Attributes.Keys.Contains("ROW_CHARACTERS_" + key) ||
                    Element.Attributes.Keys.Contains("ROW_WIDTH_" + key))
                {
                    cell.WithClass("torritia_responsive");

                    if (Element.Attributes.Keys.Contains("ROW_CHARACTERS_" + key))
                    {
                        
                        var cnt_str = Element.Attributes["ROW_CHARACTERS_" + key];
                        int cnt = 0;
                        // A non-numeric count parses as 0.
                        Int32.TryParse(cnt_str, out cnt);
                        
                        var wrapper = new VView();

                        //nest a label within a wrapper for the cell text
                        if (cell.Controls.Count > 0 && cell.Controls[0].Text != null)
                        {
                            var label = new VLabel();
                            var cell_text = cell.Controls[0].Text;
                            wrapper.TextDecorators = cell.Controls[0].TextDecorators;
                            cell.Controls.Clear();
                            cell.TextDecorators.Clear();
                            label.Text = cell_text;
                            wrapper.Controls.Add(label);

                            cell.Controls.Insert(0,wrapper);
                        }

                        if (variableHeight(rowSet, cnt, jcount))
                        {
                            // With count 3, an even row hides cells at positions up to 3 and an
                            // odd row those past 3. hide_cell is not reset per cell, so it carries
                            // over until variableHeight is true again.
                            hide_cell = even_row && (jcount - cnt) <= 0 ||
                                        !even_row && (jcount - cnt) > 0;

                        }
                    }

                    if (Element.Attributes.Keys.Contains("ROW_WIDTH_" + key))
                    {
                        //devide the row into different widths for labels
                        wrap_cell(cell);
                    }

                    if (hide_cell)
                    {
                        // With the increment below this adds 100, e.g. position 2 becomes 102,
                        // pushing later cells well past any count.
                        jcount += 100 - 1;
                    }
                }
                
                // A cell repeated in rowSet is returned once.
                if (!clean_cells.Contains(cell))
                    clean_cells.Add(cell);

                jcount += 1;
            }

            return clean_cells;
        }

        private void wrap_cell(VLabel cell)
        {
            var desc_width = 0;
            var key = GetColumnNameHack(cell.Text);
            Int32.TryParse(Element.Attributes["ROW_WIDTH_" + key],
                out desc_width);

            // ROW_WIDTH_ n adds desc_width_columnN for N from n down to 1: 3 gives columns 3, 2
            // and 1; a non-numeric or zero width adds none.
            while (desc_width > 0)
            {
                cell.WithClass("desc_width_column" + desc_width);
                desc_width--;
            }
        }

        private string GetColumnNameHack(string text)
        {
            // Keeps the text after the last '>', trimmed, then removes "</b" and "</ b": "<b>Qty"
            // and "Qty</b" both give "Qty", while text ending in '>', such as "<b>Qty</b>", gives
            // an empty name.
            return text.Split(new char[] { '>' }).LastOrDefault().Trim()
                       .Replace("</b", "")
                       .Replace("</ b", "");
        }

        private Boolean variableHeight(List<VLabel> rowSet, int variance, int current)
        {
            // With TABLE_HEADING the window is centred on the first cell whose text contains "</b"
            // in any case: a heading at 4 with variance 2 gives true for 2 to 5, and a variance
            // above 4 is cut to 4, giving 0 to 7.
            if (Element.Attributes.ContainsKey("TABLE_HEADING"))
            {
                var headings = rowSet.Where(
                               p => p.Text.ToLower().Contains("</b"));
                 
                var index = rowSet.IndexOf(
                                headings.First());

                variance = variance > index ? index : variance;

                if (current >= (index - variance) &&
                    current < (index + variance))
                    return true;
            }
            else
            {
                // Without TABLE_HEADING every sixth position is true: 0, 6, 12.
                if (current % 6 == 0)
                    return true;
            }

            return false;
        }

        private void AddResponse()
        {
            // Nothing is added when the element has no response text.
            if (Element.Response != null)
            {
                StringVWidget res;

                if (Element.ResponseHtml != null)
                {
                    res = new StringVWidget();
                    
                    var html = "";
                    using (System.IO.StringWriter textWriter = new System.IO.StringWriter())
                    {
                        // The HTML control is rendered to a string and "&nbsp" is removed without
                        // its semicolon, so "A&nbsp;B" becomes "A;B".
                        Element.ResponseHtml.RenderControl(
                            new System.Web.UI.HtmlTextWriter(textWriter));

                        html = textWriter.ToString();

                        var xamlText = html.Replace("&nbsp","");

                        res.WidgetLabel.Text = xamlText;                        
                    }
                }
                else
                {
                    // Plain response text uses the element's HTML background and foreground
                    // colours.
                    res = new StringVWidget
                    {
                        BackgroundColor = Element.HtmlBackgroundColour.ToRGB(),
                        ForegroundColor = Element.HtmlForegroundColour.ToRGB()
                    };
                    res.WidgetLabel.Text = Element.Response;
                }

                // The one from an earlier InitialiseView (a search) gives way to this one.
                _stackView.Controls.Remove(_response);
                _stackView.Controls.Add(_response = res);
            }
        }
        #endregion

        #region search functionality
        /// <summary>
        /// Sends data for the current cellcount to a TableRow via compute column index.
        /// </summary>
        private void _sentData()
        {
            if (Element.FromDBValues == null)
                return;
            
            int index = CurrentPage == 0 ? 1 : (CurrentPage * PageSize) + 1; //skip header from csv file
            int filter_index = 0;

            // Search text is handled only when paging is on and the box holds text that differs
            // from the last search handled.
            if (PagingAndSearchEnabled &&
                sbar != null &&
                sbar.Text != null &&
                sbar.Text.Length > 0 &&
                !_lastSearch.Equals(sbar.Text))
            {

                // A '!' search reads keys!value!column: "A1,A2!red!3" looks up keys A1 and A2
                // whose fields from the third onward start with red. A non-numeric column gives
                // index -1, which drops the value check.
                if (sbar.Text.Contains("!"))
                {
                    index = 0;

                    var islands = sbar.Text.Trim().Split(
                                        new char[] { '!' },
                                        StringSplitOptions.RemoveEmptyEntries);

                    switch (islands.Length)
                    {
                        case 3:
                            Int32.TryParse(islands[2].Trim(),
                                 out filter_index);
                            filter_index = filter_index - 1;
                            FilterValue = islands[1].Trim();

                            break;
                        // With two parts the value's position in filter_values is used, -1 when it
                        // is not there.
                        case 2:
                            FilterValue = islands[1].Trim();
                            filter_index = filter_values.IndexOf(islands[1]);
                            break;
                        default:
                            break;
                    }

                    foreach (var pk_frag in islands[0].Split(
                                             new char[] { ',' }))
                    {
                        var pk_val = pk_frag.Trim();
                        foreach (var item in FilteredList(pk_val, filter_index))
                        {
                            // The first field of the first DB line is used both as the JoinValue
                            // to match and as the format string.
                            var key = Element.FromDBValues.Split(
                                          new char[] { '\n' })
                                      .First().Split(',')[0];

                            if (LimitReturnedColumns) PropogateRowData(key, key, pk_val);
                            else PropogateRowData(key, key, item);
                        }
                    }

                    // index was set to 0 above, so a '!' search ends here and leaves _lastSearch
                    // unchanged; the same text is handled again on the next call.
                    if (index == 0)
                        return;
                }
                else if (!_lastSearch.Equals(sbar.Text)) _dbrows.Clear();

                // Recorded for a plain search only; the branch above clears _dbrows for it so the
                // raw DB lines are read below.
                _lastSearch = sbar.Text;
            }

            //Read currently displayed rows
            var rows = (_dbrows.Count() == 0) ?
                        Element.FromDBValues.Split(new char[] { '\n' }) :
                        _dbrows.Select(s => s.PrimaryKey).ToArray();

            for (int i = index; i - index <= PageSize &&
                                i < rows.Count() - 1; i++)
            {
                var row = rows[i];
                var rowValues = row.Split(new char[] { ',' });

                // Each line needs at least four fields: cells of _dbrows whose JoinValue is field
                // 2 and ResolvedBy field 3 get field 4 formatted into their text, or N/A when it
                // is empty; "k,J1,F,blue" gives {0} the value blue for J1/F cells.
                foreach (var prop in (from cell in this._dbrows.SelectMany(
                                                     p => p.TableCellData).Distinct()
                                      where cell.JoinValue == rowValues[1].Trim() &&
                                          cell.ResolvedBy == rowValues[2].Trim()
                                      select cell))
                {
                    prop.Text = rowValues[3].Trim() == "" ? "N/A" :
                                       String.Format(prop.Text, rowValues[3].Trim());
                }
            }

        }

        /// <summary>
        /// Via lambda limits returned entries to those with a match in the filter column
        /// </summary>
        /// <param name="skeleton"></param>
        /// <param name="filter_index"></param>
        /// <returns></returns>
        private IEnumerable<string> FilteredList(string skeleton, int filter_index)
            {
                // Filter index -1 keeps DB lines whose first field is the key and yields each
                // one's second field.
                if (filter_index == -1)
                    return Element.FromDBValues.Split(new char[] { '\n' })
                                               .Where(p => p.Split(',')[0] == skeleton)
                                               .Select(p => p.Split(',')[1]);

            // Otherwise the line from field filter_index onward, rejoined with commas, must also
            // start with FilterValue: "A1,x,red,big" with index 2 tests "red,big" and yields x for
            // red.
            return Element.FromDBValues.Split(new char[] { '\n' })
                                       .Where(p => p.Split(',')[0] == skeleton && 
                                               String.Join(",", p.Split(',').Skip(filter_index)
                                                                   .ToArray()).StartsWith(FilterValue))
                                      .Select(p => p.Split(',')[1]);
        } 

        /// <summary>
        /// Makes tablerows for searched results
        /// </summary>
        /// <param name="id"></param>
        /// <param name="format"></param>
        private void PropogateRowData(string id, 
                                      string format,
                                      string item)
        {
            // Every distinct cell of _TableRows whose JoinValue is the trimmed id is filled
            // according to its ResolvedBy code: F from file rows, R from remote rows, L and RQ
            // from query rows; other codes are left alone.
            foreach (var cell in (from cell in this._TableRows.SelectMany(p => p.TableCellData).Distinct()
                                  where cell.JoinValue == id.Trim()
                                  select cell))
            {
                if (cell.ResolvedBy == "F")
                {
                    //Operation A:
                    if (Element.FromFileValues != null &&
                        fileData.Count() == 0)
                    {
                        // On the first 'F' cell the file text is parsed once into fileData, and
                        // the call repeats with the same arguments so the lookup branch fills the
                        // matching cells.
                        var data = Element.FromFileValues.Split(
                                            new char[] { '\n' });

                        var values = new List<List<string>>();
                        foreach (string row in data)
                        {
                            values.Add(row.Split(
                                                new char[] { ',' })
                                            .Select(
                                                s => s.Trim()).ToList());
                        }
                        //Buffer the file for subsequent use
                        fileData.Add(new List<RowData>(
                                                    from column in values
                                                    select new RowData
                                                    {
                                                        MetaData = new List<string>(column.Skip(1)),
                                                        ItemKey = column[0]
                                                    }));

                        PropogateRowData(id, format, item);
                    }
                    //operation B:
                    else
                    {
                        // SingleOrDefault throws when two file lines share the item's key.
                        var fileItem =  fileData.SelectMany(p => p)
                                                .Where(p => p.ItemKey == item).SingleOrDefault();

                        if (fileItem != null)
                        {
                            // The cell's text is set through its position in the flattened
                            // distinct cell list; format's {0}, {1}... take the MetaData fields,
                            // so "{0} ({1})" with Pen, blue gives "Pen (blue)".
                            var index = this._TableRows.SelectMany(
                                                p => p.TableCellData)
                                                .Distinct().ToList().IndexOf(cell);
                            this._TableRows.SelectMany(
                                 p => p.TableCellData)
                                 .Distinct()
                                 .ToList()[index].Text = fileData.Count() > 0 ?
                                                       String.Format(
                                                                   format,
                                                                            fileItem.MetaData.ToArray()) :
                                                                   String.Format(
                                                                       format, item);
                        }
                    }
                }
                else if (cell.ResolvedBy == "R")
                {
                    //Operation A:
                    if (Element.FromRemoteDBValues != null &&
                        _remoterows.Count() == 0)
                    {
                        // Remote text is parsed once into _remoterows, with each line's first cell
                        // dropped when LimitReturnedColumns is on.
                        var data = Element.FromRemoteDBValues.Split(
                                    new char[] { '\n' });

                        var values = new List<List<string>>();
                        foreach (string row in data)
                        {
                            values.Add(row.Split(
                                                new char[] { ',' })
                                            .Select(
                                                s => s.Trim()).ToList());
                        }

                        _remoterows = new TableRow[Math.Max(values.Count() - 1, 0)].ToList();
                        foreach (List<string> row in values)
                        {
                            // A line's slot comes from looking up its trimmed cells, rejoined with
                            // commas, in the original lines, so it is found only when the line has
                            // no spaces around its commas; position 0 is skipped and a repeated
                            // line maps to its first position.
                            if (data.ToList().IndexOf(String.Join(",", row)) == 0) continue;
                            else
                            {
                                var _row = new TableRow(Element.FromRemoteDBValues,
                                    data.ToList().IndexOf(String.Join(
                                        ",", row)),
                                    row.Skip(
                                        LimitReturnedColumns ? 1 : 0).ToArray());
                                _remoterows[data.ToList().IndexOf(String.Join(
                                        ",", row)) - 1] = _row;
                            }
                        }
                        // The call repeats for the lookup only if any remote rows were built.
                        if (_remoterows.Count() > 0)
                            PropogateRowData(id, format, item);
                    }
                    //operation B:
                    else 
                    {
                        // The matching remote value must be unique; its RowString becomes the {0}
                        // of format.
                        var remoteItem = _remoterows.SelectMany(p => p.ColumnData).Where(
                                                            p => p == item).SingleOrDefault();

                        if (remoteItem != null)
                        {
                            var FinalitemValue = _remoterows.SelectMany(
                                                                p => p.ColumnData)
                                                                .Where(p => p == remoteItem)
                                                                .Last().RowString;
                            var index = this._TableRows.SelectMany(
                                                p => p.TableCellData).Distinct().ToList().IndexOf(cell);

                            this._TableRows.SelectMany(
                                    p => p.TableCellData).Distinct().ToList()[index].Text = String.Format(
                                                                                    format,
                                                                                    FinalitemValue);
                        }
                    }
                }
                else if (cell.ResolvedBy == "L")
                {
                    //lecacy operation only:
                    if (_localQueryRows != null)
                    {
                        // 'L' cells look the item up in _localQueryRows the same way, with the
                        // same unique match.
                        var queryItem = _localQueryRows.SelectMany(p => p.ColumnData).Where(
                                                            p => p == item).SingleOrDefault();

                            if (queryItem != null)
                            {
                                var FinalitemValue = _localQueryRows.SelectMany(
                                                                p => p.ColumnData)
                                                                .Where(p => p == queryItem)
                                                                .Last().RowString;
                                var index = this._TableRows.SelectMany(
                                                    p => p.TableCellData).Distinct().ToList().IndexOf(cell);

                                this._TableRows.SelectMany(
                                        p => p.TableCellData).Distinct().ToList()[index].Text = String.Format(
                                                                                        format,
                                                                                        FinalitemValue);
                            }
                        }
                }
                else if (cell.ResolvedBy == "RQ")
                {
                    //lecacy operation only:
                    if (_remoteQueryRows != null)
                    {
                        // 'RQ' cells do the same against _remoteQueryRows.
                        var queryItem = _remoteQueryRows.SelectMany(p => p.ColumnData).Where(
                                                            p => p == item).SingleOrDefault();

                        if (queryItem != null)
                        {
                            var FinalitemValue = _remoteQueryRows.SelectMany(
                                                            p => p.ColumnData)
                                                            .Where(p => p == queryItem)
                                                            .Last().RowString;
                            var index = this._TableRows.SelectMany(
                                                p => p.TableCellData).Distinct().ToList().IndexOf(cell);

                            this._TableRows.SelectMany(
                                    p => p.TableCellData).Distinct().ToList()[index].Text = String.Format(
                                                                                    format,
                                                                                    FinalitemValue);
                        }
                    }
                }
            }
        }


        public static bool IsDisplayColumn(QuestionDef q)
        {
            // True only for questions whose answer comes from none of the four data sources.
            return q.AnswerSource != AnswerSource.FromDBQuery &&
                   q.AnswerSource != AnswerSource.FromDB &&
                   q.AnswerSource != AnswerSource.FromFile &&
                   q.AnswerSource != AnswerSource.FromRemoteDB;
        }



        #endregion

        #region realtime queries

        /// <summary>
        /// Both are on when a SMALL_TABLE attribute exists, whatever its value.
        /// </summary>
        protected override bool DisplayHorizontal { get { return Element.Attributes.ContainsKey("SMALL_TABLE"); } }
        protected override bool DisplaySmall { get { return Element.Attributes.ContainsKey("SMALL_TABLE"); } }

        private void LoadSearch()
        {
            // Stores the search text and rebuilds the table with it.
            Search = sbar.Text;
            ResetGrid();
        }

        private void ResetGrid()
        {
            // Clears all row lists and filter values, then returns to page 0 before InitialiseView
            // reads and lays out the rows again.
            this._TableRows.Clear();
            this.filter_values.Clear();
            this._localQueryRows.Clear();
            this._remoteQueryRows.Clear();
            this._remoterows.Clear();
            this._fileRows.Clear();
            this._dbrows.Clear();
            this._TableRows.Clear();

            //Work out how many pages are needed with our new data
            CurrentPage = 0;

            //If there are no second tier answers, we don't need line 2 and 3 of the header
            if (!UseQuery) QuestionLabel.OptionalRendering = QuestionLabelRendering.FieldAndMessages;
            else QuestionLabel.OptionalRendering = QuestionLabelRendering.FieldOnly;

            // InitialiseView sets ColumnCount to 1, so the column count is set again after it: 2
            // without a query, 3 with one.
            this.InitialiseView();

            //Again, if there are no others answers, hide the other labels
            if (!UseQuery)
                View.ColumnCount = 2;
            else View.ColumnCount = 3;
        }

        #endregion

        #region paging
        private void ButtonPressed(object sender, EventArgs e) 
        {
            // Previous moves back one page and any other sender forward one; the move happens only
            // if the new page is not negative and starts before the row count: 12 rows at size 5
            // go from page 1 to 2, but not from 2 to 3, since 15 >= 12.
            var offset = sender == _previousBtn ? -1 : 1;
            if (//check limits for moving within table
                CurrentPage + offset >= 0 &&
                (CurrentPage * PageSize) + offset * PageSize < 
                    _TableRows.Count()) {
                CurrentPage += offset;
            }

            // The page is laid out again even when it did not change.
            _locateRows();
        } 
        #endregion

        private class IndexedRow
        {
            public int Index { get; set; }
            public RowData Data { get; set; }
        }
    }
}
