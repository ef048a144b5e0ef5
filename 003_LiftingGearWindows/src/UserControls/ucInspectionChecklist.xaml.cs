/*
 * Code-behind for an inspection checklist shown as tabs of prompt sections, bound to an
 * InspectionChecklistViewModel. On load it selects the first tab once the view model reports
 * IsLoaded. Tab changes are only looked at after that, only when the outer TabControl itself
 * raised them, and only for the tab being left.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Collections.Generic;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucInspectionChecklist.xaml
    /// </summary>
    public partial class ucInspectionChecklist : UserControl
    {
        public ucInspectionChecklist()
        {
            InitializeComponent();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast throws if the DataContext is some other type.
            var viewModel = (InspectionChecklistViewModel)DataContext;

            if (viewModel.IsLoaded)
            {
                TabControl tabControl = (TabControl)sender;
                // e.OriginalSource may be a nested selector that bubbled the event, so such
                // events are ignored.
                if (e.OriginalSource != sender) return;
                TabControl eventSender = (TabControl)e.OriginalSource;

                // RemovedItems is empty when nothing was selected before, as on the first
                // selection.
                if (e.RemovedItems.Count > 0)
                {
                    // Assumes each tab item is an InspectionPromptTabItem whose section holds the
                    // prompts.
                    var prevTabItem = (InspectionPromptTabItem)e.RemovedItems[0];

                    List<InspectionPromptDataModel> inspectionPrompts = prevTabItem.InspectionSection.Prompts;

                    foreach (InspectionPromptDataModel _InspectionPromptDataModel in inspectionPrompts)
                    {
                        string promptText = _InspectionPromptDataModel.InspectionPrompt.PromptText;

                        string comments = _InspectionPromptDataModel.PromptResult.Comments;
                        string cert = _InspectionPromptDataModel.PromptResult.CertNumber;
                        string date = _InspectionPromptDataModel.PromptResult.ResultDate;
                    }
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (InspectionChecklistViewModel)DataContext;

            // Skips the selection when there is no view model or it has not loaded yet.
            if (viewModel != null && viewModel.IsLoaded)
            {
                SectionTab.SelectedIndex = 0;
            }
        }
    }
}
