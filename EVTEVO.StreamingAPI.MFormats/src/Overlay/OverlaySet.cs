/*
 * Holds the fixed date, time and tally overlays plus any number of text overlays, and draws them
 * all onto a frame in that order. Each overlay skips itself when disabled.
 */
using System.Collections.Generic;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats.Overlay 
{
    internal class OverlaySet : IOverlaySet
    {
        private OverlayDate _overlayDate = new OverlayDate();
        private OverlayTime _overlayTime = new OverlayTime();
        private OverlayTallies _overlayTallies = new OverlayTallies();
        private List<IFrameOverlay> _overlays = new List<IFrameOverlay>();

        IOverlayPredefined IOverlaySet.Date => _overlayDate;

        IOverlayPredefined IOverlaySet.Time => _overlayTime;

        IOverlayTallies IOverlaySet.Tallies => _overlayTallies;

        /// <summary>
        /// Text overlays stay in the set for its lifetime; nothing removes them.
        /// </summary>
        IOverlayText IOverlaySet.CreateText()
        {
            var item = new OverlayText();
            _overlays.Add(item);
            return item;
        }

        public bool IsOverlayEnabled
        {
            // The negated TrueForAll is true when any text overlay is enabled; an empty list
            // counts as none enabled.
            get => _overlayDate.Enabled || _overlayTime.Enabled || _overlayTallies.Enabled 
                   || !_overlays.TrueForAll(o => !o.Enabled);
        }

        public void OverlayFrame(ICoreFrame frame)
        {
            _overlayDate.OverlayFrame(frame);
            _overlayTime.OverlayFrame(frame);
            _overlayTallies.OverlayFrame(frame);
            _overlays.ForEach(o => o.OverlayFrame(frame));
        }
    }
}
