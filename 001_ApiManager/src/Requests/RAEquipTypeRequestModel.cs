/*
 * Holds one RA equipment type record with a name, description and the same audit, user and sync
 * fields as a category.
 */
using System;

namespace ApiManager.Requests
{
    public class RAEquipTypeRequestModel
    {
        public int RAEquipTypeId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// RACategoryId is a non-nullable int, so every equipment type carries a category id, and
        /// it is 0 when unset.
        /// </summary>
        public int RACategoryId { get; set; }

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
