/*
 * Wraps a list of internal rig location entities so they can be sent as one request body.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class LocationRequestModel
    {
        public List<InternalRigLocationModel> InternalRigLocationList { get; set; }
    }
}
