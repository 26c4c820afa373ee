/*
 * Checks that FileConfigProvider<UserSettings> seeds the file at ConfigPath from the Config.json
 * shipped beside the tests, then returns what SaveConfig wrote. A second provider over the same
 * settings reads back the saved values, so they come from the file and not from the first
 * provider's in-memory copy.
 */
using System;
using System.IO;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.FlexCore
{
    public class FileConfigProviderTests
    {
        [Fact]
        public void SeedsFromConfigJsonBesideTheProgramThenKeepsSavedChanges()
        {
            // Config.json beside the tests is the program's seed, copied with the EVTEVO.UniViewer.UI build.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The user subfolder does not exist yet, so the File.Exists check below shows the
            // provider writes the file even when its directory is missing.
            var settings = new ApplicationSettings { ConfigPath = Path.Combine(dir, "user", "Config.json") };
            try
            {
                var provider = new FileConfigProvider<UserSettings>(NullLogger<FileConfigProvider<UserSettings>>.Instance, settings);
                var first = provider.GetConfig();
                Assert.Equal("Cyan", first.Theme);
                Assert.Equal("Play", first.FootPedalConfiguration.MiddleButtonAction.ToString());
                Assert.True(File.Exists(settings.ConfigPath));

                first.Theme = "Smoke";
                first.SelectedSkipRate = 10;
                provider.SaveConfig(first);

                var again = new FileConfigProvider<UserSettings>(NullLogger<FileConfigProvider<UserSettings>>.Instance, settings).GetConfig();
                Assert.Equal("Smoke", again.Theme);
                Assert.Equal(10, again.SelectedSkipRate);
            }
            finally
            {
                // The whole temp folder is removed even when an assertion fails, so later runs
                // start unseeded.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
