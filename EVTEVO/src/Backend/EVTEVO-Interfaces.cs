/*
 * Playback backend contracts: IEvtevoBackendPlayer lists audio output device names and hands out a
 * control object bound to one file and one output device. That control object starts playback from
 * the beginning or from a position, stops it, moves the current position, adjusts channels,
 * volume, gain and rate, and reports end of media, errors and ticks through events.
 */
using System;
using System.Runtime.CompilerServices;

namespace EVTEVO.Backend
{
    public interface IEvtevoBackendPlayer : IDisposable
    {
        IEvtevoBackendPlayerControl Controller(string filename, string audioDevice);

        string[] GetListOfAudioOutputDevices();
    }

    public interface IEvtevoBackendPlayerControl : IDisposable
    {
        event EventHandler EndOfMedia;
        
        event EventHandler Error;
        
        event EventHandler Tick;
        
        long CurrentPosition { get; set; }

        void EnableAllChannels(bool pEnable);
        
        void EnableChannel(int pChannel, bool pEnable);
        
        void Volumn(int channel, int level);
        
        void PlayRate(int rate);
        
        void Gain(int channel, int gain);
        
        bool Start();
        
        bool Start(long position);
        
        bool Stop();
    }
}
