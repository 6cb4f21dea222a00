/*
 * Presents a signature question on top of the binary widget base. InitialiseView adds a drawing
 * canvas, using the stored signature file as its background when the file exists, and wraps it in
 * a SignatureDrawingPR whose UpdatedCmd calls HandleDrawingUpdated after each stroke. The answer
 * is set from a stored binary by SetBinaryData, or from the drawing's file name when a signature
 * is accepted. Both paths clear and rerun validation. ClearAnswer wipes both the strokes and the
 * background. RefreshWidget shows a busy modal 200 ms after the widget becomes active, through a
 * one-shot timer, and hides it when the widget stops being active.
 */
using System;
using Synotec.Mobile.UI;
using Synotec.Mobile.Utility;
using Synotec.Win.UI.Controls;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Xamarin.Forms;
using System.IO;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class SignatureWidgetPR : BinaryWidgetPR<SignatureVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            // The canvas accepts strokes unless the widget is read-only.
            View.SignatureCanvas = new VDrawCanvas { Enabled = !IsReadOnly, DrawBgPath = File.Exists(BinaryPath) ? BinaryPath : null };
            View.Children.Add(View.SignatureCanvas);
            SignatureDrawingPR = new SignatureDrawingPR(View.SignatureCanvas);
            SignatureDrawingPR.UpdatedCmd = UpdatedCmd;
            // The drawing presenter starts with the existing binary as its answer, so
            // SignatureFileName reflects it.
            if (BinaryData != null)
                SignatureDrawingPR.Answer = new AnswerData { BinaryValue = BinaryData };

            // Whether we can fetch the image or we must use the runstate

            View.ImageVisible = false;
            // During a form load, run state is set up under "Signature" and the view's binding
            // name.
            if (this.FormStateManager.LoadInProgress)
            {
                this.InitialiseRunState("Signature", this.View.BindingName, true);
            }
        }

        /// <summary>
        /// The canvas the signature is drawn on.
        /// </summary>
        public SignatureDrawingPR SignatureDrawingPR { get; private set; }

        /// <summary>
        /// Called after each stroke on the canvas.
        /// </summary>
        Action<VVisualElement> UpdatedCmd { get => HandleDrawingUpdated; }

        /// <summary>
        /// Where the drawn signature is saved before it becomes the answer.
        /// </summary>
        public string SignatureSavePath
        {
            // Example: data name "sig1" gives "<temp>/sig1-signature.png". Widgets with the same
            // data name share this path.
            get { return Path.Combine(Path.GetTempPath(), Element.DataName + "-signature.png"); }
        }

        protected override bool DisplayHorizontal
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            // True exactly when Edit is true. A null or false Edit gives false. The capture
            // canvas, CanClear and SignatureImageReadOnly depend on it.
            get { return this.Edit == true; }
        }

        protected override bool CanClear
        {
            // The frame asks before the drawing is made: until then there is nothing to clear.
            get { return (!IsReadOnly && SignatureDrawingPR != null && SignatureDrawingPR.CanClear); }
        }

        public bool IsDynamicImage
        {
            get { return View.HasDynamicImage; }
        }

        public string SignatureIcon
        {
            get { return this.View.DynamicImageContent; }
            set { this.View.DynamicImageContent = value; }
        }

        public bool SignatureImageVisible
        {
            get { return View.HasDynamicImage && View.ImageVisible; }
        }

        public bool SignatureImageReadOnly
        {
            // Always the negation of IsReadOnly. The setter ignores its value.
            get { return !IsReadOnly; }
            set { ; }
        }

        public string SignatureFileName
        {
            // Needs SignatureDrawingPR, which exists only after InitialiseView. A drawing with no
            // answer gives null.
            get { return SignatureDrawingPR.Answer?.BinaryValue; }
            set { ;}
        }

        public string SignatureFilePath
        {
            get { return SignatureFileName; }
            set { ; }
        }

        protected void HandleDrawingUpdated(VVisualElement v)
        {
            // After each stroke, bindings are told the file name and visibility may have changed,
            // and the image is shown.
            NotifyPropertyChanged("IsDynamicImage");
            NotifyPropertyChanged("SignatureImageVisible");
            NotifyPropertyChanged("SignatureFileName");
            NotifyPropertyChanged("SignatureFilePath");

            View.ImageVisible = true;
        }

        protected override void UpdateBinaryUI()
        {
            base.UpdateBinaryUI();
            NotifyPropertyChanged("IsDynamicImage");
            NotifyPropertyChanged("SignatureImageVisible");
            NotifyPropertyChanged("SignatureFileName");
            NotifyPropertyChanged("SignatureFilePath");

            View.ImageVisible = true;
        }

        public override void ClearAnswer()
        {
            base.ClearAnswer();
            // The saved signature is the canvas's background: the strokes and it both go.
            View.SignatureCanvas.Clear();
            // Clearing the native control's background property removes the saved signature image
            // as well as the strokes.
            View.SignatureCanvas.ToNative().ClearValue(DrawCanvas.DrawBackgroundProperty);

            NotifyPropertyChanged("SignatureFileName");
            NotifyPropertyChanged("SignatureFilePath");

            View.ImageVisible = false;
        }

        public override void SetBinaryData(string result)
        {
            Logger.Info("Response Result:" + result);
            // StoreBinary's result becomes the answer. A null result leaves the answer, validation
            // and view untouched.
            result = StoreBinary(result);
            if (result == null)
                return;
            this.Answer = new AnswerData { BinaryValue = result };
            this.ClearValidationState();
            this.Validate(false);
            // The drawing presenter gets the same answer object, so SignatureFileName returns the
            // stored value.
            SignatureDrawingPR.Answer = this.Answer;
            UpdateBinaryUI();
        }

        void HandleSignatureAccepted()
        {
            // The answer takes the drawing's file name. Bindings are notified, validation reruns,
            // the change is signalled and published, then run state is saved, in that order.
            this.Answer = new AnswerData { BinaryValue = SignatureFileName };
            NotifyPropertyChanged("IsDynamicImage");
            NotifyPropertyChanged("SignatureImageVisible");
            this.PubplishBasePropertyChangedEvent("SignatureIcon", true);

            this.ClearValidationState();
            this.Validate(false);

            SignalChanged();

            PublishSignatureAcceptedMessage();

            // Store runtstate of the answer
            this.PersistRunState();
        }

        /// <summary>
        /// This is used in combination with the signature drawing. 
        /// </summary>
        void PublishSignatureAcceptedMessage()
        {
            PublishUIChanged(this);
        }

        void HandleSignatureCancelation()
        {
            NotifyPropertyChanged("SignatureFileName");
            NotifyPropertyChanged("SignatureFilePath");

            View.ImageVisible = false;

            // A cancel with no answer clears the widget fully. With an answer, it is kept and the
            // message is published again.
            if (this.Answer == null)
            {
                ClearAnswer();
            }
            else
            {
                // Publish event regardless of an Answer having been selected or not
                PublishSignatureAcceptedMessage();
            }
        }

        private System.Timers.Timer showBusyTimer;

        private void OnShowBusyTimerElapsed(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Ensure we are still active
            if (!IsActive)
            {
                return;
            }

            // We should be in the foreground first
            this.showBusyTimer.Stop();
            this.ShowBusyModal();
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if (this.View != null)
            {
                // Acts only when the active state changes, so repeated refreshes do not restart
                // the timer.
                if (IsActive != View.ActiveState)
                {
                    View.ActiveState = IsActive;
                    if (View.ActiveState)
                    {
                        // Show modal after a short delay. If going out of foreground the timer will stop.
                        showBusyTimer = new System.Timers.Timer(200);
                        showBusyTimer.AutoReset = false;
                        showBusyTimer.Elapsed += OnShowBusyTimerElapsed;
                        showBusyTimer.Start();
                    }
                    else
                    {
                        if (showBusyTimer != null)
                        {
                            showBusyTimer.Stop();
                        }
                        
                        this.HideBusyModal();
                    }
                }
            }
        }

        public override void Release()
        {
            // Releases the drawing presenter before the view, then sets View to null.
            AppConfig.Navigation.Release(this);

            NotifyPropertyChangedUtility.RemovePropertyChangedHandlers(this);

            if (this.SignatureDrawingPR != null)
                this.SignatureDrawingPR.Release();

            if (this.View != null)
                this.View.Release();

            this.View = null;
        }
    }
}
