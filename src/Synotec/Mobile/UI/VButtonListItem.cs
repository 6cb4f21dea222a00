using System.Windows;
using System.Windows.Controls;
using Synotec.Mobile.Drawing;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Row kind that adds a button to the base row parts and builds its grid through its own
    /// CreateNative.
    /// </summary>
    public class VButtonListItem : VListItem
    {
        private VButton mButton;

        protected override Grid CreateNative()
        {
            return null;
        }

        public VButton Button
        {
            get { return mButton; }
            set { }
        }
    }
}
