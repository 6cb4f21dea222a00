/*
 * Defines what the grid rows need for sorting and filtering, plus fixed identities for the
 * program's own data sources. A RowFormula carries a filter: a column index, a RowFilterType code
 * and a value or value list. Eval reads the row's cell, decides whether to compare as numbers or
 * as text, then hands the cell to IsFilterAcceptable to test it against the code.
 * FacetsGetValidFilters narrows a filter list to those Eval can use. AppDataSource matches three
 * fixed Guids and their paired external ids, and writes that identity onto an IDataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.ServiceModel;
using System.Runtime.Serialization;

using Forms = System.Windows.Forms;

using System.Security;

using Synotec.Common.Utils;

namespace Synotec.Common
{
    public class RowSortOrder
    {
        public RowSortType Type { get; set; }
        public int Header { get; set; }
    }

    /// <summary>
    /// RowFormula.FilterType holds one of these codes; IsFilterAcceptable treats any other code, or
    /// null, as equality.
    /// </summary>
    public static class RowFilterType
    {
        public const string EQUALS = "eq";
        public const string NOT_EQUALS = "ne";
        public const string LESS_THAN = "lt";
        public const string LESS_THEN_EQUAL = "lte";
        public const string GREATER_THAN = "gt";
        public const string GREATER_THAN_EQUAL = "gte";
        public const string CONTAINS = "cn";
        public const string NOT_CONTAINS = "ncn";
        public const string IN = "in";
        public const string NOT_IN = "nin";
        public const string STARTS_WITH = "sw";
        public const string REGEX = "re";

        /// <summary>
        /// Filled once in the static constructor, one entry per code; Add throws on a repeated key,
        /// so a new code must be distinct from the others.
        /// </summary>
        public static Dictionary<string, string> DisplayNames { get; private set; }

        static RowFilterType()
        {
            DisplayNames = new Dictionary<string, string>();
            DisplayNames.Add(EQUALS, "Row Filter Type.Equals");
            DisplayNames.Add(NOT_EQUALS, "Row Filter Type.Does not Equal");
            DisplayNames.Add(LESS_THAN, "Row Filter Type.Less Than");
            DisplayNames.Add(LESS_THEN_EQUAL, "Row Filter Type.Less or Equal");
            DisplayNames.Add(GREATER_THAN, "Row Filter Type.Greater Than");
            DisplayNames.Add(GREATER_THAN_EQUAL, "Row Filter Type.Greater or Equal");
            DisplayNames.Add(CONTAINS, "Row Filter Type.Contains");
            DisplayNames.Add(NOT_CONTAINS, "Row Filter Type.Does not Contain");
            DisplayNames.Add(IN, "Row Filter Type.In");
            DisplayNames.Add(NOT_IN, "Row Filter Type.Not In");
            DisplayNames.Add(STARTS_WITH, "Row Filter Type.Starts With");
            DisplayNames.Add(REGEX, "Row Filter Type.Regular Expression");
        }
    }

    //RowFormula
    public class RowFormula : FormulaExpr
    {
        /// <summary>
        /// Zero-based index into RowData.Data; Eval reads an out-of-range index as an empty cell,
        /// and FacetsGetValidFilters drops filters whose index falls outside 0 to headerCount - 1.
        /// </summary>
        public int Header { get; set; }
        public ItemDataType HeaderType { get; set; }
        public string FilterType { get; set; }
        public string DataName { get; set; }
        public string DataValue { get; set; }
        public string PrevDataValue { get; set; }
        public bool InUse { get; set; }
        public string HeaderName { get; set; }
        /// <summary>
        /// When set, this list replaces the comma-split DataValue as the candidates for the in and
        /// nin codes.
        /// </summary>
        public List<string> DataValues { get; set; }

        public RowFormula()
            : base()
        {
        }

        public RowFormula(string formula, FormulaPlaceholderType fpType, List<HeaderConfig> headers = null)
            : base(formula, fpType, headers)
        {

        }

        public override void Prepare()
        {

        }

        public bool IsTrue(RowData item, List<HeaderConfig> headers, string dateFormat = null)
        {
             return true;
        }

        private bool StringFormulaComparer(string a, string b)
        {
            return true;
        }

        public bool IsTrueForFormula(RowData row, List<HeaderConfig> headers, string dateFormat = null)
        {
            return true;
        }

        public string GetColourForRow(RowData item, int headerIdx, string defaultColor, List<HeaderConfig> headers)
        {
            return null;
        }

        /// <summary>
        /// Whether a cell value (already normalised for filterType, a FormulaValueType) passes this
        /// filter: FilterType (a RowFilterType code) against DataValue, or DataValues for in/nin.
        /// Numbers compare as numbers, dates as normalised text, text ignoring case.
        /// </summary>
        public bool IsFilterAcceptable(string colVal, int? filterType)
        {
            // A null cell is read as empty text so the IndexOf, StartsWith and Regex calls below
            // don't throw.
            colVal = colVal ?? "";
            var isNum = filterType == (int)FormulaValueType.Num;
            var isDate = filterType == (int)FormulaValueType.Date;
            // Both DataValue and each list entry are normalised in the same way as the caller has
            // already normalised colVal, so equal values also match as text.
            Func<string, string> norm = v => isNum ? BaseNumberFormatter.GetNormalizedNumericString(v)
                : isDate ? BaseDateFormatter.GetNormalizedDate(v) : v;
            var value = norm(DataValue ?? "");
            // For example, DataValue "a, B ,c" with no DataValues gives "a", "B" and "c" after
            // trimming, so IN accepts a colVal of "b" because the match ignores case.
            var values = (DataValues ?? (DataValue ?? "").Split(',').ToList()).Select(v => norm(v.Trim())).ToList();
            // Numbers go through GetNumeric with a fallback of 0 and compare by value, so "10" is
            // greater than "9", where a text comparison would put "10" first; dates and text
            // compare ordinally, ignoring case.
            Func<int> compare = () => isNum
                ? BaseNumberFormatter.GetNumeric(colVal, 0).CompareTo(BaseNumberFormatter.GetNumeric(value, 0))
                : string.Compare(colVal, value, StringComparison.OrdinalIgnoreCase);
            switch (FilterType)
            {
                case RowFilterType.NOT_EQUALS: return compare() != 0;
                case RowFilterType.LESS_THAN: return compare() < 0;
                case RowFilterType.LESS_THEN_EQUAL: return compare() <= 0;
                case RowFilterType.GREATER_THAN: return compare() > 0;
                case RowFilterType.GREATER_THAN_EQUAL: return compare() >= 0;
                // Contains, not-contains and starts-with always match text, even for numbers,
                // using the normalised strings.
                case RowFilterType.CONTAINS: return colVal.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case RowFilterType.NOT_CONTAINS: return colVal.IndexOf(value, StringComparison.OrdinalIgnoreCase) < 0;
                case RowFilterType.IN: return values.Any(v => string.Equals(v, colVal, StringComparison.OrdinalIgnoreCase));
                case RowFilterType.NOT_IN: return !values.Any(v => string.Equals(v, colVal, StringComparison.OrdinalIgnoreCase));
                case RowFilterType.STARTS_WITH: return colVal.StartsWith(value, StringComparison.OrdinalIgnoreCase);
                // Uses the raw DataValue as a case-sensitive pattern without normalising it; a
                // malformed pattern makes Regex.IsMatch throw ArgumentException.
                case RowFilterType.REGEX: return Regex.IsMatch(colVal, DataValue ?? "");
                // Covers EQUALS and any unrecognised or null FilterType.
                default: return compare() == 0;
            }
        }

        /// <summary>
        /// Whether the row's cell in this filter's column passes the filter. A cell and a DataValue
        /// that both read as numbers compare as numbers, others as text ignoring case.
        /// </summary>
        public bool Eval(RowData row)
        {
            // A missing column, or a null cell, becomes empty text.
            var cell = Header >= 0 && Header < row.Data.Count ? row.Data[Header] ?? "" : "";
            // NaN is passed as the fallback so that a NaN result marks text that doesn't read as a
            // number; numeric comparison is used only when both the cell and DataValue read as
            // numbers.
            var isNum = !double.IsNaN(BaseNumberFormatter.GetNumeric(cell, double.NaN)) && !double.IsNaN(BaseNumberFormatter.GetNumeric(DataValue, double.NaN));
            // The cell is normalised here because IsFilterAcceptable expects colVal already
            // normalised and normalises only DataValue itself.
            return isNum ? IsFilterAcceptable(BaseNumberFormatter.GetNormalizedNumericString(cell), (int)FormulaValueType.Num)
                : IsFilterAcceptable(cell, (int)FormulaValueType.Str);
        }
    }

    public static class RowFormulaExtensions
    {
        /// <summary>
        /// The filters in use that name a column below headerCount and carry a value to filter by.
        /// </summary>
        public static List<RowFormula> FacetsGetValidFilters(this List<RowFormula> filters, int headerCount)
        {
            // Null filters are skipped; a filter with an empty DataValue is kept only if
            // DataValues has at least one entry.
            return filters.Where(f => f != null && f.InUse && f.Header >= 0 && f.Header < headerCount
                && (!string.IsNullOrEmpty(f.DataValue) || (f.DataValues != null && f.DataValues.Count > 0))).ToList();
        }
    }

    /// <summary>
    /// The contract names give XML of the form Rows, Row, Val with an empty namespace, so each Row
    /// is a list of cell strings.
    /// </summary>
    [CollectionDataContract(Name = "Rows", ItemName = "Row", Namespace = "")]
    public class Rows : List<Row>
    {
    }

    [CollectionDataContract(Name = "Row", ItemName = "Val", Namespace = "")]
    public class Row : List<string>
    {
    }

    public static class AppDataSource
    {
        /// <summary>
        /// One fixed Guid for each of the three built-in sources; IsAppType and InitForId compare
        /// against these.
        /// </summary>
        public static readonly Guid ENTRY_DRAFTS = Guid.Parse("fbf38d8c-273b-42b4-8487-d1615afdcd87");
        public static readonly Guid ENTRY_HISTORY = Guid.Parse("47785784-a5bc-4b09-ab05-c26b8fabe85f");
        public static readonly Guid TASKS_OPEN = Guid.Parse("1ebdb572-0a9b-4a07-811b-06c79e2c9ef9");

        /// <summary>
        /// Paired one-to-one with the Guids above; Init writes both members of a pair onto the
        /// source.
        /// </summary>
        public static readonly string ENTRY_DRAFTS_EXID = "databaseData1";
        public static readonly string ENTRY_HISTORY_EXID = "databaseData2";
        public static readonly string TASKS_OPEN_EXID = "databaseData3";

        /// <summary>
        /// True only for the three fixed Guids.
        /// </summary>
        public static bool IsAppType(Guid id)
        {
            return id == ENTRY_DRAFTS || id == ENTRY_HISTORY || id == TASKS_OPEN;
        }

        /// <summary>
        /// Gives ds the identity of the program's own source with this id; any other id leaves it
        /// unchanged.
        /// </summary>
        public static void InitForId(IDataSource ds, Guid id)
        {
            if (id == ENTRY_DRAFTS)
                InitEntryDraftsDataSource(ds);
            else if (id == ENTRY_HISTORY)
                InitEntryHistoryDataSource(ds);
            else if (id == TASKS_OPEN)
                InitOpenTasksDataSource(ds);
        }

        public static bool IsAppType(string externalId)
        {
            return externalId == ENTRY_DRAFTS_EXID || externalId == ENTRY_HISTORY_EXID || externalId == TASKS_OPEN_EXID;
        }

        /// <summary>
        /// External ids match exactly and case-sensitively; any other id leaves ds unchanged.
        /// </summary>
        public static void InitForExternalId(IDataSource ds, string externalId)
        {
            if (externalId == ENTRY_DRAFTS_EXID)
                InitEntryDraftsDataSource(ds);
            else if (externalId == ENTRY_HISTORY_EXID)
                InitEntryHistoryDataSource(ds);
            else if (externalId == TASKS_OPEN_EXID)
                InitOpenTasksDataSource(ds);
        }

        /// <summary>
        /// The source is named by its external id, the name forms use for it.
        /// </summary>
        private static void Init(IDataSource ds, Guid id, string externalId)
        {
            // Id, ExternalId and Name are all overwritten, so any name the source had before is
            // replaced by its external id.
            ds.Id = id;
            ds.ExternalId = externalId;
            ds.Name = externalId;
        }

        private static void InitEntryDraftsDataSource(IDataSource ds)
        {
            Init(ds, ENTRY_DRAFTS, ENTRY_DRAFTS_EXID);
        }

        private static void InitEntryHistoryDataSource(IDataSource ds)
        {
            Init(ds, ENTRY_HISTORY, ENTRY_HISTORY_EXID);
        }

        private static void InitOpenTasksDataSource(IDataSource ds)
        {
            Init(ds, TASKS_OPEN, TASKS_OPEN_EXID);
        }
    }

}
