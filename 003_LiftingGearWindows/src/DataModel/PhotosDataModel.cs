/*
 * Holds eight photo slots for binding; each slot starts out as the photoadd.png placeholder image.
 * Setting Pic1 to Pic7 works out the matching HasPic flag, which is true only when the image has a
 * UriSource that does not contain "photoadd.png". Slots 1 to 3 also expose Pic1Present to
 * Pic3Present as aliases of those flags and raise change notices for them. Pic8 only stores its
 * image and has no flag.
 */
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.DataModel
{
    public class PhotosDataModel : BaseModel
    {
        private BitmapImage _pic1;
        private BitmapImage _pic2;
        private BitmapImage _pic3;
        private BitmapImage _pic4;
        private BitmapImage _pic5;
        private BitmapImage _pic6;
        private BitmapImage _pic7;
        private BitmapImage _pic8;
        /// <summary>
        /// Flags exist only for slots 1 to 7.
        /// </summary>
        private bool _hasPic1;
        private bool _hasPic2;
        private bool _hasPic3;
        private bool _hasPic4;
        private bool _hasPic5;
        private bool _hasPic6;
        private bool _hasPic7;

        /// <summary>
        /// Pic1Present is raised only when the flag really changes, which SetProperty signals by
        /// returning true, since Pic1Present reads this flag.
        /// </summary>
        public bool HasPic1
        {
            get { return _hasPic1; }
            set
            {
                if (SetProperty(ref _hasPic1, value))
                    RaisePropertyChanged("Pic1Present");
            }
        }
        public bool HasPic2
        {
            get { return _hasPic2; }
            set
            {
                if (SetProperty(ref _hasPic2, value))
                    RaisePropertyChanged("Pic2Present");
            }
        }
        public bool HasPic3
        {
            get { return _hasPic3; }
            set
            {
                if (SetProperty(ref _hasPic3, value))
                    RaisePropertyChanged("Pic3Present");
            }
        }
        /// <summary>
        /// Slots 4 to 7 have no Present alias, so only their own change notice is raised.
        /// </summary>
        public bool HasPic4
        {
            get { return _hasPic4; }
            set
            {
                SetProperty(ref _hasPic4, value);
            }
        }
        public bool HasPic5
        {
            get { return _hasPic5; }
            set { SetProperty(ref _hasPic5, value); }
        }
        public bool HasPic6
        {
            get { return _hasPic6; }
            set { SetProperty(ref _hasPic6, value); }
        }
        public bool HasPic7
        {
            get { return _hasPic7; }
            set { SetProperty(ref _hasPic7, value); }
        }

        /// <summary>
        /// Alias of HasPic1; setting it goes through HasPic1, so notices for both names are raised.
        /// </summary>
        public bool Pic1Present
        {
            get { return HasPic1; }
            set { HasPic1 = value; }
        }
        public bool Pic2Present
        {
            get { return HasPic2; }
            set { HasPic2 = value; }
        }
        public bool Pic3Present
        {
            get { return HasPic3; }
            set { HasPic3 = value; }
        }

        /// <summary>
        /// A null image is stored but leaves HasPic1 at its previous value. An image without a
        /// UriSource, such as one built from a stream, counts as no picture. For example,
        /// ...\Assets\photoadd.png gives false, while a saved photo's file path gives true.
        /// </summary>
        public BitmapImage Pic1
        {
            get { return _pic1; }
            set
            {
                SetProperty(ref _pic1, value);
                // Returning here also avoids reading UriSource from a null Pic1.
                if (value == null) return;
                if (Pic1.UriSource != null)
                {
                    if (Pic1.UriSource.ToString().Contains("photoadd.png"))
                        HasPic1 = false;
                    else
                        HasPic1 = true;
                }
                else
                    HasPic1 = false;

                // Raised even when the flag did not change, so bindings re-read Pic1Present after
                // every image assignment.
                RaisePropertyChanged("Pic1Present");
            }
        }
        public BitmapImage Pic2
        {
            get { return _pic2; }
            set
            {
                SetProperty(ref _pic2, value);
                if (value == null) return;
                if (Pic2.UriSource != null)
                {
                    if (Pic2.UriSource.ToString().Contains("photoadd.png"))
                        HasPic2 = false;
                    else
                        HasPic2 = true;
                }
                else
                    HasPic2 = false;

                RaisePropertyChanged("Pic2Present");
            }
        }
        public BitmapImage Pic3
        {
            get { return _pic3; }
            set
            {
                SetProperty(ref _pic3, value);
                if (value == null) return;
                if (Pic3.UriSource != null)
                {
                    if (Pic3.UriSource.ToString().Contains("photoadd.png"))
                        HasPic3 = false;
                    else
                        HasPic3 = true;
                }
                else
                    HasPic3 = false;

                RaisePropertyChanged("Pic3Present");
            }
        }
        /// <summary>
        /// Same rule as Pic1, but no Present notice is raised.
        /// </summary>
        public BitmapImage Pic4
        {
            get { return _pic4; }
            set
            {
                SetProperty(ref _pic4, value);
                if (value == null) return;
                if (Pic4.UriSource != null)
                {
                    if (Pic4.UriSource.ToString().Contains("photoadd.png"))
                        HasPic4 = false;
                    else
                        HasPic4 = true;
                }
                else
                    HasPic4 = false;
            }
        }
        public BitmapImage Pic5
        {
            get { return _pic5; }
            set
            {
                SetProperty(ref _pic5, value);
                if (value == null) return;
                if (Pic5.UriSource != null)
                {
                    if (Pic5.UriSource.ToString().Contains("photoadd.png"))
                        HasPic5 = false;
                    else
                        HasPic5 = true;
                }
                else
                    HasPic5 = false;
            }
        }
        public BitmapImage Pic6
        {
            get { return _pic6; }
            set
            {
                SetProperty(ref _pic6, value);
                if (value == null) return;
                if (Pic6.UriSource != null)
                {
                    if (Pic6.UriSource.ToString().Contains("photoadd.png"))
                        HasPic6 = false;
                    else
                        HasPic6 = true;
                }
                else
                    HasPic6 = false;
            }
        }
        public BitmapImage Pic7
        {
            get { return _pic7; }
            set
            {
                SetProperty(ref _pic7, value);
                if (value == null) return;
                if (Pic7.UriSource != null)
                {
                    if (Pic7.UriSource.ToString().Contains("photoadd.png"))
                        HasPic7 = false;
                    else
                        HasPic7 = true;
                }
                else
                    HasPic7 = false;
            }
        }
        /// <summary>
        /// Stores the image only; no flag is derived.
        /// </summary>
        public BitmapImage Pic8
        {
            get { return _pic8; }
            set { SetProperty(ref _pic8, value); }
        }

        /// <summary>
        /// The path is built from the current working directory at construction time. The HasPic
        /// flags start false as long as the loaded image keeps that path as its UriSource.
        /// </summary>
        public PhotosDataModel()
        {
            Pic1 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic2 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic3 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic4 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic5 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic6 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic7 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
            Pic8 = CommonMethods.GetBitmapImage(System.Environment.CurrentDirectory + "\\Assets\\photoadd.png", false);
        }
    }
}
