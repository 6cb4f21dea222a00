using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Synotec.Context.ReStore;
using Synotec.Mobile.Utils;
using LiteDB;
using Newtonsoft.Json;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// Files under the current provider's data folder, and the history store.
    /// </summary>
    public static class FileHelper
    {
        public static DirectoryInfo AppDataDirectory(string relativePath)
        {
            return new DirectoryInfo(Path.Combine(XPlatUtils.ReStoreDirectory, relativePath));
        }

        public static bool DataExists(string directory, string fileName)
        {
            return File.Exists(Path.Combine(directory, fileName));
        }

        public static HistoryStorage HistoryStorage()
        {
            return new HistoryStorage(DbHelper.GetConnection(), XPlatUtils.ReStoreDirectory);
        }
    }

    /// <summary>
    /// Records in the local LiteDB store with their files in folders under the data folder; a
    /// relative path is taken from the data folder.
    /// </summary>
    public class HistoryStorage
    {
        private readonly LiteDatabase _db;
        private readonly string _root;

        public HistoryStorage(LiteDatabase db, string root)
        {
            _db = db;
            _root = root;
        }

        /// <summary>
        /// The records the condition holds for (all when none is given), tested here rather than
        /// in the store, so any condition can be used.
        /// </summary>
        private IEnumerable<T> Find<T>(Expression<Func<T, bool>> where) where T : new()
        {
            var items = _db.Collection<T>().FindAll();
            return where == null ? items : items.Where(where.Compile());
        }

        public List<T> Query<T>(Expression<Func<T, bool>> where, Expression<Func<T, object>> orderBy = null, bool ascending = true) where T : new()
        {
            var items = Find(where);
            if (orderBy != null)
                items = ascending ? items.OrderBy(orderBy.Compile()) : items.OrderByDescending(orderBy.Compile());
            return items.ToList();
        }

        public int Count<T>(Expression<Func<T, bool>> where) where T : new()
        {
            return Find(where).Count();
        }

        public void Update<T>(T record) where T : new()
        {
            _db.Collection<T>().Upsert(record);
        }

        public void Delete<T>(BsonValue id) where T : new()
        {
            _db.Collection<T>().Delete(id);
        }

        public void DeleteAll<T>() where T : new()
        {
            _db.Collection<T>().DeleteAll();
        }

        public void DeleteMany<T>(Expression<Func<T, bool>> where) where T : new()
        {
            foreach (var record in Find(where).ToList())
                _db.Delete(record);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Path.Combine(_root, path));
        }

        /// <summary>
        /// Writes the data of the record with this id to the file as JSON.
        /// </summary>
        public void UpdateOrAddRarely(Guid id, object data, string file)
        {
            File.WriteAllText(Path.Combine(_root, file), JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Deletes a folder with all it holds, a file, or the files a wildcard name matches.
        /// </summary>
        public void Delete(string path)
        {
            var full = Path.Combine(_root, path);
            var name = Path.GetFileName(full);
            if (name.Contains("*"))
                Delete(Path.GetDirectoryName(full), name);
            else if (Directory.Exists(full))
                Directory.Delete(full, true);
            else if (File.Exists(full))
                File.Delete(full);
        }

        public void Delete(string directory, string pattern)
        {
            var full = Path.Combine(_root, directory);
            if (!Directory.Exists(full))
                return;
            foreach (var file in Directory.GetFiles(full, pattern, SearchOption.AllDirectories))
                File.Delete(file);
        }
    }
}
