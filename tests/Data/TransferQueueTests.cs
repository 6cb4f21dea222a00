/*
 * Checks the order and state of the transfer queue: the next pending transfer by priority and then
 * newest, ties broken by earliest start within one type, and what resetting, deleting completed
 * ones and the retry fields do.
 */
using System;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class TransferQueueTests : StoreTest
    {
        /// <summary>
        /// Adds a pending transfer with a new TypeId; when no start is given it stays at DateTime's
        /// default.
        /// </summary>
        static Transfer Add(int priority, TransferType type = TransferType.FormEntry, DateTime start = default(DateTime))
        {
            var t = new Transfer { Priority = priority, TransferType = type, TypeId = Guid.NewGuid(), TransferStart = start, TransferStatus = TransferStatus.Pending };
            t.Create();
            return t;
        }

        [Fact]
        public void NextForProcessing_TakesHighestPriorityThenNewest_AndMarksItInProgress()
        {
            var low = Add(Transfer.PRIORITY_BG_LOW);
            var highOld = Add(Transfer.PRIORITY_BG_HIGH);
            // Created after highOld at the same priority, so highNew is the newer of the two.
            var highNew = Add(Transfer.PRIORITY_BG_HIGH);
            Reopen();

            // The highest priority at or above the minimum is taken first, the newest among
            // equals, and it is marked InProgress so the next call moves on.
            Assert.Equal(highNew.Id, Transfer.GetNextForProcessing(Transfer.PRIORITY_BG_NORMAL).Id);
            Assert.Equal(highOld.Id, Transfer.GetNextForProcessing(Transfer.PRIORITY_BG_NORMAL).Id);
            // The low one is below the minimum, and the two taken are now InProgress.
            Assert.Null(Transfer.GetNextForProcessing(Transfer.PRIORITY_BG_NORMAL));
            // Lowering the minimum to BG_LOW lets the low transfer through.
            Assert.Equal(low.Id, Transfer.GetNextForProcessing(Transfer.PRIORITY_BG_LOW).Id);

            // Resetting puts the two taken back to Pending, and the lookup by type then finds
            // highNew first again.
            Transfer.ResetInProgressToPending();
            Assert.Equal(highNew.Id, Transfer.GetNextForProcessing(TransferType.FormEntry).Id);
        }

        [Fact]
        public void FirstForProcessing_BreaksTiesByEarliestStart_WithinItsType()
        {
            // Both FormEntry transfers have priority 2, so the earlier start wins; the TaskUpdate
            // at priority 9 is ignored because its type differs.
            Add(2, TransferType.FormEntry, new DateTime(2024, 1, 2));
            var early = Add(2, TransferType.FormEntry, new DateTime(2024, 1, 1));
            Add(9, TransferType.TaskUpdate);

            Assert.Equal(early.Id, Transfer.GetFirstForProcessing(TransferType.FormEntry).Id);
        }

        [Fact]
        public void RetryFields_SurviveReopen_AndResetToPendingKeepsThem_CompletedAreDeleted()
        {
            var failed = Add(2);
            failed.Attempts = 3;
            failed.LastError = "timeout";
            failed.TransferStatus = TransferStatus.Error;
            failed.Update();
            var done = Add(2);
            done.TransferStatus = TransferStatus.Transferred;
            done.Update();
            Reopen();

            // Error goes back to Pending with Attempts and LastError kept, and Transferred ones
            // are deleted, which leaves one.
            Transfer.ResetErrorsToPending();
            Transfer.DeleteCompleted();

            var all = Transfer.Get(TransferType.FormEntry);
            var reloaded = Assert.Single(all);
            Assert.Equal(TransferStatus.Pending, reloaded.TransferStatus);
            Assert.Equal(3, reloaded.Attempts);
            Assert.Equal("timeout", reloaded.LastError);
            Assert.Equal(failed.TypeId, Transfer.Get(failed.TypeId, TransferType.FormEntry).TypeId);

            reloaded.Delete();
            Assert.Empty(Transfer.Get(TransferType.FormEntry));
        }
    }
}
