using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EVTEVO.Factory;
using EVTEVO.Tests.Engine;
using EVTEVO.UniViewer;
using Microsoft.Extensions.Logging.Abstractions;

namespace EVTEVO.Tests.Playback
{
    /// <summary>
    /// Loads the playback system by name as the Bootstrapper does, and gives each test a folder
    /// for the WAV files it writes.
    /// </summary>
    internal sealed class PlaybackScope : IDisposable
    {
        public IEvtevoUniViewerSystem System { get; }
        public string Folder { get; }

        public PlaybackScope()
        {
            Folder = Path.Combine(Path.GetTempPath(), "evtevo-playback-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            System = (IEvtevoUniViewerSystem)new EvtevoFactoryConfigurationAssembly(
                "EVTEVO.PlaybackSystem.StreamingAPI",
                "EVTEVO.PlaybackSystem.EvtevoUniViewerSystem").Instantiate();
            System.SetLoggerFactory(NullLoggerFactory.Instance);
        }

        public string File(string name) => Path.Combine(Folder, name);

        /// <summary>
        /// Writes a stereo 48 kHz tone of the given length into the test folder.
        /// </summary>
        public string Wav(string name, double seconds)
        {
            var path = File(name);
            WavFile.Tones(2, 48000, seconds).Save(path);
            return path;
        }

        public void Dispose()
        {
            System.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Polls until the condition holds; false when it did not within the time allowed.
        /// </summary>
        public static async Task<bool> Eventually(Func<bool> condition, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                if (condition()) return true;
                await Task.Delay(20);
            }
            return condition();
        }
    }
}
