/*
 * Provides the same picture slot handlers as the item detail form, plus input rules for the
 * quarantine form. Date pickers swallow every key press, and integer-only text boxes accept only
 * typed or pasted text that int.TryParse accepts.
 */
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucQuarantine.xaml
    /// </summary>
    public partial class ucQuarantine : UserControl
    {
        #region Constructor

        public ucQuarantine()
        {
            InitializeComponent();
        }

        #endregion

        #region Image Events

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] pictures = (string[])e.Data.GetData(DataFormats.FileDrop);
                int index = Convert.ToInt32(img.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(index, pictures);
            }
        }
        #endregion

        #region DatePicker events
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key handled stops dates from being typed, so they can only be chosen
            // from the calendar, and keys such as Tab are swallowed as well.
            e.Handled = true;
        }
        #endregion

        #region Integer Only TextBox Events
        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each composition is checked on its own, usually one character: "7" passes and "a" or
            // "." is blocked; a lone "-" fails to parse, so a minus sign cannot be typed.
            e.Handled = !int.TryParse(e.Text, out _);
        }

        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // The whole pasted string must parse as an int: "123" is allowed, but "12.5" or
                // "99999999999" (which overflows) is cancelled; the text already in the box is not
                // considered.
                if (!int.TryParse(text, out _))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // A paste with no string form is cancelled outright.
                e.CancelCommand();
            }
        }
        #endregion
    }
}
