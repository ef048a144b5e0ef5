using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmSyncProgress.xaml
    /// </summary>
    public partial class frmSyncProgress : Window
    {
        /// <summary>
        /// Only the time of day is kept, not the date.
        /// </summary>
        TimeSpan StartTime;

        System.Windows.Threading.DispatcherTimer progressTimer;
        private string _itemName;

        /// <summary>
        /// Gets or sets Display Name
        /// </summary>
        public string ItemName
        {
            get { return _itemName; }
            set { _itemName = value; }
        }

        public frmSyncProgress
            (
            ) : base()
        {
            InitializeComponent();

            // Create a timer
            progressTimer = new System.Windows.Threading.DispatcherTimer();

            // Subscribe to the tick event. This occurs each time the timer's interval elapses.
            progressTimer.Tick += new EventHandler(OnTick);

            // Stop the timer when the window is closed.
            this.Closed += (s, e) => progressTimer.Stop();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Call the method to update the clock display.
            this.Dispatcher.Invoke(() =>
            {
                // Get the time passed since the timer was started
                var time = StartTime.Subtract(System.DateTime.Now.TimeOfDay);

                // Format and display the TimeSpan value.
                lblTimer.Content = time.ToString(@"hh\:mm\:ss");
            });
        }

        /// <summary>
        /// Label ticks begin here; ItemName is stored but not shown.
        /// </summary>
        public void Start()
        {
            StartTime = DateTime.Now.TimeOfDay;
            progressTimer.Start();
        }
    }
}
