using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    /// <summary>
    /// One "Master" log: its sessions and exhibits, and the hearing fields of the judicial layout.
    /// JVLReader and JVLWriter map it to and from the .jvl file.
    /// </summary>
    [Serializable]
    [XmlRoot("Master")]
    public class JvlPublishSession
    {
        public JvlPublishSession()
        {
        }

        public Guid MasterId { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public bool IsSealed { get; set; }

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

        [XmlArray("Sessions")]
        [XmlArrayItem("Session")]
        public List<SessionInfo> Sessions { get; set; } = new List<SessionInfo>();

        [XmlArray("Exhibits")]
        [XmlArrayItem("Exhibit")]
        public List<ExhibitInfo> Exhibits { get; set; } = new List<ExhibitInfo>();

        [XmlArray("ExtraFields")]
        [XmlArrayItem("ExtraField")]
        public List<MasterExtraFieldInfo> ExtraFields { get; set; } = new List<MasterExtraFieldInfo>();

        /// <summary>
        /// A deep copy: changing the copy's sessions, events or media leaves this one as it is.
        /// </summary>
        public JvlPublishSession Clone()
        {
            return JsonConvert.DeserializeObject<JvlPublishSession>(JsonConvert.SerializeObject(this));
        }
    }
}
