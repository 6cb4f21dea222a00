using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ODKCollect.Logic;
using Synotec.Common;
using Synotec.Context.ReStore;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Mobile.Workers;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Form.Api;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// What a form screen is opened with: the form, the view it is shown as and the screen action
    /// that opened it (null for a plain form entry).
    /// </summary>
    public class FormPRParams
    {
        public FormPRParams(FormScreen screen, AppView view, object customScreenAction)
        {
            Screen = screen;
            View = view;
            CustomScreenAction = customScreenAction;
        }

        public FormScreen Screen { get; private set; }
        public AppView View { get; private set; }
        public object CustomScreenAction { get; private set; }
        /// <summary>
        /// Starting values for the form's fields (key: the field's data name).
        /// </summary>
        public List<KeyValue> FieldParams { get; set; }
    }

    /// <summary>
    /// One page of the form screen: the start page, a question (or a group shown as one page), the
    /// validation page or the end page. View() gives the page's native view.
    /// </summary>
    public class FormPageItem
    {
        public FormPageItem(VLayout vView)
        {
            VView = vView;
        }

        public VLayout VView { get; private set; }
        public List<IFormWidgetPresenter> Widgets { get; } = new List<IFormWidgetPresenter>();

        /// <summary>
        /// The page is left: its widget presenters are released.
        /// </summary>
        public void Detach()
        {
            Widgets.ForEach(w => w.Release());
            Widgets.Clear();
        }

        public System.Threading.Tasks.Task<object> View()
        {
            return System.Threading.Tasks.Task.FromResult(FormPR.NativeViewBuilder == null ? null : FormPR.NativeViewBuilder(VView));
        }
    }

    /// <summary>
    /// The form screen. It loads the entry's XForm through the form engine (FormLoader,
    /// FormController), shows the start page, each question through its widget, the validation
    /// page and the end page, and saves through FormSaveToDisk.
    /// </summary>
    public class FormPR : PagePresenterBase<FormEntry, FormVView>
    {
        /// <summary>
        /// Builds the native view of a page's V-view; set by the platform's form page.
        /// </summary>
        public static Func<VLayout, object> NativeViewBuilder { get; set; }

        public FormPR()
        {
        }

        public FormPR(FormPRParams navParameters)
        {
            NavParameters = navParameters;
        }

        public event Action<Guid> EntryPresented;
        public event Action EntryCancelled;
        public event Action EntryCompleted;

        public new FormPRParams NavParameters
        {
            get => base.NavParameters as FormPRParams;
            private set => base.NavParameters = value;
        }
        public FormEntry ActiveEntry { get; set; }
        public override object CurrentEntry => ActiveEntry;
        public FormController Controller { get; private set; }
        public FormScreen Screen => ActiveEntry?.FormScreen ?? NavParameters?.Screen;
        public bool IsReadOnly { get; private set; }
        public string ErrorMessage { get; private set; }
        public DeviceBase ActiveDevice => AppConfig.DeviceInfo;

        /// <summary>
        /// The entry's answers, as last saved.
        /// </summary>
        public override object Data => ActiveEntry?.Answers;

        /// <summary>
        /// The caption of the page the engine is at.
        /// </summary>
        public override object CurrentPage => Controller?.FormIndex == null || !Controller.FormIndex.IsInForm ? null : Controller.CurrentPage;

        public FormPageItem SelectedPage { get; private set; }
        public bool HasScrollbar => SelectedPage?.VView is FormWidgetHostVView;
        public List<ValidationFail> ValidationFails { get; private set; } = new List<ValidationFail>();
        public bool HasChanges { get; private set; }

        #region Opening
        /// <summary>
        /// A new entry of the form: made, then EntryPresented tells the caller, who resumes it.
        /// </summary>
        public void StartEntry()
        {
            var screen = Screen;
            ActiveEntry = FormEntry.New(screen.ProviderId, screen);
            Presented();
        }

        /// <summary>
        /// Loads the active entry into the engine and shows it: at the start page (screenIndex -1),
        /// or at the screenIndex-th page; with validate, the validation page comes first when
        /// answers fail.
        /// </summary>
        public void ResumeEditing(int screenIndex, bool readOnly, bool validate)
        {
            if (ActiveEntry == null)
                StartEntry();
            if (ActiveEntry.FormScreen == null)
                ActiveEntry.FormScreen = NavParameters?.Screen;
            IsReadOnly = readOnly;
            if (!LoadEntry())
            {
                Dialogs.ShowAlert(ErrorMessage, Screen?.Name, "OK");
                EntryCancelled?.Invoke();
                return;
            }
            Presented();
            AppConfig.Navigation?.Navigate(AppView.Form, new object[] { this });
            if (screenIndex >= 0)
                GotoPageIndex(screenIndex);
            if (validate && Validate().Count > 0)
                ShowValidation();
        }

        /// <summary>
        /// EntryPresented is raised once per presenter: a handler may resume the entry (restart
        /// does) without being told again.
        /// </summary>
        private void Presented()
        {
            if (_presented)
                return;
            _presented = true;
            EntryPresented?.Invoke(ActiveEntry.Id);
        }
        private bool _presented;

        /// <summary>
        /// Builds the engine's controller for the active entry: its saved instance, else the
        /// form's template with the field parameters.
        /// </summary>
        public bool LoadEntry()
        {
            var loader = new FormLoader();
            var instancePath = File.Exists(ActiveEntry.InstanceXmlPath) ? ActiveEntry.InstanceXmlPath : null;
            Controller = loader.LoadForm(ActiveEntry.FormScreen, instancePath, NavParameters?.FieldParams, ActiveEntry.Id, ActiveEntry.StepResults, IsReadOnly);
            ErrorMessage = loader.ErrorMessage;
            HasChanges = false;
            return Controller != null;
        }
        #endregion

        #region Presenter
        protected override void InitialiseModel(object[] parameters)
        {
            // Navigation creates the presenter of the view; the one that opened the entry comes
            // as the first parameter and hands over its state.
            var opener = parameters != null && parameters.Length > 0 ? parameters[0] as FormPR : null;
            if (opener != null && opener != this)
            {
                NavParameters = opener.NavParameters;
                ActiveEntry = opener.ActiveEntry;
                Controller = opener.Controller;
                IsReadOnly = opener.IsReadOnly;
                EntryPresented = opener.EntryPresented;
                EntryCancelled = opener.EntryCancelled;
                EntryCompleted = opener.EntryCompleted;
            }
            Model = ActiveEntry;
            Page = new FormVView { PagesTab = new VTabLayout(), Container = new VLayout() };
        }

        protected override void InitialisePage()
        {
            Title = Screen?.Name;
            BuildTabs();
            ShowStart();
        }

        /// <summary>
        /// The nav bar's right button: the next page.
        /// </summary>
        protected override void NavigateForward()
        {
            NextPage();
        }

        /// <summary>
        /// The nav bar's left button: the previous page; at the start page it leaves the form.
        /// </summary>
        protected override void NavBackBtnTapped()
        {
            if (SelectedPage == null || SelectedPage.VView is FormStartVView)
                LeaveForm();
            else
                PreviousPage();
        }

        /// <summary>
        /// The back button leaves the form.
        /// </summary>
        protected override void BackUIHandler()
        {
            LeaveForm();
        }

        protected override void SetNavBar()
        {
            if (Page?.NavBar == null)
                return;
            Page.NavBar.Title.Text = Title;
            Page.NavBar.LeftBtn0.Text = AppStrings.Current?.Back;
            Page.NavBar.RightBtn0.Text = AppStrings.Current?.Next;
        }

        public void LeaveForm()
        {
            // Leaving with unsaved answers asks first.
            if (!HasChanges || IsReadOnly)
            {
                Cancel();
                return;
            }
            AppConfig.Navigation.ShowDialog("Save your answers before leaving?", new List<KeyValuePair<string, Action>>
            {
                new KeyValuePair<string, Action>("Save", () => { Save(false); Cancel(); }),
                new KeyValuePair<string, Action>("Discard", Cancel),
                new KeyValuePair<string, Action>("Cancel", null)
            }, -1, false);
        }

        private void Cancel()
        {
            EntryCancelled?.Invoke();
            ExitPage();
        }

        /// <summary>
        /// The form is left: the widgets of the page it was at are released with it.
        /// </summary>
        public override void Release()
        {
            SelectedPage?.Detach();
            base.Release();
        }
        #endregion

        #region Pages
        private void Select(FormPageItem page)
        {
            SelectedPage?.Detach();
            SelectedPage = page;
            SetPage(page.VView);
            Page?.OnContentChanged(page.VView, VTransitionAnimation.None);
        }

        /// <summary>
        /// The page's elements belong to this screen's V-page (a text box reaches the page's
        /// active editor through it).
        /// </summary>
        private void SetPage(VElement element)
        {
            if (element == null)
                return;
            element.Page = Page;
            var children = new List<VElement>();
            if (element is VLayout)
                children.AddRange(((VLayout)element).Children);
            if (element is System.Collections.IEnumerable)
                children.AddRange(((System.Collections.IEnumerable)element).OfType<VElement>());
            foreach (var child in children.Distinct())
                SetPage(child);
        }

        /// <summary>
        /// One tab per section of the form (its top-level groups); a tab jumps to its section.
        /// </summary>
        private void BuildTabs()
        {
            if (Controller == null)
                return;
            foreach (var index in Controller.FormDef.GetIndices(true).Where(i => i.LevelCount == 1 && Controller.FormDef.GetChild(i) is GroupDef))
            {
                var caption = Controller.GetCaptionPrompt(index);
                var target = index;
                Page.PagesTab.Add(new VButton { Text = caption?.QuestionText, Tapped = v => JumpToSection(target) });
            }
        }

        /// <summary>
        /// The first page in the section.
        /// </summary>
        private void JumpToSection(FormIndex index)
        {
            Controller.JumpToIndex(index);
            // A group shown as one page is the page; another goes to its first question.
            if (!Controller.GetIndexIsInFieldList(index))
                Controller.StepToNextEvent(FormController.STEP_INTO_GROUP);
            ShowCurrent();
        }

        public void ShowStart()
        {
            var start = new FormStartVView();
            start.ProviderName.Text = XPlatUtils.PersistentValues.CurrentProvider?.Name;
            start.FormName.Text = Screen?.Name;
            start.FormVersion.Text = Screen == null ? null : "v" + Screen.VersionNo;
            start.StartedAt.Text = ActiveEntry?.StartTimeDisplay();
            start.CompletedAt.Text = ActiveEntry != null && ActiveEntry.IsComplete ? ActiveEntry.CompleteTimeDisplay() : null;
            start.LeftRightLabel.Text = "Swipe or use the arrows to move between questions";
            Select(new FormPageItem(start));
            Controller?.JumpToIndex(FormIndex.CreateBeginningOfFormIndex());
        }

        /// <summary>
        /// The page at the engine's current index: its questions through their widgets, the end
        /// page at the end of the form.
        /// </summary>
        private void ShowCurrent()
        {
            var ev = Controller.Event;
            if (ev == FormEntryController.EVENT_END_OF_FORM)
            {
                ShowEnd();
                return;
            }
            var host = new FormWidgetHostVView();
            host.Header = new FormWidgetHostHeaderVView();
            host.Widgets = new VDynamicLayout<FormVWidget>();
            host.Children.Add(host.Header);
            host.Children.Add(host.Widgets);
            var page = new FormPageItem(host);
            host.Presenter = page;
            var caption = Controller.GetCaptionPrompt(Controller.FormIndex);
            host.Header.Title.Text = caption?.QuestionText;
            host.Header.DeleteRepeatBtn.Visible = Controller.FormIndex.RepeatParent != null && !IsReadOnly && ev != FormEntryController.EVENT_PROMPT_NEW_REPEAT;
            host.Header.DeleteRepeatBtn.Text = AppStrings.Current?.DeleteRepeat;
            host.Header.DeleteRepeatBtn.Tapped = v => DeleteRepeat();
            if (ev == FormEntryController.EVENT_PROMPT_NEW_REPEAT)
            {
                var add = new VButton { Text = "Add " + caption?.QuestionText };
                add.Tapped = v => AddRepeat();
                host.Children.Add(add);
            }
            FormIndex lastGroup = null;
            // At a repeat's prompt the page only offers to add one.
            var prompts = ev == FormEntryController.EVENT_PROMPT_NEW_REPEAT ? new FormEntryPrompt[0] : Controller.GetQuestionPrompts();
            foreach (var prompt in prompts)
            {
                // A group inside the page gets its section widget above its questions (none when the
                // program has no section widget).
                var groupIndex = ParentGroupIndex(prompt.FormIndex);
                if (groupIndex != null && groupIndex != Controller.FormIndex && groupIndex != lastGroup)
                {
                    AddWidget(page, host, new FormEntryPrompt(Controller.FormDef, groupIndex, IsReadOnly));
                    lastGroup = groupIndex;
                }
                AddWidget(page, host, prompt);
            }
            Select(page);
        }

        private void AddWidget(FormPageItem page, FormWidgetHostVView host, FormEntryPrompt prompt)
        {
            var widget = FormWidgetPresenter.Create(prompt, this);
            if (widget == null)
                return;
            widget.Initialise();
            page.Widgets.Add(widget);
            host.Widgets.Add(widget.GetVWidget());
        }

        /// <summary>
        /// The index of the group holding the question, or null when it is at the form's top.
        /// </summary>
        private FormIndex ParentGroupIndex(FormIndex index)
        {
            var parent = Controller.FormDef.GetChild(index)?.Parent;
            return parent is GroupDef ? Controller.FormDef.GetFormIndexByReference(parent.GetRef()) : null;
        }

        public void ShowEnd()
        {
            var end = new FormEndVView();
            end.ProviderName.Text = XPlatUtils.PersistentValues.CurrentProvider?.Name;
            end.EndDescription.Text = IsReadOnly ? "This entry can be viewed only." : "You are at the end of " + Screen?.Name + ". Upload sends it; back returns to the questions.";
            end.UploadBtn.Visible = !IsReadOnly;
            end.UploadAndPrintBtn.Visible = !IsReadOnly;
            end.UploadAndPrintBtn.Text = AppStrings.Current?.UploadAndPrint ?? end.UploadAndPrintBtn.Text;
            end.UploadBtn.Tapped = v => Complete(false);
            end.UploadAndPrintBtn.Tapped = v => Complete(true);
            Select(new FormPageItem(end));
        }

        /// <summary>
        /// Lists the answers that fail; tapping one jumps to its page.
        /// </summary>
        public void ShowValidation()
        {
            var view = new FormValidationVView();
            foreach (var fail in ValidationFails)
            {
                var item = new VButtonListItem();
                item.TitleLeft.Text = fail.QuestionText;
                item.SubLeft.Text = fail.ErrorMessage;
                var index = fail.Index;
                item.Tapped = v => JumpTo(index);
                item.Button.Text = AppStrings.Current?.Go;
                item.Button.Tapped = v => JumpTo(index);
                view.InvalidList.Add(item);
            }
            Select(new FormPageItem(view));
        }

        public void NextPage()
        {
            if (Controller == null)
                return;
            if (SelectedPage?.VView is FormEndVView)
                return;
            Controller.StepToNextEvent(FormController.STEP_OVER_GROUP);
            ShowCurrent();
        }

        public void PreviousPage()
        {
            if (Controller == null)
                return;
            if (Controller.StepToPreviousEvent() == FormEntryController.EVENT_BEGIN_OF_FORM)
                ShowStart();
            else
                ShowCurrent();
        }

        public void JumpTo(FormIndex index)
        {
            Controller.JumpToIndex(index);
            ShowCurrent();
        }

        /// <summary>
        /// The n-th page of the form (0 the first question).
        /// </summary>
        public void GotoPageIndex(int pageIndex)
        {
            Controller.JumpToIndex(FormIndex.CreateBeginningOfFormIndex());
            Controller.StepToNextEvent(FormController.STEP_OVER_GROUP);
            for (var i = 0; i < pageIndex && Controller.Event != FormEntryController.EVENT_END_OF_FORM; i++)
                Controller.StepToNextEvent(FormController.STEP_OVER_GROUP);
            ShowCurrent();
        }

        public void AddRepeat()
        {
            Controller.NewRepeat();
            HasChanges = true;
            ShowCurrent();
        }

        public void DeleteRepeat()
        {
            Controller.DeleteRepeat();
            HasChanges = true;
            ShowCurrent();
        }
        #endregion

        #region Answers
        /// <summary>
        /// A widget's answer goes to the engine; the constraint or required message comes back
        /// when it fails (null when it passes). Relevance and calculations follow in the engine.
        /// </summary>
        public string Answer(FormIndex index, IAnswerData data)
        {
            if (IsReadOnly || Controller == null)
                return null;
            var shown = ShownValues(index);
            var result = Controller.AnswerQuestion(index, data);
            HasChanges = true;
            RefreshWidgets(shown != ShownValues(index));
            return result.Result == ValidationResult.OK ? null : FailMessage(result);
        }

        private static string FailMessage(AnswerValidationResult result)
        {
            if (result.Result == ValidationResult.CONSTRAINT_VIOLATED_REQUIRED)
                return "An answer is required";
            return result.Constraint?.Message ?? "The answer is not valid";
        }

        /// <summary>
        /// The widgets of the shown page show the engine's values again; when relevance or a
        /// calculation changed the page's other questions, the page is shown anew (once the
        /// answering widget is done).
        /// </summary>
        public void RefreshWidgets(bool pageChanged)
        {
            if (SelectedPage == null)
                return;
            if (pageChanged)
                ScreenRun(() => { if (!IsExiting) ShowCurrent(); });
            else
                foreach (var w in SelectedPage.Widgets)
                    w.RefreshWidget(FormElementStateChange.PageValue);
        }

        /// <summary>
        /// The shown page's relevant questions with their values, but for the one answered (null
        /// when the page shows no questions).
        /// </summary>
        private string ShownValues(FormIndex answered)
        {
            if (!(SelectedPage?.VView is FormWidgetHostVView))
                return null;
            return string.Join("\n", Controller.GetQuestionPrompts().Where(p => p.FormIndex != answered).Select(p => p.FormIndex + "=" + p.AnswerValue?.GetDisplayText()));
        }

        /// <summary>
        /// Every relevant question's answer is checked against its constraint and required rule.
        /// </summary>
        public List<ValidationFail> Validate()
        {
            var fails = new List<ValidationFail>();
            if (Controller != null)
            {
                Controller.FormDef.Recompute();
                foreach (var index in Controller.FormDef.GetIndices(true))
                {
                    if (!(Controller.FormDef.GetChild(index) is Question) || !Controller.IsIndexRelevant(index))
                        continue;
                    var prompt = Controller.GetQuestionPrompt(index);
                    var result = Controller.ValidateAnswer(index, prompt.AnswerValue);
                    if (result.Result != ValidationResult.OK)
                        fails.Add(new ValidationFail { Index = index, QuestionText = prompt.QuestionText, ErrorMessage = FailMessage(result) });
                }
            }
            ValidationFails = fails;
            return fails;
        }
        #endregion

        #region Saving
        /// <summary>
        /// Saves the entry; complete, it is validated first and then sent. The result is one of
        /// FormSaveToDisk's codes.
        /// </summary>
        public int Save(bool markComplete)
        {
            using (var saver = new FormSaveToDisk())
            {
                var result = saver.SaveForm(this, markComplete);
                ErrorMessage = saver.ErrorMessage;
                if (result == FormSaveToDisk.SAVED)
                    HasChanges = false;
                return result;
            }
        }

        private void Complete(bool print)
        {
            var result = Save(true);
            if (result == FormSaveToDisk.VALIDATE_ERROR)
            {
                ShowValidation();
                return;
            }
            if (result != FormSaveToDisk.SAVED)
            {
                ShowAlert(ErrorMessage);
                return;
            }
            // The form is left first; what follows (the saved entries, the print) opens over the
            // screen it was opened from.
            ExitPage();
            EntryCompleted?.Invoke();
            if (print)
                AppConfig.Navigation?.Navigate(AppView.FormEntryPrint, new object[] { ActiveEntry });
        }
        #endregion
    }
}
