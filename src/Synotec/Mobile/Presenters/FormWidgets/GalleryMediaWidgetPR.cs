using System.IO;
using Synotec.Common;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.UI;
using TorriTia.Core.Model;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presenter for a single image field (GalleryMediaVWidget): the photo is taken or picked
    /// through the image screens, kept in the entry's folder and shown, with where it was taken
    /// when the photo says.
    /// </summary>
    public class GalleryMediaWidgetPR : BinaryWidgetPR<GalleryMediaVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            View.CaptureBtn = new VButton { Text = AppStrings.Current?.CaptureImage, Tapped = CaptureTapped };
            View.ChooseBtn = new VButton { Text = AppStrings.Current?.ChooseImage, Tapped = ChooseTapped };
            View.Image = new VImage { Tapped = ImageTapped };
            View.InfoText = new VLabel();
            View.GeoText = new VLabel();
            View.Children.Add(View.CaptureBtn);
            View.Children.Add(View.ChooseBtn);
            View.Children.Add(View.Image);
            View.Children.Add(View.InfoText);
            View.Children.Add(View.GeoText);
            UpdateBinaryUI();
        }

        public bool ImageVisible => BinaryData != null && File.Exists(BinaryPath);

        protected override void UpdateBinaryUI()
        {
            base.UpdateBinaryUI();
            if (View?.Image == null)
                return;
            View.CaptureBtn.Visible = !IsReadOnly;
            View.ChooseBtn.Visible = !IsReadOnly;
            View.Image.Visible = ImageVisible;
            View.Image.Path = ImageVisible ? BinaryPath : null;
            View.InfoText.Text = ImageVisible ? BinaryData + " (" + (new FileInfo(BinaryPath).Length / 1024) + " KB)" : null;
            var geo = ImageVisible && AppConfig.Geo != null ? AppConfig.Geo.GetGpsDataFromImage(BinaryPath) : null;
            View.GeoText.Text = geo == null ? null : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000}", geo.Latitude, geo.Longitude);
        }

        public void CaptureTapped(object parameter)
        {
            Capture(AppView.ExtImageCapture);
        }

        /// <summary>
        /// A picked photo is copied: the original stays where it was.
        /// </summary>
        public void ChooseTapped(object parameter)
        {
            DeleteSourceFile = false;
            Capture(AppView.ExtImageSelect);
        }

        public void ImageTapped(object parameter)
        {
            if (ImageVisible)
                AppConfig.Navigation.Navigate(AppView.ImageDisplay, new object[] { BinaryPath });
        }

        public override void SetBinaryData(string result)
        {
            base.SetBinaryData(result);
            // The next capture's file is moved in again.
            DeleteSourceFile = true;
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            UpdateBinaryUI();
        }
    }
}
