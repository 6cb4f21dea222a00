using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using Synotec.Win.UI;
using Synotec.Win.UI.Utils;
using Synotec.Win.UI.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Adds a badge to a button. Attach is VButton's plus the badge. ToNative returns null unless the
    /// attached element is a BadgeButton, and every badge setter then throws.
    /// </summary>
    public class VBadgeButton : VButton
    {
        #region Private Members
        private string _badgeBgColor;
        private string _badgeText;
        private string _badgeFontColor;
        private VFontStyle _badgeFontStyle;
        #endregion

        #region Properties
        public string BadgeBgColor
        {
            get 
            { 
                // The getter stores the delegate's result, as in VControl.
                return _badgeBgColor = BadgeBgColorFn == null ? _badgeBgColor : BadgeBgColorFn(this);
            }
            set 
            {
                if (_badgeBgColor != value)
                {
                    _badgeBgColor = value; 
                    SetNativeProperty(); 
                }
            }
        }
        public Func<VBadgeButton, string> BadgeBgColorFn { get; set; }

        public string BadgeText
        {
            get
            {
                return _badgeText = BadgeTextFn == null ? _badgeText : BadgeTextFn(this);
            }
            set
            {
                if (_badgeText != value)
                {
                    _badgeText = value;
                    SetNativeProperty();
                }
            }
        }
        public Func<VBadgeButton, string> BadgeTextFn { get; set; }

        public string BadgeFontColor
        {
            get
            {
                return _badgeFontColor = BadgeFontColorFn == null ? _badgeFontColor : BadgeFontColorFn(this);
            }
            set
            {
                if (_badgeFontColor != value)
                {
                    _badgeFontColor = value;
                    SetNativeProperty();
                }
            }
        }
        public Func<VBadgeButton, string> BadgeFontColorFn { get; set; }

        public VFontStyle BadgeFontStyle
        {
            get 
            { 
                return _badgeFontStyle = BadgeFontStyleFn == null ? _badgeFontStyle : BadgeFontStyleFn(this);
            }
            set 
            {
                if (_badgeFontStyle != value)
                {
                    _badgeFontStyle = value;
                    SetNativeProperty();
                }
            }
        }
        public Func<VBadgeButton, VFontStyle> BadgeFontStyleFn { get; set; }
        #endregion

        #region Public Methods
        public new BadgeButton ToNative()
        {
            return _control as BadgeButton;
        }

        /// <summary>
        /// As VButton, then the badge settings made before Attach reach a BadgeButton.
        /// </summary>
        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);

            if (ToNative() != null)
            {
                if (_badgeBgColor != null) SetNativeProperty(nameof(BadgeBgColor));
                if (_badgeFontColor != null) SetNativeProperty(nameof(BadgeFontColor));
                SetNativeProperty(nameof(BadgeFontStyle));
                SetNativeProperty(nameof(BadgeText));
            }
        }
        #endregion

        #region Main Members
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            base.SetNativeProperty(propertyName);

            if (_control != null)
            {
                // Colours become brushes and the style a weight and slant, as VControl does for
                // the button's own font.
                if (propertyName == "BadgeBgColor") ToNative().BadgeBackground = ConvertUtil.ToWindowsBrush(_badgeBgColor);
                // Text goes through the getter, so BadgeTextFn is applied. The other badge values
                // push the raw fields and ignore their delegates. The badge shows only with text.
                if (propertyName == "BadgeText")
                {
                    ToNative().BadgeText = BadgeText;
                    ToNative().BadgeVisibility = string.IsNullOrEmpty(BadgeText) ? Visibility.Collapsed : Visibility.Visible;
                }
                if (propertyName == "BadgeFontColor") ToNative().BadgeForeground = ConvertUtil.ToWindowsBrush(_badgeFontColor);
                if (propertyName == "BadgeFontStyle")
                {
                    ToNative().BadgeFontStyle = _badgeFontStyle.ToFontStyle();
                    ToNative().BadgeFontWeight = _badgeFontStyle.ToFontWeight();
                }
            }

            return true;
        }
        #endregion
    }
}
