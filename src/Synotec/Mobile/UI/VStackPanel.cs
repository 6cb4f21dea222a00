namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A stack of elements with its own top and bottom margins.
    /// </summary>
    public class VStackPanel : VStackLayout
    {
        public VStackPanel()
        {
        }

        public VStackPanel(params VElement[] children) : base(children)
        {
        }

        public int MarginTop
        {
            get { return Margin.Top; }
            set { Margin = new VMargin(value, Margin.Right, Margin.Bottom, Margin.Left); }
        }

        public int MarginBottom
        {
            get { return Margin.Bottom; }
            set { Margin = new VMargin(Margin.Top, Margin.Right, value, Margin.Left); }
        }
    }
}
