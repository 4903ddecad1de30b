/*
 * Unit tests for four common helpers: version parsing and ordering, web request creation with its
 * HTTPS and domain check, registry reads and writes by full path, and file operations that treat
 * missing paths as nothing to do. The registry tests write under a fresh key and remove it in
 * Dispose, and the file tests use TestEnvironment.TempFolder.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Mivolin.Common.Exceptions;
using Mivolin.Common.IO;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;
using Xunit;

namespace Mivolin.Tests
{
    public class MivolinVersionTests
    {
        [Fact]
        public void ParsesThreeAndFourPartsAndOrdersLikeSystemVersion()
        {
            var three = new MivolinVersion("1.2.3");
            var four = new MivolinVersion("1.2.3.4");

            Assert.Equal(new[] { 1, 2, 3, 0 }, new[] { three.Major, three.Minor, three.Build, three.Revision });
            Assert.False(three.HasRevisionComponent);
            Assert.True(four.HasRevisionComponent);
            Assert.True(four > three);
            Assert.True(new MivolinVersion("1.10.0") > new MivolinVersion("1.9.9"));
            Assert.True(three == new MivolinVersion("1.2.3.0"));
            Assert.True(three <= new MivolinVersion("1.2.3.0"));
            Assert.False(three >= four);
        }

        /// <summary>
        /// A string with two parts only, or with a part that is not a number, makes the constructor
        /// throw ArgumentException.
        /// </summary>
        [Theory]
        [InlineData("1.2")]
        [InlineData("1.x.3")]
        public void RejectsBadVersions(string version)
        {
            Assert.Throws<ArgumentException>(() => new MivolinVersion(version));
        }

        [Fact]
        public void ReadsTheBuiltAssemblysOwnVersion()
        {
            // Fails when the build adds "+commit" to the informational version.
            Assert.Equal("1.0.0", MivolinVersion.VersionNumber().ToString());
        }
    }

    public class RequestFactoryTests
    {
        private readonly RequestFactory _factory = new RequestFactory();

        [Fact]
        public void DomainFlagDemandsHttpsOnTheProductDomains()
        {
            // Plain http on an allowed host and HTTPS on a foreign host fail with different
            // messages, so each check is asserted on its own.
            var plainHttp = Assert.Throws<WebException>(() => _factory.BasicRequest("http://integration.paygate.example/"));
            Assert.Equal("Request must use HTTPS", plainHttp.Message);

            // This host begins with an allowed domain but ends in another, so the check must look
            // at how the host ends.
            var otherDomain = Assert.Throws<WebException>(() => _factory.BasicRequest("https://paygate.example.evil.test/"));
            Assert.Contains("domain", otherDomain.Message);

            Assert.NotNull(_factory.BasicRequest("https://paygate.example/x"));
            Assert.NotNull(_factory.BasicXMLRequest("https://tta-upgrader.prd.paygate-cloud.example/release"));
        }

        [Fact]
        public void WithoutTheFlagAnyUrlPassesAndNullHeadersAreSkipped()
        {
            // With false the domain check is off, so plain http to localhost passes; a null header
            // collection is skipped and the defaults still apply.
            var request = _factory.BasicRequest("http://localhost/upload", false, null);

            Assert.Equal("*/*", request.Accept);
            Assert.Equal(30000, request.Timeout);
            Assert.StartsWith("MivolinTerminalAdapter/", request.UserAgent);

            var withHeaders = _factory.BasicRequest("https://paygate.example/", true, new NameValueCollection { { "X-Mivolin-Mids", "M1" } });
            Assert.Equal("M1", withHeaders.Headers["X-Mivolin-Mids"]);
        }
    }

    public class RegistryEditorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so the GUID gives each test its own key under the
        /// local machine hive.
        /// </summary>
        private readonly string _subKey = @"Software\MivolinTests\" + Guid.NewGuid().ToString("N");
        private readonly string _key;
        private readonly RegistryEditor _editor = new RegistryEditor();

        public RegistryEditorTests()
        {
            _key = @"HKEY_LOCAL_MACHINE\" + _subKey;
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(_subKey, false);
        }

        [Fact]
        public void MissingValuesReadAsNullOrDefaultAndAsIntThrows()
        {
            // In the one-argument forms the last segment is the value name, so Log.File is a value
            // under the test key. Before anything is written, it reads as null or as the default,
            // while the int reader throws RegistryKeyNotFoundException.
            Assert.Null(_editor.GetRegistryValue(_key + @"\Log.File"));
            Assert.Equal("dflt", _editor.GetRegistryValueOrDefault(_key + @"\Log.File", "dflt"));
            Assert.Equal("dflt", _editor.GetRegistryValue(_key + @"\", "Log.File", "dflt"));
            Assert.Throws<RegistryKeyNotFoundException>(() => _editor.GetRegistryValueAsInt(_key, "CurrentMajorVersionNumber"));
            Assert.False(_editor.KeyExists(_key));
            Assert.Empty(_editor.GetSubKeys(_key));
            Assert.Empty(_editor.GetRegistryValues(_key));
        }

        [Fact]
        public void FullPathFormsSplitTheValueNameOffTheKey()
        {
            // The split is at the last backslash: the key is Update and the value name is
            // Last.Run.Time, dots kept.
            _editor.SetRegistryValue(_key + @"\Update\Last.Run.Time", "yesterday");
            _editor.SetRegistryValue(_key + @"\Windows", "CurrentMajorVersionNumber", 10);
            _editor.SetRegistryValue(_key + @"\Windows", "ProductName", "Windows 10 Pro");

            Assert.Equal("yesterday", _editor.GetRegistryValue(_key + @"\Update\", "Last.Run.Time"));
            Assert.Equal("yesterday", _editor.GetRegistryValueOrDefault(_key + @"\Update\Last.Run.Time", "dflt"));
            Assert.Equal(10, _editor.GetRegistryValueAsInt(_key + @"\Windows", "CurrentMajorVersionNumber"));
            Assert.Equal("Windows 10 Pro", _editor.GetRegistryValues(_key + @"\Windows")["ProductName"]);
            // Mono's store keeps key names in lower case; Windows keeps them as written.
            Assert.Equal(new[] { "update", "windows" }, Sorted(_editor.GetSubKeys(_key + @"\")));
            Assert.True(_editor.KeyExists(_key + @"\Windows", "ProductName"));
            Assert.False(_editor.KeyExists(_key + @"\Windows", "Missing"));

            // Deleting one subkey leaves its sibling in place.
            _editor.DeleteLocalMachineRegistryKey(_key + @"\Update");
            Assert.False(_editor.KeyExists(_key + @"\Update"));
            Assert.True(_editor.KeyExists(_key + @"\Windows"));
        }

        private static string[] Sorted(string[] names)
        {
            // Lower-casing and an ordinal sort make the check hold whatever case and order the
            // registry store gives.
            var lower = Array.ConvertAll(names, name => name.ToLowerInvariant());
            Array.Sort(lower, StringComparer.Ordinal);
            return lower;
        }
    }

    public class FileManagerTests
    {
        private readonly FileManager _fileManager = new FileManager();

        [Fact]
        public void MissingTargetsAreNothingToDo()
        {
            var folder = TestEnvironment.TempFolder();
            var missing = Path.Combine(folder, "missing");

            // Each of these calls on a missing path returns without throwing, and the move must
            // not create the target.
            _fileManager.DeleteFolder(missing, true);
            _fileManager.DeleteFile(missing);
            _fileManager.MoveFile(missing, Path.Combine(folder, "target"));
            _fileManager.DeleteFileRetryEnabled(missing, 3);

            Assert.Empty(_fileManager.GetFiles(missing, "*"));
            Assert.False(File.Exists(Path.Combine(folder, "target")));
        }

        [Fact]
        public void CreateFileAndMoveFileReplaceTheTarget()
        {
            var folder = TestEnvironment.TempFolder();
            var target = Path.Combine(folder, "orders.xml");
            File.WriteAllText(target, "old");

            // CreateFile replaces the old content and leaves no file with the temp suffix beside
            // the target.
            _fileManager.CreateFile(target, "new");
            Assert.Equal("new", File.ReadAllText(target));
            Assert.False(File.Exists(target + "temp"));

            var source = Path.Combine(folder, "source.xml");
            File.WriteAllText(source, "moved");
            // MoveFile overwrites an existing target, and the source is gone afterwards.
            _fileManager.MoveFile(source, target);
            Assert.Equal("moved", File.ReadAllText(target));
            Assert.False(File.Exists(source));
        }
    }
}
