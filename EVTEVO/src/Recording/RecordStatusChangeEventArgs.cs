using EVTEVO.Playback;
using System;

namespace EVTEVO.Recording
{
    /// <summary>
    /// NOTE All PlayerStateChangedEventArgs are in the UniViewer namespace
    /// </summary>
    public class RecordStatusChangeEventArgs : EventArgs
    {
        public RecordStatusChangeEventArgs(SysRecordStatus status)
        {
            Status = status;
        }

        public SysRecordStatus Status { get; private set; }
    }
}
