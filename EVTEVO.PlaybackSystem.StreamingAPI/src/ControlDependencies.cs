/*
 * Bundles a log name, an asynchronous graph control call and a state setter into one object. The
 * four factory methods each pair one IGraphControls operation with the state machine's SetState
 * under a fixed uppercase name. GraphControl.Create takes such a bundle and returns a wrapper that
 * logs the name around the call and logs, rather than rethrows, any exception from it.
 */
using EVTEVO.StreamingAPI.Graph;
using System;
using System.Threading.Tasks;
using SelraVan.Shared;
using Microsoft.Extensions.Logging;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    /// <summary>
    /// Dependency injection because GraphControl must be created as the first step in the
    /// bodies of the PlaybackGraphFacade member functions.
    /// </summary>
    class ControlDependencies
    {
        /// <summary>
        /// Label written to the log by GraphControl before and after the wrapped call.
        /// </summary>
        public string Name { get; private set; }
        public Func<Task> Control { get; private set; }
        public Action<LocalPlayerState> SetState { get; private set; }

        /// <summary>
        /// The properties have private setters, so this object initializer, reached directly or
        /// through the four factories below, is the only place they get values.
        /// </summary>
        public static ControlDependencies Create(
            string name,
            Func<Task> control,
            Action<LocalPlayerState> setstate )
        {
            return new ControlDependencies()
            {
                Name = name,
                Control = control,
                SetState = setstate,
            };
        }

        public static ControlDependencies CreateStart( IGraphControls controls, IPlaybackStateMachine statemachine )
        { return Create( "START", controls.StartAsync, statemachine.SetState ); }

        public static ControlDependencies CreateStop( IGraphControls controls, IPlaybackStateMachine statemachine )
        { return Create( "STOP", controls.StopAsync, statemachine.SetState ); }

        public static ControlDependencies CreatePause( IGraphControls controls, IPlaybackStateMachine statemachine )
        { return Create( "PAUSE", controls.PauseAsync, statemachine.SetState ); }

        public static ControlDependencies CreateResume( IGraphControls controls, IPlaybackStateMachine statemachine )
        { return Create( "RESUME", controls.ResumeAsync, statemachine.SetState ); }
    }
}
