using System;

namespace Synotec.Mobile.UI.Objects
{
    /// <summary>
    /// The root the pages' content goes through: the page attached last is the current one, and
    /// its ContentChanged handler hears of each new layout.
    /// </summary>
    public class VPageRoot
    {
        private static readonly VPageRoot _instance = new VPageRoot();

        public static VPageRoot Instance
        {
            get { return _instance; }
        }

        public VPage Current { get; set; }

        public void NavigateToLayout(VLayout layout, VTransitionAnimation animation)
        {
            Current?.ContentChanged?.Invoke();
        }
    }
}
