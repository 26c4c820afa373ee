/*
 * Mixer system contract that exposes an audio source name, the mixer and connection events, along
 * with the microphone pickup patterns a mixer can report or set.
 */
using System;

namespace EVTEVO.Mixer
{
    public enum PickupPattern
    {
        BiDirectional,
        HyperCardioid,
        SuperCardioid,
        Cardioid,
        SubCardiod,
        OmniDirectional
    }

    public interface IEvtevoMixerSystem
    {
        string AudioSource { get; set; }
        IEvtevoCanMix Mixer { get; }

        event EventHandler MixerConnectionLost;
        event EventHandler MixerConnectionRestored;
    }
}
