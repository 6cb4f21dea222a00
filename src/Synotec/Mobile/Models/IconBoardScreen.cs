using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Utils;
using LiteDB;
using ServiceStack.Text;
using SQLite;

namespace Synotec.Mobile.Models
{
	/// <summary>
	/// Class that is instantiated when the downloaded ScreenEntity describes an icon board screen
	/// </summary>
	[Collection ("Screen"),Table ("Screen")]
	public class IconBoardScreen: Screen
	{


		/// <summary>
		/// Gets the layout from the property ctx.
		/// </summary>
		/// <value>The layout</value>
		IconBoardDesign ctx;
		/// <summary>
		/// Deserialized from Json on first access and cached. Later changes to Json are ignored.
		/// </summary>
		[BsonIgnore][Ignore]
		public IconBoardDesign Layout {
			get {
				if (ctx == null)
					ctx = ServiceStack.Text.JsonSerializer.DeserializeFromString<IconBoardDesign>(Json);
				return ctx;
			}
		}

		/// <summary>
		/// How many tiles a row of the board holds, in landscape and in portrait.
		/// </summary>
		[BsonIgnore][Ignore]
		public int MaxIconsLandscape { get; set; } = 5;
		[BsonIgnore][Ignore]
		public int MaxIconsPortrait { get; set; } = 3;

	}
}
