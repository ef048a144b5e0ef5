/*
 * Holds eight photo slots for binding, each starting as a placeholder image loaded from
 * Assets\photoadd.png under the current directory. For slots one to seven, assigning an image also
 * sets that slot's HasPic flag. The flag is true when the image has a UriSource whose text does
 * not contain "photoadd.png", and false for the placeholder or an image without UriSource. Slot
 * eight has no flag. Every property raises change notification through SetProperty from BaseModel.
 */
using DORVERIX.Entities;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.DataModel
{
    public class PhotosDataModel : BaseModel
    {
        #region Locals
        /// <summary>
        /// One image per slot; each holds either the placeholder or a real photo.
        /// </summary>
        private BitmapImage _pic1;
        private BitmapImage _pic2;
        private BitmapImage _pic3;
        private BitmapImage _pic4;
        private BitmapImage _pic5;
        private BitmapImage _pic6;
        private BitmapImage _pic7;
        private BitmapImage _pic8;

        /// <summary>
        /// Only seven flags exist; Pic8 has no matching flag.
        /// </summary>
        private bool _hasPic1;
        private bool _hasPic2;
        private bool _hasPic3;
        private bool _hasPic4;
        private bool _hasPic5;
        private bool _hasPic6;
        private bool _hasPic7;
        #endregion

        #region Public Properties
        /// <summary>
        /// The flag can also be set directly, but the next non-null Pic1 assignment overwrites it.
        /// </summary>
        public bool HasPic1
        {
            get => _hasPic1;
            set => SetProperty(ref _hasPic1, value);
        }

        public bool HasPic2
        {
            get => _hasPic2;
            set => SetProperty(ref _hasPic2, value);
        }

        public bool HasPic3
        {
            get => _hasPic3;
            set => SetProperty(ref _hasPic3, value);
        }

        public bool HasPic4
        {
            get => _hasPic4;
            set => SetProperty(ref _hasPic4, value);
        }

        public bool HasPic5
        {
            get => _hasPic5;
            set => SetProperty(ref _hasPic5, value);
        }

        public bool HasPic6
        {
            get => _hasPic6;
            set => SetProperty(ref _hasPic6, value);
        }

        public bool HasPic7
        {
            get => _hasPic7;
            set => SetProperty(ref _hasPic7, value);
        }

        public BitmapImage Pic1
        {
            get => _pic1;
            set
            {
                SetProperty(ref _pic1, value);

                // Assigning null leaves HasPic1 unchanged, so after a real photo was set, setting
                // Pic1 to null keeps the flag true.
                if (Pic1 != null)
                {
                    // Images built without a URI, for example from a stream, count as no photo.
                    if (Pic1.UriSource != null)
                    {
                        // The test is a substring match on the full URI text, so any path
                        // containing "photoadd.png" counts as the placeholder.
                        if(Pic1.UriSource.ToString().Contains("photoadd.png"))
                            HasPic1 = false;
                        else
                            HasPic1 = true;
                    }
                    else
                    {
                        HasPic1 = false;
                    }
                }
            }
        }

        /// <summary>
        /// Pic2 to Pic7 follow the same rules as Pic1, each updating only its own HasPic flag.
        /// </summary>
        public BitmapImage Pic2
        {
            get => _pic2;
            set
            {
                SetProperty(ref _pic2, value);
                if (Pic2 != null)
                {
                    if (Pic2.UriSource != null)
                    {
                        if (Pic2.UriSource.ToString().Contains("photoadd.png"))
                            HasPic2 = false;
                        else
                            HasPic2 = true;
                    }
                    else
                    {
                        HasPic2 = false;
                    }
                }
                    
            }
        }

        public BitmapImage Pic3
        {
            get => _pic3;
            set
            {
                SetProperty(ref _pic3, value);
                if (Pic3 != null)
                {
                    if (Pic3.UriSource != null)
                    {
                        if (Pic3.UriSource.ToString().Contains("photoadd.png"))
                            HasPic3 = false;
                        else
                            HasPic3 = true;
                    }
                    else
                    {
                        HasPic3 = false;
                    }
                }
            }
        }

        public BitmapImage Pic4
        {
            get => _pic4;
            set
            {
                SetProperty(ref _pic4, value);
                if (Pic4 != null)
                {
                    if (Pic4.UriSource != null)
                    {
                        if (Pic4.UriSource.ToString().Contains("photoadd.png"))
                            HasPic4 = false;
                        else
                            HasPic4 = true;
                    }
                    else
                    {
                        HasPic4 = false;
                    }
                }
            }
        }

        public BitmapImage Pic5
        {
            get => _pic5;
            set
            {
                SetProperty(ref _pic5, value);
                if (Pic5 != null)
                {
                    if (Pic5.UriSource != null)
                    {
                        if (Pic5.UriSource.ToString().Contains("photoadd.png"))
                            HasPic5 = false;
                        else
                            HasPic5 = true;
                    }
                    else
                    {
                        HasPic5 = false;
                    }
                }
            }
        }

        public BitmapImage Pic6
        {
            get => _pic6;
            set
            {
                SetProperty(ref _pic6, value);
                if (Pic6 != null)
                {
                    if (Pic6.UriSource != null)
                    {
                        if (Pic6.UriSource.ToString().Contains("photoadd.png"))
                            HasPic6 = false;
                        else
                            HasPic6 = true;
                    }
                    else
                    {
                        HasPic6 = false;
                    }
                }
            }
        }

        public BitmapImage Pic7
        {
            get => _pic7;
            set
            {
                SetProperty(ref _pic7, value);
                if (Pic7 != null)
                {
                    if (Pic7.UriSource != null)
                    {
                        if (Pic7.UriSource.ToString().Contains("photoadd.png"))
                            HasPic7 = false;
                        else
                            HasPic7 = true;
                    }
                    else
                    {
                        HasPic7 = false;
                    }
                }
            }
        }

        /// <summary>
        /// Pic8 only stores the image; nothing tracks whether it is a real photo.
        /// </summary>
        public BitmapImage Pic8
        {
            get => _pic8;
            set => SetProperty(ref _pic8, value);
        }
        #endregion

        /// <summary>
        /// Each assignment runs the setter logic, so HasPic1 to HasPic7 end false as long as
        /// GetBitmapImage returns null, an image without UriSource, or one whose UriSource keeps
        /// the file name.
        /// </summary>
        public PhotosDataModel()
        {
            // The path is built from the process working directory, so the placeholder loads only
            // when that directory contains Assets\photoadd.png.
            Pic1 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic2 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic3 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic4 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic5 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic6 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic7 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
            Pic8 = Classes.CommonMethods.GetBitmapImage($@"{System.Environment.CurrentDirectory}\Assets\photoadd.png", false);
        }
    }
}
