/*
 * Presents one object that implements the graph control, status, filter lookup and disposal
 * interfaces, and forwards every member to one of four separately supplied objects. Control calls
 * go to GraphControls, status properties, events and the snapshot count go to GraphStatus, lookups
 * go to FindFilter, and Dispose goes to Disposable. Apart from these four references it keeps no
 * state. Any ordering rules or thread rules therefore come from the wrapped objects. The same
 * instance may be passed for several arguments.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class GraphManagerLiveApi :
        IGraphManagerApi,
        IGraphControls,
        IGraphStatus,
        IFindFilter,
        IDisposable
    {
        private IGraphControls GraphControls { get; }
        private IGraphStatus GraphStatus { get; }
        private IFindFilter FindFilter { get; }
        private IDisposable Disposable { get; }

        /// <summary>
        /// The arguments are stored without null checks. A null reference only shows up as a
        /// NullReferenceException at the first forwarded call to that interface.
        /// </summary>
        public GraphManagerLiveApi(
            IGraphControls graphcontrols,
            IGraphStatus graphstatus,
            IFindFilter findfilter,
            IDisposable disposable)
        {
            GraphControls = graphcontrols;
            GraphStatus = graphstatus;
            FindFilter = findfilter;
            Disposable = disposable;
        }

        #region IGraphControls

        /// <summary>
        /// The control members are explicit interface implementations, so callers reach Start
        /// through Resume and their async forms only through an IGraphControls reference. The begin
        /// and end callbacks are passed through unchanged.
        /// </summary>
        bool IGraphControls.Start(Action fnBegins, Action fnEnds)
            => GraphControls.Start(fnBegins, fnEnds);
        bool IGraphControls.Stop(Action fnBegins, Action fnEnds)
            => GraphControls.Stop(fnBegins, fnEnds);
        bool IGraphControls.Pause(Action fnBegins, Action fnEnds)
            => GraphControls.Pause(fnBegins, fnEnds);
        bool IGraphControls.Resume(Action fnBegins, Action fnEnds)
            => GraphControls.Resume(fnBegins, fnEnds);

        Task IGraphControls.StartAsync()
            => GraphControls.StartAsync();
        Task IGraphControls.StopAsync()
            => GraphControls.StopAsync();
        Task IGraphControls.PauseAsync()
            => GraphControls.PauseAsync();
        Task IGraphControls.ResumeAsync()
            => GraphControls.ResumeAsync();
        #endregion IGraphControls


        #region IGraphStatus

        public string[] InputNames => GraphStatus.InputNames;
        public bool IsGraphRunning => GraphStatus.IsGraphRunning;

        /// <summary>
        /// The add and remove accessors hand the handler straight to GraphStatus. The handler is
        /// stored there and is raised by GraphStatus, not by this object.
        /// </summary>
        public event EventHandler<GraphEventArgs> GraphStateEvents
        {
            add => GraphStatus.GraphStateEvents += value;
            remove => GraphStatus.GraphStateEvents -= value;
        }

        public event EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> GraphLoopEvents
        {
            add => GraphStatus.GraphLoopEvents += value;
            remove => GraphStatus.GraphLoopEvents -= value;
        }

        public void SetSnapshotFrameCount(int count)
            => GraphStatus.SetSnapshotFrameCount(count);

        #endregion IGraphStatus


        #region IFindFilter

        public object Find(string id)
            => FindFilter.Find(id);

        public Task<object> FindAsync(string id)
            => FindFilter.FindAsync(id);

        #endregion IFindFilter

        #region IDisposable
        /// <summary>
        /// Only the Disposable reference is disposed. The other three references are not touched
        /// here unless they are the same instance.
        /// </summary>
        public void Dispose() => Disposable.Dispose();
        #endregion IDisposable
    }
}
