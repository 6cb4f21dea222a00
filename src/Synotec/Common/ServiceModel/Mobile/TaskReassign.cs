/*
 * PUT /mobile/v2/taskreassign names a task and an optional new assignee by Guid, and the response
 * gives a success flag and a list of available users.
 */
namespace Synotec.Common.ServiceModel.Mobile
{
    using System;
    using System.Collections.Generic;
    using ServiceStack.ServiceHost;
    using ServiceStack.ServiceInterface.ServiceModel;

    [Route("/mobile/v2/taskreassign", "PUT")]
    public class TaskReassign
    {
        public string AccessKey { get; set; }

        public Guid TaskId { get; set; }

        public Guid? ReassignTo { get; set; }
    }

    public class TaskReassignResponse
    {
        public bool Success { get; set; }

        public List<KeyValue> AvailableUsers { get; set; }
    }
}
