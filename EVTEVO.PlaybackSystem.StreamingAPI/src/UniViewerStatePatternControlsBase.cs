/*
 * Base for the control states. Every operation defaults to a faulted Task carrying
 * InvalidOperationException, and each state overrides only the operations it allows. The exception
 * is not thrown at the call; it appears only when the Task is awaited.
 */
using System;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal abstract class UniViewerStatePatternControlsBase
    {
        public abstract LocalPlayerState LocalState { get; }

        private Task ThrowInvalidState(string text) =>
            Task.FromException(new InvalidOperationException($"Player cannot {text}"));
        
        public virtual Task Start(IStatePatternControlsContext player) => 
            ThrowInvalidState("Start");
        
        public virtual Task Stop(IStatePatternControlsContext player) => 
            ThrowInvalidState("Stop");

        public virtual Task Pause(IStatePatternControlsContext player) => 
            ThrowInvalidState("Pause");

        public virtual Task Resume(IStatePatternControlsContext player) => 
            ThrowInvalidState("Resume");

        /// <summary>
        /// In a state that doesn't override this, the faulted Task's message reads "Player cannot
        /// change position".
        /// </summary>
        public virtual Task Start(IStatePatternControlsContext player, double position) => 
            ThrowInvalidState("change position");

        public virtual Task Drag(IStatePatternControlsContext player, double position) => 
            ThrowInvalidState("drag position");
    }
}
