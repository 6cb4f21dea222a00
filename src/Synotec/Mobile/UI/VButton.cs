using Synotec.Win.UI.Utils;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WpfColor = System.Windows.Media.Color;
using WpfColors = System.Windows.Media.Colors;

using Synotec.Win.Models;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A button over an IconButton. Text and font handling come from VLabel and VControl.
    /// </summary>
    public class VButton : VLabel
    {
        #region Private Members
        private string _icon;
        private string _iconTint;
        private int _iconSize;
        private VSize _size;
        #endregion

        #region Properties
        public string Icon
        {
            get 
            { 
                return _icon = IconFn == null ? _icon : IconFn(this);
            }
            set 
            {
                if (_icon != value)
                {
                    _icon = value; SetNativeProperty(); 
                } 
            }
        }
        public Func<VButton, string> IconFn { get; set; }

        public string IconTint
        {
            get
            {
                return _iconTint = IconTintFn == null ? _iconTint : IconTintFn(this);
            }
            set
            {
                if (_iconTint != value)
                {
                    _iconTint = value; SetNativeProperty();
                }
            }
        }
        public Func<VButton, string> IconTintFn { get; set; }

        [IgnoreState]
        public int IconSize
        {
            get 
            { 
                return _iconSize = IconSizeFn == null ? _iconSize : IconSizeFn(this); 
            }
            set
            {
                if (_iconSize != value)
                {
                    _iconSize = value; SetNativeProperty();
                }
            }
        }
        public Func<VButton, int> IconSizeFn { get; set; }

        public VSize Size
        {
            get 
            { 
                return _size = SizeFn == null ? _size : SizeFn(this); 
            }

            set 
            {
                if (_size != value)
                {
                    _size = value; SetNativeProperty(); 
                } 
            }
        }
        public Func<VButton, VSize> SizeFn { get; set; }
        #endregion

        #region Public Methods
        public IconButton ToNative()
        {
            return _control as IconButton;
        }

        public override void Attach(FrameworkElement element)
        {
            // Any element that is not an IconButton leaves _control null, so property changes
            // never reach the native side.
            _control = element as IconButton;

            if (_control != null)
            {
                // A click raises Released before Tapped.
                ToNative().Click += (a, b) => { FireReleased(); FireTapped(); };
            }
        }
        #endregion

        #region Main Methods
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            // The base goes first, so Text and font changes still apply to buttons.
            base.SetNativeProperty(propertyName);

            if (_control != null)
            {
                // The image key is the icon name plus ".tint", for example Icon "save" with
                // IconTint "white" gives "save.white". It is built only when Icon changes, so
                // IconTint must be set before Icon for the tinted image to be chosen.
                if (propertyName == "Icon" && !string.IsNullOrEmpty(_icon)) ToNative().IconImage =
                        ResourceUtil.GetImage(_icon + (_iconTint == null ? string.Empty : "." + _iconTint));
                // Zero or negative sizes are ignored and the native size stays as it was.
                if (propertyName == "IconSize" && _iconSize > 0) ToNative().IconSize = _iconSize;
                if (propertyName == "IconTint" && !string.IsNullOrEmpty(_iconTint)) ToNative().IconTint = ConvertUtil.ToWindowsBrush(_iconTint);
                // A null size is skipped. Otherwise the model size is converted by explicit cast.
                if (propertyName == "Size" && _size != null) ToNative().Size = (WindowsSize)_size;
            }

            return true;
        }

        public override void Detach()
        {
            base.Detach();
        }
        #endregion
    }
}
