/*
 * Keeps the local SQLite Location table in step with the server's locations and answers the
 * rig-scoped lookups. Records come down through Fetch. BulkInsertUpdate fills their audit and sync
 * fields before one bulk insert, and InsertUpdate saves single edits. Sync pushes request models
 * up. For each accepted record it clears matching stored sync errors and repoints ItemMaster rows
 * that still hold the local SyncId to the server's EntityId. The rig queries read the shared
 * Models.FetchDataParam.rigId rather than an argument, so that value must be set before they run.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Locations
    {
        private const string TABLE_NAME = "Location";
        /// <summary>
        /// Fills blank audit and sync fields on every model, then writes the whole list with one
        /// BulkInsert call and returns its count. Any exception in the loop or the insert is
        /// logged, skips the insert and gives 0.
        /// </summary>
        public int BulkInsertUpdate(List<LocationModel> list)
        {
            int count = 0;
            try
            {
                foreach (LocationModel model in list)
                {
                    // Only missing values are filled, so ModifiedBy, ModifiedOn, SyncId and
                    // CreatedBy values already set by the server are kept. A null SyncId takes the
                    // record's Id as text, so Id 42 gives SyncId "42".
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                    model.ModifiedOn = (model.ModifiedOn != default(DateTime) ? model.ModifiedOn : DateTime.Now);
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();

                    // Runs one InternalRigLocation query per model and copies that row's LocalId
                    // into LocalInternalLocationId. When no row matches, the field keeps its
                    // incoming value.
                    var rig = new InternalRigLocation().Get(new InternalRigLocationModel { Id = model.InternalRigLocationId }).FirstOrDefault();
                    if (rig != null) model.LocalInternalLocationId = rig.LocalId;
                    model.CreatedOn = (model.CreatedOn != default(DateTime) ? model.CreatedOn : DateTime.Now);

                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                }
                count = Zentanor.RennoVo.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);

            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Location.BulkInsertUpdate()", false);
            }

            return count;
        }

        /// <summary>
        /// Saves one location: a positive Id means update, anything else means insert. Returns 1 on
        /// success, and 0 on failure or after a logged exception.
        /// </summary>
        public int InsertUpdate(LocationModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                // Unlike the bulk path, ModifiedOn is always overwritten with the current time,
                // and IsUpdated is set to 1 on every save.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                bool exists = Zentanor.RennoVo.SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);

                if (model.Id > 0)
                {

                    // The update counts as a success whenever Update returns a non-null result.
                    var update = Zentanor.RennoVo.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (update != null)
                        count++;
                }
                else
                {
                    // Only new rows get CreatedOn stamped. The Id returned by Insert is written
                    // back into the model, so the caller sees the new key; a non-positive Id
                    // leaves the count at 0.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    model.Id = Zentanor.RennoVo.SQLiteManager.SQLite.Insert(TABLE_NAME, model, true);
                    count = model.Id > 0 ? count + 1 : count;
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Location.InsertUpdate()", false);
            }

            return count;
        }

        public int Clear()
        {
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int count = Zentanor.RennoVo.SQLiteManager.SQLite.Delete(new LocationModel { Id = id });
            return count;
        }

        /// <summary>
        /// Returns the rows matching the optional filter model, or an empty list when the read
        /// throws, so callers never receive null.
        /// </summary>
        public List<LocationModel> Get(LocationModel model = null)
        {
            List<LocationModel> list = new List<LocationModel>();
            try
            {
                list = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<LocationModel>(TABLE_NAME, model);
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Location.Get()", false);
            }

            return list;
        }
        public List<LocationModel> GetByRig(LocationModel model = null)
        {
            List<LocationModel> list = new List<LocationModel>();
            try
            {

                // Grouping by internalriglocationid returns one row per internal rig location, and
                // SQLite takes the other columns from one row of each group. Rows with a negative
                // locationid are excluded.
                string query = "select * from location l where l.rigid = " + Models.FetchDataParam.rigId + @" and l.locationid >= 0
                            group by l.internalriglocationid order by l.locationname";

                list = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<LocationModel>(TABLE_NAME, (query));
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Location.Get()", false);
            }

            return list;
        }

        public List<LocationModel> GetByRig2(LocationModel model = null)
        {
            List<LocationModel> list = new List<LocationModel>();
            try
            {
                // Uses the same rig and locationid filter as GetByRig but without grouping, so
                // several locations sharing one internal rig location all come back.
                string query = "SELECT * FROM location l WHERE l.rigid = " + Models.FetchDataParam.rigId + " AND l.locationid >= 0 ORDER BY l.locationname";
                list = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<LocationModel>(TABLE_NAME, query);
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Location.GetByRig2()", false);
            }
            return list;
        }



        public List<InternalRigLocationModel> GetAvailable()
        {
            List<InternalRigLocationModel> list = new List<InternalRigLocationModel>();
            try
            {
                // Returns internal rig locations, ordered by name, whose Id no Location row refers
                // to yet.
                string query = "SELECT * FROM INTERNALRIGLOCATION WHERE ID NOT IN (SELECT INTERNALRIGLOCATIONID FROM LOCATION) ORDER BY NAME";

                list = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<InternalRigLocationModel>(TABLE_NAME, (query));
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Location.Get()", false);
            }

            return list;
        }

        /// <summary>
        /// Asks the server for the rig's locations, sending rigId and maxrecords as parameters. If
        /// the call throws or reports Success as false, the caller gets a response whose
        /// LocationList is empty rather than null.
        /// </summary>
        public ApiManager.Response.LocationsResponse Fetch(int rigId, int pagenumber = 1, int maxrecords = 10000)
        {
            int pageNumber = 1;
            ApiManager.Response.LocationsResponse list = new ApiManager.Response.LocationsResponse()
            {
                LocationList = new List<LocationModel>()
            };
            try
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("rigId", rigId);
                param.Add("maxrecords", maxrecords);

                var response = Classes.ApiHelper.Execute<ApiManager.Response.LocationsResponse>("api/locations/getLocations", RestSharp.Method.GET, "", param);

                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception)
            {

            }
            return list;
        }

        /// <summary>
        /// Posts the requests as a JSON array and walks the per-record results. Failed results are
        /// saved locally through item.Save(), and successful ones are counted, so 3 results with 1
        /// error return 2. Any exception returns -1, even after some local updates have already
        /// run.
        /// </summary>
        public int Sync(List<ApiManager.Requests.LocationRequestModel> request)
        {
            int count = 0;
            try
            {
                var temp = Newtonsoft.Json.JsonConvert.SerializeObject(request);

                var result = Classes.ApiHelper.Execute<List<Models.SyncResult>>("api/locations/saveLocations", RestSharp.Method.POST, temp);
                foreach (var item in result)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        count++;
                        List<Models.SyncResult> oldSyncList = new Models.SyncResult().GetAll();
                        // Drops stored sync results of the same entity name that match by SyncId
                        // or by EntityId, and rewrites the stored list only when something was
                        // removed.
                        if (oldSyncList.Count(x => (x.SyncId == item.SyncId || x.EntityId == item.EntityId) && x.EntityName == item.EntityName) > 0)
                        {
                            oldSyncList.RemoveAll(x => (x.SyncId == item.SyncId || x.EntityId == item.EntityId) && x.EntityName == item.EntityName);
                            new Models.SyncResult().SaveAll(oldSyncList);
                        }

                        Zentanor.RennoVo.SQLiteManager.SQLite.UpdateSyncResult("InternalRigLocation", "Id", item.EntityId, item.SyncId);

                        // ItemMaster rows whose LocationId still equals the SyncId are repointed
                        // to the server id. For example, SyncId 5 and EntityId 130 turn LocationId
                        // 5 into 130.
                        string query = "UPDATE ItemMaster SET LocationId = @EntityId WHERE LocationId = @SyncId";
                        Zentanor.RennoVo.SQLiteManager.SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        });
                    }

                }
            }
            catch (Exception e)
            {
                string err = e.Message;
                Classes.CommonMethods.LogError(err, "Location.Sync()", false);
                count = -1;
            }
            return count;
        }


    }
}
