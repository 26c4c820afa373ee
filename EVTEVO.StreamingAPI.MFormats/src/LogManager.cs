/*
 * Holds one process-wide logger factory. Each logger request returns a logger under the fixed
 * category "MediaEngine", or a no-op logger when no factory has been set.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  using Microsoft.Extensions.Logging;
  using Microsoft.Extensions.Logging.Abstractions;

  internal static class LogManager
  {
    private static ILoggerFactory _loggerFactory;

    public static void SetLoggerFactory(ILoggerFactory loggerFactory)
    {
      _loggerFactory = loggerFactory;
    }

    public static ILogger GetCurrentClassLogger()
    {
      return _loggerFactory?.CreateLogger("MediaEngine") ?? NullLogger.Instance;
    }
  }
}
