/*
 * Pairs an item type manufacturer link with its manufacturer and a list of item types. The
 * constructor fills all three with empty objects so none is null when first created.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace LiftingGear_Windows.DataModel
{
    public class ItemTypeManufacturerDataModel
    {
        public ItemTypeManufacturerModel ItemTypeManufacturer { get; set; }
        public ManufacturerModel Manufacturer { get; set; }
        public List<ItemTypeModel> ItemTypes { get; set; }

        public ItemTypeManufacturerDataModel()
        {
            ItemTypeManufacturer = new ItemTypeManufacturerModel();
            Manufacturer = new ManufacturerModel();
            ItemTypes = new List<ItemTypeModel>();
        }
    }
}
