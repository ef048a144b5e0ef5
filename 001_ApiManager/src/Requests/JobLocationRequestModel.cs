/*
 * Wraps a list of job-location entities so they can be sent as one request body.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class JobLocationRequestModel
    {
        public List<JobLocationModel> JobLocationList { get; set; }
    }
}
