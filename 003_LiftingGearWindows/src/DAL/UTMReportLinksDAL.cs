using System;
using System.Collections.Generic;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Reads the UTMReportCategories table.
    /// </summary>
    public class UTMReportCategories
    {
        /// <summary>
        /// Runs the select in QueryString; an empty list when it fails (for example "IN ()" when
        /// there is no report).
        /// </summary>
        public List<UTMReportCategoryModel> GetResult(UTMReportCategoryModel model)
        {
            var list = new List<UTMReportCategoryModel>();
            try
            {
                list = SQLite.GetAll<UTMReportCategoryModel>("", model.QueryString);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMReportCategories.GetResult()");
            }
            return list;
        }
    }

    /// <summary>
    /// Report property rows (pipe columns of another version's report). The local database has no
    /// table for them, so no report has any; what LoadData builds from them (AcceptableValues,
    /// the pipe fields, AddensionalProperties) no screen or save of this version reads.
    /// </summary>
    public class UTMReportPropertiesDAL
    {
        public List<UTMReportPropertiesModel> Get(UTMReportPropertiesModel model)
        {
            return new List<UTMReportPropertiesModel>();
        }
    }

    /// <summary>
    /// Panels stored per report. The local database has no table for them (PanelDAL's Panels
    /// have no report column; a report's panels are its readings' PanelId), so no report has any.
    /// They fill only AttachedPanels, which no screen or save of this version reads.
    /// </summary>
    public class UTMPanels
    {
        public List<UTMPanelModel> Get(UTMPanelModel model)
        {
            return new List<UTMPanelModel>();
        }
    }

    /// <summary>
    /// Files stored per report. The local database has no table for them, so no report has any.
    /// They fill only AdditionalJobFilesDataModel, which nothing reads; the form's file slots are
    /// the job files of JobInspectionFilesDAL (UTMFilesDAL's table is written by nothing).
    /// </summary>
    public class UTMQueryRevisionFilesDAL
    {
        public List<UTMQueryRevisionFileModel> Get(UTMQueryRevisionFileModel model)
        {
            return new List<UTMQueryRevisionFileModel>();
        }
    }
}
