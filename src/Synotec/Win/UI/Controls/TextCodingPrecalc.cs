namespace Synotec.Win.UI.Controls
{
	/// <summary>
	/// Fixed texts the map markers and the colour picker use.
	/// </summary>
	public static class TextCodingPrecalc
	{
		public const string MarkerFontFamily = "Segoe UI";

		/// <summary>
		/// Name DrawingVisualFx registers its Effect dependency property under.
		/// </summary>
		public const string EffectPropertyName = "Effect";

		public const string PickerBackground = "#F2FFFFFF";
	}
}
