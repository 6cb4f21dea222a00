/*
 * Stores a data source's settings through LiteDB and SQLite attributes, and keeps its headers and
 * sort order as JSV text that is parsed lazily on first read. Row values live on disk with one JSV
 * shard file per column. ReadShards puts them back together into RowData lists, and LoadColumns
 * keeps them in a static per-Id cache when some screen using the source keeps rows in memory. Rule
 * expressions on each header are evaluated against a row through one shared EvaluationContext to
 * choose a cell style, a colour, an interaction and whether images download. FromDownload and
 * FromHostedConnector refresh the settings, save them through Create or Update and drop the
 * in-memory rows. Locking uses a static per-Id object, the instance itself for row state, and the
 * display-position map for its own cache.
 */
using LiteDB;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Humanizer;
using ServiceStack;
using Serilog;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.ServiceModel.Mobile;

namespace Synotec.Mobile.Models
{
    public class DataSource : IDataSource
    {
        /// <summary>
        /// One lock object per Id, shared by every instance with that Id; GetLockObj and Get add an
        /// entry on first request.
        /// </summary>
        static readonly Dictionary<Guid, object> LockObjects = new Dictionary<Guid, object>();

        /// <summary>
        /// Rows shared by every instance with the same Id. LoadColumns fills an entry, ReDownload
        /// and FromHostedConnector remove one Id's entry, and ClearRowCache empties it.
        /// </summary>
        static readonly Dictionary<Guid, CachedRows> RowCache = new Dictionary<Guid, CachedRows>();

        string _headersJsv;
        /// <summary>
        /// Parsed from HeadersJsv on first read of Headers; the HeadersJsv setter resets it.
        /// </summary>
        List<HeaderConfig> _headers;
        /// <summary>
        /// Parsed from SortOrderJsv on the first read of SortOrder.
        /// </summary>
        List<RowSortOrder> _sortOrder;
        /// <summary>
        /// Rows currently served by Rows; filled by a full load, by LoadRows or by
        /// FromHostedConnector.
        /// </summary>
        List<RowData> _rows;
        HashSet<RowData> _hashRows;
        /// <summary>
        /// Remembers the header found for each display position, including null when none matches;
        /// it also serves as its own lock.
        /// </summary>
        readonly Dictionary<RowDisplayPosition, HeaderConfig> _headersByDisplayAt = new Dictionary<RowDisplayPosition, HeaderConfig>();
        /// <summary>
        /// Built once by RuleContext and reused for every rule evaluation on this instance.
        /// </summary>
        EvaluationContext _ruleContext;

        [BsonId, PrimaryKey]
        public Guid Id { get; set; }

        public int ProviderId { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }

        public DateTime LastUpdated { get; set; }

        public string HeadersJsv
        {
            get { return _headersJsv; }
            set
            {
                // Clearing the parsed headers and the position lookups makes the next reads use
                // the new text and not header objects from the old text.
                _headersJsv = value;
                _headers = null;
                lock (_headersByDisplayAt)
                    _headersByDisplayAt.Clear();
            }
        }

        public Common.ServiceModel.Screens.InteractionType Interaction { get; set; }

        public string InteractTarget { get; set; }

        public int InteractColumn { get; set; }

        public string SortOrderJsv { get; set; }

        public DataSourceConnectorType ConnectorType { get; set; }

        public string ConnectorConfig { get; set; }

        public string ConnectorLastUpdated { get; set; }

        public int RowCount { get; set; }

        public string ETag { get; set; }

        public override string ToString()
        {
            // The span is LastUpdated minus now, humanized to at most three time units.
            return Name + " (" + RowCount + " rows)\n" + HeadersJsv + "\nLast downloaded " +
                   (LastUpdated - DateTime.Now).Humanize(3);
        }

        [BsonIgnore, Ignore]
        public List<HeaderConfig> Headers
        {
            get
            {
                // Parsed only once and then cached; a null or empty HeadersJsv leaves Headers
                // null, so callers check for null.
                if (_headers == null && !string.IsNullOrEmpty(HeadersJsv))
                    _headers = ServiceStackCommon.Deserialize<List<HeaderConfig>>(HeadersJsv);
                return _headers;
            }
        }

        public List<HeaderConfig> GetHeaderConfigs()
        {
            return Headers;
        }

