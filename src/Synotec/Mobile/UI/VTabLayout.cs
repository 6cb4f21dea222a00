/*
 * A dynamic layout whose children are buttons, with a TabsPerScreen count.
 */
namespace Synotec.Mobile.UI
{
    public class VTabLayout : VDynamicLayout<VButton>
    {
        public int TabsPerScreen { get; set; }
    }
}
