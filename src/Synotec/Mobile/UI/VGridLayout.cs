using System.Collections.Generic;
using System.Linq;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A grid of rows, each a set of columns holding one element. Setting Columns alone gives one
    /// row of those columns.
    /// </summary>
    public class VGridLayout : VLayout
    {
        private VRow[] _rows = new VRow[0];

        public VRow[] Rows
        {
            get { return _rows; }
            set
            {
                _rows = value ?? new VRow[0];
                Children.Clear();
                Children.AddRange(_rows.SelectMany(r => r.Columns).Select(c => c.Content).Where(c => c != null));
            }
        }

        public VColumn[] Columns
        {
            get { return _rows.Length == 1 ? _rows[0].Columns : new VColumn[0]; }
            set { Rows = new[] { new VRow(value ?? new VColumn[0]) }; }
        }
    }

    /// <summary>
    /// One row of a VGridLayout.
    /// </summary>
    public class VRow
    {
        public VRow(params VColumn[] columns)
        {
            Columns = columns;
        }

        public VColumn[] Columns { get; private set; }
    }

    /// <summary>
    /// One cell of a VGridLayout row and the element in it.
    /// </summary>
    public class VColumn
    {
        public VColumn(VElement content)
        {
            Content = content;
        }

        public VElement Content { get; private set; }

        public VSizeType WidthType { get; set; } = VSizeType.WrapHorizontal;

        public int HorizontalMargin { get; set; }
    }
}
