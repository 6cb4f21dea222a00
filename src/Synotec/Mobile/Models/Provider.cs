/*
 * Holds one provider's settings as a row that either LiteDB or SQLite can store, with its app
 * config, add-ons and metadata kept as raw JSV strings. Config, AddOns and MetaData turn those
 * strings into objects on first read and keep the result, so later changes to the strings are not
 * seen by them. The static FromDownload inserts or updates the row by Id from downloaded data. The
 * instance FromDownload compares the icon and letterhead entries in the incoming config with those
 * in the current Config, then replaces Config. Logo and letterhead paths come from PrimaryUrl and
 * Name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.Utils;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;
using Synotec.Mobile.Workers;
using LiteDB;
using ServiceStack;
using SQLite;
using JsonSerializer = ServiceStack.Text.JsonSerializer;

namespace Synotec.Mobile.Models {

	public class Provider
	{
		/// <summary>
		/// The maker's own providers (test and production), each given a default login.
		/// </summary>
		public const int DRATAREN_PROVIDERID = 1;
		public const int DRATAREN_PROD_PROVIDERID = 2;

		private int id;

		/// <summary>
		/// The key in both stores; the static FromDownload looks rows up by this value.
		/// </summary>
		[BsonId][PrimaryKey]
		public int Id
		{
			get{ return id; }
			set{ id = value; }
		}

		private string name;
		public string Name
		{
			get{ return name; }
			set{ name = value; }
		}

		private DateTime lastUpdated;
		public DateTime LastUpdated
		{
			get{ return lastUpdated; }
			set{ lastUpdated = value; }
		}

		/// <summary>
		/// Assumed true until a download says otherwise; a false value makes the instance
		/// FromDownload fetch the logo again.
		/// </summary>
		private bool hasLogo = true;
		public bool HasLogo
		{
			get{ return hasLogo; }
			set{ hasLogo = value; }
		}

		private bool hasLetterhead = true;
		public bool HasLetterhead
		{
			get{ return hasLetterhead; }
			set{ hasLetterhead = value; }
		}

		private string primaryUrl;
		public string PrimaryUrl
		{
			get{ return primaryUrl; }
			set{ primaryUrl = value; }
		}
		private string secondaryUrl;
		public string SecondaryUrl
		{
			get{ return secondaryUrl; }
			set{ secondaryUrl = value; }
		}
		private string tertiaryUrl;
		public string TertiaryUrl
		{
			get{ return tertiaryUrl; }
			set{ tertiaryUrl = value; }
		}
		private string publicKey;
		public string PublicKey
		{
			get{ return publicKey; }
			set{ publicKey = value; }
		}

		private string eTag;
		public string ETag
		{
			get{ return eTag; }
			set{ eTag = value; }
		}

		private string translationsETag;
		public string TranslationsETag {
			get{ return translationsETag; }
			set{ translationsETag = value; }
		}

		private string appConfigJsv;
		public string AppConfigJsv
		{
			get{ return appConfigJsv; }
			set{ appConfigJsv = value; }
		}

		private string addOnsJsv;
		public string AddOnsJsv
		{
			get{ return addOnsJsv; }
			set{ addOnsJsv = value; }
		}

		private string metaDataJsv;
		public string MetaDataJsv
		{
			get{ return metaDataJsv; }
			set{ metaDataJsv = value; }
		}

		private MeasurementType measurementType;
		public MeasurementType MeasurementType
		{
			get { return measurementType; }
			set { measurementType = value; }
		}

		public override string ToString ()
		{
			return Name;
		}

		[Ignore][BsonIgnore]
		public string LogoPath {
			get {
				// For Name "Demo" this is "Demo_logo.png" inside the icon cache directory that
				// HostNames gives for PrimaryUrl.
				return Path.Combine (HostNames.GetIconCacheDirectory (PrimaryUrl), LogoFileName);
			}
		}
		[Ignore][BsonIgnore]
		public string LogoFileName {
			get {
				return Name + "_logo.png";
			}
		}

		[Ignore][BsonIgnore]
		public string LetterheadPath {
			get {
				// Unlike the logo, the letterhead sits in the assets directory for PrimaryUrl.
				return Path.Combine (HostNames.GetAssetsDirectory (PrimaryUrl), LetterheadFileName);
			}
		}

		[Ignore][BsonIgnore]
		public string LetterheadFileName {
			get {
				return Name + "_letterhead.png";
			}
		}

		public string DecryptPublicKey ()
		{
			return HostNames.DecryptPublicKey (PublicKey);
		}

		private AppConfigData config;
		[BsonIgnore]
		[Ignore]
		public AppConfigData Config {
			get {
				// An empty or null AppConfigJsv gives a default AppConfigData rather than null.
				if (config == null) {
					if (string.IsNullOrEmpty (AppConfigJsv))
						config = new AppConfigData ();
					else
						config = JsonSerializer.DeserializeFromString<AppConfigData> (AppConfigJsv);
				}
				return config;
			}
			set {
				// Assigning replaces only the cached object; AppConfigJsv keeps its old text.
				config = value;
			}
		}

		List<FeatureAddOn> addOns;
		[BsonIgnore]
		[Ignore]
		public List<FeatureAddOn> AddOns {
			get {
				if (addOns == null) {
					// Empty AddOnsJsv yields an empty list, so callers need no null check.
					if (string.IsNullOrEmpty (AddOnsJsv))
						addOns = new List<FeatureAddOn> ();
					else
						addOns = JsonSerializer.DeserializeFromString<List<FeatureAddOn>> (AddOnsJsv);
				}
				return addOns;
			}
		}

		List<KeyValue> metaData;
		[BsonIgnore]
		[Ignore]
		public List<KeyValue> MetaData {
			get {
				if (metaData == null) {
					if (string.IsNullOrEmpty (MetaDataJsv))
						metaData = new List<KeyValue> ();
					else
						metaData = JsonSerializer.DeserializeFromString<List<KeyValue>> (MetaDataJsv);
				}
				return metaData;
			}
		}

		public static Provider Get ()
		{
			Provider provider = Db.GetDefaultProvider ();

			return provider;
		}

		public void Create ()
		{
			Db.Create<Provider> (this);
		}

		public void Update ()
		{
			// The two counts from Db.Update are read and discarded.
			int i, j;
			Db.Update<Provider> (this, out i, out j);
		}

		public void Delete ()
		{
			int i, j;
			Db.Delete<Provider> (this, out i, out j);
		}

		/// <summary>
		/// Stores the downloaded provider, as a new one or over the one with its Id.
		/// </summary>
		public static void FromDownload (ProviderData data)
		{
			int i, j;
			// A null result means no stored provider has this Id, so a new one is made with it.
			var provider = DbHelper.GetUsersConnection ().Get<Provider> (data.Id);
			var isNew = provider == null;
			if (isNew)
				provider = new Provider { Id = data.Id };
			provider.Name = data.Name;
			provider.PrimaryUrl = data.PrimaryUrl;
			provider.SecondaryUrl = data.SecondaryUrl;
			provider.TertiaryUrl = data.TertiaryUrl;
			provider.PublicKey = data.PublicKey;
			provider.HasLogo = data.HasLogo;
			provider.HasLetterhead = data.HasLetterhead;
			provider.ETag = data.ETag;
			provider.AddOnsJsv = data.AddOnsJsv;
			provider.MetaDataJsv = data.MetaDataJsv;
			// Set to local time at the moment of storing, not taken from the download.
			provider.LastUpdated = DateTime.Now;
			if (isNew)
				provider.Create ();
			else
				provider.Update ();
		}

		public void FromDownload (AppConfigData data, Transfer fromTransfer)
		{

			// Entries are matched by the exact name "Icon"; a null name counts as an empty string
			// and never matches.
			var newIcon = data.CustomIcons.Or (null).Find (n => (n.Name ?? "") == "Icon");
			var oldIcon = this.Config.CustomIcons.Or (null).Find (n => (n.Name ?? "") == "Icon");

			string iconFileName;

			iconFileName = LogoPath;

			// True when the current config has no Icon entry, or both have one with different
			// ETags. If the current config has one but the new does not, this is false. Example:
			// ETags "a" and "b" give true.
			bool hasIconChanged = oldIcon == null || (newIcon != null && newIcon.ETag != oldIcon.ETag);
			// A fetch is also set up when HasLogo is false or the file is not on disk, even if the
			// ETags match.
			if (hasIconChanged || !HasLogo || !System.IO.File.Exists (iconFileName)) {
				var provHostNames = new HostNames (PrimaryUrl);
				// The file URL is the Transfer host of PrimaryUrl, a slash, then this transfer's
				// Uri for the provider's Id and action "Icon".
				var iconTransfer = new Transfer () { Entity = $"Provider", Item = this.Id.ToString (), Action = "Icon" };

				var iconDownloader = new FileDownloader (iconFileName, $"{provHostNames.Transfer}/{iconTransfer.Uri}");

			}

			var newLH = data.CustomIcons.Or (null).Find (n => (n.Name ?? "") == "Letterhead");
			var oldLH = this.Config.CustomIcons.Or (null).Find (n => (n.Name ?? "") == "Letterhead");

			string lhFileName;

			lhFileName = LetterheadPath;

			// Same rule as for the icon, applied to the "Letterhead" entry.
			bool hasLetterheadChanged = oldLH == null || (newLH != null && newLH.ETag != oldLH.ETag);
			if (hasLetterheadChanged || !HasLetterhead || !System.IO.File.Exists (lhFileName)) {
				var provHostNames = new HostNames (PrimaryUrl);
				var lhTransfer = new Transfer () { Entity = $"Provider", Item = this.Id.ToString (), Action = "Letterhead" };

				var lhDownloader = new FileDownloader (lhFileName, $"{provHostNames.Transfer}/{lhTransfer.Uri}");

			}

			// Config is replaced only now because both comparisons above read the old entries
			// through this.Config; swapping it first would compare the new config with itself.
			Config = data;

		}
	}
}
