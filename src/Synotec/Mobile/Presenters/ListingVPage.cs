using Synotec.Mobile.Presenters;
using TorriTia.Core;
using Synotec.Mobile.UI;
using TorriTia.Core.Logging;
using Synotec.Mobile.Models;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.ServiceModel.Api;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Page layout for an item listing, with search box, filter button, item list and extra
    /// information label.
    /// </summary>
    public class ListingVPage : VPage
    {
        public VTextBox SearchBox { get; set; }
        public VButton FilterBtn { get; set; }
        public VListView ItemsList { get; set; }
        public VLabel MoreInfo { get; set; }
    }

}
