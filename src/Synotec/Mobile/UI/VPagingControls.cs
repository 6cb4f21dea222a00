/*
 * A layout holding first, previous, next and last page buttons and a page label.
 */
namespace Synotec.Mobile.UI
{
    public class VPagingControls : VLayout
    {
        public VButton PageFirst { get; set; }
        public VButton PagePrevious { get; set; }
        public VLabel PageLabel { get; set; }
        public VButton PageNext { get; set; }
        public VButton PageLast { get; set; }
    }
}
