using System.Collections.Generic;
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
