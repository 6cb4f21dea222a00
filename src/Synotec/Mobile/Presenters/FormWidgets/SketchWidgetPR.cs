/*
 * Presents a sketch question: a photo taken or picked, then cropped and drawn on, that becomes the
 * binary answer. Initialise subscribes to the shared IImager's captured, cropped and cropping
 * events, and Release unsubscribes. Every sketch widget hears every event, so the static asking
 * field routes each result to the widget that prompted. CaptureTapped offers camera or library and
 * then prompts. The result goes through SetBinaryData, which stores it, sets the answer, validates
 * and persists run state. Tapping the image copies the file to the cache and opens a GIF or image
 * viewer. A one-shot timer refreshes a dynamic image as in the section widget.
 */
using System;
using System.IO;
using System.Timers;
using Synotec.Common;
using Synotec.Mobile.UI;
using Synotec.Mobile.Utility;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using ServiceStack.Text;
using Xamarin.Forms;
using ImageTools;
using ImageTools.IO.Gif;
using Form = Synotec.Mobile.Models.Screen;
using ServiceStack;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class SketchWidgetPR : BinaryWidgetPR<SketchVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            // The capture button is hidden when the widget is read-only. Both texts come from
            // AppStrings and are null when no strings are loaded.
            View.CaptureBtn = new VButton { Text = AppStrings.Current?.CaptureDrawing, Tapped = CaptureTapped, Visible = !IsReadOnly };
            View.InfoText = new VLabel { Text = AppStrings.Current?.SketchHint };
            View.Image = new VImage { Tapped = ImageTapped, PathFn = ImagePath, VisibleFn = v => ImageVisible };
            View.Children.Add(View.CaptureBtn);
            View.Children.Add(View.InfoText);
            View.Children.Add(View.Image);
            // A sketch draws over the picture taken.
            View.CropImage = true;
            var dynamicImage = Element.FormElement?.GetProperty("dynamic-image");
            if (!string.IsNullOrEmpty(dynamicImage))
                View.DynamicMapSourceRequest = new DynamicSourceRequest(dynamicImage);
            // ClearAnswer reads this flag to decide whether local binaries are deleted.
            CaptureImageVisible = this.FormStateManager.FormManager.IsVisible(View.CaptureMap);
            View.ImageVisible = this.FormStateManager.FormManager.IsVisible(View.ImageMap);

            // Whther we can fetch the image or we must use the runstate
            if (this.FormStateManager.LoadInProgress)
            {
                this.InitialiseRunState("Sketch", this.View.BindingName, true);
            }
        }

        public override void Initialise()
        {
            // The handlers are attached before base.Initialise. Release detaches the same three.
            DependencyService.Get<IImager>().ImageCaptured += HandleImageCaptured;
            DependencyService.Get<IImager>().ImageCropped += HandleImageCropped;
            DependencyService.Get<IImager>().Cropping += HandleCropping;

            base.Initialise();
        }

        public override void ClearAnswer()
        {
            // With the capture control hidden, local binaries are deleted and the image hidden
            // before the base clear. With it shown, only the base clear runs.
            if (!CaptureImageVisible)
            {
                // Ensure we delete any locally stored binaries
                DeleteBinary();

                // Clear image
                View.ImageVisible = false;
            }
            base.ClearAnswer();
        }

        DateTime? lastRefresh = null;
        private Timer dynamicImageTimer = null;

        /// <summary>
        /// The interval is in seconds and converted to milliseconds: 10 becomes 10000.
        /// </summary>
        public void ResetDynamicImageTimer()
        {
            if (dynamicImageTimer != null)
            {
                this.dynamicImageTimer.Stop();
            }

            // The first reset makes the timer. It fires once; each tick restarts it after a
            // successful update.
            if (dynamicImageTimer == null)
            {
                dynamicImageTimer = new Timer { AutoReset = false };
                dynamicImageTimer.Elapsed += UpdateDynamicImageTimer;
            }

            if (dynamicImageTimer != null)
            {
                // Worked value: an interval of 3 gives 3000 ms.
                this.dynamicImageTimer.Interval = this.View.DynamicImageInterval * 1000;
                this.dynamicImageTimer.Start();
            }
        }

        void UpdateDynamicImageTimer(object sender, ElapsedEventArgs e)
        {
            // The tick runs on a thread-pool thread. An invalid or hidden widget leaves the timer
            // stopped.
            if (!IsValid || !IsVisible)
                return;

            this.dynamicImageTimer.Stop();
            // Restarts only when the UpdateUI call returns true.
            if (this.UpdateUI())
            {
                this.dynamicImageTimer.Start();
            }
        }

        public string Icon
        {
            get { return View.DynamicImageContent; }
            set { View.DynamicImageContent = value; }
        }

        public bool IsDynamicImage
        {
            get { return View != null && View.HasDynamicImageValue; }
        }

        protected override bool CanClear
        {
            // Clearing needs an editable widget and a binary path.
            get { return (!IsReadOnly && FilePath != null); }
        }

        public bool IsReadOnly
        {
            get { return this.Edit == true; }
        }

        public bool ImageVisible
        {
            // Visible needs content, either a stored binary or a dynamic image, and the view's own
            // visibility flag.
            get { return ((this.HasBinary || this.View.HasDynamicImage) && this.View.ImageVisible); }
        }

        public string ImagePath(VImage v)
        {
            // An active image shows the stored file, falling back to the dynamic content when none
            // exists. An inactive image shows the dynamic content. Blank or whitespace results
            // become null, so no path is shown.
            var value = v.ActiveState ? ImageFilePath : FallbackImagePath;
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        public override void SetBinaryData(string result)
        {
            this.Logger.Info("SetBinaryData result: " + result);
            // The literal result "Error" means the capture limit was reached. The user is alerted
            // and the answer is left unchanged.
            if (result == "Error")
            {
                this.DisplayAlert("Alert", "The maximum image capture limit has been reached");
                return;
            }

            // A null from StoreBinary stops here, before the answer changes.
            result = StoreBinary(result);
            if (result == null)
                return;
            this.Answer = new AnswerData { BinaryValue = result };
            this.ClearValidationState();
            this.Validate(false);

            // Store runtime state snapshot data
            this.PersistRunState();
        }

        protected override void UpdateBinaryUI()
        {
            this.Logger.Info("UpdateBinaryUI");
            base.UpdateBinaryUI();

            // The view's visibility is set first, so the image and ImageCtrl read the new value.
            this.View.ImageVisible = true;
            NotifyPropertyChanged("IsDynamicImage");
            NotifyPropertyChanged("ImageUri");
            NotifyPropertyChanged("ImageFilePath");
            NotifyPropertyChanged("Icon");
            NotifyPropertyChanged("ImageVisible");
            NotifyPropertyChanged("ImageCtrl");

            SignalChanged();
        }

        public void CaptureTapped(object parameter)
        {
            Logger.Info("CaptureTapped");
            
            if (IsInDesignMode)
            {
                return;
            }

            // The buttons are "Use Camera" and "Use Photo Library", and the callback compares the
            // chosen text exactly. "Cancel" or any other value ends without prompting.
            Container.GetInstance<IAlertService>().ShowActionSheet("Select source", "Cancel", null,
                value =>
                {
                    var showC = (value == "Use Camera");
                    var showL = (value == "Use Photo Library");

                    // Handle Cancel.
                    if (!showC && !showL)
                        return;

                    // Handle an image capture.
                    asking = this;
                    // Setting asking first routes the imager's results to this widget. The crop
                    // flag is read from the view, and a null View means no cropping.
                    DependencyService.Get<IImager>().PromptImage(showC, View != null && View.CropImage);
                }, "Use Camera", "Use Photo Library");
        }

        public void FetchDynamicImage()
        {
            var restQuery = this.View.DynamicMapSourceRequest;

            // A missing source yields "". The trimmed value becomes the view's binary only when
            // FileUtility accepts it as an image.
            var value = UpdateDynamicMapSourceAsObject(restQuery).ToString().Trim();

            if (FileUtility.IsValidImage(value))
            {
                this.View.BinaryValue = value;
            }

            PublishPropertyChangedEvent("IsDynamicImage");
            PublishPropertyChangedEvent("ImageVisible");
            PublishPropertyChangedEvent("Icon");
            PublishPropertyChangedEvent("HasCaption");
            PublishPropertyChangedEvent("Caption");

            this.lastRefresh = DateTime.Now;
        }

        public void ImageTapped(object parameter)
        {
            if (IsInDesignMode)
                return;

            if (FilePath == null)
                return;

            var outputStream = new MemoryStream();

            try
            {
                byte[] bytes = File.ReadAllBytes(FilePath);
                // The binary is copied to the cache as "<binding name>.png", with FileMode.Create
                // replacing any earlier copy: binding "s1" gives ".../s1.png".
                string path = FormStateManager.Client.CurrentAppCacheDirPath + "/" + this.View.BindingName + ".png";

                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        writer.Write(bytes);
                    }
                }

                using (var inputStream = File.Open(path, FileMode.Open))
                {
                    inputStream.CopyTo(outputStream);
                }

                // A GIF opens in the GIF viewer. Any other image that loads opens in the image
                // viewer. A read, write or load failure shows an alert.
                var gif = ExtendedImage.Load(outputStream) as ReadableWriteableGifImage;
                if (gif != null)
                {
                    AppConfig.Navigation.NavigateTo<GifResourcePR>(new GifResourcePR.NavigateArg
                    {
                        Data = outputStream,
                        ViewType = typeof(GifResourceVM)
                    });
                    return;
                }

                AppConfig.Navigation.NavigateTo<ImageResourcePR>(new ImageResourcePR.NavigateArg
                {
                    Data = outputStream,
                    ViewType = typeof(ImageResourceVM)
                });
            }
            catch (Exception e)
            {
                DisplayAlert("Unable to display the image.", e.Message);
            }
        }

        public override IAnswerData GetAnswer()
        {
            return this.Answer;
        }

        /// <summary>
        /// The capture control is shown.
        /// </summary>
        public bool CaptureImageVisible { get; set; }
        /// <summary>
        /// The file path, the binary flag and the image path all derive from BinaryPath, BinaryData
        /// and the view's dynamic content.
        /// </summary>
        public string FilePath { get => BinaryPath; }
        public bool HasBinary { get => BinaryData != null; }
        public string ImageFilePath { get => HasBinary ? BinaryPath : View?.DynamicImageContent; }
        public string FallbackImagePath { get => View?.DynamicImageContent; }
        public VVisualElement CaptureMap { get => View?.CaptureMap; }
        public DynamicSourceRequest DynamicMapSourceRequest { get => View?.DynamicMapSourceRequest; }

        /// <summary>
        /// The form's picture for the question: its source's path or address ("" when none).
        /// </summary>
        object UpdateDynamicMapSourceAsObject(DynamicSourceRequest request)
        {
            // A null request or a null source gives "", never null, so FetchDynamicImage can call
            // ToString and Trim safely.
            return request?.Source ?? "";
        }

        /// <summary>
        /// The question that last asked the shared imager for a picture: only it takes the one
        /// on its way.
        /// </summary>
        static SketchWidgetPR asking;

        void HandleImageCaptured(object sender, string path)
        {
            // A picture to be cropped becomes the answer once cropped; otherwise the ask ends here.
            if (asking != this || path != null && View != null && View.CropImage)
                return;
            asking = null;
            if (path != null && View != null)
                SetBinaryData(path);
        }

        void HandleImageCropped(object sender, string path)
        {
            if (asking != this)
                return;
            asking = null;
            // A null cropped path ends the ask without changing the answer.
            if (path != null)
                SetBinaryData(path);
        }

        void HandleCropping(object sender, bool cropping)
        {
            // Unlike the other two handlers, this one does not check asking, so every subscribed
            // sketch widget follows the cropping flag.
            IsWaitingForData = cropping;
        }

        /// <summary>
        /// The preview shows the answer's picture (an answer set goes through the form, which
        /// refreshes its widgets).
        /// </summary>
        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            // Raises change notifications for the image's Visible and Path, so its VisibleFn and
            // ImagePath are read again.
            View?.Image?.OnPropertyChanged("Visible");
            View?.Image?.OnPropertyChanged("Path");
        }

        public override void Release()
        {
            AppConfig.Navigation.Release(this);

            DependencyService.Get<IImager>().ImageCaptured -= HandleImageCaptured;
            DependencyService.Get<IImager>().ImageCropped -= HandleImageCropped;
            DependencyService.Get<IImager>().Cropping -= HandleCropping;
            // Clearing the static reference means later imager results are not routed to a
            // released widget.
            if (asking == this)
                asking = null;

            NotifyPropertyChangedUtility.RemovePropertyChangedHandlers(this);

            // Releases the capture map and the source request before the view, then sets View to
            // null.
            if (this.CaptureMap != null)
                this.CaptureMap.Release();

            if (this.DynamicMapSourceRequest != null)
                this.DynamicMapSourceRequest.Release();

            if (this.View != null)
                this.View.Release();

            this.View = null;
        }
    }
}
