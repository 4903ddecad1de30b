using System.Collections.Generic;

namespace Mivolin.Common.Utility
{
    /// <summary>
    /// Registry access contract; most members wrap underlying exceptions in System.Exception.
    /// </summary>
    public interface IRegistryEditor
    {
        /// <summary>
        /// Gets the registry value (default) as a string.
        /// </summary>
        /// <param name="key">The registry path.</param>
        /// <returns>The registry value - default.</returns>
        /// <exception cref="System.Exception">Wrapped exceptions</exception>
        string GetRegistryValue(string key);

        /// <summary>
        /// Gets the registry value as an int.
        /// </summary>
        /// <param name="key">The registry path.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <returns>int.</returns>
        int GetRegistryValueAsInt(string key, string valueName);

        /// <summary>
        ///     Gets the registry value (default) as a string.
        /// </summary>
        /// <param name="key">The registry path.</param>
        /// <param name="defaultValue">if key not found, will return this.</param>
        /// <returns>The registry value - default.</returns>
        /// <exception cref="System.Exception">Wrapped exceptions</exception>
        string GetRegistryValueOrDefault(string key, string defaultValue);

        /// <summary>
        /// Sets the registry (default) value
        /// </summary>
        /// <param name="key">The registry path.</param>
        /// <param name="value">The registry value as a string.</param>
        /// <exception cref="System.Exception">Wrapped exceptions</exception>
        void SetRegistryValue(string key, object value);

        /// <summary>
        /// Checks whether only the key exists, without looking at any value.
        /// </summary>
        bool KeyExists(string key);
        /// <summary>
        /// Checks whether the named value exists under the key; a present key with a missing value
        /// counts as not existing.
        /// </summary>
        bool KeyExists(string key, string valueName);

        /// <summary>
        /// Sets the registry value.
        /// </summary>
        /// <param name="key">The registry path.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <param name="value">The registry value as an object.</param>
        /// <exception cref="System.Exception">Wrapped exceptions</exception>
        void SetRegistryValue(string key, string valueName, object value);

        /// <summary>
        /// Gets the registry value as a string.
        /// </summary>
        /// <param name="key">The registry path.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <returns>the registry value.</returns>
        /// <exception cref="System.Exception">Wrapped exceptions</exception>
        string GetRegistryValue(string key, string valueName);

        /// <summary>
        /// Retrieves the values of a regestry key
        /// </summary>
        /// <param name="key">path to registry</param>
        /// <returns>values</returns>
        Dictionary<string, string> GetRegistryValues(string key);

        /// <summary>
        /// Deletes the local machine registry key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="System.Exception">Wrapped exceptions</exception>
        void DeleteLocalMachineRegistryKey(string key);

        /// <summary>
        /// Gets the registry value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>
        /// The registry value
        /// </returns>
        string GetRegistryValue(string key, string valueName, string defaultValue);

        /// <summary>
        /// Returns the names of the key's direct subkeys only.
        /// </summary>
        string[] GetSubKeys(string key);

        /// <summary>
        /// Loads a file into a target hive
        /// Use this to load a users hive into the HKEY_USERS hive. 
        /// By doing this we can modify a users registry via the USERS hive. 
        /// This can only be done by an administrator
        /// </summary>
        /// <param name="file">File containing the hive to load. For example: C:\Users\foo\ntuser.dat</param>
        /// <param name="userSubHive">The target hive that we wish to load into. For example:  _tempHive</param>
        bool LoadUserHiveFromFile(string file, string userSubHive);

        /// <summary>
        /// Unload a previously loaded hive into the HKEY_USERS hive
        /// </summary>
        /// <param name="userSubHive">The target hive originally loaded</param>
        /// <returns>True on sucess</returns>
        bool UnloadUserHiveFromFile(string userSubHive);
    }
}
