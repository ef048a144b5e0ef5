/*
 * Keeps the local SQLite table Clients in step with the server: Fetch pulls a user's clients from
 * the API, BulkInsertUpdate stores a downloaded batch, and InsertUpdate saves one client. Get,
 * Delete and Clear read or remove rows. Empty audit fields are filled from
 * GetLoginParameter.UserId and the current local time. Errors in BulkInsertUpdate, InsertUpdate,
 * Get and Fetch are logged and turned into 0, null or an empty response; Clear and Delete do not
 * catch them.
 */
using System;
using System.Collections.Generic;
using LiftingGear_Windows.Classes;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class Clients
    {
        const string TABLE_NAME = "Clients";

        /// <summary>
        /// Fills only what is missing, so timestamps and users already supplied with each row
        /// survive the bulk insert.
        /// </summary>
        public int BulkInsertUpdate(List<ClientModel> list)
        {
            var result = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null)
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    // SyncId defaults to ClientID as text, so client 305 gets "305".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.ClientID.ToString();
                    if (item.CreatedOn == null)
                    {
                        item.CreatedOn = DateTime.Now;
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(Clients)}.{nameof(BulkInsertUpdate)}()");
            }
            return result;
        }

        /// <summary>
        /// Unlike the bulk path, this always resets ModifiedOn to now. CreatedOn and CreatedBy are
        /// set only when a new row is inserted.
        /// </summary>
        public int InsertUpdate(ClientModel model)
        {
            var result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.ClientID.ToString();
                // The ClientID lookup, not the local Id, decides between update and insert, so a
                // client already stored under the same ClientID is overwritten rather than added
                // twice.
                var exists = SQLite.Exists(TABLE_NAME, model.ClientID);
                if (exists)
                {
                    var update = SQLite.Update<ClientModel>(TABLE_NAME, model);
                    if (update != null) result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<ManufacturerModel>(TABLE_NAME, model, true);
                    // Returns 1 only when the insert yields a positive Id.
                    result = model.Id > 0 ? ++result : result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(Clients)}.{nameof(InsertUpdate)}()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The model handed to SQLite.Delete carries only ClientID.
            int result = SQLite.Delete(new ClientModel { ClientID = id });
            return result;
        }

        public List<ClientModel> Get(ClientModel model = null)
        {
            try
            {
                var list = new List<ClientModel>();
                list = SQLite.GetAll<ClientModel>(TABLE_NAME, model);
                // Rows come back in the order SQLite.GetAll returns them, with no sorting.
                return list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(Clients)}.{nameof(Get)}()");
                return null;
            }
        }

        /// <summary>
        /// Only userId and maxRecords go to the API; an unsuccessful call or exception yields a
        /// response whose Clients list is empty.
        /// </summary>
        public ClientsListResponse Fetch(string userId, int pageNumber = 1, int maxRecords = 10, int clientId = 0)
        {
            ClientsListResponse result = new ClientsListResponse() { Clients = new List<ClientModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("userId", userId);
                parameters.Add("maxRecords", maxRecords);
                var response = ApiHelper.Execute<ClientsListResponse>("api/Clients/GetClients", RestSharp.Method.GET, "", parameters);
                if (response.Success)
                {
                    result = response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(Clients)}.{nameof(Fetch)}()");
            }
            return result;
        }
    }

}
