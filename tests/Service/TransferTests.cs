/*
 * Runs the program's transfer queue against the server fixture. The tests cover syncing user
 * content, tasks and data sources into the local store, uploading a completed entry with its
 * files, background services finishing transfers that were cut short, and how failures are retried
 * or marked as errors. RunTransfers starts a silent run of the worker and blocks until its
 * callback fires. SeededScreenTests also uses it. The fixed ids are those of the server's seeded
 * content, and the base class receives the same server fixture.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;
using Synotec.Mobile.Workers;
using Tests.Data;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// The transfer queue run by the program's worker against the stand-in server.
    /// </summary>
    [Xunit.Collection("Server")]
    public class TransferTests : SignedInTest
    {
        static readonly Guid FormScreenId = Guid.Parse("5d1c0f3e-8a41-4c2e-9b7a-0c6f1e2d3a41");
        static readonly Guid ListScreenId = Guid.Parse("2c7d9e41-5b3a-4f60-8e1d-9a0b7c6d5e01");
        static readonly Guid BoardScreenId = Guid.Parse("1a6f4c82-9d3e-4b57-a0c8-2e7b5d4f3c01");
        static readonly Guid TaskId = Guid.Parse("9e3f1a27-6c4b-4d8e-b5a0-3f2e1d0c9b01");
        static readonly Guid SitesId = Guid.Parse("3a8b2c1d-4e5f-4a6b-8c7d-9e0f1a2b3c01");

        /// <summary>
        /// Used to read what the server wrote into its data folder.
        /// </summary>
        private readonly StandInServer _server;

        public TransferTests(StandInServer server) : base(server)
        {
            _server = server;
        }

        /// <summary>Runs the queue silently to its end.</summary>
        internal static void RunTransfers()
        {
            // A run that has just called back may not have stopped yet.
            SpinWait.SpinUntil(() => !TransferWorker.IsRunning, TimeSpan.FromSeconds(10));
            // The event is set by the worker's completion callback. The third argument makes the
            // run silent.
            using (var done = new ManualResetEventSlim())
            {
                TransferWorker.Start(done.Set, 0, true);
                // The wait allows up to a minute, and a timeout reports the worker's last error.
                Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "transfers did not finish: " + TransferWorker.ErrorMessage);
            }
        }

        [Fact]
        public void Sync_DownloadsUserContentTasksAndDataSources_IntoTheLocalStore()
        {
            TransferScheduler.UserContentSearch(Transfer.PRIORITY_BG_HIGH);
            TransferScheduler.UserTaskSearch(Transfer.PRIORITY_BG_HIGH);
            TransferScheduler.HostedDataSources(Transfer.PRIORITY_BG_NORMAL);
            RunTransfers();

            var screens = Screen.GetAll<Screen>();
            // Ids are compared after sorting, so the order in which the store returns screens does
            // not matter.
            Assert.Equal(new[] { BoardScreenId, ListScreenId, FormScreenId }.OrderBy(g => g), screens.Select(s => s.Id).OrderBy(g => g));
            // The form's XForm came down with its screen, and the screen opens it as downloaded.
            var form = screens.Single(s => s.Id == FormScreenId).To<FormScreen>();
            Assert.Equal("Site Inspection", new FormLoader().LoadForm(form, null, null, Guid.NewGuid(), null, false).FormDef.Title);
            // Provider 1 is read from the users' database, and its logo file must have been
            // downloaded too.
            var provider = DbHelper.GetUsersConnection().Get<Provider>(1);
            Assert.Equal("Field Services", provider.Name);
            Assert.True(File.Exists(provider.LogoPath));
            Assert.Equal("Inspect pump station 3", Task.Get(TaskId).Name);
            var sites = DataSource.Get(SitesId);
            Assert.Equal("Sites", sites.Name);
            // The first column of each downloaded row, in stored order.
            Assert.Equal(new[] { "S1", "S2", "S3" }, sites.Rows.Select(r => r.Data[0]));
        }

        [Fact]
        public void CompletedEntry_UploadsWithItsFilesInParts_AndTheServerHoldsThem()
        {
            // Completed and saved, so scheduling its upload has an entry to send.
            var entry = new FormEntry { Id = Guid.NewGuid(), ProviderId = 1, FormId = FormScreenId, IsComplete = true };
            entry.Save();
            File.WriteAllText(entry.InstanceXmlPath, "<inspection><site>S1</site><photo>photo.jpg</photo></inspection>");
            var photo = new byte[150000]; // more than two of the server's parts
            // A fixed seed makes the bytes the same on every run.
            new Random(1).NextBytes(photo);
            File.WriteAllBytes(FormEntry.GetFilePath(entry.Id, "photo.jpg"), photo);
            // A zero-byte file must arrive on the server as an empty file too.
            File.WriteAllBytes(FormEntry.GetFilePath(entry.Id, "empty.txt"), new byte[0]);

            // The sign-in's first sync is a run that is not silent; after it, the completion
            // starts the run that sends the entry.
            TransferWorker.IsSilent = false;
            TransferScheduler.EntryUpload(entry);
            // The wait's result is not checked. The file assertions below fail if the run has not
            // finished.
            SpinWait.SpinUntil(() => !TransferWorker.IsRunning, TimeSpan.FromSeconds(60));

            // The server keeps each entry as a JSON file named after the entry id.
            var held = File.ReadAllText(Path.Combine(_server.DataFolder, "formentries", entry.Id + ".json"));
            Assert.Contains("<site>S1</site>", held);
            Assert.Contains("photo.jpg", held);
            // The entry is sent with the device id of the signed-in user.
            Assert.Equal(AppConfig.User.DeviceIdPlain, Guid.Parse((string)JsonNode.Parse(held)["DeviceId"]));
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(_server.DataFolder, "files", "FormEntryFileUp", entry.Id.ToString(), "photo.jpg")));
            Assert.Empty(File.ReadAllBytes(Path.Combine(_server.DataFolder, "files", "FormEntryFileUp", entry.Id.ToString(), "empty.txt")));
            // No file is left waiting to upload once the run ends.
            Assert.Empty(FileUploader.GetPendingUploadFiles());
        }

        [Fact]
        public void BackgroundServices_FinishUploadsAndDownloadsCutShort()
        {
            var id = Guid.NewGuid();
            var big = new byte[200000]; // four of the server's parts
            new Random(2).NextBytes(big);
            // Places the file where the server serves ScreenFile downloads for this id.
            var serverFile = Path.Combine(_server.DataFolder, "files", "ScreenFile", id.ToString(), "big.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(serverFile));
            File.WriteAllBytes(serverFile, big);

            // A download stopped after its first part, and an upload not yet sent.
            var dest = Path.Combine(Folder, "big.bin");
            // Registers a four-part download of the file into the test folder.
            FileDownloader.AddToDownloads(dest, new DownloadTxResponse { Id = id, Filename = "big.bin", Parts = 4, Bytes = big.Length, Type = TransferType.ScreenFile });
            // Fetches only part 1, leaving three parts for the service to finish.
            FileDownloader.DownloadPart(FileStat.Get(id + ".flat", AppConfig.FileSystem), 1);
            var source = Path.Combine(Folder, "upload.bin");
            File.WriteAllBytes(source, big);
            // Asks the server for an upload slot for the whole file. The slot is registered below
            // but nothing is sent yet.
            var slot = ServiceClient.Send<UploadTxResponse>(ServiceClient.ReqType.Post, _server.Url + ServiceClient.UrlUpload + ServiceClient.GetServiceClientParams()
                + $"&Id={id}&Filename=upload.bin&Bytes={big.Length}&Type=FormEntryFileUp", null);
            FileUploader.AddToUploads(source, slot);

            new Synotec.Win.Abstraction.DownloadService().Run();
            new Synotec.Win.Abstraction.UploadService().Run();
            // Waits up to 30 seconds for both queues to empty.
            Assert.True(SpinWait.SpinUntil(() => !FileDownloader.HasDownloads() && !FileUploader.HasUploads(), TimeSpan.FromSeconds(30)));

            // Whole-file equality on both sides shows that every part arrived in order.
            Assert.Equal(big, File.ReadAllBytes(dest));
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(_server.DataFolder, "files", "FormEntryFileUp", id.ToString(), "upload.bin")));
        }

        [Fact]
        public void FailedTransfers_AreRetriedWhenDue_ThenMarkedFailed_UnlessRefusedOutright()
        {
            // Allows two attempts. The finally block sets the value back to 5, even when an
            // assertion fails.
            AppSettings.MaxTransferRetryCount = 2;
            try
            {
                // Nothing listens on port 9 of this machine: each attempt fails to connect.
                AppConfig.Settings.ApiServiceUrl = "http://127.0.0.1:9";
                TransferScheduler.UserTaskSearch(Transfer.PRIORITY_BG_HIGH);
                RunTransfers();

                var t = Transfer.Get(TransferType.UserTaskSearch).Single();
                Assert.Equal(TransferStatus.Pending, t.TransferStatus);
                Assert.Equal(1, t.Attempts);
                // After the first failure the transfer stays pending and is rescheduled more than
                // five minutes ahead.
                Assert.True(t.ScheduleTime > DateTime.Now.AddMinutes(5));

                RunTransfers(); // not due yet: left alone
                Assert.Equal(1, Transfer.Get(TransferType.UserTaskSearch).Single().Attempts);

                // Moves the schedule into the past and saves it, so the next run takes the
                // transfer.
                t.ScheduleTime = DateTime.Now.AddSeconds(-1);
                t.Update();
                RunTransfers();

                t = Transfer.Get(TransferType.UserTaskSearch).Single();
                Assert.Equal(TransferStatus.Error, t.TransferStatus);
                // The second attempt reaches the limit of two, so the transfer is marked as an
                // error.
                Assert.Equal(2, t.Attempts);

                // An entry no longer on this device can never be sent: failed at once, not retried.
                AppConfig.Settings.ApiServiceUrl = _server.Url;
                // The entry id is new and was never saved, so no entry exists to send.
                Transfer.Enqueue(Transfer.CreateFormEntryTransaction(Guid.NewGuid(), Transfer.PRIORITY_BG_HIGH));
                RunTransfers();
                var entry = Transfer.Get(TransferType.FormEntry).Single();
                Assert.Equal(TransferStatus.Error, entry.TransferStatus);
                Assert.Equal(0, entry.Attempts);
                Assert.Contains("no longer on this device", entry.LastError);

                // One the service refuses (a key for a user it does not know) fails at once with its error.
                AppSettings.AuthenticationGUID = ServiceAccess.MakeAccessKey(Guid.NewGuid().ToString(), "1", "99");
                TransferScheduler.UserContentSearch(Transfer.PRIORITY_BG_HIGH);
                RunTransfers();
                var refused = Transfer.Get(TransferType.UserContentSearch).Single();
                Assert.Equal(TransferStatus.Error, refused.TransferStatus);
                // A refusal fails the transfer at once and keeps the service's error code.
                Assert.Equal(ServiceErrorResponseCode.AuthenticationFailed, refused.ErrorCode);
            }
            finally
            {
                AppSettings.MaxTransferRetryCount = 5;
            }
        }
    }
}
