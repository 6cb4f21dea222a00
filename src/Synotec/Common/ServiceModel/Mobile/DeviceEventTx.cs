/*
 * Defines the ServiceStack request for posting a batch of device events, and its reply; both
 * routes bind a POST body to the same DeviceEventTx type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.ServiceModel;

namespace Synotec.Common.ServiceModel.Mobile
{
    [DataContract]
    [Route("/mobile/v2/events", "POST")]
    [Route("/mobilev1/events", "POST")]
    public class DeviceEventTx
    {
        private string _accessKey;

        [DataMember]
        public string AccessKey { get => _accessKey; set => _accessKey = value; }

        private List<DeviceEventData> _data;

        [DataMember]
        public List<DeviceEventData> Data { get => _data; set => _data = value; }
    }

    [DataContract]
    public class DeviceEventTxResponse
    {
        /// <summary>
        /// The reply carries no data of its own, only a ResponseStatus for the outcome.
        /// </summary>
        private ResponseStatus _responseStatus;

        [DataMember]
        public ResponseStatus ResponseStatus { get => _responseStatus; set => _responseStatus = value; }
    }
}
