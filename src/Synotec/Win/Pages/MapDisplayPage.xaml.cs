using System.Linq;
using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.Presenters;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.UI;
using GMap.NET.WindowsPresentation;
using System.Windows.Controls;
using GMap.NET;
using GMap.NET.MapProviders;

namespace Synotec.Win.Pages
{
	public partial class MapDisplayPage : ShelledPageBase
	{
        public MapDisplayPR Presenter { get { return (MapDisplayPR)this.PagePresenter; } }

        
        protected override void AttachPage()
        {
        }

        /// <summary>
        /// Replaces all markers with one per annotation, each tagged with its annotation. Unlike
        /// the capture page, the view is not re-zoomed to fit them.
        /// </summary>
        public void SetAnnotations(VDynamicLayout<VMapAnnotation> annos)
        {
            this.Map.Markers.Clear();
            foreach(var marker in annos.ViewModel.Annotations.Select(anno => new GMapMarker(new PointLatLng(anno.Coordinates.Latitude, anno.Coordinates.Longitude)) { Tag = anno })) {
                this.Map.Markers.Add(marker);
            }
        }
        
    }
}
