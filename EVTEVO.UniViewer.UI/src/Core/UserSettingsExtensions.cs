/*
 * Reads the maximize-on-open user setting, treating an unset (null) value as false.
 */
using EVTEVO.UniViewer.Core.Configuration;

namespace EVTEVO.UniViewer.UI.Core
{
    public static class UserSettingsExtensions
    {
        public static bool GetMaximizeOnOpen(this UserSettings settings) => settings.IsMaximizeOpenEnabled ?? false;
    }
}
