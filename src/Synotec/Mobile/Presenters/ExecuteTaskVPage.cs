/*
 * Builds the widget tree for a task details screen from the UI library's V* controls, with no data
 * loading or business logic of its own. TaskDetailsVPage creates every section once in its
 * constructor and places each in its own single-column row of one grid, in a fixed top-to-bottom
 * order. The header, claim, accept/reject, reassign and activity-row layouts are separate VLayout
 * subclasses that each wrap their controls in one child grid or stack. Every control is a settable
 * property, so outside code fills in text, toggles visibility and attaches handlers after
 * construction. The only behavior wired here is the reassign link, which forwards its tap to the
 * ReassignTapped delegate.
 */
using System;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using System.Windows;
using System.Web;

namespace Synotec.Mobile.Presenters
{
    public partial class TaskDetailsVPage : VPage
    {
        public TaskDetailsHeaderVLayout TaskHeader { get; set; }
        public AccepRejectHeaderVLayout AccepRejectHeader { get; set; }
        public ClaimHeaderVLayout ClaimHeader { get; set; }
        /// <summary>
        /// This is the one control whose tap is wired in the constructor, through
        /// BtnReassign_Clicked to ReassignTapped, so assigning a new button to this property after
        /// construction loses that wiring.
        /// </summary>
        public VButton ReassignLink { get; set; }
        public ReassignHeaderVLayout ReassignHeader { get; set; }

        /// <summary>
        /// CompleteAt and PerformWithin share the same silver, bold, size-15, left-aligned style
        /// and both fill the width; only their Name differs.
        /// </summary>
        public VLabel CompleteAt { get; set; }
        public VLabel PerformWithin { get; set; }

        /// <summary>
        /// The constructor creates this dynamic layout empty, with only a name and a vertical
        /// margin of 10; its rows are TaskDetailsVActivity layouts.
        /// </summary>
        public VDynamicLayout<TaskDetailsVActivity> Activities { get; set; }

        /// <summary>
        /// Unlike the surrounding labels, this one is centered and uses size 14.
        /// </summary>
        public VLabel AdditionalInfo { get; set; }

        public VLabel NotesLabel { get; set; }
        public VTextBox Notes { get; set; }

        /// <summary>
        /// Set by the presenter: what the reassign link does when clicked.
        /// </summary>
        public Action ReassignTapped { get; set; }

        /// <summary>
        /// The null-conditional call means a tap that comes before the presenter has set
        /// ReassignTapped does nothing instead of throwing.
        /// </summary>
        private void BtnReassign_Clicked()
        {
            ReassignTapped?.Invoke();
        }

