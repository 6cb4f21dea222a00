/*
 * Shows a presenter's map annotations as markers and its route on the map control, redrawing when
 * the presenter raises its change events. AttachPage subscribes to both events and DetachPage
 * removes them. OnPageLoaded draws the annotations already there before loading, because
 * SetAnnotations does nothing while the inner map is still null.
 */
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
        public new MapDisplayPR Presenter { get { return (MapDisplayPR)base.Presenter; } }

        public MapDisplayPage()
        {
            InitializeComponent();
        }
        
        protected override void AttachPage()
        {
            Presenter.OnAnnotationsChanged += SetAnnotations;
            Presenter.OnRouteChanged += ShowRoute;
        }

        public override void DetachPage()
        {
            Presenter.OnAnnotationsChanged -= SetAnnotations;
            Presenter.OnRouteChanged -= ShowRoute;
        }

        /// <summary>
        /// Once the map's template is applied, the positions shown so far are drawn.
        /// </summary>
        protected override void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            if (Presenter.Page?.Map.Annotations != null)
                SetAnnotations(Presenter.Page.Map.Annotations);
        }

        void ShowRoute(System.Collections.Generic.List<Synotec.Common.GeoPoint> wayPoints)
        {
            // A null route is passed on as an empty list, so the control always gets a list.
            this.Map.ShowRoute(wayPoints ?? new System.Collections.Generic.List<Synotec.Common.GeoPoint>());
        }

        public void SetAnnotations(VDynamicLayout<VMapAnnotation> annos)
        {
            if (this.Map.Map == null) return;
            this.Map.Map.Markers.Clear();
            // Route entries are left out; every other annotation becomes one marker with the
            // annotation kept in Tag.
            foreach(var marker in annos.Children.Where(anno => !(anno is VMapRoute)).Select(anno => new GMapMarker(new PointLatLng(anno.Latitude, anno.Longitude)) { Tag = anno })) {
                this.Map.Map.Markers.Add(marker);
            }
            // With no annotations the position stays as it was; otherwise the map centres on the
            // first one, without zooming to fit the markers.
            if (annos.Count > 0) this.Map.Map.Position = new PointLatLng(annos[0].Latitude, annos[0].Longitude);
        }
        
    }
}
