using System;
using Synotec.Common.ServiceModel.Forms;
using SQLite;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// A file that belongs to a data source or form answer, kept in the DSFile table.
    /// </summary>
    public class DSFile
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public FileTypes FileCategory { get; set; }
        public string FilePath { get; set; }
    }
}
