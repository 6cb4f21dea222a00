/*
 * Holds one filled-in form entry from a mobile device. It records who submitted it and from where
 * (provider, user, device, latitude and longitude), when it started and finished, and its answers
 * as an XML string. It is a plain DataContract with no Route attribute.
 */
using System;
using System.Collections.Generic;
using ServiceStack.ServiceHost;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Mobile
{
    [DataContract]
    public class FormEntryData
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Int32 ProviderId { get; set; }

        [DataMember]
        public Guid FormId { get; set; }

        [DataMember]
        public Guid ScreenKey { get; set; }

        [DataMember]
        public Guid DeviceId { get; set; }

        [DataMember]
        public Int32 UserId { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime CompleteTime { get; set; }

        [DataMember]
        public string XmlData { get; set; }

        [DataMember]
        public List<string> FileNames { get; set; }

        [DataMember]
        public string EmailTo { get; set; }

        /// <summary>
        /// The steps are held as a single string, so any reader must deserialize it before use.
        /// </summary>
        [DataMember]
        public string StepsJsv { get; set; }

        [DataMember]
        public FormStepResult StepResult { get; set; }

        /// <summary>
        /// Nullable, so an entry with no task is sent as null rather than Guid.Empty.
        /// </summary>
        [DataMember]
        public Guid? TaskId { get; set; }
    }
}
