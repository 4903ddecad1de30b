/*
 * Reads, writes and lists registry keys and values named by full paths, and loads or unloads user
 * hives under HKEY_USERS through advapi32. RootOf maps the first path segment to a hive, and
 * SubKeyPart maps the rest to a path under it. OpenKey combines the two for the readers that list
 * values or subkeys. The one-name forms split their argument with KeyPart and ValueNamePart. Trim
 * strips trailing backslashes before any name reaches the Registry API.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Mivolin.Common.Exceptions;

namespace Mivolin.Common.Utility
{
    /// <summary>
    /// Registry access by full key names such as HKEY_LOCAL_MACHINE\Software\Mivolin. The
    /// one-name forms take the value name from after the last backslash, as RegistryKeys builds
    /// them. A missing value reads as null unless a default is given.
    /// </summary>
    public class RegistryEditor : IRegistryEditor
    {
        /// <summary>
        /// The value exceeds int.MaxValue, so the unchecked cast is needed for it to wrap into the
        /// int the IntPtr constructor takes.
        /// </summary>
        private static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));

        public string GetRegistryValue(string key)
        {
            // HKEY_CURRENT_USER\Software\App\Name splits into the key
            // HKEY_CURRENT_USER\Software\App and the value name Name.
            return GetRegistryValue(KeyPart(key), ValueNamePart(key));
        }

        public int GetRegistryValueAsInt(string key, string valueName)
        {
            // Registry.GetValue gives null for a missing key, and here also for a missing value,
            // so both cases throw.
            var value = Registry.GetValue(Trim(key), valueName, null);
            if (value == null)
                throw new RegistryKeyNotFoundException(string.Format("Registry value {0} not found under {1}", valueName, key));

            // A DWORD comes back as int and passes through; a numeric string such as "5" is
            // parsed, and non-numeric text throws FormatException.
            return Convert.ToInt32(value);
        }

        public string GetRegistryValueOrDefault(string key, string defaultValue)
        {
            return GetRegistryValue(KeyPart(key), ValueNamePart(key), defaultValue);
        }

        public void SetRegistryValue(string key, object value)
        {
            SetRegistryValue(KeyPart(key), ValueNamePart(key), value);
        }

        public bool KeyExists(string key)
        {
            using (var registryKey = OpenKey(key))
            {
                return registryKey != null;
            }
        }

        public bool KeyExists(string key, string valueName)
        {
            using (var registryKey = OpenKey(key))
            {
                // A missing key and a missing value both give false.
                return registryKey != null && registryKey.GetValue(valueName) != null;
            }
        }

        public void SetRegistryValue(string key, string valueName, object value)
        {
            // Registry.SetValue creates the key if it is absent and picks the value kind from the
            // object's type.
            Registry.SetValue(Trim(key), valueName, value);
        }

        public string GetRegistryValue(string key, string valueName)
        {
            return GetRegistryValue(key, valueName, null);
        }

        public Dictionary<string, string> GetRegistryValues(string key)
        {
            var values = new Dictionary<string, string>();
            using (var registryKey = OpenKey(key))
            {
                if (registryKey != null)
                {
                    foreach (var valueName in registryKey.GetValueNames())
                    {
                        // Each value is stored as text; a key that cannot be opened leaves the
                        // dictionary empty.
                        values[valueName] = Convert.ToString(registryKey.GetValue(valueName));
                    }
                }
            }
            return values;
        }

        public void DeleteLocalMachineRegistryKey(string key)
        {
            // Only the part after the first backslash is used, as a path under HKEY_LOCAL_MACHINE;
            // a missing key is ignored rather than thrown.
            Registry.LocalMachine.DeleteSubKeyTree(SubKeyPart(key), false);
        }

        public string GetRegistryValue(string key, string valueName, string defaultValue)
        {
            var value = Registry.GetValue(Trim(key), valueName, defaultValue);
            // A missing key makes Registry.GetValue return null instead of the default, so the
            // null check maps that case to defaultValue too.
            return value == null ? defaultValue : Convert.ToString(value);
        }

        public string[] GetSubKeys(string key)
        {
            using (var registryKey = OpenKey(key))
            {
                // A missing key gives an empty array, not null.
                return registryKey == null ? new string[0] : registryKey.GetSubKeyNames();
            }
        }

        public bool LoadUserHiveFromFile(string file, string userSubHive)
        {
            try
            {
                // RegLoadKey returns zero on success, and any Win32 error code turns into false.
                return RegLoadKey(HKEY_USERS, userSubHive, file) == 0;
            }
            catch (Exception)
            {
                // No Windows registry API on this machine.
                return false;
            }
        }

        public bool UnloadUserHiveFromFile(string userSubHive)
        {
            try
            {
                // The sub-hive name must match the one used to load the hive.
                return RegUnLoadKey(HKEY_USERS, userSubHive) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegLoadKey(IntPtr hKey, string lpSubKey, string lpFile);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegUnLoadKey(IntPtr hKey, string lpSubKey);

        private static RegistryKey OpenKey(string key)
        {
            var root = RootOf(key);
            var subKey = SubKeyPart(key);
            // A bare hive name such as HKEY_USERS\ opens the root itself; otherwise OpenSubKey
            // opens read-only and yields null when absent.
            return subKey.Length == 0 ? root : root.OpenSubKey(subKey);
        }

        private static RegistryKey RootOf(string key)
        {
            // The hive is matched case-insensitively, so hkey_local_machine\Software works, while
            // any other first segment throws.
            var hive = Trim(key).Split('\\')[0].ToUpperInvariant();
            switch (hive)
            {
                case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
                case "HKEY_CURRENT_USER": return Registry.CurrentUser;
                case "HKEY_USERS": return Registry.Users;
                default: throw new ArgumentException("Unknown registry hive in " + key);
            }
        }

        private static string SubKeyPart(string key)
        {
            var trimmed = Trim(key);
            // HKEY_USERS\Temp\Software\ trims to HKEY_USERS\Temp\Software and yields
            // Temp\Software.
            var separator = trimmed.IndexOf('\\');
            return separator < 0 ? string.Empty : trimmed.Substring(separator + 1);
        }

        private static string KeyPart(string key)
        {
            // With no backslash, LastIndexOf gives -1 and Substring throws.
            return key.Substring(0, key.LastIndexOf('\\'));
        }

        private static string ValueNamePart(string key)
        {
            // A trailing backslash yields an empty value name, which the registry treats as the
            // key's default value.
            return key.Substring(key.LastIndexOf('\\') + 1);
        }

        private static string Trim(string key)
        {
            // Trimming lets X\ and X name the same key.
            return key.TrimEnd('\\');
        }
    }
}
