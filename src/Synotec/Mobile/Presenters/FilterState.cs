using System;
using System.Collections.Generic;
using System.Linq;
using TinyMessenger;
using Synotec.Common;

namespace Synotec.Mobile.Presenters
{   
    /// <summary>
    /// Message carrying one data source's filter lines. Sender has a private setter that is never
    /// assigned, so it stays null.
    /// </summary>
    public class FilterState : ITinyMessage
    {
        public object Sender { get; private set; }
        public Guid DataSourceId { get; set; }
        public List<RowFormula> Filters { get; set; }

        /// <summary>
        /// The filter lines as the listing applies them (the same list as Filters).
        /// </summary>
        public List<RowFormula> State { get { return Filters; } }

        /// <summary>
        /// Whether the filter is switched on; off shows every row whatever the lines say.
        /// </summary>
        public bool On { get; set; }

        /// <summary>
        /// True when nothing is filtered out: the filter is off or no line is in use.
        /// </summary>
        public bool IsAllSelected
        {
            get { return !On || Filters == null || !Filters.Any(f => f != null && f.InUse); }
        }
    }
}
