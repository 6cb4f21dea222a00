using System;

namespace Synotec.Mobile.UI.Objects
{
    /// <summary>
    /// The root the pages' content goes through: the page attached last is the current one, and a
    /// new layout for it is handed to that page's ContentChanged handler.
    /// </summary>
    public class VPageRoot
    {
        private static readonly VPageRoot _instance = new VPageRoot();

        public static VPageRoot Instance
        {
            get { return _instance; }
        }

        public VPage Current { get; set; }

        public VLayout Layout { get; private set; }

        public VTransitionAnimation Animation { get; private set; }

        public void NavigateToLayout(VLayout layout, VTransitionAnimation animation)
        {
            Layout = layout;
            Animation = animation;
            Current?.ContentChanged?.Invoke();
        }
    }
}
