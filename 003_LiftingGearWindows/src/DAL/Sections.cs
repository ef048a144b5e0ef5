/*
 * Stores sections in the local SQLite table Section and pulls the full section list from the
 * server. BulkInsertUpdate fills in missing audit fields, while InsertUpdate saves one section and
 * sets IsUpdated = 1. Delete is a soft delete built on InsertUpdate, and Count reports either all
 * rows or only the rows that have no SyncId or carry the updated flag. Here SyncId defaults from
 * Id.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Sections
    {
        const string TABLE_NAME = "Section";

        public int BulkInsertUpdate(List<SectionModel> list)
        {
            int count = 0;

            try
            {
                foreach (var model in list)
                {
                    // The ?? fallbacks keep values that are already set and use the logged-in user
                    // id only when they are null.
                    model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }

                    // Without a SyncId, the row's Id is used as text, so section 5 gets "5".
                    model.SyncId = model.SyncId ?? model.Id.ToString();

                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                }

                // Everything is stamped first and written in one call; if it throws, the error is
                // logged and 0 is returned.
                count = SQLite.BulkInsert<SectionModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Section.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// To Insert or Update record in local sqlite db.
        /// </summary>
        public int InsertUpdate(SectionModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // ModifiedOn always takes the current time on a single save.
                model.ModifiedOn = DateTime.Now;

                // This runs before the Id check, so a new section with Id 0 and no SyncId gets
                // SyncId "0" before it is inserted.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                var Exists = SQLite.Exists(TABLE_NAME, model.Id);

                // A positive Id updates the row; 0 or less inserts it and writes the new key back
                // into model.Id. The count is 1 on success and 0 otherwise.
                if (model.Id > 0)
                {
                    var Updated = SQLite.Update<SectionModel>(TABLE_NAME, model);
                    if (Updated != null)
                        count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    model.Id = SQLite.Insert<SectionModel>(TABLE_NAME, model, true);
                    count = model.Id > 0 ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Section.InsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Clears the entire Section table.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Marks the record as deleted.
        /// </summary>
        public int Delete(SectionModel model)
        {
            // The row is kept, with IsDeleted = 1. InsertUpdate also sets IsUpdated = 1 and
            // refreshes ModifiedOn, and its 1 or 0 is returned unchanged. A model whose Id is 0 is
            // inserted as a new row that is already marked deleted.
            model.IsDeleted = 1;
            return InsertUpdate(model);
        }

        public List<SectionModel> Get(SectionModel model = null)
        {
            // Starts empty, so a failed read returns an empty list rather than null.
            var list = new List<SectionModel>();
            try
            {
                list = SQLite.GetAll<SectionModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Section.Get()");
            }
            return list;
        }

        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                var query = $"SELECT COUNT(*) FROM {TABLE_NAME}";

                if (unSync)
                    query = $"SELECT COUNT(*) FROM {TABLE_NAME} WHERE SyncId IS NULL OR ISUPDATED = 1";

                var result = SQLite.RunQuery(query, true);
                // A null result leaves 0; any other value is converted with Convert.ToInt32, and
                // errors are logged and also give 0.
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Section.Get()");
            }
            return count;
        }

        /// <summary>
        /// Fetches all sections from server.
        /// </summary>
        public SectionListResponse Fetch()
        {
            SectionListResponse response = new SectionListResponse
            {
                SectionDatalist = new List<SectionModel>()
            };

            try
            {
                // No parameters are sent, so the whole section list is requested at once.
                var parameters = new Dictionary<string, dynamic>();

                SectionListResponse _response = ApiHelper.Execute<SectionListResponse>("api/Section/GetAllSection", Method.GET, "", parameters);
                // A Success of false, or a null reply that throws here, leaves the empty
                // SectionDatalist default.
                if (_response.Success)
                {
                    response = _response;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Section.Fetch()");
            }
            return response;
        }
    }
}
