/*
 * Adds a list of work scope entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class WorkScopeListResponse : BaseListResponse
    {
        public List<WorkScopeModel> DailyWorkScopeList { get;set;}
    }
}
