/*
 * Checklist view for a planned inspection, bound to an InspectionChecklistViewModel, with one tab
 * per inspection section. On load, once the view model reports IsLoaded, the first section tab is
 * selected. Whenever the selection leaves a tab, the handler reads the prompt text, comments,
 * certificate number and result date of each prompt in that section.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for usPlannedInspectionCheckList.xaml
    /// </summary>

    public partial class usPlannedInspectionCheckList : UserControl
    {
        public usPlannedInspectionCheckList()
        {
            InitializeComponent();
        }

        private void SectionTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The DataContext is cast directly, so this throws if it is not an
            // InspectionChecklistViewModel, and vm.IsLoaded throws if it is null.
            InspectionChecklistViewModel vm = (InspectionChecklistViewModel)this.DataContext;
            // Selection changes that fire while the view model is still loading are ignored.
            if (vm.IsLoaded)
            {
                TabControl s = (TabControl)sender;
                TabControl s1 = (TabControl)e.OriginalSource;

                // RemovedItems is empty on the first selection, when no tab is being left, so the
                // check avoids an index error; item 0 is the tab just left.
                if (e.RemovedItems.Count > 0)
                {
                    var removedTabItem = (InspectionPromptTabItem)e.RemovedItems[0];
                    var prompts = removedTabItem.InspectionSection.Prompts;

                    foreach (var item in prompts)
                    {
                        string promptText = item.InspectionPrompt.PromptText;
                        string comment = item.PromptResult.Comments;
                        string certnum = item.PromptResult.CertNumber;
                        string comdate = item.PromptResult.ResultDate;
                    }
                }

            }

        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InspectionChecklistViewModel vm = (InspectionChecklistViewModel)this.DataContext;
            if (vm != null)
            {
                // Selecting index 0 only after IsLoaded ensures the tabs are filled before one is
                // chosen. With no sections, index 0 has no tab to select.
                if (vm.IsLoaded)
                {
                    SectionTab.SelectedIndex = 0;
                }
            }
        }
    }

}
