using Synotec.Services.Client;
using Synotec.Services.Models;
using Synotec.Mobile.Core;
using Synotec.Mobile.Common;
using Synotec.Mobile.Managers;
using Synotec.Services.Models.Payloads;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using Synotec.Services.Models.Validations;
using Synotec.Services.Models.Widgets;
using Synotec.Mobile.Common.Services;
using Synotec.Services.Models.Payloads.SAPPayloads;
using System.Windows;
using Synotec.Services.Common.Extensions;
using Synotec.Services.Constants;
using Synotec.Services.Factories;
using Synotec.Services.Models.Payloads.TaskPayloads;
using Synotec.Services.Models.Payloads.SAPPayloads.FPM.FIORI;
using Synotec.Mobile.UI.Validations;
using System.Web;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Details page for one task. Row order in Content is the top-to-bottom order on screen, so
    /// moving a control means moving its row, not its property.
    /// </summary>
    public class TaskDetailsVPage : VPage
    {
        public TaskDetailsHeaderVLayout TaskHeader { get; set; }
        public AccepRejectHeaderVLayout AccepRejectHeader { get; set; }
        public ClaimHeaderVLayout ClaimHeader { get; set; }
        public VButton ReassignLink { get; set; }
        public ReassignHeaderVLayout ReassignHeader { get; set; }

        public VLabel CompleteAt { get; set; }
        public VLabel PerformWithin { get; set; }

        public VDynamicLayout<TaskDetailsVActivity> Activities { get; set; }

        public VLabel AdditionalInfo { get; set; }

        public VLabel NotesLabel { get; set; }
        public VTextBox Notes { get; set; }

        public TaskDetailsVPage()
        {
            {
                TaskHeader = new TaskDetailsHeaderVLayout();
                // Claim, accept/reject and reassign sections all start hidden through HideUI. Each
                // appears only once something sets HideUI to false, so any new task state must
                // show its section explicitly.
                ClaimHeader = new ClaimHeaderVLayout() { HideUI = true };
                AccepRejectHeader = new AccepRejectHeaderVLayout() { HideUI = true };
                // Unlike the three header sections, the reassign link is visible from the start.
                // It is the only control on this page wired to a click handler at construction.
                ReassignLink = new VButton(BtnReassign_Clicked) { Key = "Details_Reassign", Color = VColor.Petroil, WidthType = VSizeType.WrapHorizontal };
                ReassignHeader = new ReassignHeaderVLayout() { HideUI = true };

                CompleteAt = new VLabel() { Key = "Details_CompleteAt", Color = VColor.Silver, Alignment = HorizontalAlignment.Left, FontSize = 15, FontStyle = VFontStyle.Bold, HeightType= VSizeType.WrapVertical, WidthType= VSizeType.Fill };
                PerformWithin = new VLabel() { Key = "Details_PerformWithin", Color = VColor.Silver, Alignment = HorizontalAlignment.Left, FontSize = 15, FontStyle = VFontStyle.Bold, HeightType = VSizeType.WrapVertical, WidthType = VSizeType.Fill };

                Activities = new VDynamicLayout<TaskDetailsVActivity>() { Header = "Details_Operations", VerticalMargin = 10 };

                AdditionalInfo = new VLabel() { Key = "Details_AdditionalInfo", Color = VColor.Silver, Alignment = HorizontalAlignment.Center, FontSize = 14, FontStyle = VFontStyle.Bold, HeightType= VSizeType.WrapVertical, WidthType= VSizeType.Fill, VerticalMargin = 10 };

                // Notes label and text box both start hidden and are separate controls. Showing
                // only one leaves either a box with no caption or a caption with no box.
                NotesLabel = new VLabel() { Key = "Details_Notes", Color = VColor.Petroil, Alignment = HorizontalAlignment.Left, FontSize = 14, FontStyle = VFontStyle.Bold, HeightType= VSizeType.WrapVertical, WidthType= VSizeType.Fill, VerticalMargin = 10, Hidden = true };
                // With an empty placeholder, the box shows no hint text while blank.
                Notes = new VTextBox() { Placeholder = "", BorderColor = VColor.Petroil, BorderSize = 1, InputType = VTextBoxType.MultiLine, Color = VColor.Pale, Alignment = HorizontalAlignment.Stretch, HeightType = VSizeType.Fill, WidthType = VSizeType.Fill, FontSize=14, Hidden = true };

                // Each control gets its own single-column row, eleven rows in all. The grid fills
                // the width and wraps to its content vertically.
                Content = new VGridLayout
                {
                    Width = VSizeType.Fill,
                    Height = VSizeType.WrapVertical,

                    Rows = new VRow[]
                    {
                        new VRow(new VColumn(TaskHeader)),

                        new VRow(new VColumn(ClaimHeader)),
                        new VRow(new VColumn(AccepRejectHeader)),
                        new VRow(new VColumn(ReassignLink)),
                        new VRow(new VColumn(ReassignHeader)),

                        new VRow(new VColumn(CompleteAt)),
                        new VRow(new VColumn(PerformWithin)),

                        new VRow(new VColumn(Activities)),

                        new VRow(new VColumn(AdditionalInfo)),

                        new VRow(new VColumn(NotesLabel)),
                        new VRow(new VColumn(Notes))
                    }
                }.WithMargin();
            }
        }        
    }

    /// <summary>
    /// Header row with a fixed 56-unit icon on the left. Name sits above description in a column
    /// that takes the remaining width, with 15 units of side margin.
    /// </summary>
    public class TaskDetailsHeaderVLayout : VLayout
    {
        public VImage Icon { get; set; }
        public VLabel Name { get; set; }
        public VLabel Description { get; set; }

        public TaskDetailsHeaderVLayout()
        {
            {
                Icon = new VImage { HeightWidth = 56, Image = VImages.Details, VerticalMargin = 5 };
                Name = new VLabel() { Key = "Name", Color = VColor.White, Alignment = HorizontalAlignment.Left, FontSize = 15, FontStyle = VFontStyle.Bold, HeightType = VSizeType.Fill };
                Description = new VLabel() { Key = "Description", Color = VColor.Silver, Alignment = HorizontalAlignment.Left, FontSize = 12, FontStyle = VFontStyle.Normal, HeightType = VSizeType.Fill };

                Content = new VGridLayout
                {
                    Columns = new VColumn[]
                    {
                        new VColumn(Icon),
                        new VColumn(new VLayout(Name, Description)) { Width = VSizeType.Fill, HorizontalMargin = 15 }
                    }
                };
            }
        }
    }

    public class ClaimHeaderVLayout : VLayout
    {
        public VButton Claim { get; set; }

        public ClaimHeaderVLayout()
        {
            {
                // Created without a click handler, unlike ReassignLink.
                Claim = new VButton { Key = "Details_Claim", WidthType = VSizeType.Fill, Alignment = HorizontalAlignment.Center, Color = VColor.Petroil };

                Content = new VStackLayout
                {
                    Margin = new VMargin(5),
                    Children = { Claim }
                };
            }
        }
    }

    public class AccepRejectHeaderVLayout : VLayout
    {
        public VButton Accept { get; set; }
        public VButton Reject { get; set; }
        public VTextBox RejectReason { get; set; }

        public AccepRejectHeaderVLayout()
        {
            {
                Accept  = new VButton { Key = "Details_Accept", WidthType = VSizeType.Fill, Alignment = HorizontalAlignment.Center, Color = VColor.Petroil };
                Reject = new VButton { Key = "Details_Reject", WidthType = VSizeType.Fill, Alignment = HorizontalAlignment.Center, Color = VColor.Pomegranate };
                // The placeholder here is literal text, not a Key like the buttons carry.
                RejectReason = new VTextBox { Alignment = HorizontalAlignment.Stretch, WidthType = VSizeType.Fill, Placeholder = "Please specify a reason for your rejection", BorderColor = VColor.Pumpkin, BorderSize = 1, InputType = VTextBoxType.MultiLine, Color = VColor.Pale, HeightType = VSizeType.Fill };
                
                Content = new VStackLayout
                {
                    Margin = new VMargin(5),
                    Children = { Accept, Reject, RejectReason }
                };
            }
        }
    }
    /// <summary>
    /// Stack order is label, user picker, Cancel, then Apply, so Cancel appears above Apply on
    /// screen.
    /// </summary>
    public class ReassignHeaderVLayout : VLayout
    {
        public VLabel ReassignLabel { get; set; }
        public VPicker ReassignUsers { get; set; }
        public VButton ReassignCancel { get; set; }
        public VButton ReassignApply { get; set; }

        public ReassignHeaderVLayout()
        {
            {
                ReassignLabel = new VLabel() { Key = "Details_ReassignMsg", Color = VColor.White, Alignment = HorizontalAlignment.Left, FontSize = 13, FontStyle = VFontStyle.Bold };
                ReassignUsers = new VPicker { Width = VSizeType.Fill, Alignment = HorizontalAlignment.Left, Color = VColor.Pale, BackgroundColor = VColor.Asbestos };
                ReassignCancel = new VButton { Key = "Details_ReassignCancel", WidthType = VSizeType.Fill, Alignment = HorizontalAlignment.Center, Color = VColor.Pomegranate };
                ReassignApply = new VButton { Key = "Details_ReassignApply", WidthType = VSizeType.Fill, Alignment = HorizontalAlignment.Center, Color = VColor.Petroil };

                Content = new VStackLayout
                {
                    Margin = new VMargin(5),
                    Children = { ReassignLabel, ReassignUsers, ReassignCancel, ReassignApply }
                };
            }
        }
    }

    /// <summary>
    /// One checklist entry inside Activities. The icon and checkbox share the 36-unit size, so both
    /// sit at the same height beside the two text lines.
    /// </summary>
    public class TaskDetailsVActivity : VLayout
    {
        public VImage Icon { get; set; }
        public VLabel Details { get; set; }
        public VLabel Subtitle { get; set; }
        public VCheckBox Checkbox { get; set; }

        public TaskDetailsVActivity()
        {
            {
                Details = new VLabel { HeightType = VSizeType.WrapVertical, WidthType = VSizeType.Fill, FontSize = 12, Color = VColor.White, FontStyle = VFontStyle.Bold };
                Subtitle = new VLabel { HeightType = VSizeType.WrapVertical, WidthType = VSizeType.Fill, FontSize = 11, Color = VColor.Iceberg };

                Icon = new VImage { HeightWidth = 36, Image = VImages.Details, VerticalMargin = 5 };
                // Fixed width keeps the checkbox at 36 units instead of stretching with the Fill
                // column it sits in. Checked and Unchecked give the image for each state.
                Checkbox = new VCheckBox
                {
                    Alignment = HorizontalAlignment.Center,
                    WidthType = VSizeType.Fixed,
                    HeightWidth = 36,
                    VerticalMargin = 5,
                    Checked = VImages.Checked,
                    Unchecked = VImages.Check
                };

                Content = new VGridLayout
                {
                    WidthType = VSizeType.Fill,
                    Columns = new VColumn[]
                    {
                        new VColumn(Icon),
                        new VColumn(new VLayout(Details, Subtitle, Checkbox)) { WidthType = VSizeType.Fill }
                    }
                };
            }
        }
    }
}
