using System;
using System.Diagnostics;
using System.Reflection;

namespace Mivolin.Common.Utility
{
    [CoverageEx]
    public class MivolinVersion
    {
        private readonly int _major;
        private readonly int _minor;
        private readonly int _build;
        private readonly int _revision;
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
                var components = this.versionNumber.Split('.');
                _major = Int32.Parse(components[0]);
                _minor = Int32.Parse(components[1]);
                _build = Int32.Parse(components[2]);
                if (components.Length > 3)
                {
                    _revision = Int32.Parse(components[3]);
                }
                else
                {
                    _revision = 0;
                }
            }
            catch (FormatException ex)
            {
                throw new ArgumentException("Incorrect version number format: " + versionNumber + " Expected [Major].[Minor].[Build]");
            }
            catch (IndexOutOfRangeException ex)
            {
                throw new ArgumentException("Incorrect version number format: " + versionNumber + " Expected [Major].[Minor].[Build]");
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
            return versionNumber.GetHashCode();
        }
        
        public static bool operator ==(MivolinVersion left, MivolinVersion right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(MivolinVersion left, MivolinVersion right)
        {
            return !Equals(left, right);
        }

        public static bool operator >(MivolinVersion left, MivolinVersion right)
        {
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

        public static MivolinVersion VersionNumber()
        {
            var versionAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true);
            string versionNumber;
            if (versionAttribute.Length > 0 && versionAttribute[0] != null)
            {
                versionNumber = ((AssemblyInformationalVersionAttribute)versionAttribute[0]).InformationalVersion;
            }
            else
            {
                versionNumber = "0.0.0.0";
            }

            return new MivolinVersion(versionNumber);
        }

        public static MivolinVersion VersionNumber(string filePath)
        {
            var info = FileVersionInfo.GetVersionInfo(filePath);
            return new MivolinVersion(info.ProductVersion);
        }
        
        public static MivolinVersion FileVersionNumber(string filePath)
        {
            var info = FileVersionInfo.GetVersionInfo(filePath);
            return new MivolinVersion(info.FileVersion);
        }    
    }
}
