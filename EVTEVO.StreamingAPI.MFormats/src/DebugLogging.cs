/*
 * Holds three diagnostic helpers: per-user engine settings loaded from the registry, a
 * frame-timing counter for graph loops, and a dump of an object's statistics properties.
 * LocalRegistry fills its static properties when ReadRegistry runs and writes any missing value
 * back with its default, so the key is populated after the first run. DiagnosticFrameCountLogger
 * has to be started with Start. It then gets FrameComplete once per frame and Finished at the end,
 * and it raises SnapshotEvent every SnapshotCount frames and once more on finish.
 */
using System;
using System.Diagnostics;

using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using EVTEVO.StreamingAPI.Graph;
using MFORMATSLib;
using System.Text;


namespace EVTEVO.StreamingAPI.MFormats
{
    /// <summary>
    /// Per-user settings under HKCU\Software\EVTEVO\MediaEngine. The properties hold defaults
    /// until ReadRegistry runs.
    /// </summary>
    internal static class LocalRegistry
    {
        public const string keyOverrideEncoding = "OverrideEncoding";
        public const string keyUseHardware = "UseHardwareAcceleration";
        public const string keyIncludeDownmix = "IncludeDownmix";
        public const string keyLogCodecs = "LogCodecs";
        public const string keyLogFormats = "LogFormats";

        public const string keyTimedGraphLoop = "Diagnostics.TimedGraphLoop";

        public static bool OverrideEncoding { get; private set; } = false;
        public static bool UseHardwareAcceleration { get; private set; } = false;
        public static bool IncludeDownmix { get; private set; } = true;
        public static bool LogCodecs { get; private set; } = false;
        public static bool LogFormats { get; private set; } = false;

        public static int TimedGraphLoop { get; private set; } = -1;

        public static void ReadRegistry()
        {
            // Software is opened writable so the EVTEVO and MediaEngine subkeys can be created;
            // CreateSubKey also opens them when they already exist.
            var regkey = Microsoft.Win32.Registry.CurrentUser
                .OpenSubKey("Software", true)
                .CreateSubKey("EVTEVO")
                .CreateSubKey("MediaEngine");

            // Each read passes the current property value as the default, so a missing entry is
            // written back with the built-in default.
            UseHardwareAcceleration = GetRegistryBool(regkey, keyUseHardware, UseHardwareAcceleration);
            OverrideEncoding = GetRegistryBool(regkey, keyOverrideEncoding, OverrideEncoding);
            IncludeDownmix = GetRegistryBool(regkey, keyIncludeDownmix, IncludeDownmix);
            LogCodecs = GetRegistryBool(regkey, keyLogCodecs, LogCodecs);
            LogFormats = GetRegistryBool(regkey, keyLogFormats, LogFormats);

            TimedGraphLoop = GetRegistryInt(regkey, keyTimedGraphLoop, TimedGraphLoop);
        }

        public static string ToString()
        {
            return "MediaEngine registry settings:\n" +
                   $"\t{keyUseHardware}: {UseHardwareAcceleration}\n" +
                   $"\t{keyOverrideEncoding}:        {OverrideEncoding}\n" +
                   $"\t{keyIncludeDownmix}:          {IncludeDownmix}\n" +
                   $"\t{keyLogCodecs}:               {LogCodecs}\n" +
                   $"\t{keyLogFormats}:              {LogFormats}\n" +
                   $"\t{nameof(TimedGraphLoop)}:          {TimedGraphLoop}\n";
        }

        /// <summary>
        /// A missing value is stored as the default. RegistryKey.SetValue writes a bool as the
        /// string "True" or "False", which bool.TryParse reads back on the next run. A string that
        /// does not parse yields false whatever the default is. A non-string value, such as a
        /// DWORD, yields the default.
        /// </summary>
        private static bool GetRegistryBool(Microsoft.Win32.RegistryKey key, string name, bool flag)
        {
            var value = key.GetValue(name);
            if (value == null)
            {
                key.SetValue(name, flag);
                return flag;
            }

            if (value is string str)
            {
                var success = bool.TryParse(str, out bool result);
                return success ? result : false;
            }

            return flag;
        }

        /// <summary>
        /// Same scheme for integers, but the default is stored as its decimal string. An
        /// unparseable string falls back to the default, so "abc" with a default of -1 gives -1.
        /// </summary>
        private static int GetRegistryInt(Microsoft.Win32.RegistryKey key, string name, int defaultvalue)
        {
            var value = key.GetValue(name);
            if (value == null)
            {
                key.SetValue(name, defaultvalue.ToString());
                return defaultvalue;
            }

            if (value is string str)
            {
                var success = int.TryParse(str, out int result);
                return success ? result : defaultvalue;
            }

            return defaultvalue;
        }
    }

    /// <summary>
    /// Counts the frames of a timed loop and how often the gap between frames exceeded 100, 200,
    /// 400 or 800 ms.
    /// </summary>
    internal class DiagnosticFrameCountLogger
    {
        public DiagnosticFrameCountLogger(string name, int snapshot)
        {
            Name = name;
            SnapshotCount = snapshot;
        }

        private string Name { get; }

        public event EventHandler<DiagnosticsGraphLoopSnapshotEventArgs> SnapshotEvent;

        /// <summary>
        /// Takes effect at the next countdown reset, which happens after the next snapshot or on
        /// Start.
        /// </summary>
        public void SetSnapshotFrameCount(int count)
        {
            SnapshotCount = count;
        }

