/*
 * A message dialog whose title, message and submit text are set through properties that write
 * straight into the named controls. OkClicked records which button closed it.
 */
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmFetchMessageBox.xaml
    /// </summary>
    public partial class frmFetchMessageBox : Window
    {
        private string _submitText;
        /// <summary>
        /// These setters write to controls created by InitializeComponent, so assign them after
        /// construction, as an object initializer does.
        /// </summary>
        public string SubmitText
        {
            get { return _submitText; }
            set
            {
                _submitText = value;
                btnSubmit.Content = value;
            }
        }

        /// <summary>
        /// CancelText is only stored; its setter leaves the cancel button unchanged.
        /// </summary>
        private string _cancelText;

        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                _cancelText = value;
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
            }
        }

        /// <summary>
        /// True only when the submit button closed the dialog; cancel or any other way of closing
        /// leaves it false.
        /// </summary>
        public bool OkClicked { get; set; }

        public frmFetchMessageBox()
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
