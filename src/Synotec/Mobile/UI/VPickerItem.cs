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
        /// Key of the entry (callers also name it FieldValue).
        /// </summary>
        public string ID { get; set; }

        public string FieldValue { get { return ID; } set { ID = value; } }

        /// <summary>
        /// Callers name the shown text Display or Value as well as Text.
        /// </summary>
        public string Display { get { return Text; } set { Text = value; } }

        public string Value { get { return Text; } set { Text = value; } }

        public int Position { get { return Index; } set { Index = value; } }

        public override string ToString()
        {
            return Text;
        }
    }
}
