// Stand-in for the MFormats SDK's file writer (MFWriterClass). Whatever format the options name, it
// writes the audio of the frames it receives to a PCM WAV file (through NAudio.Core); video is not
// encoded. The WAV takes the audio format of the first frame.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace MFORMATSLib
{
    public class MFWriterClass : MFPropsBase, IMFReceiver
    {
        private static readonly string[] Formats = { "wav" };
        private static readonly string[] FormatDescriptions = { "WAVE audio (PCM)" };

        private readonly object _lock = new object();
        private string _filename;
        private WaveFileWriter _wav;
        private M_AUD_PROPS _format;
        private long _frames;
        private long _samples;

        public void WriterSet(string bsFileName, int bAsync, string bsOptions)
        {
            lock (_lock)
            {
                CloseWav();
                _filename = bsFileName;
                _frames = 0;
                _samples = 0;
                UpdateStats();
            }
        }

        public void ReceiverFramePut(MFFrame pFrame, long maxWait, string bsHints)
        {
            lock (_lock)
            {
                if (_filename == null) throw new COMException("MFWriter: no file set");
                _frames++;
                if (pFrame.Samples > 0)
                {
                    var props = pFrame.AudProps;
                    if (_wav == null) OpenWav(props);
                    else if (props.nChannels != _format.nChannels || props.nSamplesPerSec != _format.nSamplesPerSec)
                        throw new COMException($"MFWriter: audio format changed from {_format.nChannels}ch {_format.nSamplesPerSec}Hz to {props.nChannels}ch {props.nSamplesPerSec}Hz");
                    var samples = pFrame.AudioAsShorts();
                    _wav.WriteSamples(samples, 0, samples.Length);
                    _samples += pFrame.Samples;
                }
                UpdateStats();
            }
        }

        /// <summary>Finishes the file; a file that received no audio is written as an empty WAV.</summary>
        public void WriterClose(int bImmediate)
        {
            lock (_lock)
            {
                if (_filename != null && _wav == null)
                    OpenWav(new M_AUD_PROPS { nChannels = 2, nSamplesPerSec = 48000, nBitsPerSample = 16 });
                CloseWav();
                _filename = null;
            }
        }

        public void WriterOptionGetCount(eMFWriterOption eOption, out int pnCount)
            => pnCount = eOption == eMFWriterOption.eMFWO_Format ? Formats.Length : 0;

        public void WriterOptionGetByIndex(eMFWriterOption eOption, int nIndex, out string pbsName, out string pbsDescription)
        {
            if (eOption != eMFWriterOption.eMFWO_Format || nIndex < 0 || nIndex >= Formats.Length)
                throw new ArgumentOutOfRangeException(nameof(nIndex));
            pbsName = Formats[nIndex];
            pbsDescription = FormatDescriptions[nIndex];
        }

        public void WriterOptionSetByIndex(eMFWriterOption eOption, int nIndex, out string pbsHelp)
        {
            WriterOptionGetByIndex(eOption, nIndex, out var name, out pbsHelp);
        }

        public void MFClose() => WriterClose(1);

        private void OpenWav(M_AUD_PROPS props)
        {
            _format = props;
            _wav = new WaveFileWriter(_filename, new WaveFormat(props.nSamplesPerSec, 16, props.nChannels));
        }

        private void CloseWav()
        {
            _wav?.Dispose();
            _wav = null;
        }

        private void UpdateStats()
        {
            Props.Set("stat::frames", _frames.ToString(CultureInfo.InvariantCulture));
            Props.Set("stat::audio_samples", _samples.ToString(CultureInfo.InvariantCulture));
        }
    }
}
