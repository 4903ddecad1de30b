/*
 * Declares registry access: reading values with defaults, splitting a stored string into a list,
 * checking whether a location is turned on, and writing numeric or string values.
 */
using System.Collections.Generic;

namespace Mivolin.Terminal.Adapter.RMS.Interface.Utility
{
    public interface IRegistryHelper
    {
        IList<string> ConvertStringHiveToList(string key, string defaultValue);
        bool IsRegistryLocationTurnedOn(string key, string defaultValue);
        /// <summary>
        /// Amounts are returned as double although the default is an int.
        /// </summary>
        double GetIntegerAmount(string key, string keyName, int defaultValue);
        double GetIntegerAmount(string key, int defaultValue);
        void SetIntegerAmount(string key, string keyName, double amount);
        void SetRegistryValue(string key, string keyName, string val);
        object GetRegistryValue(string key, string keyName, string defaultValue);
    }
}
