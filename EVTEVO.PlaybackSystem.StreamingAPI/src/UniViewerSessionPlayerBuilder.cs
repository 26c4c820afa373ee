/*
 * Gathers what a session player needs and assembles it. The raw session is wrapped in a
 * PlayerSession, the engine supplies media info lookups, and a disposer tied to the state machine
 * is attached. Create is the only way to obtain a builder, since the constructor is private.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVTEVO.Playback;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    internal class UniViewerSessionPlayerBuilder
    {
        private IRecordingEngine Engine { get; }
        private PlayerSession Session { get; }
        private IPlaybackStateMachine StateMachine { get; }
        private Func<string, PlaybackGraphFacade> FnCreateGraph { get; }

        public static UniViewerSessionPlayerBuilder Create(IRecordingEngine engine, IEvtevoSession session, IPlaybackStateMachine statemachine, 
            Func<string, PlaybackGraphFacade> fnCreateGraph)
        {
            return new UniViewerSessionPlayerBuilder(engine, session, statemachine, fnCreateGraph);
        }

        private UniViewerSessionPlayerBuilder(IRecordingEngine engine, IEvtevoSession session, IPlaybackStateMachine statemachine,
            Func<string, PlaybackGraphFacade> fnCreateGraph)
        {
            Engine = engine;
            Session = new PlayerSession(session);
            StateMachine = statemachine;
            FnCreateGraph = fnCreateGraph;
        }


        private UniViewerPlayablePlayerState CreatePlayerState()
        {
            return new UniViewerPlayablePlayerState(StateMachine);
        }

        private UniViewerSessionControls CreatePlayerStatePattern()
        {
            return new UniViewerSessionControls(null, null, StateMachine);
        }

        /// <summary>
        /// Gives the disposer the state machine's SetState as its callback. RealizePlayer passes an
        /// empty list of extra disposables.
        /// </summary>
        private IDisposable CreateDisposer(IEnumerable<IDisposable> disposables)
        {
            return new UniViewerPlayableDispose(disposables, StateMachine.SetState);
        }

        /// <summary>
        /// The session player builds one file player per media item through FnCreateGraph; media
        /// details come from the engine and segments are written with fnSaveSegment. Disposing
        /// the wrapper disposes the session player and puts the state machine into Disposed.
        /// </summary>
        public IUniViewerPlayerSessionAPI RealizePlayer(Func<string, string, double, double, Task<bool>> fnSaveSegment)
        {
            // Building the player already selects the media at marker 0 and creates the first file
            // player. The cast throws InvalidCastException when the engine does not implement
            // IMediaServices.
            var player = new UniViewerSessionPlayer(
                Session,
                StateMachine,
                FnCreateGraph,
                ((IMediaServices)Engine).GetMediaInfo,
                fnSaveSegment,
                CreateDisposer(new IDisposable[0]));

            return new UniViewerSessionPlayerDisposable(nameof(UniViewerSessionPlayer), player);
        }
    }
}
