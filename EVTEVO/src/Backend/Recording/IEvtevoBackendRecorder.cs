/*
 * Recorder contract that exposes the available audio and video input devices, the chosen devices
 * and the output file name. It hands out a control object through Controller with a preview flag,
 * and reports recorder events and audio levels through two events.
 */
using System;
using System.Collections.Generic;

namespace EVTEVO.Backend.Recording
{
    public interface IEvtevoBackendRecorder : IDisposable
    {
        IEvtevoBackendRecorderControl Controller(bool pPreview);

        string Filename { get; set; }

        List<IEvtevoAudioDevice> AvailableAudioInputDevices { get; }

        List<IEvtevoVideoDevice> AvailableVideoInputDevices { get; }
        
        IEvtevoAudioDevice AudioDevice { get; set; }
        
        IEvtevoVideoDevice VideoDevice { get; set; }

        event EventHandler<RecorderEventArgs> RecorderEvent;
        event EventHandler<AudioLevelsEventArgs> LevelsEvent;
    }
}
