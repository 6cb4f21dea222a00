/*
 * Presents a question's choices as option buttons that can be picked by tapping a button or label,
 * or by scanning a barcode. Every pick goes through ItemSelected, which stores the index and
 * starts a one-millisecond timer whose tick hands SelectItem to the screen's thread. SelectItem
 * asks QuestionData to select the value, records the current index and passes the returned choices
 * to UpdateChoicesUI. UpdateChoicesUI redraws the buttons and, on search screens, can pick an
 * exact match again. GetPickerItems fills FilteredChoices, and the button setup, barcode matching
 * and SelectItem all index into that list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using System.Globalization;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Logic;
using TorriTia.Core.Model.Data;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;
using ZXing;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public partial class ChoicesSuperWidgetPR : FormWidgetPresenter<ChoiceVWidget>, IGetsExternalData
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            BuildView();
        }

        #region IGetsExternalData Members

        /// <summary>
        /// The most recently started selection timer. The tick clears it only when it is still the
        /// tracked one, and ClearAnswer stops and drops it.
        /// </summary>
        private Timer delayedSelectTimer = null;

        /// <summary>
        /// Elapsed is raised on a thread-pool thread because no SynchronizingObject is set, so
        /// SelectItem is handed to the screen's thread.
        /// </summary>
        private void delayedSelectTick(object sender, ElapsedEventArgs e)
        {
            if (delayedSelectIndex != null)
                Parent.ScreenRun(() => SelectItem(delayedSelectIndex.Value));
            // The firing timer is disposed after its first tick, so each ItemSelected call selects
            // at most once; a timer that a re-entered ItemSelected started meanwhile keeps running.
            var firingTimer = (Timer)sender;
            firingTimer.Stop();
            firingTimer.Dispose();
            if (delayedSelectTimer == firingTimer)
            {
                delayedSelectTimer = null;
            }
            return;
        }

        /// <summary>
        /// A new array is built on every read and the setter discards its value, so callers cannot
        /// replace the palette.
        /// </summary>
        public string[] OptionColors
        {
            get { return new string[] { "#FFFFC3B2", "#FFFAF4C8", "#FFD7EDA5", "#FFC5EAF2", "#FFC4C2F4", "#FFFECBE4", "#FFFFC3B2", "#FFFAF4C8", "#FFD7EDA5", "#FFC5EAF2" }; }
            set { }
        }

        public string OptionBg { get { return "#FFD7EDA5"; } set { } }

        public bool CollapseOptionsOnSelected { get { return true; } }

        public SelectChoice AlwaysShowOption { get { return null; } }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public bool IsWaitingForData { get { return true; } set { } }

        private RowSortOrder SortOrder { get; set; }
        #endregion IGetsExternalData Members

        #region Actions

        /// <summary>
        /// The scan result arrives later through HandleBarCodeResult.
        /// </summary>
        public void ScanTapped(object parameter)
        {
            Logging.Logging.Instance.LogActivity(ActivityType.BarcodeScan, getQuestion().Reference);

            BarCodeService.Instance.ScanBarCode(HandleBarCodeResult);
        }

        /// <summary>
        /// A cancelled scan returns before anything is logged. The scanned code (kept as the search
        /// code) selects the choice it matches.
        /// </summary>
        public void HandleBarCodeResult(string scannedCode)
        {
            if (scannedCode == VBarCodeButtonBase.NO_RESULT_OPERATION_CANCELED)
            {
                return;
            }
            Logging.Logging.Instance.LogActivity(ActivityType.BarcodeScanSuccessful, scannedCode);

            var exactMatchIndex = FindExactMatchIndex();
            if (exactMatchIndex >= 0)
                ItemSelected(exactMatchIndex);
        }

        /// <summary>
        /// Returns the index of the first filtered choice whose Value, Code or ExternalBarcode
        /// equals the form controller's search code, using ordinal, case-sensitive comparison. Null
        /// entries are skipped, and a null search code or no match gives -1. The index is into
        /// FilteredChoices, which is what ItemSelected and SelectItem expect.
        /// </summary>
        private int FindExactMatchIndex()
        {
            var scannedText = MobileEngine.Instance.FormController.SearchCode;
            if (scannedText == null)
                return -1;
            for (int i = 0; i < FilteredChoices.Count; i++)
            {
                var sel = FilteredChoices[i];
                if (sel != null)
                {
                    if (sel.Value == scannedText || sel.Code == scannedText || sel.ExternalBarcode == scannedText)
                        return i;
                }
            }
            return -1;
        }
        #endregion Actions

        public List<SelectChoice> FilteredChoices { get; set; }

        /// <summary>
        /// Recomputes FilteredChoices as a side effect, so later index-based calls see this filter.
        /// An empty or null filter result gives null rather than an empty list. Labels are
        /// localised, and every item is disabled when the question is read-only.
        /// </summary>
        public List<VPickerItem> GetPickerItems(VPickerBase v)
        {
            FilteredChoices = Filter(Choices, v);
            if (FilteredChoices == null || FilteredChoices.Count == 0)
                return null;
            return
                (from c in FilteredChoices
                 select new VPickerItem
                 {
                     Value = c.Value,
                     Label = LocalisationString.Get(c.Label),
                     IsEnabled = !readOnly
                 }).ToList();
        }

        /// <summary>
        /// Configures one button per scan element, and a slot with no filtered choice at that
        /// position is hidden. For example, with 4 scan elements and 2 filtered choices, the
        /// buttons at index 2 and 3 are hidden.
        /// </summary>
        public void SetOptionButtons()
        {
            List<string> colors = OptionColors == null ? new List<string>() : OptionColors.ToList();
            int count = NumOfScanElements();
            for (int i = 0; i < count; i++)
            {
                var button = View.GetOptionButton(i);
                var choice = i < FilteredChoices.Count ? FilteredChoices[i] : null;
                if (choice == null)
                {
                    button.IsVisible = false;
                    continue;
                }
                // The one-based position, taken modulo the palette size, is matched as a prefix of
                // a colour string: with ten colours, the first button looks for "1" and the tenth
                // for "0". When no colour starts with it, the first palette entry is used.
                string needle = ((i + 1) % colors.Count).ToString(CultureInfo.InvariantCulture);
                var selectedColor = colors.FirstOrDefault(c => c.StartsWith(needle));
                if (selectedColor == null)
                    selectedColor = colors[0];
                // A colour on the choice itself wins; otherwise a selected choice gets OptionBg
                // and an unselected one the palette colour.
                if (choice.Color != null)
                {
                    button.BGColorStr = choice.Color;
                }
                else
                {
                    button.BGColorStr = choice.Selected ?
                        OptionBg : selectedColor;
                }
                if (choice.Selected)
                    button.FontWeight = FontWeights.Bold;
                else
                    button.FontWeight = FontWeights.Normal;
                if(choice.HideTextDisplay)
                {
                    button.ShowShadow = true;
                    button.Cursor = VCursorType.None;
                }
                else
                {
                    button.ShowShadow = false;
                    button.Cursor = show_super_selection ? VCursorType.None : VCursorType.Hand;
                }
                // A hidden label with an image shows no text at size zero; without an image the
                // button shows the index text from QuestionData instead.
                if (choice.HideLabel)
                {
                    if (choice.HasImage)
                    {
                        button.FontSize = 0.0;
                        button.Text = null;
                    }
                    else
                    {
                        button.FontSize = 12.0;
                        button.Text = QuestionData.GetIndexDisplay(ColumnDefinition.ColumnIndex, i);
                    }
                }
                else
                {
                    button.Text = choice.DisplayLabel;
                    button.FontSize = 12.0;
                }
                // Only when a single button is shown and its choice is selected does it get the
                // taller height, font size 24 and the stretched, centred layout below.
                bool winningSelection = count == 1 && choice.Selected;
                if (wrapButtonLabels || winningSelection)
                {
                    button.MinimumHeightRequest = 47;
                }
                else
                {
                    button.MinimumHeightRequest = 40;
                }
                button.IsEnabled = !readOnly;
                button.ImageHeight = imageHeight;
                button.ImageWidth = imageWidth;

                // Set tooltip
                if (HasToolTips)
                {
                    button.ShowToolTip = true;
                    button.ToolTip = choice.ToolTipText;
                }
                else
                {
                    button.ShowToolTip = false;
                }

                // If it's the winning selection make it big and ugly.
                if (winningSelection)
                {
                    button.HorizontalAlignment = HorizontalAlignment.Stretch;
                    button.FontSize = 24;
                    button.HorizontalContentAlignment = HorizontalAlignment.Center;
                }
                else
                {
                    button.HorizontalAlignment = Interaction != InteractionType.Super ?
                        HorizontalAlignment.Stretch : HorizontalAlignment.Center;
                    button.HorizontalContentAlignment = ContentAlignment;
                }
                // Read-only questions get no element, which falls to the default case, so the
                // label is hidden and the image cleared.
                Element? element = readOnly ? (Element?)null : QuestionData.GetNumberWithAction(MobileEngine.Instance.ScreenName, choice.Value);
                
                switch (element)
                {
                    case TorriTia.Core.Model.Logic.Element.Save:
                    case TorriTia.Core.Model.Logic.Element.Back:
                        button.Label.IsVisible = !choice.HasImage;
                        // Save and Back buttons get a 43 by 43 image, replacing the image size set
                        // above.
                        button.SetImage(element.Value, TorriTia.Core.Model.Logic.ElementState.Loaded);
                        button.ImageWidth = 43;
                        button.ImageHeight = 43;
                        break;
                    default:
                        button.Label.IsVisible = false;
                        button.SetImage(null);
                        break;
                }
            }
            // Widths and the grid refresh run once, after every button is configured.
            View.SetButtonWidths();
            View.RefreshOptionsGrid();
            // Null is passed in place of a scanned code; unless it equals the cancel marker, the
            // scan is logged and the form controller's existing search code is matched.
            if (go_straight_to_scan_options)
                HandleBarCodeResult(null);
        }

        public void UpdateChoicesUI(List<SelectChoice> newChoices, string moreInfoText = null)
        {
            Choices = newChoices;
            // On back navigation an empty or null choice list closes the screen instead of
            // redrawing.
            if(isBack && (Choices == null || Choices.Count == 0))
            {
                CloseScreen(this);
                return;
            }

            // A stored value that is no longer a valid selection is cleared before the buttons are
            // redrawn, so the redraw does not show it.
            if(!IsValidSelection(Answer) && value != null)
            {
                //If SortedByAlpha and Answer not within the subset of Choices
                ClearValue();
            }

            if (View != null)
                View.SetOptionButtons();

            // Exact-match selection happens only on search results and search code screens;
            // elsewhere the new choices are just shown.
            bool shouldSearchForExactMatch = (MobileEngine.Instance.ScreenType == ScreenType.SearchResults)
                || (MobileEngine.Instance.ScreenType == ScreenType.SearchCode);

            if (shouldSearchForExactMatch)
            {
                var exactMatchIndex = FindExactMatchIndex();
                if (exactMatchIndex >= 0)
                {
                    ItemSelected(exactMatchIndex);
                }
            }
        }

        private int? delayedSelectIndex = null;

        /// <summary>
        /// Returns at once, and the choice is selected on a later tick. A second call before that
        /// tick overwrites the shared index, so both pending ticks select the later index, and only
        /// the newest timer is kept for ClearAnswer to stop.
        /// </summary>
        public void ItemSelected(int choiceIdx)
        {
            delayedSelectIndex = choiceIdx;
            delayedSelectTimer = new Timer();
            delayedSelectTimer.Interval = 1;
            delayedSelectTimer.Elapsed += delayedSelectTick;
            delayedSelectTimer.Start();
            return;
        }

        private void SelectItem(int choiceIdx)
        {
            // Ignores the request while choices are updating or when the index is past the end of
            // Choices.
            if (ChoicesUpdating || choiceIdx >= Choices.Count)
            {
                return;
            }

            var option = FilteredChoices[choiceIdx];

            // The selection is logged before the visibility check, so hidden options are logged
            // but not selected.
            Logging.Logging.Instance.LogActivity(ActivityType.OptionSelected, option.Value);

            if (!option.Visible)
                return;

            var newChoices = QuestionData.SelectValue(FilteredChoices[choiceIdx].Value);
            // CurrentIndex is kept zero-based from the choice's Index, so a choice with Index 3
            // sets it to 2.
            ColumnDefinition.CurrentIndex = FilteredChoices[choiceIdx].Index - 1;

            UpdateChoicesUI(newChoices);
        }
        bool ChoicesUpdating;

        #region Overrides of FormWidgetPresenter

        /// <summary>
        /// A pending delayed selection is stopped first, so a timer not yet fired does not select a
        /// choice after the answer is cleared.
        /// </summary>
        public override void ClearAnswer()
        {
            if (delayedSelectTimer != null)
            {
                delayedSelectTimer.Stop();
                delayedSelectTimer.Dispose();
                delayedSelectTimer = null;
            }
            base.ClearAnswer();
            View.RefreshOptionsGrid();
        }

        /// <summary>
        /// This always returns answer data, with a null Value when there is no Answer, where the
        /// date and time widgets return null.
        /// </summary>
        public override IAnswerData GetAnswer()
        {
            return new SelectOneAnswerData
            {
                ColumnIndex = getColumnIndex(),
                Element = Question,
                Mod = InteractColumn,
                Value = Answer?.Value
            }.ToData();
        }

        /// <summary>
        /// Copies the working value into Answer only when it holds a real answer and the screen
        /// does not allow answers to be changed.
        /// </summary>
        protected virtual void ApplyAnswer()
        {
            // barcodes don't use the value
            if (value != null && value != QuestionData.NO_ANSWER && !QuestionData.Screen.AllowAnswerChanges)
                Answer = value;
        }

        /// <summary>
        /// Only page-value changes update the view; other flags do nothing here.
        /// </summary>
        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if (changeFlag == FormElementStateChange.PageValue)
            {
                SetUIAfterValueChange(View);
            }
        }

        #endregion

        #region Overrides of FormWidgetPresenter

        public InteractionType Interaction { get { return InteractionType.CheckBoxList; } }

        public int InteractColumn { get { return 0; } }

        #endregion

        public virtual void ItemLabelTapped(object parameter)
        {
            // The parameter is either a list of indices, whose first entry is used, or a boxed
            // int; any other type fails the cast.
            var choiceIdx = parameter is IList<int> ? (parameter as IList<int>)[0] : (int)parameter;
            ItemSelected(choiceIdx);
        }

        #region Overrides of FormWidgetPresenter

        /// <summary>
        /// Indexes the full Choices list, not FilteredChoices, so the index must refer to the
        /// unfiltered order.
        /// </summary>
        protected VCheckBoxListItem GetChoicesListItem(int choiceIdx)
        {
            SelectChoice choice = Choices[choiceIdx];
            return ChoicesListItem(choice, choiceIdx);
        }

        #endregion

        #region Overrides of FormWidgetPresenter

        /// <summary>
        /// The answer is cleared before the base release runs.
        /// </summary>
        public override void Release()
        {
            Answer = null;
            base.Release();
        }

        #endregion
    }

}
