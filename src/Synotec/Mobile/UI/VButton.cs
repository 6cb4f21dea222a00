/*
 * Wraps an IconButton so a button's icon, image, tint, icon size, overall size, corner radius and
 * text-to-icon layout can be set before or after it is attached to a native element. Each setter
 * stores its field only on change and pushes the property name through SetNativeProperty. That
 * method first hands the name to VLabel and VControl for text and font, then maps the button's own
 * values onto the IconButton. Attach hooks the click to the released and tapped events and replays
 * the stored values, so settings made earlier reach the native button.
 */
using Synotec.Win.UI.Utils;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WpfColor = System.Windows.Media.Color;
using WpfColors = System.Windows.Media.Colors;

using Synotec.Win.UI.Controls;
using Synotec.Win.UI;

namespace Synotec.Mobile.UI
{
    public class VButton : VLabel
    {
        #region Private Members
        private string _icon;
        private string _iconTint;
        private int _iconSize;
        private VSize _size;
        #endregion

        public VButton()
        {
        }

        public VButton(TextType textType) : base(textType)
        {
        }

        #region Properties
        public string Icon
        {
            get 
            { 
                // Reading runs IconFn and stores its result in _icon, but SetNativeProperty pushes
                // the field. An IconFn value therefore reaches the button only after Icon has been
                // read and then pushed again.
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

        private string _image;
        /// <summary>
        /// The image a design gives the button, drawn as its icon.
        /// </summary>
        public string Image
        {
            get { return _image; }
            set { if (_image != value) { _image = value; SetNativeProperty(); } }
        }

        private VLabelTextPosition _textPosition;
        /// <summary>
        /// Where the text stands against the icon: beside it (Left, Right) or over/under it (Top,
        /// Bottom).
        /// </summary>
        public VLabelTextPosition TextPosition
        {
            get { return _textPosition; }
            set { if (_textPosition != value) { _textPosition = value; SetNativeProperty(); } }
        }

        private int _borderRadius;
        public int BorderRadius
        {
            get { return _borderRadius; }
            set { if (_borderRadius != value) { _borderRadius = value; SetNativeProperty(); } }
        }
        #endregion

        #region Public Methods
        public IconButton ToNative()
        {
            return _control as IconButton;
        }

        public override void Attach(FrameworkElement element)
        {
            base.Attach(element);

            // Replaces the Control that VControl's Attach stored. For an element that is not an
            // IconButton, _control becomes null, and later changes that go through _control then
            // only update fields.
            _control = element as IconButton;

            if (_control != null)
            {
                ToNative().Click += (a, b) => { FireReleased(); FireTapped(); };

                // Icon settings made before Attach reach the button now, the tint before the icon
                // (see SetNativeProperty).
                SetNativeProperty(nameof(IconTint));
                SetNativeProperty(nameof(IconSize));
                SetNativeProperty(nameof(Image));
                // Icon runs after Image, so when both are set the icon's resource wins the shared
                // IconSource; afterwards whichever is set last shows.
                SetNativeProperty(nameof(Icon));
                SetNativeProperty(nameof(Size));
                // A zero radius is not pushed here, leaving the button's own corners; the setter
                // itself pushes any value, 0 included.
                if (_borderRadius > 0) SetNativeProperty(nameof(BorderRadius));
                SetNativeProperty(nameof(TextPosition));
            }
        }
        #endregion

        #region Main Methods
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            base.SetNativeProperty(propertyName);

            if (_control != null)
            {
                // The resource name joins icon and tint with a dot: Icon "save" with IconTint
                // "#FF0000" loads "save.#FF0000", and with no tint just "save". Changing IconTint
                // alone does not reload the image, only the tint brush.
                if (propertyName == "Icon" && !string.IsNullOrEmpty(_icon)) ToNative().IconSource =
                        ResourceUtil.GetImage(_icon + (_iconTint == null ? string.Empty : "." + _iconTint));
                // An empty or null name, here or for Icon, leaves the current IconSource as it is.
                if (propertyName == "Image" && !string.IsNullOrEmpty(_image)) ToNative().IconSource = ResourceUtil.GetImage(_image);
                // An IconSize of 0 or below is not pushed, so the native dimension keeps its last
                // value.
                if (propertyName == "IconSize" && _iconSize > 0) ToNative().IconDimension = _iconSize;
                if (propertyName == "IconTint" && !string.IsNullOrEmpty(_iconTint)) ToNative().IconTint = ConvertUtil.ToWindowsBrush(_iconTint);
                if (propertyName == "Size" && _size != null) ToNative().Size = (WindowsSize)_size;
                if (propertyName == "BorderRadius") ToNative().CornerRadius = new CornerRadius(_borderRadius);
                // Top and Bottom both give a vertical stack and any other position a horizontal
                // one; which side the text takes is not set here.
                if (propertyName == "TextPosition") ToNative().IconOrientation = _textPosition == VLabelTextPosition.Top || _textPosition == VLabelTextPosition.Bottom ? Orientation.Vertical : Orientation.Horizontal;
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
