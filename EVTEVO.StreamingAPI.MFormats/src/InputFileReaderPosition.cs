/*
 * Tracks playback position as a sample count plus a samples-per-second rate. A video source counts
 * one per frame at the video frame rate. When the video rate is zero, the tracker counts the audio
 * samples in each frame at the audio sample rate. Setting CurrentPosition records a seek and sets
 * IsNewPosition, and reading NewPosition clears it. The props constructor carries a previous
 * tracker's position into the new rate.
 */
using System;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class InputFileReaderPosition
    {
        #region Power Readonly fields (2)

        private readonly Action<MFFrame> _fnIncrementPosition;
        private readonly double _samplesPerSecond;

        #endregion Power Readonly fields

        #region Fields
        private int _totalSamples;
        private readonly object _lockPosition = new object();
        #endregion Fields

        public InputFileReaderPosition()
        {
            // Assumes 30 video frames per second until the real properties are known.
            _samplesPerSecond = 30;
            _fnIncrementPosition = VideoIncrementPosition;
        }

        public InputFileReaderPosition(M_AV_PROPS props, InputFileReaderPosition pos = null)
        {
            _lockPosition = new object();
            if (props.vidProps.dblRate == 0)
            {
                _samplesPerSecond = props.audProps.nSamplesPerSec;
                _fnIncrementPosition = AudioIncrementPosition;
            }
            else
            {
                _samplesPerSecond = props.vidProps.dblRate;
                _fnIncrementPosition = VideoIncrementPosition;
            }

            // Keeps the time, not the count. For example, 300 at 30 per second becomes 48000 * 300
            // / 30 = 480000 at 48000 per second, which is still 10 s. The cast truncates.
            _totalSamples = pos == null ? 0 : (int)(_samplesPerSecond * pos._totalSamples / pos._samplesPerSecond);
            IsNewPosition = pos?.IsNewPosition ?? false;
        }

        public bool IsNewPosition { get; protected set; }
        public double NewPosition
        {
            get
            {
                // A getter with a side effect: reading it consumes the pending seek.
                IsNewPosition = false;
                return CurrentPosition;
            }
        }

        public double CurrentPosition
        {
            get
            {
                lock (_lockPosition)
                {
                    // Seconds are count divided by rate; for example, 450 / 30 = 15 s.
                    return _totalSamples / _samplesPerSecond;
                }
            }

            set
            {
                lock (_lockPosition)
                {
                    IsNewPosition = true;
                    // Truncates: 10.05 s at 30 per second gives 301.5, stored as 301.
                    _totalSamples = (int)(_samplesPerSecond * value); 
                }
            }
        }
        
        public void IncrementPosition(MFFrame frame)
        {
            _fnIncrementPosition(frame);
        }

        private void AudioIncrementPosition(MFFrame frame)
        {
            frame.MFAVPropsGet(out var props, out var n);
            lock (_lockPosition)
            {
                // Adds the n that MFAVPropsGet reports for this frame.
                _totalSamples += n;
            }
        }

        private void VideoIncrementPosition(MFFrame frame)
        {
            lock (_lockPosition)
            {
                _totalSamples++;
            }
        }
    }
}
