/*
 * Request and result types for a GET route lookup. MapRoutingTx carries an access key, a route
 * type and source and destination geo strings. MapRoutingResponse returns the time, distance and
 * waypoints.
 */
using System.Collections.Generic;
using ServiceStack;
using Synotec.Common.ServiceModel.Mobile;

namespace Synotec.Common.ServiceModel.Mobile
{
    [Route("/mobile/v2/maprouting", "GET")]
    public class MapRoutingTx
    {
        public string AccessKey { get; set; }
        public MapRouteType RouteType { get; set; }
        public string SourceGeoString { get; set; }
        public string DestinationGeoString { get; set; }
    }

    public class MapRoutingResponse
    {
        public bool HasRoute { get; set; }
        public int Time { get; set; }
        public int Distance { get; set; }
        public List<GeoPoint> RouteWayPoints { get; set; }
    }
}
