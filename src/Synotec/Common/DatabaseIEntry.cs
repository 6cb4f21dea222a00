/*
 * Models the rows of a row-based data source, with helpers to search, sort, filter and dedupe
 * lists of them, along with plain config holders for sign-in, user type and gallery images.
 * RowData keeps a row's cells as strings and picks its value and label by column index. Its match
 * methods decide whether a row passes a text or regex search. RowDataExtensions sorts a list in
 * place by several header columns and filters it by formulas. It also drops rows that repeat a
 * value in one column and can put fixed values first. Headers' DataType decides whether cells are
 * read as numbers, dates or text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Synotec.Common
{
    public class OidcConfig
    {
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string Session { get; set; }
        public AuthType AuthType { get; set; } = AuthType.AzureAd;
        public string ClientSecret { get; set; }
        public string IdpId { get; set; }
        public string SaasId { get; set; }
        public string ConnectionId { get; set; }
    }

    public class AppUserConfig
    {
        public UserType? UserType { get; set; }
    }
    public class GalleryImageData
    {
        public DateTime ImageDate { get; set; }
        public string GeoData { get; set; }
    }

    public class RowData
    {
        public int Index { get; set; }
        public List<string> Data { get; set; }
        public int ValueColumn { get; set; }
        public int DisplayColumn { get; set; }

        public bool UseDSDisplayCol { get; set; } = true;

        /// <summary>
        /// Value and Label index Data directly, so an out-of-range ValueColumn or DisplayColumn
        /// throws. IgnoreDataMember keeps these derived values out of serialized output.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public string Value { get { return Data[ValueColumn]; } }
        [System.Runtime.Serialization.IgnoreDataMember]
        public string Label { get { return Data[DisplayColumn]; } }

        /// <summary>
        /// Splits the search on single spaces, and every word must appear, ignoring case, in at
        /// least one listed column. Example: "red car" against cells ["Red bus", "car park"] with
        /// columns [0, 1] gives true. "red" is found in column 0, then "car" in column 1. A blank
        /// search matches every row.
        /// </summary>
        public bool MatchesText(string search, List<int> colIndexes)
        {
            if (string.IsNullOrWhiteSpace(search)) return true;
            var words = search.Split(' ');
            // all words must match at least one column
            foreach (var word in words)
            {
                bool wordMatches = false;
                foreach (var icol in colIndexes)
                {
                    // Empty or null values are considered a match
                    if (icol >= Data.Count || Data[icol] == null || Data[icol] == "")
                    {
                        return true;
                    }
                    if (Data[icol].Contains(word, StringComparison.OrdinalIgnoreCase))
                    {
                        wordMatches = true;
                        break; // to next word. We know this column matches, it is fine if other column does not match.
                    }
                }
                // if any of the words not matched, then the text does not match
                if (!wordMatches) return false;
            }
            return true;
        }
        /// <summary>
        /// A null regex matches every row. With no column list, any cell matching the pattern is
        /// enough. With a list, the listed columns are scanned in index order, and a blank or
        /// whitespace-only cell counts as a match. Listed indexes past the row's end are never
        /// visited.
        /// </summary>
        public bool MatchesRegex(System.Text.RegularExpressions.Regex regex, List<int> colIndexes)
        {
            // Null cells are tested as the empty string, so a pattern that accepts empty text also
            // matches null cells.
            bool MatchCell(string val)
            {
                var reMatch = regex.Match(val ?? string.Empty);
                return reMatch.Success;
            }

            if (regex == null) return true;
            // if all columns are given, match any col in the row
            if (colIndexes == null || !(colIndexes?.Any() ?? false))
            {
                // On this path a blank cell matches only if the pattern itself accepts it, unlike
                // the column-subset path below.
                return Data.Any(p => MatchCell(p));
            }

            // a subset of columns is provided, check if any cells match
            // empty/null is a match
            for (int i = 0; i < Data.Count; i++)
            {
                if (colIndexes.Contains(i))
                {
                    if (string.IsNullOrWhiteSpace(Data[i])) return true;
                    if (MatchCell(Data[i])) return true;
                }
            }
            return false;
        }

        public bool Equals(RowData other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equals(Data, other.Data) uses List<T>'s reference equality. So two rows with the
            // same Index but separate lists holding the same cells are not equal. IsSameAs
            // compares cell contents instead.
            return Index == other.Index && Equals(Data, other.Data);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            var other = obj as RowData;
            if (other == null) return false;

            return Equals(other as RowData);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Built from the same Index and Data reference that Equals uses, so equal rows
                // hash alike. unchecked lets Index * 397 wrap on overflow instead of throwing.
                return (Index * 397) ^ (Data != null ? Data.GetHashCode() : 0);
            }
        }

        public static bool operator ==(RowData left, RowData right)
        {
            // object.Equals handles nulls on either side and then calls the Equals(object)
            // override, so two null rows compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(RowData left, RowData right)
        {
            return !Equals(left, right);
        }

        public static double ValueAsNum(string val, ItemDataType colType, double defaultValue = 0)
        {
            // A null cell gives defaultValue. Duration columns pass true so GetNumeric reads the
            // text as a duration.
            if (val != null) return BaseNumberFormatter.GetNumeric(val, defaultValue, colType == ItemDataType.Duration);
            return defaultValue;
        }

        public bool IsSameAs(RowData other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Data.SequenceEqual(other.Data);
        }
    }

    public static class RowDataExtensions
    {
        /// <summary>
        /// Sorts in place with a comparer that tries each sort entry in order, and the first
        /// non-zero result decides. Example: [{Header 2, Desc}, {Header 0, Asc}] orders rows by
        /// column 2 descending, then breaks ties by column 0 ascending. List.Sort is unstable, so
        /// rows that tie on every key may swap. Every row must have a cell for each sorted header.
        /// </summary>
        public static void FastSort<T>(this List<T> rows, List<HeaderConfig> headers, List<RowSortOrder> sortOrder, string dateFormat = null)
            where T : RowData
        {
            var validSorts = sortOrder.Where(s => s.Header < headers.Count && s.Header >= 0).ToList();
            if (validSorts.Count == 0) return;

            // valid sorts only filter/check for the valid sortIndices
            rows.Sort((x, y) =>
            {
                foreach (var sort in validSorts)
                {
                    var dtype = headers[sort.Header].DataType;
                    int cmp = 0;
                    if (dtype == ItemDataType.Number || dtype == ItemDataType.Duration)
                    {
                        // Numbers and durations that fail to parse sort as 0.
                        var xdbl = Utils.SharedUtils.ParseDoubleSafe(x.Data[sort.Header], 0);
                        var ydbl = Utils.SharedUtils.ParseDoubleSafe(y.Data[sort.Header], 0);
                        cmp = xdbl.CompareTo(ydbl);
                    }
                    else if (dtype == ItemDataType.DateTime)
                    {
                        // Unparsable dates fall back to the current time, so they sort among the
                        // current dates.
                        DateTime xDate = BaseDateFormatter.GetDate(x.Data[sort.Header], DateTime.Now, dateFormat);
                        DateTime yDate = BaseDateFormatter.GetDate(y.Data[sort.Header], DateTime.Now, dateFormat);
                        cmp = xDate.CompareTo(yDate);
                    }
                    else
                    {
                        // string.Compare here is culture-sensitive, not ordinal.
                        cmp = string.Compare(x.Data[sort.Header], y.Data[sort.Header]);
                    }
                    if (cmp != 0) return sort.Type != RowSortType.Desc ? cmp : -cmp;
                }
                return 0;
            });
        }

        /// <summary>
        /// Builds a new list. A distinctValueColumn of 0 or more turns on deduplication by that
        /// column, and a negative one turns it off. When deduplicating with alwaysShowValues, the
        /// list starts with a two-cell row for each of those values not in previousAnswersToFilter.
        /// Example: alwaysShowValues ["A", "B"], previousAnswersToFilter {"B"}, no filters, and
        /// rows whose column 0 holds A, C, C, D. The list starts [A] and the seen set is {A, B}.
        /// Row A is dropped, the first C is kept, the second C is dropped, and D is kept, giving
        /// [A, C, D].
        /// </summary>
        public static List<T> FilterAndDistinct<T>(this List<T> rows, List<RowFormula> filters,
            List<HeaderConfig> headers, List<string> alwaysShowValues = null,
            int distinctValueColumn = 0,
            HashSet<string> previousAnswersToFilter = null,
            string dateFormat = null) where T : RowData
        {
            bool isDistinct = distinctValueColumn >= 0;
            var answer = isDistinct && alwaysShowValues != null
                               ? alwaysShowValues.Where(p => !(previousAnswersToFilter?.Contains(p) ?? false)).Select(
                                   p => (T)(new RowData
                                   {
                                       Index = 1, // so it displays
                                       Data = new List<string> { p, "" }
                                   } as RowData)).ToList()
                               : new List<T>();
            // Seeded with every alwaysShowValue, including those left out above, so source rows
            // repeating one of them are dropped.
            var distinctHash = isDistinct
                ? new HashSet<string>(alwaysShowValues ?? new List<string>())
                : null;

            bool HasFilters(T i)
            {
                // The value is recorded only once a row passes the filters, so a row failing a
                // filter does not hide a later row with the same value.
                if (isDistinct)
                {
                    // only the last column matters
                    var dval = i.Data[distinctValueColumn];
                    if (distinctHash.Contains(dval)) return false;
                }

                if (filters == null || filters.Count == 0) return true;
                var validFilters = filters.FacetsGetValidFilters(headers.Count);
                if (validFilters.Count == 0) return true;

                foreach (var f in validFilters)
                {
                    // ok, there is a ds column and a value for filtering. check in the ds for a match
                    var trimmedValue = i.Data[f.Header];
                    // A row is rejected when the raw cell in a filtered column is a previous
                    // answer. This check runs only on filtered columns and only when at least one
                    // valid filter exists.
                    if (previousAnswersToFilter?.Contains(trimmedValue) == true) return false;

                    int? filterType = headers[f.Header].DataType.ConvertToFilterDataType();
                    // Columns whose data type maps to no filter type are left out of filtering.
                    if (filterType == null) continue;

                    // Based on data type, use the right filter
                    string filterColVal;
                    switch (filterType)
                    {
                        case (int)FormulaValueType.Num:
                            // However, a number would be the actual value from the data (big number), so no need to muck around with dates
                            filterColVal = BaseNumberFormatter.GetNormalizedNumericString(trimmedValue);
                            break;
                        case (int)FormulaValueType.Date:
                            // support date based
                            filterColVal = BaseDateFormatter.GetNormalizedDate(trimmedValue, dateFormat);
                            break;
                        default:
                            filterColVal = trimmedValue;
                            break;
                    }
                    // Filters combine with AND, so the first failing filter rejects the row.
                    if (!f.IsFilterAcceptable(filterColVal, filterType))
                    {
                        return false;
                    }
                }
                // no false condition was met - ok for display
                return true;
            }

            // && short-circuits, so a value is added to distinctHash only after its row passes.
            // HashSet.Add returns false for a value already seen, which keeps the first passing
            // row of each value and drops later ones.
            answer.AddRange(rows.Where(i => HasFilters(i) && (!isDistinct || distinctHash.Add(i.Data[distinctValueColumn]))));
            return answer;
        }

        public static string CellString(this RowData item, string headerIdx)
        {
            // The text index is parsed with 0 as the fallback, so an unparsable index reads column
            // 0.
            return item.Data[Utils.SharedUtils.ParseIntSafe(headerIdx, 0)];
        }
        public static string CellString(this RowData item, int headerIdx)
        {
            return item.Data[headerIdx];
        }
        public static double CellNumeric(this RowData item, int headerIdx, ItemDataType headerType,
            double defaultValue = 0)
        {
            return RowData.ValueAsNum(item.CellString(headerIdx), headerType, defaultValue);
        }
        /// <summary>
        /// No date format is passed here, unlike FastSort and the filters, and cells that cannot be
        /// read give defaultValue.
        /// </summary>
        public static DateTime CellDate(this RowData item, int headerIdx, DateTime defaultValue)
        {
            return BaseDateFormatter.GetDate(item.CellString(headerIdx), defaultValue);
        }
    }
}
