/*
 * Follows a data source through the store: it is created from a download, its rows are written to
 * disk in shards, and its sort order and filters are saved. After a reopen and a cleared row
 * cache, rows load with the filter and sort applied, cells take colours from the header rules, and
 * the source is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class DataSourceTests : StoreTest
    {
        [Fact]
        public void DataSource_RecordRowsAndFilters_SurviveReopen_RowsFilteredSortedAndStyled_ThenDeleted()
        {
            var id = Guid.NewGuid();
            var headers = new List<HeaderConfig>
            {
                new HeaderConfig { Name = "Name" },
                new HeaderConfig { Name = "Status", CellColourConditions = new List<ScreenDesignRules> { new ScreenDesignRules { Rule = "`Status` == \"Late\"", Colour = "#ff0000" } } }
            };
            DataSource.FromDownload(new DataSourceData { Id = id, ExternalId = "orders", Name = "Orders", HeadersJsv = ServiceStackCommon.Serialize(headers), RowCount = 3, ETag = "e1" }, DateTime.Now, 1);
            var ds = DataSource.Get(id);
            // Each string becomes a row by splitting on '|' into Name and Status.
            ds.ShardRowsToDisk(new[] { "b|Late", "c|Done", "a|Open" }.Select(r => new RowData { Data = r.Split('|').ToList() }).ToList(), ds.AllColumnIndexes);
            ds.SortOrderJsv = ServiceStackCommon.Serialize(new List<RowSortOrder> { new RowSortOrder { Header = 0, Type = RowSortType.Asc } });
            ds.Update();
            ds.WriteFilters(new List<RowFormula> { new RowFormula { Header = 1, FilterType = RowFilterType.NOT_EQUALS, DataValue = "done", InUse = true } });
            Reopen();
            // Clearing the cache makes LoadRows read from the shards on disk rather than from rows
            // held in memory.
            DataSource.ClearRowCache();

            var stored = DataSource.GetByExternalId("orders");
            Assert.Equal(3, stored.Rows.Count);
            // The saved NOT_EQUALS "done" filter drops the "Done" row, so the comparison ignores
            // case; the ascending sort on column 0 then gives a before b.
            stored.LoadRows(stored.AllColumnIndexes, true, stored.ReadFilters());
            Assert.Equal(new[] { "a", "b" }, stored.Rows.Select(r => r.Data[0]));
            // Row a's Status is Open, so the fallback colour comes back; row b's Late matches the
            // header rule and takes the rule's colour.
            Assert.Equal("#000", stored.GetColourForRow(stored.Rows[0], 1, "#000"));
            Assert.Equal("#ff0000", stored.GetColourForRow(stored.Rows[1], 1, "#000"));

            stored.Delete();
            Assert.Null(DataSource.Get(id));
            Assert.Empty(DataSource.GetAll());
        }
    }
}
