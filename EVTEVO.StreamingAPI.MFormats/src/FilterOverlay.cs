/*
 * Draws the displayed overlay set onto a copy of each frame and forwards the copy to one sink.
 * With no set displayed, the set disabled, or an earlier overlay exception, the original frame is
 * forwarded unchanged. Once an exception occurs, drawing stays off, because nothing shown resets
 * ExceptionHasOccurred.
 */
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using EVTEVO.StreamingAPI.MFormats.Overlay;
using Microsoft.Extensions.Logging;
using System;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FilterOverlay : IOverlayControl, IFrameSinkable, IFilterConnectable, IFilterSinkConnectable, IFilterFindable, IDisposable
    {
        string _name;
        IFrameSinkable _sink;
        bool _isDisposed = false;

        private OverlaySet CurrentOverlay { get; set; }
        private bool ExceptionHasOccurred { get; set; }

        bool IsFilterInValidState => !ExceptionHasOccurred && CurrentOverlay != null;
        
        public static FilterOverlay Create(string name) { return new FilterOverlay(name); }
        
        private ILogger Log { get; } = LogManager.GetCurrentClassLogger();

        private FilterOverlay(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Requires a displayed set, no earlier exception, and the set's own enabled flag.
        /// </summary>
        bool IsOverlayEnabled => IsFilterInValidState && CurrentOverlay.IsOverlayEnabled;

        public void ProcessFrame(ICoreFrame frame)
        {
            // A sink must be attached before frames arrive, since _sink is called without a null
            // check on both paths.
            if (IsOverlayEnabled)
                ProcessOverlays(frame);
            else
                _sink.ProcessFrame(frame);
        }

        private void ProcessOverlays(ICoreFrame frame)
        {
            // The copy is drawn on and disposed after the sink returns; the incoming frame is left
            // as it was.
            using (ICoreFrame frameOut = frame.Clone(false))
            {
                OverlayFrame(frameOut);
                _sink.ProcessFrame(frameOut);
            }
        }

        private void OverlayFrame(ICoreFrame frame)
        {
            try
            {
                CurrentOverlay.OverlayFrame(frame);
            }
            catch (Exception exception)
            {
                // The frame whose overlay failed is still sent on by the caller, and every later
                // frame takes the pass-through path.
                Log.LogError($"Caught exception in filter overlay:\n{exception}");
                ExceptionHasOccurred = true;
            }
        }

        bool IFilterConnectable.AddSink(IFilterSinkConnectable sink)
        {
            return sink.ConnectTo(this);
        }

        bool IFilterConnectable.AddSink(IFrameSinkable sink)
        {
            _sink = sink;
            return true;
        }

        bool IFilterConnectable.AddSink(IAVFramesSinkable sink)
        {
            return false;
        }

        bool IFilterConnectable.AddSink(IMultiFrameSinkable sink)
        {
            return false;
        }

        bool IFilterSinkConnectable.ConnectTo(IFilterConnectable source)
        {
            return source.AddSink((IFrameSinkable)this);
        }

        bool IFilterFindable.IsThisYou(string id)
        {
            return id.Equals(_name);
        }

        public IOverlaySet NewOverlaySet() { return new OverlaySet(); }
        public void DisplayOverlaySet(IOverlaySet overlay)
        {
            // A set that is not an OverlaySet, or null, becomes null here and so turns overlay
            // drawing off.
            CurrentOverlay = overlay as OverlaySet;
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }
    }

}
