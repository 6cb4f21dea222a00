using System;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Wraps the native TouchTimePicker. Settings live in the cache fields so they can be set before
    /// Attach. Attach copies them to the control, and while attached, later changes go through
    /// SetNativeProperty.
    /// </summary>
    public class VTimePicker : VControl
    {

        #region Native StringValue
        private bool cacheNativeDisplayInline = false;
        private bool cacheNativeDisplay24Hour = false;
        private bool cacheNativeWithText = false;

        private string cacheNativeDisplayFormat;
        private int cacheNativeMinuteInterval = 0;
        private string cacheNativePlaceholder;
        private Func<VTimePicker, string> cacheNativePlaceholderFn;
        private DateTime cacheNativeSelected;
        private Action<VTimePicker> cacheNativeTimeChanged;

        public bool DisplayInline
        {
            get { return cacheNativeDisplayInline; }
            set { this.SetField(x => x.cacheNativeDisplayInline, value, false); }
        }

        public bool Display24Hour
        {
            get { return cacheNativeDisplay24Hour; }
            set { this.SetField(x => x.cacheNativeDisplay24Hour, value, false); }
        }

        public string DisplayFormat
        {
            get { return cacheNativeDisplayFormat; }
            set { this.SetField(x => x.cacheNativeDisplayFormat, value, false); }
        }

        public int MinuteInterval
        {
            get { return cacheNativeMinuteInterval; }
            set { this.SetField(x => x.cacheNativeMinuteInterval, value, false); }
        }

        public string Placeholder
        {
            get { return cacheNativePlaceholder; }
            set { this.SetField(x => x.cacheNativePlaceholder, value, false); }
        }

        public Func<VTimePicker, string> PlaceholderFn
        {
            get { return cacheNativePlaceholderFn; }
            set { this.SetField(x => x.cacheNativePlaceholderFn, value); }
        }

        public DateTime Selected
        {
            get { return cacheNativeSelected; }
            set { this.SetField(x => x.cacheNativeSelected, value); }
        }

        public Action<VTimePicker> TimeChanged
        {
            get { return cacheNativeTimeChanged; }
            set { this.SetField(x => x.cacheNativeTimeChanged, value); }
        }
        #endregion

        #region UIComponents
        private global::Synotec.Win.UI.Controls.TouchTimePicker _timePicker = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public VTimePicker() : base()
        {
            // Defaults to 24-hour when the culture's short time pattern uses "H", the 24-hour
            // specifier. The check is case-sensitive, so "HH:mm" gives true and "h:mm tt" gives
            // false. This sets the field directly, so no change notification is raised.
            this.cacheNativeDisplay24Hour = Convert.ToBoolean(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H"));
        }

        /// <summary>
        /// Получить нативный контрол
        /// </summary>
        public Control ToNative()
        {
            return _timePicker;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);

            _timePicker = element as global::Synotec.Win.UI.Controls.TouchTimePicker;
            if (_timePicker == null) return;

            // Same mapping as in SetNativeProperty, so a new property has to be added in both
            // places. PlaceholderFn is pushed in neither; the touch picker has no inline-label or
            // placeholder setting, so DisplayInline and Placeholder stay on this side. An unset
            // DisplayFormat leaves the control its own.
            _timePicker.Display24Hour = cacheNativeDisplay24Hour;
            if (cacheNativeDisplayFormat != null) _timePicker.DisplayFormat = cacheNativeDisplayFormat;
            _timePicker.MinuteInterval = cacheNativeMinuteInterval;
            _timePicker.SelectedTime = Selected.TimeOfDay;

            _timePicker.SelectedTimeChanged += _timePicker_TimeSelectedChangedEvent;
        }

        private void _timePicker_TimeSelectedChangedEvent(object sender, global::Synotec.Win.UI.Controls.TimeSelectedChangedRoutedEventArgs e)
        {
            // The time of day is picked; the date held stays. A pick of 14:30 gives that date
            // plus 14:30:00. The time this side set is no pick.
            if (e.NewTime == Selected.TimeOfDay) return;
            DateTime currentTime = Selected.Date;
            currentTime = currentTime.Add(e.NewTime);

            Selected = currentTime;

            // Raised after Selected is updated, so the handler reads the new value.
            if (TimeChanged == null) return;
            TimeChanged(this);
        }

        public override void Detach()
        {
            if (_timePicker != null) _timePicker.SelectedTimeChanged -= _timePicker_TimeSelectedChangedEvent;
            _timePicker = null;

            base.Detach();
        }

        /// <summary>
        /// Задать свойство напрямую через ссылку на нативный компонент
        /// </summary>
        protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            // When not attached, the value stays in the cache and reaches the control on the next
            // Attach.
            if (_timePicker == null) return false;

            // propertyName must match a property name exactly. DisplayInline, Placeholder,
            // PlaceholderFn and TimeChanged have no case and return false.
            switch (propertyName)
            {
                case "Display24Hour":
                    _timePicker.Display24Hour = cacheNativeDisplay24Hour;
                    break;
                case "DisplayFormat":
                    if (cacheNativeDisplayFormat != null) _timePicker.DisplayFormat = cacheNativeDisplayFormat;
                    break;
                case "MinuteInterval":
                    _timePicker.MinuteInterval = cacheNativeMinuteInterval;
                    break;
                case "Selected":
                    _timePicker.SelectedTime = cacheNativeSelected.TimeOfDay;
                    break;
                default:
                    // Names shared by every control (Enabled, Visible, fonts) go to the base.
                    return base.SetNativeProperty(propertyName);
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Задать новое значение из нативной стороны
        /// </summary>
        public void OnTimeChange(DateTime? newValue)
        {
            if (newValue == null) return;

            var val = (DateTime)newValue;
            // Null is ignored. Only the field is written, and "Selected" is raised only on a real
            // change. The control is not written and TimeChanged is not called.
            if (cacheNativeSelected != val)
            {
                cacheNativeSelected = val;
                OnPropertyChanged("Selected");
            }
        }
    }
}
