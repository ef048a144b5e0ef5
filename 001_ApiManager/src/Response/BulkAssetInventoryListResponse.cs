/*
 * Adds a list of asset inventory entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkAssetInventoryListResponse: BaseListResponse
    {
        public List<AssetInventoryModel> AssetInventoryList { get;set;}
    }
}
