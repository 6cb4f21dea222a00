/*
 * Covers form entries and history in the store: a draft entry with its instance XML and an
 * attached file, later completed and turned into an upload DTO for the signed-in user; an entry
 * downloaded for a task activity; and history entries that expire after their days to keep.
 */
using System;
using System.IO;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class EntryTests : StoreTest
    {
        /// <summary>
        /// The form's ProviderId of 7 matches the provider the base class downloads.
        /// </summary>
        readonly FormScreen form = new FormScreen { ScreenKey = Guid.NewGuid(), Name = "Inspection", VersionNo = 2, ScreenType = ScreenType.Form, ProviderId = 7 };

        [Fact]
        public void FormEntry_DraftThenCompleted_WithItsFiles_AndDeleted()
        {
            var entry = FormEntry.New(7, form);
            entry.Save();
            // The files written here are what the DTO later carries as XmlData and FileNames.
            File.WriteAllText(entry.InstanceXmlPath, "<data/>");
            File.WriteAllText(FormEntry.GetFilePath(entry.Id, "photo.jpg"), "x");
            Reopen();

            // The draft is listed for its form, while the list taken with true holds nothing yet.
            Assert.Single(FormEntry.GetEntries(form.ScreenKey, false));
            Assert.Empty(FormEntry.GetEntries(true));
            var stored = FormEntry.Get(entry.Id);
            // Once saved and read back, the entry no longer counts as new.
            Assert.False(stored.IsNew);
            stored.IsComplete = true;
            stored.Save();
            var user = new AppUser { Id = 3 };
            user.Initialise("secret");
            // The DTO takes its user id and device id from the signed-in user, so a user with a
            // password is set before converting.
            AppConfig.SetUser(user);

            var dto = Assert.Single(FormEntry.GetForForm(form.Id, true)).ToDTO();
            Assert.Equal((3, user.DeviceIdPlain), (dto.UserId, dto.DeviceId));
            Assert.Equal("<data/>", dto.XmlData);
            // FileNames lists the attachment only; the instance XML goes into XmlData instead.
            Assert.Equal(new[] { "photo.jpg" }, dto.FileNames);

            stored.Delete(true);
            Assert.Null(FormEntry.Get(entry.Id));
            Assert.False(Directory.Exists(entry.DataDirectory));
        }

        [Fact]
        public void FormEntry_FromDownload_IsFoundByItsTaskActivity()
        {
            var activity = new TaskActivity { TaskId = Guid.NewGuid(), SeqNo = 4 };
            var data = new FormEntryData { Id = Guid.NewGuid(), ProviderId = 7, FormId = form.Id, XmlData = "<done/>" };
            // A downloaded entry is stored as complete, its XmlData is written to the instance
            // file, and it is tied to the activity's task id and SeqNo.
            FormEntry.FromDownload(data, activity);
            Reopen();

            var entry = Assert.Single(FormEntry.GetForTask(activity.TaskId, 4));
            Assert.True(entry.IsComplete);
            Assert.Equal("<done/>", File.ReadAllText(entry.InstanceXmlPath));
        }

        [Fact]
        public void History_ExpiresAfterItsDays_ZeroDaysNever_NewestFirst()
        {
            var entry = FormEntry.New(7, form);
            var kept = HistoryEntry.New(form);
            // The second argument is the days to keep: 30 sets a future expiry and 0 means it
            // never expires.
            kept.Save(entry, 30);
            var forever = HistoryEntry.New(form);
            // It is completed a minute later, so it comes first in the newest-first list.
            forever.CompleteTime = DateTime.Now.AddMinutes(1);
            forever.Save(entry, 0);
            var old = HistoryEntry.New(form);
            old.Save(entry, 1);
            // The expiry is moved into the past and written straight to the history store, so it
            // reads back as expired.
            old.ExpireDate = DateTime.Now.AddDays(-1);
            FileHelper.HistoryStorage().Update(old);
            Reopen();

            Assert.Equal(3, HistoryEntry.EntryCount());
            Assert.True(HistoryEntry.Get(old.Id).IsExpired);
            Assert.False(HistoryEntry.Get(forever.Id).IsExpired);

            HistoryEntry.DeleteExpired();
            Assert.Null(HistoryEntry.Get(old.Id));
            // The two that remain come back newest completion first.
            Assert.Equal(new[] { forever.Id, kept.Id }, HistoryEntry.GetEntries().Select(h => h.Id));

            kept.Delete(true);
            Assert.Equal(1, HistoryEntry.EntryCount());
        }
    }
}