        public TaskDetailsVPage()
        {
            {
                TaskHeader = new TaskDetailsHeaderVLayout();
                // Claim, accept/reject and reassign sections all start hidden. Each appears only
                // once something makes it visible, so any new task state must show its section
                // explicitly.
                ClaimHeader = new ClaimHeaderVLayout() { Visible = false };
                AccepRejectHeader = new AccepRejectHeaderVLayout() { Visible = false };
                // The lambda ignores its event argument and reads ReassignTapped only at tap time,
                // so the delegate can be set or replaced at any point after construction.
                ReassignLink = new VButton { Tapped = e => BtnReassign_Clicked(), Name = "Details_Reassign", FontColor = VColor.Petroil, WidthType = VSizeType.WrapHorizontal };
                ReassignHeader = new ReassignHeaderVLayout() { Visible = false };

                CompleteAt = new VLabel() { Name = "Details_CompleteAt", FontColor = VColor.Silver, HorizontalAlign = VHorizontalAlign.Left, FontSize = 15, FontStyle = VFontStyle.Bold, HeightType= VSizeType.WrapVertical, WidthType= VSizeType.Fill };
                PerformWithin = new VLabel() { Name = "Details_PerformWithin", FontColor = VColor.Silver, HorizontalAlign = VHorizontalAlign.Left, FontSize = 15, FontStyle = VFontStyle.Bold, HeightType = VSizeType.WrapVertical, WidthType = VSizeType.Fill };

                Activities = new VDynamicLayout<TaskDetailsVActivity>() { Name = "Details_Operations", VerticalMargin = 10 };

                AdditionalInfo = new VLabel() { Name = "Details_AdditionalInfo", FontColor = VColor.Silver, HorizontalAlign = VHorizontalAlign.Center, FontSize = 14, FontStyle = VFontStyle.Bold, HeightType= VSizeType.WrapVertical, WidthType= VSizeType.Fill, VerticalMargin = 10 };

                // NotesLabel and Notes both start hidden, like the header sections, and show only
                // once made visible; Notes has an empty placeholder, unlike RejectReason.
                NotesLabel = new VLabel() { Name = "Details_Notes", FontColor = VColor.Petroil, HorizontalAlign = VHorizontalAlign.Left, FontSize = 14, FontStyle = VFontStyle.Bold, HeightType= VSizeType.WrapVertical, WidthType= VSizeType.Fill, VerticalMargin = 10, Visible = false };
                Notes = new VTextBox() { Placeholder = "", Lines = 3, FontColor = VColor.Pale, HorizontalAlign = VHorizontalAlign.Stretch, HeightType = VSizeType.Fill, WidthType = VSizeType.Fill, FontSize=14, Visible = false };

                // Row order in this array is the on-screen order from top to bottom, one section
                // per row, so a new section needs both a property and a row at the matching
                // position.
                Content = new VGridLayout
                {
                    WidthType = VSizeType.Fill,
                    HeightType = VSizeType.WrapVertical,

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
                };
            }
        }        
    }

    /// <summary>
    /// Header shown at the top of the page: a two-column grid with a size-56 icon on the left and a
    /// Fill column that stacks Name above Description with a horizontal margin of 15.
    /// </summary>
    public class TaskDetailsHeaderVLayout : VLayout
    {
        public VImage Icon { get; set; }
        public VLabel Name { get; set; }
        public VLabel Description { get; set; }

