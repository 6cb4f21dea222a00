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

namespace Synotec.Win.Pages
{
	public partial class MappingPage : ScreenPageBase
	{
        public MappingPR Presenter { get { return (MappingPR)this.PagePresenter; } }

        protected override void AttachPage()
        {
            // MoreInfo starts collapsed on every attach.
            this.MoreInfo.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Replaces all markers, one per annotation, with the annotation kept in Tag. The view is
        /// not zoomed to fit them.
        /// </summary>
        public void SetAnnotations(VDynamicLayout<VMapAnnotation> annos)
        {
            this.Map.Markers.Clear();
            foreach(var anno in annos.ViewModel.Annotations) {
                this.Map.Markers.Add(new GMapMarker(new PointLatLng(anno.Coordinates.Latitude, anno.Coordinates.Longitude)) { 
                    Tag = anno
                });
            }
        }
    }
}
