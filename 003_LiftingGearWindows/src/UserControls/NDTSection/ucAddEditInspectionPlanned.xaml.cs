/*
 * Code-behind for a WPF editor of a planned inspection item, working against the
 * ItemDetailViewModel in DataContext. On load the sub-category list box is filled from all
 * selected categories and the item's current SubCategoryId is pre-selected. Selection changes
 * write the chosen Tag back to CurrentItem. The validity combo box accepts free text: when it
 * loses focus, a new non-blank entry is appended to ItemValidity and then selected. Image clicks
 * and drops reach the view model's picture methods by slot number, and date pickers ignore
 * keyboard input.
 */
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    public partial class ucAddEditInspectionPlanned : System.Windows.Controls.UserControl
    {
        public ItemDetailViewModel ViewModel { get; set; }

        public ucAddEditInspectionPlanned()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;
                VM.SelectPicture(Convert.ToInt32(image.Tag));
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;
                // No category filter is applied here, so sub-categories of every selected category
                // are listed.
                ItemCategoryList.FillSubCategories(lbSubCategory, VM.SelectedCategories);

                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    // Matching is by integer Tag, and setting IsSelected fires SelectionChanged,
                    // which stores the same id back on CurrentItem.
                    if (System.Convert.ToInt32(item.Tag) == VM.CurrentItem.SubCategoryId)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
        }

        private void Image_Drop(object sender, System.Windows.DragEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // There can be multiple files we will pick first image if multiple iamges are dragged.
                var paths = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                int Index = Convert.ToInt32(image.Tag);

                var VM = (ItemDetailViewModel)this.DataContext;
                VM.DropPictures(Index, paths);
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;

                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    if (item.IsSelected == true)
                    {
                        // Only the first selected item counts, and when none is selected the old
                        // SubCategoryId stays.
                        VM.CurrentItem.SubCategoryId = System.Convert.ToInt32(item.Tag);
                        break;
                    }
                }
            }
        }

        private void ComboBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.ComboBox zentanorCombo = sender as System.Windows.Controls.ComboBox;
            //If we have an instance 
            if (zentanorCombo != null)
            {
                //extra check just in case
                if (this.DataContext != null)
                {
                    var VM = (ItemDetailViewModel)this.DataContext;

                    //get the current text, refactored from the if for efficiency
                    var typedVal = zentanorCombo.Text;

                    // Blank or whitespace text is never stored, and the Contains check keeps
                    // duplicates out. For example, typing "6 months" once appends it; leaving the
                    // box again with the same text finds it already present and only re-selects
                    // it.
                    if (!string.IsNullOrWhiteSpace(typedVal)
                        && !VM.ItemValidity.Contains(typedVal))
                    {
                        VM.ItemValidity.Add(typedVal);
                    }

                    //force update of items source WITHOUT notification, 
                    //even if the same, will not evoke a selection change 
                    //we release the reference first for good measure
                    zentanorCombo.ItemsSource = null; //not sure if needed...but lets be safe
                    // Clearing and then reassigning the source makes the combo rebuild its items
                    // from the updated list, so a value just appended exists as an entry by the
                    // time SelectedItem is set.
                    zentanorCombo.ItemsSource = VM.ItemValidity;

                    //force selection
                    zentanorCombo.SelectedItem = typedVal;
                }
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallowing keys here means a date can only be picked from the calendar.
            e.Handled = true;
        }
    }
}
