using System;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// The drawing part of a signature field: the canvas the signature is drawn on, whether
    /// something is drawn, and the saved signature (Answer).
    /// </summary>
    public class SignatureDrawingPR
    {
        public SignatureDrawingPR(VDrawCanvas canvas)
        {
            Canvas = canvas;
            Canvas.DrawingUpdated = c =>
            {
                HasDrawing = true;
                UpdatedCmd?.Invoke(c);
            };
        }

        public VDrawCanvas Canvas { get; private set; }

        /// <summary>
        /// Called after each stroke.
        /// </summary>
        public Action<VVisualElement> UpdatedCmd { get; set; }

        /// <summary>
        /// The saved signature's file name.
        /// </summary>
        public AnswerData Answer { get; set; }

        public bool HasDrawing { get; private set; }

        public bool CanClear => HasDrawing || Answer != null;

        public void Release()
        {
            Canvas.DrawingUpdated = null;
            UpdatedCmd = null;
        }
    }
}
