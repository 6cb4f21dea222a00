using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// The choice widget's question data: its choices, the value chosen, and how the options
    /// are laid out (buttons, a drop-down or a list of check boxes, as the appearance says).
    /// </summary>
    public partial class ChoicesSuperWidgetPR
    {
        public List<SelectChoice> Choices { get; private set; }

        /// <summary>
        /// The chosen answer; ApplyAnswer makes it the widget's Answer.
        /// </summary>
        private AnswerData value;

        private bool readOnly => IsReadOnly;
        private bool isBack => false;
        private bool show_super_selection => Interaction == InteractionType.Super;
        private bool wrapButtonLabels => Appearance.Contains("wrap");
        private bool go_straight_to_scan_options => false;
        private bool HasToolTips => false;
        private double imageHeight = 0;
        private double imageWidth = 0;
        private HorizontalAlignment ContentAlignment => HorizontalAlignment.Left;
        private bool IsMulti => Element.ControlType == Constants.CONTROL_SELECT_MULTI || Element.DataType == Constants.DATATYPE_CHOICE_LIST;

        private ChoiceQuestionData questionData;
        private ChoiceQuestionData QuestionData => questionData ?? (questionData = new ChoiceQuestionData(this));
        private ChoiceColumn columnDefinition;
        private ChoiceColumn ColumnDefinition => columnDefinition ?? (columnDefinition = new ChoiceColumn(this));

        private FormEntryPrompt getQuestion() => Question;

        /// <summary>
        /// The choices shown: the visible ones.
        /// </summary>
        private List<SelectChoice> Filter(List<SelectChoice> choices, VPickerBase picker) => choices?.Where(c => c.Visible).ToList();

        /// <summary>
        /// The option buttons laid out: one per choice shown, and those left over from a longer
        /// list (hidden). None unless the question shows as buttons.
        /// </summary>
        private int NumOfScanElements() => View.OptionBtns == null ? 0 : Math.Max(View.OptionBtns.Count, FilteredChoices?.Count ?? 0);

        private void CloseScreen(object sender) => AppConfig.Navigation.GoBack();

        /// <summary>
        /// An answer is valid when each of its values is one of the choices.
        /// </summary>
        private bool IsValidSelection(AnswerData answer) =>
            answer == null || string.IsNullOrEmpty(answer.Value) || answer.Value.Split(' ').All(v => Choices.Any(c => c.value == v));

        private void ClearValue()
        {
            value = null;
            Answer = null;
            foreach (var c in Choices)
                c.Selected = false;
        }

        /// <summary>
        /// Builds the widget's controls as the appearance says, and shows the engine's answer.
        /// </summary>
        private void BuildView()
        {
            Choices = (Element.FormElement as QuestionDef)?.Choices ?? new List<SelectChoice>();
            var appearance = Appearance;
            if (appearance.Contains("minimal") || appearance.Contains("dropdown"))
            {
                View.KeyPath = typeof(ChoiceVWidget).Namespace + ".ChoicesDropDown";
                // A list closed without a pick reports no choice (-1) or the one it shows: neither
                // selects (nor, for many, toggles) a choice.
                View.DropDown = new VPicker { ItemsFn = GetPickerItems, SelectionChanged = p => { if (p.SelectedIndex >= 0 && p.SelectedIndex != FilteredChoices.FindIndex(c => c.Selected)) ItemSelected(p.SelectedIndex); } };
                View.Children.Add(View.DropDown);
            }
            else if (appearance.Contains("buttons") || appearance.Contains("quick"))
            {
                View.KeyPath = typeof(ChoiceVWidget).Namespace + ".ChoicesButtons";
                View.OptionBtns = new VDynamicLayout<VButton>();
                View.Children.Add(View.OptionBtns);
            }
            else
            {
                View.KeyPath = typeof(ChoiceVWidget).Namespace + ".ChoicesList";
                View.ChoiceList = new VDynamicLayout<VCheckBoxListItem>();
                View.Children.Add(View.ChoiceList);
            }
            View.BarcodeBtn = new VButton { Text = AppStrings.Current?.ScanBarcode, Tapped = ScanTapped };
            View.BarcodeBtn.Visible = appearance.Contains("scan") && !IsReadOnly;
            View.Children.Add(View.BarcodeBtn);
            SetUIAfterValueChange(View);
        }

        /// <summary>
        /// Takes the selection back from the engine's answer and shows it.
        /// </summary>
        private void SetUIAfterValueChange(ChoiceVWidget view)
        {
            var answer = Element.AnswerValue?.Value;
            var values = new HashSet<string>();
            if (answer is Selection)
                values.Add(((Selection)answer).xmlValue ?? ((Selection)answer).choice?.value);
            else if (answer is IEnumerable<Selection>)
                foreach (var sel in (IEnumerable<Selection>)answer)
                    values.Add(sel.xmlValue ?? sel.choice?.value);
            foreach (var c in Choices)
                c.Selected = values.Contains(c.value);
            value = values.Count == 0 ? null : new AnswerData { Value = string.Join(" ", Choices.Where(c => c.Selected).Select(c => c.value)), Element = Element };
            Answer = value;
            view?.SetOptionButtons();
        }

        /// <summary>
        /// The choices to show, then the option buttons (SetOptionButtons needs FilteredChoices).
        /// </summary>
        internal void ShowOptions()
        {
            FilteredChoices = Filter(Choices, View.DropDown);
            SetOptionButtons();
        }

        /// <summary>
        /// The list of check boxes and the drop-down show the choices anew.
        /// </summary>
        internal void RefreshOptions()
        {
            ChoicesUpdating = true;
            if (View.ChoiceList != null)
            {
                View.ChoiceList.Clear();
                for (int i = 0; i < FilteredChoices.Count; i++)
                    View.ChoiceList.Add(GetChoicesListItem(i));
                View.ChoiceList.OnChildrenChanged();
            }
            if (View.DropDown != null)
            {
                View.DropDown.ApplyItemsSource(GetPickerItems(View.DropDown));
                View.DropDown.SelectedIndex = FilteredChoices.FindIndex(c => c.Selected);
            }
            ChoicesUpdating = false;
        }

        /// <summary>
        /// One check box, ticked when its choice is selected; a tick selects it.
        /// </summary>
        private VCheckBoxListItem ChoicesListItem(SelectChoice choice, int choiceIdx)
        {
            var item = new VCheckBoxListItem();
            item.TitleLeft.Text = choice.DisplayLabel;
            item.CheckBox.IsChecked = choice.Selected;
            item.CheckBox.Enabled = !readOnly;
            item.CheckBox.CheckedChange = v => ItemSelected(choiceIdx);
            return item;
        }

        /// <summary>
        /// The question's data: choosing a value (one of many toggles it) hands the answer to the
        /// engine and gives back the choices, marked.
        /// </summary>
        private class ChoiceQuestionData
        {
            private readonly ChoicesSuperWidgetPR widget;

            public ChoiceQuestionData(ChoicesSuperWidgetPR widget)
            {
                this.widget = widget;
            }

            /// <summary>
            /// The value when nothing is chosen.
            /// </summary>
            public readonly AnswerData NO_ANSWER = new AnswerData();

            public ChoiceScreen Screen { get; } = new ChoiceScreen();

            /// <summary>
            /// A choice shown by its position, one-based.
            /// </summary>
            public string GetIndexDisplay(int columnIndex, int i) => (i + 1).ToString();

            /// <summary>
            /// No choice of a form stands for a screen action.
            /// </summary>
            public TorriTia.Core.Model.Logic.Element? GetNumberWithAction(string screenName, string value) => null;

            public List<SelectChoice> SelectValue(string value)
            {
                var choice = widget.Choices.FirstOrDefault(c => c.value == value);
                if (widget.IsMulti)
                {
                    if (choice != null)
                        choice.Selected = !choice.Selected;
                }
                else
                {
                    foreach (var c in widget.Choices)
                        c.Selected = c == choice;
                }
                var chosen = widget.Choices.Where(c => c.Selected).Select(c => c.value).ToList();
                widget.value = chosen.Count == 0 ? NO_ANSWER : new AnswerData { Value = string.Join(" ", chosen), Element = widget.Element };
                if (widget.value == NO_ANSWER)
                    widget.Answer = null;
                widget.ApplyAnswer();
                widget.SaveAnswer();
                return widget.Choices;
            }
        }

        /// <summary>
        /// False for a form: ApplyAnswer, the only place a pick becomes the widget's Answer, takes
        /// the pick only while this is false, so true would drop every pick.
        /// </summary>
        private class ChoiceScreen
        {
            public bool AllowAnswerChanges => false;
        }

        /// <summary>
        /// The data-source column the question fills, and the row chosen in it.
        /// </summary>
        private class ChoiceColumn
        {
            private readonly ChoicesSuperWidgetPR widget;

            public ChoiceColumn(ChoicesSuperWidgetPR widget)
            {
                this.widget = widget;
            }

            public int ColumnIndex => widget.getColumnIndex();
            public int CurrentIndex { get; set; }
        }
    }

    /// <summary>
    /// The engine's answer for a choice answer (its values space separated): one choice, or
    /// many, or none.
    /// </summary>
    public static class SelectOneAnswerDataExtensions
    {
        public static IAnswerData ToData(this SelectOneAnswerData answer)
        {
            if (string.IsNullOrEmpty(answer.Value))
                return null;
            var element = answer.Element;
            var question = element.FormElement as QuestionDef;
            var selected = answer.Value.Split(' ').Select(v => question?.GetChoiceForValue(v)).Where(c => c != null).Select(c => new Selection(c)).ToList();
            if (selected.Count == 0)
                return null;
            if (element.ControlType == Constants.CONTROL_SELECT_MULTI || element.DataType == Constants.DATATYPE_CHOICE_LIST)
                return new SelectMultiData(selected);
            return new SelectOneData(selected[0]);
        }
    }

    /// <summary>
    /// The option button of a choice: its colour, weight, size, tooltip and action icon.
    /// </summary>
    public class VOptionButton : VButton
    {
        public class OptionLabel
        {
            public bool IsVisible { get; set; }
        }

        public bool IsVisible { get => Visible; set => Visible = value; }
        public string BGColorStr { get => BgColor; set => BgColor = value; }
        public FontWeight FontWeight
        {
            get => FontStyle == VFontStyle.Bold ? FontWeights.Bold : FontWeights.Normal;
            set => FontStyle = value == FontWeights.Bold ? VFontStyle.Bold : VFontStyle.Normal;
        }
        public bool ShowShadow { get; set; }
        public VCursorType Cursor { get; set; }
        public new double FontSize { get => base.FontSize; set => base.FontSize = (int)value; }
        public int MinimumHeightRequest { get; set; }
        public bool IsEnabled { get => Enabled; set => Enabled = value; }
        public double ImageHeight { get; set; }
        public double ImageWidth { get; set; }
        public bool ShowToolTip { get; set; }
        public string ToolTip { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public OptionLabel Label { get; } = new OptionLabel();

        /// <summary>
        /// The icon of the screen action the choice stands for; null shows none.
        /// </summary>
        public void SetImage(TorriTia.Core.Model.Logic.Element? element, TorriTia.Core.Model.Logic.ElementState state = TorriTia.Core.Model.Logic.ElementState.Loaded)
        {
            Icon = element?.ToString();
        }
    }

    /// <summary>
    /// What a choice shows: its value, label, position (one-based Index) and whether it is
    /// chosen. A choice carries no code, colour, image or tooltip of its own.
    /// </summary>
    public static class SelectChoiceExtensions
    {
        private static readonly ConditionalWeakTable<SelectChoice, StrongBox<bool>> selected = new ConditionalWeakTable<SelectChoice, StrongBox<bool>>();

        extension(SelectChoice choice)
        {
            public string Value => choice.value;
            public string Code => choice.value;
            public string ExternalBarcode => null;
            public string Color => null;
            public string Label => choice.label ?? choice.value;
            public string DisplayLabel => choice.GetDisplayText();
            public string ToolTipText => null;
            public bool HideTextDisplay => false;
            public bool HideLabel => false;
            public bool HasImage => false;
            public bool Visible => true;
            public int Index => choice.index + 1;
            public bool Selected
            {
                get => selected.GetOrCreateValue(choice).Value;
                set => selected.GetOrCreateValue(choice).Value = value;
            }
        }
    }

    /// <summary>
    /// The instance node a question's answer goes in.
    /// </summary>
    public static class FormEntryPromptExtensions
    {
        extension(FormEntryPrompt prompt)
        {
            public TreeReference Reference => prompt.FormIndex.Reference;
        }
    }

    /// <summary>
    /// A picker entry shown under a label (its text); IsEnabled is kept with it.
    /// </summary>
    public static class VPickerItemExtensions
    {
        private static readonly ConditionalWeakTable<VPickerItem, StrongBox<bool>> enabled = new ConditionalWeakTable<VPickerItem, StrongBox<bool>>();

        extension(VPickerItem item)
        {
            public string Label { get => item.Text; set => item.Text = value; }
            public bool IsEnabled
            {
                get => enabled.GetOrCreateValue(item).Value;
                set => enabled.GetOrCreateValue(item).Value = value;
            }
        }
    }
}
