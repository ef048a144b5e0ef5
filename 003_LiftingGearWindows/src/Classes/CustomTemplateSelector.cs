/*
 * Chooses a WPF data template per item: InspectionItemPicturesModel items use SketchTemplate or
 * ImageTemplate, and all other items fall back to the base selector.
 */
using DORVERIX.Entities;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Classes
{
    public class CustomTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate SketchTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var itemPic = item as InspectionItemPicturesModel;
            if (itemPic != null)
            {
                // Only IsSketch equal to true selects SketchTemplate; every other value gets
                // ImageTemplate.
                return (itemPic.IsSketch == true) ? SketchTemplate : ImageTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }

}
