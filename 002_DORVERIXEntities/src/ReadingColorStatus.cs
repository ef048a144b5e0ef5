/*
 * Classifies a reading into one of three color states, numbered 0 to 2.
 */
namespace DORVERIX.Entities
{
    public enum ReadingColorStatus
    {
        Normal = 0,
        Yellow = 1,
        Red = 2
    }
}
