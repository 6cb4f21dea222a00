/*
 * Wraps one LiteDB collection of T in a table API. Every call goes straight to the database passed
 * in; the table keeps nothing but that reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;

namespace Synotec.Mobile.Utils
{
    /// <summary>
    /// One collection of the local LiteDB store, enumerable as its stored records.
    /// </summary>
    public class LiteTable<T> : IEnumerable<T> where T : new()
    {
        private readonly LiteDatabase _db;

        public LiteTable(LiteDatabase db)
        {
            _db = db;
        }

        /// <summary>
        /// Fetched again on each use, so no collection handle is held between calls.
        /// </summary>
        private ILiteCollection<T> Collection => _db.Collection<T>();

        public void Insert(T record) => _db.Insert(record);

        /// <summary>
        /// Does the same insert as Insert.
        /// </summary>
        public void Add(T record) => _db.Insert(record);

        public void Update(T record) => _db.Update(record);

        public void Delete(BsonValue id) => Collection.Delete(id);

        public void Delete(T record) => _db.Delete(record);

        public T Get(BsonValue id) => Collection.FindById(id);

        public List<T> Get() => _db.GetAll<T>();

        public List<T> Get(Expression<Func<T, bool>> predicate) => Collection.Find(predicate).ToList();

        /// <summary>
        /// Each enumeration starts a new FindAll query, so it reads what is stored at that moment.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => Collection.FindAll().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
