/*
 * Keeps screen definitions as rows in a local database, with their design files (config, layout,
 * elements, media) in a folder named after each row's Id. Versions of one screen share a ScreenKey
 * and differ by VersionNo, and every query except Get by Id treats only VersionNo above 0 as a
 * real version. FromDownload turns a server ScreenData into a row, writes the three JSV files and
 * queues the media downloads. The JSV string columns are parsed lazily into cached lists and a
 * config on first access. Create, Update and Delete set VersionNo, LastUpdated or
 * MarkedForDeletion before saving, and To<T> copies the stored columns into a subtype.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.ServiceModel.Screens.PrintingTemplates;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Data;
using Synotec.Mobile.Utils;
using Synotec.Mobile.Workers;
using LiteDB;
using ServiceStack;
using Serilog;
using SQLite;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// This class is serving as the baseclass for all application specific instances such as app screens or printing templates.<br/>
    /// It is responsible to handle the application data agnostic operations such as<br/>
    ///  - getting the entity<br/>
    ///  - downloading the entity<br/>
    ///  - creating/storing the entity locally<br/>
    ///  - downloading the application content for the entity
    /// </summary>
    [Collection("Screen"), Table("Screen")]
    public class Screen : IDisplayable
    {
        /// <summary>
        /// Caches filled on first read of DataSourceIds, MediaFiles and BaseConfig; later changes
        /// to the matching JSV column on the same instance are not seen.
        /// </summary>
        protected List<Guid> _dataSourceIds;
        protected List<string> _mediaFiles;
        private ScreenConfig _baseConfig;

        #region Storage Implementation
        /// <summary>
        /// Key for both the SQLite and the LiteDB mapping; a fresh instance gets a new Guid, which
        /// FromDownload replaces with the server Id.
        /// </summary>
        [PrimaryKey]
        [BsonId]
        public Guid Id { get; set; } = Guid.NewGuid();
        public int ProviderId { get; set; } = 0;
        /// <summary>
        /// Shared by all versions of one screen; GetLatest and GetAll(screenKey) group by it.
        /// </summary>
        public Guid ScreenKey { get; set; }
        public ScreenType ScreenType { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Create sets 1 and Update adds one; the version queries skip rows with 0 or less.
        /// </summary>
        public int VersionNo { get; set; }
        public string ExternalId { get; set; }
        public string Description { get; set; }
        public DateTime LastUpdated { get; set; }
        public string Icon { get; set; }
        public int DisplayOrder { get; set; } = 0;
        public bool IsHidden { get; set; } = false;
        /// <summary>
        /// Soft delete flag set by Delete; the row stays in the table.
        /// </summary>
        public bool MarkedForDeletion { get; set; }
        /// <summary>
        /// JSV text columns, read through DataSourceIds, MediaFiles and BaseConfig rather than
        /// directly.
        /// </summary>
        public string DataSourceJsv { get; set; }
        public string MediaFileJsv { get; set; }
        public string BaseConfigJsv { get; set; }
        /// <summary>
        /// A non-empty value on the latest version blocks Update of an IconBoard; the MediaFiles
        /// getter may fill it in.
        /// </summary>
        public string AppTemplateName { get; set; }

        public bool IsEditable => false;
        public string ETag { get; set; }

        #endregion Storage

        /// <summary>
        /// Gives, for example, "Orders (v3)".
        /// </summary>
        public override string ToString()
        {
            return $"{Name} (v{VersionNo})";
        }

        [Ignore, BsonIgnore]
        public bool HasPrintingTemplate => TemplateProvider.HasPrintingTemplate(this);

        /// <summary>
        /// Same folder that GetFilePath builds paths into.
        /// </summary>
        [Ignore, BsonIgnore]
        public string DataDirectory => Path.Combine(Config.ScreenRootDir, Id.ToString());

        /// <summary>
        /// The screen's design as JSON, converted from the JSV its config file keeps.
        /// </summary>
        [Ignore, BsonIgnore]
        public string Json
        {
            get
            {
                // Null when no config file exists, as when the download carried no ConfigJsv and
                // WriteFile skipped it.
                if (!File.Exists(ConfigJsvPath))
                    return null;
                // The scoped setting makes object-typed values come back as string dictionaries so
                // ToJson writes them as nested JSON; disposing the scope restores the setting
                // after the return.
                using (ServiceStack.Text.JsConfig.With(new ServiceStack.Text.Config { ConvertObjectTypesIntoStringDictionary = true }))
                    return File.ReadAllText(ConfigJsvPath).FromJsv<object>().ToJson();
            }
        }

        [BsonIgnore, Ignore]
        public List<Guid> DataSourceIds
        {
            // A null or empty column yields an empty list, so callers never get null.
            get { return _dataSourceIds ?? (_dataSourceIds = DataSourceJsv.IsNullOrEmpty() ? new List<Guid>() : DataSourceJsv.FromJsv<List<Guid>>()); }
        }

        [BsonIgnore, Ignore]
        public List<string> MediaFiles
        {
            get
            {
                if (_mediaFiles != null)
                    return _mediaFiles;
                _mediaFiles = MediaFileJsv.IsNullOrEmpty() ? new List<string>() : MediaFileJsv.FromJsv<List<string>>();
                // Side effect: a media list holding AppTemplate.zip sets AppTemplateName in
                // memory; it is stored only if the object is saved later.
                if (AppTemplateName.IsNullOrEmpty() && _mediaFiles.Contains("AppTemplate.zip"))
                    AppTemplateName = "AppTemplate.zip";
                return _mediaFiles;
            }
        }


        /// <summary>
        /// Null when BaseConfigJsv is empty.
        /// </summary>
        [BsonIgnore, Ignore]
        public ScreenConfig BaseConfig => _baseConfig ?? (_baseConfig = string.IsNullOrEmpty(BaseConfigJsv) ? null : BaseConfigJsv.FromJsv<ScreenConfig>());

        [BsonIgnore, Ignore]
        public string ConfigJsvPath => GetFilePath("config.jsv");

        [BsonIgnore, Ignore]
        public string ElementsJsvPath => GetFilePath("elements.jsv");

        [BsonIgnore, Ignore]
        public string LayoutJsvPath => GetFilePath("layout.jsv");

        /// <summary>
        /// Types missing from the map, such as FormDescription, give default(AppView).
        /// </summary>
        [BsonIgnore, Ignore]
        public AppView AppView => ScreenToViewMap.ContainsKey(ScreenType) ? ScreenToViewMap[ScreenType] : default(AppView);

        [BsonIgnore, Ignore]
        public bool HasFormulaParameter => MediaFiles.Any(p => p == "FormulaParameters.jsv");

        /// <summary>
        /// Only Form screens bind, to their first data source; SharedForm maps to the Form view but
        /// gets Guid.Empty here, as does a Form with no data sources.
        /// </summary>
        public Guid GetBindingSourceId() => (ScreenType == ScreenType.Form ? DataSourceIds.FirstOrDefault() : default(Guid));

        public static Dictionary<ScreenType, AppView> ScreenToViewMap = new Dictionary<ScreenType, AppView>()
        {
            { ScreenType.Form, AppView.Form },
            { ScreenType.SharedForm, AppView.Form },
            { ScreenType.Detail, AppView.Detail },
            { ScreenType.Listing, AppView.Listing },
            { ScreenType.IconBoard, AppView.IconBoard },
            { ScreenType.Mapping, AppView.Mapping },
        };

        /// <summary>
        /// Path.GetFileName strips any folder part, so "img/logo.png" becomes logo.png inside this
        /// screen's folder under ScreenRootDir.
        /// </summary>
        public string GetFilePath(string fileName) => Path.Combine(Config.ScreenRootDir, Id.ToString() + Path.DirectorySeparatorChar, Path.GetFileName(fileName));


        public static T Get<T>(Guid id) where T : Screen, new()
        {
            try
            {
                // Loads every row and filters in memory; null both when the Id is absent and when
                // reading fails.
                return AppDB.conn.GetAll<T>().FirstOrDefault(q => q.Id == id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading screens");
                return null;
            }
        }

        public static T GetLatest<T>(Guid screenKey) where T : Screen, new()
        {
            try
            {
                // Highest stored version for the key, with rows marked for deletion included;
                // versions 1, 2 and 3 give 3.
                return AppDB.conn.GetAll<T>().Where(s => s.ScreenKey == screenKey && s.VersionNo > 0)
                    .OrderByDescending(p => p.VersionNo).FirstOrDefault(p => p.VersionNo > 0);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading screens");
                return null;
            }
        }

        public static T Get<T>(string name, int version) where T : Screen, new()
        {
            try
            {
                // A version of 0 or less returns null without reading; the name must match exactly
                // and the first row found wins.
                return version <= 0 ? null : AppDB.conn.GetAll<T>().FirstOrDefault(s => s.Name == name && s.VersionNo == version);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading screens");
                return null;
            }

        }

        /// <summary>
        /// Gets all available versions of a screen, ordered by the latest versionen first.<br/>
        /// The first entry is always the latest version (VersionNo)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="screenKey"></param>
        /// <returns></returns>
        public static List<T> GetAll<T>(Guid screenKey) where T : Screen, new()
        {
            try
            {
                // Rows marked for deletion are included here; a read error gives an empty list
                // instead of null.
                return AppDB.conn.GetAll<T>().Where(s => s.ScreenKey == screenKey && s.VersionNo > 0).OrderByDescending(p => p.VersionNo).ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading screens");
                return new List<T>();
            }
        }

        /// <summary>
        /// Gets all active versions of screens, that is screens where the VersionNo > 0
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="ignoreMarkForDeleted"></param>
        /// <returns></returns>
        public static List<T> GetAll<T>(ScreenType? type = null, bool ignoreMarkForDeleted = false) where T : Screen, new()
        {
            try
            {
                // Passing ignoreMarkForDeleted = true keeps deleted rows; results go by
                // DisplayOrder, lowest first.
                return AppDB.conn.GetAll<T>().Where(s => !s.MarkedForDeletion || ignoreMarkForDeleted)
                    .Where(s => s.VersionNo > 0 && (type == null || s.ScreenType == type))
                    .OrderBy(p => p.DisplayOrder).ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error reading screens");
                return new List<T>();
            }
        }


        /// <summary>
        /// True when a screen not deleted takes its rows from the data source.
        /// </summary>
        public static bool IsUsedByAnyScreen(Guid dataSourceId)
        {
            // Uses the defaults of GetAll, so deleted rows and versions of 0 or less are skipped,
            // whatever their type.
            return GetAll<Screen>().Any(s => s.DataSourceIds.Contains(dataSourceId));
        }

        /// <summary>
        /// gettig a list of all screens to be displayed in an icon board - so used bye luncher and form description, also shared forms
        /// </summary>
        /// <param name="excludeId"></param>
        /// <returns></returns>
        public static List<IconBoardDesignControl> GetAllAsIcons(Guid excludeId)
        {
            var serverDefaultStartId = new Configurator().Val(Config.Val.StartScreenId).ToGuid();
            var icons = AppDB.conn.GetAll<Screen>()
                .Where(s => !s.MarkedForDeletion && s.VersionNo > 0
                            && (s.ScreenType == ScreenType.IconBoard
                                || s.ScreenType == ScreenType.Form
                                || s.ScreenType == ScreenType.FormDescription
                                || s.ScreenType == ScreenType.Listing
                                || s.ScreenType == ScreenType.SharedForm))
                .Where(d => d.ScreenKey.ToString() != excludeId.ToString())
                .ToList().Select(s => new IconBoardDesignControl
                {
                    AccentColor = "#AEEB311D",
                    FontColor = "#AEEB311D",
                    IconText = s.Name,
                    StorageVersionNo = s.VersionNo,
                    ScreenKey = s.ScreenKey,
                    Icon = s.Icon,
                    Tag = s.ScreenKey,
                    Width = 120,
                    Height = 110,
                    IconFontIcon = "fa fa-file-text-o",
                    IconSize = 14,
                    Name = s.Name,
                    DisplayOrder = s.DisplayOrder,

                }).ToList();
            // List.Sort is not stable, so icons with equal DisplayOrder may come out in any order.
            icons.Sort((d1, d2) => d1.DisplayOrder.CompareTo(d2.DisplayOrder));
            return icons;
        }



        public virtual void Create()
        {
            // Always starts at version 1 and inserts this instance's Id as a new row.
            VersionNo = 1;
            LastUpdated = DateTime.Now;
            AppDB.conn.Insert(this);
        }

        public virtual void Update()
        {
            // An IconBoard whose latest version has an app template shows an alert and is not
            // saved.
            if (ScreenType == ScreenType.IconBoard && IsLockedByApplication())
                return;

            // The same row is rewritten with the next number, so version 3 becomes 4 under the
            // same Id.
            VersionNo++;
            LastUpdated = DateTime.Now;
            AppDB.conn.Update(this);
        }

        private bool IsLockedByApplication()
        {
            // Checks the latest stored version of the key, not this instance's own
            // AppTemplateName.
            var currentPortal = GetLatest<Screen>(ScreenKey);
            if (currentPortal != null && !currentPortal.AppTemplateName.IsNullOrEmpty())
            {
                Dialogs.ShowAlert("This screen can't be edited because it comes from another application.", "An application is associated to this screen", "OK");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The row stays marked, so Get by Id, GetLatest and GetAll(screenKey) still return it;
        /// only the file folder is removed.
        /// </summary>
        public virtual void Delete()
        {
            LastUpdated = DateTime.Now;
            MarkedForDeletion = true;
            AppDB.conn.Update(this);
            // delete ficheros
            var app = Id.ToString();
            var directory = Path.Combine(Config.ScreenRootDir, app);
            directory.DeleteDirectory();
        }

        /// <summary>
        /// Priority is passed unchanged to the transfer scheduler for each media file; IsHidden is
        /// not copied and stays false.
        /// </summary>
        public static Screen FromDownload(ScreenData data, int priority)
        {
            var screen = new Screen
            {
                Id = data.Id,
                ProviderId = data.ProviderId,
                AppTemplateName = data.AppTemplateName,
                BaseConfigJsv = data.BaseConfigJsv,
                DataSourceJsv = data.DataSourceJsv,
                MediaFileJsv = data.MediaFileJsv,
                Description = data.Description,
                DisplayOrder = data.DisplayOrder,
                Name = data.Name,
                ExternalId = data.ExternalId,
                Icon = data.Icon,
                LastUpdated = data.LastUpdated,
                MarkedForDeletion = false,
                ScreenKey = data.ScreenKey,
                ScreenType = data.ScreenType,
                VersionNo = data.VersionNo,
                ETag =  data.ETag
            };
            Log.Verbose("Save Screen, Id={0}", data.Id);
            AppDB.conn.Insert(screen);
            // Files are written after the insert; a null text leaves that file absent.
            screen.WriteFile(screen.ConfigJsvPath, data.ConfigJsv);
            screen.WriteFile(screen.LayoutJsvPath, data.LayoutJsv);
            screen.WriteFile(screen.ElementsJsvPath, data.ElementsJsv);
            // FormulaParameters.jsv is not queued, though HasFormulaParameter still finds it in
            // the list; reading MediaFiles here may set AppTemplateName after the row was
            // inserted.
            foreach (var file in screen.MediaFiles.Where(f => f != "FormulaParameters.jsv"))
                screen.ScheduleFileDownload(file, priority);
            return screen;
        }

        private void WriteFile(string path, string text)
        {
            if (text == null)
                return;
            // The screen folder may not exist yet for a new Id, so it is created before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void ScheduleFileDownload(string fileName, int priority)
        {
            // The scheduler gets the path relative to AppSettings.DataDirectory together with the
            // owning screen's Id.
            TransferScheduler.FileDownload(Path.GetRelativePath(AppSettings.DataDirectory, GetFilePath(fileName)), Id, TransferType.ScreenFile, priority);
        }
    }

    public static class ScreenExtensions
    {
        /// <summary>
        /// Null gives null; only stored columns are copied, so the new instance parses its JSV
        /// caches again on first use.
        /// </summary>
        public static T To<T>(this Screen s) where T : Screen, new()
        {
            return s == null
                ? null
                : new T
                {
                    Id = s.Id,
                    ProviderId = s.ProviderId,
                    AppTemplateName = s.AppTemplateName,
                    BaseConfigJsv = s.BaseConfigJsv,
                    DataSourceJsv = s.DataSourceJsv,
                    MediaFileJsv = s.MediaFileJsv,
                    Description = s.Description,
                    DisplayOrder = s.DisplayOrder,
                    IsHidden = s.IsHidden,
                    Name = s.Name,
                    ExternalId = s.ExternalId,
                    Icon = s.Icon,
                    LastUpdated = s.LastUpdated,
                    MarkedForDeletion = s.MarkedForDeletion,
                    ScreenKey = s.ScreenKey,
                    ScreenType = s.ScreenType,
                    VersionNo = s.VersionNo,
                    ETag = s.ETag
                };
        }
    }
}
