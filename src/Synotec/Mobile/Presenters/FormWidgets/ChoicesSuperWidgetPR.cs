using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using Synotec.Common;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presents a choice question (one or many) as option buttons, a drop-down or a list of check
    /// boxes, as the question's appearance says. An option can also be picked from a scanned code.
    /// </summary>
    public class ChoicesSuperWidgetPR : FormWidgetPresenter<ChoiceVWidget>, IGetsExternalData
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            Choices = (Element.FormElement as QuestionDef)?.Choices ?? new List<SelectChoice>();
            ReadSelected();
            var appearance = Appearance;
            if (appearance.Contains("minimal") || appearance.Contains("dropdown"))
            {
                View.KeyPath = typeof(ChoiceVWidget).Namespace + ".ChoicesDropDown";
                View.DropDown = new VPicker { ItemsFn = GetPickerItems, SelectionChanged = p => ItemSelected(p.SelectedIndex) };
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
            UpdateChoicesUI(Choices);
        }

        #region IGetsExternalData Members

        private Timer delayedSelectTimer = null;

        /// <summary>
        /// Elapsed is raised on a thread-pool thread because no SynchronizingObject is set, so
        /// the selection is handed to the screen's thread.
        /// </summary>
        private void delayedSelectTick(object sender, ElapsedEventArgs e)
        {
            var index = delayedSelectIndex;
            if (index != null)
                Parent.ScreenRun(() => SelectItem(index.Value));
            // The timer is disposed after its first tick, so each ItemSelected call selects at
            // most once.
            if (delayedSelectTimer != null)
            {
                delayedSelectTimer.Stop();
                delayedSelectTimer.Dispose();
                delayedSelectTimer = null;
            }
            return;
        }

        public string[] OptionColors
        {
            // Returns a new array on every call. The last four entries repeat the first four, so
            // at most six distinct colours appear.
            get { return new string[] { "#FFFFC3B2", "#FFFAF4C8", "#FFD7EDA5", "#FFC5EAF2", "#FFC4C2F4", "#FFFECBE4", "#FFFFC3B2", "#FFFAF4C8", "#FFD7EDA5", "#FFC5EAF2" }; }
            // Assignments are discarded; the palette is fixed.
            set { }
        }

        public string OptionBg { get { return "#FFD7EDA5"; } set { } }

        public bool CollapseOptionsOnSelected { get { return true; } }

        public SelectChoice AlwaysShowOption { get { return null; } }

        public bool IsWaitingForData { get { return true; } set { } }
        #endregion IGetsExternalData Members

        /// <summary>
        /// The question's choices; the selected values are kept by value.
        /// </summary>
        public List<SelectChoice> Choices { get; private set; }
        private readonly HashSet<string> selectedValues = new HashSet<string>();
        private bool IsMulti => Element.ControlType == Constants.CONTROL_SELECT_MULTI || Element.DataType == Constants.DATATYPE_CHOICE_LIST;

        private void ReadSelected()
        {
            selectedValues.Clear();
            var value = Element.AnswerValue?.Value;
            if (value is Selection)
                selectedValues.Add(((Selection)value).xmlValue ?? ((Selection)value).choice?.value);
            else if (value is IEnumerable<Selection>)
                foreach (var sel in (IEnumerable<Selection>)value)
                    selectedValues.Add(sel.xmlValue ?? sel.choice?.value);
        }

        #region Actions

        /// <summary>
        /// Starts a scan through the barcode screen; the code comes back through
        /// HandleBarCodeResult.
        /// </summary>
        public void ScanTapped(object parameter)
        {
            var config = BarcodeConfig.Default;
            config.FieldName = Element.QuestionText;
            AppConfig.Navigation.Navigate(Abstraction.AppView.BarcodeCapture, new object[] { config, (Action<string>)HandleBarCodeResult });
        }

        /// <summary>
        /// A cancelled scan (no code) changes nothing; a code that matches a choice selects it.
        /// </summary>
        public void HandleBarCodeResult(string scannedCode)
        {
            if (string.IsNullOrEmpty(scannedCode))
            {
                return;
            }
            var index = FindExactMatchIndex(scannedCode);
            if (index >= 0)
                ItemSelected(index);
        }

        /// <summary>
        /// Compares the scanned code ordinally against each choice's value and label and returns
        /// the first index in FilteredChoices, or -1 when there is no match.
        /// </summary>
        private int FindExactMatchIndex(string scannedText)
        {
            if (scannedText == null)
                return -1;
            for (int i = 0; i < FilteredChoices.Count; i++)
            {
                var sel = FilteredChoices[i];
                if (sel != null)
                {
                    if (sel.value == scannedText || sel.GetDisplayText() == scannedText)
                        return i;
                }
            }
            return -1;
        }
        #endregion Actions

        public List<SelectChoice> FilteredChoices { get; set; }

        /// <summary>
        /// The drop-down's items, one per choice, the selected ones marked. Items are disabled
        /// while read-only.
        /// </summary>
        public List<VPickerItem> GetPickerItems(VPickerBase v)
        {
            FilteredChoices = Choices;
            if (FilteredChoices == null || FilteredChoices.Count == 0)
                return null;
            return
                (from c in FilteredChoices
                 select new VPickerItem
                 {
                     ID = c.value,
                     Text = c.GetDisplayText(),
                     Index = FilteredChoices.IndexOf(c),
                     Selected = selectedValues.Contains(c.value)
                 }).ToList();
        }

        /// <summary>
        /// One button per choice, coloured from the palette by position; a selected choice uses
        /// OptionBg and bold text.
        /// </summary>
        public void SetOptionButtons()
        {
            List<string> colors = OptionColors == null ? new List<string>() : OptionColors.ToList();
            View.OptionBtns.Clear();
            for (int i = 0; i < FilteredChoices.Count; i++)
            {
                var choice = FilteredChoices[i];
                var index = i;
                var button = new VButton { Text = choice.GetDisplayText() };
                button.BgColor = selectedValues.Contains(choice.value) ? OptionBg : colors[i % colors.Count];
                button.FontStyle = selectedValues.Contains(choice.value) ? VFontStyle.Bold : VFontStyle.Normal;
                button.Enabled = !IsReadOnly;
                button.Tapped = v => ItemSelected(index);
                View.OptionBtns.Add(button);
            }
            View.OptionBtns.OnChildrenChanged();
        }

        /// <summary>
        /// One check box per choice, ticked when selected.
        /// </summary>
        private void SetChoiceList()
        {
            View.ChoiceList.Clear();
            for (int i = 0; i < FilteredChoices.Count; i++)
            {
                var item = GetChoicesListItem(i);
                View.ChoiceList.Add(item);
            }
            View.ChoiceList.OnChildrenChanged();
        }

        /// <summary>
        /// Replaces the choices and shows them in the widget's look.
        /// </summary>
        public void UpdateChoicesUI(List<SelectChoice> newChoices, string moreInfoText = null)
        {
            ChoicesUpdating = true;
            Choices = newChoices;
            FilteredChoices = Choices;

            // A previous answer that is not among the new choices is dropped.
            selectedValues.RemoveWhere(v => !Choices.Any(c => c.value == v));

            if (View.OptionBtns != null)
                SetOptionButtons();
            if (View.ChoiceList != null)
                SetChoiceList();
            if (View.DropDown != null)
            {
                View.DropDown.ApplyItemsSource(GetPickerItems(View.DropDown));
                View.DropDown.SelectedIndex = FilteredChoices.FindIndex(c => selectedValues.Contains(c.value));
            }
            ChoicesUpdating = false;
        }

        private int? delayedSelectIndex = null;

        /// <summary>
        /// Defers the selection by 1 ms so it happens after the current call returns. Each call
        /// creates a new timer and overwrites the field, and delayedSelectIndex keeps only the
        /// latest index.
        /// </summary>
        public void ItemSelected(int choiceIdx)
        {
            if (ChoicesUpdating || IsReadOnly)
                return;
            delayedSelectIndex = choiceIdx;
            delayedSelectTimer = new Timer();
            delayedSelectTimer.Interval = 1;
            delayedSelectTimer.Elapsed += delayedSelectTick;
            delayedSelectTimer.Start();
            return;
        }

        /// <summary>
        /// Selects the choice (one of many toggles it) and sends the answer to the engine.
        /// </summary>
        public void SelectItem(int choiceIdx)
        {
            // Ignored while choices are updating.
            if (ChoicesUpdating || choiceIdx < 0 || choiceIdx >= FilteredChoices.Count)
            {
                return;
            }

            var option = FilteredChoices[choiceIdx];
            if (IsMulti)
            {
                if (!selectedValues.Remove(option.value))
                    selectedValues.Add(option.value);
            }
            else
            {
                selectedValues.Clear();
                selectedValues.Add(option.value);
            }
            ApplyAnswer();
            SaveAnswer();
            UpdateChoicesUI(Choices);
        }
        bool ChoicesUpdating;

        #region Overrides of FormWidgetPresenter

        /// <summary>
        /// A pending delayed selection is stopped first, so it cannot re-apply a value after the
        /// answer is cleared.
        /// </summary>
        public override void ClearAnswer()
        {
            if (delayedSelectTimer != null)
            {
                delayedSelectTimer.Stop();
                delayedSelectTimer.Dispose();
                delayedSelectTimer = null;
            }
            selectedValues.Clear();
            base.ClearAnswer();
            UpdateChoicesUI(Choices);
        }

        /// <summary>
        /// The engine's answer for the selected choices: one, or many, or none.
        /// </summary>
        public override IAnswerData GetAnswer()
        {
            var selected = Choices.Where(c => selectedValues.Contains(c.value)).Select(c => new Selection(c)).ToList();
            if (selected.Count == 0)
                return null;
            if (IsMulti)
                return new SelectMultiData(selected);
            return new SelectOneData(selected[0]);
        }

        protected virtual void ApplyAnswer()
        {
            // The answer text is the selected values, space separated as the instance holds them.
            Answer = string.Join(" ", Choices.Where(c => selectedValues.Contains(c.value)).Select(c => c.value));
        }

        /// <summary>
        /// Only page-value changes update this widget.
        /// </summary>
        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if (changeFlag == FormElementStateChange.PageValue)
            {
                ReadSelected();
                UpdateChoicesUI(Choices);
            }
        }

        #endregion

        public virtual void ItemLabelTapped(object parameter)
        {
            // The parameter is either an IList<int>, whose first element is used, or a boxed int.
            // Any other type throws InvalidCastException.
            var choiceIdx = parameter is IList<int> ? (parameter as IList<int>)[0] : (int)parameter;
            ItemSelected(choiceIdx);
        }

        #region Overrides of FormWidgetPresenter

        protected VCheckBoxListItem GetChoicesListItem(int choiceIdx)
        {
            SelectChoice choice = FilteredChoices[choiceIdx];
            var item = new VCheckBoxListItem();
            item.TitleLeft.Text = choice.GetDisplayText();
            item.CheckBox.IsChecked = selectedValues.Contains(choice.value);
            item.CheckBox.Enabled = !IsReadOnly;
            item.CheckBox.CheckedChange = v => ItemSelected(choiceIdx);
            return item;
        }

        #endregion

        #region Overrides of FormWidgetPresenter

        /// <summary>
        /// Clears the answer before the base release runs.
        /// </summary>
        public override void Release()
        {
            Answer = null;
            base.Release();
        }

        #endregion
    }

}
