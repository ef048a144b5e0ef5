// Stand-in for the program's web API, written from the client's calls (the paths, query keys,
// bodies and answer shapes used by 003_LiftingGearWindows/src/DAL and 001_ApiManager/src/Response).
// Records live in memory, seeded from seed.json; uploaded files are kept in memory and served
// under /files/. Start: dotnet run --project stubs/ServerStandIn -- --urls http://127.0.0.1:5080
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var app = WebApplication.CreateBuilder(args).Build();
var standIn = new StandIn(Path.Combine(AppContext.BaseDirectory, "seed.json"));
app.Run(standIn.Handle);
app.Run();

/// <summary>
/// One client path. Op: L login, G list GET, S sync POST, M multipart sync POST, D delete,
/// N delete of UTG measurements nested in their inspection, A delete of one time-sheet asset.
/// Key: for G the list property of the answer ("" = a bare array); for POSTs the body key that
/// holds the records ("" = the body is one record, "a|b" = either key).
/// </summary>
record Route(string Op, string Path, string Kind, string Key = "");

class StandIn
{
    static readonly Route[] Routes =
    {
        new("L", "api/authentication/validateUser", "USERS"),
        // 1a-1c: list GETs
        new("G", "api/OrganizationSettings/GetOrganizationSetting", "ORGANIZATION_SETTINGS", "OrganizationSettings"),
        new("G", "api/Jobs/getActiveJobs", "JOBS", "Jobs"),
        new("G", "api/rigs/getRigs", "RIGS", "Rigs"),
        new("G", "api/Clients/GetClients", "CLIENTS", "Clients"),
        new("G", "api/Well/getwellForMobile", "WELLS", "WellList"),
        new("G", "api/locations/getLocations", "LOCATIONS", "LocationList"),
        new("G", "api/locations/getAllInternalRigLocations", "INTERNAL_RIG_LOCATIONS", "InternalRigLocationList"),
        new("G", "api/locations/getJobLocations", "JOB_LOCATIONS", "JobLocationList"),
        new("G", "api/Insepector/GetInspector", "INSPECTORS", "inspectorList"),
        new("G", "api/insepector/getJobInspector", "JOB_INSPECTORS", "JobInspectorList"),
        new("G", "api/jobs/getJobEquipments", "JOB_EQUIPMENTS", "JobEquipmentsList"),
        new("G", "api/InspectionItems/GetItemsInBulk", "INSPECTION_ITEMS", "InspectionItems"),
        new("G", "api/AssetInventory/getAssetInventory", "ASSET_INVENTORY", "AssetInventoryList"),
        new("G", "api/ItemTypes/getSOPs", "SOPS", "sopList"),
        new("G", "api/dailyMeeting/getDailyMeetings", "DAILY_MEETINGS", "DailyMeetingList"),
        new("G", "api/dailyMeeting/getDailyWorkScope", "WORK_SCOPES", "DailyWorkScopeList"),
        new("G", "api/IRATAExp/getIRATAExp", "IRATA_EXP", "InspIRATAExpList"),
        new("G", "api/TimeSheet/GetTimeSheetList", "TIME_SHEETS", "TimeSheetList"),
        new("G", "api/TimeSheet/getTimeSheetAssets", "TIME_SHEET_ASSETS"),
        new("G", "api/containerequipment/getContainerEquipmentByItem", "CONTAINER_EQUIPMENT", "ContainerEquipmentList"),
        new("G", "api/TestsPerformed/getItemTests", "ITEM_TESTS", "ItemTestsList"),
        new("G", "api/TestsPerformed/getTestsPerformed", "TESTS_PERFORMED", "TestsList"),
        new("G", "api/UTIReadings/getUTIReadings", "UTI_READINGS", "UTIReadingList"),
        new("G", "api/UTIReadings/getUTIItems", "UTI_ITEMS", "ItemsList"),
        new("G", "api/UTMItemInspections/getUTMItemInspections", "UTM_ITEM_INSPECTIONS", "UTM_Item_InspectionsList"),
        // Read through two response types, so the answer carries both lists.
        new("G", "api/UTMItemInspections/getUTMInspections", "UTM_REPORTS", "UTMInspectionsList"),
        new("G", "api/UTMItemInspections/getUTMInspections", "UTM_FILES", "UTMFilesList"),
        new("G", "api/UTMItemInspections/getStructures", "STRUCTURES", "StructureList"),
        new("G", "api/UTMItemInspections/getPanels", "PANELS", "PanelList"),
        new("G", "api/UTMItemInspections/getPanelGroups", "PANEL_GROUPS", "PanelGroupList"),
        new("G", "api/UTMItemInspections/getClassRules", "CLASS_RULES", "ClassRuleList"),
        new("G", "api/UTMItemInspections/getUTMReadings", "UTM_READINGS", "UTMReadingList"),
        new("G", "api/UTGItemInspections/getUTGItemInspections", "UTG_INSPECTIONS", "UTG_Item_InspectionsList"),
        new("G", "api/CalibrationStatement/getCalibrationStatement", "CALIBRATION_STATEMENTS", "CalibrationStatement"),
        new("G", "api/subcategory/getAllSubCategory", "SUB_CATEGORIES", "SubCategoryList"),
        new("G", "api/category/getAllCategory", "CATEGORIES", "CategoryList"),
        new("G", "api/categoryType/getAllCategoryType", "CATEGORY_TYPES", "CategoryTypMobileList"),
        new("G", "api/ItemTypes/GetItemTypes", "ITEM_TYPES", "ItemTypes"),
        new("G", "api/itemTypes/getItemTypesCategory", "ITEM_TYPE_CATEGORIES"),
        new("G", "api/itemTypeManufacturer/getAllItemTypesManufacturer", "ITEM_TYPE_MANUFACTURERS", "ItemType_M_List"),
        new("G", "api/manufacturer/getManufacturer", "MANUFACTURERS", "ManufactureList"),
        new("G", "api/InspectionPrompt/GetAllInspectionPrompt", "INSPECTION_PROMPTS", "InspectionPromptList"),
        new("G", "api/InspectionPrompt/GetCriticalityData", "CRITICALITIES", "CriticalityList"),
        new("G", "api/inspectionPromptResultOption/getAllInspectionResultOption", "RESULT_OPTIONS", "InspectionPromptResultOptForMobileList"),
        new("G", "api/Section/GetAllSection", "SECTIONS", "SectionDatalist"),
        new("G", "api/CorrectiveActionStatus/GetCorrectiveActionStatus", "CORRECTIVE_ACTION_STATUSES", "CorrectiveActionStatuses"),
        new("G", "api/inspectionUnits/getAllInspectionUnits", "INSPECTION_UNITS", "InspectionUnitList"),
        new("G", "api/StandardType/GetStandardTypes", "STANDARD_TYPES", "StandardTypes"),
        new("G", "api/Standards/GetStandards", "STANDARDS", "Standards"),
        new("G", "api/PipeDetails/getPipeDetailsForMobile", "PIPE_DETAILS", "PipeDetailsList"),
        new("G", "api/PipeInspectionTools/GetPipeInspectionToolsForMobile", "PIPE_INSPECTION_TOOLS", "PipeInspectionToolList"),
        new("G", "api/SuspectArea/getSuspectAreas", "SUSPECT_AREAS", "suspectAreaList"),
        new("G", "api/AssetInventory/getRACategory", "RA_CATEGORIES", "RACategories"),
        new("G", "api/AssetInventory/getRAEquipType", "RA_EQUIP_TYPES", "RAEquipTypes"),
        new("G", "api/ReportingOffice/GetReportingOfficeOptionSet", "REPORTING_OFFICES"),
        // 1d, 1f: sync and upload POSTs, answered with one SyncResult per record
        new("S", "api/inspectionItems/saveInspectionItems", "INSPECTION_ITEMS", "InspectionItemList"),
        new("S", "api/inspectionItems/SaveInspectionItemUnits", "INSPECTION_ITEM_UNITS", "InspItemUnitsList"),
        new("S", "api/inspectionPromptResult/saveInspectionPromptResult", "INSPECTION_PROMPT_RESULTS", "InspectionPromtResultList"),
        new("S", "api/correctiveActions/saveCorrectiveActions", "CORRECTIVE_ACTIONS", "CorrectiveActionsList"),
        new("S", "api/CraneLiftingMedia/SaveCraneLiftingMedia", "CRANE_LIFTING_MEDIA", "CraneLiftingMediaList"),
        new("S", "api/containerequipment/saveContainerEquipment", "CONTAINER_EQUIPMENT", "ContainerEquipmentList"),
        new("S", "api/TestsPerformed/saveTestsPerformed", "TESTS_PERFORMED", "TestsList"),
        new("S", "api/TestsPerformed/saveItemTests", "ITEM_TESTS", "ItemTestsList"),
        new("S", "api/AssetInventory/SaveAssetInventory", "ASSET_INVENTORY", "AssetInventoryList|Data"),
        new("S", "api/AssetInventory/SaveJobEquipments", "JOB_EQUIPMENTS", "jobEquipmentsInfoList"),
        new("S", "api/jobs/updateJobColorCode", "JOBS", "JobInfoList"),
        new("S", "api/locations/saveLocations", "INTERNAL_RIG_LOCATIONS", "InternalRigLocationList"),
        new("S", "api/locations/saveJobLocations", "JOB_LOCATIONS", "JobLocationList"),
        new("S", "api/manufacturer/saveManufacturer", "MANUFACTURERS", "SearchManufacturerList"),
        new("S", "api/ItemTypes/SaveItemTypeForMobile", "ITEM_TYPES", "ItemTypeCategoryList"),
        new("S", "api/StandardType/SaveStandardType", "STANDARD_TYPES", "StandardTypeList"),
        new("S", "api/Standards/SaveStandard", "STANDARDS", "SearchStandardList"),
        new("S", "api/PipeDetails/savePipeDetailsForMobile", "PIPE_DETAILS", "PipeDetailsList"),
        new("S", "api/PipeInspectionTools/SavePipeInspectionToolsForMobile", "PIPE_INSPECTION_TOOLS", "PipeInspectionToolList"),
        new("S", "api/inspectionUnits/saveInspectionUnit", "INSPECTION_UNITS", "InspectionUnitList"),
        new("S", "api/SuspectArea/saveSuspectArea", "SUSPECT_AREAS", "suspectAreaList"),
        new("S", "api/sop/savesop", "SOPS", "SOPList"),
        new("S", "api/dailyMeeting/saveDailyMeetings", "DAILY_MEETINGS", "DailyMeetingList"),
        new("S", "api/IRATAExp/saveIRATAExp", "IRATA_EXP", "InspIRATAExpList"),
        new("S", "api/TimeSheet/SaveTimeSheet", "TIME_SHEETS", "TimeSheetList"),
        new("S", "api/TimeSheet/SaveTimeSheetAssets", "TIME_SHEET_ASSETS", "TimeSheetAssetList"),
        new("S", "api/UTMItemInspections/saveUTMItemInspections", "UTM_ITEM_INSPECTIONS", "UTMItemInspectionsList"),
        new("S", "api/UTMItemInspections/saveStructures", "STRUCTURES", "StructureList"),
        new("S", "api/UTMItemInspections/savePanel", "PANELS", "PanelList"),
        new("S", "api/UTMItemInspections/savePanelGroup", "PANEL_GROUPS", "PanelGroupList"),
        new("S", "api/UTMItemInspections/saveClassRule", "CLASS_RULES", "ClassRuleList"),
        new("S", "api/UTMItemInspections/saveUTMReadings", "UTM_READINGS", "UTMReadingList"),
        new("S", "api/UTGItemInspections/saveUTGItemInspections", "UTG_INSPECTIONS", "UTGItemInspectionsList"),
        new("S", "api/UTIReadings/saveUTIItems", "UTI_ITEMS", "ItemsList"),
        new("S", "api/UTIReadings/saveUTIreadings", "UTI_READINGS", "UTIReadingList"),
        new("S", "api/inspectionItemPictures/saveInspection_itemPictures", "INSPECTION_ITEM_PICTURES", "Inspection_Item_PicturesList"),
        new("S", "api/correctiveActionPictures/saveCorrectiveActionPictures", "CORRECTIVE_ACTION_PICTURES", "CorrectiveActionPictures"),
        new("S", "api/dailyMeeting/saveDailyMeetingPictures", "DAILY_MEETING_PICTURES", "DailyMeetingPicturesList"),
        new("S", "api/UTGItemPictures/saveUTG_itemPictures", "UTG_ITEM_PICTURES", "UTG_Item_PicturesList"),
        new("S", "api/UTMFiles/saveUTMFiles", "UTM_FILES", "UTMFilesList"),
        new("S", "api/jobs/uploadAddInspFiles", "ADD_INSP_FILES"),
        new("M", "api/UTMItemInspections/saveUTMInspection", "UTM_REPORTS", "model"),
        // 1e: deletes, by {"Ids":[{"Id":n}]} or by the posted records' own ids
        new("D", "api/InspectionItems/DeleteInspectionItems", "INSPECTION_ITEMS", "Ids"),
        new("D", "api/correctiveActions/deleteCorrectiveActions", "CORRECTIVE_ACTIONS", "Ids"),
        new("D", "api/containerequipment/deleteContainerEquipment", "CONTAINER_EQUIPMENT", "Ids"),
        new("D", "api/TestsPerformed/deleteTestsPerformed", "TESTS_PERFORMED", "Ids"),
        new("D", "api/TestsPerformed/deleteItemTests", "ITEM_TESTS", "Ids"),
        new("D", "api/dailyMeeting/deleteDailyMeetings", "DAILY_MEETINGS", "Ids"),
        new("D", "api/IRATAExp/deleteIRATAExp", "IRATA_EXP", "Ids"),
        new("D", "api/TimeSheet/deleteTimeSheet", "TIME_SHEETS", "Ids"),
        new("D", "api/UTIReadings/deleteUTIItems", "UTI_ITEMS", "Ids"),
        new("D", "api/UTIReadings/deleteUTIReadings", "UTI_READINGS", "Ids"),
        // One path for five kinds; new ids come from one counter, so an id names one record.
        new("D", "api/UTMItemInspections/deleteUTMItemInspections", "UTM_ITEM_INSPECTIONS|STRUCTURES|PANELS|PANEL_GROUPS|CLASS_RULES", "Ids"),
        new("D", "api/UTMItemInspections/deleteUTMReadings", "UTM_READINGS", "Ids"),
        new("D", "api/UTMItemInspections/deleteUTMInspection", "UTM_REPORTS", "Ids"),
        new("D", "api/UTGItemInspections/deleteUTGItemInspections", "UTG_INSPECTIONS", "Ids"),
        new("N", "api/UTGItemInspections/deleteUTGMeasurement", "UTG_INSPECTIONS", "Ids"),
        new("A", "api/TimeSheet/deleteTimeSheetAsset", "TIME_SHEET_ASSETS"),
        new("D", "api/inspectionItemPictures/DeleteItemImage", "INSPECTION_ITEM_PICTURES", "Inspection_Item_PicturesList"),
        new("D", "api/correctiveActionPictures/DeleteCorectiveImage", "CORRECTIVE_ACTION_PICTURES", "CorrectiveActionPictures"),
        new("D", "api/dailyMeeting/DeleteDailyMeetingImage", "DAILY_MEETING_PICTURES", "DailyMeetingPicturesList"),
        new("D", "api/UTGItemPictures/DeleteUTGItemImage", "UTG_ITEM_PICTURES", "UTG_Item_PicturesList"),
        new("D", "api/UTMFiles/DeleteUTMFiles", "UTM_FILES", "UTMFilesList"),
        new("S", "api/dailyMeeting/saveDailyWorkScope", "WORK_SCOPES", "DailyWorkScopeList"),
        new("D", "api/dailyMeeting/deleteDailyWorkScope", "WORK_SCOPES", "Ids"),
    };

