/*
 * Holds a table section's components (header labels, a search box, rows of label layouts, an
 * add-row button and paging controls) plus its column sizes.
 */
using System.Collections.Generic;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class TableSectionVWidget : FormVWidget
	{        
        #region Properties
        /// <summary>
        /// Starts as an empty list; the setter may replace it, even with null.
        /// </summary>
        private List<float> columnSizes = new List<float>();
        public List<float> ColumnSizes
        {
            get { return this.columnSizes; }
            set { this.columnSizes = value; }
        }
        #endregion

        #region Components

        public VDynamicLayout<VLabel> Headers { get; set; }

        public VTextBox SearchBox { get; set; }

        public VDynamicLayout<VDynamicLayout<VLabel>> Rows { get; set; }

        public VButton RowAddBtn { get; set; }

        public VPagingControls PagingControls { get; set; }
        #endregion
    }
}
