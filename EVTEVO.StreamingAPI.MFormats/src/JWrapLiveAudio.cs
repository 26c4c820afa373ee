/*
 * Audio-only view over a lazily created live object from JWrapLiveBase. It can clear the video
 * device and pick an audio device. It also lists external audio devices by index and reads audio
 * properties from a single frame pulled from the source.
 */
using System;
using System.Collections.Generic;
using EVTEVO.StreamingAPI.Logging;
using Microsoft.Extensions.Logging;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class JWrapLiveAudio : JWrapLiveBase, IJWrapLiveAudio
    {
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        public void SetVideoToNone()
        {
            MFUtils.SetVideoToNone(Live);
        }

        public void SetAudioDevice(string name)
        {
            MFUtils.SetAudioDevice(Live, name);
        }

        public List<string> GetSourceAudioDeviceNamesList()
        {
            var count = GetAudioDeviceCount();
            // The count is only a capacity hint; the list grows as names are added.
            var accumulator = new List<string>(count);
            
            // Iterate through all discovered audio devices by name
            for (var i = 0; i < count; i++)
            {
                // A failure for one index is logged and skipped. The list can then be shorter than
                // the count, and positions no longer match device indices.
                try
                {
                    var name = GetDeviceNameByIndex(i);
                    accumulator.Add(name);
                }
                catch (Exception e)
                {
                    Log.LogInformation($"Exception occurred while attempting to retrieve name for audio device {i}");
                    Log.LogError(e.ToString());
                }
            }

            return accumulator;
        }

        private int GetAudioDeviceCount()
        {
            Live.DeviceGetCount(eMFDeviceType.eMFDT_ExtAudio, out var count);
            return count;
        }

        private string GetDeviceNameByIndex(int i)
        {
            // The moniker output is used as the device name, and the second output is ignored.
            Live.DeviceGetByIndex(eMFDeviceType.eMFDT_ExtAudio, i, out var moniker, out var n);
            Log.LogInformation($"Audio device: {i}, {moniker}");
            return moniker;
        }

        public M_AUD_PROPS GetAudioProperties()
        {
            // The using block releases the pulled frame after its audio properties are copied out.
            using (var frame = JWrapFrame.From(Live))
            {
                var (props, n) = frame.AVPropsGet();
                return props.audProps;
            }
        }
    }
}
