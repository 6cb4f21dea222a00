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
using Synotec.Mobile.Widgets.Base;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages
{
	public partial class SketchPage : ShelledPageBase
	{
        public SketchPR Presenter { get { return (SketchPR)this.PagePresenter; } }

       
        protected override void AttachPage()
        {
        }

        /// <summary>
        /// Rebuilds the side list from scratch: one row per image, each half the layout box height.
        /// </summary>
        public void SetAnnoImages(VDynamicLayout<VImage> layout)
        {
            this.AnnoImagesGrid.Children.Clear();
            this.AnnoImagesGrid.RowDefinitions.Clear();

            foreach(var anno in layout.Widgets) {
                // A layout box 400 high gives rows 200 high.
                this.AnnoImagesGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength( layout.ViewModel.BoxMetrics.Height / 2) });

                var img = new Image() { Source = anno.Uri.FromUri() };
                var btn = new Button() { HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Content="You", Foreground = Brushes.SteelBlue,
                BorderThickness = new Thickness(0), BorderBrush=Brushes.SteelBlue };

                Grid grid = new Grid();
                grid.Width = layout.ViewModel.BoxMetrics.Width;
                grid.Height = layout.ViewModel.BoxMetrics.Height/2;
                // The image is 20 smaller than its cell in each direction. For example, a 300 by
                // 200 cell gives a 280 by 180 image. A cell under 20 would give a negative size,
                // which WPF rejects.
                img.Width = grid.Width - 20;
                img.Height = grid.Height - 20; 
                grid.Children.Add(img);
                grid.Children.Add(btn);
                // Goes into the row just added for this image.
                Grid.SetRow(grid, this.AnnoImagesGrid.RowDefinitions.Count - 1);

                this.AnnoImagesGrid.Children.Add(grid);
            }  
        }
    }
}
