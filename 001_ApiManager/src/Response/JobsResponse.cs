/*
 * Defines two counted responses, one carrying job locations and one carrying jobs; both lists stay
 * null until assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class JobLocationsResponse : BaseListResponse
    {
        public List<JobLocationModel> JobLocationList { get; set; }
    }

    #region Get Jobs List Response

    public class JobsListResponse : BaseListResponse
    {
        public List<JobModel> Jobs { get; set; }
    }

    #endregion
}
