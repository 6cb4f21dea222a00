/*
 * Gives the data sources collection of the current provider's LiteDB database.
 */
using Synotec.Mobile.Utils;
using LiteDB;

namespace Synotec.Mobile.Models
{
    public partial class Db
    {
        public ILiteCollection<DataSource> DataSources => DbHelper.GetConnection().Collection<DataSource>();
    }
}
