/*
 * Runs the row helpers on three rows whose columns are typed by their headers: sorting that
 * compares by the column's data type, each filter kind, and keeping only the first row for each
 * distinct value.
 */
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Xunit;

namespace Tests.Common
{
    public class RowDataTests
    {
        /// <summary>
        /// The header types decide comparison: Qty compares as numbers, Due as dates, and Pic is an
        /// image column.
        /// </summary>
        private static readonly List<HeaderConfig> Headers = new List<HeaderConfig>
        {
            new HeaderConfig { Name = "Name", DataType = ItemDataType.String },
            new HeaderConfig { Name = "Qty", DataType = ItemDataType.Number },
            new HeaderConfig { Name = "Due", DataType = ItemDataType.DateTime },
            new HeaderConfig { Name = "Pic", DataType = ItemDataType.Image }
        };

        /// <summary>
        /// Builds a new list on each call because FastSort reorders the list it is given in place.
        /// </summary>
        private static List<RowData> Rows() => new List<RowData>
        {
            new RowData { Index = 0, Data = new List<string> { "pear", "10", "2024-02-01", "p" } },
            new RowData { Index = 1, Data = new List<string> { "apple", "9.5", "2024-01-15", "p" } },
            new RowData { Index = 2, Data = new List<string> { "fig", "1,000", "2023-12-31", "q" } }
        };

        /// <summary>
        /// Joins each row's first cell so that an order or selection can be checked as one string.
        /// </summary>
        private static string Names(IEnumerable<RowData> rows) => string.Join(",", rows.Select(r => r.Data[0]));

        [Fact]
        public void Sort_ComparesNumbersAndDatesByValue_AndDropsColumnsOutsideTheHeaders()
        {
            var rows = Rows();
            // A numeric sort, not a text sort: 9.5 < 10 < 1,000 gives apple, pear, fig, and the
            // thousands separator is parsed.
            rows.FastSort(Headers, new List<RowSortOrder> { new RowSortOrder { Header = 1, Type = RowSortType.Asc } });
            Assert.Equal("apple,pear,fig", Names(rows));

            // A descending date sort puts the newest Due first.
            rows.FastSort(Headers, new List<RowSortOrder> { new RowSortOrder { Header = 2, Type = RowSortType.Desc } });
            Assert.Equal("pear,apple,fig", Names(rows));

            // Column 9 lies outside the four headers, so the sort is dropped and the rows keep
            // their previous order.
            rows.FastSort(Headers, new List<RowSortOrder> { new RowSortOrder { Header = 9 } });
            Assert.Equal("pear,apple,fig", Names(rows));
        }

        /// <summary>
        /// GREATER_THAN 9.75 keeps 10 and 1,000; EQUALS 1000 matches "1,000"; CONTAINS ignores
        /// case; IN takes a comma list with spaces; EQUALS on the image column filters nothing.
        /// </summary>
        [Theory]
        [InlineData(1, RowFilterType.GREATER_THAN, "9.75", "pear,fig")]
        [InlineData(1, RowFilterType.EQUALS, "1000", "fig")]
        [InlineData(2, RowFilterType.LESS_THAN, "2024-01-20", "apple,fig")]
        [InlineData(0, RowFilterType.CONTAINS, "PP", "apple")]
        [InlineData(0, RowFilterType.IN, "fig, pear", "pear,fig")]
        [InlineData(0, RowFilterType.REGEX, "^[af]", "apple,fig")]
        [InlineData(3, RowFilterType.EQUALS, "q", "pear,apple,fig")]
        public void Filter_ByColumnType(int column, string type, string value, string expected)
        {
            var filters = new List<RowFormula> { new RowFormula { Header = column, FilterType = type, DataValue = value, InUse = true } };
            // A distinct column of -1 turns off distinct selection, so only the filter applies.
            Assert.Equal(expected, Names(Rows().FilterAndDistinct(filters, Headers, distinctValueColumn: -1)));
        }

        [Fact]
        public void Filter_SkipsUnusedFilters_AndKeepsTheFirstRowOfEachDistinctValue()
        {
            var unused = new List<RowFormula> { new RowFormula { Header = 0, FilterType = RowFilterType.EQUALS, DataValue = "fig" } };
            // InUse is false, so the fig filter is ignored; distinct on column 3 keeps pear (the
            // first "p") and fig ("q") and drops apple.
            Assert.Equal("pear,fig", Names(Rows().FilterAndDistinct(unused, Headers, distinctValueColumn: 3)));
        }
    }
}
