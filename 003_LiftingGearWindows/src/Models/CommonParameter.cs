/*
 * Static item type and sub-category ids, one value per process.
 */
using System;

namespace LiftingGear_Windows.Models
{
   public class CommonParameter
    {
       public static Int32 ItemtypeId { get; set; }
       public static Int32 SubCategoryId { get; set; }
    }
}
