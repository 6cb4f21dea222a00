using System.Collections.Generic;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// An ordered list of map annotations, such as the stops of a route.
    /// </summary>
    public class VMapAnnotationList : List<VMapAnnotation>
    {
        public VMapAnnotationList()
        {
        }

        public VMapAnnotationList(IEnumerable<VMapAnnotation> annotations) : base(annotations)
        {
        }
    }
}
