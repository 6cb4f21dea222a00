/*
 * Base for barcode fields: the answer is the scanned text, not a file, even though the class
 * builds on the file widget base. A result label shows that text, trimmed for display;
 * HandleBarCodeResult stores a new code, ClearAnswer resets it, and a PageValue refresh reloads it
 * from the form engine.
 */
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Local;
using Synotec.Mobile.Main;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using System;
using System.ComponentModel;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class BarcodeWidgetBasePR<V> : BinaryWidgetPR<V>
        where V : BarcodeBaseVWidget, new()
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            var qref = _v.Reference;

            var dlibc = new VLabelBarcodeCapture(qref, this as IBinaryWidgetPR);

            VStack.AddChildView(dlibc);
            // The result label shows the scanned text.
            dlibc.TextFn = ScannedText;
            _v.Result = dlibc;
            // The engine's stored answer is loaded at start, so a reopened form shows its earlier
            // scan.
            Answer = Element.AnswerValue?.GetDisplayText();
            _v.ScannedString = Answer;
        }
        private string ScannedText(VLabel a)
        {
            if (string.IsNullOrEmpty(_v.ScannedString)) { return ""; }
            else
            {
                string sttext = _v.ScannedString;
                // Long codes are cut to 80 characters plus "...", so a 100-character code shows as
                // 83 characters; the stored answer keeps the full text.
                if (sttext.Length <= 80)
                {
                    return sttext;
                }
                else
                {
                    return sttext.Substring(0, 80) + "...";
                }
            }
        }

        protected override bool CanClear { get => true; }


        /// <summary>
        /// A delegate to a virtual method, so a subclass's override is the one called.
        /// </summary>
        public Action<string> HandleBarCodeDelegate { get => HandleBarCodeResult; }
        /// <summary> 
        /// Provides handling for the capture result for this type of widget.
        /// </summary>
        public virtual void HandleBarCodeResult(string scannedCode)
        {
            // The waiting flag is cleared before the empty check, so a cancelled scan also ends
            // the wait.
            IsWaitingForData = false;
            // A cancelled scan brings no code and changes nothing.
            if (string.IsNullOrEmpty(scannedCode))
                return;
            Answer = scannedCode;
            _v.ScannedString = scannedCode;
            NotifyDataChange();

            SaveAnswer();
            _v.Result.Text = ScannedText(_v.Result);
            UpdateBinaryUI();
        }
        public override void ClearAnswer()
        {
            _v.ScannedString = _v.DefaultValue;
            NotifyDataChange();
            base.ClearAnswer();
            _v.Result.Text = "";
        }
        public override IAnswerData GetAnswer()
        {
            // The scanned text, replacing the file answer built by the base class.
            return string.IsNullOrEmpty(Answer) ? null : new StringData(Answer);
        }
        /// <summary>
        /// Files handed in through SetBinaryData, such as an EF_FILE_SELECTED pick or a pending
        /// file on a ValueChanged refresh, are ignored for barcode fields.
        /// </summary>
        public override void SetBinaryData(string result)
        {
            // not used
        }
        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            base.RefreshWidget(changeFlag);
            if (StateChange.IsVisible(changeFlag))
            {
                _v.ShowCaptureMessage = false;
            }
            if (changeFlag == FormElementStateChange.PageValue)
            {
                // A value set by the form's logic shows.
                Answer = Element.AnswerValue?.GetDisplayText();
                _v.ScannedString = Answer;
                _v.Result.Text = ScannedText(_v.Result);
            }
        }

        private bool IsContentVisible(VVisualElement a)
        {
            return true;
        }
    }
}
