/*
 * Groups media strings under one type name; Medias starts as an empty list.
 */
using System.Collections.Generic;

namespace LiftingGear_Windows.Models
{
    public class MediaTypeModel
    {
        public string MediaType { get; set; }
        public List<string> Medias { get; set; } = new List<string>();
    }
}
