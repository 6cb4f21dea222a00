using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Synotec.Common;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Workers;
using Xunit;

namespace Tests.Data
{
    /// <summary>
    /// Signed in to a stand-in server for the test, signed out after it.
    /// </summary>
    public abstract class SignedInTest : StoreTest
    {
        protected SignedInTest(Service.StandInServer server)
        {
            server.Use();
            server.SignIn();
        }

        public override void Dispose()
        {
            AppConfig.SetUser(null);
            AppSettings.AuthenticationGUID = null;
            AppConfig.Tasks = null;
            base.Dispose();
        }
    }

    /// <summary>
    /// The seeded tasks worked through the task calls against a stand-in server of their own: the
    /// shared one's tasks stay as seeded for the other server tests.
    /// </summary>
    [Collection("Store")]
    public class TaskServerTests : SignedInTest, IClassFixture<Service.StandInServer>
    {
        static readonly Guid ToClaim = Guid.Parse("9e3f1a27-6c4b-4d8e-b5a0-3f2e1d0c9b01");
        internal static readonly Guid ToAcceptOrReject = Guid.Parse("9e3f1a27-6c4b-4d8e-b5a0-3f2e1d0c9b02");

        private readonly Service.StandInServer _server;

        public TaskServerTests(Service.StandInServer server) : base(server)
        {
            _server = server;
        }

        internal static void Sync()
        {
            TransferScheduler.UserTaskSearch(Transfer.PRIORITY_BG_HIGH);
            Service.TransferTests.RunTransfers();
            AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
        }

        static T Wait<T>(Promise<T> call)
        {
            var result = default(T);
            using (var done = new ManualResetEventSlim())
            {
                call.ThenDo(r => result = r).Finally(done.Set);
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            }
            return result;
        }

        JsonNode OnServer(Guid id) => JsonNode.Parse(File.ReadAllText(Path.Combine(_server.DataFolder, "tasks", id + ".json")));

        [Fact]
        public void SeededTasks_AreClaimedAcceptedAndRejected_AndTheServerKeepsEachStep()
        {
            Sync();

            // One the details page offers to claim, one it offers to accept or reject.
            var toClaim = Task.Get(ToClaim);
            Assert.Equal(0, toClaim.AssignedUserId);
            Assert.Equal(TaskDetailsStatus.Unclaimed, toClaim.Status);
            Assert.Null(toClaim.ClaimedOn);
            var toAccept = Task.Get(ToAcceptOrReject);
            Assert.Equal(AppConfig.User.Id, toAccept.AssignedUserId);
            Assert.Equal(TaskDetailsStatus.Claimed, toAccept.Status);
            // The icon board's task strip counts the tasks the tasks page lists, the claimed one
            // waiting to be accepted too.
            Assert.Equal(2, IconBoardPR.TasksCount);

            Assert.True(Wait(TaskManager.Claim(1, ToClaim, AppConfig.User.Username)).Success);
            Assert.Equal("Accepted", (string)OnServer(ToClaim)["Status"]);

            // The claimed task's activity done, then the task accepted: its update carries the outcome.
            var activity = TaskManager.GetTaskActivities(ToClaim).Single();
            Assert.False(activity.Completed);
            activity.Completed = true;
            TaskManager.SaveTaskActivity(activity);
            // Each update leaves with the run its own call starts.
            Wait(TaskManager.Accept(1, ToClaim));
            SpinWait.SpinUntil(() => !TransferWorker.IsRunning, TimeSpan.FromSeconds(10));
            Wait(TaskManager.Reject(1, ToAcceptOrReject, "Meter room locked"));
            SpinWait.SpinUntil(() => !TransferWorker.IsRunning, TimeSpan.FromSeconds(10));

            var claimed = OnServer(ToClaim);
            Assert.Equal("InProgress", (string)claimed["Status"]);
            Assert.True((bool)claimed["Activities"][0]["IsComplete"]);
            var rejected = OnServer(ToAcceptOrReject);
            Assert.Equal("Rejected", (string)rejected["Status"]);
            Assert.Equal("Meter room locked", (string)rejected["StatusReason"]);

            // The next search brings the claimed task down as the user's.
            Sync();
            Assert.Equal(AppConfig.User.Id, Task.Get(ToClaim).AssignedUserId);
            Assert.Equal(TaskStatus.InProgress, Task.Get(ToClaim).Status);
        }
    }

    /// <summary>
    /// A task file sent from the task's files page, against the shared stand-in server (the
    /// uploader keeps the first server address it is given).
    /// </summary>
    [Collection("Server")]
    public class TaskFileTests : SignedInTest
    {
        public TaskFileTests(Service.StandInServer server) : base(server)
        {
        }

        [Fact]
        public void TaskFile_Uploaded_IsListedByTheNextTaskSearch()
        {
            TaskServerTests.Sync();
            var picked = Path.Combine(Folder, "reading.txt");
            File.WriteAllText(picked, "4711");
            Task.Get(TaskServerTests.ToAcceptOrReject).QueueUpload(picked);
            Service.TransferTests.RunTransfers();

            TaskServerTests.Sync();
            var file = Assert.Single(Task.Get(TaskServerTests.ToAcceptOrReject).Files);
            Assert.Equal("reading.txt", file.Name);
            Assert.Equal(4, file.FileSize);
            Assert.NotNull(Task.Get(TaskServerTests.ToAcceptOrReject).UploadFiles.Single().ServerUri);
        }
    }
}
