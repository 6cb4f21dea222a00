/*
 * Bundles the positions and title passed when navigating to the map display.
 */
using System.Collections.Generic;
using Synotec.Common;

namespace Synotec.Mobile.Abstraction
{
	public class MapDisplayParameters
	{
		public List<GeoPosition> Points { get; set; }
		public string ScreenTitle { get; set; }
	}
}
