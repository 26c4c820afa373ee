/*
 * Rewrites the session's audio block positions in frames so they line up with the media files
 * played back to back with no gaps. Each file becomes a frame range measured from the session
 * start, and the gaps between consecutive files are recorded. Each block is attached to the file
 * it overlaps most and clipped to that range. It is then shifted left by the total length of the
 * gaps ending at or before its clipped start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.Playback;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    public class FrameAdjustment
    {
        private readonly IEvtevoSession _session;

        private readonly int _fps;

        public FrameAdjustment(IEvtevoSession session, int fps)
        {
            _session = session;
            _fps = fps;
        }

        public IList<IEvtevoAudioChannel> GetAdjustedChannels()
        {
            var segments = GetSegments().ToList();
            var segmentGaps = ToSegmentGaps(segments).ToList();
            // Channels whose AudioBlocks is null keep a null array.
            return _session.AudioChannels
                .Select(channel => new AudioChannelDto
                {
                    ChannelNumber = channel.ChannelNumber,
                    TallyThreshold = channel.TallyThreshold,
                    Color = channel.Color,
                    AudioBlocks = channel.AudioBlocks
                        ?.Select(x => GetAdjustedBlock(x, segments, segmentGaps))
                        .ToArray(),
                })
                .Cast<IEvtevoAudioChannel>()
                .ToList();
        }

        private IEnumerable<(int start, int end)> GetSegments()
        {
            return _session.Media.Select(x =>
            {
                var start = (int)((x.StartTime - _session.StartTime).TotalSeconds * _fps);
                var end = (int)((x.EndTime - _session.StartTime).TotalSeconds * _fps);
                return (start, end);
            });
        }

        /// <summary>
        /// The first segment adds no gap, since lastEnd starts at 0. Example: (0,300) followed by
        /// (450,1050) yields the gap (300,450).
        /// </summary>
        private static IEnumerable<(int start, int end)> ToSegmentGaps(IEnumerable<(int start, int end)> segments)
        {
            var gaps = new List<(int start, int end)>();
            var lastEnd = 0;
            foreach (var (start, end) in segments)
            {
                if (lastEnd != 0)
                {
                    gaps.Add((lastEnd, start));
                }

                lastEnd = end;
            }

            return gaps;
        }

        private static IEvtevoAudioBlock GetAdjustedBlock(
            IEvtevoAudioBlock block,
            IEnumerable<(int start, int end)> segments,
            IEnumerable<(int start, int end)> segmentGaps)
        {
            // OrderByDescending is stable, so among equal overlaps (including all zero) the
            // earliest file wins. With no media the default (0,0) is used.
            var segment = segments
                .OrderByDescending(s => CalculateFrameOverlap(s, block))
                .FirstOrDefault();

            (double start, double end) = segment;

            var clippedStart = Math.Max(block.StartPosition, start);
            var clippedEnd = Math.Min(block.EndPosition, end);
            // Example: block (500,600) with segments (0,300) and (450,1050) picks the second
            // segment. It stays (500,600) after clipping, the gap (300,450) shifts it by 150, and
            // the result is (350,450).
            var shift = segmentGaps
                .Where(x => x.end <= clippedStart)
                .Sum(x => x.end - x.start);

            return new EvtevoAudioBlock
            {
                AudioBlockID = block.AudioBlockID,
                ChannelIndex = block.ChannelIndex,
                StartPosition = clippedStart - shift,
                EndPosition = clippedEnd - shift,
            };
        }

        private static double CalculateFrameOverlap((int start, int end) segment, IEvtevoAudioBlock block)
        {
            var (start, end) = segment;
            return CaclulateFrameOverlap((start, end), (block.StartPosition, block.EndPosition));
        }

        /// <summary>
        /// Returns 0 for disjoint ranges. Ranges that only touch also give 0, because min minus max
        /// is zero.
        /// </summary>
        private static double CaclulateFrameOverlap((double start, double end) segment, (double start, double end) block)
        {
            if (segment.end < block.start || block.end < segment.start) return 0;

            return Math.Min(segment.end, block.end) - Math.Max(segment.start, block.start);
        }
    }
}
