/*
 * Tests the UTM report form's save, copy, delete, reopen and import logic on a view model made
 * without running its constructor. Only the fields these methods read are set by hand. Each test
 * starts from emptied report, reading, structure, panel and class-rule tables, with job 1 and one
 * saved structure. It then drives the view model and reads the stored rows back through the DAL
 * classes. The Save methods return null on success or else the message the form would show, and
 * the tests compare that value directly. Lists the form fills after an upload stay null, because
 * no upload runs here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The UTM report jobs through UTMReportsViewModel's non-WPF methods and the DAL classes they
    /// call. The view model's constructor makes popup windows and the SelectedStructure setter can
    /// show a message box, so the view model is made without its constructor and its selected
    /// structure is set on the field. The uploads are not tested: every UTM DAL's Sync names
    /// MessageBox in its body, which cannot load here. The form's commands that call them read the
    /// lists the form offers after the upload; the readings' upload starts with
    /// CommonMethods.CopyToList, which is tested here.
    /// </summary>
    public class UTMReportTests
    {
        /// <summary>
        /// This one structure holds every report, panel and class rule saved in these tests; its
        /// StructureId 7 is what the saved rows are checked against.
        /// </summary>
        private readonly StructureModel _structure;

        public UTMReportTests()
        {
            SQLiteHelper.Connect();
            // The report queries below filter on JobNo = 1.
            FetchDataParam.jobNo = 1;
            // Emptying these tables and saving an empty SyncResult list makes every Single and
            // Empty check count only the current test's rows.
            foreach (var table in new[] { "UTMReports", "UTMReadings", "Structures", "Panels", "ClassRules" })
                SQLite.ClearTable(table);
            new SyncResult().SaveAll(new List<SyncResult>());

            _structure = new StructureModel { StructureName = "Deck", ComponentType = "Plates", ItemtypeId = 2910, StructureId = 7 };
            new StructuresDAL().InsertUpdate(_structure);
        }

        private UTMReportsViewModel NewViewModel()
        {
            // GetUninitializedObject skips every constructor and field initializer, so any field
            // these methods touch stays null unless it is set below.
            var vm = (UTMReportsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(UTMReportsViewModel));
            // No initializer ran, so the deleted-readings list has to be created here.
            Set(vm, "_deletedReadings", new List<UTMReadingModel>());
            Set(vm, "_selectedStructure", _structure);
            vm.CurrentModel = new UTMReportDataModel { Date = "2026-12-14", ReportNo = "UTM-01" };
            vm.ItemsCollections = new ObservableCollection<UTMReportDataModel>();
            // One category and one location give SaveReport what it needs besides the structure;
            // location id 3 is checked on the saved report.
            vm.SelectedCategories = new List<CategoryModel> { new CategoryModel { CategoryId = 9, SubCategoryId = 63 } };
            vm.LocationsList = new List<LocationModel>();
            vm.SelectedLocation = new LocationModel { LocationId = 3, LocationName = "Main deck" };
            vm.NewClassRule = new ClassRuleModel();
            return vm;
        }

        private static void Set(object target, string field, object value)
        {
            // GetField looks only at UTMReportsViewModel's own non-public instance fields; a
            // misspelt name returns null and SetValue then throws.
            typeof(UTMReportsViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        private PanelModel SavedPanel(string name)
        {
            // The id is one past the highest stored panel id, so each panel saved in a test gets a
            // distinct id.
            var panel = new PanelModel { PanelName = name, PanelId = new PanelDAL().GetMaxPanelID() + 1, StructureId = _structure.StructureId };
            new PanelDAL().InsertUpdate(panel);
            return panel;
        }

        private static UTMReportDataModel Row(PanelModel panel, params string[] readings)
        {
            var reading = new UTMReadingModel { IsNew = true };
            // Only the thickness texts passed in are set, so a one-value row leaves Thickness2
            // unset, as the blank-reading test needs.
            if (readings.Length > 0) reading.Thickness1Text = readings[0];
            if (readings.Length > 1) reading.Thickness2Text = readings[1];
            return new UTMReportDataModel { SelectedPanel = panel, ReadingModel = reading };
        }

        [Fact]
        public void ReportWithReadingsIsSavedCopiedForTheUploadAndReopened()
        {
            var vm = NewViewModel();
            var panel = SavedPanel("P1");
            vm.PanelsList = new ObservableCollection<PanelModel> { panel };
            vm.AddReadingRow(Row(panel, "9.5", "7.5"));
            // Thickness2 is changed after the row is added; the average then becomes (9.5 + 8.5) /
            // 2 = 9, so it follows later edits.
            vm.ItemsCollections[0].ReadingModel.Thickness2Text = "8.5";
            Assert.Equal(9m, vm.ItemsCollections[0].ReadingModel.AverageThickness);

            Assert.Null(vm.SaveReport());

            var report = Assert.Single(new UTMReportsDAL().Get(new UTMReportModel { JobNo = 1 }));
            Assert.Equal("UTM-01", report.ReportNo);
            Assert.Equal(_structure.StructureId, report.StructureId);
            Assert.Equal(3, report.LocationId);
            // The reading is stored under the report's local id, with the panel id, the parsed
            // thickness and the average.
            var reading = Assert.Single(new UTMReadingsDAL().Get(new UTMReadingModel { LocalReportId = report.LocalUTMReportId }));
            Assert.Equal(panel.PanelId, reading.PanelId);
            Assert.Equal(9.5m, reading.Thickness1);
            Assert.Equal(9m, reading.AverageThickness);

            // UTMReadingsDAL.Sync sends a copy of the form's readings.
            var sent = Assert.Single(CommonMethods.CopyToList<UTMReadingModel>(vm.ItemsCollections.Select(r => r.ReadingModel)));
            Assert.Equal(panel.PanelId, sent.PanelId);
            Assert.Equal(9m, sent.AverageThickness);

            // Reopened: LoadReport reads the readings so, for the structure the report has.
            var shown = Assert.Single(vm.GetPanelUTMData(0, 0, 0, report.LocalUTMReportId));
            Assert.Equal("P1", shown.SelectedPanel.PanelName);
            Assert.Equal(9.5m, shown.ReadingModel.Thickness1);
        }

        [Fact]
        public void ReadingsLeftBlankAreReopenedBlank()
        {
            var vm = NewViewModel();
            vm.AddReadingRow(Row(SavedPanel("P1"), "9.5"));
            Assert.Null(vm.SaveReport());

            var report = Assert.Single(new UTMReportsDAL().Get(new UTMReportModel { JobNo = 1 }));
            var shown = Assert.Single(vm.GetPanelUTMData(0, 0, 0, report.LocalUTMReportId)).ReadingModel;
            Assert.Equal(9.5m, shown.Thickness1);
            // Thickness2 was never given, so it comes back null rather than 0, and the last
            // reading text comes back null as well.
            Assert.Null(shown.Thickness2);
            Assert.Null(shown.Thickness40Text);
        }

        [Fact]
        public void SaveRefusesANonDecimalReadingAMissingStructureOrLocation()
        {
            var vm = NewViewModel();
            // 9,5x does not parse as a decimal, so Thickness1 stays null and the save is refused
            // with the decimal message.
            vm.AddReadingRow(Row(SavedPanel("P1"), "9,5x"));
            Assert.Null(vm.ItemsCollections[0].ReadingModel.Thickness1);
            Assert.Equal("Readings must be decimal numbers.", vm.SaveReport());

            vm.ItemsCollections[0].ReadingModel.Thickness1Text = "9.5";
            vm.SelectedLocation = null;
            Assert.Equal("Please select a Location.", vm.SaveReport());
            // Location is still null when the structure is cleared, so getting the structure
            // message shows the structure is checked before the location.
            Set(vm, "_selectedStructure", null);
            Assert.Equal("Please select a Structure.", vm.SaveReport());
            // None of the three refusals stored a report.
            Assert.Empty(new UTMReportsDAL().Get());
        }

        [Fact]
        public void ReadingRowsAreAddedCopiedAndDeleted()
        {
            var vm = NewViewModel();
            vm.AddReadingRow(Row(SavedPanel("P1"), "9"));
            Assert.Null(vm.SaveReport());
            var saved = vm.ItemsCollections[0];

            vm.ExecuteCopyReadingsCommand(saved);
            var copy = vm.ItemsCollections[1];
            // The copy starts with LocalReadingId 0 but keeps the thickness and shares the same
            // panel object as its source.
            Assert.Equal(0, copy.ReadingModel.LocalReadingId);
            Assert.Equal(9m, copy.ReadingModel.Thickness1);
            Assert.Same(saved.SelectedPanel, copy.SelectedPanel);

            // Deleting the saved row removes it from the form and flags its stored reading
            // IsDeleted 1, leaving the unsaved copy as the only row.
            vm.ExecuteDeleteReadingCommand(new List<UTMReportDataModel> { saved });
            Assert.Same(copy, Assert.Single(vm.ItemsCollections));
            Assert.Equal(1, Assert.Single(new UTMReadingsDAL().Get()).IsDeleted);
        }

        [Fact]
        public void NewStructureAndClassRuleAreSavedAndNotOfferedBeforeTheirUpload()
        {
            var vm = NewViewModel();
            vm.NewStructure = new StructureModel { StructureName = "Hull", ComponentType = "Stiffeners", StiffenerType = "Web + Flange" };
            Assert.Null(vm.SaveNewStructure());
            var structure = new StructuresDAL().Get().Single(s => s.StructureName == "Hull");
            // The new structure gets an id above the existing 7.
            Assert.True(structure.StructureId > _structure.StructureId);
            // Saving the same name a second time is refused with the duplicate message.
            Assert.Equal("This Structure is already exist, please try other Name", vm.SaveNewStructure());

            vm.NewClassRule = new ClassRuleModel { Class = "FEM 2M" };
            Assert.Null(vm.SaveNewClassRule());
            // The class rule is stored under the selected structure's id even though NewClassRule
            // set none.
            Assert.Equal(_structure.StructureId, new ClassRuleDAL().Get().Single(r => r.Class == "FEM 2M").StructureId);

            // Their ids are local until the Save commands upload them; the form reads them after.
            Assert.Null(vm.Structures);
            Assert.Null(vm.ClassRules);
            Assert.Null(vm.SelectedClassRule);
        }

        [Fact]
        public void ImportedPanelsAreSavedForTheStructureAndNotOfferedBeforeTheirUpload()
        {
            var vm = NewViewModel();
            var table = new DataTable();
            foreach (var column in new[] { "Panel Name", "As Built Web", "Reassessment Web", "As Built Flange", "Reassessment Flange" })
                table.Columns.Add(column);
            table.Rows.Add("P10", "12", "10.5", "", "");
            table.Rows.Add("P11", "12", "", "", "");
            table.Rows.Add("P12", "14", "11", "8", "7");
            // Row four repeats P10, and P11 has no Reassessment Web value while P10 keeps blank
            // flange values.
            table.Rows.Add("P10", "12", "10.5", "", "");

            // ImportPanels' returned list has two entries, and only P10 and P12 are stored, each
            // under the selected structure.
            Assert.Equal(2, vm.ImportPanels(table).Count);

            var panels = new PanelDAL().Get();
            Assert.Equal(new[] { "P10", "P12" }, panels.Select(p => p.PanelName).OrderBy(n => n));
            Assert.All(panels, p => Assert.Equal(_structure.StructureId, p.StructureId));
            // ReassessmentThickness_F is filled from the Reassessment Flange column, which holds 7
            // for P12.
            Assert.Equal(7m, panels.Single(p => p.PanelName == "P12").ReassessmentThickness_F);
            // Their ids are local until the import command uploads them; it offers them after.
            Assert.Null(vm.PanelsList);
        }
    }
}
