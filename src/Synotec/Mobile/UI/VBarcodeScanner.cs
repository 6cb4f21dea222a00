using System;
using System.Runtime.CompilerServices;
using Synotec.Mobile.Utils;
using System.Collections.Generic;
using System.Linq;
using ZXing;
using Synotec.Win.UI.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A Barcode scanner Widget.
    /// </summary>
    public class VBarcodeScanner : VVisualElement
    {
        // Names CallNative answers to.
        enum SupportedEvents { OnBarCodeReceived, OnFailedScanAttempt }
        enum BarCodeMethodes { StartScanning, StopScanning }

        // Properties
        string _ScanResult;

        /// <summary>
        /// Last scanned barcode reult.
        /// </summary>
        public string ScanResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The scanner reports each result through its event; the cached field holds the
                // last one.
                if(IsReleased || !(NativeElement is BarcodeScanner))
                    return _ScanResult;

                return _ScanResult;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {
                // Values set while no scanner is attached are dropped. The cached field keeps the
                // last value written while attached.
                if (IsReleased || !(NativeElement is BarcodeScanner))
                    return;

                _ScanResult = value;
            }
        }

        Exception _ScanError;

        /// <summary>
        /// Gets or sets the last exception in barcode scannning.
        /// </summary>
        /// <value>The scan error.</value>
        public Exception ScanError 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
               if(IsReleased || !(NativeElement is BarcodeScanner))
                    return _ScanError;

                return _ScanError;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (IsReleased || !(NativeElement is BarcodeScanner))
                    return;

                _ScanError = value; 
            }

        }

        List<BarcodeFormat> _SupportedFormats;
        // Handed to the native scanner when scanning starts; null leaves every format on.
        public List<BarcodeFormat> SupportedFormats
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(IsReleased || !(NativeElement is BarcodeScanner))
                    return _SupportedFormats;

                // Both branches return the local list.
                return _SupportedFormats;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assignments made before Attach or after release are discarded, so set this after
                // attaching.
                if (IsReleased || !(NativeElement is BarcodeScanner))
                    return;

                _SupportedFormats = value;
            }
        }

        /// <summary>
        /// Handed to the native scanner with SupportedFormats when scanning starts. As with
        /// SupportedFormats, set it after Attach.
        /// </summary>
        int[] _AllowedLengths;
       /// <summary>
       /// Gets or sets the allowed lengths of values to extract from barcode.
       /// </summary>
       /// <value>The allowed lengths.</value>
       public int[] AllowedLengths
       {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(IsReleased || !(NativeElement is BarcodeScanner))
                    return _AllowedLengths;

                return _AllowedLengths;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (IsReleased || !(NativeElement is BarcodeScanner))
                    return;

                _AllowedLengths = value;
            }
       }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VBarcodeScanner()
        {
        }

        /// <summary>
        /// Starts the scanning.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartScanning()
        {
            if (!IsReleased && NativeElement is BarcodeScanner)
            {
                ((BarcodeScanner)NativeElement).StartScanning(_SupportedFormats, _AllowedLengths);
            }
        }

        /// <summary>
        /// Stops the scanning.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopScanning()
        {
            if (!IsReleased && NativeElement is BarcodeScanner)
            {
                ((BarcodeScanner)NativeElement).StopScanning();
            }
        }

        /// <summary>
        /// Gets or sets called when the scan has occurred.
        /// </summary>
        /// <value>The scan occurred.</value>
        public Action<VBarcodeScanner> ScanOccurred
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for ScanOccurred Event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnScanOccurred(string result)
        {
            // The result argument is not handed on. Handlers read ScanResult from the widget
            // passed in.
            if (ScanOccurred != null) ScanOccurred(this);
        }

        /// <summary>
        /// Gets or sets called when an error has occurred.
        /// </summary>
        /// <value>The error occurred.</value>
        public Action<VBarcodeScanner> ErrorOccurred
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for ErrorOccurred Event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnErrorOccurred(Exception error)
        {
            // Handlers read the exception from ScanError. The argument is not passed on.
            if (ErrorOccurred != null) ErrorOccurred(this);
        }

        /// <summary>
        /// Gets the internal, native instance being wrapped.
        /// </summary>
        /// <returns>The native.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public new BarcodeScanner ToNative()
        {
          return (BarcodeScanner)NativeElement ;
        }

        /// <summary>
        /// Creates an instance of this element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Attach(System.Windows.FrameworkElement element)
        {
            // Creates native element
            NativeElement = element;

            if (!IsReleased)
            {
                var aEl = NativeElement as BarcodeScanner;
                if (aEl == null) throw new Exception("'BarcodeScanner' cannot be derived from referenced native element");

                // Registers local events to handlers
                aEl.ScanOccurred += OnBarCodeReceived;
                aEl.ErrorOccurred += OnFailedScanAttempt;
                // Raised after both handlers are registered, so scan events can reach this widget
                // from then on.
                RaiseAttached(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnBarCodeReceived(object sender, ZXing.Result e)
        {
            if (AvoidLoopCall("OnBarCodeReceived")) return;
            // Stored before the callback so ScanOccurred handlers find the text in ScanResult.
            ScanResult = e.Text;
            OnScanOccurred(ScanResult);
            ExitAvoidLoopCall("OnBarCodeReceived");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnFailedScanAttempt(object sender, Exception e)
        {
            if (AvoidLoopCall("OnFailedScanAttempt")) return;
            // Errors follow the same order: ScanError first, then the callback.
            ScanError = e;
            OnErrorOccurred(ScanError);
            ExitAvoidLoopCall("OnFailedScanAttempt");
        }

        /// <summary>
        /// Calls  a method of the native object by its name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CallNative(object[] parameters, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            if (!IsReleased && NativeElement != null)
            {
                System.Type type = typeof(BarcodeScanner);

                // Same prefix rule as the other widgets: four leading characters are dropped
                // before matching SupportedEvents.
                if (methodName.Length > 4 && Enum.TryParse(methodName.Substring(4), out SupportedEvents eve))
                {
                    switch (eve)
                    {
                        case SupportedEvents.OnBarCodeReceived:
                            // GetMethod matches the name case-sensitively at run time, so this
                            // string has to match the native method exactly.
                            System.Reflection.MethodInfo onBarcodeReceived = type.GetMethod("OnBarcodeReceived");
                            onBarcodeReceived.Invoke(NativeElement, null);
                            return true;
                        case SupportedEvents.OnFailedScanAttempt:
                            System.Reflection.MethodInfo onFailedScanAttempt = type.GetMethod("OnFailedScanAttempt");
                            onFailedScanAttempt.Invoke(NativeElement, null);
                            return true;
                    }
                }

                // Other names fall through to the scan commands. Unknown ones return false.
                if (Enum.TryParse(methodName, out BarCodeMethodes method))
                {
                    switch (method)
                    {
                        case BarCodeMethodes.StartScanning:
                            ((BarcodeScanner)NativeElement).StartScanning(_SupportedFormats, _AllowedLengths);
                            return true;
                        case BarCodeMethodes.StopScanning:
                            ((BarcodeScanner)NativeElement).StopScanning();
                            return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Detach()
        {
            if (!IsReleased)
            {
                var aElement = NativeElement as BarcodeScanner;
                if (aElement != null)
                {
                    // Removes local event handlers
                    aElement.ScanOccurred -= OnBarCodeReceived;
                    // Undoes both subscriptions made in Attach before announcing the detach.
                    aElement.ErrorOccurred -= OnFailedScanAttempt;

                    RaiseDetached();
                }
            }
        }


    }
}
