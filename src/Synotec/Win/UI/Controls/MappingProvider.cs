/*
 * Defines one map provider, built on the OpenStreetMap provider base, that has no overlays and
 * returns no tile image for any position or zoom. Its only instance is created by the static
 * constructor and exposed as Instance, because the constructor is private.
 */
using GMap.NET;
using GMap.NET.MapProviders;

namespace Synotec.Win.UI.Controls
{
    public class MappingProvider : OpenStreetMapProviderBase
    {
        /// <summary>
        /// An empty array, so Overlays never returns null.
        /// </summary>
        private  GMapProvider[] _Overlays = new GMapProvider[0];
        
	    public static readonly MappingProvider Instance;

        public override GMapProvider[] Overlays
        {
            get { return this._Overlays; }
        }

        private MappingProvider()
        {
        }

        static MappingProvider()
        {
            
            Instance = new MappingProvider();
        }

        public override System.Guid Id
        {
            get { return System.Guid.Empty; }
        }

        public override string Name
        {
            get { return "Ortodep"; }
        }

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            // Returns null for every tile, so this provider supplies no imagery of its own.
            return null;
        }
    }
}
