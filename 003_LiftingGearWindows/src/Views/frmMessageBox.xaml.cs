using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmMessageBox.xaml
    /// </summary>
    public partial class frmMessageBox : Window
    {
        private string _submitText;
        public string SubmitText
        {
            get { return _submitText; }
            set
            {
                _submitText = value;
                btnSubmit.Content = value;
            }
        }

        private string _cancelText;

        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
                // With text, the cancel button shows and submit takes one column with a 6-unit
                // right gap. Blank text hides cancel and lets submit span both columns with no
                // margin.
                bool isCanceltxt = !string.IsNullOrWhiteSpace(value);
                btnCancel.Content = value;
                btnCancel.Visibility = isCanceltxt ? Visibility.Visible : Visibility.Collapsed;
                Grid.SetColumnSpan(btnSubmit, isCanceltxt ? 1 : 2);
                btnSubmit.Margin = isCanceltxt ? new Thickness(0, 0, 6, 0) : new Thickness(0);
            }
        }

        private string _boxTitle;

        public string BoxTitle
        {
            get { return _boxTitle; }
            set
            {
                _boxTitle = value;
                lblTitle.Content = value;
            }
        }
        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                tbMessage.Text = value;
                // Short messages are centred and long ones left aligned, with the switch at 120
                // characters: a 50-character message is centred, a 150-character one goes left.
                tbMessage.TextAlignment = string.IsNullOrWhiteSpace(value) || value.Length < 120 ? TextAlignment.Center : TextAlignment.Left;
            }
        }

        /// <summary>
        /// Set true only by the submit button.
        /// </summary>
        public bool OkClicked { get; set; }

        public frmMessageBox()
        {
            InitializeComponent();
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            this.OkClicked = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.OkClicked = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
