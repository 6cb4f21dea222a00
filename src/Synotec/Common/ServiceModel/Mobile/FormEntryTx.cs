/*
 * Request and response contracts for posting a form entry, where both the v1 and v2 POST routes
 * reach FormEntryTx.
 */
using System.Runtime.Serialization;
using ServiceStack;
using Synotec.Common.ServiceModel.Mobile;
using ServiceStack.ServiceInterface.ServiceModel;

namespace Synotec.Common.ServiceModel.Mobile
{
    [Route("/mobilev1/formentries", "POST")]
    [Route("/mobile/v2/formentry", "POST")]
    [DataContract]
    public class FormEntryTx
    {
        [DataMember]
        public string AccessKey { get; set; }

        [DataMember]
        public FormEntryData Data { get; set; }
    }

    [DataContract]
    public class FormEntryTxResponse
    {
        [DataMember]
        public ResponseStatus ResponseStatus {get; set;}
    }
}
