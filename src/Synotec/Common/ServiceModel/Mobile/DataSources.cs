/*
 * Defines the request and response contracts for POST /mobile/v2/datasources. The request sends an
 * access key, data source ids, a LastUpdated timestamp and entity tags. The response returns
 * removed ids in Deleteds, full DataSourceData records in Updateds and a new LastUpdated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using HttpMethods = ServiceStack.HttpMethods;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.ServiceModel;
using Synotec.Common.ServiceModel.Screens;

namespace Synotec.Common.ServiceModel.Mobile
{
    #region Data Sources

    [Route("/mobile/v2/datasources", HttpMethods.Post)]
    [DataContract]
    public class DataSourceTx
    {
        [DataMember]
        public string AccessKey { get; set; }

        [DataMember]
        public List<Guid> Ids { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        [DataMember]
        public List<EntityTag> DataSourceTags { get; set; }
    }
    [DataContract]
    public class DataSourceTxResponse
    {
        [DataMember]
        public List<Guid> Deleteds { get; set; }

        [DataMember]
        public List<DataSourceData> Updateds { get; set; }

        [DataMember]
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// ServiceStack fills this with error details when handling fails, so clients can check it.
        /// </summary>
        [DataMember]
        public ResponseStatus ResponseStatus { get; set; }
    }

    #endregion

}
