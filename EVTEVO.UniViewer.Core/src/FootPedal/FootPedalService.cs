/*
 * Maps foot pedal presses and releases to the playback actions set for each button in the user
 * settings, and carries them out through the playback service. The device's ButtonChanged event
 * feeds HandlePedalEventAsync, which holds a one-slot lock so each event finishes before the next
 * starts. A held Rewind or FastForward also starts a background loop that skips again each
 * interval under the same lock, until a release or a new press cancels it. SkipAsync saves where
 * the scrub bar ends up, and Play starts from that position when the player is neither paused nor
 * playing.
 */
using EVTEVO.Flex.Core.Config;
using EVTEVO.Playback;
using EVTEVO.UniViewer.Core.Configuration;
using FootPedal.Hid;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EVTEVO.UniViewer.Core.FootPedal
{
    /// <summary>
    /// Turns the foot pedal's buttons into the playback actions set for them in the user settings:
    /// Play plays while held and steps back on release, Rewind and FastForward skip while held.
    /// </summary>
    public class FootPedalService : IDisposable
    {
        /// <summary>
        /// A held Rewind or FastForward button skips once at once and again at this interval.
        /// </summary>
        private static readonly TimeSpan SkipRepeatInterval = TimeSpan.FromSeconds(1);

        private readonly ILogger _logger;
        private readonly PlaybackService _playbackService;
        private readonly IConfigProvider<UserSettings> _configProvider;
        private readonly FootPedalDevice _footPedal;
        // Pedal events are handled one at a time, in the order they come.
        private readonly SemaphoreSlim _actionLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Read from the user settings by RefreshConfig; later settings changes reach the pedal
        /// only after RefreshConfig is called again.
        /// </summary>
        private FootPedalConfiguration _configuration;
        /// <summary>
        /// Token source of the running held-skip loop, or null when none runs; it is replaced on
        /// each Rewind or FastForward press.
        /// </summary>
        private CancellationTokenSource _heldSkip;
        /// <summary>
        /// Seconds on the scrub bar after the last pedal skip, or 0 after a reset; Play starts here
        /// when the player is neither paused nor playing.
        /// </summary>
        private double _footpedalPlayPosition;

        public FootPedalService(ILogger<FootPedalService> logger, PlaybackService playbackService, IConfigProvider<UserSettings> configProvider)
            : this(logger, playbackService, configProvider, new FootPedalDevice())
        {
        }

        public FootPedalService(ILogger<FootPedalService> logger, PlaybackService playbackService, IConfigProvider<UserSettings> configProvider, FootPedalDevice footPedal)
        {
            _logger = logger;
            _playbackService = playbackService;
            _configProvider = configProvider;
            _footPedal = footPedal;
            // The configuration is loaded before subscribing, so the first button event already
            // has actions to look up.
            RefreshConfig();
            _footPedal.ButtonChanged += FootPedal_ButtonChanged;
        }

        /// <summary>
        /// Length of the loaded media; FastForward does not skip past it.
        /// </summary>
        public double SessionDurationTotalSeconds { get; set; }

        /// <summary>
        /// For newly loaded media: the pedal's Play starts it from the beginning.
        /// </summary>
        public void ResetFootpedalPlayPosition()
        {
            StopHeldSkip();
            _footpedalPlayPosition = 0;
        }

        public void RefreshConfig()
        {
            _configuration = _configProvider.GetConfig().FootPedalConfiguration;
        }

        /// <summary>
        /// Exceptions from the awaited work are caught and logged here, with the button and whether
        /// it was a press or a release, rather than leaving this async void handler.
        /// </summary>
        private async void FootPedal_ButtonChanged(object sender, PedalButtonEventArgs e)
        {
            try
            {
                await HandlePedalEventAsync(ToPedalEventType(e));
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Foot pedal {button} {state} failed", e.Button, e.IsPressed ? "press" : "release");
            }
        }

        /// <summary>
        /// Any button other than Left and Middle is mapped to the right button's events.
        /// </summary>
        private static PedalEventType ToPedalEventType(PedalButtonEventArgs e)
        {
            switch (e.Button)
            {
                case PedalButton.Left:
                    return e.IsPressed ? PedalEventType.LeftButtonPressed : PedalEventType.LeftButtonReleased;
                case PedalButton.Middle:
                    return e.IsPressed ? PedalEventType.MiddleButtonPressed : PedalEventType.MiddleButtonReleased;
                default:
                    return e.IsPressed ? PedalEventType.RightButtonPressed : PedalEventType.RightButtonReleased;
            }
        }

        private async Task HandlePedalEventAsync(PedalEventType pedalEvent)
        {
            // Held-skip loops wait on this same lock, so a repeated skip never runs in the middle
            // of a press or release.
            await _actionLock.WaitAsync();
            try
            {
                switch (pedalEvent)
                {
                    case PedalEventType.LeftButtonPressed:
                        await PressAsync(_configuration.LeftButtonAction);
                        break;
                    case PedalEventType.LeftButtonReleased:
                        await ReleaseAsync(_configuration.LeftButtonAction);
                        break;
                    case PedalEventType.MiddleButtonPressed:
                        await PressAsync(_configuration.MiddleButtonAction);
                        break;
                    case PedalEventType.MiddleButtonReleased:
                        await ReleaseAsync(_configuration.MiddleButtonAction);
                        break;
                    case PedalEventType.RightButtonPressed:
                        await PressAsync(_configuration.RightButtonAction);
                        break;
                    case PedalEventType.RightButtonReleased:
                        await ReleaseAsync(_configuration.RightButtonAction);
                        break;
                }
            }
            finally
            {
                _actionLock.Release();
            }
        }

        private async Task PressAsync(FootPedalAction action)
        {
            switch (action)
            {
                case FootPedalAction.Play:
                    // A pressed Play resumes from a pause, starts from the saved position in any
                    // state other than paused or playing, and does nothing while already playing.
                    if (_playbackService.CurrentPlayerState == PlayerState.Paused)
                    {
                        await _playbackService.ResumeMedia();
                    }
                    else if (_playbackService.CurrentPlayerState != PlayerState.Playing)
                    {
                        await _playbackService.PlayMedia(_footpedalPlayPosition);
                    }
                    break;
                case FootPedalAction.Rewind:
                    await StartHeldSkipAsync(SkipDirection.Backward, _configuration.FootpedalSkipBackwardRate);
                    break;
                case FootPedalAction.FastForward:
                    await StartHeldSkipAsync(SkipDirection.Forward, _configuration.FootpedalSkipForwardRate);
                    break;
            }
        }

        private async Task ReleaseAsync(FootPedalAction action)
        {
            // Releasing any action other than Play only ends the repeating skip, if one is
            // running.
            if (action != FootPedalAction.Play)
            {
                StopHeldSkip();
                return;
            }

            // Play stops when the pedal is let go and steps back, so the next press replays the
            // last words.
            await _playbackService.PauseMedia();
            // For example, paused at 12.0 s with a step-back rate of 3 lands at 9.0 s; paused at
            // 2.0 s it stays put, since 2 - 3 is not above 0.
            await SkipAsync(SkipDirection.Backward, _configuration.FootpedalStepBackRate);
        }

        private async Task StartHeldSkipAsync(SkipDirection direction, double skipRate)
        {
            // Any earlier loop is cancelled first, so at most one repeating skip runs.
            StopHeldSkip();
            await SkipAsync(direction, skipRate);
            // The loop keeps its own reference to this token source, so a later press that
            // replaces _heldSkip cancels this loop and not the new one.
            var heldSkip = _heldSkip = new CancellationTokenSource();
            _ = Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        // This press still holds the lock when the loop starts, so each repeat
                        // first waits out the interval and then waits for the lock.
                        await Task.Delay(SkipRepeatInterval, heldSkip.Token);
                        await _actionLock.WaitAsync(heldSkip.Token);
                        try
                        {
                            // A release handled while this waited for the lock ends the skipping.
                            if (heldSkip.IsCancellationRequested)
                                return;
                            await SkipAsync(direction, skipRate);
                        }
                        finally
                        {
                            _actionLock.Release();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Foot pedal skip failed");
                }
            });
        }

        private void StopHeldSkip()
        {
            // Cancelling wakes the loop from its delay or lock wait, and the
            // OperationCanceledException this raises there is swallowed.
            _heldSkip?.Cancel();
            _heldSkip = null;
        }

        /// <summary>
        /// Skips as the player's own skip buttons do: only when it lands after the start and, going
        /// forward, before the end.
        /// </summary>
        private async Task SkipAsync(SkipDirection direction, double skipRate)
        {
            var marker = _playbackService.ScrubBarMarker;
            // Example: at 10 s going forward by 5 with a 14 s total, 15 is not below 14, so
            // nothing moves; while SessionDurationTotalSeconds is still 0, no forward skip lands.
            var lands = direction == SkipDirection.Backward
                ? marker - skipRate > 0
                : marker + skipRate < SessionDurationTotalSeconds;
            if (lands)
            {
                await _playbackService.Skip(direction, skipRate);
            }
            // Saved even when no skip happened, so after a pedal skip the saved position matches
            // the scrub bar.
            _footpedalPlayPosition = _playbackService.ScrubBarMarker;
        }

        public void Dispose()
        {
            // The repeating skip is stopped before the handler is removed and the device disposed.
            StopHeldSkip();
            _footPedal.ButtonChanged -= FootPedal_ButtonChanged;
            _footPedal.Dispose();
        }
    }
}
