/*
 * Adds to BaseViewModel an inspection item plus up to four preview images drawn from that item's
 * pictures. Assigning CurrentItem loads the first four picture paths, in order, through
 * CommonMethods.GetBitmapImage into Pic1 to Pic4, so bound image controls refresh through the Pic
 * properties' change notifications.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.ViewModels
{
    public class BaseItemViewModel : BaseViewModel
    {
        #region Private Fields
        /// <summary>
        /// These back the four preview slots and are written only through the Pic properties so
        /// that bindings are notified.
        /// </summary>
        private BitmapImage _pic1;
        private BitmapImage _pic2;
        private BitmapImage _pic3;
        private BitmapImage _pic4;
        private ItemInspectionDataModel _currentItem;
        #endregion

        #region Public Properties
        public BitmapImage Pic1
        {
            get
            {
                return _pic1;
            }
            set
            {
                SetProperty(ref _pic1, value);
            }
        }

        public BitmapImage Pic2
        {
            get
            {
                return _pic2;
            }
            set
            {
                SetProperty(ref _pic2, value);
            }
        }

        public BitmapImage Pic3
        {
            get
            {
                return _pic3;
            }
            set
            {
                SetProperty(ref _pic3, value);
            }
        }

        public BitmapImage Pic4
        {
            get
            {
                return _pic4;
            }
            set
            {
                SetProperty(ref _pic4, value);
            }
        }


        public ItemInspectionDataModel CurrentItem
        {
            get { return _currentItem; }
            set
            {
                // A null item clears all four previews.
                SetProperty(ref _currentItem, value);
                // Each slot is filled only when the list has enough entries. With two pictures,
                // Pic1 and Pic2 are loaded and Pic3 and Pic4 become null, and when there are more
                // than four entries only the first four are shown. The pictures are reloaded even
                // when the same item is assigned again, since this code runs whether or not
                // SetProperty reported a change.
                if (_currentItem != null && _currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 1)
                {
                    Pic1 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[0].PicturePath, false);
                }
                else
                {
                    Pic1 = null;
                }
                if (_currentItem != null && _currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 2)
                {
                    Pic2 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[1].PicturePath, false);
                }
                else
                {
                    Pic2 = null;
                }
                if (_currentItem != null && _currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 3)
                {
                    Pic3 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[2].PicturePath, false);
                }
                else
                {
                    Pic3 = null;
                }
                if (_currentItem != null && _currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 4)
                {
                    Pic4 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[3].PicturePath, false);
                }
                else
                {
                    Pic4 = null;
                }
            }
        }
        #endregion
    }
}
