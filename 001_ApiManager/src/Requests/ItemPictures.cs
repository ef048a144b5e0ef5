/*
 * Wraps a list of item pictures, so a batch can be sent as one object.
 */
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class ItemPictures
    {
        public List<InspectionItemPicutreRequestModel> InspectionItemPictures { get; set; }
        public ItemPictures() 
        {
            // Built empty so callers can Add without a null check.
            InspectionItemPictures = new List<InspectionItemPicutreRequestModel>();
        }
    }
}
