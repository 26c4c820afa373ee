/*
 * Drives one media player at a time. LoadMedia works out a session type from the path and disposes
 * any previous player. A single file gets its player straight from the playback system. Otherwise
 * a transcript is loaded, and a session is built through the factories before its player; each
 * path raises its data-ready events. The saved speaker choice is then reapplied, and the player's
 * events are re-raised as the service's own. Actions probe the player for capability interfaces
 * and do nothing, or return an empty or false result, when one is missing.
 */
using EVTEVO.Controls;
using EVTEVO.Playback;
using EVTEVO.Recording;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core
{
    public class PlaybackService
    {
        private readonly ILogger<PlaybackService> _logger;
        private readonly SessionFactory _sessionFactory;
        private readonly IEvtevoUniViewerSystem _playbackSystem;
        private readonly TranscriptFactory _transcriptFactory;
        /// <summary>
        /// The current player: null before the first load and after DisposePlayer, and replaced on
        /// every LoadMedia.
        /// </summary>
        private IEvtevoUniViewerPlayer _player;
        /// <summary>
        /// Last speaker choice given to SetSpeaker; it outlives players so each new one receives
        /// it.
        /// </summary>
        private EvtevoAudioOutputChannels _speakerOutput;

        public event Action<IEvtevoUniViewerMediaInfo> FileDataReady;
        public event Action<IEvtevoSession> SessionDataReady;
        public event Action<TranscriptData> TranscriptDataReady;
        public event Action PlayerStateChanged;
        public event EventHandler PlaybackEnded;
        public event EventHandler Tick;
        public event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels;
        public event EventHandler<MediaChangedEventArgs> MediaChanged;

        /// <summary>
        /// State is Unknown whenever no player is loaded.
        /// </summary>
        public PlayerState CurrentPlayerState => _player == null ? PlayerState.Unknown : _player.State;
        public IEvtevoD3DRenderable EvtevoRenderer => _player as IEvtevoD3DRenderable;
        public SessionType CurrentSessionType { get; set; }
        /// <summary>
        /// Raw player position; 0 when no player is loaded or the player has no position.
        /// </summary>
        public double Marker
        {
            get
            {
                var positionable = _player as IEvtevoPlayerPosition;
                return positionable == null ? 0d : positionable.Marker;
            }
        }

        /// <summary>
        /// Session players report their adjusted marker; any other player falls back to Marker, so
        /// a single file still moves the scrub bar.
        /// </summary>
        public double ScrubBarMarker
        {
            get
            {
                var playable = _player as IEvtevoUniViewerSession;
                return playable == null ? Marker : playable.AdjustedMarker;
            }
        }

        /// <summary>
        /// 0 unless the player is a session player.
        /// </summary>
        public double SessionMarker
        {
            get
            {
                var playable = _player as IEvtevoUniViewerSession;
                return playable == null ? 0d : playable.SessionMarker;
            }
        }

        public PlaybackService(
            ILogger<PlaybackService> logger,
            SessionFactory sessionFactory,
            IEvtevoUniViewerSystem playbackSystem,
            TranscriptFactory transcriptFactory)
        {
            _logger = logger;
            _sessionFactory = sessionFactory;
            _playbackSystem = playbackSystem;
            _transcriptFactory = transcriptFactory;
        }

        //Media/Session Load, Events, & Setup
        public async Task LoadMedia(string path, string outputDeviceName, IEvtevoCanRender renderer = null)
        {
            // Stored first because LoadSessionAsync reads CurrentSessionType to choose the session
            // loader.
            CurrentSessionType = SessionUtilities.DetermineSessionTypeFromPath(path);
            // The old player is released before anything new is built, so if loading fails below,
            // the service is left with no player.
            DisposePlayer();
            switch (CurrentSessionType)
            {
                // Folder paths are rejected after the old player is already gone.
                case SessionType.Folder:
                    throw new NotImplementedException();
                case SessionType.SingleFile:
                    await LoadSingleFileAsync(path, outputDeviceName, renderer);
                    break;
                case SessionType.Notewise3:
                case SessionType.JVL:
                    // The transcript is loaded first, so TranscriptDataReady fires before
                    // SessionDataReady, and transcript parse errors do not stop the session load.
                    LoadTranscript(path);
                    await LoadSessionAsync(path, outputDeviceName, renderer);
                    break;
                default:
                    break;
            }

            // Reapplies the saved speaker choice to the new player.
            SetSpeaker(_speakerOutput);
            // Handlers go onto the new player; the service's own events keep their subscribers
            // across loads.
            SetupPlayerEvents();
        }

        private async Task LoadSingleFileAsync(string path, string outputDeviceName, IEvtevoCanRender renderer)
        {
            // The player is created before the media info is read, so FileDataReady fires only
            // once the player exists.
            _player = await _playbackSystem.Factory.CreatePlayerAsync(path, outputDeviceName, renderer);
            var dataFromFile = await GetMediaInfo(path);
            FileDataReady?.Invoke(dataFromFile);
        }

        private async Task LoadSessionAsync(string path, string outputDeviceName, IEvtevoCanRender renderer)
        {
            var session = await _sessionFactory.CreateFromPathAsync(path, CurrentSessionType);
            _player = await _playbackSystem.Factory.CreatePlayerAsync(session, outputDeviceName, renderer);
            SessionDataReady?.Invoke(session);
        }

        /// <summary>
        /// Looks for a transcript in the folder that holds path. When that folder has no transcript
        /// file, the factory returns null and listeners receive null.
        /// </summary>
        private void LoadTranscript(string path)
        {
            try
            {
                var directory = Path.GetDirectoryName(path);
                var transcriptData = _transcriptFactory.LoadTranscript(directory);
                TranscriptDataReady?.Invoke(transcriptData);
            }
            catch (TranscriptParsingException tparsee)
            {
                // Only transcript parse errors are caught; they are logged with the offending file
                // and reported as no transcript, so loading goes on. Any other exception ends
                // LoadMedia.
                _logger.LogError(tparsee, $"Error occured while attempting to parse potential transcript file: {tparsee.TargetTranscriptFile}");
                TranscriptDataReady?.Invoke(null);
            }
        }

        private void SetupPlayerEvents()
        {
            // Always a player state
            ((IEvtevoPlayerState)_player).PlayerStateChanged += (s, e) =>
            {
                // Raised without arguments; listeners read CurrentPlayerState for the new value.
                PlayerStateChanged?.Invoke();
            };

            // Is it EvtevoCanTick?
            if (_player is IEvtevoCanTick jct)
            {
                jct.Tick += (s, e) =>
                {
                    // _player is read when the tick arrives, so ticks pass on only while the
                    // current player has a position.
                    if (_player is IEvtevoPlayerPosition)
                        Tick?.Invoke(this, null);
                };
            }
            // Is it EvtevoEvents
            if (_player is IEvtevoPlayerEvents jev)
            {
                jev.Ended += (s, e) =>
                {
                    PlaybackEnded?.Invoke(this, null);
                };
            }

            // Is it EvtevoAudioLevels
            if (_player is IEvtevoAudioLevels jal)
            {
                jal.AudioLevels += (sender, audioArgs) =>
                {
                    // Unlike the other events, the player's own sender is passed through, not
                    // this.
                    AudioLevels?.Invoke(sender, audioArgs);
                };
            }

            // Is it EvtevoMediaChanged
            if (_player is IEvtevoMediaChanged jmc)
            {
                jmc.MediaChanged += (s, e) =>
                {
                    MediaChanged?.Invoke(this, e);
                };
            }
        }

        /// <summary>
        /// A second call finds no player and does nothing. Afterward CurrentPlayerState is Unknown
        /// and the markers read 0.
        /// </summary>
        public void DisposePlayer()
        {
            _player?.Dispose();
            _player = null;
        }

        //Media/Session Actions
        public async Task PlayMedia(double marker = 0)
        {
            // Positionable players start at marker; any other player starts by its own rule and
            // marker is ignored.
            if (_player is IEvtevoPositionable p)
            {
                await p.StartAsync(marker);
            }
            else
            {
                await _player.StartAsync();
            }
        }

        public async Task PauseMedia()
        {
            // Only a playing player is paused; with no player the state is Unknown, so this
            // returns at once.
            if (CurrentPlayerState != PlayerState.Playing)
                return;
            if (_player is IEvtevoCanPause p)
            {
                await p.PauseAsync();
            }
        }

        public async Task ResumeMedia()
        {
            // No state check here, unlike PauseMedia.
            if (_player is IEvtevoCanPause p)
            {
                await p.ResumeAsync();
            }
        }

        public async Task Skip(SkipDirection direction, double skipRate)
        {
            if (_player is IEvtevoCanSkip canSkip)
            {
                await canSkip.SkipAsync(direction, skipRate);
            }
        }

        public async Task RestartMedia()
        {
            if (_player is IEvtevoPositionable p)
            {
                await p.StartAsync(0);
            }
        }

        public async Task SessionScrubAsync(double marker = 0)
        {
            // marker is on the adjusted scale that ScrubBarMarker reports, not the raw Marker.
            if (_player is IEvtevoUniViewerSession session)
            {
                await session.SetAdjustedMarkerAsync(marker);
            }
        }

        public async Task MoveMarkerAndKeepPlayerState(double marker = 0)
        {
            // Moves the position with DragAsync instead of StartAsync; the facade's Play(double)
            // goes through here.
            if (_player is IEvtevoPositionable p)
            {
                await p.DragAsync(marker);
            }
        }

        public async Task<bool> MarkInMarkOutMedia(string filename, double markIn, double markOut)
        {
            // false both when the player cannot save segments and when the save itself reports
            // failure.
            if (_player is IEvtevoMediaMarkinMarkout mediamio)
                return await mediamio.SaveMediaSegmentAsync(filename, markIn, markOut);
            return false;
        }

        public async Task<string[]> MarkInMarkOutSession(string filename, double markIn, double markOut)
        {
            if (_player is IEvtevoSessionMarkinMarkout playerMarkInMarkOut)
            {
                return await playerMarkInMarkOut.SaveSessionSegmentAsync(filename, markIn, markOut);
            }
            // An empty array means the player cannot save session segments.
            return new string[0];
        }

        public async Task ChangeVolume(int volume)
        {
            if (_player is IEvtevoPlayerGlobalControls glo)
            {
                await glo.Volume(volume);
            }
        }

        public async Task ChangeVolume(int volume, int channelIndex)
        {
            if (_player is IEvtevoPlayerAudioChannels audioChannels)
            {
                // ElementAt throws ArgumentOutOfRangeException when channelIndex is not below the
                // channel count; with 2 channels only 0 and 1 work.
                await audioChannels.AudioChannels.ElementAt(channelIndex)? // 0 index zone!!!
                                .Volume(volume);
            }
        }

        public async Task Mute(bool isMuting)
        {
            if (_player is IEvtevoPlayerGlobalControls glo)
            {
                await glo.Mute(isMuting);
            }
        }

        public async Task Mute(bool isMuting, int channelIndex)
        {
            if (_player is IEvtevoPlayerAudioChannels audioChannels)
            {
                // Same zero-based channel lookup as the per-channel ChangeVolume.
                await audioChannels.AudioChannels.ElementAt(channelIndex)? // 0 index zone!!!
                                .Mute(isMuting);
            }
        }

        public void PlaybackRate(double rate)
        {
            if (_player is IEvtevoPlaybackRate jpr)
            {
                jpr.PlaybackRate = rate;
            }
        }

        //IO Queries
        public async Task<List<IEvtevoUniViewerMediaInfo>> GetSessionMediaInfo()
        {
            // Task.Run moves the query off the caller's thread; _player is read when the task
            // runs, not when the method was called.
            return await Task.Run(() =>
            {
                if (_player is IEvtevoUniViewerSession session)
                {
                    return session.Media.Select(m => m.Info).ToList();
                }
                return new List<IEvtevoUniViewerMediaInfo>();
            });
        }

        public async Task<IEvtevoUniViewerMediaInfo> GetMediaInfo(string path)
        {
            // Needs no loaded player: the playback system reads media info for any file path.
            return await Task.Run(() =>
            {
                return _playbackSystem.Media.GetMediaInfoFromFile(path);
            });
        }

        public async Task<List<IEvtevoUniViewerSessionMedia>> GetMedia()
        {
            return await Task.Run(() =>
            {
                if (_player is IEvtevoUniViewerSession playable)
                {
                    return playable.Media.ToList();
                }
                return new List<IEvtevoUniViewerSessionMedia>();
            });
        }

        public Task SetAudioOutputDevice(string audioOutputDevice)
        {
            if (_player is IEvtevoAudioOutput audioOutput)
                return audioOutput.SetAudioOutput(audioOutputDevice);
            // Unsupported players yield a faulted task instead of a synchronous throw, so the
            // error shows where the task is awaited.
            return Task.FromException(new AudioOutputNotSupportedException());
        }

        public void SetSpeaker(EvtevoAudioOutputChannels speaker)
        {
            // Stored even when the player cannot take it, so LoadMedia applies it to the next
            // player.
            _speakerOutput = speaker;
            if (_player is IEvtevoAudioOutput audioOutput)
                audioOutput.SetOutputChannels(speaker);
            return;
        }

        public Task<IEnumerable<string>> QueryAudioOutputDevices()
        {
            // rediscover: true makes every call scan for devices again.
            return _playbackSystem.Audio.DiscoverAudioDevicesAsync(rediscover: true);
        }

    }

    /// <summary>
    /// Thin wrapper to help integrate the new async playback service within the old sync IEvtevoCanPlay model
    /// </summary>
    public class PlaybackServiceFacade : IEvtevoCanPlay
    {
        private readonly PlaybackService _playbackService;

        /// <summary>
        /// Same as the constructor; each call makes a new facade over the service.
        /// </summary>
        public static PlaybackServiceFacade Wrap(PlaybackService playbackService)
        {
            return new PlaybackServiceFacade(playbackService);
        }

        public PlaybackServiceFacade(PlaybackService playbackService)
        {
            _playbackService = playbackService;
        }
        /// <summary>
        /// Subscribing here subscribes straight to the service's Tick.
        /// </summary>
        public event EventHandler Tick
        {
            add => _playbackService.Tick += value;
            remove => _playbackService.Tick -= value;
        }

        public double Marker => _playbackService.Marker;

        /// <summary>
        /// Wrap the async method to preserve sync method signature.
        /// *** Breaks threading characteristic!!! ***
        /// </summary>
        public bool Play(double marker)
        {
            // Fire and forget: returns true before the move finishes, the move runs on a pool
            // thread, and any error it raises goes unobserved.
            Task.Run(() => _playbackService.MoveMarkerAndKeepPlayerState(marker));
            return true;
        }

        // Unimplemented methods follow.

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        public bool Play()
        {
            throw new NotImplementedException();
        }

        public bool Pause()
        {
            throw new NotImplementedException();
        }

        public bool Skip(SkipDirection direction)
        {
            throw new NotImplementedException();
        }

        public void Volume(int channel, int level)
        {
            throw new NotImplementedException();
        }

        public void Volume(int level)
        {
            throw new NotImplementedException();
        }

        public void Mute(int channel, int enable)
        {
            throw new NotImplementedException();
        }

        public void Mute(int enable)
        {
            throw new NotImplementedException();
        }

        public void Gain(int channel, int enable)
        {
            throw new NotImplementedException();
        }

        public void SetEvtevoCanRender(IEvtevoCanRender renderer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These auto-properties keep their own values and are never passed to the service.
        /// </summary>
        public double PlaybackRate { get; set; }

        public double SkipRate { get; set; }

        public PlayerState State { get; }

        public PlayerBalance Balance { get; set; }

        /// <summary>
        /// No code here raises these events.
        /// </summary>
        public event EventHandler Ended;
        public event EventHandler Error;
        public event EventHandler Paused;
        public event EventHandler Playing;
        public event EventHandler PositionChanged;
        public event EventHandler VolumeChanged;
    }
}
