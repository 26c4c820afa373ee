/*
 * Exceptions for recording setup. The device-not-found errors carry the list of available device
 * names, and the invalid-configuration error carries a description.
 */
using System;

namespace EVTEVO.Recording
{
    public class EvtevoDeviceNotFoundException : Exception
    {
        public string[] AvailableDevices { get; }
        public EvtevoDeviceNotFoundException(string description, string[] availableDevices) 
            : base(description) 
        { 
            // The array is stored as given; it is not copied or checked for null.
            AvailableDevices = availableDevices;
        }
    }

    public class EvtevoAudioDeviceNotFoundException : EvtevoDeviceNotFoundException
    {
        /// <summary>
        /// The message is the prefix plus the name: for example, "Mic" gives "Audio device not
        /// found: Mic", and a null name leaves just the prefix.
        /// </summary>
        public EvtevoAudioDeviceNotFoundException(string deviceName, string[] availableDevices) 
            : base("Audio device not found: " + deviceName, availableDevices)
        { 
        }
    }

    public class EvtevoVideoDeviceNotFoundException : EvtevoDeviceNotFoundException
    {
        public EvtevoVideoDeviceNotFoundException(string deviceName, string[] availableDevices) 
            : base("Video device not found: " + deviceName, availableDevices) { }
    }


    public class EvtevoInvalidRecordingConfiguration : Exception
    {
        public EvtevoInvalidRecordingConfiguration(string description) : base(description) { }
    }
}
