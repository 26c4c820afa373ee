/*
 * Base for audio bar helpers. The constructor loads shared settings and derives segment positions
 * and frame-adjusted channels from the session; the class also exposes bindable duration and mark
 * properties. Derived classes supply InitializeChannels and may override OnInitialize, and
 * Initialize calls them in that order, so Channels stays null until Initialize runs. Property
 * setters raise PropertyChanged with the calling property's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using EVTEVO.Playback;
using EVTEVO.WpfControls.AudioBar.Models;

namespace EVTEVO.WpfControls.AudioBar.Core
{
    public abstract class AudioBlockHelper : INotifyPropertyChanged
    {
        private readonly AudioBarSharedSettings _settings;
        private double _durationSeconds;
        private double _markInMarker;
        private double _markOutMarker;

        public event PropertyChangedEventHandler PropertyChanged;

        protected IEvtevoSession Session { get; }
        protected IList<IEvtevoAudioChannel> AdjustedChannels { get; }
        public IList<AudioBlockChannelVisual> Channels { get; private set; }
        public IList<double> SegmentPositions { get; private set; }
        public IList<DateTime> SegmentStartTimes { get; private set; }
        public double DurationSeconds
        {
            get => _durationSeconds;
            // The setter raises PropertyChanged even when the value is unchanged, as do both
            // marker setters.
            protected set
            {
                _durationSeconds = value;
                NotifyOfPropertyChange();
            }
        }
        public int FramesPerSecond => _settings.FramesPerSecond;
        public double MarkInMarker {
          get => _markInMarker;
          set
          {
              _markInMarker = value;
              NotifyOfPropertyChange();
          }
        }
        public double MarkOutMarker {
          get => _markOutMarker;
          set
          {
              _markOutMarker = value;
              NotifyOfPropertyChange();
          }
        }

        protected AudioBlockHelper(IEvtevoSession session)
        {
          // Settings must load first, because FramesPerSecond, which the frame adjustment below
          // uses, reads them.
          _settings = AudioBarSharedSettings.LoadFromConfig();

            Session = session;
            // Computed once from the session media; AudioBlockGenerator later adds resume
            // positions to this list.
            SegmentPositions = GetSegmentPositions();

            var frameAdjustment = new FrameAdjustment(Session, FramesPerSecond);
            AdjustedChannels = frameAdjustment.GetAdjustedChannels();
        }

        public void Initialize()
        {
            Channels = InitializeChannels();

            OnInitialize(_settings);
        }

        protected abstract IList<AudioBlockChannelVisual> InitializeChannels();

        protected virtual void OnInitialize(AudioBarSharedSettings settings)
        {

        }

        protected double GetTotalSeconds()
        {
            // Sum of every media item's length in seconds, or 0 for a session with no media.
            return Session.Media.Sum(x => (x.EndTime - x.StartTime).TotalSeconds);
        }

        protected static IList<AudioBlockChannelVisual> InitializeChannels(IEnumerable<IEvtevoAudioChannel> channels)
        {
            return channels.Select(c => new AudioBlockChannelVisual(c)).ToList();
        }

        protected void InitializeSegmentStartTimes(bool includeEndTime)
        {
            IEnumerable<DateTime> startTimes = Session.Media.Select(x => x.StartTime);

            if (includeEndTime)
            {
                // The session end time is added as a final boundary after the media start times.
                startTimes = startTimes.Append(Session.EndTime);
            }

            SegmentStartTimes = startTimes.ToList();
        }

        private IList<double> GetSegmentPositions()
        {
            // Starting with 0 makes the list hold each segment's start followed by running totals:
            // media of 30 s and 45 s give 0, 30 and 75.
            var segmentDurations = new List<TimeSpan>{ TimeSpan.Zero };
            var totalDuration = TimeSpan.Zero;
            foreach (var media in Session.Media)
            {
                totalDuration += media.EndTime - media.StartTime;
                segmentDurations.Add(totalDuration);
            }

            return segmentDurations.Select(x => x.TotalSeconds).ToList();
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property.
        /// </summary>
        private void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
