using System;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats.Core
{
    internal partial class CoreMFormatsPreviewD3d
    {
        /// <summary>
        /// Listens to the preview's events and returns the action that stops listening.
        /// </summary>
        private Action Register(MFPreviewClass preview)
        {
            preview.OnEventSafe += Preview_OnEventSafe;
            return () => preview.OnEventSafe -= Preview_OnEventSafe;
        }
    }
}