    /// <summary>
    /// Server id field of each kind the client writes (the column its DAL puts EntityId in).
    /// Kinds that are only read need none.
    /// </summary>
    static readonly Dictionary<string, string> IdFields = new()
    {
        ["INSPECTION_ITEMS"] = "ItemId", ["INSPECTION_ITEM_UNITS"] = "InspectionItemsUnitsId",
        ["INSPECTION_PROMPT_RESULTS"] = "InspectionPromptResultId", ["CORRECTIVE_ACTIONS"] = "carID",
        ["CRANE_LIFTING_MEDIA"] = "MediaId", ["CONTAINER_EQUIPMENT"] = "ContainerEquipmentId",
        ["TESTS_PERFORMED"] = "TestId", ["ITEM_TESTS"] = "ItemTestId", ["ASSET_INVENTORY"] = "AssetInventoryId",
        ["JOB_EQUIPMENTS"] = "EquipmentId", ["JOBS"] = "JobNo", ["INTERNAL_RIG_LOCATIONS"] = "Id",
        ["JOB_LOCATIONS"] = "JobLocationId", ["MANUFACTURERS"] = "ManufactureId", ["ITEM_TYPES"] = "ItemTypeID",
        ["STANDARD_TYPES"] = "StandardID", ["STANDARDS"] = "StandardID", ["PIPE_DETAILS"] = "PipeDetailId",
        ["PIPE_INSPECTION_TOOLS"] = "InspectionToolId", ["INSPECTION_UNITS"] = "InspectionUnitId",
        ["SUSPECT_AREAS"] = "SusAreaId", ["SOPS"] = "SopId", ["DAILY_MEETINGS"] = "DailyMeetingId",
        ["IRATA_EXP"] = "IRATAExpId", ["TIME_SHEETS"] = "TimeSheetId", ["TIME_SHEET_ASSETS"] = "TimeSheetAssetInventoryId",
        ["UTM_ITEM_INSPECTIONS"] = "UTMInspectId", ["STRUCTURES"] = "StructureId", ["PANELS"] = "PanelId",
        ["PANEL_GROUPS"] = "PanelGroupId", ["CLASS_RULES"] = "RuleId", ["UTM_READINGS"] = "ReadingId",
        ["UTG_INSPECTIONS"] = "UTGInspectionId", ["UTI_ITEMS"] = "UTIItemId", ["UTI_READINGS"] = "UTIReadingId",
        ["INSPECTION_ITEM_PICTURES"] = "PictureId", ["CORRECTIVE_ACTION_PICTURES"] = "CarPicID",
        ["DAILY_MEETING_PICTURES"] = "PictureId", ["UTG_ITEM_PICTURES"] = "PictureId", ["UTM_FILES"] = "PictureId",
        ["ADD_INSP_FILES"] = "AdditionalalInspId", ["UTM_REPORTS"] = "ReportId",
        ["WORK_SCOPES"] = "WorkScopeId",
    };

