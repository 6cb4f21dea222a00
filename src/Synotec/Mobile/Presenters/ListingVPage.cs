using Synotec.Mobile.Presenters;
using TorriTia.Core;
using Synotec.Mobile.UI;
using Synotec.Mobile.Models;
using Synotec.Common.ServiceModel.Screens;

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

        /// <summary>
        /// What the list shows when it has no rows: the list's empty label.
        /// </summary>
        public string ListEmptyView {
            get { return ItemsList?.EmptyLabel; }
            set { if (ItemsList != null) ItemsList.EmptyLabel = value; }
        }
    }

}
