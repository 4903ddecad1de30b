/*
 * Holds the vendor, product name, product version and optional site reference that identify a
 * point-of-sale product. COM clients reach them through Get/Set method pairs; the read-only
 * properties serve other callers. The properties turn unset values into empty strings, while
 * Valid, Equals and GetHashCode work on the raw fields, so null and empty are told apart there.
 */
using System.Runtime.InteropServices;

namespace Mivolin.Integ.Domain
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2D676E2B-7A32-4627-B2D5-E9C20497889B")]
    public class POSInformation : IPOSInformation
    {
        private string _productVendor;
        private string _productName;
        private string _productVersion;
        private string _siteReference;

        public POSInformation(string productVendor, string productName, string productVersion, string siteReference)
        {
            _productVendor = productVendor;
            _productName = productName;
            _productVersion = productVersion;
            _siteReference = siteReference;
        }

        public POSInformation(string productVendor, string productName, string productVersion)
        {
            _productVendor = productVendor;
            _productName = productName;
            _productVersion = productVersion;
        }

        /// <summary>
        /// Leaves every field null, so Valid stays false until at least vendor, name and version
        /// are set.
        /// </summary>
        public POSInformation()
        {
        }

        /// <summary>
        /// Null reads as empty here, but Equals compares the raw field. An instance with a null
        /// site reference is therefore not equal to one holding an empty string, even though both
        /// show the same.
        /// </summary>
        public string SiteReference
        {
            get
            {
                return _siteReference ?? string.Empty;
            }
        }

        public string GetSiteReference()
        {
            return SiteReference;
        }

        public void SetSiteReference(string siteReference)
        {
            _siteReference = siteReference;
        }

        public string ProductVersion
        {
            get
            {
                return _productVersion ?? string.Empty;
            }
        }

        public string GetProductVersion()
        {
            return ProductVersion;
        }

        public void SetProductVersion(string productVersion)
        {
            _productVersion = productVersion;
        }

        public string ProductName
        {
            get
            {
                return _productName ?? string.Empty;
            }
        }

        public string GetProductName()
        {
            return ProductName;
        }

        public void SetProductName(string productName)
        {
            _productName = productName;
        }

        public string ProductVendor
        {
            get
            {
                return _productVendor ?? string.Empty;
            }
        }

        public string GetProductVendor()
        {
            return ProductVendor;
        }

        public void SetProductVendor(string productVendor)
        {
            _productVendor = productVendor;
        }

        /// <summary>
        /// Vendor, name and version must each be non-empty and at most 200 characters. The site
        /// reference may be null or empty; otherwise it too must be at most 200. Tracing the last
        /// clause: an empty site passes through the right-hand test. A 10-character site gives
        /// !(false || false) = true. A 201-character site gives !(false || true) = false with a
        /// false right-hand test, so the whole check fails.
        /// </summary>
        public bool Valid()
        {
            return !string.IsNullOrEmpty(_productVendor) &&
                   !string.IsNullOrEmpty(_productName) &&
                   !string.IsNullOrEmpty(_productVersion) &&
                   _productVendor.Length <= 200 &&
                   _productName.Length <= 200 && 
                   _productVersion.Length <= 200 &&
                   (!(string.IsNullOrEmpty(_siteReference) || _siteReference.Length > 200) || string.IsNullOrEmpty(_siteReference));
        }

        /// <summary>
        /// Static string.Equals is an ordinal, case-sensitive comparison, so "ABC" and "abc" count
        /// as different vendors.
        /// </summary>
        protected bool Equals(POSInformation other)
        {
            return string.Equals(_productVendor, other._productVendor) &&
                   string.Equals(_productName, other._productName) &&
                   string.Equals(_productVersion, other._productVersion) &&
                   string.Equals(_siteReference, other._siteReference);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so an instance of a derived class is never
            // equal to a plain POSInformation with the same fields.
            if (obj.GetType() != GetType()) return false;
            return Equals((POSInformation) obj);
        }

        public override int GetHashCode()
        {
            // Hashes the four fields joined by "|", with null concatenating as empty. Fields that
            // Equals treats as equal always produce the same string and so the same hash.
            return (_productVendor + "|" + _productName + "|" + _productVersion + "|" + _siteReference).GetHashCode();
        }

        public override string ToString()
        {
            // Lists name before vendor, not in constructor argument order, and shows unset fields
            // as empty.
            return $"POSInfo[{ProductName}, {ProductVendor}, {ProductVersion}, {SiteReference}]";
        }
    }


}
