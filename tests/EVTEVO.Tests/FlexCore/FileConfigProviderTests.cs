using System;
using System.IO;
using EVTEVO.Flex.Core.Config;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.FlexCore
{
    public class FileConfigProviderTests
    {
        public class Settings
        {
            public string Theme { get; set; }
            public int Volume { get; set; }
        }

        [Fact]
        public void SeedsFromConfigJsonBesideTheProgramThenKeepsSavedChanges()
        {
            var seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.json");
            File.WriteAllText(seed, "{ \"Theme\": \"Dark\", \"Volume\": 40 }");
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var settings = new ApplicationSettings { ConfigPath = Path.Combine(dir, "user", "Config.json") };
            try
            {
                var provider = new FileConfigProvider<Settings>(NullLogger<FileConfigProvider<Settings>>.Instance, settings);
                var first = provider.GetConfig();
                Assert.Equal("Dark", first.Theme);
                Assert.Equal(40, first.Volume);
                Assert.True(File.Exists(settings.ConfigPath));

                first.Volume = 75;
                provider.SaveConfig(first);

                var again = new FileConfigProvider<Settings>(NullLogger<FileConfigProvider<Settings>>.Instance, settings).GetConfig();
                Assert.Equal(75, again.Volume);
                Assert.Equal("Dark", again.Theme);
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
