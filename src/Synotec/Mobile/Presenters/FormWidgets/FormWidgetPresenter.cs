using System;
using System.Linq;
using Synotec.Mobile.Presenters.Widgets;
using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// The widget factory: a question's type (control, data type, media type and appearance)
    /// gives the kind of widget that shows it, and the kind gives its presenter,
    /// "&lt;Kind&gt;WidgetPR" in this namespace.
    /// </summary>
    public static class FormWidgetPresenter
    {
        public static string GetWidgetKind(FormEntryPrompt prompt)
        {
            var appearance = (prompt.FormElement?.AppearanceAttr ?? "").ToLowerInvariant();
            var element = prompt.FormElement;
            if (element is GroupDef)
                return appearance.Contains("table") ? "TableSection" : "Section";
            if (appearance.Contains("rest"))
                return "Rest";
            switch (prompt.ControlType)
            {
                case Constants.CONTROL_TRIGGER:
                    return "Action";
                case Constants.CONTROL_UPLOAD:
                    var mediaType = element?.GetProperty("mediatype") ?? "";
                    if (appearance.Contains("signature"))
                        return "Signature";
                    if (appearance.Contains("draw") || appearance.Contains("annotate"))
                        return "Sketch";
                    if (mediaType.StartsWith("image"))
                        return "GalleryMedia";
                    if (mediaType.StartsWith("audio") || mediaType.StartsWith("video"))
                        return "Audio";
                    return "File";
                case Constants.CONTROL_SELECT_ONE:
                case Constants.CONTROL_SELECT_MULTI:
                    return appearance.Contains("steps") ? "Step" : "ChoicesSuper";
            }
            switch (prompt.DataType)
            {
                case Constants.DATATYPE_DATE:
                    return "Date";
                case Constants.DATATYPE_TIME:
                    return "Time";
                case Constants.DATATYPE_DATE_TIME:
                    return "DateTime";
                case Constants.DATATYPE_GEOPOINT:
                    return "GeoPoint";
                case Constants.DATATYPE_BARCODE:
                    return appearance.Contains("inline") ? "BarcodeInline" : "BarcodeCapture";
                case Constants.DATATYPE_CHOICE:
                case Constants.DATATYPE_CHOICE_LIST:
                    return "ChoicesSuper";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// The presenter type of a kind of widget; null when that widget is not in the program.
        /// </summary>
        public static Type GetPresenterType(string kind)
        {
            return typeof(FormWidgetPresenter).Assembly.GetType(typeof(FormWidgetPresenter).Namespace + "." + kind + "WidgetPR");
        }

        /// <summary>
        /// The presenter of the widget for the question, joined to it and to the form's presenter.
        /// </summary>
        public static IFormWidgetPresenter Create(FormEntryPrompt prompt, FormPR parent)
        {
            // A question whose widget is not in the program falls back to a text box, a group
            // (a table section) to a section.
            var type = GetPresenterType(GetWidgetKind(prompt)) ?? GetPresenterType(prompt.FormElement is GroupDef ? "Section" : "String");
            if (type == null)
                return null;
            var widget = (IFormWidgetPresenter)Activator.CreateInstance(type);
            ((IFormWidgetJoin)widget).Join(prompt, parent);
            return widget;
        }
    }

    internal interface IFormWidgetJoin
    {
        void Join(FormEntryPrompt prompt, FormPR parent);
    }

    /// <summary>
    /// Base of the widget presenters: the question (Element, Question) of the form presenter
    /// (Parent), its V-widget (View, _v) and its answer, which goes to the engine through the form
    /// presenter.
    /// </summary>
    public abstract class FormWidgetPresenter<V> : WidgetPresenterBase<FormEntryPrompt, V, FormPR>, IFormWidgetPresenter, IFormWidgetJoin, System.ComponentModel.INotifyPropertyChanged
        where V : FormVWidget, new()
    {
        #region widget state
        /// <summary>
        /// A property of the widget (by name) changed: a bound view shows it anew.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The widget changed what it shows (PublishUIChanged).
        /// </summary>
        public event Action<object> UIChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            _v?.OnPropertyChanged(propertyName);
        }

        protected void PublishPropertyChangedEvent(string propertyName) => NotifyPropertyChanged(propertyName);

        /// <summary>
        /// As NotifyPropertyChanged; with alsoAnswer the answer is announced as changed too.
        /// </summary>
        protected void PubplishBasePropertyChangedEvent(string propertyName, bool alsoAnswer)
        {
            NotifyPropertyChanged(propertyName);
            if (alsoAnswer)
                NotifyPropertyChanged("Answer");
        }

        /// <summary>
        /// The widget's answer changed.
        /// </summary>
        protected void SignalChanged() => NotifyPropertyChanged("Answer");

        protected void PublishUIChanged(object sender) => UIChanged?.Invoke(sender);

        /// <summary>
        /// True when the question is locked against editing (a read-only form or question).
        /// </summary>
        protected bool? Edit { get => IsReadOnly; }

        /// <summary>
        /// The state of the form the widget is in.
        /// </summary>
        public FormStateManager FormStateManager { get => new FormStateManager(this, Parent); }

        /// <summary>
        /// The widget is on the page shown.
        /// </summary>
        protected bool IsActive { get => Parent?.SelectedPage?.Widgets.Contains(this) == true; }

        protected Synotec.Mobile.Abstraction.LoggerBase Logger { get => AppConfig.Logger ?? QuietLogger.Instance; }

        /// <summary>
        /// The widget is shown in the form designer's preview (never in the program).
        /// </summary>
        protected bool IsInDesignMode { get => false; }

        /// <summary>
        /// The widget's answer passes its checks.
        /// </summary>
        protected bool IsValid { get => _v == null || !_v.HasInvalidValue; }

        /// <summary>
        /// The widget is shown.
        /// </summary>
        protected bool IsVisible { get => _v != null && _v.Visible; }

        /// <summary>
        /// The widget's view shows its values anew; false when it is not attached.
        /// </summary>
        protected bool UpdateUI() => _v != null && _v.UpdateUI();

        protected void DisplayAlert(string title, string message) => Dialogs.ShowAlert(message, title, "OK");

        /// <summary>
        /// The program's services.
        /// </summary>
        protected WidgetContainer Container { get => new WidgetContainer(); }

        /// <summary>
        /// A reopened entry: the widget takes its state (its answer) back from the engine.
        /// </summary>
        protected void InitialiseRunState(string kind, string bindingName, bool refresh)
        {
            var value = Model.AnswerValue?.GetDisplayText();
            Answer = value == null ? null : new AnswerData { Value = value, Element = Model };
            SetValue(value, _v.GetKeyName("value"));
            if (refresh)
                RefreshWidget(FormElementStateChange.ValueChanged);
        }

        /// <summary>
        /// Announces the widget's answer as its run state.
        /// </summary>
        protected void PersistRunState()
        {
            SetValue(Answer?.Value, _v?.GetKeyName("value") ?? Model.DataName + "/value");
        }

        protected void ClearValidationState()
        {
            if (_v == null)
                return;
            _v.HasInvalidValue = false;
            if (_v.HelpText != null)
                _v.HelpText.Text = null;
        }

        /// <summary>
        /// The answer goes to the engine, which checks it; a failure shows under the question
        /// (showAll: also when the answer is empty). True when it passes.
        /// </summary>
        protected bool Validate(bool showAll)
        {
            if (Answer == null && !showAll)
            {
                Parent?.Answer(Model.FormIndex, null);
                return true;
            }
            var message = SaveAnswer();
            if (_v != null)
                _v.HasInvalidValue = !string.IsNullOrEmpty(message);
            return string.IsNullOrEmpty(message);
        }

        protected void ShowBusyModal() => _v?.UpdateBusy(true, true);

        protected void HideBusyModal() => _v?.UpdateBusy(false);
        #endregion

        protected V _v;

        protected FormWidgetPresenter() : base(null, null)
        {
        }

        void IFormWidgetJoin.Join(FormEntryPrompt prompt, FormPR parent)
        {
            Model = prompt;
            Parent = parent;
        }

        public V View
        {
            get => _v;
            protected set { _v = value; VView = value; }
        }

        public FormEntryPrompt Element => Model;
        public FormEntryPrompt Question => Model;
        public TreeReference Reference => Model.FormIndex.Reference;
        public AnswerData Answer { get; set; }
        public bool IsReadOnly => (Parent != null && Parent.IsReadOnly) || Model.IsReadOnly;
        /// <summary>
        /// The question's appearance attribute, lower case ("" when it has none).
        /// </summary>
        protected string Appearance => (Model.FormElement?.AppearanceAttr ?? "").ToLowerInvariant();
        public int InteractColumn { get; protected set; } = -1;
        /// <summary>
        /// The layout the widget's own controls go in.
        /// </summary>
        public VLayout VStack => _v;
        protected virtual bool CanClear => !IsReadOnly;
        protected virtual bool DisplaySmall => false;
        protected virtual bool DisplayHorizontal => Model.LayoutHorizontal(false);

        public FormVWidget GetVWidget() => _v;

        /// <summary>
        /// The data-source column the question is bound to, or -1.
        /// </summary>
        public int getColumnIndex()
        {
            var element = Parent?.Screen?.Elements?.FirstOrDefault(e => e.Name == Model.DataName);
            return element?.BoundColIndex ?? -1;
        }

        /// <summary>
        /// Makes the V-widget with the question's title and hint.
        /// </summary>
        protected override void InitialiseView()
        {
            if (_v == null)
                View = new V();
            _v.Name = Model.DataName;
            _v.Reference = Reference;
            _v.Presenter = this;
            _v.TitleText = new VLabel { Text = Model.QuestionText };
            _v.HelpText = new VLabel();
            _v.IsHorizontal = DisplayHorizontal;
            _v.IsSmall = DisplaySmall;
            _v.ReadOnly = IsReadOnly;
            _v.Children.Add(_v.TitleText);
            _v.Children.Add(_v.HelpText);
        }

        public abstract IAnswerData GetAnswer();

        /// <summary>
        /// The question's label (greyed when disabled), the form's settings, the widgets' looks and
        /// the mask shown for a hidden answer.
        /// </summary>
        protected VLabel QuestionLabel { get; set; }
        protected DisplayQuestionnaire DisplayQuestionnaire { get => new DisplayQuestionnaire(Parent); }
        protected WidgetTheme theme { get => WidgetTheme.Current; }
        protected const string PasswordMask = "••••••";

        /// <summary>
        /// Sets the question's answer (Element.Answer); UpdateLogic sends it to the engine.
        /// </summary>
        protected void SetValue(object answer) => Model.Answer = answer;

        /// <summary>
        /// The answer set on the question (Element.Answer) goes to the engine, which re-runs the
        /// form's logic; a failed check comes back as its message, shown under the question.
        /// </summary>
        protected string UpdateLogic(System.Collections.Generic.ISet<int> changed)
        {
            var message = Parent.Answer(Model.FormIndex, StringWidgetMembers.TakeAnswer(Model));
            if (_v?.HelpText != null)
                _v.HelpText.Text = message;
            return message;
        }

        /// <summary>
        /// The widget's answer goes to the engine; a failed constraint or required rule comes
        /// back as its message, shown under the question.
        /// </summary>
        protected string SaveAnswer()
        {
            var message = Parent.Answer(Model.FormIndex, GetAnswer());
            if (_v?.HelpText != null)
                _v.HelpText.Text = message;
            return message;
        }

        public virtual void ClearAnswer()
        {
            Answer = null;
            Parent.Answer(Model.FormIndex, null);
        }

        public virtual void RefreshWidget(FormElementStateChange changeFlag)
        {
        }

        public virtual void SetBinaryData(string result)
        {
        }

        /// <summary>
        /// Announces a change of one of the widget's state values (key from the V-widget's
        /// GetKeyName); the "validity" value marks the widget invalid or valid.
        /// </summary>
        protected void SetValue(object value, string key)
        {
            if (_v != null && key == _v.GetKeyName("validity"))
                _v.HasInvalidValue = Equals(value, Synotec.Mobile.Main.StateChange.INVALID);
            // Heard once the current UI action is done (an UpdatePolicy may wait for it).
            var reference = _v?.Reference;
            VForm.InvokeAfterDelay(0, () => Synotec.Mobile.Main.FormData.SharedFormData.Notify(reference, key, "Changed"));
        }

        /// <summary>
        /// How the widget updates around its slow actions (recording, playback).
        /// </summary>
        protected UpdatePolicy Policy { get; set; } = new UpdatePolicy();

        /// <summary>
        /// After a failed wait: the layout is no longer busy, and a fresh policy takes over.
        /// </summary>
        protected UpdatePolicy assureValidState(VLayout layout)
        {
            layout?.UpdateBusy(false);
            return new UpdatePolicy();
        }

        /// <summary>
        /// Calls action on every control inside root, at any depth.
        /// </summary>
        protected void VisitVControls(VLayout root, Action<VControl> action)
        {
            if (root == null)
                return;
            foreach (var child in root.Children)
            {
                if (child is VControl control)
                    action(control);
                else if (child is VLayout layout)
                    VisitVControls(layout, action);
            }
        }

        /// <summary>
        /// The widget's data changed: it refreshes.
        /// </summary>
        protected void NotifyDataChange() => _v?.NotifyDataChange();

        public virtual void FocusWidget()
        {
        }

        public override void Release()
        {
            AppConfig.Navigation.Release(this);
            _v?.Detach();
            base.Release();
        }
    }

    /// <summary>
    /// The form state a widget reads: an answer being loaded from a reopened entry
    /// (LoadInProgress), what the form shows (FormManager) and the program's folders (Client).
    /// </summary>
    public class FormStateManager
    {
        private readonly IFormWidgetPresenter _widget;
        private readonly FormPR _form;

        public FormStateManager(IFormWidgetPresenter widget, FormPR form = null)
        {
            _widget = widget;
            _form = form;
        }

        public bool LoadInProgress { get => _widget.Model?.AnswerValue != null; }

        public FormStateManager FormManager { get => this; }

        public FormStateManager Client { get => this; }

        /// <summary>
        /// The data the form reads and the engine running it.
        /// </summary>
        public FormStateManager DataManager { get => this; }

        public ODKCollect.Logic.FormController CurrentFormRuntime { get => _form?.Controller; }

        /// <summary>
        /// The folder of the entry being filled (its files).
        /// </summary>
        public string CurrentAppWorkSpaceDirPath { get => _form?.ActiveEntry?.DataDirectory; }

        /// <summary>
        /// Resolves conditions (DataItemResolver), domain events (DomainManager) and names.
        /// </summary>
        public FormStateManager DataItemResolver { get => this; }

        public FormStateManager DomainManager { get => this; }

        /// <summary>
        /// A condition (an XPath expression) evaluated on the form's data, as text.
        /// </summary>
        public string ResolveDataItemValue(string condition) => _widget.Model.EvalFormula(condition);

        /// <summary>
        /// The domain event of the code; its data names carry no prefix.
        /// </summary>
        public Synotec.Common.ServiceModel.Domains.Domain_Event FindDomainEventWithCode(string code) =>
            new Synotec.Common.ServiceModel.Domains.Domain_Event { Code = code, Prefix = "" };

        /// <summary>
        /// A key sent to a service is the name it is given under.
        /// </summary>
        public string ResolveDomainName(string name) => name;

        /// <summary>
        /// The answer of the form's question of that data name (the name itself when no
        /// question has it).
        /// </summary>
        public string ResolveDataName(string name)
        {
            var controller = CurrentFormRuntime;
            if (controller == null)
                return name;
            foreach (var index in controller.FormDef.GetIndices(true))
            {
                if (!(controller.FormDef.GetChild(index) is TorriTia.Core.Model.Question))
                    continue;
                var prompt = controller.GetQuestionPrompt(index);
                if (prompt.DataName == name)
                    return prompt.AnswerValue?.GetDisplayText();
            }
            return name;
        }

        /// <summary>
        /// An element is shown when it exists and is visible.
        /// </summary>
        public bool IsVisible(VVisualElement element) => element != null && element.Visible;

        /// <summary>
        /// The folder for the program's cached copies.
        /// </summary>
        public string CurrentAppCacheDirPath
        {
            get
            {
                var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Synotec", "cache");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// The program's services by interface.
    /// </summary>
    public class WidgetContainer
    {
        public T GetInstance<T>() where T : class => Synotec.Mobile.DependencyService.Get<T>();
    }

    /// <summary>
    /// A logger that writes nothing (while the program's logger isn't set up).
    /// </summary>
    internal class QuietLogger : Synotec.Mobile.Abstraction.LoggerBase
    {
        public static readonly QuietLogger Instance = new QuietLogger();

        public override void Debug(string message, [System.Runtime.CompilerServices.CallerMemberName] string location = "")
        {
        }
    }
}
