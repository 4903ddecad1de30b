/*
 * Gathers a telemetry snapshot as a dictionary keyed by HttpPostFormNames. It includes grouped
 * Mid/Tid pairings from configuration, the Windows name and version from the registry, installed
 * .NET versions, and the highest TLS version enabled in the process setting. It also adds the CLR
 * version, instance and version values, and POS details scraped from the terminal adapter logs.
 * Each key is added once with Dictionary.Add, so running a helper twice on one dictionary throws
 * on the duplicate key. Mid/Tid and OS version failures become placeholder values. Failures in
 * other sections reach GetTelemetryDataAsPostData, which logs and rethrows. Missing POS info
 * simply leaves its four keys out.
 */
using System;
using System.Collections.Generic;
using Mivolin.Common.Exceptions;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Integ.Domain.Utilities.TelemetryFactory;
using Mivolin.Terminal.Adapter.Telemetry.Model;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class TelemetryLoader : ITelemetryLoader
    {
        /// <summary>
        /// One shared name set for every loader instance.
        /// </summary>
        private static ITelemetryNameFormat PostFormNames = new HttpPostFormNames();
        private readonly IMivolinConfigurationProvider _config;
        private readonly IRegistryEditor _registryEditor;
        private readonly ITelemetryUtils _telemetryUtils;
        private readonly log4net.ILog _logger;
        private readonly ITtaLogScanner _ttaLogScanner;
        private readonly IUpdaterVersion _updaterVersion;
        private readonly ISecurityProtocol _securityProtocol;

        public TelemetryLoader(IMivolinConfigurationProvider config, IRegistryEditor registryEditor, ITelemetryUtils telemetryUtils, log4net.ILog logger, ITtaLogScanner ttaLogScanner, IUpdaterVersion updaterVersion, ISecurityProtocol securityProtocol)
        {
            _config = config;
            _registryEditor = registryEditor;
            _telemetryUtils = telemetryUtils;
            _logger = logger;
            _ttaLogScanner = ttaLogScanner;
            _updaterVersion = updaterVersion;
            _securityProtocol = securityProtocol;
        }

        public Dictionary<string, object> GetTelemetryDataAsPostData()
        {
            try
            {
                // Exceptions from unguarded sections, such as the .NET version list, the OS name
                // lookup or the log scan, are logged here and rethrown to the runner.
                return GetTelemetryData(PostFormNames);
            }
            catch (Exception e)
            {
                _logger.InfoFormat("Telemetry: Failed to collect telemetry. " + e.Message + " -- StackTrace: " + e.StackTrace);
                throw;
            }
        }

        private Dictionary<string, object> GetTelemetryData(ITelemetryNameFormat telemetryName)
        {
            // Pairs are stored as format <mid>,<tid>,<terminalKey>
            var telemetryData = new Dictionary<string, object>();

            AddMidTidInfo(telemetryName, telemetryData);

            AddOperatingSystemInfo(telemetryName, telemetryData);

            AddDotNetVersionInfo(telemetryName, telemetryData);

            // Read at collection time, before the client widens the setting during Send, so this
            // reports the process's own setting.
            AddHighestDefaultTlsVersion(telemetryName, telemetryData);

            telemetryData.Add(telemetryName.ClrVersion, Environment.Version.ToString());

            telemetryData.Add(telemetryName.TtaId, _config.TtaInstanceId);
            telemetryData.Add(telemetryName.CurrentVersion, _config.TtaVersion);
            telemetryData.Add(telemetryName.UpdaterVersion, _updaterVersion.GetUpdaterVersion());
            telemetryData.Add(telemetryName.PosAssemblies, _config.PosAssemblies);

            // This may walk every user's folder and read log files, so it can be the slowest step.
            var posInfo = _ttaLogScanner.ScrapeMostRecentPosInformation();
            // Telemetry is best effort, just don't add the values in and hope future telemetry succeeds
            if (posInfo != null)
            {
                telemetryData.Add(telemetryName.PosVendor, posInfo.ProductVendor);
                telemetryData.Add(telemetryName.PosName, posInfo.ProductName);
                telemetryData.Add(telemetryName.PosVersion, posInfo.ProductVersion);
                telemetryData.Add(telemetryName.PosSiteReference, posInfo.SiteReference);
            }
            return telemetryData;
        }

        private void AddDotNetVersionInfo(ITelemetryNameFormat telemetryNameFormat, Dictionary<string, object> telemetryData)
        {
            var versions = _telemetryUtils.GetAvailableDotNetFrameworkVersions();
            telemetryData.Add(telemetryNameFormat.DotNetVersions, versions);
        }

        private void AddMidTidInfo(ITelemetryNameFormat telemetryNameFormat, Dictionary<string, object> telemetryHeaders)
        {
            try
            {
                // Only First and Second of each entry are used, grouped by First's string.
                // (M1,T1), (M1,T2) and (M2,T1) become two pairings: M1 with [T1,T2] and M2 with
                // [T1].
                var allMidTids = _config.GetMidTidAndTerminalKeyForAllUsers();

                var midTidPairings = new Dictionary<string, MidTidPairing>();

                foreach (var currentTriplet in allMidTids)
                {
                    String currentMid = currentTriplet.First.ToString();
                    MidTidPairing pairing;
                    if (midTidPairings.TryGetValue(currentMid, out pairing))
                    {
                        pairing.AddTid(currentTriplet.Second.ToString());
                    }
                    else
                    {
                        midTidPairings.Add(currentMid,
                            new MidTidPairing(currentMid, new String[]
                            {
                                currentTriplet.Second.ToString()
                            }));
                    }
                }

                telemetryHeaders.Add(telemetryNameFormat.Pairings, new List<MidTidPairing>(midTidPairings.Values));
            }
            catch (Exception e)
            {
                // Any failure, including a null result or a null element, replaces the whole list
                // with a single pairing whose Mid is "Error" and which has no Tids, so the key is
                // still present.
                _logger.Info("Could not create updater telemetry headers for Mid/Tid", e);
                telemetryHeaders.Add(telemetryNameFormat.Pairings, new List<MidTidPairing> {new MidTidPairing("Error")});
            }
        }

        private void AddOperatingSystemInfo(ITelemetryNameFormat telemetryNameFormat, Dictionary<string, object> telemetryHeaders)
        {
            string currentOsProductName;
            // A missing ProductName gives the placeholder text, but an exception from
            // GetRegistryValues is not caught here.
            string osName = _registryEditor.GetRegistryValues(RegistryKeys.WINDOWS_CURRENT_VERSION).TryGetValue("ProductName", out currentOsProductName)
                ? currentOsProductName
                : "Value not present";

            telemetryHeaders.Add(telemetryNameFormat.OsName, osName);
            telemetryHeaders.Add(telemetryNameFormat.OsVersion, GetOsVersion());
        }

        private void AddHighestDefaultTlsVersion(ITelemetryNameFormat telemetryNameFormat, Dictionary<string, object> telemetryHeaders)
        {
            // Kept when none of the three flags is set, for example when the setting is
            // SystemDefault.
            var maxTlsVersion = "TLS_UNSUPPORTED";

            // Ignore SSLv3 because it is not applicable
            if (_securityProtocol.Contains(Utilities.SecurityProtocol.Tls12)) maxTlsVersion = "TLSv1.2";
            else if (_securityProtocol.Contains(Utilities.SecurityProtocol.Tls11)) maxTlsVersion = "TLSv1.1";
            else if (_securityProtocol.Contains(Utilities.SecurityProtocol.Tls)) maxTlsVersion = "TLSv1";

            telemetryHeaders.Add(telemetryNameFormat.HighestDefaultTlsVersion, maxTlsVersion);
        }

        private string GetOsVersion()
        {
            int currentMajorVersion;
            int currentMinorVersion;
            string buildNumber;
            
            try
            {
                // Major 10, minor 0 and build "1234" give "10.0.1234". If either number value is
                // absent, RegistryKeyNotFoundException switches to the older layout below.
                currentMajorVersion = _registryEditor.GetRegistryValueAsInt(RegistryKeys.WINDOWS_CURRENT_VERSION, "CurrentMajorVersionNumber");
                currentMinorVersion = _registryEditor.GetRegistryValueAsInt(RegistryKeys.WINDOWS_CURRENT_VERSION, "CurrentMinorVersionNumber");
                buildNumber = _registryEditor.GetRegistryValue(RegistryKeys.WINDOWS_CURRENT_VERSION, "CurrentBuildNumber");

                return $"{currentMajorVersion}.{currentMinorVersion}.{buildNumber}";
            }
            catch (RegistryKeyNotFoundException)
            {
                // CurrentVersion "6.1" with build "7601" gives "6.1.7601". An exception thrown
                // inside this catch is not handled by the catch below, so it leaves GetOsVersion.
                var currentVersion = _registryEditor.GetRegistryValue(RegistryKeys.WINDOWS_CURRENT_VERSION, "CurrentVersion");
                buildNumber = _registryEditor.GetRegistryValue(RegistryKeys.WINDOWS_CURRENT_VERSION, "CurrentBuildNumber");

                return $"{currentVersion}.{buildNumber}";
            }
            catch (Exception e)
            {
                // Any other failure is logged, and "ERROR" stands in for the version.
                _logger.Error("Unable to get osVersion from registry", e);
                return "ERROR";
            }
        }
    }
}
