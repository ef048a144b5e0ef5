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
    /// Report property rows. The local database has no table for them, so no report has any.
    /// </summary>
    public class UTMReportPropertiesDAL
    {
        public List<UTMReportPropertiesModel> Get(UTMReportPropertiesModel model)
        {
            return new List<UTMReportPropertiesModel>();
        }
    }

    /// <summary>
    /// Panels stored per report. The local database has no table for them, so no report has any
    /// and the report row offers the job's panels.
    /// </summary>
    public class UTMPanels
    {
        public List<UTMPanelModel> Get(UTMPanelModel model)
        {
            return new List<UTMPanelModel>();
        }
    }

    /// <summary>
    /// Files stored per report. The local database has no table for them, so no report has any;
    /// the report's job files come from JobInspectionFilesDAL.
    /// </summary>
    public class UTMQueryRevisionFilesDAL
    {
        public List<UTMQueryRevisionFileModel> Get(UTMQueryRevisionFileModel model)
        {
            return new List<UTMQueryRevisionFileModel>();
        }
    }
}
