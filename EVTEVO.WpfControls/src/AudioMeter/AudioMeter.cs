/*
 * Draws a level meter by computing bar length, peak marker, threshold mark and clip flag as
 * read-only dependency properties, with drawing left to the style found through DefaultStyleKey
 * and the shape set by the control's aspect ratio. Setting Level runs OnLevelChanged, which shows
 * the value at once or, with EnforceRolloff, lets a timer lower the shown level in steps. Both
 * paths end in SetAudioMeterLevel, which sizes the bar, lifts the peak and sets Clipped. Four
 * DispatcherTimers share these fields: a 1 s peak hold, a 33 ms peak fall, a 2 s clip reset and
 * the level fall. All lengths stay 0 until the first OnRenderSizeChanged gives the control a size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace EVTEVO.WpfControls.AudioMeter
{
    /// <summary>
    /// Chosen from the control's aspect ratio in OnRenderSizeChanged and never set from outside,
    /// since the property's setter is private.
    /// </summary>
    public enum MeterOrientation
    {
        Vertical,
        Horizontal,
        Circular
    }

    public class AudioMeter : Control
    {
        /// <summary>
        /// Level currently shown, which lags behind Level while a rolloff is running; 1 fills the
        /// whole meter length.
        /// </summary>
        private float _rollingLevel;
        /// <summary>
        /// Drop per rolloff step in linear level, about 1/14.5.
        /// </summary>
        private const double RollingOffsetStep = 0.06896551724137931;
        /// <summary>
        /// Amount taken off _rollingLevel on each rolloff tick; set to RollingOffsetStep whenever a
        /// fall starts.
        /// </summary>
        private double _rollingOffset;
        /// <summary>
        /// Pixels the peak marker drops per 33 ms tick, a twentieth of the meter length, so a
        /// full-length peak falls to zero in about 20 ticks.
        /// </summary>
        private double _peakRolloffStep;
        public static readonly RoutedEvent ClickEvent;//the Click event declaration
        public static readonly DependencyProperty LevelProperty;
        public static readonly DependencyProperty ThresholdProperty;
        public static readonly DependencyProperty PeakBrushProperty;
        public static readonly DependencyProperty ClippedBrushProperty;
        public static readonly DependencyProperty EnforceRolloffProperty;
        private static readonly DependencyPropertyKey MeterOrientationPropertyKey;
        public static readonly DependencyProperty MeterOrientationProperty;
        private static readonly DependencyPropertyKey MeterSizePropertyKey;
        public static readonly DependencyProperty MeterSizeProperty;
        private static readonly DependencyPropertyKey MeterEllipseOffsetPropertyKey;
        public static readonly DependencyProperty MeterEllipseOffsetProperty;
        private static readonly DependencyPropertyKey PeakSizePropertyKey;
        public static readonly DependencyProperty PeakSizeProperty;
        private static readonly DependencyPropertyKey PeakEllipseOffsetPropertyKey;
        public static readonly DependencyProperty PeakEllipseOffsetProperty;
        private static readonly DependencyPropertyKey ThresholdSizePropertyKey;
        public static readonly DependencyProperty ThresholdSizeProperty;
        private static readonly DependencyPropertyKey ClippedPropertyKey;
        public static readonly DependencyProperty ClippedProperty;

        static AudioMeter()
        {
            // Bubbles up the element tree and is raised on each left button release over the
            // meter.
            ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AudioMeter));
            // No default is given, so Level starts at 0.
            LevelProperty = DependencyProperty.Register("Level", typeof(float), typeof(AudioMeter), new PropertyMetadata(OnLevelChanged));
            // Threshold is in decibels. The default of -18 dB is about 0.126 of the meter length.
            ThresholdProperty = DependencyProperty.Register("Threshold", typeof(double), typeof(AudioMeter), new PropertyMetadata(-18.0, OnThresholdPropertyChanged));
            PeakBrushProperty = DependencyProperty.Register("PeakBrush", typeof(Brush), typeof(AudioMeter));
            ClippedBrushProperty = DependencyProperty.Register("ClippedBrush", typeof(Brush), typeof(AudioMeter));
            // When true, drops in Level are shown as a stepped fall instead of a jump.
            EnforceRolloffProperty = DependencyProperty.Register("EnforceRolloff", typeof(bool), typeof(AudioMeter), new PropertyMetadata(false));
            // Read-only; stays Horizontal until the first size change.
            MeterOrientationPropertyKey = DependencyProperty.RegisterReadOnly("MeterOrientation", typeof(MeterOrientation), typeof(AudioMeter), new PropertyMetadata(MeterOrientation.Horizontal));
            MeterOrientationProperty = MeterOrientationPropertyKey.DependencyProperty;
            // Its callback recentres the bar ellipse in circular mode.
            MeterSizePropertyKey = DependencyProperty.RegisterReadOnly("MeterSize", typeof(double), typeof(AudioMeter), new PropertyMetadata(OnMeterSizeChanged));
            MeterSizeProperty = MeterSizePropertyKey.DependencyProperty;
            MeterEllipseOffsetPropertyKey = DependencyProperty.RegisterReadOnly("MeterEllipseOffset", typeof(double), typeof(AudioMeter), null);
            MeterEllipseOffsetProperty = MeterEllipseOffsetPropertyKey.DependencyProperty;
            // Its callback recentres the peak ellipse in circular mode.
            PeakSizePropertyKey = DependencyProperty.RegisterReadOnly("PeakSize", typeof(double), typeof(AudioMeter), new PropertyMetadata(OnPeakSizeChanged));
            PeakSizeProperty = PeakSizePropertyKey.DependencyProperty;
            PeakEllipseOffsetPropertyKey = DependencyProperty.RegisterReadOnly("PeakEllipseOffset", typeof(double), typeof(AudioMeter), null);
            PeakEllipseOffsetProperty = PeakEllipseOffsetPropertyKey.DependencyProperty;
            ThresholdSizePropertyKey = DependencyProperty.RegisterReadOnly("ThresholdSize", typeof(double), typeof(AudioMeter), null);
            ThresholdSizeProperty = ThresholdSizePropertyKey.DependencyProperty;
            // Becoming true starts the 2 s timer that clears it again.
            ClippedPropertyKey = DependencyProperty.RegisterReadOnly("Clipped", typeof(bool), typeof(AudioMeter), new PropertyMetadata(OnClippedChanged));
            ClippedProperty = ClippedPropertyKey.DependencyProperty;
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioMeter), new FrameworkPropertyMetadata(typeof(AudioMeter)));
        }

        /// <summary>
        /// All four timers tick on the dispatcher thread, so their handlers can set dependency
        /// properties directly.
        /// </summary>
        private readonly DispatcherTimer _clipTimer = new DispatcherTimer();
        private readonly DispatcherTimer _peakRolloffTimer = new DispatcherTimer();
        private readonly DispatcherTimer _peakTimer = new DispatcherTimer();
        private readonly DispatcherTimer _levelRolloffTimer = new DispatcherTimer();

        public AudioMeter()
        {
            // Clip flag held 2 s, peak held 1 s then lowered every 33 ms; the level fall waits 50
            // ms, and its later ticks are shortened to 4 ms.
            _clipTimer.Interval = TimeSpan.FromSeconds(2);
            _clipTimer.Tick += ClipTimer_Tick;
            _peakRolloffTimer.Interval = TimeSpan.FromMilliseconds(33);
            _peakRolloffTimer.Tick += PeakRolloffTimer_Tick;
            _peakTimer.Interval = TimeSpan.FromSeconds(1);
            _peakTimer.Tick += PeakTimer_Tick;
            _levelRolloffTimer.Interval = TimeSpan.FromMilliseconds(50);
            _levelRolloffTimer.Tick += LevelRolloffTimer_Tick;
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        // LEVEL
        public float Level
        {
            get { return (float)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        // THRESHOLD

        private static void OnThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Scales the new threshold to the current meter length; before layout that length is
            // 0, and OnRenderSizeChanged computes it again.
            var meter = (AudioMeter)d;
            meter.ThresholdSize = DecibelsToLinear(meter.Threshold) * meter.MeterLength;
        }

        public double Threshold
        {
            get { return (double)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        // PEAKBRUSH

        public Brush PeakBrush
        {
            get { return (Brush)GetValue(PeakBrushProperty); }
            set { SetValue(PeakBrushProperty, value); }
        }

        // CLIPPEDBRUSH

        public Brush ClippedBrush
        {
            get { return (Brush)GetValue(ClippedBrushProperty); }
            set { SetValue(ClippedBrushProperty, value); }
        }

        // ENFORCEROLLOFF

        public bool EnforceRolloff
        {
            get { return (bool)GetValue(EnforceRolloffProperty); }
            set { SetValue(EnforceRolloffProperty, value); }
        }


        // METERORIENTATION

        public MeterOrientation MeterOrientation
        {
            get { return (MeterOrientation)GetValue(MeterOrientationProperty); }
            private set { SetValue(MeterOrientationPropertyKey, value); }
        }


        public double MeterSize
        {
            get { return (double)GetValue(MeterSizeProperty); }
            private set { SetValue(MeterSizePropertyKey, value); }
        }


        public double MeterEllipseOffset
        {
            get { return (double)GetValue(MeterEllipseOffsetProperty); }
            private set { SetValue(MeterEllipseOffsetPropertyKey, value); }
        }


        public double PeakSize
        {
            get { return (double)GetValue(PeakSizeProperty); }
            private set { SetValue(PeakSizePropertyKey, value); }
        }


        public double PeakEllipseOffset
        {
            get { return (double)GetValue(PeakEllipseOffsetProperty); }
            private set { SetValue(PeakEllipseOffsetPropertyKey, value); }
        }

        public double ThresholdSize
        {
            get { return (double)GetValue(ThresholdSizeProperty); }
            private set { SetValue(ThresholdSizePropertyKey, value); }
        }


        public bool Clipped
        {
            get { return (bool)GetValue(ClippedProperty); }
            private set { SetValue(ClippedPropertyKey, value); }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {

            // A near-square box, within 0.1 px, counts as circular (100 by 100.05 does); otherwise
            // the longer side sets the axis. Orientation is set first because MeterLength reads it
            // below.
            if (Math.Abs(ActualWidth - ActualHeight) < 0.1)
                MeterOrientation = MeterOrientation.Circular;
            else if (ActualWidth > ActualHeight)
                MeterOrientation = MeterOrientation.Horizontal;
            else
                MeterOrientation = MeterOrientation.Vertical;

            _peakRolloffStep = MeterLength / 20;
            // Scaled along the same axis as the level.
            ThresholdSize = DecibelsToLinear(Threshold) * MeterLength;
            // The step is also set whenever a rolloff starts, so changing EnforceRolloff takes effect at
            // once.
            _rollingOffset = EnforceRolloff ? RollingOffsetStep : 0;
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Raised after the base handling, with this meter as the source.
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }

        private static void OnLevelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = sender as AudioMeter;
            // Shows a new level at once when rolloff is off or the level rose; only a drop with
            // EnforceRolloff keeps the old level and hands it to the fall timer.
            if (!obj.EnforceRolloff || (obj._rollingLevel <= obj.Level))
            {
                obj._rollingLevel = obj.Level;
                // Stops any fall in progress, since the shown level has caught up.
                obj._levelRolloffTimer.Stop();
            }
            else
            {
                // Restarts the fall with the full step and the 50 ms first delay, undoing the 4 ms
                // interval left by earlier ticks.
                obj._rollingOffset = RollingOffsetStep;
                obj._levelRolloffTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                obj._levelRolloffTimer.Start();
            }
            // On a drop this redraws the held _rollingLevel, so the bar stays put until the first
            // tick.
            obj.SetAudioMeterLevel(obj._rollingLevel);
        }

        private static void OnMeterSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (AudioMeter)sender;
            // Only circular mode centres the ellipse, using half the height the bar leaves free.
            // Example: height 100 and size 60 give an offset of 20.
            if (audioMeter.MeterOrientation == MeterOrientation.Circular)
                audioMeter.MeterEllipseOffset = (audioMeter.ActualHeight - (double)e.NewValue) / 2;
        }

        private static void OnPeakSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (AudioMeter)sender;
            // Same centring for the peak ellipse.
            if (audioMeter.MeterOrientation == MeterOrientation.Circular)
                audioMeter.PeakEllipseOffset = (audioMeter.ActualHeight - (double)e.NewValue) / 2;
        }

        private static void OnClippedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var audioMeter = (AudioMeter)sender;
            // Only a change to true restarts the 2 s countdown, and Stop then Start resets it.
            // Setting true while already true fires no callback, so the countdown runs from the
            // moment Clipped first became true.
            if ((bool)e.NewValue)
            {
                audioMeter._clipTimer.Stop();
                audioMeter._clipTimer.Start();
            }
        }

        void ClipTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: stopped on its first tick.
            _clipTimer.Stop();
            Clipped = false;
        }

        void PeakTimer_Tick(object sender, EventArgs e)
        {
            // After the 1 s hold the peak starts to fall; a higher bar in SetAudioMeterLevel stops
            // the fall again.
            _peakTimer.Stop();
            _peakRolloffTimer.Start();
        }

        void PeakRolloffTimer_Tick(object sender, EventArgs e)
        {
            // Drops one step while a whole step fits, then snaps to 0 and stops. Example: step 10
            // and peak 55 give 45, 35, 25, 15, 5, then 0.
            if (PeakSize >= _peakRolloffStep)
            {
                PeakSize -= _peakRolloffStep;
            }
            else
            {
                _peakRolloffTimer.Stop();
                PeakSize = 0;
            }
        }

        private void LevelRolloffTimer_Tick(object sender, EventArgs e)
        {
            // Stopped on each tick and restarted only while still falling, so each run makes one
            // step.
            _levelRolloffTimer.Stop();
            // Snaps to Level once Level has risen or lies within one step. Example: falling from
            // 0.8 to 0.2 with a 0.069 step, eight ticks reach about 0.248 and the ninth snaps to
            // 0.2.
            if ((Level >= _rollingLevel) || (_rollingLevel - _rollingOffset <= Level))
            {
                _rollingLevel = Level;
            }
            else
            {
                // Later steps come every 4 ms instead of after the first 50 ms.
                _levelRolloffTimer.Interval = TimeSpan.FromMilliseconds(4);
                _rollingLevel = (float)(_rollingLevel - _rollingOffset);
                _levelRolloffTimer.Start();
            }
            SetAudioMeterLevel(_rollingLevel);
        }

        /// <summary>
        /// Width when horizontal; circular and vertical both use the height. In circular mode width
        /// and height are nearly equal.
        /// </summary>
        private double MeterLength => MeterOrientation == MeterOrientation.Horizontal ? ActualWidth : ActualHeight;

        private void SetAudioMeterLevel(float useLevel)
        {
            // Bar length in pixels along the meter axis.
            MeterSize = useLevel * MeterLength;

            // A bar past the peak lifts the peak, stops its fall and starts the 1 s hold.
            if (MeterSize > PeakSize)
            {
                PeakSize = MeterSize;
                _peakRolloffTimer.Stop();
                _peakTimer.Start();
            }

            // Checks the incoming Level, not the shown one, so a clip is flagged even during a
            // fall.
            if (Level > 0.99)
                Clipped = true;
        }
        /// <summary>
        /// Converts decibels to a linear ratio, 10^(dB/20), written with Exp and Log. Example: -6
        /// dB gives about 0.501, and 0 dB gives 1.
        /// </summary>
        private static double DecibelsToLinear(double dB)
        {
            return Math.Exp(dB * (Math.Log(10) / 20));
        }
    }
}
