/*
 * Builds hot key property objects from user settings. GetAllHotKeys reloads the config on each
 * call, then reflects over the public properties of the channel and playback hot key sections,
 * parsing each string value; channel entries come before playback ones. A value is either a bare
 * numeric id, which yields an entry with no key, or "Modifier+Key+Id". For example,
 * "CtrlShift+T+1002" gives modifier 0x0006, virtual key Keys.T and id 1002.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Exceptions;

namespace EVTEVO.UniViewer.UI.Core.HotKeys;

/// <summary>
/// Factory for building hotkeys from app settings and returns them in a meaningful way.
/// </summary>
public class HotKeyRegistry
{
    /// <summary>
    /// Overwritten on every GetAllHotKeys call; it holds the most recently loaded configuration.
    /// </summary>
    private HotKeyConfiguration _hotKeyConfiguration;

    private readonly IConfigProvider<UserSettings> _configProvider;

    public HotKeyRegistry(IConfigProvider<UserSettings> configProvider)
    {
        _configProvider = configProvider;
    }

    public IEnumerable<HotKeyProperties> GetAllHotKeys()
    {
        var settings = _configProvider.GetConfig();
        _hotKeyConfiguration = settings.HotKeyConfiguration;

        var channelProperties = GetHotKeysFromConfiguration(_hotKeyConfiguration.ChannelHotKeys);
        var playbackProperties = GetHotKeysFromConfiguration(_hotKeyConfiguration.PlaybackHotKeys);

        // Parsing is deferred: the selects run only when the result is enumerated, so parse
        // exceptions surface there, and each enumeration parses again.
        return channelProperties.Concat(playbackProperties);
    }

    private IEnumerable<HotKeyProperties> GetHotKeysFromConfiguration(object configuration)
    {
        // A property whose value is null or not a string reaches ParseHotKeyString as null.
        return configuration.GetType().GetProperties().Select(p => ParseHotKeyString(p.Name, p.GetValue(configuration) as string));
    }

    /// <summary>
    /// Converts an AppSettings key value pair to a HotKeyProperties.
    /// </summary>
    private HotKeyProperties ParseHotKeyString(string hotKeyName, string hotKeyString)
    {
        // One segment means a bare id and three a full hot key; any other count throws, so
        // "Ctrl+T" with two segments fails.
        var hotKeySegments = hotKeyString.Split('+');
        if (hotKeySegments.Count() == 1)
        {
            // Just a numeric hotkeyID, indicating an event not a hotkey
            if (!int.TryParse(hotKeySegments[0], out var hotKeyID))
            {
                throw new HotKeyParsingException("HotkeyID not a number");
            }

            return new HotKeyProperties
            {
                Name = hotKeyName, 
                ModifierCode = 0,
                VirtualKeyCode = 0,
                HotKeyID = hotKeyID,
                HotKeyString = null
            };
        }
        else if (hotKeySegments.Count() != 3)
        {
            throw new HotKeyParsingException("Wrong number of hotkey sections");
        }


        if(!int.TryParse(hotKeySegments[2], out var hotKeyId))
        {
            throw new HotKeyParsingException("HotkeyID not a number");
        }

        // Both HotKey.Parse and ConvertStringToKey read the same key segment; the first only feeds
        // the display string, the second the virtual key code.
        var hotKey = HotKey.Parse(hotKeySegments[1]);

        return new HotKeyProperties
        {
            Name = hotKeyName,
            ModifierCode = ConvertModifier(hotKeySegments[0]),
            VirtualKeyCode = (uint)ConvertStringToKey(hotKeySegments[1]),
            HotKeyID = hotKeyId,
            HotKeyString = $"{hotKeySegments[0]}+{hotKey}"
        };
    }

    /// <summary>
    /// Takes a string version of the modifier key and converts it to the modifier code. Note the logic for combining the codes 
    /// is order independant (Ctrl+Shift same as Shift+Ctrl).
    /// </summary>
    public uint ConvertModifier(string modifierKey)
    {
        // Upper-casing makes matching case-insensitive, but only these six exact spellings are
        // accepted, so "ALTCTRL" throws. Combined codes are the bitwise OR of the single flags,
        // for example CTRLSHIFT = 0x0002 | 0x0004 = 0x0006.
        modifierKey = modifierKey.ToUpper();

        switch (modifierKey)
        {
            case "CTRL":
                return 0x0002; 

            case "ALT":
                return 0x0001;  

            case "SHIFT":
                return 0x0004;

            case "CTRLALT":
                return ConvertModifier("CTRL") | ConvertModifier("ALT");   

            case "CTRLSHIFT":
                return ConvertModifier("CTRL") | ConvertModifier("SHIFT");

            case "SHIFTALT":
                return ConvertModifier("SHIFT") | ConvertModifier("ALT");

            default:
                throw new HotKeyParsingException("Unidentified hotkey modifier");
        }
    }

    public Keys ConvertStringToKey(string keystr)
    {
        // The parse ignores case, throws ArgumentException for unknown names, and also accepts
        // numeric strings, so "84" gives Keys.T.
        return (Keys)System.Enum.Parse(typeof(Keys), keystr, true);
    }
}
