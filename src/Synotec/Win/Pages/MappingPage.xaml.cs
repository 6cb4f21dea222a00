using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.Presenters;
using System.Windows.Controls;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;
using GMap.NET.WindowsPresentation;
using GMap.NET;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Synotec.Win.Pages
{
	public partial class MappingPage : ScreenPageBase
	{
        public new MappingPR Presenter { get { return (MappingPR)base.Presenter; } }

        public MappingPage()
        {
            InitializeComponent();
        }

        protected override void AttachPage()
        {
            // MoreInfo starts collapsed on every attach.
            this.MoreInfo.Visibility = Visibility.Collapsed;
            Presenter.OnPinsChanged += SetAnnotations;
        }

        public override void DetachPage()
        {
            Presenter.OnPinsChanged -= SetAnnotations;
        }

        /// <summary>
        /// Once the map's template is applied, the markers shown so far are drawn.
        /// </summary>
        protected override void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            if (Presenter.Page?.Map.Annotations != null)
                SetAnnotations(Presenter.Page.Map.Annotations);
        }

        /// <summary>
        /// Replaces all markers, one per annotation, with the annotation kept in Tag. The view is
        /// not zoomed to fit them. A tap on a marker's pin selects the marker.
        /// </summary>
        public void SetAnnotations(VDynamicLayout<VMapAnnotation> annos)
        {
            if (this.Map.Map == null) return;
            this.Map.Map.Markers.Clear();
            foreach(var anno in annos.Children) {
                var marker = new GMapMarker(new PointLatLng(anno.Latitude, anno.Longitude)) { 
                    Tag = anno,
                    Shape = new Ellipse { Width = 14, Height = 14, Fill = Brushes.Red, Stroke = Brushes.White, StrokeThickness = 2 },
                    Offset = new Point(-7, -7)
                };
                marker.Shape.MouseLeftButtonUp += (s, e) => this.Map.Map.OnMarkerSelected?.Invoke(marker);
                this.Map.Map.Markers.Add(marker);
            }
        }
    }
}
