/*
 * Checks that FrameAdjustment maps a session's audio blocks onto frames that skip the gaps between
 * its media files.
 */
using System;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.WpfControls.AudioBar.Core;
using Xunit;

namespace EVTEVO.Tests.Controls
{
    public class FrameAdjustmentTests
    {
        private static readonly DateTime Start = new DateTime(2024, 1, 1, 9, 0, 0);

        [Fact]
        public void BlocksAreClippedToTheirFileAndMovedLeftPastTheGapsBeforeThem()
        {
            // Two 10 s files with 10 s between them: at 10 fps frames 0-100 and 200-300.
            var session = new Session(
                new Media(Start, Start.AddSeconds(10)),
                new Media(Start.AddSeconds(20), Start.AddSeconds(30)),
                new EvtevoAudioBlock { ChannelIndex = 1, StartPosition = 50, EndPosition = 80 },
                new EvtevoAudioBlock { ChannelIndex = 1, StartPosition = 250, EndPosition = 320 });

            // The block at 250-320 runs past the second file's end at frame 300, so it is cut to
            // 250-300 and then moved left by the 100-frame gap between the files, which gives
            // 150-200. The block at 50-80 lies inside the first file and stays as it is.
            var channel = Assert.Single(new FrameAdjustment(session, 10).GetAdjustedChannels());

            Assert.Equal(1, channel.ChannelNumber);
            Assert.Equal(new[] { (50.0, 80.0), (150.0, 200.0) },
                channel.AudioBlocks.Select(b => (b.StartPosition, b.EndPosition)));
        }

        private class Media : IEvtevoMedia
        {
            public Media(DateTime start, DateTime end)
            {
                StartTime = start;
                EndTime = end;
            }

            public string Filename => "media.wav";
            public DateTime StartTime { get; }
            public DateTime EndTime { get; }
        }

        private class Channel : IEvtevoAudioChannel
        {
            public int ChannelNumber => 1;
            public int TallyThreshold => 0;
            public string Color => "#00FF00";
            public IEvtevoAudioBlock[] AudioBlocks { get; set; }
        }

        private class Session : IEvtevoSession
        {
            public Session(Media first, Media second, params IEvtevoAudioBlock[] blocks)
            {
                Media = new IEvtevoMedia[] { first, second };
                AudioChannels = new IEvtevoAudioChannel[] { new Channel { AudioBlocks = blocks } };
            }

            public bool HasVideo => false;
            public IEvtevoMedia[] Media { get; }
            public IEvtevoAudioChannel[] AudioChannels { get; }
            /// <summary>
            /// The session starts with the first file, so at 10 fps frame 0 is that file's first
            /// frame and the second file begins at frame 200.
            /// </summary>
            public DateTime StartTime => Start;
            public DateTime EndTime => Start.AddSeconds(30);
        }
    }
}
