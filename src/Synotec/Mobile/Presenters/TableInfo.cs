/*
 * Holds a form table's widget and page name, the index where the table starts, its title, its row
 * count and a row index.
 */
using TorriTia.Core.Model;

namespace Synotec.Mobile.Presenters
{
    public class TableInfo
    {
        public FormIndex Widget { get; set; }
        public string WidgetPageName { get; set; }
        public FormIndex TableStart { get; set; }
        public string TableTitle { get; set; }
        public int RowCount { get; set; }
        public int RowIdx { get; set; }
        public string Caption { get; }
    }
}
