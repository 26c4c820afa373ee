using EVTEVO.Playback;
using EVTEVO.StreamingAPI.Graph;
using SelraVan.Shared;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
  /// <summary>
  /// The PlaybackConfiguration class obtains the list of audio output devices attached
  /// to the system.  This information is needed to configure the graph and external players
  /// can display the names of the devices for user operated configuration.
  /// </summary>
  internal class PlaybackConfiguration : IEvtevoPlaybackConfiguration
  {
    /// <summary>
    /// Device names are fetched once in the background. Callers wait on the completion source
    /// rather than reading the list directly.
    /// </summary>
    private static ILogger Log { get; } = LogManager.GetCurrentClassLogger();
    private readonly IRecordingEngine _engine;
    private readonly TaskCompletionSource<IEnumerable<string>> _configTcs = new TaskCompletionSource<IEnumerable<string>>();
    private List<string> _audioSinks = new System.Collections.Generic.List<string>();

    public PlaybackConfiguration(IRecordingEngine engine)
    {
      _engine = engine;
      Task.Run(() =>
      {
        // Falls back to the empty list when the engine cannot list sink devices.
        try
        {
          _audioSinks = ((_engine as IConfigureSinkAudioDevices)?.GetSinkAudioDeviceNames() ?? _audioSinks);
        }
        catch (System.Exception ex)
        {
          Log.LogError(ex, "Listing audio sink devices failed");
        }
        _configTcs.TrySetResult(_audioSinks);
        _audioSinks.ForEach(x => Log.LogInformation("Audio sink: " + x));
      });
    }
    public string AudioOutput { get; set; }

    /// <summary>
    /// Blocks until enumeration finishes, so a call on the UI thread stalls it for that time.
    /// </summary>
    public string[] GetAudioDevices() => (_configTcs.Task.GetAwaiter().GetResult().ToArray());
    
    public Task<IEnumerable<string>> GetAudioDevicesAsync()
    => _configTcs.Task;

  }
}
