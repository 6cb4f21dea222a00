using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Utils;
using LiteDB;
using ServiceStack;
using ServiceStack.Text;
using SQLite;
using NetFX = System.Net;

namespace Synotec.Mobile.Models
{
	/// <summary>
	/// Class that is instantiated when the downloaded ScreenEntity is a liscene deterined by the ScreenType of 'Detail'
	/// </summary>
	[Collection ("Screen"),Table ("Screen")]
	public class DetailScreen: Screen, IDisplayable
	{
		/// <summary>
		/// Gets the layout from the property ctx.
		/// </summary>
		/// <value>The layout</value>
	
		private DetailDesign ctx;
		/// <summary>
		/// Deserialized once from Json on first access. Later changes to Json are not picked up.
		/// </summary>
		[BsonIgnore][Ignore]
		public DetailDesign Layout {
			get {
				if (ctx == null)
					ctx = ServiceStack.Text.JsonSerializer.DeserializeFromString<DetailDesign>(Json);
				return ctx;
			}
		}

		/// <summary>
		/// Returns the indexes of headers whose BoundColumn equals a data source column, in data
		/// source order, using an exact case-sensitive match. With Columns [B, A] and headers [A,
		/// B, A], the result is [1, 0, 2]. If nothing matches, the list is empty.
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
