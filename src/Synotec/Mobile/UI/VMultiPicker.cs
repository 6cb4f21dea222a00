/*
 * Keeps the chosen item indices as a sorted list and mirrors them to a PickerView in multi-select
 * mode. Attach copies the shared picker settings and the cached selection to the control and then
 * wires SelectedItemChanged. User changes come back through that handler, are sorted and compared
 * with the cache, and, if they differ, go through OnSelectionChange, which stores a sorted copy,
 * raises a property change and calls SelectionChanged. UpdateUI pushes the cache the other way
 * only when the control's indices differ, and Detach unhooks the event before dropping the
 * control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Приемник для выбора элемента
    /// </summary>
    public class VMultiPicker : VPickerBase
    {
        private bool invokeNativeSelectedChanged = false; // запрет на запуск протокола изменения значения, если событие наступило внутри объекта 

        /// <summary>
        /// Выбранные значения
        /// </summary>
        private List<int> cacheNativeSelected = new List<int>() { };

        /// <summary>
        /// Setting this stores the caller's list itself, not a copy, and UpdateUI later sorts that
        /// same list in place.
        /// </summary>
        public List<int> SelectedIndices
        {
            get { return cacheNativeSelected; }
            set { this.SetField(x => x.cacheNativeSelected, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public VMultiPicker() : base()
        {
        }

        #region UIComponents
        /// <summary>
        /// Null while detached; UpdateUI and SetNativeProperty return false then.
        /// </summary>
        private global::Synotec.Win.UI.Controls.PickerView pickerView = null;

        /// <summary>
        /// Получить нативный контрол
        /// </summary>
        public ListBox ToNative()
        {
            return null;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);

            pickerView = element as global::Synotec.Win.UI.Controls.PickerView;
            if (pickerView == null) return;

            pickerView.SeparatorVisible = SeparatorLine;
            pickerView.PlaceholderText = Placeholder;
            pickerView.Title = Title;
            // Always multi-select here, whatever the base settings.
            pickerView.MultiSelect = true;
            pickerView.AllowSelectNone = AllowUnselected;
            pickerView.SelectButtonText = SelectButtonText;
            // Items returns the ItemsFn result when one is set, so the control gets that list
            // rather than the cached one.
            pickerView.ItemsSource = Items;
            // The selection made before Attach, before the event is wired.
            if (cacheNativeSelected != null) pickerView.SelectedItemIndices = cacheNativeSelected;

            pickerView.SelectedItemChanged += PickerView_SelectedItemChanged;
        }

        /// <summary>
        /// Событие изменения выбранного элемента
        /// Выбрасывается событие изменения значения свойства
        /// </summary>
        private void PickerView_SelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            if (invokeNativeSelectedChanged == true) { invokeNativeSelectedChanged = false; return; }
            invokeNativeSelectedChanged = false;

            var newList = pickerView.SelectedItemIndices;
            // Sorts the control's list in place so the order-sensitive compare ignores pick order:
            // a reported [3, 1] becomes [1, 3] and matches a cached [1, 3], raising nothing.
            newList.Sort();

            if (CompareLists(cacheNativeSelected, newList)) return;

            // Stored here first; OnSelectionChange then replaces it with its own sorted copy.
            cacheNativeSelected = newList;
            OnSelectionChange(newList);
        }

        public override bool UpdateUI()
        {
            if (pickerView == null) return false;

            var newList = cacheNativeSelected;
            // Sorts the cached list in place, which is also the list a caller passed to
            // SelectedIndices.
            newList?.Sort();

            // Pushes only on a difference; if the push raises SelectedItemChanged, the handler
            // finds the lists equal and stops.
            if (newList != null && CompareLists(pickerView.SelectedItemIndices, newList) == false)
                pickerView.SelectedItemIndices = newList;

            base.UpdateUI();

            return true;
        }

        public override void Detach()
        {
            // Unhooked before the reference is dropped, so the old control no longer calls into
            // this picker.
            if (pickerView != null)
                pickerView.SelectedItemChanged -= PickerView_SelectedItemChanged;
            pickerView = null;

            base.Detach();
        }

        /// <summary>
        /// Задать свойство напрямую через ссылку на нативный компонент
        /// </summary>
        protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            if (pickerView == null) return false;

            switch (propertyName)
            {
                case "SeparatorLine":
                    pickerView.SeparatorVisible = SeparatorLine;
                    break;
                case "Placeholder":
                    pickerView.PlaceholderText = Placeholder;
                    break;
                case "Title":
                    pickerView.Title = Title;
                    break;
                case "AllowUnselected":
                    pickerView.AllowSelectNone = AllowUnselected;
                    break;
                case "SelectButtonText":
                    pickerView.SelectButtonText = SelectButtonText;
                    break;
                case "Items":
                    pickerView.ItemsSource = Items;
                    break;
                case "SelectedIndices":
                    // Passed unsorted; sorting happens in UpdateUI and OnSelectionChange.
                    pickerView.SelectedItemIndices = SelectedIndices;
                    break;
                default:
                    // Names shared by every control (Enabled, Visible, fonts) go to the base.
                    return base.SetNativeProperty(propertyName);
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Возникает при выборе элемента
        /// </summary>
        public Action<VMultiPicker> SelectionChanged { get; set; }

        /// <summary>
        /// Задать новое значение из нативной стороны
        /// </summary>
        public void OnSelectionChange(List<int> newSelecteds)
        {
            // Copies into a new list so the cache never shares the caller's list; a null input
            // gives an empty selection.
            var localNewSelecteds = new List<int>();

            if (newSelecteds != null)
                localNewSelecteds.AddRange(newSelecteds);

            localNewSelecteds.Sort();

            SelectedIndices = localNewSelecteds;
            OnPropertyChanged("SelectedIndices");

            // Runs on every call of this method, even when the indices equal the ones already
            // held.
            if (SelectionChanged != null) SelectionChanged(this);
        }

        /// <summary>
        /// True when both lists hold the same indices in the same order (two nulls are equal).
        /// </summary>
        private static bool CompareLists(List<int> first, List<int> second)
        {
            // A null list and an empty list are unequal: (null, []) gives false.
            if (first == null || second == null) return first == second;

            return System.Linq.Enumerable.SequenceEqual(first, second);
        }
    }
}
