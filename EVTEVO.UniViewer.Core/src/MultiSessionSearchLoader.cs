/*
 * Builds one search entry for each direct subfolder of a folder, holding the parsed .jvl file, the
 * full text of the .txt file and the .jvl path. The query is lazy: nothing is read until the
 * result is enumerated, and a bad subfolder throws at that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.Exceptions;
using EVTEVO.UniViewer.Core.Utilities.JVL;

namespace EVTEVO.UniViewer.Core
{
    public class MultiSessionSearchLoader
    {
        private readonly JVLReader _jvlReader;

        public MultiSessionSearchLoader(JVLReader jvlReader)
        {
            _jvlReader = jvlReader;
        }

        public IEnumerable<SessionSearchDto> GetSearchableSessionsInFolder(string folderPath)
        {
            // A path that is not an existing folder is reported as an unsupported file type.
            if (!Directory.Exists(folderPath))
            {
                throw new FileTypeNotSupportedException();
            }

            var parentFolder = new DirectoryInfo(folderPath);

            return parentFolder.EnumerateDirectories()
                .Select(dir => (txt: GetPathForFileType(dir, ".txt"), jvl: GetPathForFileType(dir, ".jvl")))
                .Select(pair => new SessionSearchDto(_jvlReader.ReadFile(pair.jvl), File.ReadAllText(pair.txt), pair.jvl));
        }

        /// <summary>
        /// Single needs exactly one file with the extension in the folder; none or several throw.
        /// The match is case-sensitive, so ".TXT" is not found.
        /// </summary>
        private string GetPathForFileType(DirectoryInfo dir, string fileExtension)
        {
            return dir.EnumerateFiles().Single(f => f.Extension == fileExtension).FullName;
        }

    }

}