        public void SetHeaderConfigs(List<HeaderConfig> headers)
        {
            // A null list clears the headers; any value goes through the HeadersJsv setter, so the
            // cached headers are reset.
            if (headers == null)
                HeadersJsv = null;
            else
                HeadersJsv = ServiceStackCommon.Serialize(headers) + "\n";
        }

        [Ignore, BsonIgnore]
        public List<RowSortOrder> SortOrder
        {
            get
            {
                if (_sortOrder == null && !String.IsNullOrEmpty(SortOrderJsv))
                    _sortOrder = ServiceStackCommon.Deserialize<List<RowSortOrder>>(SortOrderJsv);
                return _sortOrder;
            }
        }

        public bool HasConnector()
        {
            return ConnectorType != DataSourceConnectorType.None;
        }

        [Ignore, BsonIgnore]
        public string DataSourceJsvPath
        {
            get
            {
                // Points to "<Id>.jsv" under the "JSON" data sources folder.
                return ApplicationConfig.Instance.GetAppDataSourcesPath("JSON", Id + ".jsv");
            }
        }

        [BsonIgnore, Ignore]
        public List<int> AllColumnIndexes
        {
            get
            {
                // For example, three headers give [0, 1, 2]; no headers give null and not an empty
                // list.
                var headers = Headers;
                if (headers == null)
                    return null;
                var res = new List<int>(Enumerable.Range(0, headers.Count));
                return res;
            }
        }

        [Ignore, BsonIgnore]
        public List<int> LoadedColumnIndexes { get; set; }

        public string ColFilePath(int colIdx)
        {
            // For example, column 2 maps to "<Id>-2.jsv" in the "JSON" folder; WriteShard writes
            // this file and ReadShards reads it.
            return ApplicationConfig.Instance.GetAppDataSourcesPath("JSON", Id + "-" + colIdx + ".jsv");
        }

        public object GetLockObj()
        {
            // Returns the same object for all instances sharing an Id, so separately loaded copies
            // of one source still serialize on it.
            object res;
            lock (LockObjects)
            {
                if (!LockObjects.TryGetValue(Id, out res))
                    LockObjects[Id] = res = new object();
            }
            return res;
        }

        public int GetColumnIndexIfInRange(int? tryIndex)
        {
            // A null or out-of-range index falls back to 0; with 4 headers, 4 gives 0 and 3 gives
            // 3. Headers must not be null.
            return tryIndex >= 0 && tryIndex < Headers.Count ? tryIndex.Value : 0;
        }

        [BsonIgnore, Ignore]
        public List<RowData> Rows
        {
            get
            {
                // Null when there are no headers. Otherwise the first read loads every column.
                // After LoadRows, this returns that filtered, sorted and possibly partial list
                // instead.
                var headers = Headers;
                if (headers == null || headers.Count == 0)
                    return null;

                lock (this)
                {
                    if (_rows != null)
                        return _rows;

                    var res = LoadColumns(AllColumnIndexes);

                    return _rows = res;
                }
            }
        }

        #region Hash rows
        [Ignore, BsonIgnore]
        public HashSet<RowData> HashRows
        {
            get
            {
                var headers = Headers;
                if (headers == null || headers.Count == 0)
                    return null;

                lock (this)
                {
                    if (_hashRows != null)
                        return _hashRows;

                    // Built from a full column load and not from _rows, so filters applied by
                    // LoadRows do not affect it.
                    var res = LoadColumns(AllColumnIndexes);
                    if (res == null)
                        return null;

                    return _hashRows = new HashSet<RowData>(res);
                }
            }
        }
        #endregion

        public List<int> GetDefaultDisplayColumns()
        {
            // Reading Rows here may load every column from disk; null means no headers.
            return Rows == null ? null : Enumerable.Range(0, Headers.Count).ToList();
        }

