/*
 * Loads the UTM reports for the selected categories or subcategory, and keeps panel and panel
 * group selections intact while panel popups are used. Report loading runs on a worker thread: it
 * builds or takes a SQL query, fills in display names on each row, applies the keyword filter and
 * splits the result into pages of 50. All UI properties are then written back through the
 * dispatcher. Each popup method first records the panel or group chosen on every row, then opens
 * the popup. When the popup closes with true, it reloads the list for the selected structure and
 * restores each row's choice, using the server id when it is above 0 and the local id otherwise.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using MaterialDesignThemes.Wpf;
using Ookii.Dialogs.Wpf;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Zentanor.RennoVo;

namespace LiftingGear_Windows.ViewModels
{
    public partial class UTMReportsViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// An empty query means one is built from the current category selection. Any exception is
        /// caught inside the task and shown through Message, so awaiting this method never throws.
        /// </summary>
        private async Task LoadReportsById(string query = "")
        {
            await Task.Run(() =>
            {
                try
                {
                    // Build query only if not provided
                    if (string.IsNullOrEmpty(query))
                    {
                        // Throwing here lands in the catch below, so the user sees the message
                        // instead of getting an empty grid.
                        if (SelectedCategories == null || SelectedCategories.Count == 0)
                            throw new Exception("No categories selected.");

                        // Keeps the subcategories whose CategoryId belongs to any selected
                        // category. For example, with categories 1 and 3 selected and
                        // subcategories 10→1, 11→2 and 12→3, the result is [10, 12].
                        var subCategoryIds = SubCategories?
                            .Where(x => SelectedCategories.Select(k => k.CategoryId).Contains(x.CategoryId))
                            .Select(y => y.Id)
                            .ToList() ?? new List<int>();

                        // A positive SelectedSubCategory overrides the category-based list and
                        // narrows the query to that one id. Otherwise the ids are joined with
                        // commas, for example "10,12".
                        string ids = SelectedSubCategory > 0
                            ? $"({SelectedSubCategory})"
                            : string.Join(",", subCategoryIds);

                        // Empty when no subcategory matched, which stops an IN clause from being
                        // built with nothing in it.
                        if (string.IsNullOrEmpty(ids))
                            throw new Exception("No subcategories found.");

                        // Leaves out soft-deleted rows and orders by the last modification, or by
                        // creation time when a row was never modified.
                        query = $"SELECT * FROM UTMReports WHERE SUBCATEGORYID IN ({ids}) AND ISDELETED = 0 ORDER BY COALESCE(modifiedon, createdon) DESC";
                    }

                    // Fetch data
                    var resultList = SQLiteManager.SQLite.GetAll<UTMReportDataModel>("", query);

                    // Names are resolved before filtering so that the keyword search can match on
                    // them and not only on stored columns.
                    foreach (var item in resultList)
                    {
                        item.ClassRuleName = GetClassRuleNameById(item.ClassRuleId);
                        item.StructureName = GetStructureNameById(item.StructureId);

                        // When the lookup by LocationId gives null or empty, the row's
                        // LocalLocationId is tried instead.
                        var locationName = GetLocationNameById(item.LocationId);
                        if (string.IsNullOrEmpty(locationName))
                        {
                            locationName = GetLocationNameByLocalId(item.LocalLocationId);
                        }
                        item.LocationName = locationName;
                    }

                    // Apply keyword filter
                    if (!string.IsNullOrEmpty(Keyword))
                    {
                        // A row matches when the keyword appears, ignoring case, inside any of the
                        // four fields. A null field yields null, and null >= 0 is false, so that
                        // field simply does not match.
                        resultList = resultList.Where(item =>
                            item.ItemSerialNumber?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0 ||
                            item.ClassRuleName?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0 ||
                            item.StructureName?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0 ||
                            item.LocationName?.IndexOf(Keyword, StringComparison.OrdinalIgnoreCase) >= 0
                        ).ToList();
                    }

                    // Fixed page size passed to the paginator; TotalPages and the first and last
                    // indices come back from it.
                    int pageSize = 50;

                    // Paginate
                    var paginatedData = Pagination.UTMPaginate(resultList, pageSize);

                    // Update UI on main thread
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The bound collection is cleared and refilled in place rather than
                        // replaced, so the existing binding to this instance sees the new rows.
                        ItemsCollection.Clear();
                        foreach (var report in paginatedData.UTMData)
                        {
                            ItemsCollection.Add(report);
                        }

                        // OriginalList keeps the full filtered list, not just the visible page, so
                        // TotalRecords counts every match.
                        OriginalList = resultList;
                        CurrentPage = paginatedData;

                        FirstIndex = CurrentPage.FirstIndex;
                        LastIndex = CurrentPage.LastIndex;
                        TotalRecords = OriginalList.Count;
                        PageIndex = CurrentPage.Index;
                        TotalPages = CurrentPage.TotalPages;

                        // The loader is hidden only after all page properties are set.
                        ShowLoader = false;
                    });
                }
                catch (Exception ex)
                {
                    // The error path also runs on the UI thread, because ShowLoader and Message
                    // are bound properties.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowLoader = false;
                        Message = "An error occurred while loading data: " + ex.Message;
                    });
                }
            });
        }



        /// <summary>
        /// Requires a selected report, a structure and a subcategory on the report. No await is
        /// reached, so the method finishes as soon as the popup is shown; the refresh happens later
        /// in the Closed handler.
        /// </summary>
        private async Task OnAddNewPanel()
        {
            if (SelectedItem != null && SelectedStructure != null && SelectedItem.SubCategoryId != null)
            {
                // Select any currently selected panels so they remain selected. 
                var selectedPanelsBeforeAdd = ItemsCollections
                         .Where(x => x.SelectedPanel != null)
                         .Select(x => new
                         {
                             x,
                             PanelId = x.SelectedPanel.PanelId,
                             LocalPanelId = x.SelectedPanel.LocalPanelId
                         })
                         .ToList();

                // The popup is handed to the host through the event, its Closed handler is
                // attached, and its procedure id is set before ToggleHost shows it.
                Views.Popups.frmAddNewPanel panelPopup = new Views.Popups.frmAddNewPanel();
                ReportEvents.Event_Fire_AddNewPanel(panelPopup);
                panelPopup.Closed += (sender, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        panelPopup.Close();

                        // The lists are refreshed only when sender is a boxed true; any other
                        // sender leaves them untouched.
                        if (sender is bool result && result == true)
                        {
                            // PanelsList becomes a new collection of freshly loaded models, so the
                            // old SelectedPanel references no longer belong to it. This is why
                            // each row's selection is restored below.
                            PanelsList = new ObservableCollection<PanelModel>(
                                              new PanelDAL().Get().Where(x => x.StructureId == SelectedStructure.StructureId)
                                                                  .OrderBy(x => x.PanelName));

                            foreach (var item in ItemsCollections)
                            {
                                // Matches only the snapshot taken for this exact row, and only if
                                // its id still exists in the reloaded list. For example, a row
                                // holding PanelId 0 and LocalPanelId 7 is matched through
                                // LocalPanelId 7.
                                var match = selectedPanelsBeforeAdd.FirstOrDefault(s => s.x == item && (s.PanelId > 0 ? PanelsList.Any(p => p.PanelId == s.PanelId) : PanelsList.Any(p => p.LocalPanelId == s.LocalPanelId)));
                                if (match != null)
                                {
                                    // The same id chosen above is used here, so this picks the
                                    // panel whose PanelId or, if unsynced, LocalPanelId matches.
                                    item.SelectedPanel = PanelsList.FirstOrDefault(p => match.PanelId > 0 ? p.PanelId == match.PanelId : p.LocalPanelId == match.LocalPanelId);
                                }
                            }
                        }
                    });
                };
                // The popup receives the procedure of the selected report before it is shown.
                panelPopup.SelectedNDTProcedureId = SelectedItem.ProcedureInUseId;
                panelPopup.ToggleHost();
            }
            else
            {
                // Shown when any precondition fails; no popup is created.
                Snackbar(Captions.SelectReport);
            }
        }


        /// <summary>
        /// Uses the same snapshot, reload and reselect pattern as OnAddNewPanel, but does not
        /// require a SubCategoryId.
        /// </summary>
        private async Task OnEditPanel()
        {

            if (SelectedItem != null && SelectedStructure != null)
            {
                // Select any currently selected panels so they remain selected. 
                var selectedPanelsBeforeEdit = ItemsCollections
                         .Where(x => x.SelectedPanel != null)
                         .Select(x => new
                         {
                             x,
                             PanelId = x.SelectedPanel.PanelId,
                             LocalPanelId = x.SelectedPanel.LocalPanelId
                         })
                         .ToList();

                Views.Popups.frmEditItemPanel editPopup = new Views.Popups.frmEditItemPanel();
                // Here the event fires before the Closed handler is attached; the add-group method
                // attaches its handler first.
                ReportEvents.Event_Fire_EditPanel(editPopup);
                editPopup.Closed += (sender, e) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        editPopup.Close();

                        if (sender is bool result && result == true)
                        {
                            PanelsList = new ObservableCollection<PanelModel>(
                                              new PanelDAL().Get().Where(x => x.StructureId == SelectedStructure.StructureId)
                                                                  .OrderBy(x => x.PanelName));

                            foreach (var item in ItemsCollections)
                            {
                                var match = selectedPanelsBeforeEdit.FirstOrDefault(s => s.x == item && (s.PanelId > 0 ? PanelsList.Any(p => p.PanelId == s.PanelId) : PanelsList.Any(p => p.LocalPanelId == s.LocalPanelId)));
                                if (match != null)
                                {
                                    item.SelectedPanel = PanelsList.FirstOrDefault(p => match.PanelId > 0 ? p.PanelId == match.PanelId : p.LocalPanelId == match.LocalPanelId);
                                }
                            }

                            // The blank entry is added after reselection, so it can never be
                            // picked as a row's restored panel.
                            if (PanelsList != null)
                            {
                                PanelModel newPanel = new PanelModel();
                                newPanel.PanelName = "";
                                PanelsList.Add(newPanel);
                            }
                        }
                    });
                };
                editPopup.SelectedNDTProcedureId = SelectedItem.ProcedureInUseId;
                editPopup.ToggleHost();


            }
            else
            {
                Snackbar(Captions.SelectReport);
            }
        }



        /// <summary>
        /// Same pattern for panel groups. PanelGroupId is captured as int?, so a null id fails the
        /// &gt; 0 test and the local id is used.
        /// </summary>
        private async Task OnAddNewPanelGroup()
        {
            if (SelectedItem != null && SelectedStructure != null)
            {
                // Select any currently selected panel groups so they remain selected. 
                var selectedPanelsGroupBeforeAdd = ItemsCollections
                         .Where(x => x.SelectedPanelGroup != null)
                         .Select(x => new
                         {
                             x,
                             PanelGroupId = (int?)x.SelectedPanelGroup.PanelGroupId,
                             LocalPanelGroupId = x.SelectedPanelGroup.LocalPanelGroupId
                         })
                         .ToList();

                Views.Popups.frmAddNewPanelGroup groupPopup = new Views.Popups.frmAddNewPanelGroup();
                groupPopup.Closed += (sender, e) =>
                {
                    // The dispatcher invoke resolves the issues faced while creating a new panel group.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        groupPopup.Close();
                        if (sender is bool result && result == true)
                        {
                            // Groups are reloaded for the selected structure and sorted by name,
                            // which replaces every model instance.
                            PanelsGroupList = new ObservableCollection<PanelGroupModel>(
                                             new PanelGroupDAL().Get()
                                                                .Where(x => x.StructureId == SelectedStructure.StructureId)
                                                                .OrderBy(x => x.GroupName));

                            // Unlike the edit path, the blank group is appended before reselection
                            // runs.
                            if (PanelsGroupList != null)
                            {
                                PanelGroupModel temp = new PanelGroupModel();
                                temp.GroupName = "";
                                PanelsGroupList.Add(temp);
                            }

                            // Reselect the panel groups assigned before the group was added. 
                            foreach (var item in ItemsCollections)
                            {
                                var match = selectedPanelsGroupBeforeAdd.FirstOrDefault(s => s.x == item && (s.PanelGroupId > 0 ? PanelsGroupList.Any(p => p.PanelGroupId == s.PanelGroupId) : PanelsGroupList.Any(p => p.LocalPanelGroupId == s.LocalPanelGroupId)));
                                if (match != null)
                                {
                                    // Reselection uses the same id as the check at 274: the
                                    // PanelGroupId when above 0, otherwise the LocalPanelGroupId.
                                    item.SelectedPanelGroup = PanelsGroupList.FirstOrDefault(p => match.PanelGroupId > 0 ? p.PanelGroupId == match.PanelGroupId : p.LocalPanelGroupId == match.LocalPanelGroupId);
                                }
                            }
                        }
                    });
                };
                // The popup is handed to the host only after its Closed handler is attached, and
                // ToggleHost then shows it.
                ReportEvents.Event_Fire_NewGroup(groupPopup);
                groupPopup.ToggleHost();
            }
            else
            {
                // Shown when no report or structure is selected.
                Snackbar(Captions.SelectReport);
            }
        }
    }
}
