/*
 * Collects environment facts in a mutable object and turns them into JSON. Callers fill the
 * properties and call AddVersion, then ToString serializes the public properties with Json.NET;
 * the private fields are not written themselves.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Mivolin.Common.Utility.Telemetry
{
    public class Telemetry
    {
        /// <summary>
        /// Created once and never replaced, so AddVersion and any caller holding the list change
        /// this same instance.
        /// </summary>
        private readonly List<string> _installedFrameworkVersions = new List<string>();

        /// <summary>
        /// Stays null until set, and then serializes as null, which is distinct from false.
        /// </summary>
        private bool? _isHeadful = null;

        private bool _hasSystemCore = false;
        private bool _isUsingMultiMerchantApi = false;
        private string _processName = null;
        private string _locale = null;
        private string _timezoneOffset = null;
        private bool _isSyncApi = false;

        public void AddVersion(string version)
        {
            // Nothing removes duplicates: adding the same version twice keeps both entries, in
            // call order.
            _installedFrameworkVersions.Add(version);
        }

        public bool? IsHeadful
        {
            get
            {
                return _isHeadful;
            }

            set
            {
                _isHeadful = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so edits made by callers show up in the JSON. With no
        /// setter, the list itself cannot be swapped.
        /// </summary>
        public List<string> InstalledFrameworkVersions
        {
            get
            {
                return _installedFrameworkVersions;
            }
        }

        public bool HasSystemCore
        {
            get
            {
                return _hasSystemCore;
            }

            set
            {
                _hasSystemCore = value;
            }
        }

        public string TimezoneOffset
        {
            get
            {
                return _timezoneOffset;
            }

            set
            {
                _timezoneOffset = value;
            }
        }

        public string Locale
        {
            get
            {
                return _locale;
            }

            set
            {
                _locale = value;
            }
        }

        public bool IsUsingMultiMerchantApi
        {
            get
            {
                return _isUsingMultiMerchantApi;
            }

            set
            {
                _isUsingMultiMerchantApi = value;
            }
        }

        public string ProcessName
        {
            get
            {
                return _processName;
            }

            set
            {
                _processName = value;
            }
        }

        public bool IsSyncApi
        {
            get
            {
                return _isSyncApi;
            }

            set
            {
                _isSyncApi = value;
            }
        }

        /// <summary>
        /// JSON keys follow the property names. An object with only HasSystemCore set gives
        /// HasSystemCore true, InstalledFrameworkVersions as an empty array, IsHeadful as null and
        /// the string properties as null.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
