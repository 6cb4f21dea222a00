/*
 * Holds one answer's question, form map and raw text, and builds its photo file name. It also
 * reads the raw text as a two-item latitude and longitude list, which feeds a map tile URL and a
 * signed display.
 */
using System;
using System.Globalization;
using Synotec.Common.Utils;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;

namespace Synotec.Mobile
{
	public class FormAnswer : FormAnswerBase<FormAnswer>
	{
		private string _questionText;
		private string _rawValue;

		/// <summary>
		/// The question this answers.
		/// </summary>
		public string ID { get; set; }

		/// <summary>
		/// The form map the question belongs to.
		/// </summary>
		public string FormMapId { get; set; }

		public string QuestionText
		{
			get { return _questionText; }
			set { _questionText = value; }
		}

		public string RawValue
		{
			// A null raw value reads as an empty string, so the coordinate helpers never parse
			// null.
			get { return _rawValue ?? ""; }
			set { _rawValue = value; }
		}

		public string GetImageFileName()
		{
			return AppConfig.PhotoFileName(ID, Value, FormMapId);
		}

		public double GetLatitude()
		{
			var answerCoordinates = CatalogueList.Parse(RawValue);
			// Anything but exactly two parsed items, such as an empty value, gives 0.
			var coordinates = answerCoordinates.Length == 2 ? answerCoordinates : null;
			return coordinates == null ? 0 : Convert.ToDouble(coordinates[0], CultureInfo.InvariantCulture);
		}

		public double GetLongitude()
		{
			var answerCoordinates = CatalogueList.Parse(RawValue);
			var coordinates = answerCoordinates.Length == 2 ? answerCoordinates : null;
			return coordinates == null ? 0 : Convert.ToDouble(coordinates[1], CultureInfo.InvariantCulture);
		}

		public Uri GetStaticMapImageUri()
		{
			return new Uri(GetStaticMapImageUrl());
		}

		public string GetStaticMapImageUrl()
		{
			var lat = GetLatitude();
			var lng = GetLongitude();
			// Fills the saved tile URL template with floor(lng*100), floor(lat*10) and 12. For
			// example, lat 47.36 and lng 8.75 give 875, 473 and 12. Each call rereads the settings
			// file.
			return string.Format(AppSettings.GetInstance().MapSettings.TileUrl, Math.Floor(lng * 100), Math.Floor(lat * 10), 12);
		}

		public string GetGPSDisplay()
		{
			var lat = GetLatitude();
			var lng = GetLongitude();
			// Zero counts as north or east. The letter carries the sign, so only magnitudes are
			// printed.
			return (lat >= 0 ? "N " : "S ") + Math.Abs(lat) + Environment.NewLine +
				   (lng >= 0 ? "E " : "W ") + Math.Abs(lng);
		}
	}
}
