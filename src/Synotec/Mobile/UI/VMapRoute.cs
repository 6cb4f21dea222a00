namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A route on a map: an annotation that holds the route's stops in order.
    /// </summary>
    public class VMapRoute : VMapAnnotation
    {
        VMapAnnotationList _Annotations = new VMapAnnotationList();

        public VMapAnnotationList Annotations
        {
            get { return _Annotations; }
            set { _Annotations = value; }
        }
    }
}
