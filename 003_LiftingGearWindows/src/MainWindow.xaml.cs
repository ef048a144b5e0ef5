using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Alerts writes every notification here.
        /// </summary>
        public static Snackbar snackbar;

        private MainViewModel vm;

        /// <summary>
        /// The home screen, kept for the window's life so the data events can refresh it.
        /// </summary>
        private DashboardViewModel dashboardVm;
        private UserControls.ucDashboard dashboard;

        /// <summary>
        /// The menu entry whose screen is shown.
        /// </summary>
        private ListBoxItem shownFrom;

        /// <summary>
        /// Screens covered by OpenContentScreen, the latest on top; NavigateBack returns to them.
        /// </summary>
        private Stack<UserControl> screens = new Stack<UserControl>();

        /// <summary>
        /// The snackbar and Application.MainWindow are set before the view model is made, because
        /// its constructor may already start loading data that notifies and focuses this window.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // After a login, frmLogin would otherwise stay Application.MainWindow.
            Application.Current.MainWindow = this;
            snackbar = mainSnackbar;
            snackbar.MessageQueue = new SnackbarMessageQueue();

            vm = new MainViewModel();
            vm.OnDataFetched += Vm_OnDataChanged;
            vm.OnDataInitialized += Vm_OnDataChanged;
            vm.OnDataRefresh += Vm_OnDataChanged;
            DataContext = vm;

            // UTG Inspections and Piping Visual show only for the organisations
            // UtgPipingQuickActionGate lets see them; an unknown organisation is looked up first.
            if (!UtgPipingQuickActionGate.IsVisibleNow())
            {
                miUTGInspections.Visibility = miPipingVisual.Visibility = Visibility.Collapsed;
                UtgPipingQuickActionGate.EnsureKnownInBackground(() => miUTGInspections.Visibility = miPipingVisual.Visibility = Visibility.Visible);
            }

            dashboardVm = new DashboardViewModel();
            dashboard = new UserControls.ucDashboard { DataContext = dashboardVm };
            ccContent.Content = dashboard;
        }

        /// <summary>
        /// The pushed screen keeps its state, so going back shows it as it was left. The dashboard
        /// is not pushed: it is what going back shows when nothing is left.
        /// </summary>
        public void OpenContentScreen(UserControl screen)
        {
            if (ccContent.Content is UserControl current && current != dashboard)
                screens.Push(current);
            ccContent.Content = screen;
        }

        /// <summary>
        /// With nothing to go back to, the dashboard (the home screen) is shown.
        /// </summary>
        public void NavigateBack()
        {
            ccContent.Content = screens.Count > 0 ? screens.Pop() : dashboard;
        }

        public void RefreshSyncInfo()
        {
            vm.SyncInfo = CommonMethods.GetSyncInfo();
        }

        /// <summary>
        /// The dashboard reloads its charts. Other screens read their data when they are created,
        /// so the menu entry that opened the current one makes it again, with the view model it
        /// gave it. An editor opened over a list (something on the stack) is left alone, so an
        /// automatic sync does not throw away unsaved input.
        /// </summary>
        private void Vm_OnDataChanged(object sender, EventArgs e)
        {
            dashboardVm?.RefreshCharts();
            if (ccContent.Content == null || ccContent.Content == dashboard || screens.Count > 0) return;
            ccContent.Content = dashboard;
            lbMenu.SelectedItem = shownFrom;
        }

        /// <summary>
        /// An item list's view model, for the local categories that match.
        /// </summary>
        private static ItemInspectionViewModel ItemsOf(Predicate<CategoryModel> match)
        {
            return new ItemInspectionViewModel(new DAL.Category().Get(null).FindAll(match));
        }

        /// <summary>
        /// The code names no category id for these lists: their categories are found by name.
        /// </summary>
        private static bool Named(CategoryModel category, string name)
        {
            return category.CategoryName != null && category.CategoryName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The selection is cleared at once, so the same entry can be chosen again; the cleared
        /// selection raises this handler again with nothing selected.
        /// </summary>
        private void lbMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = lbMenu.SelectedItem as ListBoxItem;
            if (item == null) return;
            vm.OnMenuClick(item);
            lbMenu.SelectedItem = null;
            object shown = ccContent.Content;

            if (item == miFetch)
                vm.FetchCommand.Execute(null);
            else if (item == miSync)
                vm.SyncCommand.Execute(null);
            else if (item == miErrorLogs)
                new frmErrorLogs().ShowDialog();
            else if (item == miBackupRestore)
                new frmBackupRestore().ShowDialog();
            else if (item == miLocations)
                OpenContentScreen(new UserControls.ucLocations());
            else if (item == miItemTypes)
                OpenContentScreen(new UserControls.ucItemTypes());
            else if (item == miItemTypeManufacturers)
                OpenContentScreen(new UserControls.ucItemTypeManufacturers());
            else if (item == miStandards)
                OpenContentScreen(new UserControls.ucStandards());
            else if (item == miStandardTypes)
                OpenContentScreen(new UserControls.ucStandardTypes());
            else if (item == miPipeDetails)
                OpenContentScreen(new UserControls.ucPipeDetails());
            else if (item == miWells)
                OpenContentScreen(new UserControls.ucWells());
            else if (item == miPipeItemInspectionTools)
                OpenContentScreen(new UserControls.ucPipeItemInspectionTools());
            else if (item == miDashboard)
            {
                screens.Clear();
                ccContent.Content = dashboard;
            }
            else if (item == miCorrectiveActions)
                OpenContentScreen(new UserControls.ucCorrectiveActions());
            else if (item == miUTGInspections)
                OpenContentScreen(new UserControls.UTGInspectionItems());
            else if (item == miPipingVisual)
                OpenContentScreen(new UserControls.PipeVisualInspection());
            else if (item == miAuditActions)
                OpenContentScreen(new UserControls.AuditActionTracker.ucAuditActions());
            else if (item == miUTM)
                OpenContentScreen(new UserControls.UTM.ucUTM());
            else if (item == miDailyMeetings)
                OpenContentScreen(new UserControls.DailyMeetings.ucDailyMeetings());
            else if (item == miInspectionItems)
                OpenContentScreen(new UserControls.ucItemInspections { DataContext = ItemsOf(x => true) });
            else if (item == miQuarantineItems)
                OpenContentScreen(new UserControls.ucItemInspections { DataContext = ItemsOf(x => x.CategoryName == "Quarantine Items") });
            else if (item == miRejectedItems)
                OpenContentScreen(new UserControls.ucItemInspections { DataContext = ItemsOf(x => x.CategoryName == "Rejected Items") });
            else if (item == miTestAndVisual)
                OpenContentScreen(new UserControls.ucTestAndVisual { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.TestAndVisual || x.CategoryName?.Trim() == "Load Test") });
            else if (item == miMPIItems)
                OpenContentScreen(new UserControls.ucMPISItems { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.MagneticParticle) });
            else if (item == miDyePenItems)
                OpenContentScreen(new UserControls.ucDyePenItems { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.DyePenetrant) });
            else if (item == miVisualItems)
                OpenContentScreen(new UserControls.ucVisualItems { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.Visual) });
            else if (item == miEddyCurrentItems)
                OpenContentScreen(new UserControls.ucEddyCurrentItems { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.ElectromagneticConductivity) });
            else if (item == miUltraSonicItems)
                OpenContentScreen(new UserControls.ucUltraSonicItems { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.UltraSonic) });
            else if (item == miUltrasonicExaminationReport)
                OpenContentScreen(new UserControls.ucUltrasonicExaminationReport { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.UltraReport) });
            else if (item == miUltraThicknessItems)
                OpenContentScreen(new UserControls.ucUltraThicknessItems { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.UltraThickness) });
            else if (item == miInspectionPlanned)
                OpenContentScreen(new UserControls.ucInspectionPlanned { DataContext = ItemsOf(x => Named(x, "Planned")) });
            else if (item == miAnomalyVisual)
                OpenContentScreen(new UserControls.AnomalyInspection.ucAnomalyVisualInspectionsData { DataContext = ItemsOf(x => x.CategoryId == 1037) });
            else if (item == miTimeSheet)
                OpenContentScreen(new UserControls.ucTimeSheet());
            else if (item == miContainerItems)
                OpenContentScreen(new UserControls.ucContainerItems { DataContext = ItemsOf(x => x.CategoryId == 1051) });
            else if (item == miRopeAccess)
                OpenContentScreen(new UserControls.ucRopeAccess { DataContext = ItemsOf(x => x.CategoryId == (int)ItemCategoryType.RopeAccess) });
            else if (item == miCraneItems)
                OpenContentScreen(new UserControls.CraneInspection.ucCraneItems { DataContext = ItemsOf(x => Named(x, "Crane")) });
            else if (item == miWinchItems)
                OpenContentScreen(new UserControls.WinchInspection.ucWinchItems { DataContext = ItemsOf(x => Named(x, "Winch")) });
            else if (item == miDerrickItems)
                OpenContentScreen(new UserControls.ucDerrickItems { DataContext = ItemsOf(x => Named(x, "Derrick")) });
            else if (item == miHIMP)
                OpenContentScreen(new UserControls.HIMP.ucHIMPLoadData { DataContext = ItemsOf(x => Named(x, "HIMP")) });
            else if (item == miPRV)
                OpenContentScreen(new UserControls.PRV_Inspection.ucPRVLoadData { DataContext = ItemsOf(x => Named(x, "PRV")) });
            else if (item == miPressureGauge)
                OpenContentScreen(new UserControls.PressureGuage.ucPressureGuageLoadData { DataContext = ItemsOf(x => Named(x, "Pressure Gauge")) });
            else if (item == miUserGuide)
                new OpenUserGuidePdf().OpenPdfForUserGuide();
            if (ccContent.Content != shown) shownFrom = item;
        }
    }
}
