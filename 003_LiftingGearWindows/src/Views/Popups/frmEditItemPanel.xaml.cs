/*
 * Holds ImageData, a plain holder for a picture's path, name and description, and an item edit
 * window whose numeric text boxes accept only digits with at most one decimal point. Typed and
 * pasted text are each checked by building the text the box would hold after the edit and testing
 * it against a pattern; the Loaded handler attaches the paste check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.Views.Popups
{
    public class ImageData
    {
        public string ImagePath { get; set; }
        public string PictureName { get; set; }
        public string Description { get; set; }

    }

    /// <summary>
    /// Lógica de interacción para frmEditItemPanel.xaml
    /// </summary>
    public partial class frmEditItemPanel : Window
    {
        public frmEditItemPanel()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void NumericOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                e.Handled = true;
                return;
            }

            int selStart = tb.SelectionStart;
            int selLength = tb.SelectionLength;
            string current = tb.Text ?? string.Empty;

            // The selection is replaced by the input: with "12.5", selection start 1 and length 2,
            // typing "7" gives "1" + "7" + "5" = "175".
            string after = current.Substring(0, selStart) + e.Text + current.Substring(selStart + selLength);

            var regex = new System.Text.RegularExpressions.Regex(@"^\d*(\.\d*)?$");
            // Setting Handled to true drops the keystroke; this pattern accepts an empty or
            // dot-first result such as ".".
            e.Handled = !regex.IsMatch(after);
        }

        private void NumericTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is TextBox tb))
                return;

            // Removing first keeps a single handler attached when Loaded fires again, as it can
            // when the box is reloaded.
            DataObject.RemovePastingHandler(tb, new DataObjectPastingEventHandler(OnNumericTextBoxPasting));
            DataObject.AddPastingHandler(tb, new DataObjectPastingEventHandler(OnNumericTextBoxPasting));
        }

        private void OnNumericTextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                e.CancelCommand();
                return;
            }

            if (!e.DataObject.GetDataPresent(typeof(string)))
            {
                e.CancelCommand();
                return;
            }

            string pasteText = (string)e.DataObject.GetData(typeof(string)) ?? string.Empty;

            int selStart = tb.SelectionStart;
            int selLength = tb.SelectionLength;
            string current = tb.Text ?? string.Empty;

            string candidate = current.Substring(0, selStart) + pasteText + current.Substring(selStart + selLength);

            // Unlike typing, a paste must leave at least one digit before the dot, so pasting ".5"
            // into an empty box is cancelled.
            var regex = new System.Text.RegularExpressions.Regex(@"^\d+(\.\d*)?$");
            if (!regex.IsMatch(candidate))
                e.CancelCommand();
        }
    }
}
