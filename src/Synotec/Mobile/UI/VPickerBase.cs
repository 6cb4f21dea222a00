using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Synotec.Mobile.UI
{
    #region VPickerBase
    /// <summary>
    /// Базовый класс для пикеров
    /// </summary>
    public abstract class VPickerBase : VControl
    {
        #region Native Value

        /// <summary>
        /// Settings shared by VPicker and VMultiPicker. Each wrapper copies them to its PickerView
        /// on Attach and through SetNativeProperty while attached.
        /// </summary>
        private bool cacheNativeSeparatorLine = false;
        /// <summary>
        /// Starts as an empty array rather than null, so Attach hands the control an empty list
        /// until Items is set.
        /// </summary>
        private VPickerItem[] cacheNativeItems = new VPickerItem[0];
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
        public VPickerItem[] Items
        {
            get { return cacheNativeItems; }
            set { this.SetField(x => x.cacheNativeItems, value); }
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
            get { return cacheNativePlaceholder; }
            set { this.SetField(x => x.cacheNativePlaceholder, value, string.Empty); }
        }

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
