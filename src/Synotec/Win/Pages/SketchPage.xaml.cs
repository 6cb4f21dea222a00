/*
 * Lists the presenter's annotation images in a side grid, one row each, and turns a click on a row
 * into that image's tap. AttachPage chains onto the image layout's change callback, so the
 * presenter's own hook runs first and the list is then rebuilt from scratch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Abstraction;
using System.Windows.Ink;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages
{
	public partial class SketchPage : ShelledPageBase
	{
        public new SketchPR Presenter { get { return (SketchPR)base.Presenter; } }

        public SketchPage()
        {
            InitializeComponent();
        }

       
        protected override void AttachPage()
        {
            // The side list is rebuilt whenever the annotation images change, after the
            // presenter has hooked their taps.
            var images = this.Presenter.Page.AnnoImages;
            var presenterHook = images.ChildrenChanged;
            // Wraps the existing hook instead of replacing it, so the presenter still sees every
            // change.
            images.ChildrenChanged = l => { presenterHook?.Invoke(l); SetAnnoImages(l); };
        }

        public void SetAnnoImages(VDynamicLayout<VImage> layout)
        {
            this.AnnoImagesGrid.Children.Clear();
            this.AnnoImagesGrid.RowDefinitions.Clear();

            foreach(var anno in layout) {
                // Each row is half the layout's height, e.g. a layout 400 high gives rows 200
                // high.
                this.AnnoImagesGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength( layout.Height / 2) });

                var img = new Image() { Source = Synotec.Win.UI.Converters.ResolveImage.Resolve(anno.Path) };
                var btn = new Button() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Content="You", Foreground = Brushes.SteelBlue,
                BorderThickness = new Thickness(0), BorderBrush=Brushes.SteelBlue };

                Grid grid = new Grid();
                grid.Width = layout.Width;
                grid.Height = layout.Height/2;
                // The image is 20 smaller than its cell each way, e.g. a layout 300 wide and 400
                // high gives a 280 by 180 image.
                img.Width = grid.Width - 20;
                img.Height = grid.Height - 20; 
                grid.Children.Add(img);
                grid.Children.Add(btn);
                // The lambda captures this pass's anno (a fresh variable each pass in C# 5 and
                // later), so each row fires its own image's tap.
                grid.MouseLeftButtonUp += (s, e) => anno.FireTapped();
                // Placed in the row just added, which is the last one.
                Grid.SetRow(grid, this.AnnoImagesGrid.RowDefinitions.Count - 1);

                this.AnnoImagesGrid.Children.Add(grid);
            }  
        }
    }
}
