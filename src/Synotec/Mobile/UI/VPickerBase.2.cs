using System;
using System.Collections.Generic;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Each value has a Fn counterpart that takes the picker. Items is kept out of recorded state,
    /// while Placeholder and SelectedText are strings and are sent.
    /// </summary>
    public abstract class VPickerBase : VControl
    {
        public string Placeholder { get; set; }

        public Func<VPickerBase, string> PlaceholderFn { get; set; }

        private List<VPickerItem> _items;

        [IgnoreState]
        public List<VPickerItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public Func<VPickerBase, List<VPickerItem>> ItemsFn { get; set; }

        public string SelectedText { get; set; }

        public Func<VPickerBase, string> SelectedTextFn { get; set; }
    }
}
