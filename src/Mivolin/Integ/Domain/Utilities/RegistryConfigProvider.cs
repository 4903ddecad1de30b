/*
 * Binds the abstract configuration provider to the Windows registry. It creates a RegistryEditor
 * and forwards each read, write and subkey listing to it unchanged, so all key paths, value names
 * and defaults come from the base class.
 */
using System.Diagnostics.CodeAnalysis;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;

namespace Mivolin.Integ.Domain.Utilities
{
    [ExcludeFromCodeCoverage]
    public class RegistryConfigProvider : RegistryConfigProviderBase
    {
        /// <summary>
        /// The base class also calls _registryEditor directly to check keys and mount user hives,
        /// so it has to be assigned here before any of those members run.
        /// </summary>
        public RegistryConfigProvider()
        {
            _registryEditor = new RegistryEditor();
        }

        protected override string GetConfigValue(string key, string defaultValue)
        {
             return _registryEditor.GetRegistryValueOrDefault(key, defaultValue);
        }

        protected override string GetConfigValue(string key, string valueName, string defaultValue)
        {
            return _registryEditor.GetRegistryValue(key,valueName, defaultValue);
        }

        protected override void SetConfigValue(string key, string valueName, string value)
        {
            _registryEditor.SetRegistryValue(key, valueName, value);
        }

        protected override void SetConfigValue(string key, string value)
        {
            _registryEditor.SetRegistryValue(key, value);
        }


        protected override string[] GetSubKeys(string key)
        {
            return _registryEditor.GetSubKeys(key);
        }
    }
}
