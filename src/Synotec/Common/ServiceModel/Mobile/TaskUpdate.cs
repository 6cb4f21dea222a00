/*
 * POST /mobile/v2/taskupdate sends a task's data with an access key, and the response returns a
 * last-updated timestamp and ServiceStack's error status.
 */
namespace Synotec.Common.ServiceModel.Mobile
{
    using System;
    using ServiceStack.ServiceHost;
    using ServiceStack.ServiceInterface.ServiceModel;

    [Route("/mobile/v2/taskupdate", "POST")]
    public class TaskUpdate
    {
        public string AccessKey { get; set; }

        public TaskData Task { get; set; }
    }

    public class TaskUpdateResponse
    {
        public DateTime LastUpdated { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }
}
