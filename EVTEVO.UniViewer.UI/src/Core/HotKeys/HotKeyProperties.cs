using Caliburn.Micro;
using System.Text.RegularExpressions;

namespace EVTEVO.UniViewer.UI.Core.HotKeys;

/// <summary>
/// Describes one configured hotkey and the channel state shown beside it in the UI.
/// </summary>
public class HotKeyProperties : PropertyChangedBase
{
    /// <summary>
    /// Name of the hotkey
    /// </summary>
    public string Name
    {
        get; set;
    }

    /// <summary>
    /// Unique indentifying number for the hotkey
    /// </summary>
    public int HotKeyID
    {
        get; set;
    }

    /// <summary>
    /// The modifier code for the key (ctrl, alt, shift)
    /// </summary>
    public uint ModifierCode
    {
        get; set;
    }

    /// <summary>
    /// The windows style indentification of the key to use
    /// </summary>
    public uint VirtualKeyCode
    {
        get; set;
    }

    private string _hotkeyString;
    /// <summary>
    /// The visual representation of the key. Ex: ctrl+shift+T 
    /// </summary>
    public string HotKeyString
    {
        get { return _hotkeyString; }
        set
        {
            if (value == _hotkeyString)
                return;

            _hotkeyString = value;
            NotifyOfPropertyChange("HotKeyString");
        }
    }

    /// <summary>
    /// Splits the name at case and letter-to-nonletter boundaries, so "MuteChannelOne" becomes
    /// "Mute Channel One".
    /// </summary>
    private readonly Regex _formattedNameRegex = new Regex(
                @"
                (?<=[A-Z])(?=[A-Z][a-z]) |
                 (?<=[^A-Z])(?=[A-Z]) |
                 (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled);

    public string FormattedName
    {
        get
        {
            // Throws when Name is null.
            return _formattedNameRegex.Replace(Name, " ");
        }
    }

    public string ScreenReaderText
    {
        get
        {
            return FormattedName + ": " + HotKeyString;
        }
    }

    /// <summary>
    /// Matches by substring in order and returns 0 when no number word is found.
    /// </summary>
    public int ChannelNumber
    {
        get
        {
            if (Name.Contains("One"))
                return 1;

            if (Name.Contains("Two"))
                return 2;

            if (Name.Contains("Three"))
                return 3;

            if (Name.Contains("Four"))
                return 4;

            if (Name.Contains("Five"))
                return 5;

            if (Name.Contains("Six"))
                return 6;

            if (Name.Contains("Seven"))
                return 7;

            if (Name.Contains("Eight"))
                return 8;

            return 0;
        }
    }

    private bool _isChannelOn = true;
    public bool IsChannelOn
    {
        get
        {
            return _isChannelOn;
        }
        set
        {
            _isChannelOn = value;
            NotifyOfPropertyChange("IsChannelOn");
        }
    }

    private bool _isChannelIsolated = false;
    /// <summary>
    /// Indicates whether the channel associated with this hotkey is currently isolated from all other audio
    /// </summary>
    public bool IsChannelIsolated
    {
        get
        {
            return _isChannelIsolated;
        }
        set
        {
            _isChannelIsolated = value;
            NotifyOfPropertyChange("IsChannelIsolated");
        }
    }

    public string MutedChannelName
    {
        get
        {
            var formattedName = FormattedName;
            // Drops the first five characters of the formatted name, so names shorter than five
            // characters throw.
            return formattedName.Substring(5, formattedName.Length - 5);
        }
    }
}