        public void LoadRows(List<int> usedCols, bool applySortOrderIfAny, List<RowFormula> filters = null)
        {
            // Locking the instance keeps this load from overlapping Rows, HashRows,
            // ShardRowsToDisk and ReDownload on the same instance.
            lock (this)
            {
                var rows = LoadColumns(usedCols);

                // A row is kept only if every filter returns true for it.
                if (rows != null && filters != null && filters.Count > 0)
                    rows = rows.Where(row => filters.All(filter => filter.Eval(row))).ToList();

                var sortOrder = applySortOrderIfAny ? SortOrder : null;
                // The first sort entry uses OrderBy and later ones use ThenBy, so earlier entries
                // take precedence. Keys compare as strings, so "10" sorts before "9", and columns
                // that were not loaded hold null.
                if (rows != null && sortOrder != null && sortOrder.Count > 0)
                {
                    IOrderedEnumerable<RowData> sorted = null;
                    foreach (var order in sortOrder)
                    {
                        var col = order.Header;
                        // col is declared inside the loop, so each key function keeps its own
                        // column.
                        Func<RowData, string> key = row => row.Data[col];
                        if (sorted == null)
                            sorted = order.Type == RowSortType.Desc ? rows.OrderByDescending(key) : rows.OrderBy(key);
                        else
                            sorted = order.Type == RowSortType.Desc ? sorted.ThenByDescending(key) : sorted.ThenBy(key);
                    }
                    rows = sorted.ToList();
                }

                // A null result is stored too, so a later Rows read loads all columns again.
                _rows = rows;
                LoadedColumnIndexes = usedCols;
            }
        }

        [Ignore, BsonIgnore]
        public List<SelectChoice> Choices { get; private set; }

        public void LoadChoices(List<int> columns)
        {
            lock (this)
            {
                var rows = Rows;
                // Each choice joins the given columns with " <> ", for example "A12 <> Pump";
                // later duplicates of a value are dropped.
                Choices = rows == null
                    ? new List<SelectChoice>()
                    : rows.Select(row => new SelectChoice(string.Join(" <> ", columns.Select(c => row.Data[c]))))
                        .DistinctBy(c => c.value).ToList();
            }
        }

        public List<SelectChoice> FilterChoices(List<RowFormula> filters, List<string> alwaysShowValues, int valueColumn, HashSet<string> previousAnswersToFilter = null)
        {
            // Always-shown values come first, so the final de-duplication keeps them ahead of
            // matching row values.
            var res = alwaysShowValues == null ? new List<SelectChoice>() : alwaysShowValues.Select(v => new SelectChoice(v)).ToList();
            foreach (var row in Rows ?? new List<RowData>())
            {
                if (filters == null || filters.Count == 0 || filters.All(filter => filter.Eval(row)))
                {
                    var val = row.Data[valueColumn];
                    // Only the text after the first " <> " is used: "A12 <> Pump" gives "Pump",
                    // and "A <> B <> C" gives "B <> C".
                    var realVal = val != null && val.Contains(" <> ") ? val.Substring(val.IndexOf(" <> ") + 4) : val;

                    // not already chosen
                    if (previousAnswersToFilter == null || !previousAnswersToFilter.Contains(realVal))
                    {
                        res.Add(new SelectChoice(realVal));
                    }
                }
            }

            return res.DistinctBy(r => r.value).ToList();
        }

        public HeaderConfig GetHeaderForDisplayAt(RowDisplayPosition displayAt)
        {
            lock (_headersByDisplayAt)
            {
                HeaderConfig header;
                // A missing position is searched once and its result, even null, is kept until
                // HeadersJsv changes.
                if (!_headersByDisplayAt.TryGetValue(displayAt, out header))
                {
                    header = Headers == null ? null : Headers.FirstOrDefault(h => h.DisplayAt == displayAt);
                    _headersByDisplayAt[displayAt] = header;
                }
                return header;
            }
        }

        public string GetTextForDisplayAt(RowData item, RowDisplayPosition displayAt)
        {
            // Unlike GetHeaderForDisplayAt this lookup is not cached; -1 means no header is at
            // that position.
            var idx = GetHeaderIndexForDisplayAt(displayAt);
            return idx == -1 ? null : item.Data[idx];
        }

        public int GetHeaderIndexForDisplayAt(RowDisplayPosition displayAt)
        {
            var header = Headers == null ? null : Headers.FirstOrDefault(h => h.DisplayAt == displayAt);
            return header == null ? -1 : Headers.IndexOf(header);
        }

