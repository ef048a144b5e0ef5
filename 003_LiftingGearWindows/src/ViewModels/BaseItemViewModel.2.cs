/*
 * Holds the inspection item shown in a view and exposes up to four of its pictures as bitmap
 * properties for binding. Setting CurrentItem stores it through the inherited SetProperty and then
 * clears all four picture slots. It then loads the first four entries of the item's
 * InspectionItemPictures from their paths through CommonMethods.GetBitmapImage. Any picture after
 * the fourth is not exposed. Each Pic property raises a change notification only when its value
 * actually changes.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.ViewModels
{
    public class BaseItemViewModel : BaseViewModel
    {
        private BitmapImage _pic1;
        public BitmapImage Pic1
        {
            get { return _pic1; }
            set
            {
                SetProperty(ref _pic1, value);
            }
        }

        private BitmapImage _pic2;
        public BitmapImage Pic2
        {
            get { return _pic2; }
            set
            {
                SetProperty(ref _pic2, value);
            }
        }

        private BitmapImage _pic3;
        public BitmapImage Pic3
        {
            get { return _pic3; }
            set
            {
                SetProperty(ref _pic3, value);
            }
        }

        private BitmapImage _pic4;
        public BitmapImage Pic4
        {
            get { return _pic4; }
            set
            {
                SetProperty(ref _pic4, value);
            }
        }

        private ItemInspectionDataModel _currentItem;
        public ItemInspectionDataModel CurrentItem
        {
            get { return _currentItem; }
            set
            {
                SetProperty(ref _currentItem, value);

                // This runs even when SetProperty found the same item, so reassigning the current
                // item reloads every picture. Clearing first also stops pictures of a previous
                // item from staying when the new item has fewer of them.
                Pic1 = Pic2 = Pic3 = Pic4 = null;

                // A null item, or one whose picture list is null, leaves all four slots null.
                if (_currentItem == null)
                    return;

                // Each slot loads only if the list has that many entries. With three pictures,
                // Pic1 to Pic3 load and Pic4 stays empty.
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 1)
                {
                    Pic1 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[0].PicturePath, false);
                }
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 2)
                {
                    Pic2 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[1].PicturePath, false);
                }
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 3)
                {
                    Pic3 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[2].PicturePath, false);
                }
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 4)
                {
                    Pic4 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[3].PicturePath, false);
                }
            }
        }
    }
}
