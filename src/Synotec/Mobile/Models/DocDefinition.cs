/*
 * Describes one stored document version, kept in both a SQLite table (PrimaryKey/Ignore) and a
 * LiteDB collection (BsonId/BsonIgnore), and read through the doc-definition store on the shared
 * main view model. The static helpers look up one record, the newest version, or all records, and
 * build icon entries from them. FromDownload turns server data into a new record and queues its
 * file download. Delete removes the record and its local file. Both file operations first check
 * that the file path resolves inside the docs folder, and leave the file alone when it does not.
 */
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using LiteDB;
using Plugin.Connectivity;
using SQLite;
using Synotec.Mobile.ViewModels;
using Synotec.Mobile.Workers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Synotec.Mobile.Models
{
    public class DocDefinition : IDisplayable
    {
        [PrimaryKey]
        [BsonId]
        public Guid Id { get; set; }

        /// <summary>
        /// Shared by the versions of a document, while Id names one stored row; GetLatest filters
        /// on this value and picks the row with the highest VersionNo.
        /// </summary>
        public Guid DocKey { get; set; }

        public string ExternalId { get; set; }

        public int ProviderId { get; set; }

        public string Name { get; set; }

        public int VersionNo { get; set; }

        public string Description { get; set; }

        public DateTime LastUpdated { get; set; }

        public double ReadWithin { get; set; }

        public string Icon { get; set; }

        public int DisplayOrder { get; set; }

        public string FileName { get; set; }

        public bool IsFileDownloaded { get; set; }
        
        public Guid RelatedFormId { get; set; }

        public bool LogUserHasRead { get; set; }

        public bool IsHidden { get; set; }

        public string ETag { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Not stored in either database; it is rebuilt from FileName through Paths.Docs on every
        /// read.
        /// </summary>
        [Ignore]
        [BsonIgnore]
        public string DocFilePath => Paths.Docs(FileName);

        public static DocDefinition Get(Guid docGuid)
        {
            return MainViewModel.GetInstance().CD_DocDefinition.Get(docGuid);
        }

        public static DocDefinition GetLatest(Guid docKey)
        {
            var latest = MainViewModel.GetInstance().CD_DocDefinition.Get(q => q.DocKey == docKey);
            // With versions 1, 3 and 2 stored, this returns version 3; when nothing matches, the
            // method returns null.
            List<DocDefinition> list = latest.OrderByDescending(doc => doc.VersionNo).ToList<DocDefinition>();
            if (list.Count > 0)
                return list[0];
            return null;
        }

        public static DocDefinition GetLatest(string externalId)
        {
            var latest = MainViewModel.GetInstance().CD_DocDefinition.Get(q => q.ExternalId == externalId);
            List <DocDefinition> list = latest.OrderByDescending(doc => doc.VersionNo).ToList<DocDefinition>();
            if (list.Count > 0)
                return list[0];
            return null;
        }

        public static List<DocDefinition> GetAll()
        {
            var latest = MainViewModel.GetInstance().CD_DocDefinition.Get();
            // All three keys are descending, so higher provider ids come first, then higher
            // display orders, then names from Z to A.
            List<DocDefinition> list = latest.OrderByDescending(d => d.ProviderId).ThenByDescending(d => d.DisplayOrder).ThenByDescending(d => d.Name).ToList<DocDefinition>();
            return list;
        }

        public static List<IconBoardDesignControl> GetAllAsIcons()
        {
            var latest = MainViewModel.GetInstance().CD_DocDefinition.Get();
            var forms = MainViewModel.GetInstance().CD_FormDefinition.Get();
            List<DocDefinition> list = latest.OrderByDescending(d => d.ProviderId).ThenByDescending(d => d.DisplayOrder).ThenByDescending(d => d.Name).ToList<DocDefinition>();
            List<IconBoardDesignControl> list2 = new List<IconBoardDesignControl>();
            foreach (DocDefinition doc in list)
            {
                // Documents whose file has not arrived yet never become icons.
                if (!doc.IsFileDownloaded)
                    continue;
                // While connected, a document tied to a form that exists locally is left out.
                // Offline, the document is shown even when that form exists.
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (doc.RelatedFormId != Guid.Empty && (forms != null  &&  forms.Any(x => x.Id == doc.RelatedFormId)))
                        continue;
                }

                list2.Add(new IconBoardDesignControl { ID = doc.Id, Name = doc.Name });
            }
            return list2;
        }

        public void Create()
        {
            MainViewModel.GetInstance().CD_DocDefinition.Add(this);
        }

        public void Update()
        {
            MainViewModel.GetInstance().CD_DocDefinition.Update(this);
        }

        public bool CanDelete(List<Guid> serverDocIds)
        {
            // if true then delete
            bool inProviderChannel = false;
            // A missing provider or an empty DocKey counts as not being in the provider channel.
            var pv = ProviderViewModel.GetByID(ProviderId);
            if (pv != null)
            {
                if (DocKey != Guid.Empty && pv.DocKeys != null)
                {
                    var d = pv.DocKeys.FirstOrDefault(x => x.DocKeyId == DocKey);
                    inProviderChannel = (d != null);
                }
            }
            // True only when the server list lacks this Id and the provider does not list this
            // DocKey.
            return (!serverDocIds.Contains(Id) && !inProviderChannel);
        }

        public void Delete()
        {
            MainViewModel.GetInstance().CD_DocDefinition.Delete(this);
            // The record is removed even when the path check fails; only the file removal depends
            // on it.
            if (IsInDocsFolder())
                File.Delete(DocFilePath);
        }

        private bool IsInDocsFolder()
        {
            try
            {
                // The root is given exactly one trailing separator, so a sibling folder whose name
                // starts with the docs folder name does not pass the prefix test. Any exception
                // while resolving either path makes the check return false.
                var root = Path.GetFullPath(Paths.Docs(string.Empty)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var full = Path.GetFullPath(DocFilePath);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ETag and IsFileDownloaded are not copied, so the new record starts with null and false.
        /// </summary>
        public static DocDefinition FromDownload(DocDefinitionData data, int filePriority)
        {
            var doc = new DocDefinition();
            doc.Id = data.Id;
            doc.DocKey = data.DocKey;
            doc.ExternalId = data.ExternalId;
            doc.ProviderId = data.ProviderId;
            doc.Name = data.Name;
            doc.VersionNo = data.VersionNo;
            doc.Description = data.Description;
            doc.LastUpdated = data.LastUpdated;
            doc.ReadWithin = data.ReadWithin;
            doc.Icon = data.Icon;
            doc.DisplayOrder = data.DisplayOrder;
            doc.FileName = data.FileName;
            doc.LogUserHasRead = data.LogUserHasRead;
            doc.IsHidden = data.IsHidden;
            doc.RelatedFormId = data.RelatedFormId;

            // The download is queued before the caller stores the record, and any file already at
            // the path is deleted first.
            doc.ScheduleFileDownload(filePriority);

            return doc;
        }

        public void ScheduleFileDownload(int priority)
        {
            if (!IsInDocsFolder())
                return;
            if (File.Exists(DocFilePath))
                File.Delete(DocFilePath);
            // The transfer uses a path relative to the data directory and is keyed by this
            // version's Id.
            TransferScheduler.FileDownload(Path.GetRelativePath(AppSettings.DataDirectory, DocFilePath), Id, TransferType.DocFile, priority);
        }
    }
}
