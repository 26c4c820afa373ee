/*
 * Gives playback code typed access to the filters of one built graph. Each capability is found by
 * filter name through FindFilter, cast to its interface and cached in a field. Every operation
 * goes through a null-conditional call, so a filter that is missing or lacks the interface turns
 * the call into a no-op instead of an error. The Async variants run the same call on the thread
 * pool via Task.Run. Events are forwarded to the filter's own event, so subscribers attach
 * directly to the filter.
 */
using System;
using System.Threading.Tasks;
using EVTEVO.StreamingAPI.Graph;
using SelraVan.Shared;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  /// <summary>
  /// One instance wraps one IGraphControls, and the cached interfaces are never cleared, so each
  /// graph needs its own facade; PlaybackGraphFactory creates one per built graph.
  /// </summary>
  internal class PlaybackGraphFacade : GraphFacadeBase
  {
    private IAudioLevels _eventsAudioLevels;
    private ISourcePosition _sourcePosition;
    private IMutable _controlMute;
    private IVolumeControllable _controlVolume;
    private IChannelVolume _controlChannelVolume;
    private IPreviewWpf _filterWpfPreview;
    private IPreviewHandle _filterHandlePreview;
    private IAudioOutputDevice _audioOutputDevice;
    private IPlaybackRate _playbackRate;
    private IMarkinMarkout _markinMarkout;
    
    private const string FILTER_FILE_READER = "PlayerFileReader";
    private const string FILTER_PREVIEW = "PlayerPreview";
    private const string FILTER_MONITOR = "MonitorPreview";
    /// <summary>
    /// Several roles share one filter name: mute, tick and audio levels alias the file reader,
    /// while volume, channel volume and output device alias the preview filter. Changing a filter
    /// name therefore moves every role that aliases it.
    /// </summary>
    private const string FILTER_AUDIO_MUTE = FILTER_FILE_READER;
    private const string FILTER_AUDIO_VOLUME = FILTER_PREVIEW;
    private const string FILTER_TICK_PROVIDER = FILTER_FILE_READER;
    private const string FILTER_CHANNEL_VOLUME = FILTER_PREVIEW;
    private const string FILTER_AUDIO_LEVELS = FILTER_FILE_READER;
    private const string FILTER_AUDIO_OUTPUT = FILTER_PREVIEW;
    private const string FILTER_PLAYBACK_RATE = "SpeedControl";

    public static PlaybackGraphFacade Create(IGraphControls controls)
    => new PlaybackGraphFacade(controls);

    public PlaybackGraphFacade(IGraphControls graphControls) : base(graphControls) { }

    public Task SetPositionAsync(double position)
    => Task.Run(() => CurrentPosition = position);

    /// <summary>
    /// Reads and writes go straight to the file reader's ISourcePosition. With no such filter the
    /// getter reports 0.0 and the setter does nothing, so seeking to 12.5 on a graph without the
    /// reader still reads back 0.0.
    /// </summary>
    public double CurrentPosition
    {
      get => SourcePosition?.CurrentPosition ?? 0.0;
      set { if (SourcePosition != null) SourcePosition.CurrentPosition = value; }
    }
    /// <summary>
    /// Unlike the cached properties, the filter is looked up again on every add and remove. If it
    /// is absent or not an ITickProvider the handler is dropped without notice, and a later remove
    /// only detaches it if the same filter is still found.
    /// </summary>
    public event EventHandler Tick
    {
      add { if (TickProviderObject is ITickProvider provider) provider.Tick += value; }
      remove { if (TickProviderObject is ITickProvider provider) provider.Tick -= value; }
    }

    public IEndOfMediaEvent EndOfMediaEvent => FileReaderObject as IEndOfMediaEvent;

    public event EventHandler EndOfMedia
    {
      add { if (FileReaderObject is IEndOfMediaEvent endOfMedia) endOfMedia.EndOfMedia += value; }
      remove { if (FileReaderObject is IEndOfMediaEvent endOfMedia) endOfMedia.EndOfMedia -= value; }
    }

    /// <summary>
    /// Goes through the cached EventsAudioLevels, so after the first successful lookup add and
    /// remove reach the same filter instance.
    /// </summary>
    public event EventHandler<AudioLevelsEventArgs> AudioLevels
    {
      add { if (EventsAudioLevels != null) EventsAudioLevels.AudioLevels += value; }
      remove { if (EventsAudioLevels != null) EventsAudioLevels.AudioLevels -= value; }
    }

    public void SetPlaybackRate(double rate)
    => PlaybackRate?.SetPlaybackRate(rate);

    public void SetupPreview(Action<IntPtr> setBackBuffer, Action invalidateVideoImage)
    => FilterWpfPreview?.Set(setBackBuffer, invalidateVideoImage);

    public void SetupPreview(IntPtr handle)
    => FilterHandlePreview?.Set(handle);

    public Task SetupPreviewAsync(Action<IntPtr> setBackBuffer, Action invalidateVideoImage)
    => Task.Run(() => FilterWpfPreview?.Set(setBackBuffer, invalidateVideoImage));

    public void MuteChannel(int channel, bool bMute) => ControlMute?.MuteChannel(channel, bMute);

    public Task MuteChannelAsync(int channel, bool bMute)
    => Task.Run(() => ControlMute?.MuteChannel(channel, bMute));

    public void SetVolume(int volume) => ControlVolume?.SetVolume(volume);

    public Task SetVolumeAsync(int volume)
    => Task.Run(() => ControlVolume?.SetVolume(volume));

    public void SetVolume(int channel, int volume) => ControlChannelVolume?.ChannelVolume(channel, volume);

    public Task SetVolumeAsync(int channel, int volume)
    => Task.Run(() => ControlChannelVolume?.ChannelVolume(channel, volume));
    
    /// <summary>
    /// The returned task completes once the call on the thread pool returns; without an output
    /// filter it completes having done nothing.
    /// </summary>
    public Task SetAudioOutputDevice(string deviceName)
    => Task.Run(() => AudioOutput?.SetOutputAudioDevice(deviceName));

    public Task SetAudioOutputStereo(bool isStereo)
    => Task.Run(() => AudioOutput?.SetStereo(isStereo));

    public Task SetAudioOutputBalance(double balance)
    => Task.Run(() => AudioOutput?.SetBalance(balance));

    public void SetMarkinMarkout(double markin, double markout)
    => MarkinMarkout?.Set(markin, markout);

    public void ResetMarkinMarkout()
    => MarkinMarkout?.Reset();

    /// <summary>
    /// Looks the file reader up directly rather than through the cached MarkinMarkout, but both
    /// resolve to the same filter name.
    /// </summary>
    public event EventHandler MarkoutSignaled
    {
      add { if (FileReaderObject is IMarkinMarkout markinMarkout) markinMarkout.MarkoutSignaled += value; }
      remove { if (FileReaderObject is IMarkinMarkout markinMarkout) markinMarkout.MarkoutSignaled -= value; }
    }


    //--- Properties as convenience ----------------------------------------------

    private IAudioLevels EventsAudioLevels
    => _eventsAudioLevels ?? (_eventsAudioLevels = AudioLevelsObject as IAudioLevels);
    /// <summary>
    /// Each cached property leaves a null result uncached, so a failed cast is retried through
    /// FindFilter on the next access, while a found interface is kept for the facade's lifetime.
    /// </summary>
    private ISourcePosition SourcePosition
    => _sourcePosition ?? (_sourcePosition = FileReaderObject as ISourcePosition);
    
    private IMutable ControlMute
    => _controlMute ?? (_controlMute = AudioMuteObject as IMutable);

    private IVolumeControllable ControlVolume
    => _controlVolume ?? (_controlVolume = AudioVolumeObject as IVolumeControllable);
    
    private IChannelVolume ControlChannelVolume
    => _controlChannelVolume ?? (_controlChannelVolume = AudioChannelVolumeObject as IChannelVolume);
    
    private IPreviewWpf FilterWpfPreview
    => _filterWpfPreview ?? (_filterWpfPreview = PreviewObject as IPreviewWpf);
    
    private IPreviewHandle FilterHandlePreview
    => _filterHandlePreview ?? (_filterHandlePreview = PreviewObject as IPreviewHandle);

    private IAudioOutputDevice AudioOutput
    => _audioOutputDevice ?? (_audioOutputDevice = AudioOutputObject as IAudioOutputDevice);

    private IPlaybackRate PlaybackRate
    => _playbackRate ?? (_playbackRate = PlaybackRateObject as IPlaybackRate);
    
    private IMarkinMarkout MarkinMarkout
    => _markinMarkout ?? (_markinMarkout = MarkinMarkoutObject as IMarkinMarkout);


    //--- Just names, so could use a constant ----------------
    private object TickProviderObject => FindFilter(FILTER_TICK_PROVIDER);
    
    /// <summary>
    /// Each of these Object properties does a fresh FindFilter lookup by name; only the typed
    /// properties above cache their results.
    /// </summary>
    private object FileReaderObject => FindFilter(FILTER_FILE_READER);

    private object PreviewObject => FindFilter(FILTER_PREVIEW);

    private object MonitorObject => FindFilter(FILTER_MONITOR);
    
    private object AudioMuteObject => FindFilter(FILTER_AUDIO_MUTE);
    
    private object AudioVolumeObject => FindFilter(FILTER_AUDIO_VOLUME);
    
    private object AudioChannelVolumeObject => FindFilter(FILTER_CHANNEL_VOLUME);
    
    private object AudioLevelsObject => FindFilter(FILTER_AUDIO_LEVELS);

    private object AudioOutputObject => FindFilter(FILTER_AUDIO_OUTPUT);

    private object PlaybackRateObject => FindFilter(FILTER_PLAYBACK_RATE);
    
    private object MarkinMarkoutObject => FindFilter(FILTER_FILE_READER);

  }
}
