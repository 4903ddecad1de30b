/*
 * Reports the .NET Framework versions installed on the machine by reading the NDP key under
 * HKEY_LOCAL_MACHINE. Older versions come from the key's "v" subkeys, and from their child keys
 * when a version key has no Version value of its own. One string for the 4.5-and-later line,
 * derived from the Release value under v4\Full, is then appended. The overload taking a path lets
 * tests point both scans at another registry location.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Mivolin.Integ.Domain.Utilities.TelemetryFactory
{
    public class TelemetryUtils : ITelemetryUtils
    {
        private const string DefaultBaseRegistryPathForFrameworkVersions = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";

        public List<string> GetAvailableDotNetFrameworkVersions()
        {
            return GetAvailableDotNetFrameworkVersions(DefaultBaseRegistryPathForFrameworkVersions);
        }

        /// <remarks>
        /// Added this signature to aid in testing both 4.0 and 4.5.2 versions of the MSBuild.
        /// Requires the following registry entry:
        ///     SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\Release
        /// With the DWord key/value well known to be:
        ///     460798 -> 4.7;
        ///     394802 -> 4.6.2; 394254 -> 4.6.1; 393295 -> 4.6;
        ///     379893 -> 4.5.2; 378675 -> 4.5.1; 378389 -> 4.5;
        /// </remarks>
        public List<string> GetAvailableDotNetFrameworkVersions(string registryPathForFrameworkVersions)
        {
            // The 4.5+ entry is appended even when it reads "v4.5+ Not Installed", so the list is
            // never empty and that entry is always last.
            var availableDotNetFrameworkVersions = GetFrameworkVersionNumbers4_0AndBelow(registryPathForFrameworkVersions);
            availableDotNetFrameworkVersions.Add(GetFrameworkVersionNumbers4_5Onwards(registryPathForFrameworkVersions));
            return availableDotNetFrameworkVersions;
        }

        private static List<string> GetFrameworkVersionNumbers4_0AndBelow(string registryPathForFrameworkVersions)
        {
            var frameworkVersions = new List<string>();

            // Base for all framework versions - combined with version specified in code
            var ndpKey = Registry.LocalMachine.OpenSubKey(registryPathForFrameworkVersions);

            // Add versions existing in the system
            if (ndpKey != null)
            {
                // Reached only when the NDP key exists; otherwise the list stays empty.
                string[] subkeyNames = ndpKey.GetSubKeyNames();
                foreach (string versionKeyName in subkeyNames)
                {
                    // Only subkeys whose names start with "v" are treated as version keys; others
                    // are skipped.
                    if (versionKeyName.StartsWith("v"))
                    {
                        var versionKey = ndpKey.OpenSubKey(versionKeyName);
                        var versionNumber = (string)versionKey.GetValue("Version", "");
                        // SP and Install are turned into strings so numeric registry values can be
                        // compared against "" and "1"; missing values become "".
                        var servicePackNumber = versionKey.GetValue("SP", "").ToString();
                        var install = versionKey.GetValue("Install", "").ToString();

                        // A key with no Install value adds its bare version, once. An installed
                        // key with a service pack adds "version-SPn", taking the version from the
                        // key name when Version is missing, e.g. key "v3.5" with no Version and SP
                        // 1 gives "3.5-SP1".
                        if (install == "" && IsVersionUniqueAndNotEmpty(versionNumber, frameworkVersions)) //either does not exist or does not have an install value
                        {
                            frameworkVersions.Add(versionNumber);
                        }
                        else if (!string.IsNullOrEmpty(servicePackNumber) && install == "1")
                        {
                            if (versionNumber == "")
                            {
                                // Filling versionNumber from the key name also makes the check
                                // below false, so that key's child keys are not scanned.
                                versionNumber = versionKeyName.Substring(1, versionKeyName.Length - 1);
                            }
                            frameworkVersions.Add(versionNumber + "-SP" + servicePackNumber);
                        }

                        if (versionNumber == "")
                        {
                            // A version key without its own Version has each of its child keys
                            // read in the same way.
                            string[] subKeys = versionKey.GetSubKeyNames();
                            foreach (string subKeyName in subKeys)
                            {
                                var subKey = versionKey.OpenSubKey(subKeyName);
                                versionNumber = (string)subKey.GetValue("Version", "");
                                if (versionNumber != "")
                                {
                                    // SP is refreshed only when the child has a Version. A child
                                    // without one keeps the previous SP, but is never added
                                    // because IsVersionUniqueAndNotEmpty rejects an empty version.
                                    servicePackNumber = subKey.GetValue("SP", "").ToString();
                                }
                                install = subKey.GetValue("Install", "").ToString();

                                if (install == "" && IsVersionUniqueAndNotEmpty(versionNumber, frameworkVersions))
                                {
                                    frameworkVersions.Add(versionNumber);
                                }
                                else if (install == "1" && IsVersionUniqueAndNotEmpty(versionNumber, frameworkVersions))
                                {
                                    // An installed child adds "version-SPn" when it has a service
                                    // pack, e.g. Version "4.0.30319" with SP "0" gives
                                    // "4.0.30319-SP0"; otherwise it adds the bare version.
                                    if (servicePackNumber != "")
                                    {
                                        frameworkVersions.Add(versionNumber + "-SP" + servicePackNumber);
                                    }
                                    else
                                    {
                                        frameworkVersions.Add(versionNumber);
                                    }
                                }
                                // Each opened key is closed once it has been read.
                                subKey.Close();
                            }
                        }
                        versionKey.Close();
                    }
                }
                ndpKey.Close();
            }
            return frameworkVersions;
        }

        private static bool IsVersionUniqueAndNotEmpty(string versionNumber, List<string> frameworkVersions)
        {
            // Exact string match only. A stored "x-SP1" entry does not match a bare "x", so a
            // version can appear both with and without a suffix.
            var isValid = versionNumber != "" && !frameworkVersions.Contains(versionNumber);
            return isValid;
        }


        /*
        *  New registry based check implemented so get away from using the 'hardcoded' list and allow dynamic capability of elder and newer .NET installed versions on the PoS device.
        *  See doc: https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed
        */
        private static string GetFrameworkVersionNumbers4_5Onwards(string registryPathForFrameworkVersions)
        {
            // Appends v4\Full\ to the given base, so a test path must mirror that layout.
            var installedVersions = Registry.LocalMachine.OpenSubKey(registryPathForFrameworkVersions + "\\v4\\Full\\");

            // When running this code on a pre-.NET v.4.5 installation, the above may be a null reference - return an unrecognised version string for safety.
            if (null == installedVersions)
                return "v4.5+ Not Installed";

            // If registry does not contain a Release value the default of -1 is returned.
            var releaseDword = (int)installedVersions.GetValue("Release", -1);
            // The key is closed before the range checks; only the number is used after this.
            installedVersions.Close();
            if (releaseDword == -1)
                return "v4.5+ Not Installed";

            // Thresholds are tested from highest to lowest, so the first match wins, and the raw
            // Release value is appended, e.g. 394802 gives "4.6.2.394802". Anything at or above
            // 460798, later releases included, reports as 4.7. Anything below 378389 gives
            // "Unknown." plus the number, e.g. "Unknown.100".
            if (releaseDword >= 460798)
                return "4.7." + releaseDword;

            if (releaseDword >= 394802)
                return "4.6.2." + releaseDword;

            if (releaseDword >= 394254)
                return "4.6.1." + releaseDword;

            if (releaseDword >= 393295)
                return "4.6." + releaseDword;

            if (releaseDword >= 379893)
                return "4.5.2." + releaseDword;

            if (releaseDword >= 378675)
                return "4.5.1." + releaseDword;

            if (releaseDword >= 378389)
                return "4.5." + releaseDword;

            return "Unknown." + releaseDword;
        }

    }
}
