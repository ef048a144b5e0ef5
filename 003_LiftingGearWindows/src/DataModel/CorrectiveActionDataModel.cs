/*
 * Holds one corrective action together with the lookup records and images a form binds to. Every
 * property stores into its backing field through BaseModel's SetProperty. The constructor fills
 * the action and the picture list so neither starts null; Item, Severity, Status and the four
 * image slots stay null until a caller sets them.
 */
using DORVERIX.Entities;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One corrective action with its pictures, the item it is raised on, its severity and status,
    /// and the four picture slots the form shows.
    /// </summary>
    public class CorrectiveActionDataModel : BaseModel
    {
        private CorrectiveActionsModel _corActionModel;
        private List<CorrectiveActionsPicturesModel> _corActionPictures;
        private InspectionItemModel _item;
        private CriticalityModel _severity;
        private CorrectiveActionStatusModel _status;
        /// <summary>
        /// Pic1 to Pic4 are kept apart from CorActionPictures, and nothing in this class copies
        /// between them, so a caller must keep the two in step.
        /// </summary>
        private BitmapImage _pic1;
        private BitmapImage _pic2;
        private BitmapImage _pic3;
        private BitmapImage _pic4;

        /// <summary>
        /// A new data model starts with an empty action, so callers can set its fields at once.
        /// </summary>
        public CorrectiveActionDataModel()
        {
            // Assigned through the properties rather than the fields, so these first values go
            // through SetProperty like any later assignment.
            CorActionModel = new CorrectiveActionsModel();
            CorActionPictures = new List<CorrectiveActionsPicturesModel>();
        }

        /// <summary>
        /// Only assigning a whole new action goes through SetProperty; changing fields inside the
        /// current action does not.
        /// </summary>
        public CorrectiveActionsModel CorActionModel
        {
            get { return _corActionModel; }
            set { SetProperty(ref _corActionModel, value); }
        }
        /// <summary>
        /// Adding to or removing from this list does not reach the setter; only assigning a new
        /// list does.
        /// </summary>
        public List<CorrectiveActionsPicturesModel> CorActionPictures
        {
            get { return _corActionPictures; }
            set { SetProperty(ref _corActionPictures, value); }
        }
        public InspectionItemModel Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }
        public CriticalityModel Severity
        {
            get { return _severity; }
            set { SetProperty(ref _severity, value); }
        }
        public CorrectiveActionStatusModel Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        public BitmapImage Pic1
        {
            get { return _pic1; }
            set { SetProperty(ref _pic1, value); }
        }
        public BitmapImage Pic2
        {
            get { return _pic2; }
            set { SetProperty(ref _pic2, value); }
        }
        public BitmapImage Pic3
        {
            get { return _pic3; }
            set { SetProperty(ref _pic3, value); }
        }
        public BitmapImage Pic4
        {
            get { return _pic4; }
            set { SetProperty(ref _pic4, value); }
        }
    }
}
