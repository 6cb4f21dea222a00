using System;
using System.Collections.Generic;
using System.IO;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Utils;
using LiteDB;
using ServiceStack.Text;
using SQLite;
using TextExtensions = Synotec.Common.TextExtensions;

namespace Synotec.Mobile.Models
{
	/// <summary>
	/// Class that is instantiated when the downloaded ScreenEntity describes a form screen
	/// </summary>
	[Collection ("Screen"),Table ("Screen")]
	public class FormScreen: Screen
	{
		/// <summary>
		/// A local cache of the FormConfig object that gets built from the Json string property
		/// </summary>
		FormConfig config;
		/// <summary>
		/// Returns the quoted text before the prefix on the first line that contains it; the prefix
		/// match ignores case. If no line holds the prefix, the result is null.
		/// </summary>
		[BsonIgnore][Ignore]
		public string RememberedInstanceXmlPath
		{
			get
			{
				if (!string.IsNullOrEmpty(this.InstanceXml))
				{
					foreach (var xmlLine in this.InstanceXml.ToLines())
					{
						int start = xmlLine.IndexOf(AppReferences.RememberedInstanceXmlPathPrefix, StringComparison.InvariantCultureIgnoreCase);
						if (start != -1)
						{
							return xmlLine.Left(start).SubstringBetween(TextExtensions.DblQuote, TextExtensions.DblQuote);
						}
					}
				}
				return null;
			}
		}
		/// <summary>
		/// The form's XForm template, as kept among the screen's files.
		/// </summary>
		[BsonIgnore][Ignore]
		public string InstanceXml => File.Exists(GetFilePath(AppTemplatePath)) ? File.ReadAllText(GetFilePath(AppTemplatePath)) : null;

		[BsonIgnore][Ignore]
		public string RememberedFilesDirectoryPath
		{
			get
			{
				// Null whenever no remembered instance path is found.
				if (!string.IsNullOrEmpty(RememberedInstanceXmlPath))
				{
					return Path.GetDirectoryName(RememberedInstanceXmlPath);
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the file name of the form's template.
		/// </summary>
		/// <value>The template file name.</value>
		[Ignore][BsonIgnore]
		public string AppTemplatePath {
			get
			{
				// Returns a file name only, with no directory. A template named "Intake" gives
				// "Intake.xml".
				return this.Config.Design.TemplateName + ".xml";
			}
		}

		[BsonIgnore][Ignore]
		public FormConfig Config
		{
			get
			{
				if (config == null)
				{
					config = ServiceStack.Text.JsonSerializer.DeserializeFromString<FormConfig>(Json);
				}
				return config;
			}
		}

		/// <summary>
		/// The List of FormElement MetaData/UI a form is to be rendered as...used to render the XAML
		/// </summary>
		List<FormElement> elementList;
		[BsonIgnore][Ignore]
		public List<FormElement> Elements
		{
			get
			{
				// Holds the same list object as Config.Elements, so edits through either one
				// affect both.
				if (elementList == null)
					elementList = Config.Elements;

				return elementList;
			}
		}

		/// <summary>
		/// Shared by every FormScreen in the process and never persisted, so numbering starts again
		/// after a restart. The first call for a key returns 1, and later calls return 2, 3, and so
		/// on.
		/// </summary>
		static Dictionary<Guid, int> instanceCounters = new Dictionary<Guid, int>();
		public static int GetNextCounter(Guid screenKey)
		{
			int count;
			if (instanceCounters.TryGetValue(screenKey, out count))
			{
				count++;
				instanceCounters[screenKey] = count;
				return count;
			}
			instanceCounters[screenKey] = count = 1;
			return count;

		}
	}
}
