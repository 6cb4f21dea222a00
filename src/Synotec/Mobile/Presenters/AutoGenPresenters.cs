#pragma warning disable IDE1006

using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Start screen for one form. Every property is assigned once, in the constructor.
    /// ProviderName, LeftRightLabel, FormName, FormVersion, CompletedBy, StartedAt and CompletedAt
    /// get no Text here, so they stay blank until code holding this view fills them.
    /// </summary>
    public class FormStartVView : VLayout
    {
        /// <summary>
        /// The setters are public, but replacing a property after construction only changes what
        /// the property points to. The control already placed in Children stays where it is, and it
        /// is still the one on screen.
        /// </summary>
        public VLabel ProviderName { get; set; }
        public VImage ProviderLogo { get; set; }
        public VImage LeftRightImage { get; set; }
        public VLabel LeftRightLabel { get; set; }
        public VLabel FormName { get; set; }
        public VLabel FormVersion { get; set; }
        public VLabel CompletedByLabel { get; set; }
        public VLabel CompletedBy { get; set; }
        public VLabel StartedAtLabel { get; set; }
        public VLabel StartedAt { get; set; }
        public VLabel CompletedAtLabel { get; set; }
        public VLabel CompletedAt { get; set; }
        /// <summary>
        /// Adds three top-level children in this order: a hidden message, a header container and a
        /// rounded details card. Each extra pair of braces limits a local's scope to the part of
        /// the tree it builds, so a name like containerLayout8 cannot be reused by mistake further
        /// down.
        /// </summary>
        public FormStartVView()
        {
            {
                // The message is in the tree from the start but hidden, and only code that sets
                // Visible shows it. No property keeps it, so its Name is the only way to reach it.
                var lbNoFormMessage = new VLabel();
                lbNoFormMessage.Name = "lbNoFormMessage";
                lbNoFormMessage.Text = "No form found";
                lbNoFormMessage.Visible = false;
                this.Children.Add(lbNoFormMessage);
            }
            {
                // Header container: the provider row comes first and the arrow-and-label row
                // second, stacked in the order they are added.
                var containerLayout8 = new VLayout();
                containerLayout8.Name = "ContainerLayout_8";
                containerLayout8.Margin = 10;
                containerLayout8.BgColor = "#FFFFFF";
                this.Children.Add(containerLayout8);
                     {
                        // The provider name gets a layout weight of 4 and the logo 2.5 in this
                        // row, so the name has the larger share of the two.
                        var horizontalLayout23 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout8.Children.Add(horizontalLayout23);
                         {
                            ProviderName = new VLabel();
                            ProviderName.Name = "ProviderName";
                            ProviderName.FontSize = 20;
                            ProviderName.Margin = 10;
                            ProviderName.VerticalAlign = VVerticalAlign.Center;
                            ProviderName.HorizontalLayoutWeight = 4f;
                            horizontalLayout23.Children.Add(ProviderName);
                        }
                         {
                            ProviderLogo = new VImage();
                            ProviderLogo.Name = "ProviderLogo";
                            ProviderLogo.Margin = 10;
                            ProviderLogo.TapCommand = "";
                            // The logo has a fixed 120 by 48 box and is centred in it. FitMode
                            // here differs from the end screen's logo, which keeps its aspect
                            // ratio.
                            ProviderLogo.Width = 120;
                            ProviderLogo.Height = 48;
                            ProviderLogo.FitMode = VFitMode.Center;
                            ProviderLogo.HorizontalLayoutWeight = 2.5f;
                            horizontalLayout23.Children.Add(ProviderLogo);
                        }
                    }
                     {
                        var horizontalLayout32 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout8.Children.Add(horizontalLayout32);
                         {
                            // The image is chosen by the resource name string exactly as written,
                            // including the "(1)". Renaming the resource means changing this
                            // string too.
                            LeftRightImage = new VImage();
                            LeftRightImage.Name = "LeftRightImage";
                            LeftRightImage.LocalResource = "Synotec.Mobile.right_arrow(1).png";
                            LeftRightImage.Margin = "0,10,5,10";
                            LeftRightImage.Width = 32;
                            LeftRightImage.Height = 18;
                            LeftRightImage.FitMode = VFitMode.Center;
                            horizontalLayout32.Children.Add(LeftRightImage);
                        }
                         {
                            // No Text is set, so this label next to the arrow image is empty until
                            // its holder fills it.
                            LeftRightLabel = new VLabel();
                            LeftRightLabel.Name = "LeftRightLabel";
                            LeftRightLabel.FontSize = 16;
                            LeftRightLabel.Margin = "5,10,10,10";
                            LeftRightLabel.VerticalAlign = VVerticalAlign.Center;
                            horizontalLayout32.Children.Add(LeftRightLabel);
                        }
                    }
                }
             {
                // Details card. The row inside repeats the card's background colour and radius 20,
                // so the row's corners match the card.
                var containerLayout200 = new VLayout();
                containerLayout200.Name = "ContainerLayout_200";
                containerLayout200.Margin = 10;
                containerLayout200.BgColor = "#E8EDF0";
                containerLayout200.BorderRadius = 20;
                this.Children.Add(containerLayout200);
                     {
                        var horizontalLayout214 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout200.Children.Add(horizontalLayout214);
                        // Size 54 on this row matches the 54 width of the form icon placed first
                        // in it.
                        horizontalLayout214.Size = 54;
                        horizontalLayout214.BgColor = "#E8EDF0";
                        horizontalLayout214.BorderRadius = 20;
                         {
                            // A local used only for the fixed form icon. It is a different control
                            // from the ProviderLogo property, and nothing outside this block can
                            // reach it.
                            var ProviderLogo1 = new VImage();
                            ProviderLogo1.Name = "ProviderLogo1";
                            ProviderLogo1.LocalResource = "Synotec.Mobile.form.png";
                            ProviderLogo1.BgColor = "#E8EDF0";
                            ProviderLogo1.Width = 54;
                            ProviderLogo1.FitMode = VFitMode.MaintainAspectRatio;
                            horizontalLayout214.Children.Add(ProviderLogo1);
                        }
                         {
                            // The scroller sits in the row beside the icon and wraps the whole
                            // text column. It has no Name of its own.
                            var containerLayout216_Scroller = new VScrollLayout();
                            horizontalLayout214.Children.Add(containerLayout216_Scroller);
                         {
                            var containerLayout216 = new VLayout();
                            containerLayout216.Name = "ContainerLayout_216";
                            containerLayout216.Margin = 10;
                            containerLayout216.BgColor = "#E8EDF0";
                            containerLayout216.BorderRadius = 20;
                            containerLayout216_Scroller.Children.Add(containerLayout216);
                                 {
                                    // Name and version share one row at weights 3 to 1. The name
                                    // is aligned left and the version right.
                                    var horizontalLayout217 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout216.Children.Add(horizontalLayout217);
                                     {
                                        FormName = new VLabel();
                                        // The Name string "lbFormName" differs from the property
                                        // name FormName. Any lookup by Name must use the string,
                                        // as with "lbVersion" for FormVersion.
                                        FormName.Name = "lbFormName";
                                        FormName.FontSize = 16;
                                        FormName.VerticalAlign = VVerticalAlign.Top;
                                        FormName.HorizontalAlign = VHorizontalAlign.Left;
                                        FormName.HorizontalLayoutWeight = 3f;
                                        horizontalLayout217.Children.Add(FormName);
                                    }
                                     {
                                        FormVersion = new VLabel();
                                        FormVersion.Name = "lbVersion";
                                        FormVersion.FontSize = 16;
                                        FormVersion.Padding = "0,5,10,5";
                                        FormVersion.VerticalAlign = VVerticalAlign.Top;
                                        FormVersion.HorizontalAlign = VHorizontalAlign.Right;
                                        FormVersion.HorizontalLayoutWeight = 1f;
                                        horizontalLayout217.Children.Add(FormVersion);
                                    }
                                }
                                 {
                                    // This container stacks three rows: completed-by, the started
                                    // and completed times, and a last row holding two empty
                                    // containers.
                                    var containerLayout221 = new VLayout();
                                    containerLayout221.Name = "ContainerLayout_221";
                                    containerLayout216.Children.Add(containerLayout221);
                                         {
                                            // Completed-by row. The fixed caption and its value
                                            // sit in separate containers, and a third container
                                            // with weight 4 follows them.
                                            var horizontalLayut222 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout221.Children.Add(horizontalLayut222);
                                             {
                                                var containerLayout223 = new VLayout();
                                                containerLayout223.Name = "ContainerLayout_223";
                                                containerLayout223.HorizontalAlign = VHorizontalAlign.Left;
                                                horizontalLayut222.Children.Add(containerLayout223);
                                                     {
                                                        // The caption text "By" is fixed here, while the
                                                        // value label CompletedBy beside it gets no Text.
                                                        CompletedByLabel = new VLabel();
                                                        CompletedByLabel.Name = "lbCompletedBy";
                                                        CompletedByLabel.FontSize = 14;
                                                        CompletedByLabel.FontColor = "#666666";
                                                        CompletedByLabel.Text = "By";
                                                        CompletedByLabel.VerticalAlign = VVerticalAlign.Center;
                                                        containerLayout223.Children.Add(CompletedByLabel);
                                                    }
                                            }
                                             {
                                                var containerLayout226 = new VLayout();
                                                containerLayout226.Name = "ContainerLayout_226";
                                                containerLayout226.Padding = "5,0,0,0";
                                                containerLayout226.HorizontalAlign = VHorizontalAlign.Left;
                                                horizontalLayut222.Children.Add(containerLayout226);
                                                     {
                                                        CompletedBy = new VLabel();
                                                        CompletedBy.Name = "lbCompletedByValue";
                                                        CompletedBy.FontSize = 14;
                                                        CompletedBy.FontColor = "#666666";
                                                        CompletedBy.VerticalAlign = VVerticalAlign.Center;
                                                        containerLayout226.Children.Add(CompletedBy);
                                                    }
                                            }
                                             {
                                                // This container takes weight 4 in the row but gets
                                                // no children in this constructor.
                                                var containerLayout229 = new VLayout();
                                                containerLayout229.Name = "ContainerLayout_229";
                                                containerLayout229.HorizontalLayoutWeight = 4f;
                                                horizontalLayut222.Children.Add(containerLayout229);
                                            }
                                        }
                                         {
                                            // Times row, in this order: "Started" caption, its
                                            // value, "Completed" caption, its value. The two
                                            // captions carry weight 1 each, and the value
                                            // containers have no weight set.
                                            var horizontalLayut208 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout221.Children.Add(horizontalLayut208);
                                             {
                                                StartedAtLabel = new VLabel();
                                                StartedAtLabel.Name = "lbStartedAt";
                                                StartedAtLabel.FontSize = 14;
                                                StartedAtLabel.FontColor = "#666666";
                                                StartedAtLabel.Text = "Started";
                                                StartedAtLabel.VerticalAlign = VVerticalAlign.Center;
                                                StartedAtLabel.HorizontalLayoutWeight = 1f;
                                                horizontalLayut208.Children.Add(StartedAtLabel);
                                            }
                                             {
                                                var containerLayout211 = new VLayout();
                                                containerLayout211.Name = "ContainerLayout_211";
                                                containerLayout211.Padding = "5,0,0,0";
                                                horizontalLayut208.Children.Add(containerLayout211);
                                                     {
                                                        // Named "lbStartedAtValue", so a lookup by Name must
                                                        // use that string rather than the property name.
                                                        StartedAt = new VLabel();
                                                        StartedAt.Name = "lbStartedAtValue";
                                                        StartedAt.FontSize = 14;
                                                        StartedAt.FontColor = "#666666";
                                                        StartedAt.VerticalAlign = VVerticalAlign.Center;
                                                        containerLayout211.Children.Add(StartedAt);
                                                    }
                                            }
                                             {
                                                CompletedAtLabel = new VLabel();
                                                CompletedAtLabel.Name = "lbCompletedAt";
                                                CompletedAtLabel.FontSize = 14;
                                                CompletedAtLabel.FontColor = "#666666";
                                                CompletedAtLabel.Text = "Completed";
                                                CompletedAtLabel.VerticalAlign = VVerticalAlign.Center;
                                                CompletedAtLabel.HorizontalLayoutWeight = 1f;
                                                horizontalLayut208.Children.Add(CompletedAtLabel);
                                            }
                                             {
                                                var containerLayout218 = new VLayout();
                                                containerLayout218.Name = "ContainerLayout_218";
                                                containerLayout218.Padding = "5,0,0,0";
                                                horizontalLayut208.Children.Add(containerLayout218);
                                                     {
                                                        // Named "lbCompletedAtValue". Like the other value
                                                        // labels, it starts without text.
                                                        CompletedAt = new VLabel();
                                                        CompletedAt.Name = "lbCompletedAtValue";
                                                        CompletedAt.FontSize = 14;
                                                        CompletedAt.FontColor = "#666666";
                                                        CompletedAt.VerticalAlign = VVerticalAlign.Center;
                                                        containerLayout218.Children.Add(CompletedAt);
                                                    }
                                            }
                                        }
                                         {
                                            // The last row holds two named containers. Neither
                                            // gets children in this constructor.
                                            var horizontalLayut219 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout221.Children.Add(horizontalLayut219);
                                             {
                                                var containerLayout220 = new VLayout();
                                                containerLayout220.Name = "ContainerLayout_220";
                                                horizontalLayut219.Children.Add(containerLayout220);
                                            }
                                             {
                                                var containerLayout228 = new VLayout();
                                                containerLayout228.Name = "ContainerLayout_228";
                                                horizontalLayut219.Children.Add(containerLayout228);
                                            }
                                        }
                                    }
                                }
                        }
                    }
                }
        }
    }
}
namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// End screen for a completed form. It has the same provider header as the start screen, then a
    /// fixed-size block with the description and the two buttons stacked vertically. Here the logo
    /// keeps its aspect ratio inside the 120 by 48 box instead of being centred.
    /// </summary>
    public class FormEndVView : VLayout
    {
        public VLabel ProviderName { get; set; }
        public VImage ProviderLogo { get; set; }
        public VLabel EndDescription { get; set; }
        public VButton UploadBtn { get; set; }
        public VButton UploadAndPrintBtn { get; set; }
        public FormEndVView()
        {
            {
                // Carries the same Name as the start screen's hidden message, with its own text
                // and a margin of 10. A lookup by this Name is only unambiguous within one of the
                // two views.
                var lbNoFormMessage = new VLabel();
                lbNoFormMessage.Name = "lbNoFormMessage";
                lbNoFormMessage.Margin = 10;
                lbNoFormMessage.Text = "No form is completed.";
                lbNoFormMessage.Visible = false;
                this.Children.Add(lbNoFormMessage);
            }
            {
                var containerLayout326 = new VLayout();
                containerLayout326.Name = "ContainerLayout_326";
                containerLayout326.Margin = 10;
                containerLayout326.BgColor = "#FFFFFF";
                this.Children.Add(containerLayout326);
                     {
                        // Provider row built like the start screen's header, with weights 4 and
                        // 2.5 for name and logo.
                        var horizontalLayut327 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout326.Children.Add(horizontalLayut327);
                         {
                            ProviderName = new VLabel();
                            ProviderName.Name = "ProviderName";
                            ProviderName.FontSize = 20;
                            ProviderName.Margin = 10;
                            ProviderName.VerticalAlign = VVerticalAlign.Center;
                            ProviderName.HorizontalLayoutWeight = 4f;
                            horizontalLayut327.Children.Add(ProviderName);
                        }
                         {
                            ProviderLogo = new VImage();
                            ProviderLogo.Name = "ProviderLogo";
                            ProviderLogo.Margin = 10;
                            ProviderLogo.Width = 120;
                            ProviderLogo.Height = 48;
                            ProviderLogo.FitMode = VFitMode.MaintainAspectRatio;
                            ProviderLogo.HorizontalLayoutWeight = 2.5f;
                            horizontalLayut327.Children.Add(ProviderLogo);
                        }
                    }
                }
             {
                // The block has Size 200 and is centred vertically. Inside it, one horizontal row
                // holds a vertical layout with the description and both buttons.
                var containerLayout314 = new VLayout();
                containerLayout314.Name = "ContainerLayout_314";
                containerLayout314.BorderRadius = 20;
                containerLayout314.Size = 200;
                containerLayout314.VerticalAlign = VVerticalAlign.Center;
                this.Children.Add(containerLayout314);
                     {
                        var horizontalLayut315 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; containerLayout314.Children.Add(horizontalLayut315);
                         {
                            var verticalLayut316 = new VLayout { Orientation = VLayoutOrientation.Vertical }; horizontalLayut315.Children.Add(verticalLayut316);
                             {
                                // EndDescription gets no Text here, so the block shows nothing
                                // above the buttons until its holder sets it.
                                EndDescription = new VLabel();
                                EndDescription.Name = "EndDescription";
                                EndDescription.FontSize = 18;
                                EndDescription.FontColor = "#222222";
                                EndDescription.Padding = 20;
                                EndDescription.VerticalAlign = VVerticalAlign.Top;
                                EndDescription.HorizontalLayoutWeight = 4f;
                                verticalLayut316.Children.Add(EndDescription);
                            }
                             {
                                // The view attaches no tap handling. Any action on press has to
                                // come from code that holds UploadBtn.
                                UploadBtn = new VButton();
                                UploadBtn.Name = "UploadBtn";
                                UploadBtn.Text = "Upload";
                                verticalLayut316.Children.Add(UploadBtn);
                            }
                             {
                                UploadAndPrintBtn = new VButton();
                                UploadAndPrintBtn.Name = "UploadAndPrintBtn";
                                // Starts hidden, while Upload is visible from the start. This
                                // button appears only once something sets Visible to true.
                                UploadAndPrintBtn.Text = "Upload and Mint QR";
                                UploadAndPrintBtn.Visible = false;
                                verticalLayut316.Children.Add(UploadAndPrintBtn);
                            }
                        }
                    }
                }
        }
    }
}
namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Frame for one form page. The constructor creates nothing, so Header, Widgets and Presenter
    /// stay null until assigned. Nothing in this class adds Header or Widgets to Children, so the
    /// code that assigns them also decides whether and where they go into the tree.
    /// </summary>
    public class FormWidgetHostVView : VLayout
    {
        public FormWidgetHostHeaderVView Header { get; set; }
        /// <summary>
        /// A dynamic layout typed to FormVWidget items. It is never constructed here, unlike the
        /// validation view's list.
        /// </summary>
        public VDynamicLayout<FormWidgets.FormVWidget> Widgets { get; set; }
        /// <summary>
        /// The form page this host shows; detaching it releases the page's widget presenters.
        /// </summary>
        public FormPageItem Presenter { get; set; }
        /// <summary>
        /// Detaches the page presenter first and the view's own base second. The null-conditional
        /// call skips the first step when no page was assigned. Presenter is not cleared
        /// afterwards, so a second Detach call reaches Presenter.Detach again.
        /// </summary>
        public override void Detach()
        {
            this.Presenter?.Detach();
            base.Detach();
        }
        public FormWidgetHostVView()
        {
        }
    }
}
namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Title row for the host: a weighted title and a fixed-width delete button share one
    /// horizontal layout.
    /// </summary>
    public class FormWidgetHostHeaderVView : VLayout
    {
        public VLabel Title { get; set; }
        public VButton DeleteRepeatBtn { get; set; }
        public FormWidgetHostHeaderVView()
        {
            {
                var horizontalLayout345 = new VLayout { Orientation = VLayoutOrientation.Horizontal }; this.Children.Add(horizontalLayout345);
                 {
                    Title = new VLabel();
                    Title.Name = "Title";
                    // "Widget Title" is only starting text, and it shows until the holder sets the
                    // real title.
                    Title.Text = "Widget Title";
                    Title.FontSize = 20;
                    Title.VerticalAlign = VVerticalAlign.Center;
                    Title.Margin = 10;
                    // Weight 1 lets the title take the row space left over by the button, which
                    // has a fixed width of 80.
                    Title.HorizontalLayoutWeight = 1f;
                    horizontalLayout345.Children.Add(Title);
                }
                 {
                    // The delete button gets no Text and, unlike the hidden controls elsewhere in
                    // this file, no Visible setting. Whether it shows is left to the default or to
                    // its holder.
                    DeleteRepeatBtn = new VButton();
                    DeleteRepeatBtn.Name = "DeleteRepeatBtn";
                    DeleteRepeatBtn.TextPosition = VLabelTextPosition.Left;
                    DeleteRepeatBtn.Width = 80;
                    DeleteRepeatBtn.BorderRadius = 16;
                    DeleteRepeatBtn.Margin = 20;
                    horizontalLayout345.Children.Add(DeleteRepeatBtn);
                }
            }
        }
    }
}
namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Validation screen: a fixed header item followed by a dynamic list of button items, one per
    /// entry the holder adds.
    /// </summary>
    public class FormValidationVView : VLayout
    {
        public VListItem Header { get; set; }
        public VDynamicLayout<UI.VButtonListItem> InvalidList { get; set; }
        public FormValidationVView()
        {
            {
                // TitleLeft and SubLeft are used right after the VListItem is created. This relies
                // on both being non-null once VListItem's constructor returns; otherwise this line
                // throws a NullReferenceException.
                Header = new VListItem();
                Header.Name = "Header";
                Header.TitleLeft.Text = "Validation";
                Header.SubLeft.Text = "The following items were not completed.";
                this.Children.Add(Header);
            }
            {
                // The list gets a string argument in its constructor, and its Name is set
                // separately on the next line. It starts with no items.
                InvalidList = new VDynamicLayout<UI.VButtonListItem>("Widget_Hidden_Locked_Container");
                InvalidList.Name = "InvalidList";
                this.Children.Add(InvalidList);
            }
        }
    }
}
