/*
 * Builds where downloaded update installers live: one folder per version under the machine-wide
 * application data folder, each holding an installer with the same fixed file name.
 */
using System;
using System.IO;

namespace EVTEVO.UniViewer.Core.Utilities
{
    public static class PathUtilities
    {
        private const string AutoUpdateInstallerFileName = "viewer8-client-installer.exe";

        /// <summary>
        /// Holds one folder per downloaded version, named by the version.
        /// </summary>
        public static string AutoUpdateInstallersFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EVTEVO", "UniversalViewer", "AutoUpdate");

        public static string AutoUpdateInstallerPath(string version)
        {
            // Version "2.1.0" gives AutoUpdate\2.1.0\ followed by the fixed installer name.
            return Path.Combine(AutoUpdateInstallersFolder, version, AutoUpdateInstallerFileName);
        }
    }
}
