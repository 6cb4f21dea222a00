using System;
using System.Collections.Generic;
using System.IO;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Mobile
{
    /// <summary>
    /// Gets a picture from the camera or the picture library, and lets the user crop (draw over)
    /// it: each step's file is announced by an event.
    /// </summary>
    public interface IImager
    {
        event EventHandler<string> ImageCaptured;
        event EventHandler<string> ImageCropped;
        event EventHandler<bool> Cropping;

        void PromptImage(bool useCamera, bool crop);
    }

    /// <summary>
    /// Asks the user to pick one of several actions.
    /// </summary>
    public interface IAlertService
    {
        void ShowActionSheet(string title, string cancel, string destruction, Action<string> chosen, params string[] buttons);
    }

    /// <summary>
    /// The program's platform services by interface: the desktop's own.
    /// (Xamarin.Forms' DependencyService needs Forms.Init, which the WPF program never runs.)
    /// </summary>
    public static class DependencyService
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>
        {
            { typeof(IImager), new Imager() },
            { typeof(IAlertService), new AlertService() },
        };

        public static T Get<T>() where T : class
        {
            return _services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }
    }

    /// <summary>
    /// The desktop's action sheet: a dialog with one option per button, and cancel.
    /// </summary>
    public class AlertService : IAlertService
    {
        public void ShowActionSheet(string title, string cancel, string destruction, Action<string> chosen, params string[] buttons)
        {
            var options = new List<KeyValuePair<string, Action>>();
            foreach (var button in buttons)
            {
                var value = button;
                options.Add(new KeyValuePair<string, Action>(value, () => chosen(value)));
            }
            if (destruction != null)
                options.Add(new KeyValuePair<string, Action>(destruction, () => chosen(destruction)));
            options.Add(new KeyValuePair<string, Action>(cancel, () => chosen(cancel)));
            AppConfig.Navigation.ShowDialog(title, options, 0, true);
        }
    }

    /// <summary>
    /// The desktop's imager: the photo screen (camera) or a picked picture; cropping draws over
    /// the picture on the sketch screen.
    /// </summary>
    public class Imager : IImager
    {
        public event EventHandler<string> ImageCaptured;
        public event EventHandler<string> ImageCropped;
        public event EventHandler<bool> Cropping;

        public void PromptImage(bool useCamera, bool crop)
        {
            var target = new ImageTarget(path =>
            {
                ImageCaptured?.Invoke(this, path);
                if (!crop || path == null)
                    return;
                Cropping?.Invoke(this, true);
                var cropTarget = new ImageTarget(cropped =>
                {
                    Cropping?.Invoke(this, false);
                    ImageCropped?.Invoke(this, cropped);
                }, path);
                AppConfig.Navigation.Navigate(AppView.SketchCapture, new object[] { cropTarget });
            }, null);
            AppConfig.Navigation.Navigate(useCamera ? AppView.ExtImageCapture : AppView.ExtImageSelect, new object[] { target });
        }

        /// <summary>
        /// Takes a capture screen's picture (and gives the one to draw over).
        /// </summary>
        class ImageTarget : IBinaryWidgetPR
        {
            readonly Action<string> _taken;
            readonly string _original;

            public ImageTarget(Action<string> taken, string original)
            {
                _taken = taken;
                _original = original;
            }

            public Synotec.Mobile.Presenters.FormPR Parent => null;
            public bool IsWaitingForData { get; set; } = true;
            public string BinaryData => Path.GetFileName(_original);
            public string BinaryPath => _original;
            public string BackgroundBinaryPath => null;
            public byte[] _OriginalData => _original != null && File.Exists(_original) ? File.ReadAllBytes(_original) : null;
            public string GetTitle() => "";
            public void UpdateImg(string path, string ext) => SetBinaryData(path);

            public void SetBinaryData(string result)
            {
                IsWaitingForData = false;
                _taken(string.IsNullOrEmpty(result) || !File.Exists(result) ? null : result);
            }
        }
    }
}
