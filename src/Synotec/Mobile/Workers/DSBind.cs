/*
 * Plain data holders: a DSBind carries an id, a bind type, a key name, a bound row id and its
 * column binds, each pairing a column index with a form answer.
 */
using System;
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel;
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Workers
{
    public class DSBind
    {
        public Guid Id { get; set; }
        public FormElementBindType BindType { get; set; }
        public string KeyDataName { get; set; }
        public string BoundRowId { get; set; }
        public List<DSColumnBind> ColumnBinds { get; set; }
    }

    public class DSColumnBind
    {
        public int ColumnIndex { get; set; }
        public FormAnswer Answer { get; set; }
    }
}
