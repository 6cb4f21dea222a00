using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;

namespace Synotec.Mobile.Abstraction {
    /// <summary>
    /// Represents the minimal functionalit that a mobile device must provide and supports
    /// </summary>
    public abstract class DeviceBase {

        /// <summary>
        /// Holds value indicating of device is a tablet (screen wide)
        /// </summary>
        public abstract bool IsTablet { get; protected set; }

        /// <summary>
        /// Holds value indicating if the device is in a landscape orientation.
        /// </summary>
        public abstract bool IsLandscape { get; protected set; }

        /// <summary>
        /// Forces the use of a mouse-only interface. This is used only to provide communication from the Web client technology.
        /// </summary>
        /// <value><c>true</c> if [mouse only]; otherwise, <c>false</c>.</value>
        public bool MouseOnly { get; set; } = false;

        /// <summary>
        /// The device has a scanner of its own (a handheld's trigger); a desktop scans through
        /// the barcode screen.
        /// </summary>
        public virtual bool HasOwnBarcodeScanner { get => false; }

        /// <summary>
        /// Gets the height of the screen.
        /// </summary>
        /// <value>The height of the screen.</value>
        public abstract int ScreenHeight { get; protected set; }

        /// <summary>
        /// Gets the width of the screen.
        /// </summary>
        /// <value>The width of the screen.</value>
        public abstract int ScreenWidth { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance is wide.
        /// </summary>
        /// <value><c>true</c> if this instance is wide; otherwise, <c>false</c>.</value>
        public bool IsWide { get { return IsTablet || IsLandscape; } }

        /// <summary>
        /// Gets a value indicating whether this instance has SD card.
        /// </summary>		
        /// <value><c>true</c> if this instance has SD card; otherwise, <c>false</c>.</value>		
        public abstract bool HasSDCard { get; }

        /// <summary>		
        /// Gets the Device's operating system.		
        /// </summary>		
        /// <value>The os.</value>		
        public abstract DeviceOS OS { get; }

        /// <summary>		
        /// Gets the OS version name.		
        /// </summary>		
        /// <value>The os version.</value>		
        public abstract string OSVersion { get; }

        public abstract string Hardware { get; protected set; }

        #region "  Abstraction members  "

        /// <summary>		
        /// Indicates whether device has internet connection		
        /// </summary>		
        /// <param name="context"></param>		
        /// <returns>True if the device has internet connectino for a given connection.</returns>		
        public abstract bool HasInternetConn(IContext context);

        public abstract void ReadNFC(IContext context, string mimeType, Action onTimeout, int timeoutSeconds);

        public abstract void WriteNFC(IContext context, string mimeType, string value, bool lockOnWrite, Action onTimeout, int timeoutSeconds);

        public abstract bool TryCancelNFC();

        public abstract void RestartNotificationPolling();
        /// <summary>
        /// The notification expires after 5 seconds unless the caller passes another value.
        /// </summary>
        public abstract void ShowNotification(string title, string body, bool playSound = false, string url = null, int expirySecs = 5);

        public abstract void ResizeImageFile(string filePath, int maxSize);

        public abstract void CopyToGallery(IContext context, string filePath);

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <returns></returns>
        public abstract Guid GetDeviceId();

        private bool _nfcCapturedCalled;
        private Action<Dictionary<string,string>, bool> _nfcCaptured;


        /// <summary>
        /// Sets the action to taken when the NFC device captures data.
        /// </summary>
        public void SetNFCCaptured(Action<Dictionary<string, string>, bool> nfcCaptured)
        {
            // Resetting the flag here re-arms the capture, so each newly set handler can fire
            // once.
            _nfcCapturedCalled = false;
            _nfcCaptured = nfcCaptured;
        }

        /// <summary>
        /// Leaves the called flag as it is; only SetNFCCaptured re-arms delivery.
        /// </summary>
        public void ClearNFCCaptured()
        {
            _nfcCaptured = null;
        }

        public void RaiseNFCCaptured(Dictionary<string, string> value)
        {
            // The handler runs at most once per SetNFCCaptured, even if the reader reports several
            // reads, and the second argument is always false here.
            if(_nfcCaptured != null && _nfcCapturedCalled == false)
            {
                _nfcCapturedCalled = true;
                _nfcCaptured(value, false);
            }
        }

        protected abstract bool OnEnsurePns();

        /// <summary>
        /// Exceptions from the busy service are swallowed, so a failed busy-message update never
        /// interrupts the caller.
        /// </summary>
        public void TryUpdateBusyMessage(string message)
        {
            try
            {
                AppConfig.Navigation?.CurrentPresenter?.UpdateBusy(message);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Public entry point; platform subclasses supply the work in OnEnsurePns.
        /// </summary>
        public bool EnsurePns()
        {
            return OnEnsurePns();
        }

        #endregion

        public abstract string AppBuildVersion { get; protected set; }

        public abstract string SavedPassword { get; set; }

        public abstract void RemoveFromIconCache(string iconName);
        public abstract void PurgeIconCache();
        public abstract void PlaySound(string filePath);

        /// <summary>
        /// Each platform returns its own watermarker; the base holds only the shared settings.
        /// </summary>
        public abstract ImageWatermarker GetWatermarker();
    }
}
