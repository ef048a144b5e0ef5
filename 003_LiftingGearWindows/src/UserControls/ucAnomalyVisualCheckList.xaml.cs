/*
 * Code-behind for a checklist view whose sections are tabs, reading an
 * InspectionChecklistViewModel from the DataContext. Both handlers act only once the view model
 * reports IsLoaded. On load the first section tab is selected, and leaving a section walks the
 * prompts of the tab just left.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.DataModel;



namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucAnomalyVisualCheckList.xaml
    /// </summary>
    public partial class ucAnomalyVisualCheckList : UserControl
    {
        public ucAnomalyVisualCheckList()
        {
            InitializeComponent();
        }

        private void SectionTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InspectionChecklistViewModel isModel = (InspectionChecklistViewModel)this.DataContext;

            // Selection changes raised before the view model has loaded are ignored.
            if (isModel.IsLoaded)
            {
                TabControl tabs = (TabControl)sender;
                TabControl tc = (TabControl)e.OriginalSource;

                if (e.RemovedItems.Count > 0)
                {
                    // RemovedItems holds the tab being left, so only its first entry is read; that
                    // entry must be an InspectionPromptTabItem or the cast throws.
                    InspectionPromptTabItem promptTab = (InspectionPromptTabItem)e.RemovedItems[0];

                    List<InspectionPromptDataModel> prompts = promptTab.InspectionSection.Prompts;

                    // Each prompt's result is read through PromptResult, so every prompt in the
                    // section needs one.
                    foreach (InspectionPromptDataModel prompt in prompts) {
                        string prompText = prompt.InspectionPrompt.PromptText;
                        string PromptResult =  prompt.PromptResult.Comments;
                        string CertNumber = prompt.PromptResult.CertNumber;
                        string ResultDate = prompt.PromptResult.ResultDate;
                    }

                }

            }
        }



        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InspectionChecklistViewModel isModel = (InspectionChecklistViewModel)DataContext;

            // A DataContext that is null or not an InspectionChecklistViewModel gives null here,
            // and the control then leaves its tab selection as it is.
            if (isModel != null)
            {
                if (isModel.IsLoaded)
                {
                    this.SectionTab.SelectedIndex = 0;
                }
            }
        }


   
    }
}
