namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// The eight photo slots of the daily meeting form; the slots are those of PhotosDataModel.
    /// </summary>
    public class DailyMeetingPhotosDataModel : PhotosDataModel
    {
    }
}