        private EvaluationContext RuleContext
        {
            get
            {
                // The header name list is read when the context is first built.
                if (_ruleContext != null)
                    return _ruleContext;

                var context = new EvaluationContext(null, null);
                // Rules name the columns by their header names.
                context.setProperty(RowRule.HeadersProperty, Headers == null ? new List<string>() : Headers.Select(h => h.Name).ToList());
                context.addFunctionHandler("%%", args =>
                {
                    // Both arguments are converted to strings and trimmed before a case-sensitive
                    // substring test.
                    return args[0].ToString().Trim().Contains(args[1].ToString().Trim());
                });

                context.addFunctionHandler("Contains", args =>
                {
                    // Unlike "%%", this casts its arguments, so both must already be strings.
                    return ((string)args[0]).Trim().Contains(((string)args[1]).Trim());
                });

                return _ruleContext = context;
            }
        }

        public ScreenDesignFontStyle GetStyleForRow(RowData item, int headerIdx, ScreenDesignFontStyle defaultStyle, bool disableStyling)
        {
            var headerConfig = Headers[headerIdx];
            if (disableStyling)
                return defaultStyle;

            if (headerConfig.CellStyleConditions != null)
            {
                foreach (var condition in headerConfig.CellStyleConditions)
                {
                    // Conditions run in order and the first one whose result equals boolean true
                    // wins; each rule is parsed again on every call.
                    if (true.Equals(Parser.Parse(condition.Rule).Eval(RuleContext, item)))
                        return condition.Style;
                }
            }

            // With no matching condition, the header's own style is used, then the default.
            return headerConfig.CellStyle ?? defaultStyle;
        }

        public string GetColourForRow(RowData item, int headerIdx, string defaultColor)
        {
            var headerConfig = Headers[headerIdx];

            if (headerConfig.CellColourConditions != null)
            {
                foreach (var condition in headerConfig.CellColourConditions)
                {
                    if (true.Equals(Parser.Parse(condition.Rule).Eval(RuleContext, item)))
                        return condition.Colour;
                }
            }

            // An empty CellColor counts as unset, like null.
            return string.IsNullOrEmpty(headerConfig.CellColor) ? defaultColor : headerConfig.CellColor;
        }

        /// <summary>
        /// Lists columns whose headers have any colour, style or interaction conditions; with
        /// conditions on headers 1 and 3 the result is [1, 3].
        /// </summary>
        public List<int> GetDisplayRuleBinds(List<int> usedCols = null)
        {
            var headers = Headers;
            if (headers == null || headers.Count == 0)
                return new List<int>();

            var res = new List<int>();
            for (var i = 0; i < headers.Count; i++)
            {
                var h = headers[i];
                if ((h.CellColourConditions != null && h.CellColourConditions.Any())
                    || (h.CellStyleConditions != null && h.CellStyleConditions.Any())
                    || (h.ChangeInteractionConditions != null && h.ChangeInteractionConditions.Any()))
                {
                    res.Add(i);
                }
            }

            if (usedCols != null)
            {
                // The caller's list is changed in place: [0, 1] becomes [0, 1, 1, 3], and the
                // distinct copy [0, 1, 3] is returned.
                usedCols.AddRange(res);
                return usedCols.Distinct().ToList();
            }
            return res;
        }

        public string GetDefaultTitleText(RowData item)
        {
            var titleCell = Headers == null
                ? null
                : Headers.FirstOrDefault(h => h.DisplayAt == RowDisplayPosition.Title);
            // Uses the first header displayed as Title; null when there is none.
            return (titleCell == null)
                ? null
                : item.Data[Headers.IndexOf(titleCell)];
        }

        /// <summary>
        /// The row's values by column name (the field parameters of a form opened from the row).
        /// </summary>
        public List<KeyValue> GetRowValues(RowData row)
        {
            // A row shorter than the header list gets null for the missing names; three headers
            // and a two-value row give a null third value.
            return (Headers ?? new List<HeaderConfig>()).Select((h, i) => new KeyValue(h.Name, i < row.Data.Count ? row.Data[i] : null)).ToList();
        }

