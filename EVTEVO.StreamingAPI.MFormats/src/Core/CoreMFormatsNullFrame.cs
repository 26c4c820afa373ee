/*
 * A do-nothing ICoreFrame. It reports zero samples and channels and has no MFFrame. It ignores
 * every audio, downmix and push call, and clones to another empty frame. Dispose has nothing to
 * release.
 */
using EVTEVO.StreamingAPI.MFormats.Shared;
using MFORMATSLib;
using System;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormatsNullFrame : ICoreFrame, IDisposable
    {
        public int SamplesPerFrame => 0;

        public MFFrame AsMFFrame() => null;

        public ICoreFrame Clone(bool deep = false)
        {
            return new CoreMFormatsNullFrame();
        }

        public void CopyAudioFrom(ICoreFrame sourceFrame)
        {
        }

        public void CopyAudioTo(MFFrame destFrame)
        {
        }

        public void Dispose()
        {
        }

        public int GetChannelCount() => 0;

        public void InsertDownmix()
        {
        }

        public void PullAudioFromSoundTouch(SoundTouchLibrary st)
        {
        }

        public void PushAudioToSoundTouch(SoundTouchLibrary st)
        {
        }

        public void PushTo(MFORMATSLib.IMFReceiver writer, bool isMaster)
        {
        }
    }
}
