/*
 * A frame source whose lifecycle calls do nothing and whose GetFrame always returns null,
 * identified by the fixed name FrameSourceNull.
 */
using EVTEVO.StreamingAPI.MFormats.Core;

namespace EVTEVO.StreamingAPI.MFormats
{
    class FrameSourceNull : IFrameSource
    {
        public FrameSourceNull()
        {
        }

        public string Name { get { return "FrameSourceNull"; } }

        public void Setup()
        {
        }

        public void Start()
        {
        }

        public ICoreFrame GetFrame()
        {
            return null;
        }

        public void Stop()
        {
        }

        public void Teardown()
        {
        }
    }
}
