using System;
using System.Collections.Generic;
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
    }
}
