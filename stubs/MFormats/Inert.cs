// Stand-in for the MFormats SDK's WebRTC object (MWebRTCClass) and sink (MFSinkClass, virtual camera):
// inert. Frames put to them are dropped; a WebRTC receiver yields empty frames at 30 per second.
using System.Threading;

namespace MFORMATSLib
{
    public class MWebRTCClass : MFPropsBase, IMFSource, IMFReceiver
    {
        public void Login(string bsServer, string bsPeerName, out string pbsPeerID) => pbsPeerID = "";

        public void ConnectToPeer(string bsPeerID)
        {
        }

        public void Logout()
        {
        }

        public void SourceFrameGet(long maxWait, out MFFrame ppFrame, string bsHints)
        {
            Thread.Sleep(33);
            ppFrame = new MFFrame(new M_VID_PROPS());
        }

        public void SourceFrameConvertedGet(ref M_AV_PROPS pAVProps, long maxWait, out MFFrame ppFrame, string bsHints)
            => SourceFrameGet(maxWait, out ppFrame, bsHints);

        public void SourceFrameGetByTime(double dblTime, long maxWait, out MFFrame ppFrame, string bsHints)
            => SourceFrameGet(maxWait, out ppFrame, bsHints);

        public void SourceAVPropsGet(ref M_AV_PROPS pAVProps)
        {
        }

        public void ReceiverFramePut(MFFrame pFrame, long maxWait, string bsHints)
        {
        }
    }

    public class MFSinkClass : IMFReceiver
    {
        public void SinkInit(string bsSinkName, string bsVirtualName, string bsHints)
        {
        }

        public void SinkClose()
        {
        }

        public void ReceiverFramePut(MFFrame pFrame, long maxWait, string bsHints)
        {
        }
    }
}
