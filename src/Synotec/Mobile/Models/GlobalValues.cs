using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile.Utils;
using LiteDB;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// Shared named values: each name maps to one string, and names are unique.
    /// </summary>
    public class GlobalValues : Dictionary<string, string>
    {
        /// <summary>
        /// Replaces the values held with the ones stored.
        /// </summary>
        public void Load()
        {
            Clear();
            foreach (var doc in DbHelper.GetConnection().GetCollection("globalvalues").FindAll())
                this[doc["_id"].AsString] = doc["Value"].AsString;
        }

        /// <summary>
        /// Stores exactly the values held, so a removed name is gone after the next Load.
        /// </summary>
        public void Save()
        {
            var col = DbHelper.GetConnection().GetCollection("globalvalues");
            col.DeleteAll();
            col.InsertBulk(this.Select(v => new BsonDocument { ["_id"] = v.Key, ["Value"] = v.Value }));
        }
    }
}
