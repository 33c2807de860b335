/*
 * Shows a busy indicator made of nine dots of falling opacity, which are placed on a ring when the
 * canvas loads and then turned in 36-degree steps by a dispatcher timer, with a status line below
 * them. Visibility drives the cycle. Becoming visible sets the application-wide wait cursor and
 * starts the timer. Becoming hidden or being unloaded stops the timer, clears the cursor override
 * and clears the status text. Callers set that text through a write-only property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace AntennaSharingHub_ConfigurationTool
{
    public partial class LoadingWait : UserControl
    {
        /// <summary>
        /// The timer runs at ContextIdle priority, so its ticks wait behind input, rendering and
        /// background dispatcher work.
        /// </summary>
        readonly DispatcherTimer animationTimer;

        public LoadingWait()
        {
            // initialize the control tree
            InitializeComponent();

            // initialize the animation timer
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
            // Each 75 ms tick adds 36 degrees, which gives one full turn every 750 ms.
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
        }

        public string UpdateTextFieldValue
        {
            set
            {
                UpdateTextField.Text = value;
            }
        }

        private void Start()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // The handler is attached here and detached in Stop, so alternating show and hide
            // never stacks handlers.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            // OverrideCursor applies to the whole application; clearing it gives every window its
            // own cursors back.
            Mouse.OverrideCursor = null;

            animationTimer.Tick -= HandleAnimationTick;

            // reset the text
            UpdateTextField.Text = string.Empty;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            const double offset = Math.PI;
            // The slots are 36 degrees apart, but only nine dots exist, which leaves one empty
            // slot as the gap in the ring.
            const double step = Math.PI * 2 / 10.0;

            SetPosition(C0, offset, 0, step);
            SetPosition(C1, offset, 1, step);
            SetPosition(C2, offset, 2, step);
            SetPosition(C3, offset, 3, step);
            SetPosition(C4, offset, 4, step);
            SetPosition(C5, offset, 5, step);
            SetPosition(C6, offset, 6, step);
            SetPosition(C7, offset, 7, step);
            SetPosition(C8, offset, 8, step);
        }

        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // With offset π, C0 gets sin π = 0 and cos π = -1, so it sits at Left 50, Top 0, the
            // top center. Corners range from 0 to 100, so the 20-pixel dots fill the 120-pixel
            // canvas around its center, the rotation origin.
            ellipse.SetValue(Canvas.LeftProperty, 50 + Math.Sin(offset + posOffSet * step) * 50);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(offset + posOffSet * step) * 50);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            // This covers removal while still visible, so the wait cursor is not left set.
            Stop();
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }
    }
}
