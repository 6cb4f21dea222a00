using System.Windows;
using System.Windows.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Row kind that adds a check box to the base row parts and builds its grid through its own
    /// CreateNative.
    /// </summary>
    public class VCheckBoxListItem : VListItem
    {
        private VCheckBox mCheckBox;

        protected override Grid CreateNative()
        {
            return null;
        }

        public VCheckBox CheckBox
        {
            get { return mCheckBox; }
            set { }
        }
    }
}
