using System;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// One picker entry. Nothing here keeps Selected unique across items.
    /// </summary>
    public class VPickerItem
    {
        public int Index { get; set; }

        public string Text { get; set; }

        public bool Selected { get; set; }
    }
}
