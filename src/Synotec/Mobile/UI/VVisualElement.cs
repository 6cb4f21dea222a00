using Synotec.Mobile.UI.Objects;
using Synotec.Mobile.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Base for elements bound to a WPF FrameworkElement. _element is null until Attach, and is
    /// cleared again only by a Detach that finds a Panel parent.
    /// </summary>
    public abstract class VVisualElement : VElement
    {
        protected FrameworkElement _element = null;

        protected bool _Visible = true;

        /// <summary>
        /// <para>
        /// Determines whether this UI element aka 'VVisualElement'
        /// should appear in visual tree...
        /// </para>
        /// </summary>
        public bool Visible
        {
            // While VisibleFn is set it takes precedence and _Visible is ignored, although the
            // setter still stores and reports the new value.
            get
            {
                //check if Visibility is bound to
                //a function which modifies it dynamically...
                if (VisibleFn != null)
                    return VisibleFn(this);

                //or just return Visible property if it's
                //not bound to anything...
                return _Visible;
            }
            set
            {
                //set Visible to new value only if it changed...
                SetProperty(ref _Visible, value);
            }
        }



        /// <summary>
        /// Assigning VisibleFn goes through no SetProperty call, so it raises no property
        /// notification of its own.
        /// </summary>
        Func<VVisualElement, bool> _VisibleFn = null;

        /// <summary>
        /// <para>
        /// Binds visibility of this element to a function
        /// which should determine element visibility
        /// dynamically if necessary...
        /// </para>
        /// </summary>
        public Func<VVisualElement, bool> VisibleFn
        {
            get
            {
                return _VisibleFn;
            }
            set
            {
                _VisibleFn = value;
            }
        }



        protected string _BgColor = VLayout.Transparent;

        /// <summary>
        /// <para>
        /// Sets the background color of this element...
        /// </para>
        /// </summary>
        /// <remarks>
        /// <para>
        /// <see cref="VConstants"/> Color returns a string in the form of "#
        /// RRGGBBAA" where RR = color red as hex, GG = color green as hex,
        /// BB = color blue as hex and AA = alpha as hex...
        /// </para>
        /// </remarks>
        public string BgColor
        {
            // As with Visible, BgColorFn wins over the stored _BgColor whenever it is set.
            get
            {
                if (BgColorFn != null)
                    return BgColorFn(this);

                return _BgColor;
            }
            set
            {
                SetProperty(ref _BgColor, value);
            }
        }



        Func<VVisualElement, string> _BgColorFn = null;

        public Func<VVisualElement, string> BgColorFn
        {
            get
            {
                return _BgColorFn;
            }
            set
            {
                _BgColorFn = value;
            }
        }



        Action<VVisualElement> _Tapped = null;

        /// <summary>
        /// <para>
        /// Gets or sets the function which will execute when element
        /// is tapped...
        /// </para>
        /// </summary>
        public Action<VVisualElement> Tapped
        {
            get
            {
                return _Tapped;
            }

            set
            {
                _Tapped = value;
            }
        }

        /// <summary>
        /// Read only when Attach builds the throttler, so a change takes effect on the next Attach.
        /// Null falls back to the global timeout.
        /// </summary>
        int? _TappedThrottleTimeoutMsOverride = null;

        /// <summary>
        /// <para>
        /// Overrides global setting for TappedThrottleTimeoutMs...
        /// <see cref="AppConstants.TAPPED_THROTTLE_TIMEOUT_MS"/>
        /// </para>
        /// </summary>
        public int? TappedThrottleTimeoutMsOverride
        {
            get
            {
                return _TappedThrottleTimeoutMsOverride;
            }
            set
            {
                _TappedThrottleTimeoutMsOverride = value;
            }
        }

        private EventThrottler tappedThrottler;



        /// <summary>
        /// <para>
        /// Attaches this VVisualElement to a platform-specific UI element...
        /// </para>
        /// </summary>
        /// <param name="element">
        /// <para>
        /// A platform-specific UI element such as an InputView on Windows or 
        /// a UIView on iOS...
        /// </para>
        /// </param>
        public virtual void Attach(FrameworkElement element)
        {
            //create throttling wrapper for MainActionInput  
            //to prevent user from hitting button twice
            tappedThrottler = new EventThrottler(
                timeoutMs: _TappedThrottleTimeoutMsOverride == null ? AppConstants.TAPPED_THROTTLE_TIMEOUT_MS : (int)TappedThrottleTimeoutMsOverride,
                action: (e) =>
               {
                   // OnTapped is virtual, so subclass overrides are throttled as well. Tapped
                   // itself is read at tap time and may be replaced after Attach.
                   OnTapped();
               }
            );

            //input-owning element could exist and be attached
            //to some other visual control or not. if it is, do a clean 
            //detach first (attaching to the same control again keeps it)...
            if (_element != null && _element != element)
                Detach();

            //set internal-visible control to incomming one...
            _element = element;
            RaiseAttached(element);

            //set some of the default properties to get started...
            SetProperty(ref _BgColor, _BgColor, true);
            //a visibility set before attach shows now...
            _element.Visibility = Visible ? Visibility.Visible : Visibility.Collapsed;

            //if this element isn't a page, i.e. it is some child element...
            if (!(this is VPage))
            {
                //...assume we are in a grid, and that it is fine to 
                //use '*' width and height...
                _element.Width = Double.NaN;
                _element.Height = Double.NaN;
            }
        }



        /// <summary>
        /// Returns false while unattached, so callers can tell that nothing reached a native
        /// control.
        /// </summary>
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            if (_element == null)
                return false;

            //use Strategy pattern...binds all properties...
            switch (propertyName)
            {
                //handle layout-specific properties...
                case "Width":
                    // Zero maps to NaN, which WPF treats as Auto. For example, Width 0 lets the
                    // layout size the element, while Width 120 fixes it at 120 device-independent
                    // units.
                    _element.Width = Width == 0 ? Double.NaN : Width;
                    break;

                case "Height":
                    _element.Height = Height == 0 ? Double.NaN : Height;
                    break;

                case "Visible":
                    _element.Visibility = Visible ? Visibility.Visible : Visibility.Collapsed;
                    break;

                //delegate remaining properties to VElement's SetNativeProperty...
                default:
                    return base.SetNativeProperty(propertyName);
            }

            return true;
        }

        /// <summary>
        /// <para>
        /// Detaches itself from the platform-specific UI element 
        /// it's bound to by removing it altogether...
        /// </para>
        /// </summary>
        public override void Detach()
        {
            //if not attached, stop now...
            if (_element == null)
                return;

            //get a reference to a parent panel, whatever type it is...
            Panel parent = _element.Parent as Panel;

            // If the parent is not a Panel, or there is none, this returns early and _element
            // stays set and in the tree.
            if (parent == null)
                return;

            //remove element from it's parent panel...
            parent.Children.Remove(_element);

            //clear this's internal visible element property...
            //this automatically allows garbage collection to happen...
            _element = null;
            IsReleased = true;
            RaiseDetached();
        }



        /// <summary>
        /// The element leaves its native control for good.
        /// </summary>
        public virtual void Release() => Detach();

        /// <summary>
        /// A tap from the native control; taps closer together than the throttle timeout count
        /// once.
        /// </summary>
        public void FireTapped()
        {
            if (tappedThrottler == null)
                OnTapped();
            else
                tappedThrottler.Invoke(null);
        }

        public void FireReleased()
        {
            Released?.Invoke(this);
        }

        public void FireDoubleTapped()
        {
            DoubleTapped?.Invoke(this);
        }

        public Action<VVisualElement> Released { get; set; }

        public Action<VVisualElement> DoubleTapped { get; set; }

        protected FrameworkElement NativeElement
        {
            get { return _element; }
            set { _element = value; }
        }

        public FrameworkElement ToNative()
        {
            return _element;
        }

        /// <summary>
        /// True once Detach has dropped the native element.
        /// </summary>
        [IgnoreState]
        public bool IsReleased { get; protected set; }

        private readonly HashSet<string> _loopCalls = new HashSet<string>();

        /// <summary>
        /// True when key is already entered (a change coming back from the native side); otherwise
        /// enters it and returns false.
        /// </summary>
        protected bool AvoidLoopCall(string key)
        {
            lock (_loopCalls)
                return !_loopCalls.Add(key);
        }

        protected void ExitAvoidLoopCall(string key)
        {
            lock (_loopCalls)
                _loopCalls.Remove(key);
        }

        protected void RaiseAttached(FrameworkElement element)
        {
            IsAttached = true;
            IsReleased = false;
        }

        protected void RaiseDetached()
        {
            IsAttached = false;
        }

        protected object GetDataContext()
        {
            return _element?.DataContext;
        }

        int _Width;

        /// <summary>
        /// Width in device-independent units; 0 lets the layout size the element.
        /// </summary>
        public int Width
        {
            get { return _Width; }
            set { SetProperty(ref _Width, value); }
        }

        int _Height;

        public int Height
        {
            get { return _Height; }
            set { SetProperty(ref _Height, value); }
        }

        [IgnoreState]
        public string Name { get; set; }

        [IgnoreState]
        public VMargin Margin { get; set; } = new VMargin(0);

        [IgnoreState]
        public VMargin Padding { get; set; } = new VMargin(0);

        public VSizeType WidthType { get; set; } = VSizeType.Fill;

        public VSizeType HeightType { get; set; } = VSizeType.WrapVertical;

        /// <summary>
        /// Left and right margin together.
        /// </summary>
        public int HorizontalMargin
        {
            get { return Margin.Left; }
            set { Margin = new VMargin(Margin.Top, value, Margin.Bottom, value); }
        }

        /// <summary>
        /// Top and bottom margin together.
        /// </summary>
        public int VerticalMargin
        {
            get { return Margin.Top; }
            set { Margin = new VMargin(value, Margin.Right, value, Margin.Left); }
        }

        public VHorizontalAlign HorizontalAlign { get; set; } = VHorizontalAlign.Stretch;

        public VVerticalAlign VerticalAlign { get; set; } = VVerticalAlign.Stretch;

        /// <summary>
        /// Share of a horizontal layout's width, against the weights of the other children.
        /// </summary>
        public float HorizontalLayoutWeight { get; set; }

        public double ParentWidth
        {
            get { return (_element?.Parent as FrameworkElement)?.ActualWidth ?? 0; }
        }

        public double ParentHeight
        {
            get { return (_element?.Parent as FrameworkElement)?.ActualHeight ?? 0; }
        }

        /// <summary>
        /// <para>
        /// Invoked when element is tapped...
        /// </para>
        /// </summary>
        public virtual void OnTapped()
        {
            // A null Tapped makes a tap a no-op.
            Tapped?.Invoke(this);
        }
    }
}
