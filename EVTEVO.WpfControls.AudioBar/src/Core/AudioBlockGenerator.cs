/*
 * Drives an AudioBlockEngine from a recorder's live levels and status changes, and keeps the audio
 * bar's duration, segment lines and channel visuals in step. Initialize must run first: it builds
 * the engine from the adjusted channels, flushes it and subscribes to the recorder and engine
 * events. Level events and status changes are handled under one lock. Levels are turned into a
 * frame position that counts all earlier media, closed recording segments and the current segment,
 * and the engine's channel state is then copied to the visuals. Pauses and errors stop level
 * handling and close the current segment, while a new transition into Recording opens one and may
 * add a resume line. Blocks the engine reports are buffered until GetAudioBlocks drains them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.WpfControls.AudioBar.Models;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    public class AudioBlockGenerator : AudioBlockHelper, IDisposable
    {
        private readonly IEvtevoCanRecord _recorder;
        /// <summary>
        /// Lengths of closed recording segments; one is added for each Paused or Error
        /// notification.
        /// </summary>
        private readonly IList<TimeSpan> _segmentDurations = new List<TimeSpan>();
        /// <summary>
        /// Blocks reported since the last GetAudioBlocks call.
        /// </summary>
        private readonly IList<AudioBlock> _audioBlocks = new List<AudioBlock>();
        /// <summary>
        /// Shared by the level handler, the status handler and GetAudioBlocks, so engine state,
        /// segment timing and the block buffer change under one lock.
        /// </summary>
        private readonly object _recorderLock = new object();

        private AudioBlockEngine _engine;
        /// <summary>
        /// Set while paused or in error so incoming levels are dropped; it starts false, so levels
        /// arriving before any status change are processed.
        /// </summary>
        private bool _ignoreLevels;
        private DateTime _segmentStartTimeUtc;
        private SysRecordStatus _lastStatus;

        public event Action<IEvtevoAudioBlock> NewAudioBlock;
        public bool IsResumeLineDrawn { get; set; } = true;

        public AudioBlockGenerator(IEvtevoCanRecord recorder, IEvtevoSession session) : base(session)
        {
            _recorder = recorder;
            // The first segment is timed from construction until a transition into Recording
            // resets this.
            _segmentStartTimeUtc = DateTime.UtcNow;
        }

        public void UpdateTallyThresholds(IEnumerable<(int micNumber, double threshold)> thresholds)
        {
            // _engine exists only after Initialize, so this method and Dispose need Initialize to
            // have run.
            _engine.UpdateTallyThresholds(thresholds);
        }

        public void Dispose()
        {
            _recorder.NewAudioLevels -= Recorder_NewAudioLevels;
            _recorder.RecordStatusChange -= Recorder_RecordStatusChange;
            _engine.NewAudioBlock -= Engine_NewAudioBlock;
        }

        /// <summary>
        /// Returns blocks reported since the last call and empties the buffer, so each block is
        /// handed out once. Holds the recorder lock, under which new blocks are added.
        /// </summary>
        public IEnumerable<IEvtevoAudioBlock> GetAudioBlocks(DateTime startTime)
        {
            lock (_recorderLock)
            {
                var audioBlocks = _audioBlocks.Select(block => new EvtevoAudioBlock
                {
                    AudioBlockID = block.AudioBlockID,
                    ChannelIndex = block.ChannelIndex,
                    StartPosition = GetFrame(block.StartTimeUtc),
                    EndPosition = GetFrame(block.EndTimeUtc)
                }).ToList();

                _audioBlocks.Clear();

                return audioBlocks;
            }

            // Converts a block's UTC time to a truncated frame offset from startTime and clamps
            // earlier times to 0; for example, 2.5 s after startTime at 30 fps gives frame 75.
            int GetFrame(DateTime blockTime)
            {
                return blockTime >= startTime ? (int)((blockTime - startTime).TotalSeconds * FramesPerSecond) : 0;
            }
        }

        protected override void OnInitialize(AudioBarSharedSettings settings)
        {
            // The engine is created before the subscriptions below, so the handlers never find it
            // unset.
            _engine = new AudioBlockEngine(settings, AdjustedChannels);
            // Uses only the start times of existing media, without the session end time.
            InitializeSegmentStartTimes(false);
            // Flushing first makes the first loud frame open a new block rather than extend the
            // last block loaded from the session.
            _engine.HandlePause();
            _recorder.NewAudioLevels += Recorder_NewAudioLevels;
            _recorder.RecordStatusChange += Recorder_RecordStatusChange;
            _engine.NewAudioBlock += Engine_NewAudioBlock;

            base.OnInitialize(settings);
        }

        protected override IList<AudioBlockChannelVisual> InitializeChannels()
        {
            return InitializeChannels(AdjustedChannels);
        }

        private void Recorder_NewAudioLevels(object sender, EvtevoAudioLevelEventArgs e)
        {
            lock (_recorderLock)
            {
                if (_ignoreLevels)
                {
                    return;
                }

                // Setting DurationSeconds raises PropertyChanged while the lock is held.
                DurationSeconds = GetDurationSeconds();

                // At 30 fps, 60 s of earlier media, 10 s of closed segments and 5 s into the
                // current segment give 75 s, so frame 2250.
                _engine.FrameCount = GetFrameCount();
                _engine.CurrentTime = DateTime.UtcNow;
                // Any new block reaches Engine_NewAudioBlock inside this call, so the buffer is
                // filled under the lock.
                _engine.ProcessInput(e);

                UpdateChannels(_engine.Channels);
            }
        }

        private void Recorder_RecordStatusChange(object sender, EventArgs e)
        {
            lock (_recorderLock)
            {
                // Any other event-args type throws here.
                var status = ((RecordStatusChangeEventArgs) e).Status;
                switch (status)
                {
                    case SysRecordStatus.Recording:
                        // A segment line is only added, and the segment start only reset, on a
                        // transition into Recording, not on repeated Recording notifications.
                        if (_lastStatus != SysRecordStatus.Recording)
                        {
                            if (IsResumeLineDrawn)
                            {
                                AddSegment();
                            }

                            _segmentStartTimeUtc = DateTime.UtcNow;
                        }

                        _lastStatus = SysRecordStatus.Recording;
                        _ignoreLevels = false;

                        break;
                    case SysRecordStatus.Paused:
                    // Error is handled exactly like Paused, and the last status is stored as
                    // Paused.
                    case SysRecordStatus.Error:
                        _ignoreLevels = true;
                        _engine.HandlePause();
                        _lastStatus = SysRecordStatus.Paused;
                        // Closes the segment opened by the last transition into Recording, or by
                        // construction if there has been none.
                        _segmentDurations.Add(GetCurrentSegmentDuration());

                        break;
                }
            }
        }

        private void Engine_NewAudioBlock(AudioBlock block)
        {
            _audioBlocks.Add(block);
            // Subscribers run while the recorder lock is held.
            NewAudioBlock?.Invoke((IEvtevoAudioBlock)block);
        }

        private TimeSpan GetCurrentSegmentDuration()
        {
            return DateTime.UtcNow - _segmentStartTimeUtc;
        }

        private double GetDurationSeconds()
        {
            return (GetSegmentDuration() + GetCurrentSegmentDuration()).TotalSeconds + GetTotalSeconds();
        }

        private TimeSpan GetSegmentDuration()
        {
            return _segmentDurations.Aggregate(TimeSpan.Zero, (t1, t2) => t1 + t2);
        }

        private int GetFrameCount()
        {
            var durationSeconds = GetDurationSeconds();

            // The cast truncates, so a partial frame counts as the frame before it.
            return (int)(durationSeconds * FramesPerSecond);
        }

        private void UpdateChannels(IList<Channel> channels)
        {
            foreach (var channel in Channels)
            {
                var result = channels.FirstOrDefault(x => x.ChannelIndex == channel.ChannelIndex);
                if (result != null)
                {
                    // Visuals with no matching engine channel keep their current state.
                    channel.Update(result);
                }
            }
        }

        private void AddSegment()
        {
            // The resumed segment begins after all session media plus the closed segments; for
            // example, 60 s of media and one 10 s segment place the line at 70.
            var position = GetTotalSeconds() + GetSegmentDuration().TotalSeconds;

            // ReSharper disable once CompareOfFloatsByEqualityOperator
            if (!SegmentPositions.Contains(position))
            {
                SegmentPositions.Add(position);
            }

            SegmentStartTimes.Add(DateTime.UtcNow);
        }
    }
}
