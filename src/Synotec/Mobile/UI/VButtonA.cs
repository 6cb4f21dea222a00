using System;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A form widget's button: it belongs to the question at reference, may show an icon, and
    /// hands the tap to OnTapped.
    /// </summary>
    public class VButtonA : VButton
    {
        private Action<object> _onTapped;

        public VButtonA(TreeReference reference, TextType textType = TextType.Body) : base(textType)
        {
        }

        public string IconPath { get => Icon; set => Icon = value; }
        public int IconWidth { get => IconSize; set => IconSize = value; }
        public int IconHeight { get => IconSize; set => IconSize = value; }

        /// <summary>
        /// The handler a row of buttons (VFileButtons) gives this button.
        /// </summary>
        public Action<object> Handler { get; set; }

        public new Action<object> OnTapped
        {
            get => _onTapped;
            set { _onTapped = value; Tapped = value == null ? null : (Action<VVisualElement>)(v => value(v)); }
        }
    }
}