        public TaskDetailsHeaderVLayout()
        {
            {
                Icon = new VImage { Size = 56, Icon = "Details", VerticalMargin = 5 };
                // The label's own Name is the string "Name", separate from this property that
                // holds the label.
                Name = new VLabel() { Name = "Name", FontColor = VColor.White, HorizontalAlign = VHorizontalAlign.Left, FontSize = 15, FontStyle = VFontStyle.Bold, HeightType = VSizeType.Fill };
                Description = new VLabel() { Name = "Description", FontColor = VColor.Silver, HorizontalAlign = VHorizontalAlign.Left, FontSize = 12, FontStyle = VFontStyle.Normal, HeightType = VSizeType.Fill };

                Children.Add(new VGridLayout
                {
                    Columns = new VColumn[]
                    {
                        new VColumn(Icon),
                        new VColumn(new VLayout(Name, Description)) { WidthType = VSizeType.Fill, HorizontalMargin = 15 }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Claim section: a single full-width button inside a stack with margin 5; no tap handler is
    /// set here, so claiming does nothing until outside code attaches one.
    /// </summary>
    public class ClaimHeaderVLayout : VLayout
    {
        public VButton Claim { get; set; }

        public ClaimHeaderVLayout()
        {
            {
                // Created without a tap handler, unlike ReassignLink.
                Claim = new VButton { Name = "Details_Claim", WidthType = VSizeType.Fill, HorizontalAlign = VHorizontalAlign.Center, FontColor = VColor.Petroil };

                Children.Add(new VStackLayout
                {
                    Margin = new VMargin(5),
                    Children = { Claim }
                });
            }
        }
    }

    /// <summary>
    /// Accept, Reject and RejectReason are stacked vertically in that order with margin 5; nothing
    /// in this class ties the reason box to the Reject button, so any check that a reason was
    /// entered is not made here.
    /// </summary>
    public class AccepRejectHeaderVLayout : VLayout
    {
        public VButton Accept { get; set; }
        public VButton Reject { get; set; }
        public VTextBox RejectReason { get; set; }

        public AccepRejectHeaderVLayout()
        {
            {
                Accept  = new VButton { Name = "Details_Accept", WidthType = VSizeType.Fill, HorizontalAlign = VHorizontalAlign.Center, FontColor = VColor.Petroil };
                // Reject uses the Pomegranate color, as ReassignCancel does, while the confirming
                // buttons use Petroil.
                Reject = new VButton { Name = "Details_Reject", WidthType = VSizeType.Fill, HorizontalAlign = VHorizontalAlign.Center, FontColor = VColor.Pomegranate };
                // The placeholder here is literal text.
                RejectReason = new VTextBox { HorizontalAlign = VHorizontalAlign.Stretch, WidthType = VSizeType.Fill, Placeholder = "Please specify a reason for your rejection", Lines = 3, FontColor = VColor.Pale, HeightType = VSizeType.Fill };
                
                Children.Add(new VStackLayout
                {
                    Margin = new VMargin(5),
                    Children = { Accept, Reject, RejectReason }
                });
            }
        }
    }
    /// <summary>
    /// Reassign panel: a message label, a user picker, then Cancel and Apply buttons stacked
    /// vertically with margin 5; neither the picker nor the buttons get items or handlers in this
    /// class.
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
                ReassignLabel = new VLabel() { Name = "Details_ReassignMsg", FontColor = VColor.White, HorizontalAlign = VHorizontalAlign.Left, FontSize = 13, FontStyle = VFontStyle.Bold };
                // The picker is the only control here with a background color set, Asbestos, on
                // top of the full width it fills.
                ReassignUsers = new VPicker { WidthType = VSizeType.Fill, HorizontalAlign = VHorizontalAlign.Left, FontColor = VColor.Pale, BgColor = VColor.Asbestos };
                ReassignCancel = new VButton { Name = "Details_ReassignCancel", WidthType = VSizeType.Fill, HorizontalAlign = VHorizontalAlign.Center, FontColor = VColor.Pomegranate };
                ReassignApply = new VButton { Name = "Details_ReassignApply", WidthType = VSizeType.Fill, HorizontalAlign = VHorizontalAlign.Center, FontColor = VColor.Petroil };

                Children.Add(new VStackLayout
                {
                    Margin = new VMargin(5),
                    Children = { ReassignLabel, ReassignUsers, ReassignCancel, ReassignApply }
                });
            }
        }
    }

    /// <summary>
    /// One activity row: a size-36 icon in the first column and, in the Fill column, Details,
    /// Subtitle and Checkbox stacked in that order.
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
                // Both labels wrap vertically and fill the width, so the row's height follows the
                // length of their text.
                Details = new VLabel { HeightType = VSizeType.WrapVertical, WidthType = VSizeType.Fill, FontSize = 12, FontColor = VColor.White, FontStyle = VFontStyle.Bold };
                Subtitle = new VLabel { HeightType = VSizeType.WrapVertical, WidthType = VSizeType.Fill, FontSize = 11, FontColor = VColor.Iceberg };

                Icon = new VImage { Size = 36, Icon = "Details", VerticalMargin = 5 };
                // Fixed width keeps the checkbox at 36 units instead of stretching with the Fill
                // column it sits in.
                Checkbox = new VCheckBox
                {
                    HorizontalAlign = VHorizontalAlign.Center,
                    WidthType = VSizeType.Fixed,
                    Width = 36,
                    Height = 36,
                    VerticalMargin = 5
                };

                // The outer grid fills the width so the second column's Fill has the whole row
                // left over after the icon to take up.
                Children.Add(new VGridLayout
                {
                    WidthType = VSizeType.Fill,
                    Columns = new VColumn[]
                    {
                        new VColumn(Icon),
                        new VColumn(new VLayout(Details, Subtitle, Checkbox)) { WidthType = VSizeType.Fill }
                    }
                });
            }
        }
    }
}
