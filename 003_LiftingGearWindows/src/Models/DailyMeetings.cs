/*
 * Declares DailyMeetings, a model class with no members of its own.
 */
namespace LiftingGear_Windows.Models
{
    public class DailyMeetings
    {
    }
}
