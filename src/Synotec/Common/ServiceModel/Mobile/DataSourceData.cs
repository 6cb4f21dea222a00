/*
 * Carries one data source to a mobile client as a data contract: identity and provider fields,
 * headers, items and new items held as strings, lists of deleted items and sharded columns,
 * interaction and connector settings, sort order and an ETag. Every property is marked DataMember,
 * so all of them are serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Mobile
{
    [DataContract]
    public class DataSourceData
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public int ProviderId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ExternalId { get; set; }

        /// <summary>
        /// These members are plain strings rather than typed collections, so whoever reads them
        /// must parse them.
        /// </summary>
        [DataMember]
        public string HeadersJsv { get; set; }
        [DataMember]
        public int RowCount { get; set; }
        [DataMember]
        public string ItemsJsv { get; set; }
        [DataMember]
        public string NewItemsJsv { get; set; }
        [DataMember]
        public List<string> DeletedItems { get; set; }
        [DataMember]
        public List<string> ShardedJsvColumns { get; set; }

        [DataMember]
        public Screens.InteractionType Interaction { get; set; }
        [DataMember]
        public string InteractTarget { get; set; }
        /// <summary>
        /// Being a non-nullable int, this is sent as zero when no column is set.
        /// </summary>
        [DataMember]
        public int InteractColumn { get; set; }
        [DataMember]
        public string ConnectorType { get; set; }
        [DataMember]
        public string ConnectorConfig { get; set; }
        [DataMember]
        public string SortOrderJsv { get; set; }
        [DataMember]
        public string ETag { get; set; }
    }
}
