using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// Drop-down picker behind VPicker and VMultiPicker. In single mode it is a plain ComboBox.
    /// In multi mode a pick toggles that item in SelectedItemIndices and the box shows the
    /// picked items joined by ", ".
    /// </summary>
    public class PickerView : ComboBox
    {
        public event MouseButtonEventHandler PickerLostFocus;
        public event SelectionChangedEventHandler SelectedItemChanged;

        private List<int> _selectedItemIndices = new List<int>();
        private bool _pickedSinceOpen;
        private bool _ignoreSelection;

        public bool SeparatorVisible { get; set; }

        public string PlaceholderText
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }

        public string Title { get; set; }

        public bool MultiSelect { get; set; }

        public bool AllowSelectNone { get; set; }

        public string SelectButtonText { get; set; }

        /// <summary>
        /// The picked indices in multi mode; setting it shows them without raising
        /// SelectedItemChanged.
        /// </summary>
        public List<int> SelectedItemIndices
        {
            get { return new List<int>(_selectedItemIndices); }
            set
            {
                _selectedItemIndices = value == null ? new List<int>() : new List<int>(value);
                ShowMultiSelection();
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            _pickedSinceOpen = false;
            base.OnDropDownOpened(e);
        }

        /// <summary>
        /// Closing the list without a pick (a click elsewhere) reports PickerLostFocus.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            if (!_pickedSinceOpen && PickerLostFocus != null)
            {
                PickerLostFocus(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left));
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (_ignoreSelection) return;
            _pickedSinceOpen = true;

            if (MultiSelect)
            {
                if (SelectedIndex < 0) return;
                int index = SelectedIndex;
                if (_selectedItemIndices.Contains(index))
                {
                    // The last pick stays unless an empty selection is allowed.
                    if (AllowSelectNone || _selectedItemIndices.Count > 1)
                        _selectedItemIndices.Remove(index);
                }
                else
                {
                    _selectedItemIndices.Add(index);
                }
                ShowMultiSelection();
            }

            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, e);
            }
        }

        private void ShowMultiSelection()
        {
            if (!MultiSelect) return;
            _ignoreSelection = true;
            try
            {
                // The box itself shows no single item: the joined text stands in its place.
                SelectedIndex = -1;
                IsEditable = true;
                IsReadOnly = true;
                Text = string.Join(", ", _selectedItemIndices.Where(i => i >= 0 && i < Items.Count).Select(i => Convert.ToString(Items[i])));
            }
            finally
            {
                _ignoreSelection = false;
            }
        }
    }
}
