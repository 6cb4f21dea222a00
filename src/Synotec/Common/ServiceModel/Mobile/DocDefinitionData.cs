/*
 * Describes one document definition exchanged with the mobile service: its ids, name, version,
 * description, display settings, file name and an ETag. Every member is a [DataMember] get/set
 * property on a [DataContract] class, so the data contract serializer writes each one, and the
 * class itself holds no logic.
 */
using System;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Mobile
{
    [DataContract]
    public class DocDefinitionData
    {
        private Guid _id;

        /// <summary>
        /// Id and DocKey are separate Guids, and both stay Guid.Empty when not set.
        /// </summary>
        [DataMember]
        public Guid Id { get => _id; set => _id = value; }

        private int _providerId;

        [DataMember]
        public int ProviderId { get => _providerId; set => _providerId = value; }

        private Guid _docKey;

        [DataMember]
        public Guid DocKey { get => _docKey; set => _docKey = value; }

        private string _externalId;

        [DataMember]
        public string ExternalId { get => _externalId; set => _externalId = value; }

        private string _name;

        [DataMember]
        public string Name { get => _name; set => _name = value; }

        private int _versionNo;

        /// <summary>
        /// VersionNo is a plain int with no link to ETag in this class, so changing one does not
        /// change the other.
        /// </summary>
        [DataMember]
        public int VersionNo { get => _versionNo; set => _versionNo = value; }

        private string _description;

        [DataMember]
        public string Description { get => _description; set => _description = value; }

        private string _languagePref;

        [DataMember]
        public string LanguagePref { get => _languagePref; set => _languagePref = value; }

        private DateTime _lastUpdated;

        /// <summary>
        /// LastUpdated stays DateTime.MinValue when not set.
        /// </summary>
        [DataMember]
        public DateTime LastUpdated { get => _lastUpdated; set => _lastUpdated = value; }

        private bool _logUserHasRead;

        [DataMember]
        public bool LogUserHasRead { get => _logUserHasRead; set => _logUserHasRead = value; }

        private bool _downloadOnDemand;

        [DataMember]
        public bool DownloadOnDemand { get => _downloadOnDemand; set => _downloadOnDemand = value; }

        private double _readWithin;

        /// <summary>
        /// ReadWithin is a double whose unit and range this class does not fix; 0 is its unset
        /// value.
        /// </summary>
        [DataMember]
        public double ReadWithin { get => _readWithin; set => _readWithin = value; }

        private string _icon;

        [DataMember]
        public string Icon { get => _icon; set => _icon = value; }

        private int _displayOrder;

        /// <summary>
        /// DisplayOrder and IsHidden are only stored here; no sorting or filtering happens in this
        /// type.
        /// </summary>
        [DataMember]
        public int DisplayOrder { get => _displayOrder; set => _displayOrder = value; }

        private bool _isHidden;

        [DataMember]
        public bool IsHidden { get => _isHidden; set => _isHidden = value; }

        private string _fileName;

        [DataMember]
        public string FileName { get => _fileName; set => _fileName = value; }

        private Guid _relatedFormId;

        /// <summary>
        /// RelatedFormId stays Guid.Empty when no form is set.
        /// </summary>
        [DataMember]
        public Guid RelatedFormId { get => _relatedFormId; set => _relatedFormId = value; }

        private string _eTag;

        /// <summary>
        /// ETag is an opaque string that this class neither computes nor compares.
        /// </summary>
        [DataMember]
        public string ETag { get => _eTag; set => _eTag = value; }
    }
}
