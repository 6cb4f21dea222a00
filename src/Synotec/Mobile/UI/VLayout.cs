using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Utils;
using Synotec.Win.UI;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Wraps a WPF Panel. The only native event is a left-button press reported as a tap, and no
    /// properties reach the panel.
    /// </summary>
    public class VLayout : VVisualElement
    {
        #region Protected Members
        protected Panel _panel;
        #endregion

        #region Public Methods
        public Grid ToNative()
        {
            // Returns null when the attached panel is not a Grid.
            return _panel as Grid;
        }

        public override void Attach(FrameworkElement element)
        {
            _panel = element as Panel;

            if (_panel != null)
            {
                // Fires on mouse down, not on release.
                _panel.MouseLeftButtonDown += (a, b) => FireTapped();
            }
        }
        #endregion

        #region Main Members
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            return true;
        }
        #endregion

        #region Public Methods
        public override void Detach()
        {
            _panel = null;
        }

        public override bool UpdateUI()
        {
            return true;
        }
        #endregion
    }
}
