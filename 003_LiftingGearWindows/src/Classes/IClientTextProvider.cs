/*
 * Supplies key-to-text maps: shared defaults and overrides for one client code.
 */
using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    public interface IClientTextProvider
    {
        IDictionary<string, string> GetDefaults();
        IDictionary<string, string> GetOverrides(string clientCode);
    }
}
