using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using EVTEVO.Factory;
using EVTEVO.Tests.Engine;
using EVTEVO.UniViewer;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.SessionLoaders;
using EVTEVO.UniViewer.Core.TranscriptLoaders;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using Microsoft.Extensions.Logging.Abstractions;

namespace EVTEVO.Tests.Services
{
    /// <summary>
    /// PlaybackService joined as the Bootstrapper joins it: the playback system loaded by name,
    /// the session factory with both loaders, the transcript factory. Gives each test a folder.
    /// </summary>
    internal sealed class PlaybackServiceScope : IDisposable
    {
        public IEvtevoUniViewerSystem System { get; }
        public PlaybackService Playback { get; }
        public string Folder { get; }

        public PlaybackServiceScope(ICredentialProvider credentialProvider = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "evtevo-services-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            System = (IEvtevoUniViewerSystem)new EvtevoFactoryConfigurationAssembly(
                "EVTEVO.PlaybackSystem.StreamingAPI",
                "EVTEVO.PlaybackSystem.EvtevoUniViewerSystem").Instantiate();
            System.SetLoggerFactory(NullLoggerFactory.Instance);
            var sessionFactory = new SessionFactory(
                new Notewise3SessionLoader(),
                new JvlSessionLoader(new JVLReader(), System, credentialProvider));
            var transcriptFactory = new TranscriptFactory(new TXT_TranscriptLoader(), new SMI_TranscriptLoader(), new VTT_SRT_TranscriptLoader());
            Playback = new PlaybackService(NullLogger<PlaybackService>.Instance, sessionFactory, System, transcriptFactory);
        }

        /// <summary>
        /// Writes a stereo 48 kHz tone of the given length into the test folder.
        /// </summary>
        public string Wav(string name, double seconds)
        {
            var path = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            WavFile.Tones(2, 48000, seconds).Save(path);
            return path;
        }

        public void Dispose()
        {
            Playback.DisposePlayer();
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
