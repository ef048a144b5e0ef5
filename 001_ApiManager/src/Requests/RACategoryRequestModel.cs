/*
 * Holds one RA category record with a name, description, audit fields, owning user id, sync id,
 * and integer update and delete flags, and it has no logic of its own.
 */
using System;

namespace ApiManager.Requests
{
   public class RACategoryRequestModel
    {
        public int RACategoryId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

        public string UserId { get; set; }

        public string SyncId { get; set; }

        public int IsUpdated { get; set; }

        public int IsDeleted { get; set; }

    }
}