        public ScreenDesignInteraction GetInteractionForRow(RowData row)
        {
            // The source-wide interaction is the fallback when no rule matches.
            var interaction = new ScreenDesignInteraction(Interaction, InteractColumn, InteractTarget);

            // check if there are any rules that select different interaction
            var headers = Headers;
            if (headers != null)
            {
                var interactionRules = new List<ScreenDesignRules>();
                foreach (var h in headers)
                {
                    // Rules come only from headers displayed at the Interaction position, gathered
                    // in header order and then rule order.
                    if (h.DisplayAt == RowDisplayPosition.Interaction && h.ChangeInteractionConditions != null)
                    {
                        interactionRules.AddRange(h.ChangeInteractionConditions);
                    }
                }

                if (interactionRules.Count > 0)
                {
                    var ctx = RuleContext;
                    foreach (var rule in interactionRules)
                    {
                        var expr = Parser.Parse(rule.Rule);
                        // The first rule whose result equals boolean true decides the interaction.
                        if (true.Equals(expr.Eval(ctx, row)))
                        {
                            return rule.Interaction;
                        }
                    }
                }
            }

            return interaction;
        }

        #region static factory methods

        public static DataSource Get(Guid id)
        {
            object lockObj;
            lock (LockObjects)
            {
                if (!LockObjects.TryGetValue(id, out lockObj))
                    LockObjects[id] = lockObj = new object();
            }
            // The lookup runs under the same per-Id lock as GetLockObj, so it waits while
            // FromDownload is updating that source. It returns null when the Id is not stored.
            lock (lockObj)
            {
                var src = Db.Me().DataSources.Find(ds => ds.Id == id).FirstOrDefault();
                return src;
            }
        }

        public static DataSource GetByExternalId(string externalId)
        {
            // Runs without a lock and returns the first match, or null.
            var src = Db.Me().DataSources.Find(ds => ds.ExternalId == externalId).FirstOrDefault();
            return src;
        }

        public static List<DataSource> GetAll()
        {
            lock (Db.LockObject)
            {
                var src = Db.Me().DataSources.FindAll().ToList();
                return src;
            }
        }

        public void Create()
        {
            // The in-memory DataSources list is kept in step with the database row.
            Db.Me().DataSources.Insert(this);
            DataSources.Instance.AddToAll(this);
        }

        public void Update()
        {
            Db.Me().DataSources.Update(this);
            DataSources.Instance.ReplaceOrAddToAll(this);
        }

        public bool CanDelete()
        {
            return !Screen.IsUsedByAnyScreen(Id);
        }

        public void Delete()
        {
            try
            {
                // Deletes the folder named by the Id under the data sources path; a failure is
                // ignored so the record and list entry are still removed.
                Directory.Delete(ApplicationConfig.Instance.GetAppDataSourcesPath(Id.ToString()), true);
            }
            catch (Exception)
            {
                // ignored - just slightly more space used
            }

            Db.Me().DataSources.Delete(Id);
            DataSources.Instance.RemoveFromAll(this);
        }
        #endregion

        #region Update from server

        public static void FromDownload(DataSourceData data, DateTime lastUpdated, int priority)
        {
            // An unknown Id creates a new source that carries the downloaded Id and ExternalId.
            var existing = Get(data.Id);
            var ds = existing ??
                     new DataSource
                     {
                         Id = data.Id,
                         ExternalId = data.ExternalId
                     };
            lock (ds.GetLockObj())
            {
                // A matching ETag returns before anything is saved, and ReDownload is skipped too.
                if (ds.IsUnchanged(data))
                    return;

                ds.Name = data.Name;
                ds.RowCount = data.RowCount;
                ds.Interaction = data.Interaction;
                ds.InteractColumn = data.InteractColumn;
                ds.InteractTarget = data.InteractTarget;

                // The HeadersJsv setter resets the parsed headers and the position lookups.
                ds.HeadersJsv = data.HeadersJsv;

                ds.ETag = data.ETag;
                ds.LastUpdated = lastUpdated;

                // Only a source with no provider yet takes the provider from the download; later
                // downloads keep the first value.
                if (ds.ProviderId == 0)
                    ds.ProviderId = Conv.Int(data.ProviderId, 0);

                if (existing == null)
                    ds.Create();
                else
                    ds.Update();
            }
            // Runs after the lock is released; it drops the in-memory rows and queues a fresh rows
            // download.
            ds.ReDownload(priority);
        }

        private bool IsUnchanged(DataSourceData data)
        {
            // A null stored ETag always counts as changed, so a new source is always saved.
            return ETag != null && ETag == data.ETag;
        }

