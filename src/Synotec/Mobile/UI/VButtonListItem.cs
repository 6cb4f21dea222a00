using System.Windows;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Row kind that adds a button to the base row parts and builds its grid through its own
    /// CreateNative.
    /// </summary>
    public class VButtonListItem : VListItem
    {
        private VButton mButton = new VButton();

        /// <summary>
        /// The base row with the button in a last column, across both rows.
        /// </summary>
        protected override Grid CreateNative()
        {
            var grid = base.CreateNative();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            AddPart(grid, mButton, new IconButton(), grid.ColumnDefinitions.Count - 1, 0, 2);
            return grid;
        }

        public VButton Button
        {
            get { return mButton; }
            set { mButton = value; }
        }
    }
}
