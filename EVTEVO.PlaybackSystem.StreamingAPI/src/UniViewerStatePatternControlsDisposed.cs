/*
 * Disposed state singleton that overrides no operation, so each call fails through the base class;
 * it reports LocalPlayerState.Disposed.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControlsDisposed : UniViewerStatePatternControlsBase
    {
        private static UniViewerStatePatternControlsDisposed _instance;

        public static UniViewerStatePatternControlsDisposed Instance =>
            _instance ?? (_instance = new UniViewerStatePatternControlsDisposed());

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Disposed;
    }
}
