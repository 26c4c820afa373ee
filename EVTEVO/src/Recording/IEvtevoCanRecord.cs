/*
 * Recorder contract covering channel mute and enable state, set per channel or from one mask
 * value. It also covers start, stop, pause and resume, each in a plain form and a form with begin
 * and end callbacks. Further members set rendering and window or screen capture targets, and
 * events report status, errors, levels and end of session.
 */
using System;
using EVTEVO.Controls;

namespace EVTEVO.Recording
{
    public interface IEvtevoCanRecord: IDisposable
    {
        event EventHandler ErrorOccurred;
        
        event EventHandler RecordStatusChange;
        
        event EventHandler MicLevelUpdate;
        
        event EventHandler<EvtevoAudioLevelEventArgs> NewAudioLevels;
        
        event EventHandler EndSession;
        
        byte GetAudioInputChannelCount();

        void SetMuteStatus(byte pChannelNum, bool pState);
        
        /// <summary>
        /// The long overloads set the state of all channels in one call, where the byte overloads
        /// address a single channel.
        /// </summary>
        void SetMuteStatus(long pChannelMask);
        
        bool GetMuteStatus(byte pChannelNum);

        void SetEnableStatus(byte pChannelNum, bool pEnable);
        
        void SetEnableStatus(long pChannelMask);
        
        bool GetEnableStatus(byte pChannelNum);

        bool Start();
        
        bool Start(Action fBegins, Action fEnds);

        bool Stop();
        
        bool Stop(Action fBegins, Action fEnds);

        bool Pause();
        
        bool Pause(Action fBegins, Action fEnds);

        bool Resume();
        
        bool Resume(Action fBegins, Action fEnds);

        void SetRenderer(IEvtevoCanRender renderer);
        
        void TrackWindow(IntPtr handle);

        void CaptureScreen(int screen);

        string MediaFileName { get; }
        
        string ErrorStatus { get; }
        
        SysRecordStatus RecordStatus { get; }
        
        long CurrentPosition { get; }
    }
}
