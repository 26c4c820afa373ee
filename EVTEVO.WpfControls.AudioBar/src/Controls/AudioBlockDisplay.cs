/*
 * Draws a scrolling audio-block timeline onto a Canvas taken from the control's template, in one
 * of three modes: Record, Playback or Overview. A DispatcherTimer ticks once per frame period and
 * calls RefreshDisplay under _refreshLock. RefreshDisplay recomputes sizes and the visible frame
 * window, then runs each Draw step in a fixed order. Times arrive in seconds and become frames
 * through the shared FramesPerSecond setting; frames become pixels through FrameCoefficient. Draw
 * steps reuse canvas children found by type and frame or block, move them, and remove those no
 * longer visible, while in Record and Playback segment breaks open fixed-width gaps and
 * double-clicks report a seek time through PlaybackSkipTriggered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EVTEVO.WpfControls.AudioBar.Core;
using EVTEVO.WpfControls.AudioBar.Models;
using EVTEVO.WpfControls.AudioBar.Utilities;
using ElementExtensions = EVTEVO.WpfControls.AudioBar.Utilities.ElementExtensions;

namespace EVTEVO.WpfControls.AudioBar.Controls
{
    public class AudioBlockDisplay : Control, IAudioBarControl
    {
        /// <summary>
        /// Loaded once in the static constructor and shared by every instance; it supplies the
        /// frame rate, the default window length and the tick-mark interval.
        /// </summary>
        private static readonly AudioBarSharedSettings _settings;
        /// <summary>
        /// Ticks once per frame period, 1000 / FramesPerSecond milliseconds (40 ms at 25 fps), and
        /// drives every redraw.
        /// </summary>
        private readonly DispatcherTimer _refreshTimer;
        /// <summary>
        /// Cached by GetCanvas on its first success; all drawing and measuring uses this canvas.
        /// </summary>
        private Canvas _audioBlocksCanvas;
        /// <summary>
        /// Width of the visible window in frames, set by SetDimensions from SecondsToDisplay.
        /// </summary>
        private int _framesToDisplay;
        /// <summary>
        /// Frame spacing between time markers, FramesPerSecond times GridSize; a value of zero
        /// turns time markers off.
        /// </summary>
        private int _framesPerTimeMarker;
        private int _gridSize;
        /// <summary>
        /// Raised with a time in seconds when a double-click asks for a seek.
        /// </summary>
        public event Action<double> PlaybackSkipTriggered;

        /// <summary>
        /// Serialises SetDimensions and RefreshDisplay across size changes, setting changes, timer
        /// ticks and clicks; Monitor locks are re-entrant, so a nested take on the same thread does
        /// not block.
        /// </summary>
        private readonly object _refreshLock = new object();

        /// <summary>
        /// Loads the shared settings before any metadata is built, registers every dependency
        /// property, and points the default style key at this type so the theme style for
        /// AudioBlockDisplay applies.
        /// </summary>
        static AudioBlockDisplay()
        {
            _settings = AudioBarSharedSettings.LoadFromConfig();

            DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(AudioBlockDisplayMode), typeof(AudioBlockDisplay),
                new PropertyMetadata(AudioBlockDisplayMode.Record));
            // The default list is one instance held by the metadata and shared by every control
            // that never sets Channels; assigning a new list resets layout through
            // ChannelsChanged.
            ChannelsProperty = DependencyProperty.Register("Channels", typeof(IList<AudioBlockChannelVisual>), typeof(AudioBlockDisplay),
                new UIPropertyMetadata(new List<AudioBlockChannelVisual>(), ChannelsChanged));
            SegmentPositionsProperty = DependencyProperty.Register("SegmentPositions", typeof(IList<double>), typeof(AudioBlockDisplay));
            SegmentStartTimesProperty = DependencyProperty.Register("SegmentStartTimes", typeof(IList<DateTime>), typeof(AudioBlockDisplay),
                new PropertyMetadata(new List<DateTime>()));
            MarkInMarkerProperty = DependencyProperty.Register("MarkInMarker", typeof(double), typeof(AudioBlockDisplay));
            MarkOutMarkerProperty = DependencyProperty.Register("MarkOutMarker", typeof(double), typeof(AudioBlockDisplay));

            // No default is given for DurationSeconds or SecondsToDisplay, so both start at 0.
            DurationSecondsProperty = DependencyProperty.Register("DurationSeconds", typeof(double), typeof(AudioBlockDisplay),
                new PropertyMetadata(DurationSecondsChanged));
            SecondsToDisplayProperty = DependencyProperty.Register("SecondsToDisplay", typeof(double), typeof(AudioBlockDisplay),
                new PropertyMetadata(SecondsToDisplayChanged));
            // The first and last visible frames are read-only outside the control and are written
            // only by SetFrameBounds.
            FirstFrameDisplayedPropertyKey = DependencyProperty.RegisterReadOnly("FirstFrameDisplayed", typeof(int), typeof(AudioBlockDisplay), null);
            FirstFrameDisplayedProperty = FirstFrameDisplayedPropertyKey.DependencyProperty;
            LastFrameDisplayedPropertyKey = DependencyProperty.RegisterReadOnly("LastFrameDisplayed", typeof(int), typeof(AudioBlockDisplay), null);
            LastFrameDisplayedProperty = LastFrameDisplayedPropertyKey.DependencyProperty;

            HighlightStartFrameProperty = DependencyProperty.Register("HighlightStartFrame", typeof(int), typeof(AudioBlockDisplay));
            HighlightEndFrameProperty = DependencyProperty.Register("HighlightEndFrame", typeof(int), typeof(AudioBlockDisplay));

            // Read-only outside the control; SetDimensions writes it from the channel count and
            // mode.
            AudioBlockCanvasHeightPropertyKey =
                DependencyProperty.RegisterReadOnly("AudioBlockCanvasHeight", typeof(double), typeof(AudioBlockDisplay), new PropertyMetadata(0.0));
            AudioBlockCanvasHeightProperty = AudioBlockCanvasHeightPropertyKey.DependencyProperty;

            OverviewCanvasHeightProperty = DependencyProperty.Register("OverviewCanvasHeight", typeof(double), typeof(AudioBlockDisplay), new PropertyMetadata((double)24));
            OverviewBackgroundProperty = DependencyProperty.Register("OverviewBackground", typeof(Brush), typeof(AudioBlockDisplay),
                new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 242, 242))));
            BorderColorProperty =
                DependencyProperty.Register("BorderColor", typeof(Brush), typeof(AudioBlockDisplay), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(242, 242, 242))));
            ChannelHeightProperty = DependencyProperty.Register("ChannelHeight", typeof(double), typeof(AudioBlockDisplay));
            DrawStartSegmentMarkerKey = DependencyProperty.Register("DrawStartSegment", typeof(bool), typeof(AudioBlockDisplay));
            AudioBlockCornerRadiusProperty = DependencyProperty.Register("AudioBlockCornerRadius", typeof(double), typeof(AudioBlockDisplay));
            AudioBlockHeightProperty = DependencyProperty.Register("AudioBlockHeight", typeof(double), typeof(AudioBlockDisplay));

            ChannelControlHeightProperty = DependencyProperty.Register("ChannelControlHeight", typeof(double), typeof(AudioBlockDisplay));
            ChannelControlFontSizeProperty = DependencyProperty.Register("ChannelControlFontSize", typeof(double), typeof(AudioBlockDisplay));

            TopPaddingProperty = DependencyProperty.Register("TopPadding", typeof(double), typeof(AudioBlockDisplay));

            ChannelInfoTemplateProperty = DependencyProperty.Register("ChannelInfoTemplate", typeof(DataTemplate), typeof(AudioBlockDisplay));
            ChannelInfoWidthProperty = DependencyProperty.Register("ChannelInfoWidth", typeof(double), typeof(AudioBlockDisplay));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioBlockDisplay), new FrameworkPropertyMetadata(typeof(AudioBlockDisplay)));
        }

        /// <summary>
        /// Merges the theme dictionary from this assembly, sets the initial window length through
        /// the clamping setter, and starts the refresh timer.
        /// </summary>
        public AudioBlockDisplay()
        {
            var asmName = Assembly.GetExecutingAssembly().GetName().Name;
            // The path names the executing assembly, so the dictionary is looked up in whichever
            // assembly this code is built into.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/" + asmName + ";component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute) });
            // The setter clamps against DurationSeconds, which is still 0 here; in the default
            // Record mode, any positive setting becomes Math.Max(60, 0) = 60 seconds.
            SecondsToDisplay = _settings.SecondsToDisplaySettings;
            _refreshTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(1000d / _settings.FramesPerSecond)
            };
            _refreshTimer.Tick += RefreshTimerTick;
            _refreshTimer.Start();
            // The running timer is held by the dispatcher, so it is stopped while the control is
            // out of the visual tree and started again when the control is loaded.
            Loaded += (s, e) => _refreshTimer.Start();
            Unloaded += (s, e) => _refreshTimer.Stop();
        }

        #region Properties

        public static readonly DependencyProperty DisplayModeProperty;

        public AudioBlockDisplayMode DisplayMode
        {
            get => (AudioBlockDisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        public static readonly DependencyProperty ChannelsProperty;

        public IList<AudioBlockChannelVisual> Channels
        {
            get => (IList<AudioBlockChannelVisual>)GetValue(ChannelsProperty);
            set => SetValue(ChannelsProperty, value);
        }

        /// <summary>
        /// Any new channel list resets the window and clears the canvas, because block rows are
        /// placed by channel index only when an element is created.
        /// </summary>
        private static void ChannelsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((AudioBlockDisplay)sender).UpdateSettings();
        }

        public static readonly DependencyProperty SegmentPositionsProperty;

        public IList<double> SegmentPositions { get => (IList<double>)GetValue(SegmentPositionsProperty); set => SetValue(SegmentPositionsProperty, value); }

        public static readonly DependencyProperty SegmentStartTimesProperty;

        public IList<DateTime> SegmentStartTimes { get => (IList<DateTime>)GetValue(SegmentStartTimesProperty); set => SetValue(SegmentStartTimesProperty, value); }

        public static readonly DependencyProperty MarkInMarkerProperty;

        public double MarkInMarker { get => (double)GetValue(MarkInMarkerProperty); set => SetValue(MarkInMarkerProperty, value); }

        public static readonly DependencyProperty MarkOutMarkerProperty;

        public double MarkOutMarker { get => (double)GetValue(MarkOutMarkerProperty); set => SetValue(MarkOutMarkerProperty, value); }

        public static readonly DependencyProperty DurationSecondsProperty;

        public double DurationSeconds { get => (double)GetValue(DurationSecondsProperty); set => SetValue(DurationSecondsProperty, value); }

        /// <summary>
        /// A new duration triggers relayout only in modes other than Record and Playback; in
        /// Overview, UpdateSettings then stretches the window over the whole duration.
        /// </summary>
        private static void DurationSecondsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var adb = (AudioBlockDisplay)sender;
            if (adb.DisplayMode != AudioBlockDisplayMode.Record && adb.DisplayMode != AudioBlockDisplayMode.Playback)
            {
                adb.UpdateSettings();
            }
        }

        public static readonly DependencyProperty SecondsToDisplayProperty;

        /// <summary>
        /// The clamp lives only in this CLR setter; SetValue calls and bindings store the value
        /// unchanged.
        /// </summary>
        public double SecondsToDisplay
        {
            get => (double)GetValue(SecondsToDisplayProperty);
            set
            {
                // Example: in Playback with DurationSeconds 45, 90 becomes 45; in Record with
                // DurationSeconds 45, 90 becomes 60, and so does any value above 45, such as 50.
                if (value > DurationSeconds)
                    value = DisplayMode == AudioBlockDisplayMode.Record
                        ? Math.Max(60, DurationSeconds)
                        : DurationSeconds;

                SetValue(SecondsToDisplayProperty, value);
            }
        }

        /// <summary>
        /// Chooses the time-marker spacing from the window length. Up to 30 s uses 5 s, up to 120 s
        /// uses TickMarkInterval, and each further doubling of the window doubles the spacing.
        /// Example: 300 s fails 120 and 240 and passes 480, so GridSize is 4 × TickMarkInterval.
        /// </summary>
        private static void SecondsToDisplayChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var adb = (AudioBlockDisplay)sender;
            if ((double)e.NewValue <= 30)
            {
                adb.GridSize = 5;
                return;
            }
            int num = 120, time = _settings.TickMarkInterval;
            while (true)
            {
                if ((double)e.NewValue <= num)
                {
                    adb.GridSize = time;
                    break;
                }
                num *= 2;
                time *= 2;
            }
        }

        private static readonly DependencyPropertyKey FirstFrameDisplayedPropertyKey;
        public static readonly DependencyProperty FirstFrameDisplayedProperty;

        public int FirstFrameDisplayed
        {
            get => (int)GetValue(FirstFrameDisplayedProperty);
            private set => SetValue(FirstFrameDisplayedPropertyKey, value);
        }

        private static readonly DependencyPropertyKey LastFrameDisplayedPropertyKey;
        public static readonly DependencyProperty LastFrameDisplayedProperty;

        public int LastFrameDisplayed
        {
            get => (int)GetValue(LastFrameDisplayedProperty);
            private set => SetValue(LastFrameDisplayedPropertyKey, value);
        }

        public static readonly DependencyProperty HighlightStartFrameProperty;

        public int HighlightStartFrame { get => (int)GetValue(HighlightStartFrameProperty); set => SetValue(HighlightStartFrameProperty, value); }

        public static readonly DependencyProperty HighlightEndFrameProperty;

        public int HighlightEndFrame { get => (int)GetValue(HighlightEndFrameProperty); set => SetValue(HighlightEndFrameProperty, value); }


        private static readonly DependencyPropertyKey AudioBlockCanvasHeightPropertyKey;
        public static readonly DependencyProperty AudioBlockCanvasHeightProperty;
        public double AudioBlockCanvasHeight { get => (double)GetValue(AudioBlockCanvasHeightProperty); private set => SetValue(AudioBlockCanvasHeightPropertyKey, value); }

        public static readonly DependencyProperty OverviewCanvasHeightProperty;

        public double OverviewCanvasHeight { get => (double)GetValue(OverviewCanvasHeightProperty); set => SetValue(OverviewCanvasHeightProperty, value); }

        public static readonly DependencyProperty OverviewBackgroundProperty;

        public Brush OverviewBackground { get => (Brush)GetValue(OverviewBackgroundProperty); set => SetValue(OverviewBackgroundProperty, value); }

        public static readonly DependencyProperty BorderColorProperty;

        public Brush BorderColor { get => (Brush)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

        public static readonly DependencyProperty ChannelHeightProperty;

        public double ChannelHeight { get => (double)GetValue(ChannelHeightProperty); set => SetValue(ChannelHeightProperty, value); }

        public static readonly DependencyProperty DrawStartSegmentMarkerKey;

        public bool DrawStartSegment { get => (bool)GetValue(DrawStartSegmentMarkerKey); set => SetValue(DrawStartSegmentMarkerKey, value); }

        public static readonly DependencyProperty AudioBlockCornerRadiusProperty;

        public double AudioBlockCornerRadius { get => (double)GetValue(AudioBlockCornerRadiusProperty); set => SetValue(AudioBlockCornerRadiusProperty, value); }

        public static readonly DependencyProperty AudioBlockHeightProperty;

        public double AudioBlockHeight { get => (double)GetValue(AudioBlockHeightProperty); set => SetValue(AudioBlockHeightProperty, value); }

        public static readonly DependencyProperty ChannelControlHeightProperty;

        public double ChannelControlHeight { get => (double)GetValue(ChannelControlHeightProperty); set => SetValue(ChannelControlHeightProperty, value); }

        public static readonly DependencyProperty ChannelControlFontSizeProperty;

        public double ChannelControlFontSize { get => (double)GetValue(ChannelControlFontSizeProperty); set => SetValue(ChannelControlFontSizeProperty, value); }

        public static readonly DependencyProperty TopPaddingProperty;

        public double TopPadding { get => (double)GetValue(TopPaddingProperty); set => SetValue(TopPaddingProperty, value); }

        public static readonly DependencyProperty ChannelInfoTemplateProperty;

        public DataTemplate ChannelInfoTemplate { get => (DataTemplate)GetValue(ChannelInfoTemplateProperty); set => SetValue(ChannelInfoTemplateProperty, value); }

        public static readonly DependencyProperty ChannelInfoWidthProperty;

        public double ChannelInfoWidth { get => (double)GetValue(ChannelInfoWidthProperty); set => SetValue(ChannelInfoWidthProperty, value); }


        /// <summary>
        /// Pixels per frame, the canvas width divided by _framesToDisplay; every frame-to-x
        /// conversion multiplies by it.
        /// </summary>
        private double FrameCoefficient { get; set; }

        /// <summary>
        /// Total frames in the recording, truncated; 12.5 s at 25 fps gives 312.
        /// </summary>
        private int AudioBlocksFrameCount => (int)(DurationSeconds * _settings.FramesPerSecond);

        /// <summary>
        /// Current play or record position in frames, read on every tick. It is a plain property,
        /// so setting it raises no change notice and the next tick picks it up.
        /// </summary>
        public int FramePosition { get; set; }

        /// <summary>
        /// Seconds between time markers; setting it recomputes dimensions so that
        /// _framesPerTimeMarker follows.
        /// </summary>
        private int GridSize
        {
            get { return _gridSize; }
            set
            {
                _gridSize = value;
                lock (_refreshLock)
                {
                    SetDimensions();
                }
            }
        }

        #endregion


        /// <summary>
        /// Marshals the assignment to the control's dispatcher with a blocking Invoke, so code on
        /// another thread can update the duration.
        /// </summary>
        public void SetDurationSeconds(double value)
        {
            Dispatcher?.Invoke(() => DurationSeconds = value);
        }

        /// <summary>
        /// Resets the window length for the mode: the full duration in Overview, the configured
        /// default otherwise. It then drops all canvas children so that every element is rebuilt on
        /// the next tick.
        /// </summary>
        private void UpdateSettings()
        {
            SecondsToDisplay = DisplayMode == AudioBlockDisplayMode.Overview ? DurationSeconds : _settings.SecondsToDisplaySettings;

            lock (_refreshLock)
            {
                SetDimensions();
                _audioBlocksCanvas?.Children.Clear();
            }
        }

        /// <summary>
        /// Recomputes FrameCoefficient for the new size; element positions catch up on the next
        /// tick.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            lock (_refreshLock)
            {
                SetDimensions();
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void RefreshTimerTick(object sender, EventArgs e)
        {
            lock (_refreshLock)
            {
                RefreshDisplay();
            }
        }


        /// <summary>
        /// Returns false until the template has produced a visual child. The first child is used as
        /// the canvas itself or, when it is a panel, its first Canvas child; once found, the canvas
        /// is reused.
        /// </summary>
        private bool GetCanvas()
        {
            if (VisualChildrenCount == 0)
                return false;
            if (_audioBlocksCanvas == null)
            {
                var parent = (Panel)GetVisualChild(0);
                _audioBlocksCanvas = parent as Canvas ?? ((parent as Panel)?.GetFirstChild<Canvas>());
            }
            return _audioBlocksCanvas != null;
        }

        private void RefreshDisplay()
        {
            // Nothing is drawn before the template exists or while the control is shorter than 15
            // units.
            if (!GetCanvas() || ActualHeight < 15)
                return;

            // Dimensions are recomputed on each tick because canvas width, channels and settings
            // can change between ticks. Frame bounds must follow, since they use _framesToDisplay,
            // and new elements are appended to the canvas in the order of the Draw calls below.
            SetDimensions();
            SetFrameBounds();

            DrawOverviewBackground();
            DrawTimeMarkers();
            DrawAudioBlocks();
            DrawSegmentMarkers();
            DrawPositionWindow();
            DrawOverviewMarkInOut();
            DrawMainMarkInOut();
            DrawPositionMarker();
        }

        /// <summary>
        /// Sets the canvas height for the mode and converts the window length into frames and
        /// pixels per frame. Example at 25 fps: a 60 s window is 1500 frames, a 750-unit-wide
        /// canvas gives FrameCoefficient 0.5, and a 10 s grid puts markers 250 frames apart.
        /// </summary>
        private void SetDimensions()
        {
            if (!GetCanvas() || Channels == null)
                return;
            if (DisplayMode == AudioBlockDisplayMode.Overview)
            {
                AudioBlockCanvasHeight = OverviewCanvasHeight;
                AudioBlockCanvasHeight += TopPadding;
                // In Overview the channels share the overview height equally; 24 / 3 gives 8 per
                // block row.
                AudioBlockHeight = OverviewCanvasHeight / Channels.Count;
            }
            else
            {
                AudioBlockCanvasHeight = TopPadding + ChannelHeight * Channels.Count;
            }
            _framesToDisplay = (int)(_settings.FramesPerSecond * SecondsToDisplay);
            FrameCoefficient = _framesToDisplay == 0 ? 0 : _audioBlocksCanvas.ActualWidth / _framesToDisplay;
            _framesPerTimeMarker = _settings.FramesPerSecond * GridSize;
        }

        /// <summary>
        /// Picks the visible frame window. Overview spans the whole recording. Record at position 0
        /// pins the right edge to the latest recorded frame, so First is negative while the
        /// recording is shorter than the window. Otherwise the window is centred on FramePosition:
        /// position 1000 with a 1500-frame window gives Last 1750 and First 250.
        /// </summary>
        private void SetFrameBounds()
        {
            if (DisplayMode == AudioBlockDisplayMode.Overview)
            {
                LastFrameDisplayed = AudioBlocksFrameCount;
                FirstFrameDisplayed = 0;
            }
            else if (DisplayMode == AudioBlockDisplayMode.Record && FramePosition == 0)
            {
                LastFrameDisplayed = AudioBlocksFrameCount;
                FirstFrameDisplayed = LastFrameDisplayed - _framesToDisplay;
            }
            else
            {
                LastFrameDisplayed = FramePosition + _framesToDisplay / 2;
                FirstFrameDisplayed = LastFrameDisplayed - _framesToDisplay;
            }
        }

        /// <summary>
        /// Keeps one TimeMarker per visible grid frame: markers whose frame has left the set are
        /// removed, new ones are added, and existing ones are moved.
        /// </summary>
        private void DrawTimeMarkers()
        {
            if (_framesPerTimeMarker == 0 || DisplayMode == AudioBlockDisplayMode.Overview)
                return;

            var visibleMarkers = GetVisibleTimeMarkers().ToList();
            var prevMarkers = _audioBlocksCanvas.GetChildren<TimeMarker>().ToList();

            foreach (var existingMarker in prevMarkers.Where(x => visibleMarkers.All(d => d.AbsoluteFrame != x.Frame)).ToList())
            {
                _audioBlocksCanvas.Children.Remove(existingMarker);
            }

            foreach (var data in visibleMarkers)
            {
                var element = prevMarkers.FirstOrDefault(x => x.Frame == data.AbsoluteFrame);
                if (element == null)
                {
                    // The label is the segment's start time plus the marker's offset into that
                    // segment, shown in local time.
                    var timeSpan = TimeSpan.FromSeconds((double)data.RelativeFrame / _settings.FramesPerSecond);
                    DateTime recordingTime = data.SegmentStartTime + timeSpan;

                    element = new TimeMarker(data.AbsoluteFrame)
                    {
                        Text = recordingTime.ToLocalTime().ToLongTimeString()
                    };
                    // A new marker has no measured width yet, so it is parked off the left edge
                    // and centred on its frame on a later tick.
                    Canvas.SetLeft(element, -100);
                    _audioBlocksCanvas.Children.Add(element);
                }
                else
                {
                    var frameOffset = GetBlockFrameOffset(data.AbsoluteFrame);
                    // Centring needs ActualWidth, and the gap offset moves the marker together
                    // with the blocks around it.
                    Canvas.SetLeft(element, (FrameCoefficient * (data.AbsoluteFrame - FirstFrameDisplayed + frameOffset)) - element.ActualWidth / 2);
                }
            }
        }

        /// <summary>
        /// Yields grid frames per segment: from each segment start, one every _framesPerTimeMarker
        /// frames up to the next segment start or LastFrameDisplayed, excluding both ends and
        /// anything at or before FirstFrameDisplayed. Example: segments at 0 and 400, a 125-frame
        /// grid and Last 800 give 125, 250, 375, then 525, 650, 775.
        /// </summary>
        private IEnumerable<TimeMarker.HelperData> GetVisibleTimeMarkers()
        {
            // The lower bound of -1 admits a segment that starts at frame 0, because the range
            // check excludes its start.
            var segmentFrames = SegmentFramesInRange(-1, LastFrameDisplayed, true).ToList();
            for (var segmentIndex = 0; segmentIndex < segmentFrames.Count; segmentIndex++)
            {
                var lastFrame = segmentFrames.Count == segmentIndex + 1 || LastFrameDisplayed < segmentFrames[segmentIndex + 1]
                    ? LastFrameDisplayed
                    : segmentFrames[segmentIndex + 1];

                var gridFrame = segmentFrames[segmentIndex] + _framesPerTimeMarker;

                while (gridFrame < lastFrame)
                {
                    if (gridFrame > FirstFrameDisplayed)
                    {
                        yield return new TimeMarker.HelperData
                        {
                            AbsoluteFrame = gridFrame,
                            RelativeFrame = gridFrame - segmentFrames[segmentIndex],
                            SegmentStartTime = SegmentStartTimes[segmentIndex]
                        };
                    }
                    gridFrame += _framesPerTimeMarker;
                }
            }
        }

        /// <summary>
        /// prevBlocks begins with every block on the canvas; each drawn block is struck off, and
        /// whatever remains is no longer visible and is removed.
        /// </summary>
        private void DrawAudioBlocks()
        {
            if (Channels == null)
                return;
            List<AudioBlockElement> prevBlocks = _audioBlocksCanvas.GetChildren<AudioBlockElement>().ToList();

            foreach (AudioBlockChannelVisual channel in Channels)
            {
                DrawChannelAudioBlocks(channel, prevBlocks);
            }

            foreach (AudioBlockElement element in prevBlocks)
            {
                _audioBlocksCanvas.Children.Remove(element);
            }
        }

        private void DrawChannelAudioBlocks(AudioBlockChannelVisual channel, ICollection<AudioBlockElement> prevBlocks)
        {
            if (channel.AudioBlocks == null)
                return;
            List<(AudioBlockVisual abv, double offset)> blocksData;
            // The snapshot is built under a lock on the channel's block list, so code that locks
            // the same list cannot change it during enumeration; drawing then works on the copy.
            lock (channel.AudioBlocks)
            {
                // Each block's gap offset is taken at its midpoint frame, and only blocks that
                // overlap the window once shifted are kept.
                blocksData = channel.AudioBlocks
                    .Select(x => (abv: x, offset: GetBlockFrameOffset((x.StartPosition + x.EndPosition) / 2)))
                    .Where(x => (x.abv.EndPosition + x.offset) > FirstFrameDisplayed && (x.abv.StartPosition + x.offset) < LastFrameDisplayed)
                    .ToList();
            }

            foreach ((AudioBlockVisual audioBlock, double offset) in blocksData)
            {
                // Blocks whose end lies before their start are skipped.
                if (audioBlock.EndPosition >= audioBlock.StartPosition)
                {
                    var element = GetOrCreateBlock(channel, prevBlocks, audioBlock);

                    double transformStartPosition = (audioBlock.StartPosition - FirstFrameDisplayed + offset) * FrameCoefficient;
                    double transformEndPosition = (audioBlock.EndPosition - FirstFrameDisplayed + offset) * FrameCoefficient;

                    // The block is clipped to the canvas by pinning an outside edge to 0 or to the
                    // canvas width. Example: with FrameCoefficient 0.5, First 250 and no offset,
                    // frames 200 to 400 map to -25..75, so the block is placed at 0 with width 75.
                    if (transformStartPosition > 0 && transformEndPosition < _audioBlocksCanvas.ActualWidth)
                    {
                        Canvas.SetLeft(element, transformStartPosition);
                        element.Width = transformEndPosition - transformStartPosition;
                    }
                    else if (transformStartPosition > 0)
                    {
                        Canvas.SetLeft(element, transformStartPosition);
                        element.Width = _audioBlocksCanvas.ActualWidth - transformStartPosition;
                    }
                    else if (transformEndPosition < _audioBlocksCanvas.ActualWidth)
                    {
                        Canvas.SetLeft(element, 0);
                        element.Width = transformEndPosition;
                    }
                    else
                    {
                        Canvas.SetLeft(element, 0);
                        element.Width = _audioBlocksCanvas.ActualWidth;
                    }
                    // Striking the element off keeps it out of the removal pass in
                    // DrawAudioBlocks.
                    prevBlocks.Remove(element);
                }
            }
        }

        /// <summary>
        /// Finds the element already showing this block, compared with ==, or creates one in the
        /// channel's colours.
        /// </summary>
        private AudioBlockElement GetOrCreateBlock(AudioBlockChannelVisual channel, IEnumerable<AudioBlockElement> prevBlocks, AudioBlockVisual block)
        {
            var element = prevBlocks.FirstOrDefault(ab => block == ab.AudioBlockVisual);
            if (element == null)
            {
                element = new AudioBlockElement(block)
                {
                    HighlightBrush = channel.HighlightBrush,
                    Background = channel.Brush,
                    BorderBrush = channel.Brush
                };
                _audioBlocksCanvas.Children.Add(element);
                // The top is set only on creation, so a change of row layout needs the canvas
                // cleared, as UpdateSettings does.
                Canvas.SetTop(element, GetAudioBlockTop(Channels.IndexOf(channel)));
            }
            return element;
        }

        /// <summary>
        /// Keeps one SegmentMarker per segment frame in the window, shifted by the pause offset,
        /// and removes the rest.
        /// </summary>
        private void DrawSegmentMarkers()
        {
            if (SegmentPositions == null)
                return;

            var prevMarkers = _audioBlocksCanvas.GetChildren<SegmentMarker>().ToList();
            var frames = SegmentFramesInRange(FirstFrameDisplayed, LastFrameDisplayed, true).ToList();
            // The last segment frame overall; it flags a Playback marker as the end marker, and
            // the flag is set only when a marker is created.
            var endFrame = SegmentFrames(true).LastOrDefault();

            foreach (var frame in frames)
            {
                double offset = GetPauseFrameOffset(frame);
                // A marker that falls outside the window once shifted is skipped, and so it is
                // removed below.
                if (frame + offset < FirstFrameDisplayed || frame + offset > LastFrameDisplayed)
                    continue;

                var element = prevMarkers.FirstOrDefault(x => x.Frame == frame);
                if (element == null)
                {
                    element = new SegmentMarker(frame)
                    {
                        IsEndMarker = DisplayMode == AudioBlockDisplayMode.Playback && frame == endFrame
                    };
                    _audioBlocksCanvas.Children.Add(element);
                }

                double transformFrame = FrameCoefficient * (frame - FirstFrameDisplayed + offset);
                // Resume markers start at the break, while other markers end at it, being shifted
                // left by the marker's width.
                Canvas.SetLeft(element, element.IsResume ? transformFrame : transformFrame - element.ActualWidth);
                prevMarkers.Remove(element);
            }

            foreach (var element in prevMarkers)
            {
                _audioBlocksCanvas.Children.Remove(element);
            }
        }

        /// <summary>
        /// Overview only: sizes a window to the highlighted frame range and centres it on
        /// FramePosition.
        /// </summary>
        private void DrawPositionWindow()
        {
            if (DisplayMode != AudioBlockDisplayMode.Overview)
                return;

            var element = _audioBlocksCanvas.GetChildren<PositionWindow>().FirstOrDefault();
            if (element == null)
            {
                element = new PositionWindow();
                _audioBlocksCanvas.Children.Add(element);
            }

            element.Width = FrameCoefficient * (HighlightEndFrame - HighlightStartFrame);
            Canvas.SetLeft(element, FrameCoefficient * (FramePosition - FirstFrameDisplayed) - element.ActualWidth / 2);
        }

        /// <summary>
        /// Overview only: spans from the mark-in frame to the mark-out frame or, while no mark-out
        /// is set (0), to the current position, with fixed pixel amounts added to each width. If
        /// mark-out falls at or before mark-in, the width keeps its previous value.
        /// </summary>
        private void DrawOverviewMarkInOut()
        {
            if (DisplayMode != AudioBlockDisplayMode.Overview)
                return;

            var element = _audioBlocksCanvas.GetChildren<OverviewMarkInOut>().FirstOrDefault();
            if (element == null)
            {
                element = new OverviewMarkInOut();
                _audioBlocksCanvas.Children.Add(element);
            }

            // Example at 25 fps: a mark-in of 4.2 s truncates to frame 105.
            int actualMarkInFrame = (int)(MarkInMarker * _settings.FramesPerSecond);
            if (MarkOutMarker != 0)
            {
                int actualMarkOutFrame = (int)(MarkOutMarker * _settings.FramesPerSecond);
                if (actualMarkOutFrame > actualMarkInFrame)
                {
                    element.Width = FrameCoefficient * (actualMarkOutFrame - actualMarkInFrame) + 7;
                }
            }
            else
            {
                if (FramePosition - FirstFrameDisplayed < actualMarkInFrame)
                {
                    element.Width = 7;
                }
                else
                {
                    element.Width = FrameCoefficient * (FramePosition - FirstFrameDisplayed - actualMarkInFrame) + 9;
                }
            }

            // FirstFrameDisplayed is not subtracted, since the Overview window starts at frame 0.
            Canvas.SetLeft(element, FrameCoefficient * (actualMarkInFrame));
        }

        /// <summary>
        /// Record and Playback counterpart of DrawOverviewMarkInOut: the same width rules with
        /// other pixel additions, and a left edge measured from FirstFrameDisplayed so the span
        /// scrolls with the window.
        /// </summary>
        private void DrawMainMarkInOut()
        {
            if (DisplayMode == AudioBlockDisplayMode.Overview)
                return;

            var element = _audioBlocksCanvas.GetChildren<MainMarkInOut>().FirstOrDefault();
            if (element == null)
            {
                element = new MainMarkInOut();
                _audioBlocksCanvas.Children.Add(element);
            }

            int actualMarkInFrame = (int)(MarkInMarker * _settings.FramesPerSecond);
            if (MarkOutMarker != 0)
            {
                int actualMarkOutFrame = (int)(MarkOutMarker * _settings.FramesPerSecond);
                if (actualMarkOutFrame > actualMarkInFrame)
                {
                    element.Width = FrameCoefficient * (actualMarkOutFrame - actualMarkInFrame) + 12;
                }
            }
            else
            {
                if (FramePosition < actualMarkInFrame)
                {
                    element.Width = 12;
                }
                else
                {
                    element.Width = FrameCoefficient * (FramePosition - actualMarkInFrame) + 14;
                }
            }
            Canvas.SetLeft(element, FrameCoefficient * (actualMarkInFrame - FirstFrameDisplayed));
        }

        /// <summary>
        /// Overview only: adds the background element once; it is not moved or resized here.
        /// </summary>
        private void DrawOverviewBackground()
        {
            if (DisplayMode != AudioBlockDisplayMode.Overview)
                return;
            var element = _audioBlocksCanvas.GetChildren<OverviewBackground>().FirstOrDefault();
            if (element == null)
            {
                element = new OverviewBackground();
                _audioBlocksCanvas.Children.Add(element);
            }
        }

        /// <summary>
        /// Not shown in Record. The marker's right edge sits at FramePosition, and Overview moves
        /// it 3 units right; IsOverall is set only when the marker is created.
        /// </summary>
        private void DrawPositionMarker()
        {
            if (DisplayMode == AudioBlockDisplayMode.Record)
                return;
            var element = _audioBlocksCanvas.GetChildren<PositionMarker>().FirstOrDefault();
            if (element == null)
            {
                element = new PositionMarker()
                {
                    IsOverall = DisplayMode == AudioBlockDisplayMode.Overview
                };
                _audioBlocksCanvas.Children.Add(element);
            }
            if (DisplayMode == AudioBlockDisplayMode.Overview)
            {
                Canvas.SetLeft(element, FrameCoefficient * (FramePosition - FirstFrameDisplayed) - element.ActualWidth + 3);
            }
            else
            {
                Canvas.SetLeft(element, FrameCoefficient * (FramePosition - FirstFrameDisplayed) - element.ActualWidth);
            }
        }

        /// <summary>
        /// Centre line of a channel's row; TopPadding 10, ChannelHeight 20 and index 1 give 10 +
        /// 1.5 × 20 = 40.
        /// </summary>
        private double GetChannelLineYPosition(int channelIndex)
        {
            return TopPadding + ((channelIndex + 0.5) * ChannelHeight);
        }

        /// <summary>
        /// Outside Overview a block is centred on its channel line (40 − AudioBlockHeight / 2 in
        /// that example); in Overview, rows of AudioBlockHeight are stacked under TopPadding.
        /// </summary>
        private double GetAudioBlockTop(int channelIndex)
        {
            if (DisplayMode != AudioBlockDisplayMode.Overview)
                return GetChannelLineYPosition(channelIndex) - AudioBlockHeight / 2;
            return (AudioBlockHeight * channelIndex) + TopPadding;
        }

        /// <summary>
        /// Segment start positions in seconds, or none when unset; without includeStart the first
        /// position is skipped, leaving only the breaks between segments.
        /// </summary>
        private IEnumerable<double> SafeSegmentPositions(bool includeStart) => SegmentPositions == null
            ? Enumerable.Empty<double>()
            : (!includeStart ? SegmentPositions.Skip(1) : SegmentPositions);

        /// <summary>
        /// Seconds become frames by truncation, so 3.99 s at 25 fps is frame 99.
        /// </summary>
        private IEnumerable<int> SegmentFrames(bool includeStart) => SafeSegmentPositions(includeStart).Select(t => (int)(t * _settings.FramesPerSecond));

        /// <summary>
        /// Half-open range: start is excluded and end is included.
        /// </summary>
        private IEnumerable<int> SegmentFramesInRange(int start, int end, bool includeStart) => SegmentFrames(includeStart).Where(f => start < f && f <= end);

        /// <summary>
        /// How far a frame is shifted to open segment gaps: the signed number of breaks between it
        /// and the anchor, times one gap in frames.
        /// </summary>
        private double GetBlockFrameOffset(int frame) => GetFrameOffsetCountShared(frame) * PauseGapFrameEquivalent;

        /// <summary>
        /// Segment markers are shifted one gap less than a block at the same frame.
        /// </summary>
        private double GetPauseFrameOffset(int frame) => (GetFrameOffsetCountShared(frame) - 1) * PauseGapFrameEquivalent;

        /// <summary>
        /// Counts breaks between a frame and the mode's anchor. Record anchors at
        /// LastFrameDisplayed, so frames move left one gap per later break and the live edge stays
        /// put. Playback anchors at FramePosition: earlier frames move left, later ones right.
        /// Example in Record with breaks at 500 and 1000 and Last 1500: frame 400 gets -2, 700 gets
        /// -1, and 1200 gets 0.
        /// </summary>
        private int GetFrameOffsetCountShared(int frame)
        {
            switch (DisplayMode)
            {
                case AudioBlockDisplayMode.Record:
                    return -SegmentFramesInRange(frame, LastFrameDisplayed, false).Count();
                case AudioBlockDisplayMode.Playback:
                    if (frame < FramePosition)
                    {
                        return -SegmentFramesInRange(frame, FramePosition, false).Count();
                    }
                    else
                    {
                        return SegmentFramesInRange(FramePosition, frame, false).Count();
                    }
            }
            return 0;
        }

        /// <summary>
        /// Example: FrameCoefficient 0.5 makes one gap 28 frames wide.
        /// </summary>
        private double PauseGapFrameEquivalent => 14 / FrameCoefficient; // i.e. size of Segment marker (14 units) converted to frames (at the current zoom level)

        /// <summary>
        /// A positive wheel delta zooms in.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            HandleZoom(e.Delta > 0);
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Changes the window by one fiftieth of its length, at least 1 s, and zooming in stops
        /// once the window is 10 s or less. Overview ignores zoom. Example: a 300 s window steps by
        /// 6 s, a 20 s window by 1 s, and the result still passes through the SecondsToDisplay
        /// clamp.
        /// </summary>
        public void HandleZoom(bool zoomingIn)
        {
            if (DisplayMode != AudioBlockDisplayMode.Overview)
            {
                var zoomStep = SecondsToDisplay / 50;
                if (zoomStep < 1)
                    zoomStep = 1;
                if (!zoomingIn)
                {
                    SecondsToDisplay += zoomStep;
                }
                else if (SecondsToDisplay > 10)
                {
                    SecondsToDisplay -= zoomStep;
                }
            }
        }

        /// <summary>
        /// In Playback or Record, a double-click on a block seeks to the block's start. Otherwise,
        /// in Overview or Playback, a click inside the canvas is turned from x into a frame and
        /// then into seconds.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if ((DisplayMode == AudioBlockDisplayMode.Playback || DisplayMode == AudioBlockDisplayMode.Record) && e.OriginalSource is AudioBlockElement originalSourceBlock)
            {
                var frame = originalSourceBlock.AudioBlockVisual.StartPosition;
                // The block keeps its real start frame; the display gap offset is only added when it
                // is drawn, so the reported time is that frame in seconds.
                PlaybackSkipTriggered?.Invoke((double)frame / _settings.FramesPerSecond);
            }
            else if (DisplayMode == AudioBlockDisplayMode.Overview || DisplayMode == AudioBlockDisplayMode.Playback)
            {
                Point pt;
                double width, height;
                // Position and size are read under the refresh lock so that both come from one
                // canvas state.
                lock (_refreshLock)
                {
                    pt = e.GetPosition(_audioBlocksCanvas);
                    width = _audioBlocksCanvas.ActualWidth;
                    height = _audioBlocksCanvas.ActualHeight;
                }

                if (pt.X < 0 || pt.X > width || pt.Y < 0 || pt.Y > height)
                    return;

                // Example: First 250, FrameCoefficient 0.5 and x 100 give frame 450.
                var frame = (int)(FirstFrameDisplayed + (pt.X / FrameCoefficient));
                // In Playback the drawn content is shifted by the gap offset, so the offset at the
                // clicked frame is subtracted to get back to recording time; Overview has no gaps.
                var offset = DisplayMode == AudioBlockDisplayMode.Overview ? frame : frame - GetBlockFrameOffset(frame);
                PlaybackSkipTriggered?.Invoke(offset / _settings.FramesPerSecond);
            }
            base.OnMouseDoubleClick(e);
        }
    }
}
