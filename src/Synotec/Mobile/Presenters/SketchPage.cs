using Synotec.Common;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Synotec.Mobile.Presenters
{
    public class SketchVPage : VPage
    {
        private VLabel lblSketchTitle;
        private VLabel lblAnnotateHint;
        private VDrawCanvas drwCanvasHolder;
        private VButton btnClear;
        private VButton btnColor;
        private VButton btnAnno;
        private VDynamicLayout<VImage> annoHolder;

        public VLabel SketchTitle { get => lblSketchTitle; set => lblSketchTitle = value; }
        public VLabel AnnotateHint { get => lblAnnotateHint; set => lblAnnotateHint = value; }
        public VDrawCanvas DrawArea { get => drwCanvasHolder; set => drwCanvasHolder = value; }
        public VButton ClearBtn { get => btnClear; set => btnClear = value; }
        public VButton ColorBtn { get => btnColor; set => btnColor = value; }
        public VButton AnnoBtn { get => btnAnno; set => btnAnno = value; }
        public VDynamicLayout<VImage> AnnoImages { get => annoHolder; set => annoHolder = value; }





        public SketchVPage() : base()
        {
        }
    }

    public class VColorSelect : VLayout { }

    /// <summary>
    /// Checks on the answers' files.
    /// </summary>
    public static class FormValidators
    {
        /// <summary>
        /// An existing file of a picture type (jpg, jpeg, png, bmp, gif).
        /// </summary>
        public static bool IsImagePath(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path)
                && new[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif" }.Contains(Path.GetExtension(path).ToLowerInvariant());
        }
    }

    /// <summary>
    /// The sketch's files as bytes, and a text annotation written into a picture.
    /// </summary>
    public static class SketchFileExtensions
    {
        public static byte[] GetFileAsByteArray(this string path)
        {
            return File.ReadAllBytes(path);
        }

        public static void CreateFile(this byte[] data, string path)
        {
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// The picture with the text written at its top left corner (on a light box), in the
        /// picture's own format.
        /// </summary>
        public static byte[] AddAnnotation(this byte[] picture, string text)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                picture.CreateFile(path);
                new WinImageWatermarker { TextFn = () => text, Alignment = Synotec.Common.ServiceModel.Screens.ScreenDesignAlignment.TopLeft }.ApplyToFile(path);
                return path.GetFileAsByteArray();
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
    /// <summary>
    /// Presenter for the sketch page. It draws on a canvas, adds text annotations to the image of
    /// the bound binary widget and writes results to temp files under Paths.TempSketches.
    /// </summary>
    public class SketchPR : PagePresenterBase<object, SketchVPage>
    {
        private IBinaryWidgetPR _BinPR;
        private string _SketchPath;

        public IBinaryWidgetPR BinaryPR { get => _BinPR; set => _BinPR = value; }
        public string SketchPath { get => _SketchPath; set => _SketchPath = value; }
        public int ImgResizeTo { get => 300; }


        public SketchPR() : base()
        {
        }

        /// <summary>
        /// parameters[0] is the widget the sketch is for; the drawing is handed back to it.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            _BinPR = parameters[0] as IBinaryWidgetPR;
            Page = new SketchVPage();
        }

        protected override void InitialisePage()
        {
            // The folder must exist before any sketch path inside it is written.
            if (!Directory.Exists(Paths.TempSketches))
            {
                Directory.CreateDirectory(Paths.TempSketches);
            }
            ResetPath();
            // Every VColorSelect child acts as a colour swatch, and tapping it sets the brush.
            this.BindToTapEventsByChild<VColorSelect>(w =>
            {
                w.Tapped = SetColor;
            });
            
            //For all annotation widgets
            View.AnnoImages.ChildrenChanged = l => l.ToList().ForEach(i => i.Tapped = v => AnnotateImageSelected(i.Path, i.Name));

            // The widget's picture, if it has one, is drawn over.
            var original = _BinPR?._OriginalData;
            if (original != null)
            {
                var bgPath = Path.Combine(Paths.TempSketches, Guid.NewGuid().ToString("N") + ".bg");
                original.CreateFile(bgPath);
                View.DrawArea.DrawBgPath = bgPath;
            }
            View.AnnoImages.Width = ImgResizeTo;
            View.AnnoImages.Height = ImgResizeTo;
            Title = _BinPR?.GetTitle();
            View.SketchTitle.Text = _BinPR?.GetTitle();
            View.ColorBtn.Text = AppStrings.Current?.Color;
            View.AnnoBtn.Text = AppStrings.Current?.Annotate;
            View.ClearBtn.Text = AppStrings.Current?.Clear;
            View.ColorBtn.Tapped = v => View.DrawArea.PickColor(AppStrings.Current?.Color, View.DrawArea.StrokeColor);
            View.AnnoBtn.Tapped = TriggerAnnotation;
            View.ClearBtn.Tapped = v => ClearSketch(View.DrawArea);
            View.NavBar.RightBtn0.Text = AppStrings.Current?.Done;
            View.NavBar.RightBtn0.Visible = true;
        }

        /// <summary>
        /// Every child of the page's layout of type T is bound.
        /// </summary>
        private void BindToTapEventsByChild<T>(Action<T> bind) where T : VElement
        {
            var layouts = new System.Collections.Generic.Stack<VLayout>();
            if (View.Content != null) layouts.Push(View.Content);
            while (layouts.Count > 0)
            {
                foreach (var child in layouts.Pop().Children)
                {
                    if (child is T) bind((T)child);
                    if (child is VLayout) layouts.Push((VLayout)child);
                }
            }
        }

        /// <summary>
        /// The nav bar's right button (done): the drawing is saved and handed back, then the screen
        /// is left.
        /// </summary>
        protected override void NavigateForward()
        {
            HandleResult(null);
            ExitPage();
        }

        /// <summary>
        /// arg1 is used as the source only when it passes IsImagePath; otherwise the widget's
        /// original bytes are used. arg2 is the annotation text. Touch is unhooked first so drawing
        /// stops while the image is replaced.
        /// </summary>
        private void AnnotateImageSelected(string arg1, string arg2)
        {
            try
            {
                View.DrawArea.Enabled = false;
                var b = this._BinPR._OriginalData;
                if (FormValidators.IsImagePath(arg1))
                {
                    b = arg1.GetFileAsByteArray();
                }
                // The annotation is built on the calling thread, so only this part is covered by
                // the catch. Failures in the queued file write or update are not.
                var annotatedBytes = b.AddAnnotation(arg2);
                ThreadPool.QueueUserWorkItem((s) =>
                {
                    // Each annotation gets a fresh path, so an earlier file isn't overwritten.
                    ResetPath();
                    annotatedBytes.CreateFile(this._SketchPath);
                    SetBusy(true, "Adding Annotation");
                    _BinPR.UpdateImg(this._SketchPath, "png");
                    SetBusy(false, null);
                });
            }
            catch (Exception ew)
            {
                ShowAlert("Failed to add annotation, " + ew.Message);
            }
        }

        private void SetColor(VVisualElement o)
        {
            // Picking a colour switches the canvas to signature mode and uses the swatch's
            // background as the brush.
            View.DrawArea.Enabled = true;
            View.DrawArea.StrokeColor = o.BgColor;
        }

        private void ResetPath()
        {
            this._SketchPath = Path.Combine(Paths.TempSketches, Guid.NewGuid().ToString("N") + ".jpg");
        }

        private void ClearSketch(VDrawCanvas a)
        {
            // Removes the strokes and an annotation not yet placed; the picture drawn over stays.
            View.DrawArea.CancelAnnotation();
            this.View.DrawArea.Clear();
        }

        /// <summary>
        /// Saves the drawing (over imgPath when given) to the sketch path and hands it to the
        /// widget.
        /// </summary>
        public void HandleResult(string imgPath)
        {
            try
            {
                View.DrawArea.DrawBgPath = imgPath;
                // An annotation still being placed is put on the picture first.
                View.DrawArea.CommitAnnotation();
                View.DrawArea.SaveImage(this._SketchPath);
                _BinPR.UpdateImg(this._SketchPath, "png");
            }
            catch (Exception ex)
            {
                ShowAlert("Sketch load error: " + ex.Message);
            }
            // Touch is unhooked whether or not the load succeeded.
            this.View.DrawArea.Enabled = false;
        }

        public override void Release()
        {
            if (this.View?.DrawArea != null)
            {
                this.View.DrawArea.Enabled = false;

            }
            base.Release();
            // Only the latest sketch path is deleted. A missing file is skipped.
            if (File.Exists(this._SketchPath))
            {
                File.Delete(this._SketchPath);
            }
        }

        private void DeleteAnno(VVisualElement a)
        {
            // The annotation not yet placed on the picture is dropped.
            View.DrawArea.CancelAnnotation();
        }

        private void ProcessBrush(VVisualElement a)
        {
         
        }

        private void ZoomEditor(VVisualElement a)
        {
            // The desktop canvas zooms an annotation itself (Ctrl and the mouse wheel).
        }

        private void TriggerAnnotation(VVisualElement a)
        {
            // The annotation's text is asked for in the shell's input dialog.
            View.InputDialog.Title = AppStrings.Current?.Annotate;
            View.InputDialog.OptionSelected = (Action<string>)((s) => OnAnnotationResult(s));
            View.InputDialog.Show();
        }

        private void OnAnnotationResult(string txt)
        {
            // A null or empty result adds nothing and leaves the hint visible.
            if (string.IsNullOrEmpty(txt)) { return; }

            //Add annotation to photo
            this.View.AnnotateHint.Visible = false;


            ThreadPool.QueueUserWorkItem((s) =>
            {
                try
                {
                    byte[] annotatedBytes = null;
                    var b = this._BinPR._OriginalData;
                    // The picture shown on the canvas (an earlier annotation) is used over the
                    // original bytes.
                    if (View.DrawArea.DrawBgPath != null)
                    {
                        b = View.DrawArea.DrawBgPath.GetFileAsByteArray();
                    }

                    // The image update touches UI state, so it is posted to the screen's thread.
                    ScreenRun(() =>
                    {
                        // With no picture under the drawing, the text is placed on the canvas.
                        if (b == null) { View.DrawArea.AddAnnotationText(new VLabel { Text = txt }); return; }
                        annotatedBytes = b.AddAnnotation(txt);
                        #region the part that needs to ui thread                              
                        ResetPath();
                        annotatedBytes.CreateFile(this._SketchPath);
                        View.DrawArea.DrawBgPath = this._SketchPath;
                        ResetPath();
                        #endregion
                    });
                }
                catch (Exception ew)
                {
                    ShowAlert("Failed to add annotation, " + ew.Message);
                }
            });
        }
    }
}
