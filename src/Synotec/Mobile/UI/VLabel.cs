using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Synotec.Win.UI;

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
        #endregion

        #region Public Methods
        public TextBlock ToNative()
        {
            ContentControl content = _control as ContentControl;
            // Returns null unless the control is a ContentControl holding a TextBlock. Text
            // changes are then skipped.
            return content == null ? null : content.Content as TextBlock;
        }

        public override void Attach(FrameworkElement element)
        {
            _control = element as Control;

            if (_control != null)
            {
                // This replaces VControl.Attach, so labels get no right-button Released hook.
                _control.MouseDoubleClick += (a, b) => FireDoubleTapped();
            }
        }
        #endregion

        #region Main Methods
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            base.SetNativeProperty(propertyName);

            if (_control != null)
            {
                // Text is read through the getter, so TextFn applies.
                if (propertyName == "Text" && ToNative() != null) ToNative().Text = Text;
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
