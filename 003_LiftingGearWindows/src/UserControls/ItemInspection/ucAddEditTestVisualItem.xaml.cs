/*
 * Code-behind for editing a test or visual inspection item held in
 * ItemDetailViewModel.CurrentTestVisualItem. On load, the sub-category list is filled from the
 * chosen categories and the stored sub-category is reselected. Choosing a sub-category writes its
 * Tag to the item and to DisplayMode, then refilters the tests offered. Choosing a test links it
 * and refilters again. The other handlers cover picture slots, the next-exam period, read-only
 * date pickers and integer-only text input.
 */
using System.Linq;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditTestVisualItem.xaml
    /// </summary>
    public partial class ucAddEditTestVisualItem : UserControl
    {
        public ucAddEditTestVisualItem()
        {
            InitializeComponent();

            // Same thread-wide short date pattern change as in the container editor; it affects
            // every control on this thread.
            var ci = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            Thread.CurrentThread.CurrentCulture = ci;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) 
        {
            if (this.DataContext != null)     //set select subvistype when this UserControl  Loads
            {
                var vm = (ItemDetailViewModel)DataContext;
                // Keeps the categories whose id is TestAndVisual or whose trimmed name is "Load
                // Test". If SelectedCategories is null, FillSubCategories receives null.
                ItemCategoryList.FillSubCategories(lbSubCategory, vm.SelectedCategories?.Where(x => x.CategoryId == (int)ItemCategoryType.TestAndVisual || x.CategoryName?.Trim() == "Load Test"));

                // Only a positive stored id is searched for. Selecting the match fires
                // lbSubCategory_SelectionChanged, which writes the id back and refilters the
                // tests. If no item matches, nothing is selected and the id is kept.
                if (vm.CurrentTestVisualItem.SubCategoryId > 0)
                {
                    foreach (ListBoxItem ownerEquipType in lbSubCategory.Items)
                    {
                        if (Convert.ToInt32(ownerEquipType.Tag) == vm.CurrentTestVisualItem.SubCategoryId)
                        {
                            ownerEquipType.IsSelected = true;
                            // Stops at the first item whose Tag matches, so at most one
                            // sub-category gets selected.
                            return;
                        }
                    }
                }
                else vm.CurrentTestVisualItem.SubCategoryId = 0;
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)    
            {
                var vm = (ItemDetailViewModel)DataContext;
                // The first selected item wins. A Tag of "3", for example, sets SubCategoryId to 3
                // and DisplayMode to "3".
                foreach (ListBoxItem c in lbSubCategory.Items)
                {
                    if (c.IsSelected)
                    {
                        vm.CurrentTestVisualItem.SubCategoryId = Convert.ToInt32(c.Tag);
                        vm.DisplayMode = c.Tag.ToString();
                        break;
                    }
                }
                // Runs even when nothing is selected, so the offered tests always follow the
                // current SubCategoryId.
                vm.FilterTestsPerformedForCurrentSubCategory();
            }

        }

        private void cboTests_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A test chosen from the sub-category's tests is linked to the item and leaves the
            // list; the item's save stores the links.
            var test = cboTests.SelectedItem as DORVERIX.Entities.TestsPerformedModel;
            // Returning on a null selection means a cleared combo adds nothing to LinkedTests.
            if (test == null || DataContext == null) return;
            var vm = (ItemDetailViewModel)DataContext;
            vm.LinkedTests.Add(test);
            vm.FilterTestsPerformedForCurrentSubCategory();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var img = (Image)sender;

            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)DataContext;
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }

        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var img = (Image)sender;


            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // The dropped file paths go to the view model with the slot index taken from the
                // image's Tag.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                var index = Convert.ToInt32(img.Tag);
                var vm = (ItemDetailViewModel)DataContext;
                vm.DropPictures(index, files);
            }

        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboPeriod.SelectedItem == null) return;

            var selItem = cboPeriod.SelectedItem as System.Windows.Controls.ComboBoxItem;

            if (DataContext != null)
            {
                var context = (ItemDetailViewModel)DataContext;
                // The period is applied only once the item has an inspection date.
                if(!string.IsNullOrEmpty( context.CurrentTestVisualItem.InspectDate ))
                context.CurrentTestVisualItem.NextExamDuration = Convert.ToInt32(selItem.Tag);
            }
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboPeriod.SelectedItem == null) return;

            var selItem = cboPeriod.SelectedItem as System.Windows.Controls.ComboBoxItem;

            if (DataContext != null)
            {
                var context = (ItemDetailViewModel)DataContext;
                // A date change reapplies the selected period, but only when DateLastThInspection
                // has a value and a period is selected.
                if (!string.IsNullOrEmpty(context.CurrentTestVisualItem.DateLastThInspection)) 
                    context.CurrentTestVisualItem.NextExamDuration = Convert.ToInt32(selItem.Tag);
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key is marked handled, so the date is chosen only from the calendar.
            e.Handled = true;
        }

        private void MyDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            var myPicker = sender as DatePicker;
            if (myPicker != null)
            {
                // The picker's inner text box exists only after its template is applied, which is
                // why this runs on Loaded.
                var tb = FindChild<DatePickerTextBox>(myPicker);
                if (tb != null)
                {
                    // The text box is bound straight to the picker's SelectedDate. With the
                    // invariant culture, month names show in English (for example 07-Mar-2024)
                    // whatever the thread culture is.
                    var wBinding = new Binding("SelectedDate")
                    {
                        Source = myPicker,
                        StringFormat = "dd-MMM-yyyy",
                        ConverterCulture = CultureInfo.InvariantCulture
                    };

                    tb.SetBinding(TextBox.TextProperty, wBinding);
                    tb.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Searches depth-first and returns the first match in visit order, checking each child
        /// before that child's own descendants. Returns null when nothing matches, including for a
        /// parent with no children.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                T result = child as T;
                if (result != null)
                    return result;

                T childOfChild = FindChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int i;
            // Each text input chunk must parse as an int on its own, so "5" is accepted while "a",
            // "." or a lone "-" are rejected.
            e.Handled = !int.TryParse(e.Text, out i);
        }

        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                int i;
                // The whole pasted text must parse as an int. The default parse allows leading and
                // trailing spaces, so " 12 " is accepted and "1.5" is cancelled.
                if (!int.TryParse(text, out i))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Pastes that carry no text, such as images or files, are always cancelled.
                e.CancelCommand();
            }
        }
    }
}
