/*
 * Presents a form section's header: its orientation, title, a picture and a divider. The picture
 * lives in the answer's BinaryValue. Reading ImageVisible can create that answer from the dynamic
 * source or the icon, and the image's PathFn reads it from there. During initialisation, colour
 * property keys get the view's prefix and, under a data element, state properties are applied.
 * ResetDynamicImageTimer sets a one-shot timer that calls the base UpdateUI and restarts after a
 * successful update. Tapping the picture loads the cached file and opens it in a GIF or an image
 * viewer.
 */
using System;
using System.IO;
using System.Timers;
using Synotec.Common;
using Synotec.Mobile.UI;
using ImageTools;
using ImageTools.IO.Gif;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using ServiceStack.Text;
using NLog;
using Synotec.Mobile.Utility;
using ServiceStack;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class SectionWidgetPR : FormWidgetPresenter<SectionVWidget>
    {
        protected override void InitialiseView()
        {
            // The section's header: its title, its picture (the group's "image" property, or one the
            // form sets through "dynamic-image") and a divider under it.
            View = new SectionVWidget { OrientationType = Element.LayoutHorizontal(false) ? OrientationTypes.Horizontal : OrientationTypes.Vertical };
            View.DynamicImageContent = Element.FormElement?.GetProperty("image");
            var dynamicImage = Element.FormElement?.GetProperty("dynamic-image");
            // A source request exists only when "dynamic-image" is non-empty. ImageUriString and
            // FetchDynamicImage read it.
            if (!string.IsNullOrEmpty(dynamicImage))
                View.DynamicMapSourceRequest = new DynamicSourceRequest(dynamicImage);
            base.InitialiseView();
            // PathFn returns the answer's value only while ImageVisible is true. Reading
            // ImageVisible may create that answer first.
            View.Image = new VImage { Tapped = ImageTapped, PathFn = v => ImageVisible ? Answer?.BinaryValue : null, VisibleFn = v => ImageVisible };
            View.Divider = new VDivider();
            View.Children.Add(View.Image);
            View.Children.Add(View.Divider);
            // The image starts visible only if the view already has binary content.
            View.ImageVisible = View.HasBinary;

            View.UpdateUiCmd = UpdateUiCmd;

            // Icon visibility comes from the form manager's verdict on the view's icon map.
            View.IconVisible = this.FormStateManager.FormManager.IsVisible(View.IconMap);

            // This is done as it's possible that a section with the same ID may exists on multiple tabs so we need to prefix the value
            // with the tab ID.
            if (View.PropertyMaps != null)
            {
                foreach (var map in View.PropertyMaps)
                {
                    // Only "color" is handled, in any letter case. The prefix is joined with no
                    // separator: prefix "T1" and key "C" give "T1C". The request is read, changed
                    // and assigned back, which keeps the change even when it is a value type.
                    switch (map.ExternalPropertyName.ToLower())
                    {
                        case "color":
                            var value = map.ExternalPropertyValueRequest;
                            value.Key = View.Prefix + value.Key;

                            map.ExternalPropertyValueRequest = value;
                            break;
                    }
                }
            }

            // The "is" test is false for null, so it alone decides. The widget's icon map and
            // property maps are then set from the parent data element.
            if (Parent != null && Parent is Data.DataElement)
            {
                // Set state properties based on a related data item.
                FormWidgetUtility.ApplyWidgetStateProperties(this.FormStateManager.DataManager,
                    this.FormStateManager.FormManager.CurrentFormRuntime, this.Parent as Data.DataElement,
                    this.View.IconMap, this.View.PropertyMaps);
            }
        }

        public override void Initialise()
        {
            base.Initialise();
        }

        DateTime? lastRefresh = null;
        private Timer dynamicImageTimer = null;

        /// <summary>
        /// The view gives the interval in seconds, but the timer takes milliseconds: 5 becomes
        /// 5000.
        /// </summary>
        public void ResetDynamicImageTimer()
        {
            // Stopping first makes each reset restart the countdown instead of leaving an earlier
            // tick pending.
            this.dynamicImageTimer?.Stop();

            // The first reset makes the timer. It fires once; each tick restarts it after a
            // successful update.
            if (dynamicImageTimer == null)
            {
                dynamicImageTimer = new Timer { AutoReset = false };
                dynamicImageTimer.Elapsed += UpdateDynamicImageTimer;
            }

            if (dynamicImageTimer != null)
            {
                // Worked value: an interval of 2 becomes 2000.
                this.dynamicImageTimer.Interval = this.View.DynamicImageInterval * 1000;
                this.dynamicImageTimer.Start();
            }
        }

        /// <summary>
        /// With no SynchronizingObject, System.Timers.Timer raises Elapsed on a thread-pool thread.
        /// An invalid or hidden widget skips the tick, and the timer stays stopped until
        /// ResetDynamicImageTimer or UpdateUI starts it.
        /// </summary>
        void UpdateDynamicImageTimer(object sender, ElapsedEventArgs e)
        {
            if (!IsValid || !IsVisible)
                return;

            this.dynamicImageTimer?.Stop();
            // Restarts only when the base UpdateUI returns true. After a false result the timer
            // stays stopped.
            if (base.UpdateUI())
            {
                this.dynamicImageTimer.Start();
            }
        }

        public string Icon
        {
            get { return this.View.DynamicImageContent; }
            set { this.View.DynamicImageContent = value; }
        }

        /// <summary>
        /// Reading this property also writes the source into the request's Result, through
        /// UpdateDynamicMapSourceAsObject.
        /// </summary>
        private string ImageUriString
        {
            get
            {
                var query = this.View.DynamicMapSourceRequest;
                return query != null ? UpdateDynamicMapSourceAsObject(query) : null;
            }
            set { this.View.SourceAsObject = value; }
        }

        public bool IsDynamicImage
        {
            get { return this.View != null && this.View.HasDynamicImageValue; }
        }

        protected override bool DisplayHorizontal
        {
            // A section with a picture is laid out horizontally whatever its orientation.
            get { return (this.View.OrientationType == OrientationTypes.Horizontal || this.View.HasBinary); }
        }

        public bool ImageVisible
        {
            get
            {
                // A getter with a side effect. When the image should show, no answer exists and
                // the view has binary content, it creates the answer from the dynamic source's
                // address, or from the icon when the image is not dynamic.
                if (this.View.ImageVisible && this.Answer == null && this.View.HasBinary)
                {
                    this.Answer = new AnswerData()
                    {
                        BinaryValue = this.IsDynamicImage ? ImageUriString : Icon
                    };
                }

                // Visible needs both content (an answer's binary or a dynamic image) and the
                // view's own visibility flag.
                return ((this.HasBinary || this.View.HasDynamicImage) && this.View.ImageVisible);
            }
        }

        private string ImageFileString
        {
            get { return this.View.DynamicMapSourceRequest.Result; }
            set { this.View.DynamicMapSourceRequest.Result = value; }
        }

        public Uri ImageUri
        {
            get { return this.HasBinary ? new Uri(this.ImageFilePath) : null; }
        }

        public string ImageFilePath
        {
            get
            {
                // The cache directory and the file name are joined by plain concatenation, with no
                // separator added: "/cache/" and "a.png" give "/cache/a.png".
                return (this.HasBinary && this.BinaryEntry != null && (!string.IsNullOrEmpty(this.BinaryEntry.File))
                    ? this.FormStateManager.Client.CurrentAppCacheDirPath + this.BinaryEntry.File
                    : null);
            }
        }

        public string BinaryPath
        {
            get { return this.FormStateManager.Client.CurrentAppWorkSpaceDirPath; }
            // The setter ignores its value. The path always comes from the client's workspace
            // directory.
            set { ; }
        }

        public void UpdateUI()
        {
            if (!IsValid || !IsVisible)
                return;

            // This is the reverse of the timer tick: here the timer restarts when the base update
            // returns false.
            if (!base.UpdateUI())
                this.dynamicImageTimer?.Start();
        }

        public void FetchDynamicImage()
        {
            var restQuery = this.View.DynamicMapSourceRequest;
            var value = UpdateDynamicMapSourceAsObject(restQuery);

            // Tells bindings that every property derived from the picture or the caption may have
            // changed, then records the refresh time.
            NotifyPropertyChanged("ImageUriString");
            NotifyPropertyChanged("ImageUri");
            NotifyPropertyChanged("IsDynamicImage");
            NotifyPropertyChanged("ImageVisible");
            NotifyPropertyChanged("DisplayHorizontal");
            NotifyPropertyChanged("HasCaption");
            NotifyPropertyChanged("Caption");

            this.lastRefresh = DateTime.Now;
        }

        public void ImageTapped(object parameter)
        {
            if (IsInDesignMode)
                return;

            // No cached file means there is nothing to open.
            if (string.IsNullOrWhiteSpace(this.ImageFilePath))
                return;

            var outputStream = new MemoryStream();

            try
            {
                // The file is copied into memory, so the viewer gets a stream independent of the
                // file.
                using (var inputStream = File.Open(this.ImageFilePath, FileMode.Open))
                {
                    inputStream.CopyTo(outputStream);
                }

                var gif =
                    ExtendedImage.Load(outputStream) as ReadableWriteableGifImage;

                // A GIF opens in the GIF viewer. Any other image that loads opens in the image
                // viewer. A load or read failure shows an alert with the exception message.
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

        /// <summary>
        /// Each read returns a new delegate that calls this class's UpdateUI, not the base one.
        /// </summary>
        public System.Action UpdateUiCmd { get => () => UpdateUI(); }

        /// <summary>
        /// The section's picture is its answer (a file name or an address).
        /// </summary>
        public bool HasBinary { get => !string.IsNullOrEmpty(Answer?.BinaryValue); }
        /// <summary>
        /// A new FileData is built on every read, from the widget's Reference and the answer's
        /// value.
        /// </summary>
        public FileData BinaryEntry { get => HasBinary ? new FileData(Reference) { Value = Answer.BinaryValue } : null; }
        public DynamicSourceRequest DynamicMapSourceRequest { get => View?.DynamicMapSourceRequest; }
        bool AnswerRequired { get => Element.IsRequired; }

        /// <summary>
        /// Fetches the form's picture for the section: its source's path or address.
        /// </summary>
        string UpdateDynamicMapSourceAsObject(DynamicSourceRequest request)
        {
            request.Result = request.Source;
            return request.Result;
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
        }

        public override IAnswerData GetAnswer()
        {
            return this.Answer;
        }

        public override void ClearAnswer()
        {
            // A required section refuses to be cleared and warns the user, except while the form
            // is loading.
            if (AnswerRequired && !FormStateManager.LoadInProgress)
            {
                DisplayAlert("Warning", "Unable to clear an answer on an answer required section.");
                return;
            }

            this.Answer = null;
        }

        public override void Release()
        {
            // Release order: navigation, property-changed handlers, dynamic source request, then
            // the view. After this, View is null, so members that read View must not be used.
            AppConfig.Navigation.Release(this);

            NotifyPropertyChangedUtility.RemovePropertyChangedHandlers(this);

            if (this.DynamicMapSourceRequest != null)
                this.DynamicMapSourceRequest.Release();

            if (this.View != null)
                this.View.Release();

            this.View = null;
        }
    }
}