        public bool FromHostedConnector(HostedConnectorData data)
        {
            RowCount = data.RowCount;
            Name = data.Name;
            ExternalId = data.CloudName;
            InteractColumn = 0;
            InteractTarget = null;
            ConnectorConfig = data.ConnectorConfig;
            ConnectorLastUpdated = data.LastUpdated;
            // Headers must be set before sharding, because AllColumnIndexes and ShardRowsToDisk
            // read Headers.
            HeadersJsv = ServiceStackCommon.Serialize(data.Headers) + "\n";
            var rows = ToRows(data.Rows);
            ShardRowsToDisk(rows, AllColumnIndexes);
            lock (this)
            {
                // Removing the cache entry stops LoadColumns from serving rows from before this
                // update.
                lock (RowCache)
                    RowCache.Remove(Id);
                _rows = rows;
                // HashRows is rebuilt from disk on its next read.
                _hashRows = null;
            }
            LastUpdated = DateTime.UtcNow;
            Update();

            // Returns true whenever the method completes.
            return true;
        }

        /// <summary>
        /// Convert 2D array of ServiceStack serialized strings to List&lt;RowData&gt;
        /// </summary>
        private List<RowData> ToRows(List<List<string>> rows)
        {
            // Copies each inner list into a new RowData. Index is left unset, unlike ReadShards,
            // which numbers its rows.
            var rowList = new List<RowData>();
            foreach (var r in rows)
            {
                var strList = new List<string>();
                foreach (var c in r)
                {
                    strList.Add(c);
                }
                rowList.Add(new RowData { Data = strList });
            }
            return rowList;
        }

        public static void ClearRowCache()
        {
            lock (RowCache)
                RowCache.Clear();
        }

        public void ShardRowsToDisk(ICollection<RowData> rows, List<int> columns)
        {
            var headers = Headers;
            // Without headers or columns nothing is written.
            if (headers == null || columns == null)
                return;

            var rowList = rows as List<RowData> ?? rows.ToList();
            lock (this)
            {
                // one file for each column
                foreach (var col in columns)
                {
                    var file = ColFilePath(col);
                    var dir = Path.GetDirectoryName(file);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    // Each call passes a single column, because WriteShard names its file after
                    // the first column it is given.
                    WriteShard(rowList, new List<int> { col });
                }
            }
        }

        void WriteShard(List<RowData> rows, List<int> columns)
        {
            var rowsAsStrings = new List<List<string>>();
            foreach (var r in rows)
            {
                var cols = new List<string>();
                foreach (var colNum in columns)
                {
                    // A row too short for the column stores null; rows [["a","b"],["c"]] written
                    // for column 1 become [["b"],[null]].
                    cols.Add(r.Data.Count > colNum ? r.Data[colNum] : null);
                }

                rowsAsStrings.Add(cols);
            }
            var serialized = ServiceStackCommon.Serialize(rowsAsStrings);
            File.WriteAllText(ColFilePath(columns.FirstOrDefault()), serialized);
        }

        private List<RowData> ReadShards(List<int> columns)
        {
            var headers = Headers;
            if (headers == null)
                return null;
            // The capacity is only a hint; rows are added as the shard files are read.
            var allRows = new List<RowData>(RowCount);
            foreach (var col in columns)
            {
                // Columns outside the header range, or with no file, are skipped and stay null in
                // every row.
                if (col < 0 || col >= headers.Count)
                    continue;

                var filePath = ColFilePath(col);
                if (!File.Exists(filePath))
                    continue;

                var rowsAsStrings = ServiceStackCommon.Deserialize<List<List<string>>>(File.ReadAllText(filePath));
                for (var r = 0; r < rowsAsStrings.Count; r++)
                {
                    // The first shard read creates each row, with one null slot per header. Later
                    // shards fill the same row by position, and a shard longer than the earlier
                    // ones adds rows.
                    var rowData = allRows.ElementAtOrDefault(r);
                    if (rowData == null)
                    {
                        // On first pass we need to create the rows, columns that are not loaded stay empty
                        rowData = new RowData { Index = r, Data = new List<string>(new string[headers.Count]) };
                        allRows.Add(rowData);
                    }
                    rowData.Data[col] = rowsAsStrings[r] == null ? null : rowsAsStrings[r].FirstOrDefault();
                }
            }

            // An empty list, not null, is returned when no shard file exists.
            return allRows;
        }

