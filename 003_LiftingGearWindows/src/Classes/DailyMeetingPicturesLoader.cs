using System.Collections.ObjectModel;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// DailyMeetingModel.GetPictures: the model lives in the entities project, which cannot reach
    /// the local database, so the call is served here.
    /// </summary>
    public static class DailyMeetingPicturesLoader
    {
        /// <summary>
        /// Reloads the meeting's pictures into its DailyMeetingPictures: a meeting saved to the
        /// server by its server id, one not yet synced by its local id.
        /// </summary>
        public static void GetPictures(this DailyMeetingModel dm, DailyMeetingModel model)
        {
            var pics = new DailyMeetingPictures().Get(model.DailyMeetingId > 0
                ? new DailyMeetingPicturesModel { DailyMeetingId = model.DailyMeetingId }
                : new DailyMeetingPicturesModel { LocalDailyMeetingId = model.LocalDailyMeetingId });

            model.DailyMeetingPictures = pics != null
                ? new ObservableCollection<DailyMeetingPicturesModel>(pics)
                : new ObservableCollection<DailyMeetingPicturesModel>();
        }
    }
}
