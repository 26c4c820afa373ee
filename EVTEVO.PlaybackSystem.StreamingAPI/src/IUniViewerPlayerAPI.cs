using EVTEVO.UniViewer;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Everything a UniViewer file player offers: state, start/stop, pause, skip, position,
    /// ticks, volume, channels, output device, rate, audio levels and rendering. Single-file
    /// export (IEvtevoMediaMarkinMarkout) is added by the file player itself.
    /// </summary>
    internal interface IUniViewerPlayerAPI :
        IEvtevoUniViewerPlayer,
        IEvtevoPlayerEvents,
        IEvtevoCanPause,
        IEvtevoCanSkip,
        IEvtevoPlayerPosition,
        IEvtevoPositionable,
        IEvtevoCanTick,
        IEvtevoPlayerGlobalControls,
        IEvtevoPlayerAudioChannels,
        IEvtevoAudioOutput,
        IEvtevoPlaybackRate,
        IEvtevoAudioLevels,
        IEvtevoD3DRenderable
    {
    }

    /// <summary>
    /// A session player: a file player plus the session timeline, session export and media
    /// changes.
    /// </summary>
    internal interface IUniViewerPlayerSessionAPI :
        IUniViewerPlayerAPI,
        IEvtevoUniViewerSession,
        IEvtevoSessionMarkinMarkout,
        IEvtevoMediaChanged
    {
    }
}
