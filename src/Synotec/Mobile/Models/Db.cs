using System.Linq;
using Synotec.Context.ReStore;
using Synotec.Mobile.Utils;
using LiteDB;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// The local LiteDB store: providers live in the users database (shared by every provider),
    /// data sources in the current provider's database.
    /// </summary>
    public partial class Db
    {
        public static readonly object LockObject = new object();
        private static readonly Db _me = new Db();

        public static Db Me()
        {
            return _me;
        }

        /// <summary>
        /// The provider chosen for this session, else the first one stored.
        /// </summary>
        public static Provider GetDefaultProvider()
        {
            return XPlatUtils.PersistentValues.CurrentProvider ?? DbHelper.GetUsersConnection().Collection<Provider>().FindAll().FirstOrDefault();
        }

        public static void Create<T>(T record) where T : new()
        {
            lock (LockObject)
                DbHelper.GetUsersConnection().Insert(record);
        }

        public static void Update<T>(T record, out int updated, out int failed) where T : new()
        {
            lock (LockObject)
                updated = DbHelper.GetUsersConnection().Collection<T>().Update(record) ? 1 : 0;
            failed = 1 - updated;
        }

        public static void Delete<T>(T record, out int deleted, out int failed) where T : new()
        {
            lock (LockObject)
            {
                var db = DbHelper.GetUsersConnection();
                deleted = db.Collection<T>().Delete(db.Mapper.ToDocument(record)["_id"]) ? 1 : 0;
            }
            failed = 1 - deleted;
        }
    }
}
