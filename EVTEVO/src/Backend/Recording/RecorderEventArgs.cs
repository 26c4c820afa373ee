/*
 * Event data for recorder events, carrying the event kind together with the sample count, status
 * and error at that moment.
 */
using System;

namespace EVTEVO.Backend.Recording
{
    public class RecorderEventArgs: EventArgs
    {
        public ulong SampleCount { get; set; }
        public RecorderEvent EventType { get; set; }
        public RecorderStatus Status { get; set; }
        public RecorderError Error { get; set; }
    }
}
