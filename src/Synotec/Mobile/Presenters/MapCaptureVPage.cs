using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	/// <summary>
	/// View for map capture; it holds only the map control and the widget title.
	/// </summary>
	public class MapCaptureVPage : VPage
	{
		#region Public Properties
		public VMapView Map { get; set; }
		public VLabel WidgetTitle { get; set; }
		#endregion
	}
}
