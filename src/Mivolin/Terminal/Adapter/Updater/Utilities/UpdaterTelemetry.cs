/*
 * Builds the updater's telemetry as a NameValueCollection keyed in one of two vocabularies: HTTP
 * header names or form-field names. Both go through the same builder, so the two collections carry
 * the same values and differ only in their keys. Merchant and terminal ids, operating system
 * details, .NET and CLR versions, the instance id, the product version and the updater version are
 * added first, then POS details when a log file yields them. Each build asks the configuration and
 * the log scanner again, so two calls can return different data.
 */
using System;
using System.Collections.Specialized;
using log4net;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Integ.Domain.Utilities.TelemetryFactory;
using Environment = System.Environment;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public class UpdaterTelemetry : IUpdaterTelemetry
    {
        private readonly IMivolinConfigurationProvider _config;
        private readonly IRegistryEditor _registryEditor;
        private readonly ITelemetryUtils _telemetryUtils;
        private readonly ILog _logger;
        private readonly ITtaLogScanner _ttaLogScanner;
        private readonly IUpdaterVersion _updaterVersion;
        /// <summary>
        /// Stateless name tables shared by all instances; each one only maps a telemetry item to
        /// its key.
        /// </summary>
        private static ITelemetryNameFormat HeaderNames = new HttpHeaderNames();
        private static ITelemetryNameFormat PostFormNames = new HttpPostFormNames();

        public UpdaterTelemetry(IMivolinConfigurationProvider config, IRegistryEditor registryEditor, ITelemetryUtils telemetryUtils, ILog logger, ITtaLogScanner ttaLogScanner, IUpdaterVersion updaterVersion)
        {
            _config = config;
            _registryEditor = registryEditor;
            _telemetryUtils = telemetryUtils;
            _logger = logger;
            _ttaLogScanner = ttaLogScanner;
            _updaterVersion = updaterVersion;
        }

        public NameValueCollection GetTelemetryDataAsHttpHeaders()
        {
            return GetTelemetryData(HeaderNames);
        }

        public NameValueCollection GetTelemetryDataAsPostData()
        {
            return GetTelemetryData(PostFormNames);
        }

        /// <summary>
        /// NameValueCollection.Add appends to an existing key, so repeated keys such as the mids,
        /// tids and .NET versions become multi-valued entries rather than overwriting each other.
        /// </summary>
        private NameValueCollection GetTelemetryData(ITelemetryNameFormat telemetryName)
        {
            NameValueCollection telemetryData = new NameValueCollection();

            AddMidTidInfo(telemetryName, telemetryData);
            AddOperatingSystemInfo(telemetryName, telemetryData);
            AddDotNetVersionInfo(telemetryName, telemetryData);

            telemetryData.Add(telemetryName.ClrVersion, Environment.Version.ToString());
            telemetryData.Add(telemetryName.TtaId, _config.TtaInstanceId);
            telemetryData.Add(telemetryName.CurrentVersion, _config.TtaVersion);
            // The version of the running updater assembly, separate from the installed product
            // version added just above.
            telemetryData.Add(telemetryName.UpdaterVersion, _updaterVersion.GetUpdaterVersion());

            // Scans log files on disk on every call. When nothing is found, the four POS keys are
            // left out entirely rather than sent empty.
            var posInformation = _ttaLogScanner.ScrapeMostRecentPosInformation();
            if (posInformation != null)
            {
                telemetryData.Add(telemetryName.PosVendor, posInformation.ProductVendor);
                telemetryData.Add(telemetryName.PosName, posInformation.ProductName);
                telemetryData.Add(telemetryName.PosVersion, posInformation.ProductVersion);
                telemetryData.Add(telemetryName.PosSiteReference, posInformation.SiteReference);
            }

            return telemetryData;
        }

        private void AddDotNetVersionInfo(ITelemetryNameFormat telemetryNameFormat, NameValueCollection telemetryData)
        {
            var dotNetVersions = _telemetryUtils.GetAvailableDotNetFrameworkVersions();
            // Adds one value per installed framework version under the same key; an empty list
            // adds no key at all.
            foreach (var version in dotNetVersions)
            {
                telemetryData.Add(telemetryNameFormat.DotNetVersions, version);
            }
        }

        /// <summary>
        /// Adds one mid and one tid for each merchant/terminal pair, so the n-th mid value belongs
        /// with the n-th tid value.
        /// </summary>
        private void AddMidTidInfo(ITelemetryNameFormat telemetryNameFormat, NameValueCollection telemetryHeaders)
        {
            try
            {
                var merchantsAndTerminalKeys = _config.GetMidTidAndTerminalKeyForAllUsers();
                foreach (var merchantAndTerminal in merchantsAndTerminalKeys)
                {
                    telemetryHeaders.Add(telemetryNameFormat.Mids, merchantAndTerminal.First.ToString());
                    telemetryHeaders.Add(telemetryNameFormat.Tids, merchantAndTerminal.Second.ToString());
                }
            }
            catch (System.Exception e)
            {
                // If reading the pairs throws, "Error" is appended to both keys, and any pairs
                // added before the failure stay in the collection.
                _logger.Info("Could not create updater telemetry headers for Mid/Tid", e);
                telemetryHeaders.Add(telemetryNameFormat.Mids, "Error");
                telemetryHeaders.Add(telemetryNameFormat.Tids, "Error");
            }
           
        }

        private void AddOperatingSystemInfo(ITelemetryNameFormat telemetryNameFormat, NameValueCollection telemetryHeaders)
        {
            try
            {
                var operatingSystemDetails = Environment.OSVersion;
                telemetryHeaders.Add(telemetryNameFormat.OsVersion, operatingSystemDetails.VersionString);
                telemetryHeaders.Add(telemetryNameFormat.OsPlatform, operatingSystemDetails.Platform.ToString());
                telemetryHeaders.Add(telemetryNameFormat.OsServicePack, operatingSystemDetails.ServicePack);
            }
            catch (InvalidOperationException e)
            {
                // Only InvalidOperationException is caught here, and it appends "Error" to all
                // three OS keys. Any other exception propagates to the caller of GetTelemetryData.
                _logger.Info("Could not extract operating system properties from Environment.OSVersion", e);
                telemetryHeaders.Add(telemetryNameFormat.OsVersion, "Error");
                telemetryHeaders.Add(telemetryNameFormat.OsPlatform, "Error");
                telemetryHeaders.Add(telemetryNameFormat.OsServicePack, "Error");
            }
        }
    }

	/// <summary>
	/// Form-field keys for the POST body. A terminal with two merchant ids sends both values under
	/// "mids".
	/// </summary>
	public class HttpPostFormNames : ITelemetryNameFormat
	{
		public string Mids
		{
			get { return "mids"; }
		}

		public string Tids
		{
			get { return "tids"; }
		}
		public string DotNetVersions
		{
			get { return "dotNetVersions"; }
		}
		public string ClrVersion
		{
			get { return "clrVersion"; }
		}
		public string OsVersion
		{
			get { return "osVersion"; }
		}
		public string OsServicePack
		{
			get { return "osServicePack"; }
		}
		public string OsPlatform
		{
			get { return "osPlatform"; }
		}
		public string PosVendor
		{
			get { return "posVendor"; }
		}
		public string PosName
		{
			get { return "posName"; }
		}
		public string PosVersion
		{
			get { return "posVersion"; }
		}
		public string PosSiteReference
		{
			get { return "posSiteReference"; }
		}
		public string TtaId
		{
			get { return "ttaId"; }
		}
		public string CurrentVersion
		{
			get { return "currentVersion"; }
		}
		public string UpdaterVersion
		{
			get { return "updaterVersion"; }
		}
	}

	/// <summary>
	/// Header names for requests that carry telemetry in headers. TtaId keeps the same "ttaId" key
	/// as the form variant.
	/// </summary>
	public class HttpHeaderNames : ITelemetryNameFormat
	{
		public string Mids
		{
			get { return "Mivolin-Mid"; }
		}

		public string Tids
		{
			get { return "Mivolin-Tid"; }
		}

		public string DotNetVersions
	    {
            get { return "Dot-NET-Frameworks"; }
	    }

	    public string ClrVersion
	    {
            get { return "CLR-Version"; }
	    }

	    public string OsVersion
	    {
            get { return "OS-Version"; }
	    }

	    public string OsServicePack
	    {
            get { return "OS-ServicePack"; }
	    }

	    public string OsPlatform
	    {
            get { return "OS-Platform"; }
	    }

        public string PosVendor
        {
            get { return "Pos-Product-Vendor"; }
        }

        public string PosName
        {
            get { return "Pos-Product-Name"; }
        }

        public string PosVersion
        {
            get { return "Pos-Product-Version"; }
        }

		public string PosSiteReference
        {
            get { return "Pos-Site-Reference"; }
        }

		public string TtaId
		{
			get { return "ttaId"; }
		}

		public string CurrentVersion
		{
			get { return "Current-Version"; }
		}

		public string UpdaterVersion
		{
			get { return "Updater-Version"; }
		}
	}
}
