/*
 * Carries one asset inventory record as a plain property bag with no logic, so any validation or
 * conversion happens in the code that fills or reads it. Dates and quantities are held as text.
 * The links to store personnel, kit box, RA category and RA equipment type are nullable integers
 * that may stay unset.
 */
using System;

namespace ApiManager.Requests
{
    public class AssetInventoryRequestModel
    {
        public int AssetInventoryId { get; set; }

        public string Description { get; set; }

        public string TypesofAsset { get; set; }

        public string AssetName { get; set; }

        public string Category { get; set; }

        public string Brand { get; set; }

        public string UseFor { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// Purchase, delivery and manufacture dates are plain strings, so their format is whatever
        /// the sender supplies, and nothing here parses or checks them.
        /// </summary>
        public string PurchaseDate { get; set; }

        public string DeliveryDate { get; set; }

        public string Condition { get; set; }

        /// <summary>
        /// The quantity, stock and reorder fields are strings too, so the caller must parse them
        /// before doing any arithmetic on stock levels.
        /// </summary>
        public string UnitQty { get; set; }

        public string TotalQtyOrder { get; set; }

        public string QtyDistributed { get; set; }

        public string CurrentQtyStock { get; set; }

        public string StockLocation { get; set; }

        public string ReOrder { get; set; }

        public string ItemReOrderQty { get; set; }

        public string Remarks { get; set; }

        public int? StorePersonnelId { get; set; }

        public int? KitBoxId { get; set; }

        public int? RACategoryId { get; set; }

        public int? RAEquipTypeId { get; set; }

        public string AssetNo { get; set; }

        public string BatchAndCertNo { get; set; }

        public string ManufactureDate { get; set; }

        public string ManufacturerName { get; set; }

        public string UserId { get; set; }

        public string SyncId { get; set; }

        /// <summary>
        /// JobNo is a non-nullable int, so if it is left unset it reads as 0 rather than null.
        /// </summary>
        public int JobNo { get; set; }

        public string EQUIPMENT { get; set; }

        public string Type { get; set; }

        public string Angle { get; set; }

        public string Frequency { get; set; }

        public string DAC { get; set; }

        public string Sensitivity { get; set; }

        public string Crystal { get; set; }

        public string CalRange { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

    }
}
