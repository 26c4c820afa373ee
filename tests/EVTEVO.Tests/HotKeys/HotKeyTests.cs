/*
 * Checks the hot-key path end to end. HotKeyRegistry reads the hot keys from a seeded user
 * settings file. HotKeyPublisher turns a window message carrying a hot-key id into an IHotKeyEvent
 * published on a Caliburn.Micro EventAggregator, and Recorder collects those events in order. The
 * second test covers ids the publisher does not map and a hot-key string the registry cannot
 * parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.Tests.Core;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events.HotKeyEvents;
using EVTEVO.UniViewer.UI.Core.HotKeys;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace EVTEVO.Tests.HotKeys
{
    public class HotKeyTests
    {
        /// <summary>
        /// Subscribed to the aggregator, it keeps every IHotKeyEvent in arrival order, so the tests
        /// can check both the types and the sequence.
        /// </summary>
        private class Recorder : IHandle<IHotKeyEvent>
        {
            public List<IHotKeyEvent> Events { get; } = new List<IHotKeyEvent>();
            public void Handle(IHotKeyEvent message) => Events.Add(message);
        }

        /// <summary>
        /// ConfigPath names a file that does not exist yet, so the provider seeds it from the
        /// shipped Config.json on first read.
        /// </summary>
        private static IConfigProvider<UserSettings> SeededSettings(TempFolder folder)
        {
            var settings = new ApplicationSettings { ConfigPath = Path.Combine(folder.Path, "Config.json") };
            return new FileConfigProvider<UserSettings>(NullLogger<FileConfigProvider<UserSettings>>.Instance, settings);
        }

        /// <summary>
        /// Calls the publisher's window-message hook as a message loop would, with a zero window
        /// handle, and returns the handled flag the hook sets.
        /// </summary>
        private static bool Press(HotKeyPublisher publisher, int id, int message = Win32.WM_HOTKEY)
        {
            var handled = false;
            publisher.PublishHotKeyToApplication(IntPtr.Zero, message, new IntPtr(id), IntPtr.Zero, ref handled);
            return handled;
        }

        [Fact]
        public void ConfiguredHotKeysReachTheProgramAsTheirEvents()
        {
            using (var folder = new TempFolder())
            {
                var hotKeys = new HotKeyRegistry(SeededSettings(folder)).GetAllHotKeys().ToList();
                var playPause = hotKeys.Single(h => h.Name == "PlayPause");
                Assert.Equal(0x0003u, playPause.ModifierCode);
                Assert.Equal((uint)Keys.P, playPause.VirtualKeyCode);

                var aggregator = new EventAggregator();
                var recorder = new Recorder();
                aggregator.Subscribe(recorder);
                var publisher = new HotKeyPublisher(aggregator);

                Assert.True(Press(publisher, playPause.HotKeyID));
                Assert.True(Press(publisher, hotKeys.Single(h => h.Name == "MuteChannelThree").HotKeyID));
                // A message other than Win32.WM_HOTKEY must be left unhandled and publish nothing,
                // which the event count of two below confirms.
                Assert.False(Press(publisher, 1300, message: 0x0100));

                Assert.IsType<TogglePlayPause>(recorder.Events[0]);
                Assert.Equal(3, Assert.IsType<ToggleChannelMute>(recorder.Events[1]).ChannelIndex);
                Assert.Equal(2, recorder.Events.Count);
            }
        }

        [Fact]
        public void UnknownActionsAndMalformedSettingsAreRefused()
        {
            var publisher = new HotKeyPublisher(new EventAggregator());
            Assert.False(Press(publisher, 1401));
            // Id 1401 is simply left unhandled, but this id makes the publisher throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => Press(publisher, 1309));

            using (var folder = new TempFolder())
            {
                var provider = SeededSettings(folder);
                var settings = provider.GetConfig();
                settings.HotKeyConfiguration.PlaybackHotKeys.PlayPause = "CtrlAlt+P";
                provider.SaveConfig(settings);
                Assert.Throws<HotKeyParsingException>(() => new HotKeyRegistry(provider).GetAllHotKeys().ToList());
            }
        }
    }
}
