/*
 * Adds a list of job equipment entities to the inherited base list response.
 */
using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    public class JobEquipmentResponse : BaseListResponse
    {
        public List<JobEquipementModel> JobEquipmentsList { get; set; }
    }
}
