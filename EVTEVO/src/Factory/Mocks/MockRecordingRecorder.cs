/*
 * Recorder whose control calls all succeed without doing anything. Start, Stop, Pause and Resume
 * return true, the mute and enable setters store nothing, and the getters report false. The
 * callback overloads run the begin action and then the end action synchronously before returning
 * true. Properties have no setters and are never assigned, so they read null, 0 or the enum
 * default.
 */
using System;

using EVTEVO.Backend.Recording;
using EVTEVO.Controls;
using EVTEVO.Recording;

namespace EVTEVO.Factory.Mocks
{
    public class MockRecordingRecorder : IEvtevoCanRecord
    {
        public string MediaFileName { get; }
        public string ErrorStatus { get; }
        public SysRecordStatus RecordStatus { get; }
        public long CurrentPosition { get; }

        public event EventHandler ErrorOccurred;
        public event EventHandler RecordStatusChange;
        public event EventHandler MicLevelUpdate;
        /// <summary>
        /// Subscribers see this public event through the class type. Code holding an
        /// IEvtevoCanRecord reaches the explicit event below instead.
        /// </summary>
        public event EventHandler NewAudioLevels;
        public event EventHandler EndSession;

        /// <summary>
        /// Explicit interface event; subscribing through IEvtevoCanRecord throws
        /// NotImplementedException.
        /// </summary>
        event EventHandler<EvtevoAudioLevelEventArgs> IEvtevoCanRecord.NewAudioLevels
        {
            add
            {
                throw new NotImplementedException();
            }

            remove
            {
                // Unsubscribing through the interface throws as well.
                throw new NotImplementedException();
            }
        }

        public byte GetAudioInputChannelCount()
        {
            return 2;
        }

        public void SetMuteStatus(byte pChannelNum, bool pState)
        {
        }

        public void SetMuteStatus(long pChannelMask)
        {
        }

        /// <summary>
        /// Reports false for every channel number, so channels never appear muted.
        /// </summary>
        public bool GetMuteStatus(byte pChannelNum)
        {
            return false;
        }

        public void SetEnableStatus(byte pChannelNum, bool pEnable)
        {
        }

        public void SetEnableStatus(long pChannelMask)
        {
        }

        public bool GetEnableStatus(byte pChannelNum)
        {
            return false;
        }

        public bool Start()
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }

        public bool Pause()
        {
            // Pause returns Start's result and Resume returns Stop's result, and both are true.
            return Start();
        }

        public bool Resume()
        {
            return Stop();
        }

        public void SetRenderer(IEvtevoCanRender renderer)
        {
        }

        public void TrackWindow(IntPtr handle)
        {
        }

        public void CaptureScreen(int screen)
        {
        }

        public void Dispose()
        {
        }

        public bool Start(Action fBegins, Action fEnds)
        {
            // Null actions are skipped. The end action runs right after the begin action on the
            // calling thread, with no work in between.
            fBegins?.Invoke();
            fEnds?.Invoke();
            return true;
        }

        public bool Stop(Action fBegins, Action fEnds)
        {
            fBegins?.Invoke();
            fEnds?.Invoke();
            return true;
        }

        public bool Pause(Action fBegins, Action fEnds)
        {
            fBegins?.Invoke();
            fEnds?.Invoke();
            return true;
        }

        public bool Resume(Action fBegins, Action fEnds)
        {
            fBegins?.Invoke();
            fEnds?.Invoke();
            return true;
        }
    }
}
