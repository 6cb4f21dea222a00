/*
 * Keeps the record of a completed form in the history store and its answers as files in numbered
 * folders named after the entry's Id. A new entry is built from a form definition by New, and Save
 * copies in the details of the filled-in form, picks an Id and writes the answers file before the
 * record itself. The static members query, count and delete records through the same store that
 * FileHelper.HistoryStorage returns, and expiry uses one rule throughout: ExpireDate of
 * DateTime.MinValue means the entry never expires.
 */
using System;
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using LiteDB;
using Serilog;
using SQLite;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// A History Entry represents a Form Screen that has been completed.
    /// </summary>
    public class HistoryEntry : IDisplayable
    {
        // sqlite db table design
        [BsonId]
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid FormId { get; set; }
        public Guid FormKey { get; set; }
        public string FormName { get; set; }
        public int FormVersion { get; set; }
        public string FormExternalId { get; set; }
        public int ProviderId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime CompleteTime { get; set; }
        public string Icon { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime ExpireDate { get; set; }
        public string DisplayTitle { get; set; }
        public bool CanPrint { get; set; } = true;

        [Ignore, BsonIgnore]
        public string DataDirectory
        {
            get
            {
                // Finds the first of up to 100 folders, history/<Id>0 to history/<Id>99, that
                // holds no answers.json and returns the folder before it, or folder 0 when that
                // one is still empty, so reads after answers.json is written keep the same folder.
                for (var ii = 0; ii < 100; ii++)
                {
                    // The Guid and the index are joined with no separator, so index 1 of an Id
                    // gives "history/<Id>1" and index 10 gives "history/<Id>10".
                    var path = FileHelper.AppDataDirectory("history/" + Id + ii).FullName;
                    if (!FileHelper.DataExists(path, "answers.json"))
                        return ii == 0 ? path : FileHelper.AppDataDirectory("history/" + Id + (ii - 1)).FullName;
                }

                // Reached only when all 100 folders, indexes 0 to 99, already hold answers.json.
                throw new Exception("HistoryEntry exceeded maximum number of data directories!");
            }
        }

        [BsonIgnore, Ignore]
        public string AnswersJSVPath => $"{DataDirectory}/answers.jsv";

        [Ignore, BsonIgnore]
        public string SubmissionXmlPath => $"{DataDirectory}/submission.xml";

        [Ignore, BsonIgnore]
        public List<FormAnswer> Answers { get; set; }

        /// <summary>
        /// A MinValue ExpireDate, which Save sets when expireDays is zero or less, means the entry
        /// never expires, so it must be tested before the date comparison. DeleteExpired uses the
        /// same rule.
        /// </summary>
        [Ignore, BsonIgnore]
        public bool IsExpired => ExpireDate != DateTime.MinValue && ExpireDate < DateTime.Now;


        public string StartTimeDisplay()
        {
            // Uses a 24-hour clock and drops seconds, so 2:05 PM shows as 14:05.
            return StartTime.ToString("yyyy-MM-dd HH:mm");
        }

        public string CompleteTimeDisplay()
        {
            return CompleteTime.ToString("yyyy-MM-dd HH:mm");
        }

        public override string ToString()
        {
            return DisplayTitle;
        }

        public string GetFilePath(string answerFileName)
        {
            return DataDirectory + "/" + answerFileName;
        }

        /// <summary>
        /// Get a specific entry by its Id.
        /// </summary>
        /// <param name="entryId">The ID of the entry in the History table.</param>
        /// <returns>A HistoryEntry object if successful.</returns>
        public static HistoryEntry Get(Guid entryId)
        {
            var result = FileHelper.HistoryStorage().Query<HistoryEntry>(q => q.Id == entryId);
            // Gives null, not an exception, when no record has this Id.
            return result.Count < 1 ? null : result[0];
        }

        public static List<HistoryEntry> GetForForm(Guid formId)
        {
            return FileHelper.HistoryStorage().Query<HistoryEntry>(q => q.FormId == formId);
        }

        /// <summary>
        /// Get recent entries.
        /// </summary>
        /// <returns>A list of HistoryEntry objects sorted by complete date descending.</returns>
        public static List<HistoryEntry> GetEntries()
        {
            return FileHelper.HistoryStorage().Query<HistoryEntry>(null, e => e.CompleteTime, false);
        }

        /// <summary>
        /// Gets count of History Entries.
        /// </summary>
        public static int EntryCount()
        {
            return FileHelper.HistoryStorage().Count<HistoryEntry>(null);
        }

        /// <summary>
        /// Save an HistoryEntry.
        /// </summary>
        public void Save(FormEntry forEntry, int expireDays)
        {
            FormId = forEntry.FormId;
            FormKey = forEntry.ScreenKey;
            FormName = forEntry.FormScreen?.Name ?? forEntry.DisplayTitle;
            FormVersion = forEntry.FormScreen?.VersionNo ?? 0;
            FormExternalId = forEntry.FormScreen?.ExternalId;
            ProviderId = forEntry.ProviderId;
            Icon = forEntry.Icon;

            // An entry that has never been saved has an empty Id (New leaves it unset), and any
            // save that carries answers also gets a fresh Id. Because the Id is fresh,
            // DataDirectory resolves to folder 0 of that Id for the write below.
            if (Id == Guid.Empty || (Answers?.Count ?? 0) > 0)
                Id = Guid.NewGuid();

            // For example, expireDays of 30 expires the entry 30 days from now, while 0 or a
            // negative value stores MinValue, which means never.
            ExpireDate = expireDays > 0 ? DateTime.Now.AddDays(expireDays) : DateTime.MinValue;
            var fileStorage = FileHelper.HistoryStorage();
            try
            {
                // The folder must exist before answers.json is written into it. After the write,
                // DataDirectory still resolves to the same folder, because folder 1 has no
                // answers.json.
                fileStorage.CreateDirectory(DataDirectory);

                if (Answers != null)
                {
                    var answersFile = $"{DataDirectory}/answers.json";
                    fileStorage.UpdateOrAddRarely(Id, Answers, answersFile);
                }

                // The record is written only after the answers file, so a failed answers write
                // leaves no record behind.
                fileStorage.Update(this);
            }
            catch (Exception ex)
            {
                // The error is logged and shown to the user but not rethrown, so the caller cannot
                // tell that the save failed.
                Log.Error(ex, "Error saving history");
                Dialogs.ShowAlert(ex.Message, "Error saving history", "OK");
            }
        }

        public void Delete(bool clearDataFiles)
        {
            var fileStorage = FileHelper.HistoryStorage();
            if (clearDataFiles)
                fileStorage.Delete(DataDirectory);
            fileStorage.Delete<HistoryEntry>(this.Id);
            // The trailing * removes every image whose name begins with this entry's Id.
            fileStorage.Delete($"app/images/{this.Id}*");
        }

        public static void DeleteAll()
        {
            var fileStorage = FileHelper.HistoryStorage();
            fileStorage.DeleteAll<HistoryEntry>();
            // Removes the whole history folder, which takes with it the numbered answer folders of
            // every entry.
            fileStorage.Delete("history");
            fileStorage.Delete("app/images", "*");
        }

        public static void DeleteExpired()
        {
            var fileStorage = FileHelper.HistoryStorage();
            fileStorage.DeleteMany<HistoryEntry>(e => e.ExpireDate != DateTime.MinValue && e.ExpireDate < DateTime.Now);
        }

        public static HistoryEntry New(FormScreen defn)
        {
            // StartTime and CompleteTime both start at the same moment. Id and FormExternalId stay
            // unset until Save fills them.
            var h = new HistoryEntry
            {
                FormId = defn.Id,
                FormKey = defn.ScreenKey,
                FormName = defn.Name,
                FormVersion = defn.VersionNo,
                ProviderId = defn.ProviderId,
                StartTime = DateTime.Now,
                CompleteTime = DateTime.Now
            };

            return h;
        }

        /// <summary>
        /// Maps integer element codes to form element types. Codes 2 and 13 both map to Integer.
        /// </summary>
        [BsonIgnore]
        public static Dictionary<int, FormElementType> TorriTiaElementMap { get; private set; } = new Dictionary<int, FormElementType>()
        {
            {  1, FormElementType.Text },
            {  2, FormElementType.Integer },
            {  13, FormElementType.Integer },
            {  3, FormElementType.Decimal },
            {  4, FormElementType.Date },
            {  5, FormElementType.Time },
            {  6, FormElementType.DateTime },
            {  7, FormElementType.SelectOne },
            {  8, FormElementType.SelectMulti },
            {  9, FormElementType.Boolean },
            {  10, FormElementType.GeoPoint },
            {  11, FormElementType.Barcode }
        };
    }
}
