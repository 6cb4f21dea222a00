using System;
using System.Windows;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI;
using Synotec.Win.UI.Utils;
using System.Runtime.CompilerServices;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Base class for controls. The DataChanged callback is kept out of recorded state. Each
    /// property has a backing field and an optional *Fn delegate. The
    /// getter evaluates the delegate and stores its result in the field. The setter writes only on
    /// change, and the property name reaches SetNativeProperty through CallerMemberName.
    /// </summary>
    public abstract class VControl : VVisualElement
    {
        #region Private Members
        private bool _enabled;
        private string _data;
        private int _index;
        #endregion

        #region Protected Members
        protected Control _control;
        protected bool _Enabled;
        protected string _FontColor;
        protected int _FontSize;
        protected VFontStyle _FontStyle;
        #endregion

        /// <summary>
        /// The name of an icon shown over the control (e.g. a warning), or "clear" for none.
        /// </summary>
        public string Watermark { get; set; }

        public bool IsDataValueWhenReadOnly { get; set; }

        public string DataValue { get; set; }

        /// <summary>
        /// The element's path on its page (empty until the path is set).
        /// </summary>
        public string RoutePath
        {
            get
            {
                return this.UIPath == null ? null : this.UIPath.PathString;
            }
        }

        #region Public Methods
        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);
            _control = element as Control;

            if (_control != null)
            {
                // A right-button press is reported as Released.
                _control.MouseRightButtonDown += Control_MouseRightButtonDown;
            }
        }

        private void Control_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => FireReleased();
        #endregion

        #region Main Methods
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            // Before Attach, changes only update the fields. Nothing here replays them when a
            // control is attached later. An element that is not a Control gets the base's part.
            if (_control == null) return base.SetNativeProperty(propertyName);

            if (propertyName == "Enabled") _control.IsEnabled = Enabled;
            if (propertyName == "FontColor") _control.Foreground = ConvertUtil.ToWindowsBrush(_FontColor);
            if (propertyName == "FontSize") _control.FontSize = _FontSize;
            if (propertyName == "FontStyle")
            {
                // Bold maps to bold weight and Italic to italic; any other style resets both.
                _control.FontStyle = _FontStyle.ToFontStyle();
                _control.FontWeight = _FontStyle == VFontStyle.Bold ? FontWeights.Bold : FontWeights.Normal;
            }

            // Names not handled here (Visible, Width, Height) go to the base.
            return base.SetNativeProperty(propertyName);
        }

        protected override bool CallNative(object[] parameters, [CallerMemberName] string methodName = "")
        {
            // Only "Focus" is handled. Other names are ignored but still return true.
            if (methodName == "Focus" && _control != null)
            {
                _control.Focus();
            }

            return true;
        }
        #endregion

        #region Public Methods
        public override void Detach()
        {
            if (_control != null) _control.MouseRightButtonDown -= Control_MouseRightButtonDown;
            _control = null;
        }

        public void Focus()
        {
            // CallerMemberName supplies "Focus". The parameters are unused.
            CallNative(null);
        }

        /// <summary>
        /// A value changed on the native control; DataChanged hears of it.
        /// </summary>
        protected void FireValueChanged(object newValue)
        {
            DataChanged?.Invoke();
        }
        #endregion

        #region Properties
        public string Data
        {
            get { return _data; }
            // Data and Index pass names this base ignores, so only subclasses can act on them.
            set { if (_data != value) { _data = value; SetNativeProperty(); } }
        }
        public int Index
        {
            get { return _index; }
            set { if (_index != value) { _index = value; SetNativeProperty(); } }
        }
        public bool Enabled
        {
            // Reading the property with a delegate set overwrites the cached field with the
            // delegate's result.
            get { return _Enabled = EnabledFn == null ? _enabled : EnabledFn(this); }
            set { if (_enabled != value) { _enabled = value; SetNativeProperty(); } }
        }
        public Func<VControl, bool> EnabledFn { get; set; }

        public string FontColor
        {
            get { return _FontColor = FontColorFn == null ? _FontColor : FontColorFn(this); }
            set { if (_FontColor != value) { _FontColor = value; SetNativeProperty(); } }
        }
        public Func<VControl, string> FontColorFn { get; set; }

        [IgnoreState]
        public int FontSize
        {
            get { return _FontSize = FontSizeFn == null ? _FontSize : FontSizeFn(this); }
            set { if (_FontSize != value) { _FontSize = value; SetNativeProperty(); } }
        }
        public Func<VControl, int> FontSizeFn { get; set; }

        public VFontStyle FontStyle
        {
            get { return _FontStyle = FontStyleFn == null ? _FontStyle : FontStyleFn(this); }
            set { if (_FontStyle != value) { _FontStyle = value; SetNativeProperty(); } }
        }
        public Func<VControl, VFontStyle> FontStyleFn { get; set; }

        [IgnoreState]
        public Action DataChanged { get; set; }
        #endregion
    }
}
