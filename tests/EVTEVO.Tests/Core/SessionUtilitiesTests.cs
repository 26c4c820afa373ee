using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.Utilities;
using Xunit;

namespace EVTEVO.Tests.Core
{
    public class SessionUtilitiesTests
    {
        [Theory]
        [InlineData(@"C:\logs\hearing.jvl", SessionType.JVL)]
        [InlineData("/logs/Session 1.ntwslog", SessionType.Notewise3)]
        [InlineData("/media/2020-03-05_14.07.09.wav", SessionType.SingleFile)]
        [InlineData("/media/interview.MP4", SessionType.SingleFile)]
        public void TellsTheSessionTypeFromTheExtension(string path, SessionType expected)
        {
            Assert.Equal(expected, SessionUtilities.DetermineSessionTypeFromPath(path));
        }

        [Fact]
        public void OtherFilesAreNotSupported()
        {
            Assert.Throws<FileTypeNotSupportedException>(() => SessionUtilities.DetermineSessionTypeFromPath("/logs/report.pdf"));
        }
    }
}