    /// <summary>
    /// Child lists a GET answer nests in each parent record (BulkItemResponse,
    /// CorrectiveActionsResponse, UTGInspectionModel): the child's Link field holds the parent's id.
    /// </summary>
    static readonly (string Parent, string Prop, string Child, string Link)[] Nests =
    {
        ("INSPECTION_ITEMS", "InspectionItemPictures", "INSPECTION_ITEM_PICTURES", "ItemId"),
        ("INSPECTION_ITEMS", "InspectionPromtResultList", "INSPECTION_PROMPT_RESULTS", "ItemId"),
        ("INSPECTION_ITEMS", "CorrectiveActions", "CORRECTIVE_ACTIONS", "ItemID"),
        ("INSPECTION_ITEMS", "InspItemsUnitList", "INSPECTION_ITEM_UNITS", "ItemId"),
        ("CORRECTIVE_ACTIONS", "CorrectiveActionPictures", "CORRECTIVE_ACTION_PICTURES", "CarId"),
        ("UTG_INSPECTIONS", "UTGItemPictures", "UTG_ITEM_PICTURES", "UTGInspectionId"),
    };

    /// <summary>Query keys the client spells otherwise than the record field they select on.</summary>
    static readonly Dictionary<string, string> QueryAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["jobId"] = "JobNo", ["itmetypeid"] = "ItemtypeId",
    };

    readonly Dictionary<string, List<JObject>> _records = new(StringComparer.OrdinalIgnoreCase);
    readonly List<JObject> _users;
    readonly Dictionary<string, byte[]> _files = new(StringComparer.OrdinalIgnoreCase);
    readonly object _lock = new();
    // Above every seeded id, so new ids never meet a seeded one.
    long _lastId = 100000;

    public StandIn(string seedPath)
    {
        var seed = (JObject)Parse(File.ReadAllText(seedPath));
        foreach (var kind in seed.Properties())
            _records[kind.Name] = kind.Value.Children<JObject>().ToList();
        _users = Records("USERS");
    }

    public async Task Handle(HttpContext ctx)
    {
        var path = ctx.Request.Path.Value!.Trim('/');
        var baseUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
        if (HttpMethods.IsGet(ctx.Request.Method) && path.StartsWith("files/", StringComparison.OrdinalIgnoreCase))
        {
            await ServeFile(ctx, path[6..]);
            return;
        }
        var routes = Routes.Where(r => r.Path.Equals(path, StringComparison.OrdinalIgnoreCase)).ToArray();
        if (routes.Length == 0 || (routes[0].Op == "G") != HttpMethods.IsGet(ctx.Request.Method))
        {
            ctx.Response.StatusCode = routes.Length == 0 ? 404 : 405;
            return;
        }
        var route = routes[0];
        int status = 200;
        JToken answer;
        if (route.Op == "M")
            answer = await SaveReports(ctx, route, baseUrl);
        else
        {
            var body = route.Op == "G" ? new JObject() : await ReadBody(ctx.Request);
            lock (_lock)
            {
                switch (route.Op)
                {
                    case "G": answer = List(routes, ctx.Request.Query); break;
                    case "L": (status, answer) = Login(body as JObject ?? new JObject()); break;
                    case "S": answer = new JArray(Elements(body, route.Key).Select(e => Save(route.Kind, e, baseUrl))); break;
                    case "A": answer = DeleteTimeSheetAsset(body as JObject ?? new JObject()); break;
                    default: answer = Delete(route, body); break;
                }
            }
        }
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(answer.ToString(Formatting.None));
    }

    /// <summary>
    /// A string body is parsed once more: the client's JSON serializer quotes a payload that
    /// does not start with "{" or "[{", such as "[]".
    /// </summary>
    static async Task<JToken> ReadBody(HttpRequest request)
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        var body = string.IsNullOrWhiteSpace(text) ? new JObject() : Parse(text);
        return body.Type == JTokenType.String ? Parse((string)body!) : body;
    }

    /// <summary>
    /// Matches the login id against a user's UserName or Email. A wrong login answers 401, which
    /// the client's API helper turns into an empty SystemUser.
    /// </summary>
    (int, JToken) Login(JObject body)
    {
        var loginId = Text(body, "LoginId");
        var password = Text(body, "Password");
        var user = _users.FirstOrDefault(u => loginId != null && password != null
            && (string.Equals(Text(u, "UserName"), loginId, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Text(u, "Email"), loginId, StringComparison.OrdinalIgnoreCase))
            && Text(u, "Password") == password);
        return user != null
            ? (200, user.DeepClone())
            : (401, new JObject { ["ErrorMessage"] = "Invalid login id or password." });
    }

    /// <summary>
    /// Records of each route's kind that match the query, paged by pageNumber/maxRecords when
    /// the client sends them, under the route's list property.
    /// </summary>
    JToken List(Route[] routes, IQueryCollection query)
    {
        int page = (int)Math.Max(1, Num(query["pageNumber"])), size = (int)Num(query["maxRecords"]);
        var answer = new JObject { ["Id"] = 0, ["Errors"] = new JArray() };
        foreach (var route in routes)
        {
            var rows = Records(route.Kind).Where(o => Matches(o, query)).SelectMany(o => Expand(route.Kind, o)).ToList();
            var shown = new JArray(size > 0 ? rows.Skip((page - 1) * size).Take(size) : rows);
            if (route.Key == "")
                return shown;
            answer["TotalRecords"] = rows.Count;
            answer[route.Key] = shown;
        }
        return answer;
    }

    /// <summary>
    /// A query key selects on the record field of that name (or its alias) where the record has
    /// one; a value of 0 or empty means "all", as the client sends 0 for no choice.
    /// </summary>
    static bool Matches(JObject record, IQueryCollection query) => query.All(pair =>
    {
        var wanted = pair.Value.LastOrDefault(v => !string.IsNullOrEmpty(v) && v != "0");
        var field = Get(record, pair.Key) ?? (QueryAliases.TryGetValue(pair.Key, out var alias) ? Get(record, alias) : null);
        return wanted == null || field is not JValue value
            || string.Equals((string?)value, wanted, StringComparison.OrdinalIgnoreCase);
    });

    /// <summary>
    /// A copy of the record with its child lists; a time-sheet asset entry, stored as the client
    /// posts it (AssetInventoryIds), comes back as one row per asset.
    /// </summary>
    IEnumerable<JObject> Expand(string kind, JObject record)
    {
        var copy = (JObject)record.DeepClone();
        var id = Text(record, IdOf(kind));
        foreach (var nest in Nests.Where(n => n.Parent == kind))
            copy[nest.Prop] = new JArray(Records(nest.Child)
                .Where(child => id != null && Text(child, nest.Link) == id)
                .SelectMany(child => Expand(nest.Child, child)));
        if (kind != "TIME_SHEET_ASSETS" || copy.Property("AssetInventoryIds", StringComparison.OrdinalIgnoreCase) is not { Value: JArray assets } list)
            return new[] { copy };
        list.Remove();
        return assets.Select(asset =>
        {
            var row = (JObject)copy.DeepClone();
            row["AssetInventoryId"] = asset.DeepClone();
            return row;
        });
    }

    /// <summary>
    /// Stores one posted record: a positive server id replaces (merges into) the stored record
    /// with that id (an unknown one is refused with ErrorOccured), otherwise the record gets a
    /// new id. Inline base64 files are kept and their
    /// URLs written into the record and the result.
    /// </summary>
    JObject Save(string kind, JObject posted, string baseUrl)
    {
        var idField = IdOf(kind);
        var id = Num(Text(posted, idField));
        var records = Records(kind);
        var record = id > 0 ? records.FirstOrDefault(o => Num(Text(o, idField)) == id) : null;
        if (id > 0 && record == null)
        {
            // An update of a record the server does not hold (deleted there, or never stored) is
            // refused, and nothing is stored.
            var refused = Result(Text(posted, "SyncId") ?? id.ToString(), id.ToString(), kind);
            refused["ErrorOccured"] = true;
            refused["ErrorMessage"] = $"{kind} record {id} does not exist on the server.";
            return refused;
        }
        if (record == null)
        {
            records.Add(record = (JObject)posted.DeepClone());
            Set(record, idField, id = ++_lastId);
        }
        else
            record.Merge(posted, new JsonMergeSettings
            {
                MergeArrayHandling = MergeArrayHandling.Replace,
                PropertyNameComparison = StringComparison.OrdinalIgnoreCase,
            });
        // The client's own sync-state flags are not kept, so a fetched record reads as synced.
        foreach (var flag in new[] { "IsUpdated", "IsNew", "SyncStatus" })
            record.Property(flag, StringComparison.OrdinalIgnoreCase)?.Remove();
        var result = Result(Text(posted, "SyncId") ?? id.ToString(), id.ToString(), kind);
        foreach (var (dataField, urlField) in new[] { ("ImageBase64", "PicturePath"), ("PdfAddInspFileBase64", "FileUrl") })
        {
            if (Text(posted, dataField) is not { Length: > 0 } data)
                continue;
            var bytes = Convert.FromBase64String(data);
            var url = KeepFile(baseUrl, bytes, Sniff(bytes));
            Set(record, urlField, url);
            Set(record, "ThumbnailPath", url);
            result["ImagePath"] = url;
            result["ImageThumbnailPath"] = url;
        }
        if (kind == "INSPECTION_ITEMS")
        {
            // AutoNumber is the certificate number the client writes into CertID.
            if (Num(Text(record, "CertID")) <= 0)
                Set(record, "CertID", ++_lastId);
            result["AutoNumber"] = Get(record, "CertID")!.DeepClone();
        }
        if (kind == "UTG_INSPECTIONS" && Get(record, "UTGMeasurements") is JArray measurements)
            foreach (var measurement in measurements.Children<JObject>())
            {
                if (Num(Text(measurement, "UTGMeasurementId")) <= 0)
                    Set(measurement, "UTGMeasurementId", ++_lastId);
                Set(measurement, "UTGInspectionId", id);
            }
        // A location is named as its internal rig location is, so renaming one renames the other.
        if (kind == "INTERNAL_RIG_LOCATIONS")
            Records("LOCATIONS").Where(o => Num(Text(o, "InternalRigLocationId")) == id).ToList().ForEach(o => Set(o, "LocationName", Get(record, "Name")!));
        // As in the seed, each internal rig location has its location, which the client fetches again after a save.
        if (kind == "INTERNAL_RIG_LOCATIONS" && !Records("LOCATIONS").Any(o => Num(Text(o, "InternalRigLocationId")) == id))
            Records("LOCATIONS").Add(new JObject { ["LocationId"] = ++_lastId, ["LocationName"] = Get(record, "Name"), ["RigId"] = Get(record, "RigId"), ["InternalRigLocationId"] = id });
        // An item type is posted with its name as ItemTypeName and its categories as a CategoryId
        // list, a manufacturer with its item types as ItemTypeIdList; they are kept as the lists
        // the client fetches have them: the name as Name, the links as link records.
        if (kind == "ITEM_TYPES")
        {
            if (record.Property("ItemTypeName", StringComparison.OrdinalIgnoreCase) is { } name)
            {
                name.Remove();
                Set(record, "Name", name.Value.DeepClone());
            }
            KeepLinks(record, "CategoryId", "ITEM_TYPE_CATEGORIES", "ItemtypeCategoryId", "ItemtypeId", id, "CategoryId");
        }
        if (kind == "MANUFACTURERS")
            KeepLinks(record, "ItemTypeIdList", "ITEM_TYPE_MANUFACTURERS", "ItemTypeManufactureId", "ManufacturerId", id, "ItemTypeId");
        return result;
    }

    /// <summary>
    /// Replaces the owner's link records with one per id of the record's posted list, and drops
    /// the list from the record.
    /// </summary>
    void KeepLinks(JObject record, string listField, string linkKind, string linkIdField, string ownerField, long ownerId, string linkedField)
    {
        if (record.Property(listField, StringComparison.OrdinalIgnoreCase) is not { Value: JArray ids } list)
            return;
        list.Remove();
        Records(linkKind).RemoveAll(o => Num(Text(o, ownerField)) == ownerId);
        foreach (var linked in ids)
            Records(linkKind).Add(new JObject { [linkIdField] = ++_lastId, [ownerField] = ownerId, [linkedField] = linked.DeepClone() });
    }

    /// <summary>
    /// Removes the records named by {"Ids":[{"Id":n}]} or by the posted records' own ids, and
    /// echoes each id (as EntityId and PictureId, which the picture deletes read).
    /// </summary>
    JArray Delete(Route route, JToken body)
    {
        var kinds = route.Kind.Split('|');
        var results = new JArray();
        foreach (var element in Elements(body, route.Key))
        {
            var id = Text(element, route.Key == "Ids" ? "Id" : IdOf(kinds[0]));
            if (Num(id) > 0 && route.Op == "N")
                foreach (var inspection in Records("UTG_INSPECTIONS"))
                    (Get(inspection, "UTGMeasurements") as JArray)?.Children<JObject>()
                        .Where(m => Text(m, "UTGMeasurementId") == id).ToList().ForEach(m => m.Remove());
            else if (Num(id) > 0)
                foreach (var kind in kinds)
                    Records(kind).RemoveAll(o => Text(o, IdOf(kind)) == id);
            results.Add(Result(Text(element, "SyncId") ?? id, id, kinds[0]));
        }
        return results;
    }

    /// <summary>Body {"TimeSheetId":n,"AssetInventoryId":n}; the answer is one SyncResult.</summary>
    JObject DeleteTimeSheetAsset(JObject body)
    {
        var sheet = Text(body, "TimeSheetId");
        var asset = Text(body, "AssetInventoryId");
        foreach (var entry in Records("TIME_SHEET_ASSETS").Where(o => Text(o, "TimeSheetId") == sheet))
            (Get(entry, "AssetInventoryIds") as JArray)?.Where(a => (string?)a == asset).ToList().ForEach(a => a.Remove());
        return Result(sheet, sheet, "TIME_SHEET_ASSETS");
    }

    /// <summary>
    /// Multipart: field "model" holds {"model":[report..]}, and ClassFile/PlanFile parts are
    /// matched to a report by the file name at the end of its ClassFilePath/PlanPath.
    /// </summary>
    async Task<JToken> SaveReports(HttpContext ctx, Route route, string baseUrl)
    {
        var form = await ctx.Request.ReadFormAsync();
        var reports = Elements(Parse(form["model"].ToString()), route.Key).ToList();
        var files = new List<(string Field, string Name, byte[] Bytes)>();
        foreach (var file in form.Files)
        {
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            files.Add((file.Name.Equals("PlanFile", StringComparison.OrdinalIgnoreCase) ? "PlanPath" : "ClassFilePath", file.FileName, stream.ToArray()));
        }
        lock (_lock)
        {
            foreach (var (field, name, bytes) in files)
            {
                var url = KeepFile(baseUrl, bytes, Path.GetExtension(name));
                var report = reports.FirstOrDefault(r => Text(r, field)?.Split('/', '\\').Last() == name);
                if (report != null)
                    Set(report, field, url);
            }
            return new JArray(reports.Select(r => Save(route.Kind, r, baseUrl)));
        }
    }

    string KeepFile(string baseUrl, byte[] bytes, string extension)
    {
        var name = $"{++_lastId}{extension}";
        _files[name] = bytes;
        return $"{baseUrl}/files/{name}";
    }

    async Task ServeFile(HttpContext ctx, string name)
    {
        byte[]? bytes;
        lock (_lock)
            _files.TryGetValue(name, out bytes);
        if (bytes == null)
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        ctx.Response.ContentType = new FileExtensionContentTypeProvider().TryGetContentType(name, out var type) ? type : "application/octet-stream";
        await ctx.Response.Body.WriteAsync(bytes);
    }

    static string Sniff(byte[] b) => b switch
    {
        [0xFF, 0xD8, ..] => ".jpg",
        [0x89, 0x50, 0x4E, 0x47, ..] => ".png",
        [0x42, 0x4D, ..] => ".bmp",
        [0x25, 0x50, 0x44, 0x46, ..] => ".pdf",
        [0x50, 0x4B, ..] => ".xlsx",
        [0xD0, 0xCF, ..] => ".xls",
        _ => ".bin",
    };

    static JObject Result(string? syncId, string? entityId, string kind) => new()
    {
        ["SyncId"] = syncId, ["EntityId"] = entityId, ["PictureId"] = entityId,
        ["ErrorOccured"] = false, ["EntityName"] = kind,
    };

    /// <summary>
    /// The records under the route's body key ("a|b": the first key present); a top-level array
    /// is read item by item, and with no key the body itself is the one record.
    /// </summary>
    static IEnumerable<JObject> Elements(JToken body, string key) => body switch
    {
        JArray array => array.Children<JObject>().SelectMany(o => Elements(o, key)),
        JObject o when key == "" => new[] { o },
        JObject o => key.Split('|').Select(k => Get(o, k)).OfType<JArray>().FirstOrDefault()?.Children<JObject>() ?? Enumerable.Empty<JObject>(),
        _ => Enumerable.Empty<JObject>(),
    };

    /// <summary>
    /// Dates stay text, so records go back out as they came in; comments (seed.json has one) are
    /// skipped.
    /// </summary>
    static JToken Parse(string text) =>
        JToken.ReadFrom(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None },
            new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });

    List<JObject> Records(string kind) =>
        _records.TryGetValue(kind, out var list) ? list : _records[kind] = new List<JObject>();

    static string IdOf(string kind) => IdFields.TryGetValue(kind, out var field) ? field : "Id";

    static JToken? Get(JObject o, string name) => o.GetValue(name, StringComparison.OrdinalIgnoreCase);

    static string? Text(JObject o, string name) => Get(o, name) is JValue { Value: not null } value ? (string?)value : null;

    static long Num(string? text) => long.TryParse(text, out var n) ? n : 0;

    static void Set(JObject o, string name, JToken value)
    {
        if (o.Property(name, StringComparison.OrdinalIgnoreCase) is { } property)
            property.Value = value;
        else
            o[name] = value;
    }
}
