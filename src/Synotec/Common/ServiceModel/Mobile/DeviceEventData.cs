/*
 * Holds one event reported from a mobile device: which provider and user sent it, when, of what
 * type, from which device, OS, hardware and app, plus free-text event data and a position. It is a
 * plain get/set carrier with no logic or checks, so every value reaches the reader exactly as the
 * sender set it, and DeviceEventTx carries a list of these.
 */
using System;

namespace Synotec.Common.ServiceModel.Mobile
{
    public class DeviceEventData
    {
        private int _providerId;

        public int ProviderId { get => _providerId; set => _providerId = value; }

        private DateTime _eventDate;

        /// <summary>
        /// A DateTime left unset stays DateTime.MinValue, and nothing here checks its Kind, so
        /// local and UTC times pass through unchanged.
        /// </summary>
        public DateTime EventDate { get => _eventDate; set => _eventDate = value; }

        private DeviceEventType _eventType;

        public DeviceEventType EventType { get => _eventType; set => _eventType = value; }
        
        private DeviceOS _os;

        public DeviceOS OS { get => _os; set => _os = value; }

        private string _osVersion;

        public string OSVersion { get => _osVersion; set => _osVersion = value; }

        private string _hardware;

        public string Hardware { get => _hardware; set => _hardware = value; }

        private int _userId;

        /// <summary>
        /// Ints left unset default to 0 and Guids to Guid.Empty, so a missing id and a zero id look
        /// the same to anyone reading this object.
        /// </summary>
        public int UserId { get => _userId; set => _userId = value; }

        private Guid _deviceId;

        public Guid DeviceId { get => _deviceId; set => _deviceId = value; }

        private string _appVersion;

        public string AppVersion { get => _appVersion; set => _appVersion = value; }

        private string _appCode;

        public string AppCode { get => _appCode; set => _appCode = value; }

        private string _userFirstName;

        public string UserFirstName { get => _userFirstName; set => _userFirstName = value; }

        private string _userLastName;

        public string UserLastName { get => _userLastName; set => _userLastName = value; }

        private string _userEmail;

        public string UserEmail { get => _userEmail; set => _userEmail = value; }

        private Guid _relatedId;

        public Guid RelatedId { get => _relatedId; set => _relatedId = value; }

        private string _eventData;

        /// <summary>
        /// EventData is an opaque string; this class puts no format on it.
        /// </summary>
        public string EventData { get => _eventData; set => _eventData = value; }
        
        private double _latitude;

        /// <summary>
        /// Latitude and Longitude default to 0 when unset and are stored without any range check.
        /// </summary>
        public double Latitude { get => _latitude; set => _latitude = value; }

        private double _longitude;

        public double Longitude { get => _longitude; set => _longitude = value; }
    }
}
