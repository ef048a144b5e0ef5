/*
 * Turns media type definitions into one flat list for display, in which each media type header row
 * is followed by its indented media rows. DisplayItem is the row shape for both headers and
 * children, told apart by IsMediaType. BuildDisplayList fills a child row from saved media when it
 * finds a case-insensitive match on media type and media name. Otherwise the row gets the given
 * item ids and blank detail fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// One row of the list; header rows fill only Name, IsMediaType, MediaType and the two item
    /// ids.
    /// </summary>
    public class DisplayItem
    {
        public string Name { get; set; }
        public Boolean IsMediaType { get; set; }
        public int MediaId { get; set; }
        public int ItemId { get; set; }
        public int ItemMasterId { get; set; }
        public string Description { get; set; }
        public string Media { get; set; }
        public string MediaType { get; set; }
        public string IDNumber { get; set; }
        public string MBL_SWL { get; set; }
        public string Manufacturer_DOM { get; set; }
        public string ECDeclarationOfConformity { get; set; }
        public string SyncId { get; set; }
        public DateTime? DateOfInstallation { get; set; }


    }
    public static class DisplayItemHelper
    {
        /// <summary>
        /// Example: one media type "Slings" with medias ["Wire", "Chain"] and a saved entry
        /// "slings"/"wire" yields three rows: header "Slings", then "   wire" taken from the saved
        /// entry, then "   Chain" with MediaId 0. Saved entries whose type or name is not listed in
        /// mediaTypes produce no row.
        /// </summary>
        public static ObservableCollection<DisplayItem> BuildDisplayList(List<MediaTypeModel> mediaTypes, int itemId, int itemMasterId, List<DORVERIX.Entities.CraneLiftingMediaModel> savedMedias = null)
        {
            var list = new ObservableCollection<DisplayItem>();
            foreach (var mt in mediaTypes)
            {
                // Add media type header
                list.Add(new DisplayItem
                {
                    Name = mt.MediaType,
                    IsMediaType = true,
                    MediaType = mt.MediaType,
                    ItemId = itemId,
                    ItemMasterId = itemMasterId
                });
                // Add each child
                foreach (var childName in mt.Medias)
                {
                    // A null savedMedias makes this null, so every child becomes an unsaved row;
                    // when several saved entries match, the first one wins.
                    var saved = savedMedias?.FirstOrDefault(x =>
                                    x.MediaType.Equals(mt.MediaType, StringComparison.OrdinalIgnoreCase) &&
                                    x.Media.Equals(childName, StringComparison.OrdinalIgnoreCase));

                    if (saved != null)
                    {
                        // Ids here come from the saved entry, not from the itemId and itemMasterId
                        // arguments.
                        list.Add(new DisplayItem
                        {
                            Name = "   " + saved.Media,
                            Media = saved.Media,
                            MediaType = saved.MediaType,
                            IsMediaType = false,
                            MediaId = saved.MediaId,
                            ItemId = saved.ItemId,
                            ItemMasterId = saved.ItemMasterId,
                            Description = saved.Description,
                            IDNumber = saved.IDNumber,
                            MBL_SWL = saved.MBL_SWL,
                            Manufacturer_DOM = saved.Manufacturer_DOM,
                            ECDeclarationOfConformity = saved.ECDeclarationOfConformity,
                            DateOfInstallation = saved.DateOfInstallation,
                            // Include SyncId from saved media
                            SyncId = saved.SyncId
                        });
                    }
                    else
                    {
                        list.Add(new DisplayItem
                        {
                            Name = "   " + childName,
                            Media = childName,
                            MediaType = mt.MediaType,
                            IsMediaType = false,
                            MediaId = 0,
                            ItemId = itemId,
                            ItemMasterId = itemMasterId,
                            SyncId = "" // Default empty SyncId for unsaved media
                        });
                    }
                }
            }
            return list;
        }
    }
}
