using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Synotec.Mobile.UI
{
    #region VPickerBase
    /// <summary>
    /// Базовый класс для пикеров
    /// Each value has a Fn counterpart that takes the picker. Items is kept out of recorded state,
    /// while Placeholder and SelectedText are strings and are sent.
    /// </summary>
    public abstract partial class VPickerBase : VControl
    {
        #region Native Value

        /// <summary>
        /// Settings shared by VPicker and VMultiPicker. Each wrapper copies them to its PickerView
        /// on Attach and through SetNativeProperty while attached.
        /// </summary>
        private bool cacheNativeSeparatorLine = false;
        /// <summary>
        /// Starts as an empty list rather than null, so Attach hands the control an empty list
        /// until Items is set.
        /// </summary>
        private List<VPickerItem> cacheNativeItems = new List<VPickerItem>();
        private string cacheNativeSelectButtonText = string.Empty;
        private string cacheNativeTitle = string.Empty;
        private string cacheNativePlaceholder = string.Empty;
        /// <summary>
        /// Leaving nothing selected is allowed unless turned off, and the setter passes the same
        /// true.
        /// </summary>
        private bool cacheNativeAllowUnselected = true;

        /// <summary>
        /// Показывать ли акцентовую линию
        /// </summary>
        public bool SeparatorLine
        {
            get { return cacheNativeSeparatorLine; }
            set { this.SetField(x => x.cacheNativeSeparatorLine, value, false); }
        }

        /// <summary>
        /// Коллекция с элементами
        /// </summary>
        [IgnoreState]
        public List<VPickerItem> Items
        {
            get { return ItemsFn == null ? cacheNativeItems : ItemsFn(this); }
            set { this.SetField(x => x.cacheNativeItems, value); }
        }

        public Func<VPickerBase, List<VPickerItem>> ItemsFn { get; set; }

        /// <summary>
        /// Sets the picker's items from a list built by the caller.
        /// </summary>
        public void ApplyItemsSource(List<VPickerItem> items)
        {
            Items = items;
        }

        /// <summary>
        /// Текст кнопки выбора
        /// </summary>
        public string SelectButtonText
        {
            get { return cacheNativeSelectButtonText; }
            set { this.SetField(x => x.cacheNativeSelectButtonText, value, string.Empty); }
        }

        /// <summary>
        /// Заголовок выбранного элемента
        /// </summary>
        public string Title
        {
            get { return cacheNativeTitle; }
            set { this.SetField(x => x.cacheNativeTitle, value, string.Empty); }
        }

        /// <summary>
        /// Плейсхолдер выбранного элемента
        /// </summary>
        public string Placeholder
        {
            get { return PlaceholderFn == null ? cacheNativePlaceholder : PlaceholderFn(this); }
            set { this.SetField(x => x.cacheNativePlaceholder, value, string.Empty); }
        }

        public Func<VPickerBase, string> PlaceholderFn { get; set; }

        private string cacheNativeSelectedText;

        public string SelectedText
        {
            get { return SelectedTextFn == null ? cacheNativeSelectedText : SelectedTextFn(this); }
            set { cacheNativeSelectedText = value; }
        }

        public Func<VPickerBase, string> SelectedTextFn { get; set; }

        /// <summary>
        /// Псевдоним для Placeholder, нужен для поддержки приложений iOS
        /// </summary>
        public string Description
        {
            // Has no storage of its own. Reads and writes go to Placeholder, so the two always
            // hold the same value.
            get { return this.Placeholder; }
            set { this.Placeholder = value; }
        }

        /// <summary>
        /// разрешает не выбрать значение
        /// </summary>
        public bool AllowUnselected
        {
            get { return cacheNativeAllowUnselected; }
            set { this.SetField(x => x.cacheNativeAllowUnselected, value, true); }
        }
        #endregion
    }
    #endregion


}
