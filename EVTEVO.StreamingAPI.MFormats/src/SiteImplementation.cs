/*
 * Device-selection contracts for live capture. The video side picks a device and lists device
 * names and their properties. The audio side picks a device, lists names, reports audio
 * properties, and can set video to none.
 */
using System.Collections.Generic;
using EVTEVO.StreamingAPI.Graph;
using EVTEVO.StreamingAPI.MFormats.Core;
using MFORMATSLib;

namespace EVTEVO.StreamingAPI.MFormats
{
    #region Live Video
    internal interface IJWrapLiveVideo
    {
        void SetVideoDevice(string name);
        List<string> GetSourceVideoDeviceNamesList();
        List<ISourceVideoProperties> GetSourceVideoPropertiesList();
    }

    #endregion
    #region Live Audio
    internal interface IJWrapLiveAudio
    {
        void SetVideoToNone();
        void SetAudioDevice(string name);
        List<string> GetSourceAudioDeviceNamesList();
        M_AUD_PROPS GetAudioProperties();
    }
    #endregion
}
