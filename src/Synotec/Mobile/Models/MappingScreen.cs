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
	/// Class that is instantiated when the downloaded ScreenEntity describes a mapping screen
	/// </summary>
	[Collection ("Screen"),Table ("Screen")]
	public class MappingScreen: Screen
	{
		/// <summary>
		/// Gets the layout from the property ctx.
		/// </summary>
		/// <value>The layout</value>
		MappingDesign ctx;
		/// <summary>
		/// Deserialized once from Json and cached after that.
		/// </summary>
		[Ignore][BsonIgnore]
		public MappingDesign Layout {
			get {
				if (ctx == null)
					ctx = ServiceStack.Text.JsonSerializer.DeserializeFromString<MappingDesign>(Json);
				return ctx;
			}
		}

		/// <summary>
		/// Result order follows the data source columns, not the headers. If the data source is
		/// missing, has no columns, or matches no header, the result is an empty list. With Columns
		/// [Y, X] and headers [X, Y], the result is [1, 0].
		/// </summary>
		public List<int> GetDSColumnBinds(List<HeaderConfig> headers)
		{
			//if no DS Columns then simply return an empty List
			if (Layout.DataSource == null || Layout.DataSource.Columns.IsEmpty())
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
