/*
 * PUT /mobile/v2/taskclaim sends an access key and a task Guid and gets back only a success flag.
 */
namespace Synotec.Common.ServiceModel.Mobile
{
    using System;
    using ServiceStack.ServiceHost;
    using ServiceStack.ServiceInterface.ServiceModel;

    [Route("/mobile/v2/taskclaim", "PUT")]
    public class TaskClaim
    {
        public string AccessKey { get; set; }

        public Guid TaskId { get; set; }
    }

    public class TaskClaimResponse
    {
        public bool Success { get; set; }
    }
}
