/*
 * Error state singleton in which every operation falls through to the base class and faults with
 * InvalidOperationException; it reports LocalPlayerState.Error.
 */
namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerStatePatternControlsError : UniViewerStatePatternControlsBase
    {
        private static UniViewerStatePatternControlsError _instance;
     
        public static UniViewerStatePatternControlsError Instance =>
            _instance ?? (_instance = new UniViewerStatePatternControlsError());

        public override LocalPlayerState LocalState { get; } = LocalPlayerState.Error;
    }
}
