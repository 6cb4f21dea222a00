/*
 * Extends the list row with a check box in a new leftmost column that spans both rows. The base
 * grid is built first, then each existing child moves one column right so the thumb, titles and
 * right thumb keep their relative places.
 */
using System.Windows;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;

namespace Synotec.Mobile.UI
{
    public class VCheckBoxListItem : VListItem
    {
        private VCheckBox mCheckBox = new VCheckBox();

        /// <summary>
        /// The base row with the check box in a first column, before the thumb.
        /// </summary>
        protected override Grid CreateNative()
        {
            var grid = base.CreateNative();
            grid.ColumnDefinitions.Insert(0, new ColumnDefinition() { Width = GridLength.Auto });
            // Without this shift the thumb and the check box would both sit in column 0.
            foreach (UIElement child in grid.Children)
                Grid.SetColumn(child, Grid.GetColumn(child) + 1);
            AddPart(grid, mCheckBox, new IconCheckBox(), 0, 0, 2);
            return grid;
        }

        public VCheckBox CheckBox
        {
            get { return mCheckBox; }
            set { mCheckBox = value; }
        }
    }
}
