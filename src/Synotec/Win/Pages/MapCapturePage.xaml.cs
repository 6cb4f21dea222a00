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
        public MapCapturePR Presenter { get { return (MapCapturePR)this.PagePresenter; } }

        protected override void AttachPage()
        {
            this.Map.isQuathTrayCentreVisible = true;
        }

        public void SetAnnotations(VDynamicLayout<VMapAnnotation> annos)
        {
            // An empty title collapses the text block rather than leaving an empty line.
            this.WidgetTitle.Text = annos.ViewModel.Text;
            if (string.IsNullOrEmpty(annos.ViewModel.Text)) this.WidgetTitle.Visibility = Visibility.Collapsed; 
      

            // Markers are replaced, not merged. Each marker keeps its annotation in Tag.
            this.Map.Markers.Clear();
            foreach(var anno in annos.ViewModel.Annotations) {
                this.Map.Markers.Add(new GMapMarker(new PointLatLng(anno.Coordinates.Latitude, anno.Coordinates.Longitude)) { 
                    Tag = anno
                });
            }

            // Runs after every marker is added, so the fitted view covers them all.
            this.Map.ZoomAndCenterMarkers(null);
        }
    }
}
