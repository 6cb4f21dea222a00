using System.Linq;
using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace Synotec.Win.Pages
{
	public partial class MapCapturePage : ShelledPageBase
	{
        public new MapCapturePR Presenter { get { return (MapCapturePR)base.Presenter; } }

        public MapCapturePage()
        {
            InitializeComponent();
        }

        protected override void AttachPage()
        {
            // The pins and the centre reach the map each time the presenter changes them.
            this.Presenter.Page.Map.Annotations.ChildrenChanged = SetAnnotations;
            SetAnnotations(this.Presenter.Page.Map.Annotations);
        }

        public void SetAnnotations(VDynamicLayout<VMapAnnotation> annos)
        {
            // An empty title collapses the text block rather than leaving an empty line.
            this.WidgetTitle.Text = this.Presenter.Page.WidgetTitle.Text;
            if (string.IsNullOrEmpty(this.WidgetTitle.Text)) this.WidgetTitle.Visibility = Visibility.Collapsed; 
      

            // Markers are replaced, not merged. Each marker keeps its annotation in Tag. The map
            // control is made from the template first.
            this.Map.ApplyTemplate();
            this.Map.Map.Markers.Clear();
            foreach(var anno in annos.Where(a => a.Visible)) {
                this.Map.Map.Markers.Add(new GMapMarker(new PointLatLng(anno.Position.Latitude, anno.Position.Longitude)) { 
                    Tag = anno
                });
            }

            // Runs after every marker is added, so the fitted view covers them all; the map is then
            // centred on the presenter's centre (the pin).
            this.Map.Map.ZoomAndCenterMarkers(null);
            var centre = this.Presenter.Page.Map.Center;
            if (centre != null) this.Map.Map.Position = new PointLatLng(centre.Latitude, centre.Longitude);
        }
    }
}
