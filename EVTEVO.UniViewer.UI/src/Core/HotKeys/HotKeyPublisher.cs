/*
 * Turns Win32 hot key window messages into typed hot key events, published on the UI thread
 * through the Caliburn event aggregator. The hot key id is read as decimal text: the first two
 * digits select a category and the remaining digits an action code. For example, id 1301 gives
 * category "13" and action 1, which yields a forward PlaybackSkip. Other message types and unknown
 * categories are left unhandled, with handled untouched.
 */
using Caliburn.Micro;
using System;
using System.Linq;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;

namespace EVTEVO.UniViewer.UI.Core.HotKeys;

/// <summary>
/// Publishes hotkeys to the application specified by the hotkey
/// </summary>
public class HotKeyPublisher
{
    private readonly IEventAggregator _eventAggregator;

    public HotKeyPublisher(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// Publishes a recieved hotkey to the target application
    /// </summary>
    public IntPtr PublishHotKeyToApplication(IntPtr hwnd, int windowsMessageType, IntPtr hotKeyPointer, IntPtr keyCodePointer, ref bool handled)
    {
        // Non-hotkey messages return without touching handled, so the window procedure keeps
        // processing them.
        if (windowsMessageType != Win32.WM_HOTKEY)
        {
            return IntPtr.Zero;
        }

        var hotKeyString = hotKeyPointer.ToInt32().ToString();
        var hotKeyCategory = string.Concat(hotKeyString.Take(2));
        // An id of two or fewer digits leaves an empty remainder that fails to parse and throws.
        // Leading zeros are accepted: 1003 gives remainder "03", which is action 3.
        if (!int.TryParse(string.Concat(hotKeyString.Skip(2)), out var hotKeyAction))
        {
            throw new HotKeyParsingException("failed to convert last two digits of hotkey id to integer");
        }

        var hotKeyEvent = GetHotKeyEvent(hotKeyCategory, hotKeyAction);
        if (hotKeyEvent is null)
        {
            return IntPtr.Zero;
        }

        _eventAggregator.PublishOnUIThread(hotKeyEvent);
        handled = true;
        return IntPtr.Zero;
    }

    private static IHotKeyEvent GetHotKeyEvent(string hotKeyCategory, int hotKeyAction)
    {
        // For categories 10 and 11 the action number passes through unchecked as the channel
        // index, so 1003 becomes ToggleChannelMute(3).
        return hotKeyCategory switch
        {
            "10" => new ToggleChannelMute(hotKeyAction),
            "11" => new ToggleChannelIsolation(hotKeyAction),
            "12" => GetGlobalControlEvent(hotKeyAction),
            "13" => GetPlaybackControlEvent(hotKeyAction),
            _ => null
        };
    }

    private static IHotKeyEvent GetGlobalControlEvent(int actionCode)
    {
        // Unlisted action codes throw instead of returning null, so they escape the message hook
        // rather than being ignored like unknown categories.
        return actionCode switch
        {
            0 => new ToggleGlobalMute(),
            1 => new AdjustGlobalVolume(true),
            2 => new AdjustGlobalVolume(false),
            _ => throw new ArgumentOutOfRangeException(nameof(actionCode)),
        };
    }

    private static IHotKeyEvent GetPlaybackControlEvent(int actionCode)
    {
        return actionCode switch
        {
            0 => new TogglePlayPause(),
            1 => new PlaybackSkip(Playback.SkipDirection.Forward),
            2 => new PlaybackSkip(Playback.SkipDirection.Backward),
            3 => new AdjustPlaybackSpeed(SpeedAdjustment.Up),
            4 => new AdjustPlaybackSpeed(SpeedAdjustment.Down),
            5 => new AdjustPlaybackSpeed(SpeedAdjustment.Reset),
            _ => throw new ArgumentOutOfRangeException(nameof(actionCode))
        };
    }
}
