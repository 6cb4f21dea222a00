/*
 * Holds a map screen's controls (a search box, a filter button, a map view and an info label) as
 * plain settable properties with no behaviour of their own.
 */
using Xamarin.Forms;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
	/// <summary>
	/// Each property reads and writes its backing field directly, with no check or change
	/// notification, so every control stays null until something assigns it.
	/// </summary>
	public class MappingVPage : VPage
	{
	    private VTextBox _searchBox;
	    private VButton _filterBtn;
	    private VMapView _map;
	    private VLabel _moreInfo;
	    public VTextBox SearchBox
	    {
	        get { return _searchBox; }
	        set { this._searchBox = value; }
	    }

	    public VButton FilterBtn
	    {
	        get { return _filterBtn; }
	        set { this._filterBtn = value; }
	    }

	    public VMapView Map
	    {
	        get { return _map; }
	        set { this._map = value; }
	    }

	    public VLabel MoreInfo
	    {
	        get { return _moreInfo; }
	        set { this._moreInfo = value; }
	    }
	}
}
