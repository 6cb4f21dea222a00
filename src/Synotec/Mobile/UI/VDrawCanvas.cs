using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Synotec.Mobile.Utils;
using System.Reflection;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A Draw Canvas Widget.
    /// </summary>
    public class VDrawCanvas : VVisualElement
    {
        // Names SetNativeProperty and CallNative answer to.
        enum Properties { StrokeColor, DrawBgPath, Icon, Enabled, ColorChanged, DrawingUpdated }
        enum SupportedEvents { OnDrawingUpdated, OnColorChanged }
        enum DrawCanvasMethods { Add, Clear, SaveImage }

        // Properties

        bool _IsAnnotating = false;

        /// <summary>
        /// Gets or sets the state of annotation mode.
        /// </summary>
        /// <value>The is annotating.</value>
        public bool IsAnnotating 
        {
			// While released or without an attached DrawCanvas the getter returns the cached
			// field. Once a DrawCanvas is attached, it reads the native state instead.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _IsAnnotating;

    			return ((DrawCanvas)NativeElement).CurrentAnnotation != null;
			}
			// The setter never writes the cached field, so it only has an effect while a
			// DrawCanvas is attached and not released.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

    			// False commits the pending annotation rather than discarding it. CancelAnnotation
    			// is the way to drop it.
    			if( value )
    			{
        			((DrawCanvas)NativeElement).StartAnnotation(ImageOf(_Icon));
    			}
    			else
    			{
        			((DrawCanvas)NativeElement).CommitAnnotation();
    			}
			}
        }

        string _StrokeColor = "Black";

        /// <summary>
        /// Gets or sets the current stroke color.
        /// </summary>
        /// <value>The color of the stroke.</value>
        public string StrokeColor 
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _StrokeColor;

					return ((DrawCanvas)NativeElement).StrokeColor.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

				// Null is ignored, so the native color cannot be cleared through this property. A
				// value set before Attach is kept and reaches the canvas on Attach.
				if(value != null)
				{
					_StrokeColor = value;
					if (NativeElement is DrawCanvas)
    					((DrawCanvas)NativeElement).StrokeColor = ColorOf(value);
				}
			}
        }

        // Path for background prompt image
        string _DrawBgPath = null;

        /// <summary>
        /// Gets or sets path for background prompt image.
        /// </summary>
        /// <value>The draw bg path.</value>
        public string DrawBgPath 
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _DrawBgPath;

					return _DrawBgPath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

				if(value != null)
				{
					_DrawBgPath = value;
					if (NativeElement is DrawCanvas)
                		((DrawCanvas)NativeElement).DrawBackground = BrushOf(value);
				}
			}
        }

         Func<VDrawCanvas, string> _DrawBgPathFn;


        /// <summary>
        /// Gets or sets the function to be invoked to provide the background path.
        /// </summary>
        /// <value>The draw bg path fn.</value>
        public Func<VDrawCanvas, string> DrawBgPathFn
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _DrawBgPathFn;

				// While attached this returns a new delegate that reads the kept path, not the
				// function that was assigned. A reference comparison with the assigned function
				// therefore fails.
				return x=>_DrawBgPath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

				// The function runs once here and its result goes through DrawBgPath. It runs
				// again only in Detach.
				_DrawBgPathFn = value;
                if(_DrawBgPathFn != null)
                {
						DrawBgPath = _DrawBgPathFn(this);
				}
            }
        }

        string _Icon = null;

        /// <summary>
        /// Gets or sets the icon path for the provided drawing tools.
        /// </summary>
        /// <value>The icon.</value>
        public string Icon
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _Icon;

				return _Icon;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

				// The canvas has no icon of its own: the icon is kept here, and IsAnnotating
				// places it on the canvas as the annotation.
				_Icon = value;
			}
        }

         Func<VDrawCanvas, string> _IconFn;

        /// <summary>
        /// Gets or sets the function to be invoked to provide the icon path.
        /// </summary>
        /// <value>The icon path fn.</value>
        public Func<VDrawCanvas, string> IconFn
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _IconFn;

				return x=>_Icon;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

				_IconFn = value;
                if(_IconFn != null)
                {
						Icon = _IconFn(this);
				}
            }
        }

        bool _Enabled = true;

        /// <summary>
        /// Gets or sets a value indicating whether the user can interact with this instance.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
                     return _Enabled;

				return ((DrawCanvas)NativeElement).IsEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (IsReleased)
					return;

				 _Enabled = value;
                 if (NativeElement is DrawCanvas)
                     ((DrawCanvas)NativeElement).IsEnabled = _Enabled;
           }
        }

        Func<VDrawCanvas, bool> _EnabledFn;

        /// <summary>
        /// Gets or sets the function to retrieve the value of the enabled state of this instance.
        /// </summary>
        /// <value>The enabled fn.</value>
        public Func<VDrawCanvas, bool> EnabledFn 
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsReleased || !(NativeElement is DrawCanvas))
					return _EnabledFn;

				return x=>((DrawCanvas)NativeElement).IsEnabled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
				if (IsReleased)
					return;

				_EnabledFn = value;
				if( _EnabledFn != null )
				{
						// Evaluated once on assignment, like the other provider functions.
						Enabled = _EnabledFn(this);
				}
            }
        }

        /// <summary>
        /// Gets or sets called when the drawing is updated.
        /// </summary>
        /// <value>The drawing updated.</value>
        public Action<VDrawCanvas> DrawingUpdated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for DrawingUpdated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnDrawingUpdated()
        {
            if (DrawingUpdated != null) DrawingUpdated(this);
        }

        /// <summary>
        /// Gets or sets called when the color has selected/changed.
        /// </summary>
        /// <value>The color changed.</value>
        public Action<VDrawCanvas> ColorChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back invoked when the color has selected/changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnColorChanged(string color)
        {
            // The color argument is not handed on. Handlers read the new value from StrokeColor,
            // which the native handler sets before calling this.
            if (ColorChanged != null) ColorChanged(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VDrawCanvas()
        {
        }

        /// <summary>
        /// A colour name or "#AARRGGBB" text as a WPF colour.
        /// </summary>
        static System.Windows.Media.Color ColorOf(string color)
        {
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);
        }

        /// <summary>
        /// The picture at path as a background brush, read at once so the file is not kept open;
        /// no path gives no brush.
        /// </summary>
        static System.Windows.Media.Brush BrushOf(string path)
        {
            return path == null ? null : new System.Windows.Media.ImageBrush(Synotec.Win.UI.Converters.ResolveImage.Resolve(path));
        }

        /// <summary>
        /// The picture at path as an annotation to place on the canvas.
        /// </summary>
        static System.Windows.Controls.Image ImageOf(string path)
        {
            return new System.Windows.Controls.Image { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)) };
        }

        /// <summary>
        /// Gets the internal, native instance being wrapped.
        /// </summary>
        /// <returns>The native.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public new DrawCanvas ToNative()
        {
            return (DrawCanvas)NativeElement;
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Attach(FrameworkElement element)
        {
            // Creates native element
            NativeElement = element;

            if(!IsReleased)
            {
				var aEl = NativeElement as DrawCanvas;
      			if (aEl == null ) throw new Exception("'DrawCanvas' cannot be derived from referenced native element"); 

				aEl.StrokeColor = ColorOf(_StrokeColor);
				// The fields are used here because NativeElement is already assigned, so the
				// properties would read back from the native element.
				if (_DrawBgPath != null)
					aEl.DrawBackground = BrushOf(_DrawBgPath);
				// Enabled if either source says so. With _Enabled false and a function returning
				// true, the canvas is enabled. With the default _Enabled true, the function cannot
				// disable it.
				aEl.IsEnabled = _Enabled || (_EnabledFn != null && _EnabledFn(this));

                // Registers local events to handlers
                aEl.DrawUpdate += OnDrawingUpdated;
                aEl.StrokeColorChanged += OnColorChanged;

                // Raised after the handlers are registered, so listeners to the attach
                // notification already receive drawing and color events.
                RaiseAttached(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnDrawingUpdated(object sender, EventArgs args)
        {
           // A true result skips both the callback and ExitAvoidLoopCall. Exit is called only on
           // the path that entered.
           if (AvoidLoopCall("OnDrawingUpdated")) return;
           OnDrawingUpdated();
           ExitAvoidLoopCall("OnDrawingUpdated");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnColorChanged(object sender, ColorChangedEventArgs args)
        {
           if (AvoidLoopCall("OnColorChanged")) return;
           // Stored before the callback so ColorChanged handlers see the new color through
           // StrokeColor.
           StrokeColor = args.Color.ToString();
           OnColorChanged(StrokeColor);
           ExitAvoidLoopCall("OnColorChanged");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CallNative(object[] parameters, [CallerMemberName] string methodName = "")
        {
            if (!IsReleased && NativeElement != null)
            {
                Type type = typeof(DrawCanvas);

                // The first four characters of the caller's name are dropped before matching
                // SupportedEvents. For example, a caller named "CallOnColorChanged" maps to
                // OnColorChanged. The length check keeps Substring in range.
                if (methodName.Length > 4 && Enum.TryParse(methodName.Substring(4), out SupportedEvents eve))
                {
                    switch (eve)
                    {
                        case SupportedEvents.OnDrawingUpdated:
                            // Resolved by reflection at call time, so a renamed native method only
                            // shows up as a failure at run time.
                            MethodInfo onDrawingUpdated = type.GetMethod("OnDrawingUpdated");
                            onDrawingUpdated.Invoke(NativeElement, null);
                            return true;
                        case SupportedEvents.OnColorChanged:
                            MethodInfo onColorChanged = type.GetMethod("OnColorChanged");
                            onColorChanged.Invoke(NativeElement, null);
                            return true;
                    }
                }

                // Names that are not events fall through to the command table. Unknown names
                // return false.
                if (Enum.TryParse(methodName, out DrawCanvasMethods method))
                {
                    switch (method)
                    {
                        // Add places the icon; SaveImage takes the target path as its first
                        // parameter.
                        case DrawCanvasMethods.Add:
                            ((DrawCanvas)NativeElement).StartAnnotation(ImageOf(_Icon));
                            return true;
                        case DrawCanvasMethods.Clear:
                            ((DrawCanvas)NativeElement).ClearCanvas();
                            return true;
                        case DrawCanvasMethods.SaveImage:
                            ((DrawCanvas)NativeElement).SaveImage((string)parameters[0]);
                            return true;
                    }
                }
            }
            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool SetNativeProperty([CallerMemberName] string propertyName = "")
        {
            if(!IsReleased && NativeElement is DrawCanvas aEl)
            {
                if (Enum.TryParse(propertyName, out Properties aProperty))
                {
                    switch (aProperty)
                    {
                        case Properties.StrokeColor:
                            // True is returned even when nothing is pushed, so a null value still
                            // counts as handled.
                            if (StrokeColor != null && !AvoidLoopCall(propertyName))
                            {
                                aEl.StrokeColor = ColorOf(StrokeColor);
                                ExitAvoidLoopCall(propertyName);
                            }
                            return true;
                        case Properties.DrawBgPath:
                            if (DrawBgPath != null && !AvoidLoopCall(propertyName))
                            {
                                aEl.DrawBackground = BrushOf(DrawBgPath);
                                ExitAvoidLoopCall(propertyName);
                            }
                            return true;
                        case Properties.Icon:
                            // Kept on this side (see Icon); nothing to push.
                            return true;
                        case Properties.Enabled:
                            if (!AvoidLoopCall(propertyName))
                            {
                                aEl.IsEnabled = Enabled || (EnabledFn != null && EnabledFn(this));
                                ExitAvoidLoopCall(propertyName);
                            }
                            return true;
                        case Properties.ColorChanged:
                            if (ColorChanged != null && !AvoidLoopCall(propertyName))
                            {
                                aEl.StrokeColorChanged += this.OnColorChanged;
                                ExitAvoidLoopCall(propertyName);
                            }
                            return true;
                        case Properties.DrawingUpdated:
                            if (DrawingUpdated != null && !AvoidLoopCall(propertyName))
                            {
                                aEl.DrawUpdate += this.OnDrawingUpdated;
                                ExitAvoidLoopCall(propertyName); 
                            }
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Releases this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Detach()
        {
            if(!IsReleased)
            {
                var aElement = NativeElement as DrawCanvas;
                if (aElement != null)
                {
                    // Provider functions are evaluated again on detach. Unlike the setters, this
                    // also writes a null result to the native element.
                    _Icon = _IconFn == null ? _Icon : _IconFn(this);
                    aElement.DrawBackground = BrushOf(_DrawBgPathFn == null ? _DrawBgPath : _DrawBgPathFn(this));

                    if (StrokeColor != null)
                    {
                        aElement.StrokeColor = ColorOf(StrokeColor);
                    }

                    // Removes local event handlers
                    aElement.DrawUpdate -= this.OnDrawingUpdated;
                    // Mirrors the subscriptions made in Attach. NativeElement itself stays
                    // assigned.
                    aElement.StrokeColorChanged -= this.OnColorChanged;

                    // Raised only when a DrawCanvas was attached. A detach without one is silent.
                    RaiseDetached();
                }
            }
        }

        /// <summary>
        /// Open a color picker.
        /// </summary>
        /// <param name="title">Title of color picker window.</param>
        /// <param name="selectedColor">Currently selected color.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PickColor(string title, string selectedColor)
        {
            if (!IsReleased && NativeElement is DrawCanvas)
            {
                ((DrawCanvas)NativeElement).PickColor(title, ColorOf(selectedColor));
            }
        }

        /// <summary>
        /// Clear annotation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Does nothing while released or not attached, like the other command methods.
            if (!IsReleased && NativeElement is DrawCanvas)
            {
                ((DrawCanvas)NativeElement).ClearCanvas();
            }
        }

        /// <summary>
        /// Adds an image to annotations.
        /// </summary>
        /// <param name="anno">Annotation image to be added.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAnnotationImage(VImage anno)
        {
            if (!IsReleased && NativeElement is DrawCanvas)
            {
                ((DrawCanvas)NativeElement).StartAnnotation(new System.Windows.Controls.Image { Source = anno.ToBitmap() });
            }
        }

        /// <summary>
        /// Adds a label to annotations.
        /// </summary>
        /// <param name="text">Annotation text to be added.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAnnotationText(VLabel text)
        {
            if (!IsReleased && NativeElement is DrawCanvas)
            {
                ((DrawCanvas)NativeElement).StartAnnotation(new System.Windows.Controls.TextBlock { Text = text.Text });
            }
        }

        /// <summary>
        /// Commits the annotation to the background image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CommitAnnotation()
        {
            if (!IsReleased && NativeElement is DrawCanvas)
            {
                ((DrawCanvas)NativeElement).CommitAnnotation();
            }
        }

        /// <summary>
        /// Cancels the current annotation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelAnnotation()
        {
            if (!IsReleased && NativeElement is DrawCanvas)
            {
                ((DrawCanvas)NativeElement).CancelAnnotation();
            }
        }

        /// <summary>
        /// Saves the current annotation to a file.
        /// </summary>
        /// <param name="toPath">Path to save the image to.</param>
        /// <param name="fromPath">Path to load base image from.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveImage(string toPath, string fromPath = null)
        {
            if (!IsReleased && NativeElement is DrawCanvas)
            {
               ((DrawCanvas)NativeElement).SaveImage(toPath, fromPath);
            }
        }
    }
}
