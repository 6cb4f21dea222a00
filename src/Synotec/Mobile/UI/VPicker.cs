using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Приемник для выбора элемента
    /// </summary>
    public class VPicker : VPickerBase
    {
        /// <summary>
        /// Set by the lost-focus handler so the next SelectedItemChanged is skipped once, since
        /// that handler has already reported the value.
        /// </summary>
        private bool invokeNativeSelectedChanged = false; // запрет на запуск протокола изменения значения, если событие наступило внутри объекта 

        /// <summary>
        /// Выбранное значение
        /// </summary>
        private int cacheNativeSelected = -1;

        public int SelectedIndex
        {
            get { return cacheNativeSelected; }
            set { this.SetField(x => x.cacheNativeSelected, value, -1); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public VPicker() : base()
        {
        }

        #region UIComponents
        private global::Synotec.Win.UI.Controls.PickerView pickerView = null;

        /// <summary>
        /// Получить нативный контрол
        /// </summary>
        public ComboBox ToNative()
        {
            return pickerView;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);

            pickerView = element as global::Synotec.Win.UI.Controls.PickerView;
            if (pickerView == null) return;

            pickerView.SeparatorVisible = SeparatorLine;
            pickerView.PlaceholderText = Placeholder;
            pickerView.Title = Title;
            // Single selection. VMultiPicker drives the same control type with MultiSelect on.
            pickerView.MultiSelect = false;
            pickerView.AllowSelectNone = AllowUnselected;
            pickerView.SelectButtonText = SelectButtonText;
            pickerView.ItemsSource = Items;
            // The selection made before Attach, before the events are wired.
            pickerView.SelectedIndex = cacheNativeSelected;

            pickerView.PickerLostFocus += PickerView_PickerLostFocus;
            pickerView.SelectedItemChanged += PickerView_SelectedItemChanged;
        }

        /// <summary>
        /// Событие неожиданного закрытия контрола
        /// Выбрасывается событие изменения значения свойства
        /// </summary>
        private void PickerView_PickerLostFocus(object sender, MouseButtonEventArgs e)
        {
            // Reports the current index on every lost focus, even when it did not change, so
            // SelectionChanged can fire with the same value again.
            invokeNativeSelectedChanged = true;

            int Val = pickerView.SelectedIndex;

            OnSelectionChange(Val);
        }

        /// <summary>
        /// Событие изменения выбранного элемента
        /// Выбрасывается событие изменения значения свойства
        /// </summary>
        private void PickerView_SelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            // Consume the one event flagged by the lost-focus handler and clear the flag.
            if (invokeNativeSelectedChanged == true) { invokeNativeSelectedChanged = false; return; }
            invokeNativeSelectedChanged = false;

            var Val = pickerView.SelectedIndex;
            // Stops echoes. When UpdateUI or SetNativeProperty writes the cached index to the
            // control, the event this raises finds the values equal and is dropped.
            if (cacheNativeSelected == Val) return;

            OnSelectionChange(Val);
        }

        public override bool UpdateUI()
        {
            if (pickerView == null) return false;

            // Write only on a difference, so the control raises no selection event needlessly.
            if (pickerView.SelectedIndex != cacheNativeSelected)
                pickerView.SelectedIndex = cacheNativeSelected;

            base.UpdateUI();

            return true;
        }

        public override void Detach()
        {
            if (pickerView != null)
            {
                pickerView.PickerLostFocus -= PickerView_PickerLostFocus;
                pickerView.SelectedItemChanged -= PickerView_SelectedItemChanged;
            }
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
                case "SelectedIndex":
                    pickerView.SelectedIndex = SelectedIndex;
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
        public Action<VPicker> SelectionChanged { get; set; }

        /// <summary>
        /// Задать новое значение из нативной стороны
        /// Вызывается событием неожиданного закрытия или изменения выбранного элемента
        /// </summary>
        public void OnSelectionChange(int newValue)
        {
            // "SelectedIndex" is raised only on a change, but SelectionChanged is raised on every
            // call.
            if (SelectedIndex != newValue)
            {
                SelectedIndex = newValue;
                OnPropertyChanged("SelectedIndex");
            }

            if (SelectionChanged != null) SelectionChanged(this);
        }

    }
}
