using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Extensions;
using Synotec.Mobile.Utils;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Web;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// Stored form entry. The paired attributes let the same class map to both SQLite and LiteDB.
    /// </summary>
    public class FormEntry : IDisplayable
    {
        /// <summary>
        /// Primary key in both stores, so each Guid identifies at most one saved entry.
        /// </summary>
        [SQLite.PrimaryKey]
        [LiteDB.BsonId]
        public Guid Id { get; set; }
        public Guid ScreenKey { get; set; }
        public Guid FormId { get; set; }
        public int ProviderId { get; set; }
        public DateTime SavedDateTime { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime CompleteTime { get; set; }
        public string LastTemplateGenerateScreenEtag { get; set; }
        /// <summary>
        /// Defaults to true, so an entry counts as complete unless a caller sets it false.
        /// </summary>
        public bool IsComplete { get; set; } = true;

        public Guid TaskId { get; set; }

        public int ActivitySeqNo { get; set; }

        public string EmailTo { get; set; }

        public string SaveText { get; set; }

        public string DisplayTitle { get; set; }

        public string StepsJsv { get; set; }

        public string ResultJsv { get; set; }

        /// <summary>
        /// Never written to either database; every constructed instance starts out as true.
        /// </summary>
        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public bool IsNew { get; set; } = true;

        /// <summary>
        /// This property and the ones marked the same way below are kept out of both stores and get
        /// no saved field.
        /// </summary>
        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string Icon
        {
            get { return null; }
        }
        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public FormScreen FormScreen { get; set; }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public List<FormStepResult> StepResults
        {
            get {
                return null;
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public FormStepResult Result
        {
            get {
                return null;
            }
        }

        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public string DataDirectory
        {
            get {
                return null;
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string InstanceXmlPath
        {
            get {
                return null;
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string SubmissionXmlPath
        {
            get {
                return null;
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string GennedTemplatePath
        {
            get {
                return null;
            }
        }

        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public List<FormAnswer> Answers
        {
            get {
                return null;
            }
        }


        /// <summary>
        /// Picks a format by age. An earlier year gives the short date ("d"), an earlier day this
        /// year gives month and day ("M"), and anything else gives only the time ("t"). A start at
        /// 09:15 today shows as the time alone.
        /// </summary>
        public string StartTimeDisplay()
        {
            if (StartTime.Year < DateTime.Now.Year)
                return StartTime.ToString("d");
            // A later day in the current year also falls through to the time-only format.
            if (StartTime.DayOfYear < DateTime.Now.DayOfYear)
                return StartTime.ToString("M");
            return StartTime.ToString("t");
        }

        /// <summary>
        /// Same rule as StartTimeDisplay, applied to CompleteTime.
        /// </summary>
        public string CompleteTimeDisplay()
        {
            if (CompleteTime.Year < DateTime.Now.Year)
                return CompleteTime.ToString("d");
            if (CompleteTime.DayOfYear < DateTime.Now.DayOfYear)
                return CompleteTime.ToString("M");
            return CompleteTime.ToString("t");
        }

        /// <summary>
        /// Lists show the title, and a null DisplayTitle yields null here.
        /// </summary>
        public override string ToString()
        {
            return DisplayTitle;
        }

        #region Methods
        public static string GetDataDirectory(Guid entryId)
        {
            return null;
        }

        public static string GetFilePath(Guid entryId, string fileName)
        {
            return null;
        }

        public static string GetFileUrl(Guid entryId, string fileName)
        {
            return null;
        }

        public static string GetFilePathFromUrl(string url)
        {
            return null;
        }

        public static void DeleteIrrelevantMediaFiles(Guid entryId, List<string> relevantFileNames)
        {
        }

        public static List<string> GetFileList(Guid entryId, bool ignoreInternals = true)
        {
            return null;
        }

        public FormEntryData ToDTO()
        {
            return null;
        }

        public static FormEntry Get(Guid entryId)
        {
            return null;
        }

        public static FormEntry New(int providerId, FormScreen defn)
        {
            return null;
        }


        public static List<FormEntry> GetEntries(bool isComplete)
        {
            return null;
        }


        public static List<FormEntry> GetEntries(Guid screenKey, bool isComplete)
        {
            return null;
        }

        public static List<FormEntry> GetForFormKey(Guid formKey, bool isComplete)
        {
            return null;
        }

        public static List<FormEntry> GetForForm(Guid formId, bool isComplete)
        {
            return null;
        }

        public static List<FormEntry> GetForTask(Guid taskId, int activitySeqNo)
        {
            return null;
        }
        

        public void Save()
        {
        }


        public void Delete(bool clearDataFiles)
        {
        }


        public static FormEntry FromDownload(FormEntryData data, TaskActivity activity)
        {
            return null;
        }
        #endregion
    }
}
