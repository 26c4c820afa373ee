using System;
using EVTEVO.Playback;

namespace EVTEVO.UniViewer.Core.Entities
{
    /// <summary>
    /// A loaded session as the player takes it, with the entity it was read from in OriginalEntity
    /// (a JvlPublishSession or a Notewise3PublishSession). The hearing fields are set for JVL logs
    /// only.
    /// </summary>
    public class UniSessionDto<T> : IEvtevoSession
    {
        public bool HasVideo { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public IEvtevoMedia[] Media { get; set; }
        public IEvtevoAudioChannel[] AudioChannels { get; set; }
        public T OriginalEntity { get; set; }

        public string Department { get; set; }
        public string ClaimantSSN { get; set; }
        public string ClaimantFirstName { get; set; }
        public string ClaimantLastName { get; set; }
        public string HearingOfficeCode { get; set; }
        public string HearingReporter { get; set; }
        public string DigitalRecordingIdNumber { get; set; }
        public string Judge { get; set; }
        public string Representative { get; set; }
        public string VocationalExpert { get; set; }
        public string MedicalExpert { get; set; }
        public string HearingLocation { get; set; }
        public string ClaimType { get; set; }
        public string Witness { get; set; }
    }
}
