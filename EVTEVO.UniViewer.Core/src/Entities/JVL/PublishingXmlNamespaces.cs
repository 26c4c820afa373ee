/*
 * Holds XML namespace URIs for publishing documents as compile-time constants. The Masters and
 * MediaSegments values equal the literals written in the XmlRoot attributes of MasterInfoList and
 * the two media segment list types. Those attributes do not refer to these constants, so a change
 * here must also be made there.
 */
using System;

namespace EVTEVO.UniViewer.Core.Entities.JVL
{
    public class PublishingXmlNamespaces
    {
        public const string Schedule = "http://schemas.evtevo.com/schedule/2010";
        public const string Schedules = "http://schemas.evtevo.com/schedules/2010";
        public const string Types = "http://schemas.evtevo.com/types/2010";
        public const string Type = "http://schemas.evtevo.com/type/2010";
        public const string Departments = "http://schemas.evtevo.com/departments/2010";
        public const string Locations = "http://schemas.evtevo.com/locations/2010";
        public const string Master = "http://schemas.evtevo.com/master/2010";
        public const string Masters = "http://schemas.evtevo.com/masters/2010";
        public const string MediaSegments = "http://schemas.evtevo.com/mediasegments/2010";
        public const string Groups = "http://schemas.evtevo.com/groups/2010";
        public const string Group = "http://schemas.evtevo.com/group/2010";
        public const string Users = "http://schemas.evtevo.com/users/2010";
    }
}
