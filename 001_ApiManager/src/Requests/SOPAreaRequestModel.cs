/*
 * Describes one SOP entry tied to an item type and a reporting office, carrying a general SOP text
 * plus three more SOP strings, and storing both ids and display names for the creator and
 * modifier.
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class SOPAreaRequestModel
    {
        public int SopId { get; set; }
        public int ItemtypeId { get; set; }
        public int ReportingOfficeId { get; set; }
        public string OfficeName { get; set; }
        public string SOP { get; set; }
        /// <summary>
        /// Separate strings with no link between them; setting SOP does not fill these.
        /// </summary>
        public string SOPUAE { get; set; }
        public string SOPKSA { get; set; }
        public string SOPQatar { get; set; }
        public string ItemTypeName { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// A string here, unlike the int SyncId on several sibling models.
        /// </summary>
        public string SyncId { get; set; }
        public string CreatedById { get; set; }
        public string ModifiedById { get; set; }
        /// <summary>
        /// Display names sent alongside the ids; nothing in this type keeps the two pairs in step.
        /// </summary>
        public string CreatedByName { get; set; }
        public string ModifiedByName { get; set; }
    }
}
