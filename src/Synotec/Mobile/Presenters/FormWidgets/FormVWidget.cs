using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Layout for one form field, with a title and help text.
    /// </summary>
    public class FormVWidget : VLayout
    {
        public bool IsHorizontal { get; set; }
        public bool IsSmall { get; set; }
        public VLayout TitleLayout { get; set; }
        public VLabel TitleText { get; set; }
        public VLabel HelpText { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>
        /// The instance node of the question the widget shows.
        /// </summary>
        public TorriTia.Core.Model.Instance.TreeReference Reference { get; set; }
        /// <summary>
        /// The widget's value fails its validation (set through the widget's "validity" state).
        /// </summary>
        public bool HasInvalidValue { get; set; }
        /// <summary>
        /// The widget is on the page shown (as its presenter last saw it).
        /// </summary>
        public bool ActiveState { get; set; }
        /// <summary>
        /// The name the widget's answer is bound under (the question's data name).
        /// </summary>
        public string BindingName { get => Name; }


        /// <summary>
        /// The name of one of the widget's state values ("value", "validity"), unique per
        /// question.
        /// </summary>
        public string GetKeyName(string name) => (Reference?.ToString() ?? Name) + "/" + name;

        /// <summary>
        /// The widget's data changed outside it: its presenter refreshes it.
        /// </summary>
        public void NotifyDataChange() => Presenter?.RefreshWidget(TorriTia.Core.Model.FormElementStateChange.DataChanged);
        /// <summary>
        /// The widget presenter that fills this V-widget and takes its answers.
        /// </summary>
        public IFormWidgetPresenter Presenter { get; set; }
        /// <summary>
        /// Names the native widget that shows this V-widget: its last part is the kind, e.g.
        /// "Synotec.Mobile.Presenters.FormWidgets.Decimal" for a DecimalVWidget. A choice widget
        /// sets it to the look its question's appearance asks for.
        /// </summary>
        public string KeyPath
        {
            get => _keyPath ?? GetType().FullName.Substring(0, GetType().FullName.Length - "VWidget".Length);
            set => _keyPath = value;
        }
        private string _keyPath;
        /// <summary>
        /// Only calls the base Detach.
        /// </summary>
        public override void Detach() => base.Detach();
    }
}
