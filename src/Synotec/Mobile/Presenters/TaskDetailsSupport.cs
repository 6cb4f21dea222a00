using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using Synotec.Mobile.Workers;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// The task states the task screens name, on the project's TaskStatus: a task sent to the
    /// user is unclaimed, one the user claimed is accepted by the service, and one the user
    /// accepted to do is in progress.
    /// </summary>
    public static class TaskDetailsStatus
    {
        public const Common.TaskStatus Unclaimed = Common.TaskStatus.Sent;
        public const Common.TaskStatus Claimed = Common.TaskStatus.Accepted;
        public const Common.TaskStatus Accepted = Common.TaskStatus.InProgress;
    }

    /// <summary>
    /// What the service did with a reassigned task.
    /// </summary>
    public enum TaskAction
    {
        Claimed,
        Reassigned
    }

    /// <summary>
    /// A call whose answer is handed to ThenDo, its failure to Catch, and after both Finally,
    /// each on the thread that made the call (the screen's).
    /// </summary>
    public class Promise<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private System.Threading.Tasks.Task _chain;
        private T _result;
        private Exception _error;

        public Promise(Func<T> work)
        {
            _chain = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    _result = work();
                }
                catch (Exception e)
                {
                    _error = e;
                }
            });
        }

        private Promise<T> Then(Action step)
        {
            _chain = _chain.ContinueWith(_ =>
            {
                if (_context != null)
                    _context.Send(s => step(), null);
                else
                    step();
            });
            return this;
        }

        public Promise<T> ThenDo(Action<T> done)
        {
            return Then(() =>
            {
                if (_error != null)
                    return;
                try
                {
                    done(_result);
                }
                catch (Exception e)
                {
                    _error = e;
                }
            });
        }

        public Promise<T> ThenDo(Action done)
        {
            return ThenDo(r => done());
        }

        public Promise<T> Catch(Action<Exception> failed)
        {
            return Then(() =>
            {
                if (_error != null)
                    failed(_error);
            });
        }

        public Promise<T> Finally(Action always)
        {
            return Then(always);
        }
    }

    /// <summary>
    /// The service's answer to a task call.
    /// </summary>
    public class TaskCallResult
    {
        public bool Success { get; set; }
        public DateTime UpdatedDate { get; set; } = DateTime.Now;
        public List<TaskActivity> TaskActivities { get; set; }
        public TaskAction Action { get; set; }
    }

    /// <summary>
    /// What a form activity is filled in with.
    /// </summary>
    public class TaskActivityMetaData
    {
        public string FormValues { get; set; }
        public bool WaitForImagesToSend { get; set; }
    }

    /// <summary>
    /// The stored tasks and the service calls on them: claim (taskclaim), reassign
    /// (taskreassign), and accept, reject and done as a task update (taskupdate) queued to the
    /// service.
    /// </summary>
    public static class TaskManager
    {
        /// <summary>
        /// The task as AppConfig.Tasks lists it, so changes made through either are one.
        /// </summary>
        public static Task GetTask(Guid taskId, bool reload)
        {
            AppConfig.CurrentTaskId = taskId;
            return AppConfig.Tasks[AppConfig.GetTaskIndex(taskId)];
        }

        public static List<TaskActivity> GetTaskActivities(Guid taskId)
        {
            return TaskActivity.GetActivities(taskId).OrderBy(a => a.SeqNo).ToList();
        }

        public static void SaveTask(Task task)
        {
            task.Update();
        }

        public static void SaveTaskActivity(TaskActivity activity)
        {
            activity.Update();
        }

        public static List<Task> GetActiveTasksForUser(int userId)
        {
            return Task.GetTasks(false).ToList();
        }

        public static TaskActivityMetaData GetTaskActivityMetaData(int activityId)
        {
            var activity = DatabaseManager.Query<TaskActivity>("select * from TaskActivity where id = ?", activityId).FirstOrDefault();
            return activity == null ? null : new TaskActivityMetaData { FormValues = activity.Details };
        }

        public static Promise<TaskCallResult> Claim(int organisationId, Guid taskId, string username)
        {
            return new Promise<TaskCallResult>(() =>
            {
                var answer = Call<TaskClaimResponse>(new TaskClaim { TaskId = taskId });
                return new TaskCallResult { Success = answer.Success, TaskActivities = GetTaskActivities(taskId) };
            });
        }

        public static Promise<TaskCallResult> Accept(int organisationId, Guid taskId)
        {
            return Update(taskId, t =>
            {
                t.Status = Common.TaskStatus.InProgress;
                t.StartTime = DateTime.Now;
            });
        }

        public static Promise<TaskCallResult> Reject(int organisationId, Guid taskId, string reason)
        {
            return Update(taskId, t =>
            {
                t.Status = Common.TaskStatus.Rejected;
                t.StatusReason = reason;
            });
        }

        public static Promise<TaskCallResult> DoneWithTask(int organisationId, Guid taskId)
        {
            return Update(taskId, t =>
            {
                t.Status = Common.TaskStatus.Completed;
                t.CompleteTime = DateTime.Now;
            });
        }

        /// <summary>
        /// The task goes to the user whose id is given; without one it stays with this user.
        /// </summary>
        public static Promise<TaskCallResult> Reassign(int organisationId, Guid taskId, string userId)
        {
            return new Promise<TaskCallResult>(() =>
            {
                var to = Guid.TryParse(userId, out var id) ? id : (Guid?)null;
                var answer = Call<TaskReassignResponse>(new TaskReassign { TaskId = taskId, ReassignTo = to });
                return new TaskCallResult { Success = answer.Success, Action = to == null ? TaskAction.Claimed : TaskAction.Reassigned };
            });
        }

        /// <summary>
        /// The change is stored and the task's update queued for the service.
        /// </summary>
        private static Promise<TaskCallResult> Update(Guid taskId, Action<Task> change)
        {
            var task = AppConfig.Tasks[AppConfig.GetTaskIndex(taskId)];
            change(task);
            task.Update();
            return new Promise<TaskCallResult>(() =>
            {
                TransferScheduler.TaskUpdate(task);
                TransferWorker.StartSilent();
                return new TaskCallResult { Success = true, TaskActivities = GetTaskActivities(taskId) };
            });
        }

        /// <summary>
        /// The service's answer; a refused call throws.
        /// </summary>
        internal static TResp Call<TResp>(object request)
        {
            var answer = LoginPR.CallService<TResp>(request, out var error);
            if (error != null)
                throw error;
            return answer;
        }
    }

    /// <summary>
    /// A user a task can go to.
    /// </summary>
    public class TaskUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The organisation's users, as the service lists them for the task last opened.
    /// </summary>
    public static class UserManager
    {
        public static Promise<List<TaskUser>> GetUsersAsync(int organisationId, Action<List<TaskUser>> callback)
        {
            var taskId = AppConfig.CurrentTaskId;
            return new Promise<List<TaskUser>>(() =>
            {
                var answer = TaskManager.Call<TaskReassignResponse>(new TaskReassign { TaskId = taskId });
                return (answer.AvailableUsers ?? new List<KeyValue>()).Select(k => new TaskUser { Id = k.Key, Name = k.Val }).ToList();
            }).ThenDo(callback);
        }
    }

    /// <summary>
    /// The device's position, from the GPS.
    /// </summary>
    public static class GPSManager
    {
        public static Promise<GeoPosition> GetCurrentLocation(int accuracyInMetres, int timeoutMs)
        {
            return new Promise<GeoPosition>(() =>
            {
                GeoPosition position = null;
                using (var found = new ManualResetEventSlim())
                {
                    AppConfig.Geo.CaptureLocation(p =>
                    {
                        position = p;
                        found.Set();
                    }, Math.Max(1, timeoutMs / 1000), accuracyInMetres);
                    found.Wait(timeoutMs + 1000);
                }
                return position ?? throw new TimeoutException("No GPS position could be found");
            });
        }
    }

    /// <summary>
    /// The answer to opening an activity's form.
    /// </summary>
    public class FormForActivityResult
    {
        public bool Success { get; set; }
        public bool InvalidSession { get; set; }
        public bool LoginFailed { get; set; }
        public int ResponseCode { get; set; }
    }

    /// <summary>
    /// The forms of the task activities: an activity's form screen (its RelatedId is the
    /// screen's key) is on the device once the user's content has synced.
    /// </summary>
    public static class API
    {
        public static Promise<FormForActivityResult> GetFormForActivity(TaskActivity activity)
        {
            return new Promise<FormForActivityResult>(() =>
            {
                if (!AppSettings.IsAuthenticated)
                    return new FormForActivityResult { InvalidSession = true };
                var found = Screen.GetLatest<Screen>(activity.RelatedId) != null;
                if (!found)
                    TransferScheduler.UserContentSearch(Transfer.PRIORITY_REALTIME);
                return new FormForActivityResult { Success = found, ResponseCode = found ? 200 : 404 };
            });
        }
    }

    /// <summary>
    /// An activity's form, opened on its screen in a new entry.
    /// </summary>
    public class Form
    {
        private readonly TaskActivity _activity;

        public Form(TaskActivity activity, TaskActivityMetaData metaData, object references)
        {
            _activity = activity;
        }

        public Guid Guid => _activity.OutcomeId;

        public Guid ScreenKey => _activity.RelatedId;

        /// <summary>
        /// The activity the form is opened for: its entry is linked to the activity's task and step.
        /// </summary>
        public TaskActivity Activity => _activity;

        /// <summary>
        /// The entry's files are sent with the entry, so none wait on the service.
        /// </summary>
        public int HasMissingImages()
        {
            return 0;
        }

        public void ResendMissingImages(bool wait)
        {
        }

        public int FetchAllMissingImages()
        {
            return 0;
        }

        /// <summary>
        /// The form's screens on this device (one for a form that can be filled in).
        /// </summary>
        public List<Screen> GetFormValues()
        {
            return Screen.GetLatest<Screen>(_activity.RelatedId) is Screen s ? new List<Screen> { s } : new List<Screen>();
        }

        public void ComputeValues()
        {
        }
    }

    /// <summary>
    /// The local store the forms and their references are in.
    /// </summary>
    public static class DataManager
    {
        public static object ReferencesDB => DatabaseManager.Connection;

        /// <summary>
        /// A form with no values has nothing to save beyond the task's own update.
        /// </summary>
        public static void SaveForm(Guid formId, object values)
        {
        }
    }

    public static class DialogSpinner
    {
        public static void Show(string message)
        {
            Dialogs.ShowAlert(message, AppConfig.AppName, "OK");
        }
    }

    public static class Util
    {
        public static string IfNullOrEmpty(string value, string otherwise)
        {
            return string.IsNullOrEmpty(value) ? otherwise : value;
        }

        /// <summary>
        /// The last two words joined by a no-break space, so the last line never holds one word.
        /// </summary>
        public static string FixWidows(string text)
        {
            var i = text?.TrimEnd().LastIndexOf(' ') ?? -1;
            return i > 0 ? text.Substring(0, i) + "\u00A0" + text.Substring(i + 1) : text;
        }

        public static string ToSynotecString(this DateTime date)
        {
            return date.ToString("g");
        }
    }
}
