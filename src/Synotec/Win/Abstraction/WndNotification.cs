using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Synotec.Win.Abstraction.MyNotificationManager
{
    /// <summary>
    /// The desktop notification Device.ShowNotification shows: a small window with a title, the
    /// body text and an optional image, closing itself after a few seconds or on a click.
    /// </summary>
    public class WndNotification : Window
    {
        private readonly TextBlock _body = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
        private readonly Image _image = new Image { MaxHeight = 48, MaxWidth = 48, Margin = new Thickness(8) };

        public WndNotification()
        {
            Width = 320;
            Height = 100;
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            Topmost = true;
            var panel = new DockPanel();
            DockPanel.SetDock(_image, Dock.Left);
            panel.Children.Add(_image);
            panel.Children.Add(_body);
            Content = panel;
            MouseLeftButtonUp += (s, e) => Close();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (s, e) => { timer.Stop(); Close(); };
            Loaded += (s, e) => timer.Start();
        }

        public string Body
        {
            get { return _body.Text; }
            set { _body.Text = value; }
        }

        public Uri ImageUri
        {
            set { _image.Source = value == null ? null : new BitmapImage(value); }
        }
    }
}