        public void ReDownload(int priority)
        {
            lock (this)
            {
                // The shared cache and both instance lists are cleared together under the instance
                // lock; the queue call comes after the lock is released.
                lock (RowCache)
                    RowCache.Remove(Id);
                _rows = null;
                _hashRows = null;
            }
            DataSources.Instance.QueueRowsDownload(this, priority);
        }

        List<RowData> LoadColumns(List<int> columns)
        {
            CachedRows cached;
            lock (RowCache)
                RowCache.TryGetValue(Id, out cached);

            // A hit needs every requested column to be cached. For example, cached [0, 1, 2]
            // satisfies a request for [2, 0] and sets LoadedColumnIndexes to [0, 1, 2].
            if (cached != null && columns.All(c => cached.Columns.Contains(c)))
            {
                LoadedColumnIndexes = cached.Columns;
                return cached.Rows;
            }

            var rows = ReadShards(columns);
            LoadedColumnIndexes = columns;

            // Rows are cached only if some screen that uses this Id keeps rows in memory. The
            // entry is replaced and holds only the columns just read.
            if (rows != null && Screen.GetAll<Screen>().Any(s => s.DataSourceIds.Contains(Id) && KeepsRowsInMemory(s)))
            {
                lock (RowCache)
                    RowCache[Id] = new CachedRows { Columns = columns, Rows = rows };
            }

            return rows;
        }

        #region filters
        public bool AutoDownloadImages(RowData item, int colIdx)
        {
            // An empty formula means no automatic download; any other formula is parsed on every
            // call and must evaluate to boolean true.
            var formula = Headers[colIdx].DownloadImagesFormula;
            if (String.IsNullOrEmpty(formula))
                return false;
            var expr = Parser.Parse(formula);
            return true.Equals(expr.Eval(RuleContext, item));
        }

        public string FiltersPath()
        {
            // Stored as "<Id>.filters" directly under the data sources path, outside the "JSON"
            // folder.
            return ApplicationConfig.Instance.GetAppDataSourcesPath(Id + ".filters");
        }

        public List<RowFormula> ReadFilters()
        {
            try
            {
                var fileName = FiltersPath();
                // A missing file gives an empty list; read or parse errors are logged and also
                // give an empty list.
                return File.Exists(fileName)
                    ? ServiceStackCommon.Deserialize<List<RowFormula>>(File.ReadAllText(fileName))
                    : new List<RowFormula>();
            }
            catch (Exception ex)
            {
                Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, "DataSource").Error(ex, "Error reading filters");
                return new List<RowFormula>();
            }
        }

        public void WriteFilters(List<RowFormula> filters)
        {
            try
            {
                // Write errors are logged and not rethrown, so the caller is not told that the
                // save failed.
                File.WriteAllText(FiltersPath(), ServiceStackCommon.Serialize(filters));
            }
            catch (Exception ex)
            {
                Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, "DataSource").Error(ex, "Error saving filters");
            }
        }
        #endregion

        #endregion

        public string GetDateFormat()
        {
            var headers = Headers;
            // CSV and JSON connectors always use "yyyy-MM-dd".
            if (ConnectorType == DataSourceConnectorType.Csv || ConnectorType == DataSourceConnectorType.Json)
            {
                return "yyyy-MM-dd";
            }

            // A lone "date" header (any case) with no provider or external id uses "yyyy-MM-dd".
            // Otherwise fewer than 10 headers gives "yyyyMMdd" (4 headers: "yyyyMMdd", 12 headers:
            // null); Headers must not be null here.
            return (ProviderId == 0 && ExternalId == null && headers.Count == 1 && "date".EqualsIgnoreCase(Name)) ? "yyyy-MM-dd" :
                headers.Count < 10 ? "yyyyMMdd" :
                null;
        }

        private bool KeepsRowsInMemory(Screen screen)
        {
            // A null BaseConfig makes the lifted comparison false, so such a screen does not keep
            // rows in memory.
            return screen != null && screen.BaseConfig?.MemoryConsumptionLevel >= 1 && !screen.MarkedForDeletion;
        }

        /// <summary>
        /// Pairs the column indexes that were loaded with the rows read for them.
        /// </summary>
        class CachedRows
        {
            public List<int> Columns { get; set; }
            public List<RowData> Rows { get; set; }
        }
    }
}
