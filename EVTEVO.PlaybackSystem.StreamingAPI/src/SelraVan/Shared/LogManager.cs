/*
 * Holds the process-wide logger factory; every logger it hands out uses a single category, and it
 * falls back to a null logger when no factory is set.
 */
namespace SelraVan.Shared
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Logging.Abstractions;

    internal static class LogManager
    {
        public static ILoggerFactory LoggerFactory { get; set; }

        public static ILogger GetCurrentClassLogger()
        {
            return LoggerFactory?.CreateLogger("StreamingApi") ?? NullLogger.Instance;
        }
    }
}
