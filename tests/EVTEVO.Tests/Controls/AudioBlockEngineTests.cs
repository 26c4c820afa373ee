/*
 * Drives an AudioBlockEngine for one channel frame by frame and checks which blocks its
 * NewAudioBlock event reports. Levels keeps FrameCount and CurrentTime in step at a tenth of a
 * second per frame, so the millisecond settings become whole frame counts. The assertions read the
 * collected reports, the pending block and the engine's per-channel block list, and HandlePause is
 * the only call made outside the frame feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.WpfControls.AudioBar.Core;
using EVTEVO.WpfControls.AudioBar.Models;
using Xunit;

namespace EVTEVO.Tests.Controls
{
    /// <summary>
    /// The recorder side of the audio bar: level samples, one per frame, turned into blocks. At 10
    /// fps the settings below give blocks of at least 3 frames, a 10-frame gap that still joins
    /// activity to the last block, and 5 quiet frames that drop a short blip.
    /// </summary>
    public class AudioBlockEngineTests
    {
        private readonly AudioBlockEngine _engine;
        private readonly List<AudioBlock> _reported = new List<AudioBlock>();

        public AudioBlockEngineTests()
        {
            var settings = new AudioBarSharedSettings
            {
                FramesPerSecond = 10,
                MinimumBlockDuration = 300,
                MinimumTimeBetweenBlocks = 1_000,
                MinimumTimeBetweenMomentaryBlocks = 500,
            };
            _engine = new AudioBlockEngine(settings, new[] { new MicChannel(0) });
            _engine.NewAudioBlock += b => _reported.Add(b);
        }

        /// <summary>
        /// Both ends are inclusive, so Levels(10, 14, 1f) sends five frames. Frames skipped between
        /// two calls send no input at all, as between frames 16 and 30 in the blip test.
        /// </summary>
        private void Levels(int fromFrame, int toFrame, float level)
        {
            for (var frame = fromFrame; frame <= toFrame; frame++)
            {
                _engine.FrameCount = frame;
                _engine.CurrentTime = new DateTime(2024, 1, 1).AddSeconds(frame / 10.0);
                _engine.ProcessInput(new LevelArgs(level));
            }
        }

        [Fact]
        public void SustainedActivityIsReportedOnceAsABlock()
        {
            Levels(10, 14, 1f);

            var block = Assert.Single(_reported);
            Assert.Equal(0, block.ChannelIndex);
            Assert.Equal(10, block.StartPosition);
            // Reported at frame 13, the block keeps growing afterwards without a second report.
            Assert.Equal(14, block.EndPosition);
            Assert.Same(block, Assert.Single(_engine.Channels[0].AudioBlocks));
        }

        [Fact]
        public void ShortBlipIsDroppedAfterTheMomentaryGap()
        {
            // One active frame is shorter than the 3-frame minimum, and the six quiet frames after
            // it exceed the 5-frame momentary gap, so the blip is gone before frame 30.
            Levels(10, 10, 1f);
            Levels(11, 16, 0f);
            Assert.Null(_engine.Channels[0].PendingAudioBlock);

            Levels(30, 33, 1f);

            Assert.Equal(30, Assert.Single(_reported).StartPosition);
        }

        [Fact]
        public void ActivityWithinTheGapExtendsTheBlockAndLaterActivityStartsANewOne()
        {
            // Frames 14-19 are six quiet frames, inside the 10-frame gap, so frame 20 stretches
            // the first block to 20. Frames 21-39 are nineteen quiet frames, past the gap, so
            // frame 40 opens a second block.
            Levels(10, 13, 1f);
            Levels(14, 19, 0f);
            Levels(20, 20, 1f);
            Levels(21, 39, 0f);
            Levels(40, 43, 1f);

            Assert.Equal(new[] { (10.0, 20.0), (40.0, 43.0) }, _reported.Select(b => (b.StartPosition, b.EndPosition)));
        }

        [Fact]
        public void ActivityAfterAPauseStartsANewBlockEvenWithinTheGap()
        {
            // Frame 15 is only two frames after the first block ends, well inside the gap, so the
            // pause alone splits the two blocks.
            Levels(10, 13, 1f);
            _engine.HandlePause();
            Levels(15, 18, 1f);

            Assert.Equal(new[] { (10.0, 13.0), (15.0, 18.0) }, _reported.Select(b => (b.StartPosition, b.EndPosition)));
        }

        private class MicChannel : IEvtevoAudioChannel
        {
            public MicChannel(int number) => ChannelNumber = number;
            public int ChannelNumber { get; }
            public int TallyThreshold => 0;
            public string Color => "#FF0000";
            public IEvtevoAudioBlock[] AudioBlocks => null;
        }

        private class LevelArgs : EvtevoAudioLevelEventArgs
        {
            private readonly float[] _peaks;
            public LevelArgs(float level) => _peaks = new[] { level };
            public override int NumberChannels => 1;
            public override float[] Peaks => _peaks;
        }
    }
}
