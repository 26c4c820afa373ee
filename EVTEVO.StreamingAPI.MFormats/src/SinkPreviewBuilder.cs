/*
 * Builds the two preview sinks. BuildWpf wraps one CoreMFormatsPreview and passes its methods to
 * SinkPreviewWpf as callbacks. BuildHandle configures an MFPreviewClass through property strings
 * and passes SinkPreviewHandle lambdas that capture it. In both cases every callback shares the
 * single preview object created here, so disposing the sink disposes or closes that object.
 */
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    internal class SinkPreviewBuilder
    {
        public static SinkPreviewWpf BuildWpf(
            string name,
            bool enableAudio,
            string audioDevice,
            bool isMaster)
        {
            var preview = new CoreMFormatsPreview(name, isMaster);
            // With audio disabled, no audio device is set here; it can still be set later through
            // fnSetAudioDevice.
            if (enableAudio)
            {
                preview.SetAudioDevice(audioDevice);
            }

            return new SinkPreviewWpf(
                new SinkPreviewWpfParameters
                {
                    name = name,
                    fnOpen = preview.OpenSink,
                    fnClose = preview.CloseSink,
                    fnSetAudioDevice = preview.SetAudioDevice,
                    fnSetVolume = preview.SetVolume,
                    fnSetChannelVolume = preview.SetVolume,
                    fnSetStereo = preview.SetStereo,
                    fnSetBalance = preview.SetBalance,
                    fnSetWpfPreview = preview.SetWpfPreview,
                    fnSetHandlePreview = preview.SetHandlePreview,
                    fnDispose = preview.Dispose,
                });
        }
        public static SinkPreviewHandle BuildHandle(
            string name,
            bool enableAudio,
            string audioDevice,
            bool isMaster)
        {
            var preview = new MFPreviewClass();
            preview.PropsSet("preview.external_process", "true");
            preview.PropsSet("preview.downscale", "0");
            preview.PropsSet("preview.type", "dx11");
            preview.PropsSet("audio_renderer", audioDevice);
            // The third argument starts at 0. fnEnableVideo changes it to 1 when it receives a
            // nonzero handle and back to 0 for a zero handle.
            preview.PreviewEnable("", enableAudio ? 1 : 0, 0);

            return new SinkPreviewHandle(
                new SinkPreviewHandleParameters
                {
                    name = name,
                    fnEnableVideo = (handle) =>
                    {
                        preview.PreviewEnable("", enableAudio ? 1 : 0, handle == 0 ? 0 : 1);
                        // A zero handle only updates the enable flags and attaches no window.
                        if (handle != 0)
                        {
                            preview.PreviewWindowSet("", handle);
                        }
                    },
                    fnSetVolume = (x) => preview.PreviewAudioVolumeSet("", -1, Util.VolumeToDb(x)),
                    fnSetAspectRatio = (flag) => preview.PropsSet("maintain_ar", flag.ToString()),
                    fnSendFrame = (frame) => preview.ReceiverFramePut(frame, isMaster ? -1 : 0, ""),
                    fnDispose = () => preview.MFClose(),
                });
        }
    }
}
