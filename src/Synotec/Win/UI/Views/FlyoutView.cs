using MahApps.Metro.Controls;

namespace Synotec.Win.UI.Views
{
    /// <summary>
    /// IUIView over a flyout: Show and Hide open and close it.
    /// </summary>
    public class FlyoutView : ElementView
    {
        public FlyoutView(string name, Flyout flyout, params IUIView[] children) : base(name, flyout, children)
        {
        }

        public override void Show()
        {
            ((Flyout)UIView).IsOpen = true;
        }

        public override void Hide()
        {
            ((Flyout)UIView).IsOpen = false;
        }
    }
}
