using System;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A handle on an element added to a layout, through which its tap handler is set
    /// (OnTapped hears the tap with the element as parameter).
    /// </summary>
    public class ViewElement<T> where T : VVisualElement
    {
        private Action<object> _onTapped;

        public ViewElement(T element)
        {
            Element = element;
        }

        public T Element { get; private set; }

        public Action<object> OnTapped
        {
            get => _onTapped;
            set { _onTapped = value; Element.Tapped = value == null ? null : (Action<VVisualElement>)(v => value(v)); }
        }

        public static implicit operator ViewElement<T>(T element) => element == null ? null : new ViewElement<T>(element);
    }
}
