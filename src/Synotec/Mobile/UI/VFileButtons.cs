using System;
using Synotec.Mobile.Presenters.FormWidgets;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile.UI
{
    /// <summary>The button that picks a file.</summary>
    public class VChooseButton : VButtonA
    {
        public VChooseButton(TreeReference reference) : base(reference) { }
    }

    /// <summary>The button that opens (or plays) the widget's file.</summary>
    public class VViewButton : VButtonA
    {
        public VViewButton(TreeReference reference) : base(reference) { }
    }

    /// <summary>The button that uploads a file from the device.</summary>
    public class VUploadButton : VButtonA
    {
        public VUploadButton(TreeReference reference) : base(reference) { }
    }

    /// <summary>
    /// A file widget's row of buttons: choose, view and upload. AddHandlers gives the next
    /// button (choose, then view, then upload) its tap handler; OnTapped hears a tap on any of
    /// them.
    /// </summary>
    public class VFileButtons : VLayout
    {
        private int _handled;

        public VFileButtons(FormVWidget owner)
        {
            var reference = owner?.Reference;
            Orientation = VLayoutOrientation.Horizontal;
            ChooseBtn = AddChildView(new VChooseButton(reference) { Name = "btn_choose" });
            ViewBtn = AddChildView(new VViewButton(reference) { Name = "btn_view" });
            UploadBtn = AddChildView(new VUploadButton(reference) { Name = "btn_upload", Visible = false });
            foreach (var btn in Buttons)
                btn.OnTapped = p => { btn.Handler?.Invoke(p); OnTapped?.Invoke(p); };
        }

        public VChooseButton ChooseBtn { get; private set; }
        public VViewButton ViewBtn { get; private set; }
        public VUploadButton UploadBtn { get; private set; }
        private VButtonA[] Buttons => new VButtonA[] { ChooseBtn, ViewBtn, UploadBtn };

        public string ChooseTitle { get => ChooseBtn.Text; set => ChooseBtn.Text = value; }
        public string ViewTitle { get => ViewBtn.Text; set => ViewBtn.Text = value; }
        public string UploadTitle { get => UploadBtn.Text; set => UploadBtn.Text = value; }

        /// <summary>
        /// Hears a tap on any of the buttons (the button is the parameter).
        /// </summary>
        public new Action<object> OnTapped { get; set; }

        public VFileButtons AddHandlers(Action<object> handler)
        {
            var buttons = Buttons;
            if (_handled < buttons.Length)
                buttons[_handled++].Handler = handler;
            return this;
        }
    }
}
