/*
 * Links a playback engine to two audio bar controls by converting between two time scales. The
 * first is the player marker, in seconds from the session start. The second is file time, in
 * seconds along the session's media files laid end to end with the gaps between them removed.
 * OnInitialize subscribes to the player's Tick event and to both controls' skip events, and
 * Dispose unsubscribes them. Ticks move both controls' frame positions. Skips, and
 * PreviousBlock/NextBlock, send the player to a marker computed from file time or from an audio
 * block's start frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.WpfControls.AudioBar.Models;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    public class AudioBlockPlayer : AudioBlockHelper, IDisposable
    {
        /// <summary>
        /// A fixed 1/30 s step used by GetNextBlock, independent of FramesPerSecond.
        /// </summary>
        private const double FRAME_TIME = 1.0 / 30.0;

        private readonly IAudioBarControl _control;
        private readonly IAudioBarControl _overviewControl;
        private readonly IEvtevoCanPlay _player;

        /// <summary>
        /// Set in OnInitialize from SkipBackTime, which is given in milliseconds; a value of 2000
        /// becomes 2.0 seconds.
        /// </summary>
        private double _skipBackSeconds;

        public AudioBlockPlayer(
            IAudioBarControl control,
            IAudioBarControl overviewControl,
            IEvtevoSession session,
            IEvtevoCanPlay player) : base(session)
        {
            _control = control;
            _overviewControl = overviewControl;
            _player = player;
        }

        /// <summary>
        /// Undoes the three subscriptions made in OnInitialize.
        /// </summary>
        public void Dispose()
        {
            _player.Tick -= Player_Tick;
            _control.PlaybackSkipTriggered -= Control_PlaybackSkipTriggered;
            _overviewControl.PlaybackSkipTriggered -= OverviewControl_PlaybackSkipTriggered;
        }

        public void PreviousBlock()
        {
            var blocks = GetAudioBlocks();
            var previous = GetPreviousBlock(blocks);
            PlayBlock(previous);
        }

        public void NextBlock()
        {
            var blocks = GetAudioBlocks();
            var next = GetNextBlock(blocks);
            PlayBlock(next);
        }

        protected override void OnInitialize(AudioBarSharedSettings settings)
        {
            _skipBackSeconds = settings.SkipBackTime / 1000.0;
            InitializeSegmentStartTimes(true);

            DurationSeconds = GetTotalSeconds();

            _control.SetDurationSeconds(DurationSeconds);

            // These handlers stay attached until Dispose is called.
            _player.Tick += Player_Tick;
            _control.PlaybackSkipTriggered += Control_PlaybackSkipTriggered;
            _overviewControl.PlaybackSkipTriggered += OverviewControl_PlaybackSkipTriggered;

            base.OnInitialize(settings);
        }

        protected override IList<AudioBlockChannelVisual> InitializeChannels()
        {
            return InitializeChannels(AdjustedChannels);
        }

        private void Player_Tick(object sender, EventArgs e)
        {
            var filePosition = MarkerToFileTime(_player.Marker);
            // A marker that falls in a gap between files, or exactly on a file's start or end,
            // yields null, so the controls keep their last frame.
            if (!filePosition.HasValue) return;

            // The cast truncates, so 12.99 s at 30 fps gives frame 389, not 390.
            _control.FramePosition = (int)(filePosition * FramesPerSecond);
            _overviewControl.FramePosition = (int)(filePosition * FramesPerSecond);
        }

        private void Control_PlaybackSkipTriggered(double position)
        {
            // The controls report positions in file time, so they are mapped back to a session
            // marker before playing.
            _player.Play(FileTimeToMarker(position));
        }

        private void OverviewControl_PlaybackSkipTriggered(double position)
        {
            _player.Play(FileTimeToMarker(position));
        }

        private void PlayBlock(AudioBlockVisual block)
        {
            // Null means no block qualified, and the player is left where it is.
            if (block == null) return;
            _player.Play(ScaleBlockAcrossFiles(block));
        }

        /// <summary>
        /// Converts a block position from frames to seconds using the helper's FramesPerSecond.
        /// </summary>
        private double ScaleBlockPosition(double position)
        {
            return position / FramesPerSecond;
        }

        private IEnumerable<AudioBlockVisual> GetAudioBlocks()
        {
            // With a channel selected, navigation stays within that channel; otherwise the blocks
            // of all channels are merged into one list sorted by start.
            var selectedChannel = Channels.FirstOrDefault(x => x.IsSelected);
            if (selectedChannel == null) return AllAudioBlocks();
            return AudioBlocksForChannel(selectedChannel);
        }

        private IEnumerable<AudioBlockVisual> AllAudioBlocks()
        {
            return Channels
                .SelectMany(m => m.AudioBlocks)
                .OrderBy(b => b.StartPosition);
        }

        private static IEnumerable<AudioBlockVisual> AudioBlocksForChannel(AudioBlockChannelVisual channel)
        {
            return channel.AudioBlocks.OrderBy(b => b.StartPosition);
        }

        private AudioBlockVisual GetPreviousBlock(IEnumerable<AudioBlockVisual> blocks)
        {
            // Scans from the latest start backward. Example: skip-back is 2 s, the marker is 10,
            // and blocks start at 3 and 9. The first test (start < 8) picks 3, so a block begun
            // less than 2 s ago is passed over. If only the block at 9 existed, the fallback
            // (start < 10) would restart it.
            var reverse = blocks.Reverse().ToList();
            return reverse.FirstOrDefault(b => ScaleBlockAcrossFiles(b) < _player.Marker - _skipBackSeconds)
                ?? reverse.FirstOrDefault(b => ScaleBlockAcrossFiles(b) < _player.Marker);
        }

        private AudioBlockVisual GetNextBlock(IEnumerable<AudioBlockVisual> blocks)
        {
            // Requiring a start more than one frame past the marker stops the block that is
            // currently starting from being chosen again.
            return blocks.FirstOrDefault(b => ScaleBlockAcrossFiles(b) > _player.Marker + FRAME_TIME);
        }

        /// <summary>
        /// Example: file A covers session seconds 0–10 and file B covers 15–35. A marker of 17 lies
        /// in B, A contributes 10 s before it, and 2 s into B gives 12.
        /// </summary>
        private double? MarkerToFileTime(double marker)
        {
            var time = TimeSpan.FromSeconds(marker);
            var playUtc = Session.StartTime + time;

            // Both comparisons are strict, so a point exactly on a file boundary matches no file.
            var playFile = Session.Media.SingleOrDefault(x => x.StartTime < playUtc && playUtc < x.EndTime);
            if (playFile == null) return null;

            var pastFilesTime = Session.Media
                .TakeWhile(x => x != playFile)
                .Select(x => x.EndTime - x.StartTime)
                .Aggregate(TimeSpan.Zero, (t1, t2) => t1 + t2)
                .TotalSeconds;

            var currentFile = playUtc - playFile.StartTime;
            return currentFile.TotalSeconds + pastFilesTime;
        }

        /// <summary>
        /// Inverse of MarkerToFileTime, with the same files. A time of 12 passes A's 10 s, leaving
        /// 2, then lands in B, so the result is 15 + 2 = 17. A time of exactly 10 stays in A,
        /// because the comparison is strict.
        /// </summary>
        private double FileTimeToMarker(double time)
        {
            var front = time;
            foreach (var file in Session.Media)
            {
                var length = (file.EndTime - file.StartTime).TotalSeconds;
                if (length < front)
                {
                    front -= length;
                }
                else
                {
                    return (file.StartTime - Session.StartTime).TotalSeconds + front;
                }
            }

            // A time beyond the total length of all files maps to the session start.
            return 0;
        }

        /// <summary>
        /// Block start frame to seconds of file time, then to a player marker.
        /// </summary>
        private double ScaleBlockAcrossFiles(AudioBlockVisual b)
        {
            var seconds = ScaleBlockPosition(b.StartPosition);
            return FileTimeToMarker(seconds);
        }
    }
}
