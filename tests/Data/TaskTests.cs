using System;
using System.Linq;
using Synotec.Common;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class TaskTests : StoreTest
    {
        [Fact]
        public void Activities_AreStoredPerTask_FoundBySeqNo_AndDeletedWithTheirTask()
        {
            var taskId = Guid.NewGuid();
            var otherTask = Guid.NewGuid();
            new TaskActivity { TaskId = taskId, SeqNo = 1, ActivityType = TaskActivityType.FillOutForm }.Create();
            new TaskActivity { TaskId = taskId, SeqNo = 2, ActivityType = TaskActivityType.ReadDoc, Details = "doc" }.Create();
            new TaskActivity { TaskId = otherTask, SeqNo = 1, ActivityType = TaskActivityType.FillOutForm }.Create();
            Reopen();

            Assert.Equal("doc", TaskActivity.Get(taskId, 2).Details);
            Assert.Equal(2, TaskActivity.GetActivities(taskId).Count);
            Assert.Single(TaskActivity.GetActivities(new[] { taskId, otherTask }, TaskActivityType.ReadDoc));

            TaskActivity.DeleteForTask(taskId);
            Assert.Empty(TaskActivity.GetActivities(taskId));
            Assert.Single(TaskActivity.GetActivities(otherTask));
        }
    }
}