        public void Start()
        {
            // Start resets every counter and creates the stopwatch. FrameComplete and Finished use
            // Timer, so calling them before Start throws NullReferenceException.
            FrameCount = 0;
            LastFrameTime = 0;
            TimeExceeded100 = 0;
            TimeExceeded200 = 0;
            TimeExceeded400 = 0;
            TimeExceeded800 = 0;

            SnapshotCountdown = SnapshotCount;
            Timer = new Stopwatch();
            Timer.Start();
        }

        public void FrameComplete()
        {
            FrameCount += 1;

            // The gap is measured from the previous frame, or from Start for the first frame. The
            // thresholds are cumulative: a 450 ms gap increments the 400, 200 and 100 counters but
            // not the 800 one.
            var elapsed = Timer.ElapsedMilliseconds;
            var diff = elapsed - LastFrameTime;
            if (diff > 800) { TimeExceeded800 += 1; }
            if (diff > 400) { TimeExceeded400 += 1; }
            if (diff > 200) { TimeExceeded200 += 1; }
            if (diff > 100) { TimeExceeded100 += 1; }
            LastFrameTime = elapsed;

            // Fires every SnapshotCount frames, for example on frames 300, 600 and so on for a
            // count of 300. With a count of zero or less, the countdown starts below one and moves
            // away from zero, so only Finished raises a snapshot.
            if ((--SnapshotCountdown) == 0)
            {
                Snapshot(false);
            }
        }

        private void Snapshot(bool finished)
        {
            // The countdown restarts even when no handler is attached; in that case no arguments
            // are built.
            SnapshotCountdown = SnapshotCount;

            if (SnapshotEvent != null)
            {
                // Runtime is the stopwatch time of the last completed frame, not the time of this
                // call.
                var args = new SnapshotArgs
                {
                    Runtime = LastFrameTime,
                    FramesCompleted = FrameCount,
                    TimeExceeded100 = TimeExceeded100,
                    TimeExceeded200 = TimeExceeded200,
                    TimeExceeded400 = TimeExceeded400,
                    TimeExceeded800 = TimeExceeded800,
                    LoopComplete = finished,
                };
                SnapshotEvent(this, args);
            }
        }

        public void Finished()
        {
            // The stopwatch stops before the final snapshot, which is marked with LoopComplete set
            // to true.
            Timer.Stop();
            Snapshot(true);
        }

        public override string ToString()
        {
            // Missing compares the frame count expected at a fixed 30 fps with the frames actually
            // counted. For example, a last frame at 2,050 ms gives 61,500 / 1,000 = 61 by integer
            // division, and 58 counted frames report 3 missing.
            var estimated = FrameByTime(LastFrameTime);
            var delta = estimated - FrameCount;
            return $"Frame Counter Complete: {Name}\n" +
                   $"\tTime:              {LastFrameTime}\n" +
                   $"\tFrame count:       {FrameCount}\n" +
                   $"\tFrames by time:    {estimated}\n" +
                   $"\tMissing:           {delta}\n" +
                   $"\tTime exceeded 800: {TimeExceeded800}\n" +
                   $"\tTime exceeded 400: {TimeExceeded400}\n" +
                   $"\tTime exceeded 200: {TimeExceeded200}\n" +
                   $"\tTime exceeded 100: {TimeExceeded100}\n";
        }

        /// <summary>
        /// Exists only to give the event arguments a readable ToString.
        /// </summary>
        private class SnapshotArgs : DiagnosticsGraphLoopSnapshotEventArgs
        {
            public override string ToString()
            {
                return $"Graph loop snapshot:\n" +
                       $"\tRuntime:           {Runtime}\n" +
                       $"\tFrames completed:  {FramesCompleted}\n" +
                       $"\tTime exceeded 100: {TimeExceeded100}\n" +
                       $"\tTime exceeded 200: {TimeExceeded200}\n" +
                       $"\tTime exceeded 400: {TimeExceeded400}\n" +
                       $"\tTime exceeded 800: {TimeExceeded800}\n";
            }
        }

        /// <summary>
        /// The snapshot period in frames; SnapshotCountdown counts down from it.
        /// </summary>
        private int SnapshotCount;

        private Stopwatch Timer;
        private int FrameCount;
        /// <summary>
        /// Milliseconds since Start at the most recent FrameComplete.
        /// </summary>
        private long LastFrameTime;
        private int TimeExceeded800;
        private int TimeExceeded400;
        private int TimeExceeded200;
        private int TimeExceeded100;

        private int SnapshotCountdown;

        /// <summary>
        /// Multiplying before dividing means the integer division truncates only once, and the long
        /// operand keeps 30 times the time from overflowing int on long runs.
        /// </summary>
        private long FrameByTime(long time)
        {
            // ms / 1000.0 = seconds
            // 30 fps * seconds = frames
            return 30 * time / 1000;
        }
    }

    internal static class DiagnosticStatsDumper
    {
        // This is a function we can use later for doing diagnostic dumps.
        public static string DumpStats(IMFProps props, string name)
        {
            var str = new StringBuilder($"Diagnostic stats for: {name}\n");
            // Reads the number of "stat" properties, then fetches each one by index and appends
            // its name and value on a tab-indented line.
            props.PropsGetCount("stat", out int count);
            for (var i = 0; i < count; ++i)
            {
                props.PropsGetByIndex("stat", i, out string statName, out string statValue, out int statNode);
                str.AppendLine($"\t{statName}: {statValue}");
            }

            return str.ToString();
        }
    }
}
