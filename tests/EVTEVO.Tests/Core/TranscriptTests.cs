/*
 * Loads transcripts through TranscriptFactory, which takes a session folder and picks a loader
 * from the files in it. The tests check the entries read from TXT, VTT and SRT files and the error
 * cases. Bad lines surface as TranscriptParsingException naming the file, a folder without a
 * transcript gives null, and SAMI files are refused.
 */
using System;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.TranscriptLoaders;
using Xunit;

namespace EVTEVO.Tests.Core
{
    public class TranscriptTests
    {
        /// <summary>
        /// A fresh factory for each test, built with one loader for each transcript family.
        /// </summary>
        private static TranscriptFactory Factory() =>
            new TranscriptFactory(new TXT_TranscriptLoader(), new SMI_TranscriptLoader(), new VTT_SRT_TranscriptLoader());

        [Fact]
        public void LoadsTheTxtTranscriptOfASessionFolder()
        {
            using (var folder = new TempFolder())
            {
                // The header line and the blank line give no entries, so these five lines yield
                // three entries.
                folder.File("hearing.txt",
                    "enCaption 1.0\n" +
                    "00:00:01:500\t00:00:04:000\tThe hearing is open.\n" +
                    "\n" +
                    "01:02:03:0\t01:02:09:250\tThank you.\n" +
                    "01:02:10:5\t01:02:12:75\tA fraction of one or two digits.\n");

                var transcript = Factory().LoadTranscript(folder.Path);

                Assert.Equal(3, transcript.Data.Count);
                Assert.Equal(new TimeSpan(0, 0, 0, 1, 500), transcript.Data[0].Start);
                Assert.Equal(TimeSpan.FromSeconds(4), transcript.Data[0].End);
                Assert.Equal("The hearing is open.", transcript.Data[0].Content);
                Assert.Equal(new TimeSpan(0, 1, 2, 9, 250), transcript.Data[1].End);
                // A one- or two-digit fraction is read as the leading digits of the milliseconds:
                // "5" gives 500 ms, "75" gives 750 ms and "0" gives 0.
                Assert.Equal(new TimeSpan(0, 1, 2, 10, 500), transcript.Data[2].Start);
                Assert.Equal(new TimeSpan(0, 1, 2, 12, 750), transcript.Data[2].End);
            }
        }

        /// <summary>
        /// The same two cues in VTT (dot before milliseconds) and in SRT (comma, numbered cues)
        /// must parse to the same entries.
        /// </summary>
        [Theory]
        [InlineData("captions.vtt", "WEBVTT\n\n00:00:01.000 --> 00:00:02.500\nFirst cue\n\n00:01:00.000 --> 00:01:03.000\nSecond cue\n")]
        [InlineData("captions.srt", "1\n00:00:01,000 --> 00:00:02,500\nFirst cue\n\n2\n00:01:00,000 --> 00:01:03,000\nSecond cue\n")]
        public void LoadsVttAndSrtTranscripts(string fileName, string content)
        {
            using (var folder = new TempFolder())
            {
                folder.File(fileName, content);

                var transcript = Factory().LoadTranscript(folder.Path);

                Assert.Equal(2, transcript.Data.Count);
                Assert.Equal(TimeSpan.FromSeconds(1), transcript.Data[0].Start);
                Assert.Equal(new TimeSpan(0, 0, 0, 2, 500), transcript.Data[0].End);
                Assert.Equal("First cue", transcript.Data[0].Content);
                Assert.Equal(TimeSpan.FromMinutes(1), transcript.Data[1].Start);
                Assert.Equal("Second cue", transcript.Data[1].Content);
            }
        }

        [Fact]
        public void FolderWithoutTranscriptGivesNull()
        {
            using (var folder = new TempFolder())
            {
                folder.File("notes.doc", "not a transcript");

                // A folder with no recognised transcript file gives null, not an exception.
                Assert.Null(Factory().LoadTranscript(folder.Path));
            }
        }

        // PlaybackService.LoadMedia catches only TranscriptParsingException, so any other
        // exception from a bad line would abort the whole session load.
        [Fact]
        public void TxtLineWithBadTimeIsReportedAsAParseErrorOfThatFile()
        {
            using (var folder = new TempFolder())
            {
                // A letter in the end time makes this line's timing unreadable.
                var path = folder.File("hearing.txt", "00:00:01:500\t00:00:0x:000\tGarbled time\n");

                var error = Assert.Throws<TranscriptParsingException>(() => Factory().LoadTranscript(folder.Path));
                // The exception carries the full path of the file that failed.
                Assert.Equal(path, error.TargetTranscriptFile);
            }
        }

        [Fact]
        public void TxtLineWithoutThreeTabbedPartsIsAParseError()
        {
            using (var folder = new TempFolder())
            {
                // Fields separated by spaces instead of tabs do not give the three tab-separated
                // parts a line needs.
                folder.File("hearing.txt", "00:00:01:500 00:00:04:000 spaces instead of tabs\n");

                Assert.Throws<TranscriptParsingException>(() => Factory().LoadTranscript(folder.Path));
            }
        }

        [Fact]
        public void VttCueWithBadTimeIsReportedAsAParseError()
        {
            using (var folder = new TempFolder())
            {
                folder.File("captions.vtt", "WEBVTT\n\n00:00:aa.000 --> 00:00:02.500\nCue\n");

                Assert.Throws<TranscriptParsingException>(() => Factory().LoadTranscript(folder.Path));
            }
        }

        [Fact]
        public void SamiTranscriptIsRefused()
        {
            using (var folder = new TempFolder())
            {
                folder.File("captions.smi", "<SAMI></SAMI>");

                // A SAMI file is recognised but refused with NotSupportedException instead of
                // being parsed.
                Assert.Throws<NotSupportedException>(() => Factory().LoadTranscript(folder.Path));
            }
        }
    }
}
