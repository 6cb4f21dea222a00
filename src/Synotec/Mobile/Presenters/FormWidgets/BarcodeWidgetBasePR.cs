using Synotec.Mobile.Local;
using Synotec.Mobile.Main;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using System;
using System.ComponentModel;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Shared base for barcode fields. The scanned text is held in ScannedString rather than as a
    /// file.
    /// </summary>
    public class BarcodeWidgetBasePR<V> : BinaryWidgetPR<V>
        where V : BarcodeBaseVWidget
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            var qref = _v.Reference;

            // The capture label receives this presenter as IBinaryWidgetPR.
            var dlibc = new VLabelBarcodeCapture(qref, this as IBinaryWidgetPR);

            VStack.AddChildView(dlibc);
        }
        private string ScannedText(VLabel a)
        {
            if (string.IsNullOrEmpty(_v.ScannedString)) { return ""; }
            else
            {
                string sttext = _v.ScannedString;
                // Long codes are cut for display, e.g. a 100-character code shows its first 80
                // characters plus "...". Null or empty shows an empty string.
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


        public Action<string> HandleBarCodeDelegate { get => HandleBarCodeResult; }
        /// <summary> 
        /// Provides handling for the capture result for this type of widget.
        /// </summary>
        public virtual void HandleBarCodeResult(string scannedCode)
        {
            _v.ScannedString = scannedCode;
            NotifyDataChange();

        }
        public override void ClearAnswer()
        {
            // Clearing restores the default value rather than an empty string.
            _v.ScannedString = _v.DefaultValue;
            NotifyDataChange();
        }
        public override IAnswerData GetAnswer()
        {
            // Returns no answer data, replacing the file answer built by the base class.
            return null;
        }
        public override void SetBinaryData(string result)
        {
            // not used
        }
        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            base.RefreshWidget(changeFlag);
            if (StateChange.IsVisible(changeFlag))
            {
                // The capture message is hidden whenever a visibility change arrives.
                _v.ShowCaptureMessage = false;
            }
        }

        private bool IsContentVisible(VVisualElement a)
        {
            return true;
        }
    }
}
