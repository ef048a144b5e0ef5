/*
 * Loads the thickness readings of one report for one structure and turns them into
 * UTMReportDataModel items ready for editing. GetPanelUTMData first settles which structure to
 * use, then rebuilds the view model's panel, panel group and class rule lists for it, reads
 * matching rows from PANEL_READING_VIEW, and maps each row to an item whose reading model
 * recalculates averages when its values change. Much of the work writes shared view model state
 * (Structures, SelectedStructure, SelectedLocation, PanelsList, PanelsGroupList, ClassRules,
 * SelectedClassRule), so callers see those change as a side effect. The order matters: the lists
 * are rebuilt before the rows are mapped, and group averages are recomputed over the complete list
 * after every row is added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ookii.Dialogs.Wpf;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using LiftingGear_Windows.Classes;
using Zentanor.RennoVo.SQLiteManager;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.UserControls;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
using NLog;


namespace LiftingGear_Windows.ViewModels
{
    public partial class UTMReportsViewModel: BaseViewModel, IDisposable
    {

        #region Properties



        #endregion


        #region Commands



        #endregion


        #region Private Methods




        #endregion

        #region Public Methods


        /// <summary>
        /// Builds the reading items for a report identified by reportId or, when reportId is not
        /// positive, by LocalReportId. A StructureId of 0 means the currently selected structure is
        /// used. CurrentModel and LocationsList must already be set, because both are read
        /// unconditionally below.
        /// </summary>
        public List<UTMReportDataModel> GetPanelUTMData(int reportId, int StructureId = 0,int ClassRuleID=0, int LocalReportId =0)
        {

                // Returns an empty list only when all three are missing. For example, with a
                // selected structure and both ids 0, execution continues. With no selected
                // structure and reportId 5, it also continues, using structure id 0.
                if (SelectedStructure == null && LocalReportId == 0 && reportId == 0) { return new List<UTMReportDataModel>(); }



                // Stays 0 when StructureId is 0 and no selected structure with a positive id
                // exists, or when StructureId is negative, because neither branch below matches.
                // The panel query then filters on StructureId = 0.
                int lStructureId = 0;

                // An explicit StructureId is used only when it is positive. A 0 falls back to the
                // selection, so passing 0 never clears SelectedStructure.
                if (StructureId == 0 && SelectedStructure != null && SelectedStructure.StructureId > 0)
                {
                    lStructureId = SelectedStructure.StructureId;
                }
                else if (StructureId > 0)
                {
                    // Reloads the whole Structures list, filtered on ItemtypeId and sorted by
                    // name, so the explicit id can be resolved to a StructureModel for
                    // SelectedStructure.
                    string strQuery = "SELECT * FROM Structures WHERE ItemtypeId = 2910 ORDER BY StructureName";
                    Structures = SQLite.GetAll<StructureModel>("", strQuery);

                    if (Structures != null && Structures.Count > 0)
                    {
                        // If the id is not in the reloaded list, SelectedStructure becomes null,
                        // but lStructureId below still takes the passed id, so the queries still
                        // filter on it.
                        SelectedStructure = Structures.FirstOrDefault(x => x.StructureId == StructureId);
                    }
                    lStructureId = StructureId;
                }

             

                 // Picks the location whose rig location id matches CurrentModel.LocationId or
                 // whose local id matches CurrentModel.LocalLocationId, taking the first match in
                 // list order. It becomes null if neither matches.
                 SelectedLocation = LocationsList.FirstOrDefault(s => s.InternalRigLocationId == CurrentModel.LocationId ||  s.LocalInternalLocationId == CurrentModel.LocalLocationId);

                string strQueryGetPanels = "";
                // reportId takes precedence. LocalReportId is consulted only when reportId is not
                // positive, so passing both positive loads by reportId alone.
                if (reportId > 0)
                {
                    // Rows come back ordered by PanelGroupId, then PanelName. That order carries
                    // into the result list, so readings of the same group stay next to each other.
                    strQueryGetPanels = $@"SELECT * FROM PANEL_READING_VIEW 
                      WHERE StructureId = {lStructureId} 
                      AND ReportId = {reportId}  Order by PanelGroupId,PanelName";
                }
                else if (LocalReportId > 0)
                {
                    strQueryGetPanels = $@"SELECT * FROM PANEL_READING_VIEW 
                      WHERE StructureId = {lStructureId} 
                      AND LocalReportId = {LocalReportId}  Order by PanelGroupId,PanelName";
                }

               

                // Runs the chosen query on the connection from Connections. The returned rows
                // drive the loop below, one item per row.
                DataTable dt = SQLiteHelper.ExecuteTable(strQueryGetPanels, false, null, Connections.GetSqliteConnection());

                List<UTMReportDataModel> result = new List<UTMReportDataModel>();

                // Rebuilds PanelsList from all panels of the structure, sorted by name. The
                // mapping loop reuses these instances, so this must happen before the rows are
                // processed.
                PanelsList = new ObservableCollection<PanelModel>(new PanelDAL().Get(null).Where(x => x.StructureId == lStructureId).OrderBy(x => x.PanelName));
                if(PanelsList != null)
                {
                    // The blank-named panel is added after sorting, so it always sits last in the
                    // list.
                    var emplytyPanel = new PanelModel { PanelName = ""};
                    PanelsList.Add(emplytyPanel);
                }

                // Rebuilds the panel group list the same way, sorted by GroupName. A blank-named
                // group is appended last as well.
                PanelsGroupList = new ObservableCollection<PanelGroupModel>(new PanelGroupDAL().Get(null).Where(x => x.StructureId == lStructureId).OrderBy(x => x.GroupName));

                if(PanelsGroupList != null)
                {
                    var emplytyPanelGroup = new PanelGroupModel { GroupName = "" };
                    PanelsGroupList.Add(emplytyPanelGroup);
                }
                // ClassRules is refreshed only for a positive structure id. Otherwise it keeps
                // whatever an earlier call or other code left in it.
                if (lStructureId > 0)
                {
                    ClassRules = new ClassRuleDAL().Get(null).Where(x => x.StructureId == lStructureId).OrderBy(x => x.Class).ToList();
                }


                // SelectedClassRule changes only when a positive ClassRuleID is given and rules
                // exist. It becomes null if no rule has that RuleId; otherwise the previous
                // selection is kept.
                if (ClassRules != null && ClassRules.Any() && ClassRuleID > 0)
                {
                    SelectedClassRule = ClassRules.FirstOrDefault(x=> x.RuleId == ClassRuleID);
                }



                foreach (DataRow dr in dt.Rows)
                {
                    // A panel built from the row's own columns serves as the fallback when
                    // PanelsList has no panel with this PanelId. Null numeric columns become 0. A
                    // null PanelName becomes an empty string, because DBNull's ToString returns
                    // String.Empty.
                    PanelModel panelFromDb = new PanelModel()
                    {
                        PanelId = dr["PanelId"] != DBNull.Value ? Convert.ToInt32(dr["PanelId"]) : 0,
                        StructureId = dr["StructureId"] != DBNull.Value ? Convert.ToInt32(dr["StructureId"]) : 0,
                        PanelName = dr["PanelName"]?.ToString(),
                        AsBuiltThickness = dr["AsBuiltThickness"] != DBNull.Value ? Convert.ToDecimal(dr["AsBuiltThickness"]) : 0,
                        ReassessmentThickness = dr["ReassessmentThickness"] != DBNull.Value ? Convert.ToDecimal(dr["ReassessmentThickness"]) : 0,
                        AsBuiltThickness_F = dr["AsBuiltThickness_F"] != DBNull.Value ? Convert.ToDecimal(dr["AsBuiltThickness_F"]) : 0,
                        ReassessmentThickness_F = dr["ReassessmentThickness_F"] != DBNull.Value ? Convert.ToDecimal(dr["ReassessmentThickness_F"]) : 0
                    };

                    // Using the instance already held in PanelsList makes the item refer to that
                    // same object rather than a separate one built from the row.
                    PanelModel sPanel = PanelsList.FirstOrDefault(p => p.PanelId == panelFromDb.PanelId);

                    // Only the id and structure id are filled here. If this group is not found in
                    // PanelsGroupList, the item's group carries no GroupName.
                    PanelGroupModel panelgroupFromDb = new PanelGroupModel()
                    {
                        PanelGroupId = dr["PanelGroupId"] != DBNull.Value ? Convert.ToInt32(dr["PanelGroupId"]) : 0,
                        StructureId = dr["StructureId"] != DBNull.Value ? Convert.ToInt32(dr["StructureId"]) : 0
                    };

                    PanelGroupModel sPanelGroup = PanelsGroupList.FirstOrDefault(p => p.PanelGroupId == panelgroupFromDb.PanelGroupId);

                    // ReportId is always the reportId parameter, so items loaded by LocalReportId
                    // carry 0. The picture fields are copied from CurrentModel, and ThumbnailPath
                    // takes PicturePath as well. Individual thickness readings stay null when the
                    // column is null, so a missing reading is distinct from a reading of 0. The
                    // computed thickness fields and percentages default to 0, and a null IsNew
                    // becomes false.
                    var item = new UTMReportDataModel
                    {
                        SelectedPanel = sPanel ?? panelFromDb,
                        SelectedPanelGroup = sPanelGroup ?? panelgroupFromDb,
                        ReportId = reportId,
                        PictureName = CurrentModel.PictureName,
                        PicturePath = CurrentModel.PicturePath,
                        ThumbnailPath = CurrentModel.PicturePath,
                        ReadingModel = new UTMReadingModel
                        {
                            LocalReadingId = dr["LocalReadingId"] != DBNull.Value ? Convert.ToInt32(dr["LocalReadingId"]) : 0,
                            ReadingId = dr["ReadingId"] != DBNull.Value ? Convert.ToInt32(dr["ReadingId"]) : 0,
                            PanelGroupId = dr["PanelGroupId"] != DBNull.Value ? Convert.ToInt32(dr["PanelGroupId"]) : 0,
                            Thickness1 = dr["Thickness1"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness1"]) : (decimal?)null,
                            Thickness2 = dr["Thickness2"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness2"]) : (decimal?)null,
                            Thickness3 = dr["Thickness3"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness3"]) : (decimal?)null,
                            Thickness4 = dr["Thickness4"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness4"]) : (decimal?)null,
                            Thickness5 = dr["Thickness5"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness5"]) : (decimal?)null,
                            Thickness6 = dr["Thickness6"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness6"]) : (decimal?)null,
                            Thickness7 = dr["Thickness7"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness7"]) : (decimal?)null,
                            Thickness8 = dr["Thickness8"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness8"]) : (decimal?)null,
                            Thickness9 = dr["Thickness9"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness9"]) : (decimal?)null,
                            Thickness10 = dr["Thickness10"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness10"]) : (decimal?)null,
                            Thickness11 = dr["Thickness11"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness11"]) : (decimal?)null,
                            Thickness12 = dr["Thickness12"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness12"]) : (decimal?)null,
                            Thickness13 = dr["Thickness13"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness13"]) : (decimal?)null,
                            Thickness14 = dr["Thickness14"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness14"]) : (decimal?)null,
                            Thickness15 = dr["Thickness15"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness15"]) : (decimal?)null,
                            Thickness16 = dr["Thickness16"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness16"]) : (decimal?)null,
                            Thickness17 = dr["Thickness17"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness17"]) : (decimal?)null,
                            Thickness18 = dr["Thickness18"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness18"]) : (decimal?)null,
                            Thickness19 = dr["Thickness19"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness19"]) : (decimal?)null,
                            Thickness20 = dr["Thickness20"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness20"]) : (decimal?)null,
                            Thickness21 = dr["Thickness21"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness21"]) : (decimal?)null,
                            Thickness22 = dr["Thickness22"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness22"]) : (decimal?)null,
                            Thickness23 = dr["Thickness23"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness23"]) : (decimal?)null,
                            Thickness24 = dr["Thickness24"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness24"]) : (decimal?)null,
                            Thickness25 = dr["Thickness25"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness25"]) : (decimal?)null,
                            Thickness26 = dr["Thickness26"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness26"]) : (decimal?)null,
                            Thickness27 = dr["Thickness27"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness27"]) : (decimal?)null,
                            Thickness28 = dr["Thickness28"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness28"]) : (decimal?)null,
                            Thickness29 = dr["Thickness29"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness29"]) : (decimal?)null,
                            Thickness30 = dr["Thickness30"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness30"]) : (decimal?)null,
                            Thickness31 = dr["Thickness31"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness31"]) : (decimal?)null,
                            Thickness32 = dr["Thickness32"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness32"]) : (decimal?)null,
                            Thickness33 = dr["Thickness33"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness33"]) : (decimal?)null,
                            Thickness34 = dr["Thickness34"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness34"]) : (decimal?)null,
                            Thickness35 = dr["Thickness35"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness35"]) : (decimal?)null,
                            Thickness36 = dr["Thickness36"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness36"]) : (decimal?)null,
                            Thickness37 = dr["Thickness37"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness37"]) : (decimal?)null,
                            Thickness38 = dr["Thickness38"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness38"]) : (decimal?)null,
                            Thickness39 = dr["Thickness39"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness39"]) : (decimal?)null,
                            Thickness40 = dr["Thickness40"] != DBNull.Value ? Convert.ToDecimal(dr["Thickness40"]) : (decimal?)null,
                            AverageThickness = dr["AverageThickness"] != DBNull.Value ? Convert.ToDecimal(dr["AverageThickness"]) : 0,
                            LimitThickness = dr["LimitThickness"] != DBNull.Value ? Convert.ToDecimal(dr["LimitThickness"]) : 0,
                            AverageWastagePercent = dr["AverageWastagePercent"] != DBNull.Value ? Convert.ToDecimal(dr["AverageWastagePercent"]) : 0,
                            CorrosionAllowancePercent = dr["CorrosionAllowancePercent"] != DBNull.Value ? Convert.ToDecimal(dr["CorrosionAllowancePercent"]) : 0,
                            AverageThickness_F = dr["AverageThickness_F"] != DBNull.Value ? Convert.ToDecimal(dr["AverageThickness_F"]) : 0,
                            LimitThickness_F = dr["LimitThickness_F"] != DBNull.Value ? Convert.ToDecimal(dr["LimitThickness_F"]) : 0,
                            AverageWastagePercent_F = dr["AverageWastagePercent_F"] != DBNull.Value ? Convert.ToDecimal(dr["AverageWastagePercent_F"]) : 0,
                            CorrosionAllowancePercent_F = dr["CorrosionAllowancePercent_F"] != DBNull.Value ? Convert.ToDecimal(dr["CorrosionAllowancePercent_F"]) : 0,
                            IsNew = dr["IsNew"] != DBNull.Value && Convert.ToBoolean(dr["IsNew"])
                        }
                    };



                    // Fills the text counterpart of each of the 40 readings. A null reading gives
                    // null text. decimal.ToString keeps the stored scale and uses the current
                    // culture, so 12.50m becomes "12.50", not "12.5".
                    item.ReadingModel.Thickness1Text = item.ReadingModel.Thickness1?.ToString();
                    item.ReadingModel.Thickness2Text = item.ReadingModel.Thickness2?.ToString();
                    item.ReadingModel.Thickness3Text = item.ReadingModel.Thickness3?.ToString();
                    item.ReadingModel.Thickness4Text = item.ReadingModel.Thickness4?.ToString();
                    item.ReadingModel.Thickness5Text = item.ReadingModel.Thickness5?.ToString();
                    item.ReadingModel.Thickness6Text = item.ReadingModel.Thickness6?.ToString();
                    item.ReadingModel.Thickness7Text = item.ReadingModel.Thickness7?.ToString();
                    item.ReadingModel.Thickness8Text = item.ReadingModel.Thickness8?.ToString();
                    item.ReadingModel.Thickness9Text = item.ReadingModel.Thickness9?.ToString();
                    item.ReadingModel.Thickness10Text = item.ReadingModel.Thickness10?.ToString();
                    item.ReadingModel.Thickness11Text = item.ReadingModel.Thickness11?.ToString();
                    item.ReadingModel.Thickness12Text = item.ReadingModel.Thickness12?.ToString();
                    item.ReadingModel.Thickness13Text = item.ReadingModel.Thickness13?.ToString();
                    item.ReadingModel.Thickness14Text = item.ReadingModel.Thickness14?.ToString();
                    item.ReadingModel.Thickness15Text = item.ReadingModel.Thickness15?.ToString();
                    item.ReadingModel.Thickness16Text = item.ReadingModel.Thickness16?.ToString();
                    item.ReadingModel.Thickness17Text = item.ReadingModel.Thickness17?.ToString();
                    item.ReadingModel.Thickness18Text = item.ReadingModel.Thickness18?.ToString();
                    item.ReadingModel.Thickness19Text = item.ReadingModel.Thickness19?.ToString();
                    item.ReadingModel.Thickness20Text = item.ReadingModel.Thickness20?.ToString();
                    item.ReadingModel.Thickness21Text = item.ReadingModel.Thickness21?.ToString();

                    item.ReadingModel.Thickness22Text = item.ReadingModel.Thickness22?.ToString();
                    item.ReadingModel.Thickness23Text = item.ReadingModel.Thickness23?.ToString();
                    item.ReadingModel.Thickness24Text = item.ReadingModel.Thickness24?.ToString();
                    item.ReadingModel.Thickness25Text = item.ReadingModel.Thickness25?.ToString();
                    item.ReadingModel.Thickness26Text = item.ReadingModel.Thickness26?.ToString();
                    item.ReadingModel.Thickness27Text = item.ReadingModel.Thickness27?.ToString(); 
                    item.ReadingModel.Thickness28Text = item.ReadingModel.Thickness28?.ToString();
                    item.ReadingModel.Thickness29Text = item.ReadingModel.Thickness29?.ToString();
                    item.ReadingModel.Thickness30Text = item.ReadingModel.Thickness30?.ToString();
                    item.ReadingModel.Thickness31Text = item.ReadingModel.Thickness31?.ToString();
                    item.ReadingModel.Thickness32Text = item.ReadingModel.Thickness32?.ToString();
                    item.ReadingModel.Thickness33Text = item.ReadingModel.Thickness33?.ToString();
                    item.ReadingModel.Thickness34Text = item.ReadingModel.Thickness34?.ToString();
                    item.ReadingModel.Thickness35Text = item.ReadingModel.Thickness35?.ToString();
                    item.ReadingModel.Thickness36Text = item.ReadingModel.Thickness36?.ToString();
                    item.ReadingModel.Thickness37Text = item.ReadingModel.Thickness37?.ToString();
                    item.ReadingModel.Thickness38Text = item.ReadingModel.Thickness38?.ToString();
                    item.ReadingModel.Thickness39Text = item.ReadingModel.Thickness39?.ToString();
                    item.ReadingModel.Thickness40Text = item.ReadingModel.Thickness40?.ToString();




                    item.ReadingModel.IsNew = item.ReadingModel.IsNew;


                    // The handler captures result, the list still being filled. When it fires
                    // after loading, it therefore sees every item; when it fires during the loop,
                    // it sees only the items added so far.
                    item.ReadingModel.PropertyChanged += (s, e) =>
                    {
                        // StartsWith("Thickness") matches both the numeric readings and their
                        // ...Text properties, for example "Thickness3Text". Editing either form of
                        // a reading therefore triggers the recalculation.
                        if (e.PropertyName.StartsWith("Thickness") || e.PropertyName == "CorrosionAllowancePercent" || e.PropertyName == "ReassessmentThickness" ||
                        e.PropertyName == "CorrosionAllowancePercent_F" || e.PropertyName == "ReassessmentThickness_F")
                        {

                            // A fresh snapshot of every reading model is taken on each change. It
                            // is stored in AllReadings and passed to both group average
                            // calculations for the changed reading.
                            var allThickness = result.Select(r => r.ReadingModel).ToList();

                            item.ReadingModel.AllReadings = allThickness;

                            item.ReadingModel.CalculateGroupAverages(allThickness);

                            item.ReadingModel.CalculateFlangeGroupAverages(allThickness);
                        }


                    };
                    // Both the class rule and the panel list reach the reading model only when a
                    // class rule is selected. Otherwise these properties are left as the reading
                    // model already has them.
                    if (SelectedClassRule != null)
                    {
                        item.ReadingModel.SelectedClassRule = SelectedClassRule;
                        item.ReadingModel.PanelsList = PanelsList;
                    }

                    // The handler is attached before these calculations run. Any matching property
                    // change they raise therefore already triggers the group recalculation,
                    // against the readings added so far.
                    item.ReadingModel.CalculateFields();

                    item.ReadingModel.CalculateFlangeFields();

                    if (item.ReadingModel != null)
                    {
                        // The structure is assigned after CalculateFields and
                        // CalculateFlangeFields. Those two calls do not see this assignment.
                        item.ReadingModel.SelectedStructure = SelectedStructure;
                    }
                    result.Add(item);
                }

                // A final pass runs once every row is loaded. During the loop, each group
                // calculation could see only part of the list; here every reading is recalculated
                // against the complete set.
                var allThickness1 = result.Select(r => r.ReadingModel).ToList();

                // All standard group averages are computed before any flange group averages. The
                // two passes stay separate loops over the same snapshot.
                foreach (var respond in allThickness1)
                    respond.CalculateGroupAverages(allThickness1);

                foreach (var respond in allThickness1)
                    respond.CalculateFlangeGroupAverages(allThickness1);

                // GetJobFiles is called last, after the structure, location, panel, group and
                // class rule selections above have been set.
                GetJobFiles();
                

                // The list is empty when the query returns no rows. Even then, the panel, group
                // and class rule lists and selections have already been rebuilt.
                return result;
        }


        #endregion

        #region Handlers



        #endregion
    }
}
