/*
 * Shapes a response that lists hosted data sources, each with its columns, its rows and the row
 * changes in NewRows and DeletedRows, plus a LastUpdated stamp for the whole list. Dates here are
 * plain strings, so no format is enforced on them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Mobile
{
    [DataContract]
    public class HostedConnectorResponse
    {
        private List<HostedConnectorData> _dataSources;

        /// <summary>
        /// DataSources is null if unset, which is distinct from an empty list.
        /// </summary>
        [DataMember]
        public List<HostedConnectorData> DataSources { get => _dataSources; set => _dataSources = value; }

        private string _lastUpdated;

        [DataMember]
        public string LastUpdated { get => _lastUpdated; set => _lastUpdated = value; }
    }

    [DataContract]
    public class HostedConnectorData
    {
        /// <summary>
        /// The hosted source's name here and in the cloud, its columns and row count, and the
        /// connector's settings and last update.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string CloudName { get; set; }
        [DataMember]
        public List<HeaderConfig> Headers { get; set; }
        [DataMember]
        public int RowCount { get; set; }
        [DataMember]
        public string ConnectorConfig { get; set; }
        /// <summary>
        /// Each source's LastUpdated is separate from the response-level LastUpdated, and neither
        /// is parsed here.
        /// </summary>
        [DataMember]
        public string LastUpdated { get; set; }

        private string _id;

        [DataMember]
        public string Id { get => _id; set => _id = value; }

        private List<List<string>> _rows;

        /// <summary>
        /// Each row is a list of string cells, and nothing checks that a row's length matches
        /// Headers.
        /// </summary>
        [DataMember]
        public List<List<string>> Rows { get => _rows; set => _rows = value; }

        private List<List<string>> _newRows;

        [DataMember]
        public List<List<string>> NewRows { get => _newRows; set => _newRows = value; }

        private List<List<string>> _deletedRows;

        [DataMember]
        public List<List<string>> DeletedRows { get => _deletedRows; set => _deletedRows = value; }

        private string _eTag;

        [DataMember]
        public string ETag { get => _eTag; set => _eTag = value; }
    }
}
