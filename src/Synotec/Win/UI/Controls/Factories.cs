namespace Synotec.Win.UI.Controls
{
	public static class Factories
	{
		/// <summary>
		/// Locations of the images the controls build themselves from.
		/// </summary>
		public static class FactorySettings
		{
			/// <summary>
			/// The colour wheel of TouchColorPicker, a resource of this program.
			/// </summary>
			public const string RGBWheel = "pack://application:,,,/Images/rgb_wheel.png";
		}
	}
}
