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

        /// <summary>
        /// Key of the entry.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Callers name the shown text Value as well as Text.
        /// </summary>
        public string Value { get { return Text; } set { Text = value; } }

        public override string ToString()
        {
            return Text;
        }
    }
}
