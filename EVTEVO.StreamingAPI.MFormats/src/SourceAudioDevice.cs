/*
 * Describes an audio input device for the graph. Create with a name queries that device's audio
 * properties once, through a JWrapLiveAudio wrapper with video set to none, and keeps them for
 * NumberOfInputChannels and ToString. Create with no name gives a placeholder named <None> with
 * default-constructed properties and no device query. Prepare applies the device name to an
 * MFLiveClass, and GetOutputProperties returns a fixed two-channel, 48000 samples per second
 * format.
 */
using EVTEVO.StreamingAPI.Graph;
using MFORMATSLib;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SourceAudioDevice : ISourceAudioDevice
    {
        private const eMFDeviceType DEVICE_TYPE = eMFDeviceType.eMFDT_Audio;

        private object _lockObj;
        private string _name;
        private M_AUD_PROPS _audioProps;

        public static SourceAudioDevice Create()
        {
            return new SourceAudioDevice();
        }

        public static SourceAudioDevice Create(string name)
        {
            return new SourceAudioDevice(name);
        }

        private SourceAudioDevice()
        {
            this._name = "<None>";
            this._audioProps = new M_AUD_PROPS();
            this._lockObj = new object();
        }

        private SourceAudioDevice(string name)
        {
            // The properties are read once here and never refreshed afterward.
            this._name = name;
            this._lockObj = new object();
            InitializeAudioDevice(_name);
        }

        private void InitializeAudioDevice(string name)
        {
            // The using block disposes the wrapper as soon as the properties have been read.
            using (var jLive = new JWrapLiveAudio())
            {
                jLive.SetVideoToNone();
                jLive.SetAudioDevice(name);
                this._audioProps = jLive.GetAudioProperties();
            }
        }

        /// <summary>
        /// Lists every input audio format the live object reports and writes each one to the
        /// console, or writes a single notice when there are none.
        /// </summary>
        private void print_audio_properties(MFLiveClass mLive)
        {
            mLive.FormatAudioGetCount(eMFormatType.eMFT_Input, out int num_audios);
            if (num_audios > 0)
            {
                for (int i = 0; i < num_audios; ++i)
                {
                    mLive.FormatAudioGetByIndex(eMFormatType.eMFT_Input, i,
                        out M_AUD_PROPS p_aud_props, out string format_name);
                    print_aud_props(format_name, p_aud_props);
                }
            }
            else
            {
                Console.WriteLine("There are no audio formats.");
            }
        }

        private void print_aud_props(string formatName, M_AUD_PROPS audProps)
        {
            Console.WriteLine("**************************************************");
            Console.WriteLine("Format name:        " + formatName);
            Console.WriteLine($"Number of channels: {audProps.nChannels}");
            Console.WriteLine($"Bits/sample:        {audProps.nBitsPerSample}");
            Console.WriteLine($"Samples/second:     {audProps.nSamplesPerSec}");
        }

        #region ISourceAudioDevice Members

        public string Name
        {
            get { return this._name; }
        }

        public int NumberOfInputChannels
        {
            get
            {
                // Caps the reported count at 12: a device with 16 channels reports 12, and one
                // with 8 reports 8.
                if (this._audioProps.nChannels > 12)
                    return 12;
                return this._audioProps.nChannels;
            }
        }

        public void EnableAllChannels(bool pEnable)
        {
            throw new NotImplementedException();
        }

        public void EnableChannel(int pChannel, bool pEnable)
        {
            throw new NotImplementedException();
        }

        public void Prepare(MFLiveClass mLive)
        {
            MFUtils.SetAudioDevice(mLive, this._name);
        }

        public static void SetupLive(MFLiveClass mLive)
        {
        }
        #endregion

        /// <summary>
        /// Fixed values, independent of any device: two channels at 48000 samples per second, with
        /// nBitsPerSample and nTrackSplitBits set as shown.
        /// </summary>
        public static M_AUD_PROPS GetOutputProperties()
        {
            return new M_AUD_PROPS()
            {
                nBitsPerSample = -32,
                nChannels = 2,
                nSamplesPerSec = 48000,
                nTrackSplitBits = 0,
            };
        }

        public override string ToString()
        {
            return
                "Device: " + this.Name + Environment.NewLine +
                $"Number of channels: {this._audioProps.nChannels}" + Environment.NewLine +
                $"Samples per second: {this._audioProps.nSamplesPerSec}" + Environment.NewLine +
                $"   Bits per sample: {this._audioProps.nBitsPerSample}" + Environment.NewLine +
                $"  Track split bits: {this._audioProps.nTrackSplitBits}" + Environment.NewLine;
        }
    }

}
