/*
 * Wraps a form widget around one text box, Answer, and exposes its text, its enabled state and
 * focus; every member here still works when Answer is null.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class StringVWidget : FormVWidget
	{
        #region Components
        public VTextBox Answer { get; set; }
        #endregion

        /// <summary>
        /// The widget's element of that name, at any depth (null when none).
        /// </summary>
        public T FindName<T>(string name) where T : VVisualElement => FindChildView<T>(e => e.Name == name);

        public StringVWidget WidgetView { get => this; }

        public string Text { get => Answer?.Text; }

        public bool IsReadOnly { get => ReadOnly; }

        public bool IsEnabled
        {
            // With no text box the widget counts as enabled, and setting the value then does
            // nothing.
            get => Answer == null || Answer.Enabled;
            set { if (Answer != null) Answer.Enabled = value; }
        }

        public void FocusWidget() => Answer?.Focus();
    }
}
