using System;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Base for controls. The DataChanged callback is kept out of recorded state.
    /// </summary>
    public abstract class VControl : VVisualElement
    {
        [IgnoreState]
        public Action DataChanged { get; set; }
    }
}
