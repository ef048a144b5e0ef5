/*
 * Bundles an item type with a manufacturer; the constructor gives both new empty instances, so
 * neither starts out null.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class ItemTypePopupModel
    {
        public ItemTypePopupModel()
        {
            ItemType = new ItemTypeModel();
            Manufacturer = new ManufacturerModel();
        }
        public ItemTypeModel ItemType { get; set; }
        public ManufacturerModel Manufacturer { get; set; }
    }
}
