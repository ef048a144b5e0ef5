/*
 * Manages rig locations in the local SQLite Location table and posts new or changed ones to the
 * server. Rows are tied to internal rig locations through InternalRigLocationId. BulkInsertUpdate
 * copies the matching InternalRigLocation's LocalId onto each downloaded row, and GetAvailable
 * lists internal rig locations that no Location row uses. Reads are either filter-model based or
 * raw SQL scoped to FetchDataParam.rigId. After a successful Sync, the server id replaces the
 * local SyncId in InternalRigLocation and in ItemMaster.LocationId, so items keep pointing at
 * their location.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class Locations
    {
        string TABLE_NAME = "Location";

        public int BulkInsertUpdate(List<LocationModel> list)
        {
            int status = 0;
            try
            {
                foreach (var model in list)
                {
                    // As in Jobs, audit fields and SyncId are filled only when the downloaded row
                    // leaves them empty.
                    model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                        model.ModifiedOn = DateTime.Now;
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();

                    // Makes one InternalRigLocation lookup per row; when none matches,
                    // LocalInternalLocationId keeps the value the model already had.
                    var irModel = new InternalRigLocation().Get(new InternalRigLocationModel { Id = model.InternalRigLocationId }).FirstOrDefault();
                    if (irModel != null)
                        model.LocalInternalLocationId = irModel.LocalId;

                    if (model.CreatedOn == null)
                        model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;

                }

                // One bulk insert after all rows are prepared; any exception is logged and the
                // method returns 0.
                status = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.BulkInsertUpdate()", false);
            }
            return status;

        }

        public int InsertUpdate(LocationModel model)
        {
            int status = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                // Unlike BulkInsertUpdate, ModifiedOn is always overwritten with the current time
                // here, and CreatedOn is too on insert.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                var exist = SQLite.Exists(TABLE_NAME, model.Id);
                // A positive Id updates the row. Otherwise the row is inserted and the Id returned
                // by Insert is written back, with status 1 only when that Id is positive.
                if (model.Id > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        status++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    status = model.Id > 0 ? status + 1 : status;
                }

            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.InsertUpdate()", false);
            }
            return status;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new LocationModel { Id = id });
            return result;
        }

        public List<LocationModel> Get(LocationModel model = null)
        {
            // Starting with an empty list means callers get an empty list, not null, after a
            // logged exception.
            List<LocationModel> list = new List<LocationModel>();
            try
            {
                list = SQLite.GetAll<LocationModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.Get()", false);
            }
            return list;
        }

        public List<LocationModel> GetByRig(LocationModel model = null)
        {
            List<LocationModel> list = new List<LocationModel>();
            try
            {
                // Grouping by internalriglocationid returns one row per internal rig location of
                // the current rig, sorted by name. The other columns come from whichever row of
                // the group SQLite picks, and locationid >= 0 leaves out negative ids.
                var q = "select * from location l where l.rigid = " + FetchDataParam.rigId.ToString() + " and l.locationid >= 0 group by l.internalriglocationid order by l.locationname";
                list = SQLite.GetAll<LocationModel>(TABLE_NAME, q);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.Get()", false);
            }
            return list;
        }
        public List<LocationModel> GetByRig2(LocationModel model = null)
        {
            List<LocationModel> list = new List<LocationModel>();
            try
            {
                // Same rig and id filter as GetByRig but without grouping, so several locations
                // sharing one internal rig location all appear.
                var q = "SELECT * FROM location l WHERE l.rigid = " + FetchDataParam.rigId.ToString() + " AND l.locationid >= 0 ORDER BY l.locationname";
                list = SQLite.GetAll<LocationModel>(TABLE_NAME, q);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.GetByRig2()", false);
            }
            return list;
        }

        public List<InternalRigLocationModel> GetAvailable()
        {
            List<InternalRigLocationModel> list = new List<InternalRigLocationModel>();
            try
            {
                // Lists internal rig locations whose Id no Location row references, ordered by
                // name, even though the call passes the Location table name.
                var q = "SELECT * FROM INTERNALRIGLOCATION WHERE ID NOT IN (SELECT INTERNALRIGLOCATIONID FROM LOCATION) ORDER BY NAME";
                list = SQLite.GetAll<InternalRigLocationModel>(TABLE_NAME, q);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.Get()", false);
            }
            return list;
        }

        public LocationsResponse Fetch(int rigId, int pagenumber = 1, int maxrecords = 10000)
        {
            // Sends rigId and maxrecords; a failed or throwing call returns an empty LocationList
            // instead of null.
            LocationsResponse response = new LocationsResponse() { LocationList = new List<LocationModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                parameters.Add("maxrecords", maxrecords);
                var result = ApiHelper.Execute<LocationsResponse>("api/locations/getLocations", RestSharp.Method.GET, parameters: parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception)
            {

            }
            return response;
        }

        public int Sync(List<LocationRequestModel> request)
        {
            // Counts successful results, but returns -1 on any exception, unlike the other Sync
            // methods in this folder, which return 0.
            int counter = 0;
            try
            {
                // The request list is serialised as a bare JSON array, with no wrapper key.
                var json = JsonConvert.SerializeObject(request);
                var results = ApiHelper.Execute<List<SyncResult>>("api/locations/saveLocations", RestSharp.Method.POST, json);

                foreach (var r in results)
                {
                    // A failed result is saved to the SyncResult store and nothing local is
                    // changed for it.
                    if (r.ErrorOccured)
                        r.Save();
                    else
                    {
                        counter++;
                        var res = new SyncResult().GetAll();
                        // Stored results matching this one's EntityName and either its SyncId or
                        // EntityId are removed, and the store is rewritten only if at least one
                        // matched.
                        if (res.Count(x => (x.SyncId == r.SyncId || x.EntityId == r.EntityId) && x.EntityName == r.EntityName) > 0)
                        {
                            var removed = res.RemoveAll(x => (x.SyncId == r.SyncId || x.EntityId == r.EntityId) && x.EntityName == r.EntityName);
                            new SyncResult().SaveAll(res);
                        }
                        // The server id is recorded in InternalRigLocation's Id column rather than
                        // in Location.
                        SQLite.UpdateSyncResult("InternalRigLocation", "Id", r.EntityId, r.SyncId);

                        // Items saved under the local SyncId are repointed to the server id, so a
                        // SyncId of 5 and EntityId 812 turn ItemMaster rows with LocationId 5 into
                        // 812.
                        var q = "UPDATE ItemMaster SET LocationId = @entityId WHERE LocationId = @syncId";
                        var queryParameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@entityId", r.EntityId),
                            new SQLiteParameter("@syncId", r.SyncId)
                        };
                        SQLiteHelper.ExecuteQuery(q, false, true, queryParameters);
                    }
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "Location.Sync()", false);
                counter = -1;
            }
            return counter;
        }
    }
}
