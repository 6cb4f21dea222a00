/*
 * Mirrors a checked state between a VCheckBox and a native IconCheckBox and reports changes.
 * IsChecked set in code is pushed to the box. The box's Checked and Unchecked events come back
 * through one handler, which copies the native value into IsChecked and calls OnCheckedChange.
 * That method raises DataChanged and passes CheckedChange to the throttler. A change set in code
 * after Attach therefore also comes back as an event and reaches both callbacks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.UI
{
    public class VCheckBox : VControl
    {
        #region Private Members
        private bool _isChecked;
        private Action<VCheckBox> _checkedChange;
        private EventThrottler _throttler;
        #endregion

        #region Properties
        public bool IsChecked
        {
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    SetNativeProperty();
                }
            }
            get { return _isChecked; }
        }
        public Action<VCheckBox> CheckedChange
        {
            get { return _checkedChange; }
            set { _checkedChange = value; }
        }
        #endregion
        
        #region Public Methods
        public IconCheckBox ToNative()
        {
            return _control as IconCheckBox;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);
            _control = element as IconCheckBox;

            if (_control != null)
            {
                // The box takes the value set before Attach before it reports changes.
                ToNative().IsChecked = _isChecked;
                ToNative().Checked += WpfCheckBox_Checked;
                ToNative().Unchecked += WpfCheckBox_Checked;
            }

            // A fresh throttler is made on every Attach, even when the element is not an
            // IconCheckBox. OnCheckedChange needs it when CheckedChange is set, so it may run only
            // between Attach and Detach.
            _throttler = new EventThrottler(150);
        }

        private void WpfCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Writing the native value back pushes it to the box again, and the box already holds
            // that value, so no second event follows.
            IsChecked = ToNative().IsChecked.Value;
            OnCheckedChange(IsChecked);
        }

        public override void Detach()
        {
            _throttler = null;
        }
        #endregion

        #region Main Methods
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            // Names shared by every control (Enabled, Visible, fonts) go to the base first.
            base.SetNativeProperty(propertyName);
            if (propertyName == "IsChecked" && _control != null) ToNative().IsChecked = _isChecked;

            return true;
        }
        #endregion

        #region Event Handlers
        public void OnCheckedChange(bool newValue)
        {
            FireValueChanged(newValue);
            
            if (CheckedChange != null)
            {
                _throttler.Throttle(500, () =>
                {
                    CheckedChange(this);
                });

            }
        }
        #endregion
    }
}
