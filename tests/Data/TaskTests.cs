/*
 * Covers tasks in the store: a download stored once and replaced by a second download with the
 * same id, its activities, the check that an active task needs a form entry, then completion and
 * deletion; tasks kept apart per provider; and activities kept per task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Context.ReStore;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class TaskTests : StoreTest
    {
        /// <summary>
        /// Builds a provider 7 task that started an hour ago, with a form to fill whose outcome is
        /// EntryId and then a document to read.
        /// </summary>
        static TaskData Download(Guid id, TaskStatus status, string name)
        {
            return new TaskData
            {
                Id = id, Name = name, Status = status, ProviderId = 7, StartBy = DateTime.Now.AddHours(-1),
                Files = new List<TaskFileData>(),
                Activities = new List<TaskActivityData>
                {
                    new TaskActivityData { SeqNo = 1, ActivityType = TaskActivityType.FillOutForm, OutcomeId = EntryId },
                    new TaskActivityData { SeqNo = 2, ActivityType = TaskActivityType.ReadDoc }
                }
            };
        }

        /// <summary>
        /// The same outcome id is used by every download, so the form entry check can be asked
        /// about it.
        /// </summary>
        static readonly Guid EntryId = Guid.NewGuid();

        [Fact]
        public void DownloadedTask_IsStoredOnce_WithItsActivities_ThenCompletedAndDeleted()
        {
            var id = Guid.NewGuid();
            // The second download with the same id replaces the first, which leaves the name
            // Renamed; both calls report true.
            Assert.True(Task.FromDownload(Download(id, TaskStatus.Sent, "First"), 1));
            Assert.True(Task.FromDownload(Download(id, TaskStatus.InProgress, "Renamed"), 1));
            Reopen();

            var task = Task.Get(id);
            Assert.Equal("Renamed", task.Name);
            Assert.True(task.UserMustClaim);
            // Two downloads still leave two activities, not four, so they are stored once for each
            // task.
            Assert.Equal(2, TaskActivity.GetActivities(id).Count);
            Assert.Single(Task.GetTasks(true));
            Assert.True(Task.IsFormEntryRequiredForActiveTasks(EntryId));

            // Completing the task drops it from the active list and stops it from requiring the
            // form entry.
            task.CompleteTask();
            Reopen();
            Assert.Empty(Task.GetTasks(true));
            Assert.False(Task.IsFormEntryRequiredForActiveTasks(EntryId));

            Task.Get(id).Delete();
            Assert.Null(Task.Get(id));
        }

        [Fact]
        public void Tasks_AreKeptPerProvider_TheStoreFollowsTheProviderChosen()
        {
            Assert.True(Task.FromDownload(Download(Guid.NewGuid(), TaskStatus.Sent, "Seven's"), 1));

            // With provider 8 chosen no tasks show, and back on 7 the stored one does, so the
            // store read follows the chosen provider.
            XPlatUtils.PersistentValues.CurrentProvider = new Provider { Id = 8 };
            Assert.Empty(Task.GetTasks(false));

            XPlatUtils.PersistentValues.CurrentProvider = new Provider { Id = 7 };
            Assert.Equal("Seven's", Assert.Single(Task.GetTasks(false)).Name);
        }

        [Fact]
        public void Activities_AreStoredPerTask_FoundBySeqNo_AndDeletedWithTheirTask()
        {
            var taskId = Guid.NewGuid();
            var otherTask = Guid.NewGuid();
            // The other task's activity shows that lookups and deletes stay within one task id.
            new TaskActivity { TaskId = taskId, SeqNo = 1, ActivityType = TaskActivityType.FillOutForm }.Create();
            new TaskActivity { TaskId = taskId, SeqNo = 2, ActivityType = TaskActivityType.ReadDoc, Details = "doc" }.Create();
            new TaskActivity { TaskId = otherTask, SeqNo = 1, ActivityType = TaskActivityType.FillOutForm }.Create();
            Reopen();

            Assert.Equal("doc", TaskActivity.Get(taskId, 2).Details);
            Assert.Equal(2, TaskActivity.GetActivities(taskId).Count);
            // Filtering by a list of task ids and a type matches only the ReadDoc activity.
            Assert.Single(TaskActivity.GetActivities(new[] { taskId, otherTask }, TaskActivityType.ReadDoc));

            TaskActivity.DeleteForTask(taskId);
            Assert.Empty(TaskActivity.GetActivities(taskId));
            Assert.Single(TaskActivity.GetActivities(otherTask));
        }
    }
}
