/*
 * Finds a transcript file in the top level of a folder and parses it with the loader for its
 * extension. The first file whose extension is one of the four in _exts is used, subfolders are
 * not searched, and null is returned when nothing matches.
 */
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.Core.TranscriptLoaders;
using System;
using System.IO;
using System.Linq;

namespace EVTEVO.UniViewer.Core
{
    public class TranscriptFactory
    {
        TXT_TranscriptLoader _txtLoader;
        SMI_TranscriptLoader _smiLoader;
        VTT_SRT_TranscriptLoader _vtt_srtLoader;

        /// <summary>
        /// Matching is exact and case-sensitive, so "notes.TXT" is not found.
        /// </summary>
        private readonly string[] _exts = new string[]
        {
            ".txt",
            ".smi",
            ".srt",
            ".vtt"
        };

        public TranscriptFactory(TXT_TranscriptLoader txt, SMI_TranscriptLoader smi, VTT_SRT_TranscriptLoader vtt_srt)
        {
            _txtLoader = txt;
            _smiLoader = smi;
            _vtt_srtLoader = vtt_srt;
        }

        public TranscriptData LoadTranscript(string directoryPath)
        {
            // With several candidates, the pick depends on the order GetFiles returns, not on any
            // ranking of extensions.
            var target = Directory.GetFiles(directoryPath, "*.*", SearchOption.TopDirectoryOnly)
                .FirstOrDefault(file => _exts.Contains(Path.GetExtension(file)));

            if (target == null)
            {
                return null;
            }

            ITranscriptLoader loader;
            switch (Path.GetExtension(target))
            {
                case ".txt":
                    {
                        loader = _txtLoader;
                        break;
                    }
                case ".smi":
                    {
                        loader = _smiLoader;
                        break;
                    }
                case ".srt":
                case ".vtt":
                    {
                        loader = _vtt_srtLoader;
                        break;
                    }
                // Not reachable while these cases cover the same extensions as _exts.
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
            return loader.Load(target);
        }
    }
}
