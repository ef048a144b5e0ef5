/*
 * Shapes a single client record with audit ids and names, and a counted list of clients.
 */
using System;
using System.Collections.Generic;
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace ApiManager.Response
{
    /// <summary>
    /// Holds one client yet inherits TotalRecords and the error list from the list response.
    /// </summary>
    public class ClientResponse: BaseListResponse
    {
        #region Properties

        public int ClientID { get; set; }
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
        public string Location { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        public string CreatedById { get; set; }

        public string ModifiedById { get; set; }

        public string CreatedByName { get; set; }
        public string ModifiedByName { get; set; }

        #endregion
    }

    public class ClientsListResponse : BaseListResponse
    {
        /// <summary>
        /// Public field initialized empty, so an unfilled response serializes [] rather than null.
        /// </summary>
        public List<ClientModel> Clients = new List<ClientModel>();
    }
}
