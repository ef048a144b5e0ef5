/*
 * Holds an image file path and its description, on top of the shared view-model base class.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.Models
{
    public class ImageModel : ViewModelBase
    {
        public string ImagePath { get; set; }
        public string Description { get; set; }
    }
}
