/*
 * Opens a media file in the constructor with all audio tracks selected. It reads the metadata
 * comment and sets IsStereoChannelInserted only when the comment is exactly "StereoChannels",
 * compared ordinally. The same COM reader is exposed both as IMFReader and as IMFProps. Dispose
 * closes and releases it once, after which both properties return null.
 */
using System;
using System.Runtime.InteropServices;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal class CoreMFormatsReader : IDisposable
    { 
        private MFReaderClass InternalReader { get; set; } = new MFReaderClass();

        public CoreMFormatsReader(string filename)
        {
            InternalReader.ReaderOpen(filename, "");
            InternalReader.PropsSet("audio_track", "all");
            InternalReader.PropsGet("info::metadata::comment", out var comment);
            IsStereoChannelInserted = string.Equals(comment, "StereoChannels");
        }

        public IMFReader Reader => InternalReader;
        public IMFProps Properties => InternalReader;
        public bool IsStereoChannelInserted { get; private set; }

        private bool _isDisposed;
        public void Dispose()
        {
            if (_isDisposed) { return; }
            _isDisposed = true;
            InternalReader.ReaderClose();
            if (Marshal.IsComObject(InternalReader)) Marshal.ReleaseComObject(InternalReader);
            InternalReader = null;
        }
    }
}
