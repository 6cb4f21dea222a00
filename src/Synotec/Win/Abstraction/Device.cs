/*
 * Describes the desktop machine to shared code, mostly with fixed answers: the OS is Windows, and
 * it counts as an online tablet in landscape with an SD card. The image, NFC, sound and icon-cache
 * calls do nothing. Screen size is whatever SetDisplayInfo last gave, and version and hardware
 * text are whatever was set. Notifications are windows built on the UI thread through
 * AppConfig.Context and placed at the work area's bottom right, while polling runs through a
 * single manager made on the first restart.
 */
using System;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Common;
using System.Windows;

namespace Synotec.Win.Abstraction
{
    public class Device : DeviceBase
    {
        Synotec.Mobile.Abstraction.NotificationManager _notificationManager;
        int _screenHeight = 0;
        int _screenWidth = 0;
        string _loadedResources = null;
        string _version = null;
        bool _toHaveSDCard = false;

        /// <summary>
        /// WPF sizes are doubles and the casts cut off the fraction, so 1366.7 by 768.2 becomes
        /// 1366 by 768.
        /// </summary>
        public void SetDisplayInfo(Size newSize)
        {
            _screenHeight = (int)newSize.Height;
            _screenWidth = (int)newSize.Width;
        }

        /// <summary>
        /// Zero until SetDisplayInfo runs; the setter discards its value, so only SetDisplayInfo
        /// changes the size.
        /// </summary>
        public override int ScreenHeight
        {
            get
            {
                return _screenHeight;
            }
            protected set { }
        }

        public override int ScreenWidth
        {
            get
            
            {
                return _screenWidth;
            }
            protected set { }
        }

        /// <summary>
        /// Null until assigned through the protected setter.
        /// </summary>
        public override string AppBuildVersion
        {
            get
            {
                return _version;
            }

            protected set { _version = value;}
        }

        public override bool HasSDCard
        {
            get { return true; }
        }

        public override string Hardware
        {
            get
            {
                return _loadedResources;
            }
            protected set { _loadedResources = value; }
        }

        public override DeviceOS OS
        {
            get { return DeviceOS.Windows; }
        }

        public override string OSVersion
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public override bool HasInternetConn(IContext context)
        {
            return true;
        }

        public override void RestartNotificationPolling()
        {
            // One manager, polling at the settings' frequency.
            if (_notificationManager == null)
                _notificationManager = new Synotec.Mobile.Abstraction.NotificationManager(AppConfig.Settings.NotifyPollFrequency);
            // Polling is restarted on every call, whether the manager was just made or already
            // existed.
            _notificationManager.RestartPolling();
        }

        public override void ShowNotification(
            string title,
            string body,
            bool playSound = false,
            string url = null,
            int expirySecs = 5)
        {
            // A WPF window has to be made on the UI thread, so it is queued there and
            // ShowNotification returns before the window appears.
            AppConfig.Context.QueueOnUiThread(() =>
            {
                MyNotificationManager.WndNotification win = new MyNotificationManager.WndNotification();
                win.Title = title;
                win.Body = body;

                // A url that isn't an absolute address makes new Uri throw inside the queued
                // action.
                if (url != null)
                    win.ImageUri = new Uri(url);

                // Places the window at the work area's bottom right: a 1920-wide area and a
                // 300-wide window give Left 1620, and a bottom of 1040 with a 120-high window
                // gives Top 920.
                win.Left = SystemParameters.WorkArea.Width - win.Width;
                win.Top = SystemParameters.WorkArea.Bottom - win.Height;
                win.Show();
            });
        }

        public override Guid GetDeviceId()
        {
            // The signed-in user's device id; none before sign-in.
            return AppConfig.User?.DeviceIdPlain ?? Guid.Empty;
        }

        /// <summary>
        /// IsTablet and IsLandscape are fixed at true; their setters ignore the value.
        /// </summary>
        public override bool IsTablet
        {
            get
            {
                return true;
            }
            protected set
            {
            }
        }

        public override bool IsLandscape
        {
            get
            {
                return true;
            }
            protected set
            {
            }
        }

        public override void ResizeImageFile(string filePath, int maxSize)
        {
        }

        public override void CopyToGallery(IContext context, string filePath)
        {
        }

        /// <summary>
        /// NFC reads and writes do nothing, so onTimeout is not invoked, and TryCancelNFC still
        /// reports true.
        /// </summary>
        public override void ReadNFC(
            IContext context,
            string mimeType,
            Action onTimeout,
            int timeoutSeconds)
        {
        }

        public override void WriteNFC(
            IContext context,
            string mimeType,
            string value,
            bool lockOnWrite,
            Action onTimeout,
            int timeoutSeconds)
        {
        }

        public override bool TryCancelNFC()
        {
            return true;
        }

        /// <summary>
        /// No password is stored: reads give null and writes are dropped.
        /// </summary>
        public override string SavedPassword
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        protected override bool OnEnsurePns()
        {
            return true;
        }

        public override void RemoveFromIconCache(string iconName)
        {
        }

        public override void PurgeIconCache()
        {
            //Do nothing
        }

        public override void PlaySound(string filePath)
        {
        }

        /// <summary>
        /// Callers receive null, not a watermarker.
        /// </summary>
        public override ImageWatermarker GetWatermarker()
        {
            return null;
        }
    }
}
