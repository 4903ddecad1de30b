using System;
using System.Diagnostics;
using System.Reflection;

namespace Mivolin.Common.Utility
{
    [CoverageEx]
    public class MivolinVersion
    {
        readonly int _major;
        readonly int _minor;
        readonly int _build;
        readonly int _revision;
        /// <summary>
        /// Kept verbatim because ToString and HasRevisionComponent work on the text rather than on
        /// the parsed numbers.
        /// </summary>
        private readonly string versionNumber;

        public int Major
        {
            get { return _major; }
        }

        public int Minor
        {
            get { return _minor; }
        }

        public int Build
        {
            get { return _build; }
        }

        public int Revision
        {
            get { return _revision; }
        }

        public bool HasRevisionComponent
        {
            get { return versionNumber.Split('.').Length > 3; }
        }

        public MivolinVersion(string versionNumber)
        {
            this.versionNumber = versionNumber;

            try
            {
                // Parts after the fourth are ignored, so "1.2.3.4.5" parses as 1.2.3.4. A null
                // string throws NullReferenceException. An int overflow throws OverflowException.
                // Neither is caught by the handlers below.
                var versionComponents = this.versionNumber.Split('.');

                _major = int.Parse(versionComponents[0]);
                _minor = int.Parse(versionComponents[1]);
                _build = int.Parse(versionComponents[2]);

                if (versionComponents.Length > 3)
                {
                    _revision = int.Parse(versionComponents[3]);
                }
                else
                {
                    _revision = 0;
                }
            }
            catch (FormatException)
            {
                // Reached when a part is not a plain integer, for example "1.x.3" or "1.2.3-beta".
                throw new ArgumentException("Incorrect version number format: " + versionNumber +
                                            " Expected [Major].[Minor].[Build]");
            }
            catch (IndexOutOfRangeException)
            {
                // Reached when there are fewer than three parts: "1.2" splits into two, so reading
                // index 2 throws.
                throw new ArgumentException("Incorrect version number format: " + versionNumber +
                                            " Expected [Major].[Minor].[Build]");
            }
        }

        public override string ToString()
        {
            return versionNumber;
        }

        protected bool Equals(MivolinVersion other)
        {
            return _major == other._major && _minor == other._minor && _build == other._build && _revision == other._revision;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MivolinVersion)obj);
        }

        public override int GetHashCode()
        {
            return ((_major * 397 ^ _minor) * 397 ^ _build) * 397 ^ _revision;
        }

        public static bool operator ==(MivolinVersion left, MivolinVersion right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(MivolinVersion left, MivolinVersion right)
        {
            return !Object.Equals(left, right);
        }

        public static bool operator >(MivolinVersion left, MivolinVersion right)
        {
            // new Version throws ArgumentOutOfRangeException for a negative part, which int.Parse
            // accepts from text such as "-1".
            return new Version(left.Major, left.Minor, left.Build, left.Revision).CompareTo(new Version(right.Major, right.Minor, right.Build, right.Revision)) > 0;
        }

        public static bool operator <(MivolinVersion left, MivolinVersion right)
        {
            return new Version(left.Major, left.Minor, left.Build, left.Revision).CompareTo(new Version(right.Major, right.Minor, right.Build, right.Revision)) < 0;
        }

        public static bool operator >=(MivolinVersion left, MivolinVersion right)
        {
            return left > right || left == right;
        }

        public static bool operator <=(MivolinVersion left, MivolinVersion right)
        {
            return left < right || left == right;
        }

        /// <returns>MivolinVersion for the executing assembly or 0.0.0.0 if not found</returns>
        public static MivolinVersion VersionNumber()
        {
            // GetExecutingAssembly is the assembly that contains this class, not the one that
            // called it.
            var attribute = Assembly.GetExecutingAssembly()
                .GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);

            string versionNumber;
            if (attribute.Length > 0 && attribute[0] != null)
            {
                // Informational versions may carry suffixes such as "-beta", which make the
                // constructor throw ArgumentException.
                versionNumber = ((AssemblyInformationalVersionAttribute)attribute[0]).InformationalVersion;
            }
            else
            {
                versionNumber = "0.0.0.0";
            }

            return new MivolinVersion(versionNumber);
        }

        public static MivolinVersion VersionNumber(string filePath)
        {
            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(filePath);
            // ProductVersion and FileVersion can differ for one file, so these two factories may
            // return different versions.
            return new MivolinVersion(fi.ProductVersion);
        }

        public static MivolinVersion FileVersionNumber(string filePath)
        {
            FileVersionInfo fi = FileVersionInfo.GetVersionInfo(filePath);
            return new MivolinVersion(fi.FileVersion);
        }
    }
}
