/*
 * Message kinds numbered 0 to 3 in declaration order.
 */
using LiftingGear_Windows.Properties;

namespace LiftingGear_Windows.enums
{
    public enum enumType
    {
        Success,
        Warning,
        Error,
        Info
    }
}
