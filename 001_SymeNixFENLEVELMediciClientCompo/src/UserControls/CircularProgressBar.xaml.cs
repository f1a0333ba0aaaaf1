/*
 * A spinner of nine ellipses that, once the control becomes visible, waits StartupDelay
 * milliseconds under a wait cursor and then rotates the whole ring in 36-degree steps on a
 * render-priority DispatcherTimer. One timer serves both phases: StartDelay hooks StartSpinning,
 * which on its first tick swaps itself for HandleAnimationTick and resets the interval. Hiding or
 * unloading the control stops the timer, unhooks the rotation handler and makes the control
 * transparent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls
{
    /// <summary>
    /// Interaction logic for CircularProgressBar.xaml
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        public static readonly DependencyProperty StartupDelayProperty =
            DependencyProperty.Register("StartupDelay", typeof (int), typeof (CircularProgressBar),
                                                          new PropertyMetadata(0));

        public static readonly DependencyProperty RotationsPerMinuteProperty =
            DependencyProperty.Register("RotationsPerMinute", typeof(double), typeof(CircularProgressBar),
                                                          new PropertyMetadata(120d));

        /// <summary>
        /// Shared by the delay phase and the spin phase; which phase is running depends on which
        /// Tick handler is attached.
        /// </summary>
        private readonly DispatcherTimer animationTimer;

        /// <summary>
        /// Cursor saved before the wait cursor is shown, put back in StartSpinning once the delay
        /// ends.
        /// </summary>
        private Cursor originalCursor;

        public CircularProgressBar()
        {
            InitializeComponent();

            animationTimer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher);
        }

        public int StartupDelay
        {
            get
            {
                return (int)GetValue(StartupDelayProperty);
            }
            set
            {
                SetValue(StartupDelayProperty, value);
            }
        }

        public double RotationsPerMinute
        {
            get
            {
                return (double)GetValue(RotationsPerMinuteProperty);
            }
            set
            {
                SetValue(RotationsPerMinuteProperty, value);
            }
        }

        private void StartDelay()
        {
            originalCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // StartupDelay is read as milliseconds; the default of 0 gives a zero interval.
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, StartupDelay);
            animationTimer.Tick += StartSpinning;
            animationTimer.Start();
        }

        private void StartSpinning(object sender, EventArgs e)
        {
            animationTimer.Stop();
            animationTimer.Tick -= StartSpinning;
            // At 36 degrees per tick a turn takes ten ticks, so the interval is 60000 / (10 * rpm)
            // ms; at the default 120 rpm that is 6000 / 120 = 50 ms per tick and 500 ms per turn.
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)(6000 / RotationsPerMinute));
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
            // After a stop Opacity is 0, so the ring stays invisible until the delay has passed
            // and this line runs.
            Opacity = 1;
            Mouse.OverrideCursor = originalCursor;
        }

        private void StopSpinning()
        {
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
            Opacity = 0;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // The modulo keeps the angle between 0 and 324: 324 + 36 = 360 wraps to 0.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36)%360;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            SetPosition(C0, 0);
            SetPosition(C1, 1);
            SetPosition(C2, 2);
            SetPosition(C3, 3);
            SetPosition(C4, 4);
            SetPosition(C5, 5);
            SetPosition(C6, 6);
            SetPosition(C7, 7);
            SetPosition(C8, 8);
        }

        private void SetPosition(Ellipse ellipse, double sequence)
        {
            // Puts each ellipse's top-left corner on a circle of radius 50 around (50, 50), 36
            // degrees (0.2π) apart starting at π. Sequence 0 gives Left 50, Top 0; sequence 1
            // gives about Left 20.6, Top 9.5. Nine of the ten slots are filled, leaving one gap in
            // the ring.
            ellipse.SetValue(Canvas.LeftProperty, 50 + Math.Sin(Math.PI*(0.2*sequence + 1))*50);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(Math.PI*(0.2*sequence + 1))*50);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            StopSpinning();
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // In the designer neither the timer nor the wait cursor is started.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            var isVisible = (bool) e.NewValue;

            if (isVisible)
            {
                StartDelay();
            }
            else
            {
                StopSpinning();
            }
        }
    }
}
