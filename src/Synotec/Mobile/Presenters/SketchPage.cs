using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using System;
using System.IO;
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
            this.Style.Layer = 999;
        }
    }

    public class VColorSelect : VLayout { }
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

        protected override void InitialiseModel(object[] parameters)
        {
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
                w.ApplyTap(SetColor);
            });
            
            //For all annotation widgets
            _View.AnnoImages.Item.ApplyTap(AnnotateImageSelected);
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
                _View.DrawArea.UnhookTouchEvents();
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
                    MainPR.Instance.ShowLoading("Adding Annotation");
                    _BinPR.UpdateImg(this._SketchPath, "png");
                    MainPR.Instance.HideLoading();
                });
            }
            catch (Exception ew)
            {
                DialogHost.WarningDialog("Add Annotation", "Failed to add annotation, " + ew.Message);
            }
        }

        private void SetColor(VVisualElement o)
        {
            // Picking a colour switches the canvas to signature mode and uses the swatch's
            // background as the brush.
            _View.DrawArea.CanvasMode = DrawCanvasMode.Signature;
            _View.DrawArea.Brush = o.Style.Background;
        }

        private void ResetPath()
        {
            this._SketchPath = Path.Combine(Paths.TempSketches, _FileUtils.TempFilePath());
        }

        private void ClearSketch(VDrawCanvas a)
        {
            // Removes any loaded background image as well as the strokes.
            _View.DrawArea.UpdateFromFile(null);
            this._View.DrawArea.ClearSignatures();
        }

        public void HandleResult(string imgPath)
        {
            try
            {
                _View.DrawArea.UpdateFromFile(imgPath);
                _View.DrawArea.SaveToFile(this._SketchPath, 90);
                _BinPR.UpdateImg(this._SketchPath, "png");
            }
            catch (Exception ex)
            {
                DialogHost.WarningDialog("Image Load", "Sketch load error: " + ex.Message);
            }
            // Touch is unhooked whether or not the load succeeded.
            this._View.DrawArea.UnhookTouchEvents();
        }

        public override void Release()
        {
            if (this._View.DrawArea != null)
            {
                this._View.DrawArea.UnhookTouchEvents();

            }
            this.ReleaseViewControl();
            // Only the latest sketch path is deleted. A missing file is skipped.
            if (File.Exists(this._SketchPath))
            {
                File.Delete(this._SketchPath);
            }
        }

        private void DeleteAnno(VVisualElement a)
        {
            _AnnotationsEngine.DeleteAnno(this._BinPR.PointAnnotations, a.Resource.ToString());
            this._BinPR.RefreshAnnotations();
        }

        private void ProcessBrush(VVisualElement a)
        {
         
        }

        private void ZoomEditor(VVisualElement a)
        {
            _View.DrawArea.ZoomDrawCanvasNative();
        }

        private void TriggerAnnotation(VVisualElement a)
        {
            // An image shown in the editor takes precedence over the original bytes. Its bytes are
            // kept in Meta.
            var src = this._BinPR._OriginalData;
            if (this._BinPR.EditorDrawer.MainImgView.Source != null)
            {
                src = (byte[])this._BinPR.EditorDrawer.MainImgView.Meta;
            }

            SketchVPage.GetUIContext<SketchPR>().LaunchModalNative<AnnotationFormPR>(new object[] { src, (Action<string>)((s) => OnAnnotationResult(s)) });
        }

        private void OnAnnotationResult(string txt)
        {
            // A null or empty result adds nothing and leaves the hint visible.
            if (txt.IsNullOrEmpty()) { return; }

            //Add annotation to photo
            this._View.AnnotateHint.IsVisible = false;
            #region UX
            var origForeground = _View.AnnoBtn.Style.Foreground;
            // The button foreground fades to BlueLightBrush and back, taking 750 each way.
            VAnimations.LinearColourChange(_View.AnnoBtn, origForeground, new Func<VVisualElement, UIBrush>(e => e.Style.Foreground),
                this.GetTheme("BlueLightBrush"), 750, (v) =>
                {
                    VAnimations.LinearColourChange(_View.AnnoBtn, v as UIBrush,
                new Func<VVisualElement, UIBrush>(e => e.Style.Foreground),
                origForeground, 750);
                });
            #endregion


            ThreadPool.QueueUserWorkItem((s) =>
            {
                try
                {
                    byte[] annotatedBytes = null;
                    var b = this._BinPR._OriginalData;
                    // Only in Edit mode with an image shown are the editor's bytes used.
                    if (_View.DrawArea.CanvasMode == DrawCanvasMode.Edit &&
                    this._BinPR.EditorDrawer.MainImgView.Source != null)
                    {
                        b = (byte[])this._BinPR.EditorDrawer.MainImgView.Meta;
                    }

                    // The list change and image update touch UI state, so they are posted to the
                    // canvas's thread.
                    _View.DrawArea.Post(() =>
                    {
                        annotatedBytes = b.AddAnnotation(txt);
                        #region the part that needs to ui thread                              
                        this._BinPR.PointAnnotations.Add(new Models.PointAnnotation { Point = new AppPoint(), Text = txt });
                        this._BinPR.UpdateImg(annotatedBytes);
                        #endregion
                    });
                }
                catch (Exception ew)
                {
                    DialogHost.WarningDialog("Add Annotation", "Failed to add annotation, " + ew.Message);
                }
            });
        }
    }
}
