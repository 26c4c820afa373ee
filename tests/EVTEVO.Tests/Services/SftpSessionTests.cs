/*
 * Loads a JVL session whose media folder sits on an SFTP server, and plays it through
 * PlaybackService with credentials handed in by an ICredentialProvider. The test uploads two
 * generated WAV takes into a remote directory with a unique name, together with a folder and a
 * file that are not media. It writes a JVL whose media path is an sftp URL to that folder and
 * loads it in a session scope given those credentials. Host and credentials come from environment
 * variables, and a missing variable throws with a message naming it. The finally block removes the
 * uploads whether or not the assertions pass.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.Tests.Core;
using EVTEVO.Tests.Engine;
using EVTEVO.Tests.Sessions;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using EVTEVO.UniViewer.Core;
using Renci.SshNet;
using Xunit;

namespace EVTEVO.Tests.Services
{
    /// <summary>
    /// A JVL session whose media lie on the SFTP server that .ci/run starts on this machine; the
    /// server and the test user's credentials come from EVTEVO_SFTP_HOST, EVTEVO_SFTP_USER and
    /// EVTEVO_SFTP_PASSWORD, which .ci/run sets.
    /// </summary>
    public class SftpSessionTests
    {
        /// <summary>
        /// Hands in the credentials as the login dialog would.
        /// </summary>
        private class GivenCredentials : ICredentialProvider
        {
            /// <summary>
            /// The variables are read on every call, so they must still be set when the playback
            /// asks for credentials.
            /// </summary>
            public (string UserName, string Password) GetCredentials() => (Setting("EVTEVO_SFTP_USER"), Setting("EVTEVO_SFTP_PASSWORD"));
        }

        private static string Setting(string name) =>
            Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException($"{name} is not set: run the tests through .ci/run, which starts the SFTP server.");

        [Fact]
        public async Task JvlSessionWithSftpMediaLoadsWithTheGivenCredentialsAndPlays()
        {
            var host = Setting("EVTEVO_SFTP_HOST");
            using (var folder = new TempFolder())
            using (var sftp = new SftpClient(host, Setting("EVTEVO_SFTP_USER"), Setting("EVTEVO_SFTP_PASSWORD")))
            {
                sftp.Connect();
                // A fresh GUID for each run keeps runs from sharing a directory; the "N" format
                // gives 32 hex digits without dashes.
                var remote = sftp.WorkingDirectory + "/evtevo-" + Guid.NewGuid().ToString("N");
                var media = remote + "/media";
                sftp.CreateDirectory(remote);
                sftp.CreateDirectory(media);
                try
                {
                    // Two takes five seconds apart, and beside them a folder and a file that are no media.
                    Upload(sftp, media + "/2020-03-05_10.00.00.wav", WavFile.Tones(2, 48000, 3.0));
                    Upload(sftp, media + "/2020-03-05_10.00.05.wav", WavFile.Tones(2, 48000, 2.0));
                    sftp.CreateDirectory(media + "/thumbnails");
                    sftp.WriteAllText(media + "/notes.xml", "<notes />");

                    // Only the media path of the sample's first session changes, pointing at the
                    // remote folder with the host inside the URL.
                    var master = JvlSample.Master();
                    master.Sessions[0].Media[0].Path = $"sftp://{host}{media}";
                    var jvl = Path.Combine(folder.Path, "hearing.jvl");
                    JVLWriter.WriteFile(master, jvl);

                    using (var scope = new SessionScope(new GivenCredentials()))
                    {
                        IEvtevoSession session = null;
                        scope.Playback.SessionDataReady += s => session = s;

                        // SessionDataReady must fire during the load, because session is read
                        // right after it with no null check.
                        await scope.Playback.LoadMedia(jvl, null);

                        Assert.Equal(2, session.Media.Length);
                        // Every media filename stays an sftp URL, and the thumbnails folder and
                        // notes file are not counted as media.
                        Assert.All(session.Media, m => Assert.StartsWith($"sftp://", m.Filename));
                        Assert.Equal(JvlSample.Start, session.Media[0].StartTime);
                        // The first take spans 0 to 3 s and the second 5 to 7 s, leaving a 2 s gap
                        // between them.
                        Assert.Equal(JvlSample.Start.AddSeconds(3), session.Media[0].EndTime);
                        Assert.Equal(JvlSample.Start.AddSeconds(5), session.Media[1].StartTime);
                        Assert.Equal(JvlSample.Start.AddSeconds(7), session.Media[1].EndTime);

                        await scope.Playback.PlayMedia();
                        Assert.True(await SessionScope.Eventually(() =>
                            scope.Playback.CurrentPlayerState == PlayerState.Playing && scope.Playback.ScrubBarMarker > 0.5));
                    }
                }
                finally
                {
                    // Children are removed before parents: files first, then the empty thumbnails
                    // folder, then media and the run's directory, since SFTP removes only empty
                    // directories.
                    foreach (var file in sftp.ListDirectory(media).Where(f => f.IsRegularFile))
                        sftp.DeleteFile(file.FullName);
                    sftp.DeleteDirectory(media + "/thumbnails");
                    sftp.DeleteDirectory(media);
                    sftp.DeleteDirectory(remote);
                }
            }
        }

        private static void Upload(SftpClient sftp, string path, WavFile wav)
        {
            // The WAV is written to a local temp file and streamed up from there; the temp file is
            // deleted even when the upload throws.
            var local = Path.GetTempFileName();
            try
            {
                wav.Save(local);
                using (var stream = File.OpenRead(local))
                    sftp.UploadFile(stream, path);
            }
            finally
            {
                File.Delete(local);
            }
        }
    }
}
