/*
 * Turns per-frame microphone peak levels into timed audio blocks, one list per channel, and
 * reports each block through NewAudioBlock once it has lasted long enough. The caller sets
 * FrameCount and CurrentTime, then passes a level event. ProcessInput matches each peak to the
 * channel whose ChannelIndex equals the peak's position, and BuildChannelOutput decides whether to
 * open, extend, promote or drop that channel's block. A channel holds at most one pending block.
 * Once promoted, the block joins AudioBlocks and, while sound continues, keeps growing in place as
 * the channel's last block. HandlePause marks every channel so the next loud frame opens a new
 * block instead of bridging the gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.WpfControls.AudioBar.Models;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    public class AudioBlockEngine
    {
        /// <summary>
        /// Shortest length, in frames, a pending block must reach before it is promoted and
        /// reported.
        /// </summary>
        private readonly int _minFramesPerBlock;
        /// <summary>
        /// Frames after a block's end beyond which a loud frame starts a new block rather than
        /// extending the old one.
        /// </summary>
        private readonly int _minFramesBetweenBlocks;
        /// <summary>
        /// Frames of quiet after which a pending block that never reached the minimum length is
        /// dropped.
        /// </summary>
        private readonly int _minFramesBetweenMomentaryBlocks;

        public event Action<AudioBlock> NewAudioBlock;
        /// <summary>
        /// The caller must set this and CurrentTime before each ProcessInput, since new and
        /// extended blocks take their positions and times from them.
        /// </summary>
        public int FrameCount { get; set; }
        public DateTime CurrentTime { get; set; }

        public AudioBlockEngine(AudioBarSharedSettings settings, IEnumerable<IEvtevoAudioChannel> channels)
        {
            // Each setting is in milliseconds and becomes a whole number of frames by truncation:
            // 500 ms at 30 fps gives 15 frames, and 450 ms at 25 fps gives 11.
            _minFramesPerBlock = (int)(settings.MinimumBlockDuration / 1000d * settings.FramesPerSecond);
            _minFramesBetweenBlocks = (int)(settings.MinimumTimeBetweenBlocks / 1000d * settings.FramesPerSecond);
            _minFramesBetweenMomentaryBlocks = (int)(settings.MinimumTimeBetweenMomentaryBlocks / 1000d * settings.FramesPerSecond);

            // Blocks already on the channels are copied into new AudioBlock objects, so loaded
            // blocks can be extended through the last-block fallback; a channel with null
            // AudioBlocks gets an empty list.
            Channels = InitializeOutputChannels(channels);
        }

        public IList<Channel> Channels { get; }

        public void ProcessInput(EvtevoAudioLevelEventArgs e)
        {
            var input = TranslateLevelEvent(e);
            ProcessInput(input);
        }

        public void HandlePause()
        {
            foreach (var channel in Channels)
            {
                // The next loud frame then opens a new block even if the last block ended inside
                // the between-blocks gap; a pending block not yet promoted is discarded.
                channel.IsFlushing = true;
                channel.PendingAudioBlock = null;
            }
        }

        public void UpdateTallyThresholds(IEnumerable<(int micNumber, double threshold)> thresholds)
        {
            foreach (var (micNumber, threshold) in thresholds)
            {
                // micNumber is used as a position in the list, not matched against ChannelIndex,
                // and a number outside the list throws.
                Channels[micNumber].TallyThreshold = threshold;
            }
        }

        private static IList<Channel> InitializeOutputChannels(IEnumerable<IEvtevoAudioChannel> channels)
        {
            return channels.Select(c => new Channel
            {
                ChannelIndex = c.ChannelNumber,
                AudioBlocks = c.AudioBlocks?.Select(b => new AudioBlock
                {
                    AudioBlockID = b.AudioBlockID,
                    ChannelIndex = c.ChannelNumber,
                    StartPosition = b.StartPosition,
                    EndPosition = b.EndPosition
                }).ToList() ?? new List<AudioBlock>(), 
                TallyThreshold = c.TallyThreshold
            }).ToList();
        }

        private static AudioInput TranslateLevelEvent(EvtevoAudioLevelEventArgs e)
        {
            return new AudioInput
            {
                Microphones = e.Peaks.Select((x, i) => new MicrophoneInput
                {
                    MicNumber = i,
                    AudioLevel = x
                }).ToList()
            };
        }

        private void ProcessInput(AudioInput audioInput)
        {
            foreach (var input in audioInput.Microphones)
            {
                // Mics with no matching channel are skipped.
                var channel = Channels.FirstOrDefault(x => x.ChannelIndex == input.MicNumber);
                if (channel != null)
                {
                    BuildChannelOutput(input, channel);
                }
            }
        }

        private void BuildChannelOutput(MicrophoneInput input, Channel channel)
        {
            // Falls back to the last committed block, so sound that resumes shortly after a
            // promoted block extends that block rather than opening a new one.
            var pendingBlock = channel.PendingAudioBlock ?? channel.AudioBlocks?.LastOrDefault();

            if (input.AudioLevel > channel.TallyThreshold)
            {
                // With a 30-frame gap, a block ending at frame 100 is extended by a loud frame at
                // 125, because 100 < 95 is false, but a loud frame at 140 opens a new block,
                // because 100 < 110.
                if (pendingBlock == null || pendingBlock.EndPosition < FrameCount - _minFramesBetweenBlocks || channel.IsFlushing)
                {
                    channel.PendingAudioBlock = GenerateBlock();
                    channel.IsFlushing = false;
                }
                else if (!channel.IsFlushing)
                {
                    // Extend block length
                    pendingBlock.EndPosition = Math.Max(pendingBlock.StartPosition, FrameCount);
                    pendingBlock.EndTimeUtc = CurrentTime;
                }

                // Extending a committed block leaves PendingAudioBlock null, so each block is
                // reported only once, when its pending form first reaches the minimum length.
                if (channel.PendingAudioBlock != null && channel.PendingAudioBlock.Duration >= _minFramesPerBlock)
                {
                    // Label the pending item to the block
                    var block = PromotePendingBlock(channel);
                    OnNewAudioBlock(block);
                }
            }
            else
            {
                // A null pending block makes this lifted comparison false, so nothing happens.
                if (channel.PendingAudioBlock?.Duration < _minFramesPerBlock)
                {
                    // Clean this one up it was just a momentary blip
                    if (channel.PendingAudioBlock.EndPosition < FrameCount - _minFramesBetweenMomentaryBlocks)
                    {
                        // A short blip is dropped only after the quiet has outlasted the momentary
                        // gap; until then, sound returning within the between-blocks gap can still
                        // extend it.
                        channel.PendingAudioBlock = null;
                    }
                }
            }
        }

        private AudioBlock GenerateBlock()
        {
            var block = new AudioBlock
            {
                AudioBlockID = Guid.NewGuid(),
                StartPosition = FrameCount,
                EndPosition = FrameCount,
                StartTimeUtc = CurrentTime,
                EndTimeUtc = CurrentTime
            };

            return block;
        }

        private static AudioBlock PromotePendingBlock(Channel channel)
        {
            if (channel.AudioBlocks == null)
            {
                channel.AudioBlocks = new List<AudioBlock>();
            }

            var block = channel.PendingAudioBlock;
            block.ChannelIndex = channel.ChannelIndex;
            channel.AudioBlocks.Add(block);
            // Clearing the pending block hands later extension over to the
            // AudioBlocks.LastOrDefault fallback.
            channel.PendingAudioBlock = null;

            return block;
        }

        private void OnNewAudioBlock(AudioBlock block)
        {
            NewAudioBlock?.Invoke(block);
        }
    }
}
