/*
 * Busy state singleton that overrides no operation, so every call made while it is current fails
 * with the base InvalidOperationException.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControlsBusy : UniViewerStatePatternControlsBase
    {
        private static UniViewerStatePatternControlsBusy _instance;
        public static UniViewerStatePatternControlsBusy Instance =>
            _instance ?? (_instance = new UniViewerStatePatternControlsBusy());

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Busy;
    }
}
