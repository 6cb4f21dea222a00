/*
 * Wraps a templated ink surface for touch sketching: OnApplyTemplate looks up a grid, an InkCanvas
 * and a colour picker from the template and wires their events. StrokeColor and Enabled reach the
 * ink canvas through UpdateCanvas. While enabled, touch down and up raise DrawStarting and
 * DrawCompleted, and each collected stroke sets DrawOccurred. An annotation element can be laid
 * over the canvas with a dashed frame that touch, Ctrl+wheel or the numpad moves, scales and
 * rotates. CommitAnnotation bakes it with those transforms into the canvas background, and
 * CancelAnnotation drops it. A one-second one-shot timer, started on template application and on
 * clearing, sets ClearOccurred, and both flags raise DrawUpdate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Windows.Ink;
using System.IO;
using System.Windows.Shapes;
using Synotec.Win.Utils;
using System.Timers;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// The template must name parts mainGrid, drawCanvas and colorPicker; ClearCanvas, the
    /// annotation methods, SaveImage and PickColor use those parts directly, so call them only
    /// after OnApplyTemplate has run.
    /// </summary>
    public class DrawCanvas : Control
    {
        /// <summary>
        /// Raised only when a colour is chosen in the picker, not when StrokeColor is set directly.
        /// </summary>
        public event ColorChangedEventHandler StrokeColorChanged;

        /// <summary>
        /// Raised with null arguments on every assignment to DrawOccurred or ClearOccurred, even
        /// when the value does not change.
        /// </summary>
        public event EventHandler DrawUpdate;

        /// <summary>
        /// Raised from the inner ink canvas's TouchDown while Enabled, passing the original touch
        /// arguments; mouse input does not raise it.
        /// </summary>
        public event EventHandler<TouchEventArgs> DrawStarting;

        public event EventHandler<TouchEventArgs> DrawCompleted;

        public static readonly DependencyProperty StrokeColorProperty;
        public static readonly DependencyProperty DrawBackgroundProperty;
        public static readonly DependencyProperty EnabledProperty;

        static DrawCanvas()
        {
            // A change reaches the ink canvas's default drawing attributes, so it colours strokes
            // drawn afterwards; strokes already collected keep their own colour.
            StrokeColorProperty = DependencyProperty.Register("StrokeColor", typeof(Color), typeof(DrawCanvas),
                new FrameworkPropertyMetadata(Colors.Black, StrokeColorPropertyChanged));
            // The default brush is created once here and shared by every instance that does not
            // set its own.
            DrawBackgroundProperty = DependencyProperty.Register("DrawBackground", typeof(Brush), typeof(DrawCanvas),
                new FrameworkPropertyMetadata(UIUtils.ToBrush("#FFFFFF"), DrawBackgroundChanged));
            // Switches the ink canvas between Ink and None editing modes through UpdateCanvas.
            EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(DrawCanvas),
                new FrameworkPropertyMetadata(true, EnabledChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DrawCanvas), new FrameworkPropertyMetadata(typeof(DrawCanvas)));
        }

        public DrawCanvas()
        {   
            Loaded += (a, b) =>
            {
               
            };
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        /// <summary>
        /// Can run before the template is applied; UpdateCanvas then returns early, and
        /// OnApplyTemplate calls it again to catch up.
        /// </summary>
        private static void StrokeColorPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            (a as DrawCanvas)?.UpdateCanvas();
        }

        public Brush DrawBackground
        {
            get => (Brush)GetValue(DrawBackgroundProperty);
            set => SetValue(DrawBackgroundProperty, value);
        }

        private static void DrawBackgroundChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            // A background set later (e.g. the sketch's picture) replaces the ink canvas one.
            DrawCanvas canvas = a as DrawCanvas;
            // Before the template is applied drawCanvas is null, so the new value is only stored
            // in the property here.
            if (canvas?.drawCanvas != null)
            {
                canvas.drawCanvas.Background = (Brush)b.NewValue;
            }
        }
        
        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        private static void EnabledChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            (a as DrawCanvas)?.UpdateCanvas();
        }

        private Grid mainGrid;
        private InkCanvas drawCanvas;
        private TouchColorPicker colorPicker;

        /// <summary>
        /// Parts are fetched first, then handlers attached, then UpdateCanvas applies colour and
        /// mode. ResetTimer runs last, starting the clear countdown and setting both flags to
        /// false.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            mainGrid = (Grid)GetTemplateChild("mainGrid");
            drawCanvas = (InkCanvas)GetTemplateChild("drawCanvas");
            colorPicker = (TouchColorPicker)GetTemplateChild("colorPicker");

            if (drawCanvas != null)
            {
                drawCanvas.TouchDown += DrawCanvas_TouchDown;
                drawCanvas.TouchUp += DrawCanvas_TouchUp;
                drawCanvas.StrokeCollected += DrawCanvas_StrokeCollected;
            }
            if (colorPicker != null)
            {
                colorPicker.ColorChanged += SelectedColorChanged;
            }

            UpdateCanvas();
            ResetTimer();
        }

        private void UpdateCanvas()
        {
            if (drawCanvas == null) return;
            drawCanvas.DefaultDrawingAttributes.Color = StrokeColor;
            drawCanvas.EditingMode = Enabled ? InkCanvasEditingMode.Ink : InkCanvasEditingMode.None;
        }

        private void DrawCanvas_TouchDown(object a, TouchEventArgs b)
        {
            if (!Enabled) return;
            DrawStarting?.Invoke(this, b);
        }

        private void DrawCanvas_TouchUp(object a, TouchEventArgs b)
        {
            if (!Enabled) return;
            DrawCompleted?.Invoke(this, b);
        }

        private void DrawCanvas_StrokeCollected(object a, InkCanvasStrokeCollectedEventArgs b)
        {
            // Assigns through the property even when the flag is already true, so every stroke
            // raises DrawUpdate.
            DrawOccurred = true;
        }

        /// <summary>
        /// Only the strokes are replaced; the background, including any committed annotations,
        /// stays. ResetTimer then restarts the countdown and resets both flags, raising DrawUpdate
        /// twice.
        /// </summary>
        public void ClearCanvas()
        {
            drawCanvas.Strokes = new StrokeCollection();
            ResetTimer();
        }

        /// <summary>
        /// Replaced by a new instance on each reset rather than restarted.
        /// </summary>
        private System.Timers.Timer clearTimer;
        private bool drawOccurred = false;
        /// <summary>
        /// Becomes true when a stroke is collected and false on each ResetTimer.
        /// </summary>
        public bool DrawOccurred
        {
            get
            {
                return drawOccurred;
            }
            set
            {
                drawOccurred = value;
                DrawUpdate?.Invoke(this, null);
            }
        }

        private bool clearOccurred = false;
        /// <summary>
        /// Becomes false on each ResetTimer and true one second later from the timer, unless
        /// another reset comes first.
        /// </summary>
        public bool ClearOccurred
        {
            get
            {
                return clearOccurred;
            }
            set
            {
                clearOccurred = value;
                DrawUpdate?.Invoke(this, null);
            }
        }

        private Rectangle annoRect;
        private ScaleTransform annoScale;
        private RotateTransform annoRotate;
        private TranslateTransform annoPosition;
        private FrameworkElement curAnnotation;

        /// <summary>
        /// The setter only stores the reference; StartAnnotation and CancelAnnotation add and
        /// remove the element in the grid.
        /// </summary>
        public FrameworkElement CurrentAnnotation
        {
            get => curAnnotation;
            set => curAnnotation = value;
        }

        /// <summary>
        /// Any annotation in progress is removed first. The frame's transforms apply scale, then
        /// rotation about its origin, then an offset starting at (100, 100). The fields keep them
        /// for the input handlers and CommitAnnotation. Only the frame gets these transforms, not
        /// the annotation element.
        /// </summary>
        public void StartAnnotation(FrameworkElement anno)
        {
            if (curAnnotation != null)
            {
                CancelAnnotation();
            }
            CurrentAnnotation = anno;
            annoRect = new Rectangle();
            annoRect.MinWidth = 64;
            annoRect.MinHeight = 64;
            annoRect.StrokeThickness = 1;
            annoRect.Stroke = UIUtils.ToBrush("#ffffff");
            annoRect.StrokeDashArray = new DoubleCollection { 5, 2 };
            annoRect.RenderTransform = new TransformGroup
            {
                Children = new TransformCollection
                    {
                        (annoScale = new ScaleTransform
                        {
                            ScaleX = 1,
                            ScaleY = 1
                        }),
                        (annoRotate = new RotateTransform()),
                        (annoPosition = new TranslateTransform(100, 100))
                    }
            };
            annoRect.ManipulationDelta += AnnoRect_ManipulationDelta;
            annoRect.ManipulationStarting += AnnoRect_ManipulationStarting;
            annoRect.MouseWheel += AnnoRect_MouseWheel;
            annoRect.KeyDown += AnnoRect_KeyDown;
            annoRect.IsManipulationEnabled = true;
            annoRect.IsEnabled = true;
            // Lets the frame take keyboard focus so AnnoRect_KeyDown can receive keys.
            KeyboardNavigation.SetIsTabStop(annoRect, true);
            // ActualWidth and ActualHeight are zero for an element not yet laid out; the 64
            // minimums above then keep the frame usable.
            annoRect.Height = curAnnotation.ActualHeight;
            annoRect.Width = curAnnotation.ActualWidth;
            // The annotation goes in at the ink canvas's index, pushing the canvas up one, and the
            // frame goes just above the canvas. For example, with the canvas at index 1 the
            // annotation lands at 1, the canvas moves to 2 and the frame to 3, so the frame sits
            // on top to take input.
            mainGrid.Children.Insert(mainGrid.Children.IndexOf(drawCanvas), curAnnotation);
            mainGrid.Children.Insert(mainGrid.Children.IndexOf(drawCanvas) + 1, annoRect);
        }

        private void AnnoRect_MouseWheel(object sender, MouseWheelEventArgs args)
        {
            // Each event scales by a fixed 1.02 whatever the delta's size: three notches up give
            // 1.02^3, about 1.061. Without Ctrl the event is left unhandled.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (args.Delta > 0)
                {
                    annoScale.ScaleX *= 1.02;
                    annoScale.ScaleY *= 1.02;
                }
                else
                {
                    annoScale.ScaleX /= 1.02;
                    annoScale.ScaleY /= 1.02;
                }
                args.Handled = true;
            }
        }

        /// <summary>
        /// Numpad 2, 4, 6 and 8 move the frame down, left, right and up by 2 units, or 0.5 with
        /// Shift held; other keys pass through unhandled.
        /// </summary>
        private void AnnoRect_KeyDown(object sender, KeyEventArgs args)
        {
            double moveAmt = 2;
            bool isMove = false;
            switch (args.Key)
            {
                case Key.NumPad2:
                case Key.NumPad4:
                case Key.NumPad6:
                case Key.NumPad8:
                    isMove = true;
                    break;
            }
            if (isMove)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    moveAmt = 0.5;
                }

                switch (args.Key)
                {
                    case Key.NumPad2:
                        annoPosition.Y += moveAmt;
                        break;
                    case Key.NumPad4:
                        annoPosition.X -= moveAmt;
                        break;
                    case Key.NumPad6:
                        annoPosition.X += moveAmt;
                        break;
                    case Key.NumPad8:
                        annoPosition.Y -= moveAmt;
                        break;
                }
                args.Handled = true;
            }
        }

        private void AnnoRect_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Makes manipulation deltas relative to the grid rather than to the frame, whose own
            // coordinates shift as it is transformed.
            e.ManipulationContainer = mainGrid;
            e.Handled = true;
        }

        private void AnnoRect_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Deltas are incremental since the last event, so scale is multiplied and rotation and
            // translation are added.
            ManipulationDelta delta = e.DeltaManipulation;
            annoScale.ScaleX *= delta.Scale.X;
            annoScale.ScaleY *= delta.Scale.Y;
            annoRotate.Angle += delta.Rotation;
            annoPosition.X += delta.Translation.X;
            annoPosition.Y += delta.Translation.Y;

            e.Handled = true;
        }

        public void CommitAnnotation()
        {
            if (curAnnotation == null) return;
            // Measuring and arranging at its own size lays the element out at the origin so it
            // renders into the bitmap from (0, 0).
            Size size = new Size(curAnnotation.ActualWidth, curAnnotation.ActualHeight);
            curAnnotation.Measure(size);
            curAnnotation.Arrange(new Rect(size));

            // Each side is at least 1 pixel, since RenderTargetBitmap needs a positive size.
            RenderTargetBitmap rtb = new RenderTargetBitmap(Math.Max(1, (int)curAnnotation.ActualWidth),
                                        Math.Max(1, (int)curAnnotation.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(curAnnotation);

            // Bytes per row: with Pbgra32 that is 4 per pixel, so a 200-pixel-wide annotation
            // gives a stride of 800.
            var stride = rtb.PixelWidth * (rtb.Format.BitsPerPixel / 8);
            var pixels = new byte[rtb.PixelHeight * stride];
            rtb.CopyPixels(pixels, stride, 0);
            // In BGRA order every fourth byte from index 3 is alpha; any pixel that is at all
            // visible becomes fully opaque, so soft edges turn solid.
            for (int i = 3; i < pixels.Length; i += 4)
            {
                if (pixels[i] > 0) pixels[i] = 255;
            }
            var imageData = BitmapSource.Create(curAnnotation.ActualWidth > 0 ? (int)curAnnotation.ActualWidth : 1,
                                            curAnnotation.ActualHeight > 0 ? (int)curAnnotation.ActualHeight : 1,
                                            96, 96, PixelFormats.Pbgra32, null, pixels, stride);

            // Each side is the larger of canvas and annotation: an 800x600 canvas with a 1000x400
            // annotation gives 1000x600.
            RenderTargetBitmap mainBmp = new RenderTargetBitmap((int)Math.Max(drawCanvas.ActualWidth, curAnnotation.ActualWidth),
                                                    (int)Math.Max(drawCanvas.ActualHeight, curAnnotation.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            Rectangle backRect = new Rectangle();
            // The current background may itself be an earlier commit's composite, so committed
            // annotations accumulate.
            backRect.Fill = drawCanvas.Background;
            backRect.Width = drawCanvas.ActualWidth;
            backRect.Height = drawCanvas.ActualHeight;
            Size backSize = new Size(backRect.Width, backRect.Height);
            backRect.Measure(backSize);
            backRect.Arrange(new Rect(backSize));
            mainBmp.Render(backRect);
            Rectangle imageRect = new Rectangle();
            imageRect.Fill = new ImageBrush(BitmapFrame.Create(imageData))
            {
                Stretch = Stretch.None
            };
            imageRect.Width = imageData.Width;
            imageRect.Height = imageData.Height;
            // The frame's scale, rotation and offset are copied in the same order, so the image is
            // placed as the frame was; the fields now hold these copies.
            imageRect.RenderTransform = new TransformGroup
            {
                Children = new TransformCollection
                    {
                        (annoScale = new ScaleTransform
                        {
                            ScaleX = annoScale.ScaleX,
                            ScaleY = annoScale.ScaleY
                        }),
                        (annoRotate = new RotateTransform(annoRotate.Angle)),
                        (annoPosition = new TranslateTransform(annoPosition.X, annoPosition.Y))
                    }
            };
            Size imageSize = new Size(imageRect.Width, imageRect.Height);
            imageRect.Measure(imageSize);
            imageRect.Arrange(new Rect(imageSize));
            mainBmp.Render(imageRect);

            var mainImageData = BitmapFrame.Create(mainBmp);
            // The canvas takes the composite's size, so it can grow to fit a larger annotation;
            // collected strokes stay and draw over the new background.
            drawCanvas.Width = mainImageData.Width;
            drawCanvas.Height = mainImageData.Height;
            drawCanvas.Background = new ImageBrush(mainImageData);

            // Removes the preview element and frame now that the annotation is baked in.
            CancelAnnotation();
        }

        /// <summary>
        /// Does nothing when no annotation is in progress; the background is left untouched.
        /// </summary>
        public void CancelAnnotation()
        {
            if (curAnnotation == null) return;
            mainGrid.Children.Remove(annoRect);
            mainGrid.Children.Remove(curAnnotation);
            CurrentAnnotation = null;
        }

        private void ResetTimer()
        {
            // The countdown restarts before the flags are reset, and each flag assignment raises
            // DrawUpdate.
            ResetClearTimer();
            ClearOccurred = false;
            DrawOccurred = false;
        }

        private void ResetClearTimer()
        {
            // Stopping and disposing the old timer keeps an earlier countdown from setting
            // ClearOccurred after a reset.
            if (clearTimer != null)
            {
                clearTimer.Stop();
                clearTimer.Dispose();
            }
            // AutoReset false makes it fire once, 1000 ms after start.
            clearTimer = new System.Timers.Timer(1000);
            clearTimer.Enabled = true;
            clearTimer.AutoReset = false;
            clearTimer.Elapsed += ClearTimer_Elapsed;
            clearTimer.Start();
        }

        private void ClearTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread when no
            // SynchronizingObject is set, so DrawUpdate handlers reached from here run off the UI
            // thread.
            ClearOccurred = true;
        }

        /// <summary>
        /// Renders the ink canvas, background and strokes, at its actual size and 96 dpi. It
        /// encodes this as JPEG at quality 100 into memory, reloads it through System.Drawing and
        /// writes it to toPath at quality 80.
        /// </summary>
        public void SaveImage(string toPath, string fromPath = null)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = 100;

            RenderTargetBitmap canvasBmp = new RenderTargetBitmap((int)drawCanvas.ActualWidth,
                                                    (int)drawCanvas.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            canvasBmp.Render(drawCanvas);
            encoder.Frames.Add(BitmapFrame.Create(canvasBmp));
           
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                using (var image = System.Drawing.Image.FromStream(ms))
                {
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, 80L);
                    // Picks the installed image encoder whose format ID is JPEG.
                    image.Save(toPath, ImageCodecInfo.GetImageEncoders().Where(ie => ie.FormatID == ImageFormat.Jpeg.Guid).FirstOrDefault(), parameters);
                }
            }
        }

        /// <summary>
        /// A choice in the picker comes back through SelectedColorChanged, which hides the picker
        /// again.
        /// </summary>
        public void PickColor(string title, Color selected)
        {
            colorPicker.Title = title;
            colorPicker.Show(title, selected);
            colorPicker.Visibility = Visibility.Visible;
        }

        private void SelectedColorChanged(object a, ColorChangedEventArgs b)
        {
            // Setting StrokeColor updates the ink colour before listeners are told, then the
            // picker is hidden and its title cleared.
            StrokeColor = b.Color;
            StrokeColorChanged?.Invoke(this, b);
            ClearPicker();
        }

        private void ClearPicker()
        {
            colorPicker.Visibility = Visibility.Collapsed;
            colorPicker.Title = "";
        }
    }
}
