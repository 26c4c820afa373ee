/*
 * Represents one media file of a session. Playing it calls back into the functions the session
 * player supplied, and its info is looked up through the media service by file name.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using EVTEVO.Playback;
using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSessionMedia : IEvtevoUniViewerSessionMedia
    {
        private Func<string, ReadOnlyDictionary<string, string>> MediaService { get; }
        private IEvtevoMedia Media { get; }

        private IEvtevoUniViewerMediaInfo _mediaInfo;

        private Func<IEvtevoMedia, Task> FnPlay { get; }
        private Func<IEvtevoMedia, double, Task> FnPlayFrom { get; }

        public UniViewerSessionMedia(IEvtevoMedia media, Func<string, ReadOnlyDictionary<string, string>> mediaservice,
            Func<IEvtevoMedia, Task> fnPlay, 
            Func<IEvtevoMedia, double, Task> fnPlayFrom)
        {
            Media = media;
            MediaService = mediaservice;
            FnPlay = fnPlay;
            FnPlayFrom = fnPlayFrom;
        }

        /// <summary>
        /// Built on first read with a single MediaService call for the file name. Later reads
        /// return that same object without calling the service again.
        /// </summary>
        public IEvtevoUniViewerMediaInfo Info => _mediaInfo ?? (_mediaInfo = new UniViewerSessionMediaInfo(Media.Filename, MediaService(Media.Filename)));

        public Task PlayFromBeginning()
        {
            return FnPlay(Media);
        }

        public Task PlayFromPosition(double position)
        {
            return FnPlayFrom(Media, position);
        }
    }
}
