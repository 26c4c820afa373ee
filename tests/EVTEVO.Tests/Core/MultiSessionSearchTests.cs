/*
 * Checks that MultiSessionSearchLoader turns each subfolder holding a JVL master and a TXT
 * transcript into one searchable session, carrying location, transcript text, file path and start
 * time. A folder that does not exist is rejected, and so is a subfolder without a JVL file.
 */
using System.IO;
using System.Linq;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.Utilities.JVL;
using Xunit;

namespace EVTEVO.Tests.Core
{
    public class MultiSessionSearchTests
    {
        [Fact]
        public void FindsTheSessionsOfAFolder()
        {
            using (var folder = new TempFolder())
            {
                // Each session lives in its own subfolder, whose .jvl and .txt files share the
                // subfolder's name.
                JVLWriter.WriteFile(JvlSample.Master("Room 1"), Path.Combine(folder.Path, "monday", "monday.jvl"));
                folder.File(Path.Combine("monday", "monday.txt"), "00:00:01:0\t00:00:02:0\tThe witness arrived.");
                JVLWriter.WriteFile(JvlSample.Master("Room 2"), Path.Combine(folder.Path, "tuesday", "tuesday.jvl"));
                folder.File(Path.Combine("tuesday", "tuesday.txt"), "00:00:01:0\t00:00:02:0\tAdjourned.");

                // Sorted by location, so the checks do not depend on the order in which the loader
                // visits folders.
                var sessions = new MultiSessionSearchLoader(new JVLReader())
                    .GetSearchableSessionsInFolder(folder.Path)
                    .OrderBy(s => s.Location)
                    .ToList();

                Assert.Equal(2, sessions.Count);
                Assert.Equal("Room 1", sessions[0].Location);
                Assert.Contains("The witness arrived.", sessions[0].TranscriptText);
                Assert.Equal(Path.Combine(folder.Path, "monday", "monday.jvl"), sessions[0].FilePath);
                Assert.Equal(JvlSample.Start, sessions[0].StartTime);
                Assert.Equal("Room 2", sessions[1].Location);
            }
        }

        [Fact]
        public void MissingFolderIsRefused()
        {
            // A folder that does not exist is rejected with FileTypeNotSupportedException rather
            // than a directory error.
            Assert.Throws<FileTypeNotSupportedException>(() =>
                new MultiSessionSearchLoader(new JVLReader()).GetSearchableSessionsInFolder(Path.Combine(Path.GetTempPath(), "no-such-folder-4711")));
        }

        [Fact]
        public void SubfolderWithoutAJvlFails()
        {
            using (var folder = new TempFolder())
            {
                folder.File(Path.Combine("monday", "monday.txt"), "00:00:01:0\t00:00:02:0\tText only.");

                // ToList forces any deferred enumeration, so the failure is raised inside
                // Assert.Throws.
                Assert.Throws<System.InvalidOperationException>(() =>
                    new MultiSessionSearchLoader(new JVLReader()).GetSearchableSessionsInFolder(folder.Path).ToList());
            }
        }
    }
}
