/*
 * Code-behind for a WPF control that shows an inspection checklist view model. When the control
 * loads or gets a new DataContext, it walks every tab's section prompts and has each prompt result
 * configure its visibility for that section's name. Then it shows either the checklist area and
 * save panel, or a no-data message, depending on whether any tab items exist. The same
 * configuration can run twice: once when the DataContext is set and again on load.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucHIMPCheckList : UserControl
    {
        public ucHIMPCheckList()
        {
            this.InitializeComponent();
            // Subscribed after InitializeComponent, so any later DataContext assignment
            // reconfigures prompts and panels.
            this.DataContextChanged += UcHIMPCheckList_DataContextChanged;
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void UcHIMPCheckList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The soft cast means a null or different-type DataContext skips all work and leaves
            // panel visibility unchanged.
            var vm = e.NewValue as InspectionChecklistViewModel;
            if (vm != null)
            {
                Debug.WriteLine("DataContext changed to a new InspectionChecklistViewModel");

                // Configure visibility for all prompts when the data context changes
                if (vm.TabItems != null)
                {
                    Debug.WriteLine($"TabItems count: {vm.TabItems.Count}");
                    foreach (var tabItem in vm.TabItems)
                    {
                        // A tab with no section or no name passes an empty string to
                        // ConfigureVisibility.
                        string sectionName = tabItem.InspectionSection?.Section?.SectionName ?? "";
                        if (tabItem.InspectionSection?.Prompts != null)
                        {
                            foreach (var prompt in tabItem.InspectionSection.Prompts)
                            {
                                // The prompt result is both the receiver and the argument,
                                // together with the owning section's name.
                                prompt.PromptResult.ConfigureVisibility(prompt.PromptResult, sectionName);
                            }
                        }
                    }
                }

                // The overload is given the event's new value rather than reading DataContext
                // again.
                UpdateVisibility(vm);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // This is a hard cast, so a DataContext of any other type throws here; null is allowed
            // and skips everything.
            var vm = (InspectionChecklistViewModel)this.DataContext;
            if (vm != null)
            {
                if (vm.TabItems != null)
                {
                    Debug.WriteLine($"TabItems count: {vm.TabItems.Count}");
                    if (vm.TabItems.Count > 0)
                    {
                        // The first tab is read only for debug output.
                        var firstTab = vm.TabItems[0];
                        Debug.WriteLine("First section: " + firstTab.InspectionSection?.Section?.SectionName);
                        Debug.WriteLine($"Prompts count: {firstTab.InspectionSection?.Prompts?.Count}");

                        // Configure visibility for all prompts
                        foreach (var tabItem in vm.TabItems)
                        {
                            string sectionName = tabItem.InspectionSection?.Section?.SectionName ?? "";
                            if (tabItem.InspectionSection?.Prompts != null)
                            {
                                foreach (var prompt in tabItem.InspectionSection.Prompts)
                                {
                                    prompt.PromptResult.ConfigureVisibility(prompt.PromptResult, sectionName);
                                }
                            }
                        }
                    }
                }

                // Update visibility based on data
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Hidden, not Collapsed, keeps the layout space of the hidden elements reserved. For
        /// example, zero tab items show NoDataMessage and hide both the scroll viewer and the save
        /// panel.
        /// </summary>
        private void UpdateVisibility(InspectionChecklistViewModel vm)
        {
            if (vm?.TabItems != null && vm.TabItems.Count > 0)
            {
                NoDataMessage.Visibility = Visibility.Hidden;
                MainScrollViewer.Visibility = Visibility.Visible;
                SaveButtonPanel.Visibility = Visibility.Visible;
            }
            else
            {
                NoDataMessage.Visibility = Visibility.Visible;
                MainScrollViewer.Visibility = Visibility.Hidden;
                SaveButtonPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same rule as the overload above, but it reads the view model from DataContext with a
        /// hard cast.
        /// </summary>
        private void UpdateVisibility()
        {
            var vm = (InspectionChecklistViewModel)this.DataContext;
            if (vm != null && vm.TabItems != null && vm.TabItems.Count > 0)
            {
                NoDataMessage.Visibility = Visibility.Hidden;
                MainScrollViewer.Visibility = Visibility.Visible;
                SaveButtonPanel.Visibility = Visibility.Visible;
            }
            else
            {
                NoDataMessage.Visibility = Visibility.Visible;
                MainScrollViewer.Visibility = Visibility.Hidden;
                SaveButtonPanel.Visibility = Visibility.Hidden;
            }

        }


    }
}
