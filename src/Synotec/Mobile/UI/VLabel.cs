using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Synotec.Win.UI;
using Synotec.Win.UI.Utils;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A label over any Control whose Content is a TextBlock.
    /// </summary>
    public class VLabel : VControl
    {
        #region Private Members
        private string _text;
        #endregion

        #region Properties
        public string Text
        {
            get { return _text = TextFn == null ? _text : TextFn(this); }
            set { if (_text != value) { _text = value; SetNativeProperty(); } }
        }
        public Func<VLabel, string> TextFn { get; set; }
        /// <summary>
        /// Horizontal placement: left, middle or right.
        /// </summary>
        public Synotec.Common.CxHAlignment HAlign
        {
            get { return HorizontalAlign == VHorizontalAlign.Center ? Synotec.Common.CxHAlignment.Middle : HorizontalAlign == VHorizontalAlign.Right ? Synotec.Common.CxHAlignment.Right : Synotec.Common.CxHAlignment.Left; }
            set { HorizontalAlign = value == Synotec.Common.CxHAlignment.Middle ? VHorizontalAlign.Center : value == Synotec.Common.CxHAlignment.Right ? VHorizontalAlign.Right : VHorizontalAlign.Left; }
        }
        /// <summary>
        /// The text colour as a brush; a solid brush sets FontColor.
        /// </summary>
        public System.Windows.Media.Brush Foreground
        {
            get { return FontColor == null ? null : ConvertUtil.ToWindowsBrush(FontColor); }
            set { FontColor = (value as System.Windows.Media.SolidColorBrush)?.Color.ToString(); }
        }
        #endregion

        public VLabel()
        {
        }

        /// <summary>
        /// A label of the given text style: a title is bold.
        /// </summary>
        public VLabel(TextType textType)
        {
            if (textType == TextType.Title)
                FontStyle = VFontStyle.Bold;
        }

        #region Public Methods
        public TextBlock ToNative()
        {
            ContentControl content = _control as ContentControl;
            // A TextBlock (as pages name their labels) is the label itself. Otherwise returns
            // null unless the control is a ContentControl holding a TextBlock. Text changes are
            // then skipped.
            return content == null ? _element as TextBlock : content.Content as TextBlock;
        }

        public override void Attach(FrameworkElement element)
        {
            // VControl's Attach keeps the element (a TextBlock or a control) and its hooks.
            base.Attach(element);

            // A click raises Tapped, as a panel's does (VLayout); a page's label is a TextBlock,
            // which is no Control.
            element.MouseLeftButtonDown += (a, b) => FireTapped();
            if (_control != null)
            {
                _control.MouseDoubleClick += (a, b) => FireDoubleTapped();
            }

            // A content control (a button) gets a TextBlock to carry the text, keeping any text
            // it already shows.
            ContentControl content = _control as ContentControl;
            if (content != null && !(content.Content is TextBlock))
                content.Content = new TextBlock() { Text = content.Content as string };

            // Text and font set before Attach reach the native label now.
            if (Text != null) SetNativeProperty(nameof(Text));
            if (FontColor != null) SetNativeProperty(nameof(FontColor));
            if (FontSize > 0) SetNativeProperty(nameof(FontSize));
            SetNativeProperty(nameof(FontStyle));
        }
        #endregion

        #region Main Methods
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            base.SetNativeProperty(propertyName);

            // Text is read through the getter, so TextFn applies.
            if (propertyName == "Text" && ToNative() != null) ToNative().Text = Text;

            // A TextBlock is no Control, so the font settings VControl gives controls are given
            // to it here.
            TextBlock block = _element as TextBlock;
            if (block != null)
            {
                if (propertyName == "FontColor") block.Foreground = ConvertUtil.ToWindowsBrush(FontColor);
                if (propertyName == "FontSize" && FontSize > 0) block.FontSize = FontSize;
                if (propertyName == "FontStyle") block.ApplyFontStyle(FontStyle);
            }

            return true;
        }
        #endregion

        #region Public Methods
        public override void Detach()
        {
            base.Detach();
        }
        #endregion
    }
}
