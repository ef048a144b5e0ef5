/*
 * Progress window that shows a percentage, status text, elapsed time, an optional internet warning
 * and a cancel button, all driven by properties the caller sets. Each setter stores the value,
 * raises PropertyChanged when it differs, then writes the matching control through
 * Dispatcher.Invoke so worker threads can update it. Callers call Start to begin the elapsed-time
 * clock. Pressing cancel disables the button, shows a waiting message and raises CancelRequested,
 * leaving the actual stopping to the subscriber.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmProgressBar.xaml
    /// </summary>
    public partial class frmProgressBar : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private int _progress;
        private string _elapsedTime;
        private string _statusText;
        private DateTime _startTime;
        private bool _IsIndeterminate;
        private bool _isCancelEnabled;
        private bool _isCancelVisible;
        private bool _showInternetWarning;

        private DispatcherTimer progressTimer;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CancelRequested;

        /// <summary>
        /// Returns true only when the value changed; the property setters ignore the result and
        /// refresh their controls every time.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                return true;
            }

            return false;
        }

        public int Progress
        {
            get => _progress;
            set
            {
                SetProperty(ref _progress, value);
                Dispatcher.Invoke(() =>
                {
                    pbProgress.Value = Progress;
                    lblProgress.Content = Progress.ToString();
                });
            }
        }
        public bool IsIndeterminate
        {
            get => _IsIndeterminate;
            set
            {
                SetProperty(ref _IsIndeterminate, value);

                Dispatcher.Invoke(() =>
                {
                    // Indeterminate mode replaces the number with a text label; switching back
                    // redisplays the last Progress value.
                    lblProgress.Content = value ? "Processing ..." : Progress.ToString();
                });
            }
        }
        public string ElapsedTime
        {
            get => _elapsedTime;
            set
            {
                SetProperty(ref _elapsedTime, value);
                Dispatcher.Invoke(() =>
                {
                    lblTimer.Content = ElapsedTime;
                });
            }
        }
        public string StatusText
        {
            get => _statusText;
            set
            {
                SetProperty(ref _statusText, value);
                Dispatcher.Invoke(() =>
                {
                    // Null, empty or whitespace status falls back to a generic placeholder.
                    lblStatus.Content = String.IsNullOrWhiteSpace(StatusText) ? "Processing..." : StatusText;
                });
            }
        }

        public bool IsCancelEnabled
        {
            get => _isCancelEnabled;
            set
            {
                SetProperty(ref _isCancelEnabled, value);
                Dispatcher.Invoke(() =>
                {
                    btnCancel.IsEnabled = value;
                });
            }
        }

        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set
            {
                SetProperty(ref _isCancelVisible, value);
                Dispatcher.Invoke(() =>
                {
                    btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                });
            }
        }

        public bool ShowInternetWarning
        {
            get => _showInternetWarning;
            set
            {
                SetProperty(ref _showInternetWarning, value);
                Dispatcher.Invoke(() => tbInternetWarning.Visibility = value ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        public DateTime StartTime
        {
            get => _startTime;
            set => SetProperty(ref _startTime, value);
        }

        public frmProgressBar(
            ) : base(
            )
        {
            InitializeComponent();
            // DataContext is the window itself, so XAML bindings can read these properties
            // directly.
            DataContext = this;

            // No Interval is set, so the DispatcherTimer keeps its default of zero and ticks as
            // often as the dispatcher allows.
            progressTimer = new DispatcherTimer();
            progressTimer.Tick += new EventHandler(OnTick);
            // Stops the clock on close so ticks no longer update a closed window.
            Closed += (s, e) => progressTimer.Stop();

            // Set before the window loads; Window_Loaded reapplies these flags to the button.
            IsCancelEnabled = true;
            IsCancelVisible = true;
        }

        private void OnTick(
            object sender,
            EventArgs e
            )
        {
            TimeSpan timeElapsed = DateTime.Now.Subtract(StartTime);
            // TimeSpan.ToString gives hh:mm:ss with a fractional part after a dot, e.g.
            // 00:01:05.1234567, which is cut to 00:01:05; with no dot found the display is not
            // updated.
            int _PrecisionToRemove = timeElapsed.ToString().IndexOf(".");
            if (_PrecisionToRemove >= 0)
                ElapsedTime = timeElapsed.ToString().Remove(_PrecisionToRemove, timeElapsed.ToString().Length - timeElapsed.ToString().IndexOf("."));
        }

        private void Window_Loaded(
            object sender,
            RoutedEventArgs e
            )
        {
            StartTime = DateTime.Now;

            // Resets the displays on load; Start sets StartTime again, which restarts the clock
            // reference.
            Progress = 0;
            ElapsedTime = "00:00:00";
            // Keeps any status text a caller set before showing the window.
            StatusText = String.IsNullOrWhiteSpace(StatusText) ? "Preparing..." : StatusText;

            btnCancel.Visibility = IsCancelVisible ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.IsEnabled = IsCancelEnabled;
        }

        public void Start()
        {
            // Resetting StartTime here makes elapsed time count from Start, not from when the
            // window loaded.
            StartTime = DateTime.Now;
            progressTimer.Start();
        }

        public void SetCancelRequestedState()
        {
            IsCancelEnabled = false;

            Dispatcher.Invoke(() =>
            {
                btnCancel.Content = "Cancelling...";
                lblStatus.Content = "Cancel requested. Please wait while the current safe operation finishes...";
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled before the event fires, so repeated clicks cannot raise
            // CancelRequested again.
            SetCancelRequestedState();
            CancelRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
