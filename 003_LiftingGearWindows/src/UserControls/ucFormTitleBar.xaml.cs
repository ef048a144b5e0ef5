/*
 * Title bar for forms that shows a title in lblTitle and raises OnCloseClick when the close icon
 * is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucFormTitleBar.xaml
    /// </summary>
    public partial class ucFormTitleBar : UserControl
    {
        public string Title
        {
            get
            {
                // Returns the label content's ToString text, so it expects the content to have
                // been set.
                return lblTitle.Content.ToString();
            }
            set
            {
                lblTitle.Content = value;
            }
        }

        public ucFormTitleBar()
        {
            InitializeComponent();
        }

        public event EventHandler OnCloseClick;

        private void icoClose_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Raised with a null sender and null arguments.
            OnCloseClick?.Invoke(null, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
