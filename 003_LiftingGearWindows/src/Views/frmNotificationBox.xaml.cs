/*
 * Shows a short notification whose text and green or red background are set through properties,
 * places it at the bottom-right of the primary screen, and closes it three seconds after it loads.
 * Positioning is queued at idle priority so the window has a presentation source and a measured
 * size by the time it runs.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmNotificationBox.xaml
    /// </summary>
    public partial class frmNotificationBox : Window
    {

        #region Public Properties

        private bool _success = false;
        public string NotificationText { get { return NotifText.Text; } set { NotifText.Text = value; } }
        public bool Success
        {
            get { return _success; }
            set
            {
                _success = value;
                if (value)
                {
                    // The brush is looked up by resource key, so GreenColor and RedColor must be
                    // reachable from this window or FindResource throws.
                    bdr.Background = (System.Windows.Media.SolidColorBrush)this.FindResource("GreenColor");
                }
                else
                {
                    bdr.Background = (System.Windows.Media.SolidColorBrush)this.FindResource("RedColor");
                }
            }
        }

        #endregion Public Properties

        #region Constructor

        public frmNotificationBox
            (
            )
        {
            InitializeComponent();
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                try
                {
                    double Width = SystemParameters.PrimaryScreenWidth;
                    double Height = SystemParameters.PrimaryScreenHeight;
                    if (PresentationSource.FromVisual(this) != null)
                    {
                        // The screen size goes through the from-device transform before alignment;
                        // for example a 1280x720 result and a 300x80 window give Left 980 and Top
                        // 610, 30 units above the bottom edge.
                        var dpiMatrix = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                        var dpi = dpiMatrix.Transform(new System.Windows.Point(Width, Height));
                        Left = dpi.X - this.ActualWidth;
                        Top = dpi.Y - this.ActualHeight - 30;
                    }
                }
                catch (Exception)
                {
                }
            }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Threading.DispatcherTimer t = new System.Windows.Threading.DispatcherTimer();
            t.Tick += new EventHandler(dispatcherTimer_Tick);
            t.Interval = new System.TimeSpan(0, 0, 3);
            t.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            this.Close();
        }

        #endregion Constructor
    }
}
