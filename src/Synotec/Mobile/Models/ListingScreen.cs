using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Utils;
using LiteDB;
using ServiceStack;
using ServiceStack.Text;
using SQLite;

namespace Synotec.Mobile.Models
{
	/// <summary>
	/// Class that is instantiated when the downloaded ScreenEntity is a liscene deterined by the ScreenType of 'Listing'
	/// </summary>
	[Collection ("Screen"),Table ("Screen")]
	public class ListingScreen: Screen
	{

		/// <summary>
		/// Gets the layout from the property ctx.
		/// </summary>
		/// <value>The layout</value>
		ListingDesign ctx;
		/// <summary>
		/// Deserialized once from Json and then cached for later reads.
		/// </summary>
		[Ignore][BsonIgnore]
		public ListingDesign Layout {
			get {
				if (ctx == null)
					ctx = ServiceStack.Text.JsonSerializer.DeserializeFromString<ListingDesign>(Json);
				return ctx;
			}
		}

		/// <summary>
		/// The design's control of the given type; null when the design has none.
		/// </summary>
		public ListingDesignControl GetControl(ListingDesignControlType type)
		{
			return Layout?.Controls?.FirstOrDefault(c => c.Type == type);
		}

		/// <summary>
		/// The design of the nav bar: the title bar control.
		/// </summary>
		[Ignore][BsonIgnore]
		public ListingDesignControl NavBarDesign => GetControl(ListingDesignControlType.titleBar);

		/// <summary>
		/// The search box shows unless the filter bar turns it off.
		/// </summary>
		[Ignore][BsonIgnore]
		public bool SearchVisible {
			get {
				var filterBar = GetControl(ListingDesignControlType.filterBar);
				return filterBar == null || filterBar.ShowSearch != false;
			}
		}

		/// <summary>
		/// The sort of the listing's rows, worked out by the listing when it loads.
		/// </summary>
		[Ignore][BsonIgnore]
		public List<RowSortOrder> DefaultSortField { get; set; }

		/// <summary>
		/// Extra space around each row, and dividers between the rows.
		/// </summary>
		[Ignore][BsonIgnore]
		public bool ShowExtraSpace { get; set; }
		[Ignore][BsonIgnore]
		public bool ShowDividers { get; set; } = true;

		/// <summary>
		/// Maps data source column names to header positions by exact, case-sensitive equality. A
		/// name bound by several headers adds every one of their indexes. Repeated column names add
		/// the indexes again, so Columns [A, A] with headers [A] gives [0, 0].
		/// </summary>
		public List<int> GetDSColumnBinds(List<HeaderConfig> headers)
		{
			//if no DS Columns then simply return an empty List
			if(Layout.DataSource == null || Layout.DataSource.Columns.IsEmpty())
				return new List<int>();

			//A list of validated indexes to use
			List<int> verifiedColumnIndexes = new List<int>();
			//Loop through the DS Columns
			foreach (var columnName in Layout.DataSource.Columns)
			{
				//Match the indexers that have the valid column name as defined in the headers ss the BoundColumn
				for (int colOffset = 0; colOffset < headers.Count; colOffset++)
				{
					if (headers[colOffset].BoundColumn == columnName)
						verifiedColumnIndexes.Add(colOffset);
				}
			}
			//finally return the list
			return verifiedColumnIndexes;
		}

	}
}
