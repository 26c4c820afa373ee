/*
 * Presents a session of several media files as one player. A session-wide marker is mapped through
 * PlayerSession to a file and seconds within it, and a new underlying file player is built
 * whenever the file changes. Public control calls go to the current internal state object, which
 * may call back into the Ready* methods. Events from the underlying player are re-raised from this
 * object, and the end of one file loads the next on the UI dispatcher. Mute, volume, playback
 * rate, renderer and channel settings are kept here and reapplied to each new player.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using EVTEVO.Controls;
using EVTEVO.Playback;
using EVTEVO.PlaybackSystem.StreamingAPI.NotImplemented;

using process = SelraVan.Shared.LogManager;

using EVTEVO.Recording;
using EVTEVO.UniViewer;
using System.Windows.Threading;

namespace EVTEVO.PlaybackSystem.StreamingAPI
{
    using EVTEVO.StreamingAPI.Graph;

    using SelraVan.Shared;

    internal class UniViewerSessionPlayer : IUniViewerPlayerSessionAPI, IDisposable
    {
        #region Private' Properties
        /// <summary>
        /// Used as the markout when trimming the first of several files. The real markout lies in a
        /// later file, so it must not cut the first file.
        /// </summary>
        private const double VeryLargeMarker = 3.16224E+7;

        static private ILogger Log { get; } = process.GetCurrentClassLogger();

        private IReadOnlyList<UniViewerAudioChannelControls> _audioChannels;

        /// <summary>
        /// Last task returned by the state's end-of-media handling. A null result from the state
        /// leaves the previous task in place.
        /// </summary>
        private Task _taskEndOfMedia = Task.CompletedTask;
        private bool _isDisposed;
        private double _playbackrate = 1.0;

        /// <summary>
        /// Guards every read and write of _internalState made through the InternalState property.
        /// </summary>
        private readonly object _stateLockObj = new object();
        private UniViewerSessionPlayerStateBase _internalState = UniViewerSessionPlayerStateReady.Instance;
        private IReadOnlyList<IEvtevoUniViewerSessionMedia> _sessionMedia;
        /// <summary>
        /// Cached mute and volume. InitializePlayer reapplies them to every newly built player, so
        /// they survive file switches. Volume defaults to 100.
        /// </summary>
        private bool _bMute;
        private int _nVolume = 100;

        /// <summary>
        /// Session marker last computed by ReadyMarker, or last set by ReadyDragAsync when not
        /// playing. The base state's GetMarker returns this value.
        /// </summary>
        public double LastMarker;

        /// <summary>
        /// Takes the source file, the destination file, and start and end seconds within the
        /// source. A false result makes SaveSegmentAsync throw.
        /// </summary>
        private Func<string, string, double, double, Task<bool>> FnSaveSegment { get; }
        #endregion

        #region Public methods
        /// <summary>
        /// Session picks the files that cover markin to markout. They are written into folder, and
        /// the destination paths are returned in session order.
        /// </summary>
        public Task<string[]> SaveSessionSegmentAsync(string folder, double markin, double markout)
        {
            var filelist = Session.BuildFileListForSegment(markin, markout);

            return TransformSegmentFilelist(filelist, folder, markin, markout);
        }

        /// <summary>
        /// Files are handled one after another. An empty list gives an empty array, and a single
        /// file is trimmed from markin to markout. With files A, B and C, A is trimmed from markin
        /// onward using VeryLargeMarker as its end, B is copied whole, and C is trimmed from second
        /// 0 to markout. If any save fails, the IOException ends the whole call.
        /// </summary>
        private async Task<string[]> TransformSegmentFilelist(string[] segmentFilelist, string folder, double markin, double markout)
        {
            var filelist = new List<string>();
            if (segmentFilelist.Length == 1)
            {
                var dst = await TransformFirstFile(segmentFilelist[0], folder, markin, markout).ConfigureAwait(false);
                filelist.Add(dst);
            }
            else if (segmentFilelist.Length > 1)
            {
                var dst = await TransformFirstFile(segmentFilelist[0], folder, markin, VeryLargeMarker).ConfigureAwait(false);
                filelist.Add(dst);
                var idx = 1;
                // Stops one short of the end, so idx points at the last file after the loop. With
                // exactly two files the loop body never runs and idx stays 1.
                while (idx < segmentFilelist.Length - 1)
                {
                    var startTime = Session.MediaFromFilename(segmentFilelist[idx]).StartTime;
                    dst = await CopyFileToFolder(segmentFilelist[idx], folder, startTime).ConfigureAwait(false);
                    filelist.Add(dst);
                    idx++;
                }

                var dt = Session.MediaFromFilename(segmentFilelist[idx]).StartTime;
                dst = await TransformLastFile(segmentFilelist[idx], folder, dt, markout).ConfigureAwait(false);
                filelist.Add(dst);
            }
            return filelist.ToArray();
        }

        /// <summary>
        /// Invariant culture keeps the file name independent of the machine's locale.
        /// </summary>
        private static string FilenameFrom(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd_HH.mm.ss.fff", CultureInfo.InvariantCulture);
        }
        private static string FilenameFrom(string src, string folder, DateTime dt)
        {
            return Path.Combine(folder, FilenameFrom(dt) + Path.GetExtension(src));
        }

        /// <summary>
        /// Names the first file from the time at markin: the start time of the media holding
        /// markin, plus the seconds into that media. For example, markin 12.5 seconds into a file
        /// gives that file's start time plus 12.5 seconds.
        /// </summary>
        private string FilenameFrom(double markin, string sourceFilename, string destinationFolder)
        {
            var media = Session.MediaFromMarker(markin);
            var seconds = Session.MediaSecondsFromMarker(markin);
            var tail = FilenameFrom(media.StartTime.AddSeconds(seconds));
            return Path.Combine(destinationFolder, tail + Path.GetExtension(sourceFilename));
        }

        /// <summary>
        /// Both markers are turned into seconds within media by Session. When the segment spans
        /// several files, markout is VeryLargeMarker here, not the user's markout.
        /// </summary>
        private async Task<string> TransformFirstFile(string src, string folder, double markin, double markout)
        {
            var start = Session.MediaSecondsFromMarker(markin);
            var end = Session.MediaSecondsFromMarker(markout);
            var dstFname = this.FilenameFrom(markin, src, folder);
            await SaveSegmentAsync(src, dstFname, start, end).ConfigureAwait(false);
            return dstFname;
        }
        /// <summary>
        /// Trimmed from the start of the file, second 0, up to markout's seconds. The name comes
        /// from the file's own start time, since markin lies in an earlier file.
        /// </summary>
        private async Task<string> TransformLastFile(string src, string folder, DateTime startTime, double markout)
        {
            var dstFname = FilenameFrom(src, folder, startTime);
            var seconds = Session.MediaSecondsFromMarker(markout);
            await SaveSegmentAsync(src, dstFname, 0.0, seconds).ConfigureAwait(false);
            return dstFname;
        }

        /// <summary>
        /// Throws when the save function reports failure, so a destination name is only returned
        /// for a file that was written.
        /// </summary>
        private async Task SaveSegmentAsync(string src, string dstFname, double start, double end)
        {
            if (!await FnSaveSegment(src, dstFname, start, end).ConfigureAwait(false))
            {
                throw new IOException($"Failed to save segment to {dstFname}");
            }
        }

        /// <summary>
        /// Middle files are copied byte for byte, named after their media start time.
        /// </summary>
        private static async Task<string> CopyFileToFolder(string src, string folder, DateTime startTime)
        {
            var dst = FilenameFrom(src, folder, startTime);
            await CopyFileAsync(src, dst).ConfigureAwait(false);
            return dst;
        }
        private static async Task CopyFileAsync(string src, string dst)
        {
            Log.LogInformation($"Copying file:\n\tCopy from: {src}\n\tCopy to:   {dst}");
            using (FileStream SourceReader = File.OpenRead(src))
            {
                // File.Create overwrites a destination that already exists.
                using (FileStream DestinationWriter = File.Create(dst))
                {
                    await CopyFilesAsync(SourceReader, DestinationWriter).ConfigureAwait(false);
                }
            }
        }

        private static async Task CopyFilesAsync(FileStream Source, FileStream Destination)
        {
            // 64 KiB buffer. ReadAsync returns 0 only at end of stream. Only numRead bytes are
            // written, because the last read may fill just part of the buffer.
            var buffer = new byte[0x10000];
            int numRead;
            while ((numRead = await Source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) != 0)
            {
                await Destination.WriteAsync(buffer, 0, numRead).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Mirrors the underlying player's state through OnPlayerStateChanged, and is set to Ready
        /// by the constructor.
        /// </summary>
        public PlayerState State { get; private set; }

        public event EventHandler<PlayerStateChangedEventArgs> PlayerStateChanged;


        #endregion

        #region INotImplemented
        /// <summary>
        /// Raised by ReadyPlayerEnded only when the session has no further media, not at the end of
        /// each file.
        /// </summary>
        public event EventHandler Ended;
        #endregion

        #region IEvtevoUniViewerPlayer Members

        public event EventHandler<PlayerErrorEventArgs> Error;
        public event EventHandler Tick;

        /// <summary>
        /// Each public control method forwards to the current state, which decides whether to act.
        /// The base state completes without doing anything.
        /// </summary>
        public Task StartAsync()
        {
            return InternalState.StartAsync(this);
        }

        public Task StopAsync()
        {
            return InternalState.StopAsync(this);
        }

        public Task PauseAsync()
        {
            return InternalState.PauseAsync(this);
        }

        public Task ResumeAsync()
        {
            return InternalState.ResumeAsync(this);
        }

        public Task SkipAsync(SkipDirection direction, double skip)
        {
            return InternalState.Skip(this, direction, skip);
        }

        public double Marker
        {
            get { return InternalState.GetMarker(this); }
        }

        #endregion
        #region IEvtevoUniViewerMultiMediaPlayer Members

        public Task StartAsync(double position)
        {
            return InternalState.Start(this, position);
        }

        public Task DragAsync(double position)
        {
            return InternalState.Drag(this, position);
        }
        #endregion

        #region IEvtevoPlayerGlobalControls Members

        private Func<int, bool, Task> FnMute { get; }
        private Func<int, int, Task> FnVolume { get; }

        /// <summary>
        /// Built on first read, one control per session audio channel, bound to the player current
        /// at that moment. The list is kept across player rebuilds, and InitializeAudioChannels
        /// rebinds each entry.
        /// </summary>
        public IReadOnlyList<IEvtevoAudioChannelControls> AudioChannels
        {
            get
            {
                if (_audioChannels == null)
                {
                    var nChannels = Session.EvtevoSession.AudioChannels.Length;
                    var channels = new List<UniViewerAudioChannelControls>(nChannels);
                    for (var i = 0; i < nChannels; i++)
                    {
                        var audioChannel = new UniViewerAudioChannelControls(Player, i);
                        channels.Add(audioChannel);
                    }
                    _audioChannels = channels;
                }
                return _audioChannels;
            }
        }

        /// <summary>
        /// If the channels were never read, no per-channel setting exists to reapply.
        /// </summary>
        private void InitializeAudioChannels()
        {
            if (_audioChannels == null)
            {
                return;
            }
            foreach (var channel in _audioChannels)
            {
                channel.InitializeChannel(Player);
            }
        }

        #endregion

        #region IUniViewerPlayerSessionAPI members

        private Func<string, ReadOnlyDictionary<string, string>> MediaService { get; }

        private PlayerSession Session { get; }

        private IPlaybackStateMachine StateMachine { get; }
        private Func<string, PlaybackGraphFacade> FnCreateGraph { get; }
        private IDisposable CanDispose { get; }
        private IUniViewerPlayerAPI Player { get; set; }
        private Action UnregisterFromPlayer { get; set; }
        private Dispatcher UiDispatcher { get; }
        /// <summary>
        /// Selects the media at marker 0 and builds its file player, so a usable player exists
        /// before any control call.
        /// </summary>
        public UniViewerSessionPlayer(PlayerSession session, IPlaybackStateMachine statemachine, 
            Func<string, PlaybackGraphFacade> fnCreateGraph, Func<string, ReadOnlyDictionary<string, string>> mediaservice,
            Func<string, string, double, double, Task<bool>> fnSaveSegment,
            IDisposable candispose)
        {
            MediaService = mediaservice;
            Session = session;
            StateMachine = statemachine;
            FnCreateGraph = fnCreateGraph;
            FnSaveSegment = fnSaveSegment;
            // A null disposer is replaced, so Dispose can call it without a check.
            CanDispose = candispose ?? new EvtevoDisposable();

            // Captures the dispatcher of the constructing thread, creating one if the thread has
            // none. Later file switches build players through it.
            UiDispatcher = Dispatcher.CurrentDispatcher;

            var media = Session.SetCurrentMediaFromMarker(0);

            CreateAndSetupPlayer(media.Filename);

            State = PlayerState.Ready;
        }

        /// <summary>
        /// The old player is unhooked and disposed first, so its events stop reaching this object.
        /// Then the new player is built, the handlers are attached, and the cached settings are
        /// applied.
        /// </summary>
        private void CreateAndSetupPlayer(string filename)
        {
            DisposePlayer();
            Player = CreatePlayer(filename);
            UnregisterFromPlayer = RegisterWithPlayer();
            InitializePlayer();
        }

        private IUniViewerPlayerAPI CreatePlayer(string filename)
        {
            return UniViewerPlayerBuilder.Create(FnCreateGraph(filename), StateMachine).RealizePlayer(null);
        }

        private void InitializePlayer()
        {
            // Renderer is set only after SetD3DRenderer has been called. This gives each rebuilt
            // player the same renderer.
            if (Renderer != null)
            {
                Player.SetD3DRenderer(Renderer);
            }
            InitializeVolume();
            InitializeMute();
            InitializeAudioChannels();
            InitializePlaybackRate();
        }

        public Task SetAudioOutput(string deviceName)
        {
            return Player.SetAudioOutput(deviceName);
        }

        public Task SetOutputChannels(EvtevoAudioOutputChannels channels)
        {
            return Player.SetOutputChannels(channels);
        }


        private IEvtevoCanRender Renderer { get; set; }

        public Task SetD3DRenderer(IEvtevoCanRender renderer)
        {
            Renderer = renderer;
            return Player.SetD3DRenderer(renderer);
        }

        # region IDisposable Members
        /// <summary>
        /// A second call returns at once, so the player and CanDispose are disposed only once.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            DisposePlayer();

            CanDispose.Dispose();
        }

        private void DisposePlayer()
        {
            // Unregister runs before Player is cleared, because the unregister lambdas read the
            // Player property when they run. Both are set to null so a repeat call does nothing.
            UnregisterFromPlayer?.Invoke();
            UnregisterFromPlayer = null;
            Player?.Dispose();
            Player = null;
        }
        #endregion

        #region PRIVATE event handlers

        /// <summary>
        /// Returns one action that undoes all five subscriptions. Each unsubscribes from whatever
        /// Player holds when it runs, so it must run before Player is replaced.
        /// </summary>
        private Action RegisterWithPlayer()
        {
            var events = RegisterPlayerEventHandlers();
            return () =>
            {
                foreach (var unregister in events)
                {
                    unregister();
                }
            };
        }

        private Action[] RegisterPlayerEventHandlers()
        {
            return new[]
                   {
                       RegisterOnPlayerError(),
                       RegisterOnPlayerEnded(),
                       RegisterOnPlayerTicked(),
                       RegisterOnPlayerStateChanged(),
                       RegisterOnAudioLevels()
                   };
        }


        private Action RegisterOnPlayerError()
        {
            Player.Error += OnPlayerError;
            return () => { Player.Error -= OnPlayerError; };
        }

        private Action RegisterOnPlayerEnded()
        {
            Player.Ended += OnPlayerEnded;
            return () => { Player.Ended -= OnPlayerEnded; };
        }

        private Action RegisterOnPlayerTicked()
        {
            Player.Tick += OnPlayerTicked;
            return () => { Player.Tick -= OnPlayerTicked; };
        }

        private Action RegisterOnPlayerStateChanged()
        {
            Player.PlayerStateChanged += OnPlayerStateChanged;
            return () => { Player.PlayerStateChanged -= OnPlayerStateChanged; };
        }

        private Action RegisterOnAudioLevels()
        {
            Player.AudioLevels += OnAudioLevels;
            return () => { Player.AudioLevels -= OnAudioLevels; };
        }

        private void OnPlayerError(object obj, PlayerErrorEventArgs args)
        {
            Error?.Invoke(this, args);
        }

        private void OnPlayerEnded(object obj, EventArgs args)
        {
            // The state decides what end of media means, which may be loading the next file. A
            // null answer keeps the earlier task.
            _taskEndOfMedia = InternalState.OnPlayerEnded(this) ?? _taskEndOfMedia;
        }

        private void OnPlayerTicked(object obj, EventArgs args)
        {
            Tick?.Invoke(this, args);
        }

        private void OnPlayerStateChanged(object obj, PlayerStateChangedEventArgs args)
        {
            // State is updated before the event so that handlers reading State see the new value.
            State = args.State;
            PlayerStateChanged?.Invoke(this, args);
        }

        private void OnAudioLevels(object obj, EvtevoAudioLevelEventArgs args)
        {
            AudioLevels?.Invoke(this, args);
        }


        #endregion

        #region IMediaChangedEventSource
        public event EventHandler<EvtevoAudioLevelEventArgs> AudioLevels;
        public event EventHandler<MediaChangedEventArgs> MediaChanged;

        private void OnMediaChanged(IEvtevoMedia media)
        {
            var args = new MediaChangedEventArgs(media);
            MediaChanged?.Invoke(this, args);
        }

        #endregion

        #region IEvtevoSessionMarkinMarkout
        public double SessionMarker => Marker;

        /// <summary>
        /// Marker passed through Session.AdjustMarker. SetAdjustedMarkerAsync does the reverse
        /// conversion before dragging.
        /// </summary>
        public double AdjustedMarker => Session.AdjustMarker(Marker);

        public Task SetAdjustedMarkerAsync(double adjustedMarker)
        {
            var marker = Session.AdjustedMarkerToMarker(adjustedMarker);

            return DragAsync(marker);
        }

        public IEvtevoMedia CurrentMedia => Session.CurrentMedia;

        #endregion

        #region IUniViewerPlayerMediaAPI members

        /// <summary>
        /// Built once on first read. Each entry plays through PlayFile or PlayFileFrom on this
        /// object.
        /// </summary>
        public IReadOnlyList<IEvtevoUniViewerSessionMedia> Media => _sessionMedia ?? (_sessionMedia = ToUniViewerMedia(Session.EvtevoSession.Media));

        private List<UniViewerSessionMedia> ToUniViewerMedia(IEvtevoMedia[] mediaList)
        {
            var uvmedia = new List<UniViewerSessionMedia>();
            foreach (var media in mediaList)
            {
                uvmedia.Add(new UniViewerSessionMedia(media, MediaService, PlayFile, PlayFileFrom));
            }
            return uvmedia;
        }

        /// <summary>
        /// Sets the current media, rebuilds the player for its file and starts from the beginning.
        /// It bypasses the internal state, runs on the caller's thread and raises no MediaChanged.
        /// </summary>
        private Task PlayFile(IEvtevoMedia media)
        {
            Session.SetCurrentMedia(media);

            CreateAndSetupPlayer(media.Filename);

            return Player.StartAsync();
        }

        /// <summary>
        /// The position goes to the new file player as is, with no marker conversion.
        /// </summary>
        private Task PlayFileFrom(IEvtevoMedia media, double position)
        {
            Session.SetCurrentMedia(media);

            CreateAndSetupPlayer(media.Filename);

            return Player.StartAsync(position);
        }

        public Task Mute(bool mute)
        {
            _bMute = mute;
            // Cached first so the setting survives player rebuilds.
            return Player.Mute(mute);
        }

        private void InitializeMute()
        {
            Player.Mute(_bMute);
        }

        #endregion

        #region IEvtevoPlaybackRate Members

        /// <summary>
        /// The getter reads the live player. The setter also caches the value for players built
        /// later.
        /// </summary>
        public double PlaybackRate
        {
            get { return Player.PlaybackRate; }
            set
            {
                _playbackrate = value;
                Player.PlaybackRate = value;
            }
        }

        private void InitializePlaybackRate()
        {
            Player.PlaybackRate = _playbackrate;
        }

        #endregion

        #region STATE MACHINE

        private UniViewerSessionPlayerStateBase InternalState
        {
            get
            {
                lock (_stateLockObj)
                {
                    return _internalState;
                }
            }

            set
            {
                lock (_stateLockObj)
                {
                    _internalState = value;
                }
            }
        }

        /// <summary>
        /// Swaps the state object used by the public control methods, and completes at once.
        /// </summary>
        public Task ChangeState(UniViewerSessionPlayerStateBase state)
        {
            InternalState = state;
            return Task.CompletedTask;
        }

        public double ReadyMarker
        {
            get
            {
                // Converts the player's seconds within the current file to a session marker, and
                // stores it in LastMarker as a side effect.
                return LastMarker = Session.MarkerFromMediaSeconds(Player.Marker);
            }
        }

        public Task ReadyStartAsync()
        {
            return Player.StartAsync();
        }

        public Task ReadyStopAsync()
        {
            return Player.StopAsync();
        }

        public Task ReadyPauseAsync()
        {
            return Player.PauseAsync();
        }

        public Task ReadyResumeAsync()
        {
            return Player.ResumeAsync();
        }

        /// <summary>
        /// A marker inside the current file is converted to seconds and started on the current
        /// player. Otherwise the new-file path runs. The END log is written before the start task
        /// completes.
        /// </summary>
        public Task ReadyStartAsync(double position)
        {
            Log.LogInformation($"********** BEGIN: Play position: {position}");
            if (!Session.IsMarkerWithinCurrentMedia(position))
            {
                return ReadyStartAsyncNewMedia(position);
            }
            var seconds = Session.MediaSecondsFromMarker(position);

            var startTask = Player.StartAsync(seconds);
            Log.LogInformation($"********** END: Play adjusted position: {position}");
            return startTask;
        }

        private Task ReadyStartAsyncNewMedia(double position)
        {
            // Invoke runs the async lambda on the UI thread until its first incomplete await, then
            // returns the lambda's task. ConfigureAwait(true) resumes on the dispatcher, so
            // MediaChanged is raised there after playback has started.
            return UiDispatcher.Invoke(async () =>
            {
                Session.SetCurrentMediaFromMarker(position);

                // Session may move the position. The adjusted value is the one converted to
                // seconds and started from.
                position = Session.EnsureMinimumRemainingTime(position, 1.0);

                CreateAndSetupPlayer(Session.CurrentMedia.Filename);

                var seconds = Session.MediaSecondsFromMarker(position);
                await Player.StartAsync(seconds).ConfigureAwait(true);
                OnMediaChanged(Session.CurrentMedia);
            });
        }

        /// <summary>
        /// Reads the underlying player's state, not State. When playing, it simply restarts at
        /// position and keeps playing. Otherwise it stores position in LastMarker first, then
        /// starts and pauses, so the player ends up paused at position.
        /// </summary>
        public async Task ReadyDragAsync(double position)
        {
            var state = Player.State;
            Log.LogInformation($"DragAsync:\n\rCurrent state: {state}\n\tPosition: {position}");
            if (state == PlayerState.Playing)
            {
                await ReadyStartAsync(position).ConfigureAwait(true);
                return;
            }
            LastMarker = position;

            await ReadyStartAsync(position).ConfigureAwait(true);
            await ReadyPauseAsync().ConfigureAwait(true);
        }

        public Task ReadySkipAsync(SkipDirection direction, double skip)
        {
            switch (direction)
            {
                case SkipDirection.Forward:
                    return ReadySkipForeward(skip);
                case SkipDirection.Backward:
                    return ReadySkipBackward(skip);
                default:
                    // Any value other than Forward or Backward is rejected.
                    throw new ArgumentException("Invalid skip direction", nameof(direction));
            }
        }

        public Task ReadySkipBackward(double skip)
        {
            // Skipping works in adjusted marker units. For example, an adjusted marker of 30 with
            // skip 10 gives 20, which is converted back to a raw marker and dragged to.
            var marker = Session.AdjustMarker(ReadyMarker) - skip;
            marker = Session.AdjustedMarkerToMarker(marker);
            return ReadyDragAsync(marker);
        }

        public Task ReadySkipForeward(double skip)
        {
            var marker = Session.AdjustMarker(ReadyMarker) + skip;
            marker = Session.AdjustedMarkerToMarker(marker);
            return ReadyDragAsync(marker);
        }

        #endregion

        #region END OF MEDIA

        /// <summary>
        /// With more media, the next file is selected, a player is built and started on the UI
        /// dispatcher, then MediaChanged is raised. That task is returned and Ended is not raised.
        /// Only when no media remains is Ended raised, with an already completed task.
        /// </summary>
        public Task ReadyPlayerEnded()
        {
            if (Session.HasMoreMedia)
            {
                return UiDispatcher.Invoke(async () =>
                {

                    Log.LogInformation("********** BEGIN: Playing next file");
                    Session.SetCurrentMediaToNextMedia();

                    CreateAndSetupPlayer(Session.CurrentMedia.Filename);

                    await Player.StartAsync().ConfigureAwait(true);
                    OnMediaChanged(Session.CurrentMedia);

                    Log.LogInformation("********** END: Next file is playing");
                });
            }
            Log.LogInformation("End of session.");
            Ended?.Invoke(this, new EventArgs());
            return Task.CompletedTask;
        }

        #endregion

        public Task Volume(int level)
        {
            // Cached first so the level is reapplied after each player rebuild.
            _nVolume = level;
            return Player.Volume(level);
        }

        private void InitializeVolume()
        {
            Player.Volume(_nVolume);
        }
        #endregion
    }
}
