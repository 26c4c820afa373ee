/*
 * Keeps the list of audio channel models shown by the channel view and applies mute, volume and
 * isolation changes to both the models and the PlaybackService. The list starts as two default
 * channels. It is rebuilt when file or session data arrive through the event aggregator, and the
 * view model then also subscribes to playback audio levels. UI actions and hotkey messages lead
 * into the same mute, volume and isolation methods, and each of these ends by publishing
 * ChannelStateChanged with the whole list. A ListBox selection is forwarded as SelectedChannel,
 * unless an incoming SelectedABChannel message caused it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Caliburn.Micro;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Utilities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;
using EVTEVO.UniViewer.UI.Models;
using EVTEVO.WpfControls.Wheel;

namespace EVTEVO.UniViewer.UI.Controls
{
    public class AudioChannelsViewModel : Screen, IHandleWithTask<ToggleChannelMute>, IHandleWithTask<ToggleChannelIsolation>, 
        IHandle<FileDataReady>, IHandle<SessionDataReady>, IHandle<SelectedABChannel>, IChannelsProvider
    {
        public IList<int> AvailableVolumes { get; } = new[] { 100, 80, 60, 40, 20 };

        private readonly PlaybackService _playbackService;
        private readonly IEventAggregator _eventAggregator;
        private readonly UniViewerState _state;

        public AudioChannelsViewModel(PlaybackService playbackService, IEventAggregator eventAggregator, UniViewerState state)
        {
            _playbackService = playbackService;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);
            _state = state;
            // Channels is filled before any message or UI action can reach the instance, so it is
            // never null afterwards.
            SetChannelsToDefault();
        }

        public IList<SessionChannelModel> Channels { get; set; }

        /// <summary>
        /// Set while a selection change comes from a SelectedABChannel message, so SelectAudioBlock
        /// does not publish it back as a SelectedChannel.
        /// </summary>
        private bool _fromAB = false;

        public async Task MuteChannel(SessionChannelModel sessionChannelModel)
        {
            await InternalToggleMuteAsync(sessionChannelModel);
            await NotifyChannelStateChangeAsync();
        }
        /// <summary>
        /// Handles a wheel click. The clicked item's DataContext is cast to int, so the wheel items
        /// must be boxed ints or the cast throws; any other source data context or event args is
        /// ignored.
        /// </summary>
        public async Task SetChannelVolume(ActionExecutionContext context)
        {
            if (context.Source.DataContext is SessionChannelModel sessionChannelModel)
            {
                if (context.EventArgs is WheelClickEventArgs wheelClickEventArgs)
                {
                    await SetChannelVolume(sessionChannelModel, (int)wheelClickEventArgs.DataContext);
                }
            }
        }

        /// <summary>
        /// A volume change always leaves the channel audible and clears every isolation. A muted
        /// channel is first unmuted through the toggle path, which also informs playback, and only
        /// then is the new level stored and sent.
        /// </summary>
        public async Task SetChannelVolume(SessionChannelModel sessionChannelModel, int volume)
        {
            if (sessionChannelModel.IsMuted)
            {
                await InternalToggleMuteAsync(sessionChannelModel);
            }

            UnIsolateAllChannels();
            sessionChannelModel.SetVolume(volume);

            await _playbackService.ChangeVolume(volume, sessionChannelModel.ChannelNumber);
            await NotifyChannelStateChangeAsync();
        }

        /// <summary>
        /// Isolating mutes every other audible channel; calling it again on an isolated channel
        /// unmutes every other muted channel. Example: with A and C audible, B muted and A not
        /// isolated, only C is toggled to muted; un-isolating A then toggles both B and C back on.
        /// </summary>
        public async Task IsolateChannel(SessionChannelModel sessionChannelModel)
        {
            sessionChannelModel.IsMuted = false;
            // Captured here because each InternalToggleMuteAsync call below clears IsIsolated on
            // all channels, including this one.
            var wasIsolated = sessionChannelModel.IsIsolated;

            var channelsToMute =
                Channels.Where(c => c != sessionChannelModel && c.IsMuted == sessionChannelModel.IsIsolated)
                    .ToList();
            foreach (var channelToMute in channelsToMute)
            {
                await InternalToggleMuteAsync(channelToMute);
            }

            // The target was unmuted only on the model at the start, so playback is told
            // explicitly here.
            await _playbackService.Mute(false, sessionChannelModel.ChannelNumber);

            sessionChannelModel.IsIsolated = !wasIsolated;
            await NotifyChannelStateChangeAsync();
        }
        public async Task SelectAudioBlock(ActionExecutionContext context)
        {
            if (context.EventArgs is not SelectionChangedEventArgs selectionChangedEventArgs) return;
            if (selectionChangedEventArgs.Source is not ListBox channelSelectionListBox) return;
            // Selection is forwarded only for Notewise3 sessions; a cleared selection is published
            // as channel -1, not selected.
            if (_state.Session.SessionType == SessionType.Notewise3)
            {
                var selectedChannel = channelSelectionListBox.SelectedItem as SessionChannelModel;

                if (!_fromAB)
                {
                    await _eventAggregator.PublishOnUIThreadAsync(new SelectedChannel(selectedChannel?.ChannelNumber ?? -1, selectedChannel?.IsSelected ?? false));
                }

                // The flag covers a single selection change and is cleared after it.
                _fromAB = false;
            }
        }

        /// <summary>
        /// Every mute toggle clears isolation first, so a manual mute change ends any isolated
        /// state.
        /// </summary>
        private async Task InternalToggleMuteAsync(SessionChannelModel sessionChannelModel)
        {
            UnIsolateAllChannels();

            sessionChannelModel.ToggleMute();
            await _playbackService.Mute(sessionChannelModel.IsMuted, sessionChannelModel.ChannelNumber);
        }

        private Task NotifyChannelStateChangeAsync() =>
            _eventAggregator.PublishOnUIThreadAsync(new ChannelStateChanged(Channels));

        public void SetChannelsToDefault()
        {
            UpdateChannels(2);
            // Indexes 0 and 1 are safe because UpdateChannels(2) has just built exactly two
            // channels.
            Channels[0].Brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#007ec2")!;
            Channels[1].Brush = (SolidColorBrush)new BrushConverter().ConvertFrom("#01b768")!;

            NotifyOfPropertyChange(nameof(Channels));
        }

        private void UpdateChannels(IEvtevoAudioChannel[] audioChannels)
        {
            // A new collection replaces the old one, and null or empty input leaves it empty.
            Channels = new BindableCollection<SessionChannelModel>();

            if (audioChannels is null || !audioChannels.Any())
            {
                return;
            }

            // The foreach casts each element to UniAudioChannel, so any other IEvtevoAudioChannel
            // implementation throws InvalidCastException. The fields are copied into a fresh
            // UniAudioChannel instead of passing the session's object.
            foreach (UniAudioChannel c in audioChannels)
            {
                Channels.Add(new SessionChannelModel(new UniAudioChannel
                {
                    ChannelNumber = c.ChannelNumber,
                    Name = c.Name,
                    Color = c.Color
                }));
            }

            NotifyOfPropertyChange(nameof(Channels));
        }

        private void UpdateChannels(int numberOfChannels)
        {
            Channels = new BindableCollection<SessionChannelModel>();

            // Names are 1-based while ChannelNumber is 0-based, so c = 0 gives ChannelNumber 0
            // named "Channel: 1". ToArray runs before Add, so each color is chosen against the
            // channels created so far.
            for (int c = 0; c < numberOfChannels; c++)
            {
                Channels.Add(new SessionChannelModel(new UniAudioChannel
                {
                    ChannelNumber = c,
                    Name = $"Channel: {c + 1}",
                    Color = ChannelUtilities.GetUniqueChannelColor(Channels.ToArray())
                }));
            }

            NotifyOfPropertyChange(nameof(Channels));
        }

        private void UnIsolateAllChannels()
        {
            foreach (var channel in Channels)
            {
                channel.IsIsolated = false;
            }
        }

        private void PlaybackService_AudioLevels(object sender, EvtevoAudioLevelEventArgs e)
        {
            // Level events are moved onto the UI dispatcher before Channels is touched.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (Channels.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < e.NumberChannels; i++)
                {
                    // Peaks are matched by ChannelNumber rather than by list position, so a peak
                    // with no matching channel is dropped.
                    SessionChannelModel firstChannel = Channels.FirstOrDefault(x => x.ChannelNumber == i);
                    if (firstChannel is not null)
                    {
                        firstChannel.Level = e.Peaks[i];
                    }
                }

                NotifyOfPropertyChange(() => Channels);
            });
        }

        /// <summary>
        /// Only ever sets IsVolumeOpen to false, whatever its current value.
        /// </summary>
        public void ToggleIsVolumeOpen(SessionChannelModel sc) => sc.IsVolumeOpen = false;

        public async Task Handle(ToggleChannelMute message)
        {
            // Hotkey channel indexes are 1-based: ChannelIndex 1 targets ChannelNumber 0, and
            // numbers with no matching channel are ignored.
            SessionChannelModel c = Channels.FirstOrDefault(c => c.ChannelNumber == (message.ChannelIndex - 1));
            if (c is not null)
            {
                await MuteChannel(c);
            }
        }

        public async Task Handle(ToggleChannelIsolation message)
        {
            // Uses the same 1-based mapping as the mute hotkey.
            SessionChannelModel c = Channels.FirstOrDefault(c => c.ChannelNumber == (message.ChannelIndex - 1));
            if (c is not null)
            {
                await IsolateChannel(c);
            }
        }

        public void Handle(FileDataReady message)
        {
            UpdateChannels(message.Model.MediaInfo.AudioInfo.ChannelCount);
            // The level handler is attached here and in the session handler, not in the
            // constructor, so the default channels get no levels before data arrives.
            _playbackService.AudioLevels += PlaybackService_AudioLevels;
        }

        public void Handle(SessionDataReady message)
        {
            UpdateChannels(_state.Session.DataObject.AudioChannels);
            _playbackService.AudioLevels += PlaybackService_AudioLevels;
            // Every rebuilt channel starts unselected.
            foreach (SessionChannelModel sessionChannel in Channels)
            {
                sessionChannel.IsSelected = false;
            }
        }

        public void Handle(SelectedABChannel message)
        {
            // Unlike the hotkey messages, SelectedABChannelIndex is compared directly with the
            // 0-based ChannelNumber.
            SessionChannelModel c = Channels.FirstOrDefault(c => c.ChannelNumber == message.SelectedABChannelIndex);
            if (c is not null)
            {
                // The flag is raised before IsSelected changes, so if that change raises a ListBox
                // SelectionChanged, SelectAudioBlock sees the flag and does not publish the change
                // back.
                _fromAB = true;

                c.IsSelected = message.IsSelected;

                if (c.IsSelected == message.IsSelected)
                {
                    _fromAB = false;
                }
            }
        }
    }
}
