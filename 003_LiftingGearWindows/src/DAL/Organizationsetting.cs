/*
 * Caches the organization settings from the server in the local OrganizationSetting table. Fetch
 * retrieves the settings, and BulkInsertUpdate prepares each one, downloading its logo image so
 * the bytes are stored with the row. InsertUpdate, Get, Delete and Clear work on single rows or
 * the whole table.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;

namespace LiftingGear_Windows.DAL
{
    public class OrganizationSetting
    {
        private const string TABLE_NAME = "OrganizationSetting";
        public int BulkInsertUpdate(List<OrganizationSettingModel> list)
        {
            int count = 0;
            try
            {
                foreach (OrganizationSettingModel model in list)
                {
                    // A blank or whitespace Organization is stored as an empty string.
                    if (string.IsNullOrWhiteSpace(model.Organization)) model.Organization = "";
                    if (!string.IsNullOrWhiteSpace(model.OrganiztionLogo1URL))
                    {
                            // The logo is downloaded once per setting that has a URL, before the
                            // insert. If a download throws, the whole batch is skipped and 0 is
                            // returned after logging.
                            model.OrgLogoImageBinary = Classes.CommonMethods.DownloadLogoImage(model.OrganiztionLogo1URL);
                    }
                }
                count = Zentanor.RennoVo.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);

            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "OrganizationSetting.BulkInsertUpdate()", false);
            }

            return count;
        }

        /// <summary>
        /// A positive Id updates the row; any other Id inserts it and writes the new key back into
        /// the model. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(OrganizationSettingModel model)
        {
            int count = 0;
            try
            {
                bool exists = Zentanor.RennoVo.SQLiteManager.SQLite.Exists(TABLE_NAME, model.OrganizationId);

                if (model.Id > 0)
                {

                    var update = Zentanor.RennoVo.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (update != null)
                        count++;
                }
                else
                {
                    model.Id = Zentanor.RennoVo.SQLiteManager.SQLite.Insert(TABLE_NAME, model, true);
                    count = model.Id > 0 ? count + 1 : count;
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "OrganizationSetting.InsertUpdate()", false);
            }

            return count;
        }

        public int Clear()
        {
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Rows are deleted by OrganizationId rather than by Id.
            int count = Zentanor.RennoVo.SQLiteManager.SQLite.Delete(new OrganizationSettingModel { OrganizationId = id });
            return count;
        }

        /// <summary>
        /// Returns null rather than an empty list when the read throws.
        /// </summary>
        public List<OrganizationSettingModel> Get(OrganizationSettingModel model = null)
        {
            try
            {
                List<OrganizationSettingModel> list = new List<OrganizationSettingModel>();
                list = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<OrganizationSettingModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "OrganizationSetting.Get()", false);
                return null;
            }
        }

        /// <summary>
        /// Calls the settings endpoint without parameters. On an exception or when Success is
        /// false, it returns a response with an empty OrganizationSettings list, logging only
        /// exceptions.
        /// </summary>
        public ApiManager.Response.OrganizationSettingsResponse Fetch()
        {
            ApiManager.Response.OrganizationSettingsResponse list = new ApiManager.Response.OrganizationSettingsResponse()
            {
                OrganizationSettings = new List<OrganizationSettingModel>()
            };
            try
            {
                var response = Classes.ApiHelper.Execute<ApiManager.Response.OrganizationSettingsResponse>("api/OrganizationSettings/GetOrganizationSetting", RestSharp.Method.GET, "", null);

                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception e)
            {
                Classes.CommonMethods.LogError(e.Message, "OrganizationSetting.Fetch()", false);
            }
            return list;
        }
    }
}
