/*
 * Tests drive ConfigProviderImpl and XmlConfigProvider against config.xml and telemetry.xml
 * written by TestEnvironment, plus registry values for the current user, the user hives and the
 * profile list. They check where pairing values come from in each mode, the integration URL built
 * from them, and the per-user MID, TID and key triplets with the headers made from them. They also
 * check that per-user registry settings migrate into the XML, that setters write both XML files,
 * and that reads and writes cope with a busy file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Telemetry.Model;
using Xunit;

namespace Mivolin.Tests
{
    public class ConfigProviderTests
    {
        /// <summary>
        /// Each row gives a user name, a comma-joined MID and TID, and a terminal key. The values
        /// are all distinct, so the sorted joins below show that every row was read.
        /// </summary>
        private static readonly string[][] TwoUsers =
        {
            new[] { "alice", "M1,T1", "K1" },
            new[] { "bob", "M2,T2", "K2" }
        };

        [Fact]
        public void MachineBasedPairingComesFromConfigXml()
        {
            // In machine-based mode the IDs and key come from the XML, and the last argument comes
            // back as PosAssemblies.
            TestEnvironment.WriteConfig("MachineBased", "M9", "T9", "KEY9", TwoUsers, "Pos.exe");
            var config = new ConfigProviderImpl();

            Assert.Equal("M9", config.MerchantID);
            Assert.Equal("T9", config.TerminalID);
            Assert.Equal("KEY9", config.TerminalKey);
            Assert.Equal(new[] { "Pos.exe" }, config.PosAssemblies);
            // The URL ends in /terminals/MID/TID/ and follows a later change to MerchantID.
            Assert.EndsWith("/terminals/M9/T9/", config.FullMivolinIntegrationServerUrl);

            config.MerchantID = "M10";
            Assert.EndsWith("/terminals/M10/T9/", config.FullMivolinIntegrationServerUrl);
        }

        [Fact]
        public void UserBasedPairingComesFromTheUsersRegistry()
        {
            // The XML still says M9, T9 and KEY9, but user-based mode must return the current
            // user's registry values instead.
            TestEnvironment.WriteConfig("UserBased", "M9", "T9", "KEY9", TwoUsers);
            var editor = new RegistryEditor();
            // The user's own values are saved here and written back in finally; a value that was
            // missing comes back as an empty string.
            var saved = new[] { "Pos.MerchantID", "Terminal.ID", "Terminal.Key" }
                .Select(name => editor.GetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin", name)).ToArray();
            try
            {
                editor.SetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin\Pos.MerchantID", "RM1");
                editor.SetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin\Terminal.ID", "RT1");
                editor.SetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin\Terminal.Key", "RK1");

                var config = new ConfigProviderImpl();

                Assert.Equal("RM1", config.MerchantID);
                Assert.Equal("RT1", config.TerminalID);
                Assert.Equal("RK1", config.TerminalKey);
            }
            finally
            {
                editor.SetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin\Pos.MerchantID", saved[0] ?? "");
                editor.SetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin\Terminal.ID", saved[1] ?? "");
                editor.SetRegistryValue(@"HKEY_CURRENT_USER\Software\Mivolin\Terminal.Key", saved[2] ?? "");
            }
        }

        [Fact]
        public void UnpairedHasNoIntegrationUrl()
        {
            TestEnvironment.WriteConfig("MachineBased", "", "", "", new string[0][]);

            // With empty IDs, reading the URL throws MivolinConfigurationNotSetException, which
            // carries its message in Error.ErrorMessage.
            var error = Assert.Throws<MivolinConfigurationNotSetException>(() => new ConfigProviderImpl().FullMivolinIntegrationServerUrl);
            Assert.Contains("not configured", error.Error.ErrorMessage);
        }

        [Fact]
        public void SharedMidTidsGiveEveryUsersTripletAndTheAuthHeaders()
        {
            TestEnvironment.WriteConfig("MachineBased", "M9", "T9", "KEY9", TwoUsers);
            var config = new ConfigProviderImpl();

            // Triplets come from the users list, not from M9 and T9. They are sorted before
            // comparing, so the test does not fix their order.
            var triplets = config.GetMidTidAndTerminalKeyForAllUsers();
            Assert.Equal(new[] { "M1/T1/K1", "M2/T2/K2" },
                triplets.Select(t => t.First + "/" + t.Second + "/" + t.Third).OrderBy(s => s).ToArray());

            // Each header joins one field from every user's triplet with commas; splitting and
            // sorting checks membership only.
            var headers = config.TtaUpdateManagementAuthHeaders;
            Assert.Equal(new[] { "M1", "M2" }, headers["X-Mivolin-Mids"].Split(',').OrderBy(s => s));
            Assert.Equal(new[] { "T1", "T2" }, headers["X-Mivolin-Tids"].Split(',').OrderBy(s => s));
            Assert.Equal(new[] { "K1", "K2" }, headers["X-Mivolin-Keys"].Split(',').OrderBy(s => s));
        }

        [Fact]
        public void NoUsersMeansNoAuthHeaders()
        {
            TestEnvironment.WriteConfig("MachineBased", "M9", "T9", "KEY9", new string[0][]);

            Assert.Empty(new ConfigProviderImpl().TtaUpdateManagementAuthHeaders);
        }

        [Fact]
        public void UnmigratedUsersAreCopiedFromTheirRegistryHivesOnce()
        {
            // A random SID avoids real profiles. Its ProfileImagePath ends in the folder name that
            // becomes the user's key in SharedMidTids.
            var sid = "S-1-5-21-" + Guid.NewGuid().ToString("N");
            var profile = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + sid;
            var editor = new RegistryEditor();
            TestEnvironment.WriteMigrationPendingConfig();
            try
            {
                editor.SetRegistryValue(profile, "ProfileImagePath", @"C:\Users\carol");
                editor.SetRegistryValue(@"HKEY_USERS\" + sid + @"\Software\Mivolin", "Pos.MerchantID", "M3");
                editor.SetRegistryValue(@"HKEY_USERS\" + sid + @"\Software\Mivolin", "Terminal.ID", "T3");
                editor.SetRegistryValue(@"HKEY_USERS\" + sid + @"\Software\Mivolin", "Terminal.Key", "K3");

                var triplets = new ConfigProviderImpl().GetMidTidAndTerminalKeyForAllUsers();

                Assert.Contains(triplets, t => (string)t.First == "M3" && (string)t.Second == "T3" && (string)t.Third == "K3");
                Assert.True(new XmlConfigProvider().SharedMidTidMigrated);
                // Fresh XmlConfigProvider instances read the file again, which shows that the
                // migration flag and the new M3,T3 entry were saved.
                Assert.Equal("M3,T3", new XmlConfigProvider().SharedMidTids["carol"]);
            }
            finally
            {
                // false keeps cleanup from throwing if setup stopped before a key was made.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + sid, false);
                Registry.Users.DeleteSubKeyTree(sid, false);
            }
        }

        [Fact]
        public void SettingsWrittenToBothXmlStoresAreReadBackWithThePairingModeVisibility()
        {
            TestEnvironment.WriteConfig("MachineBased", "M9", "T9", "KEY9", TwoUsers);
            var config = Path.Combine(TestEnvironment.ConfigFolder, "config.xml");
            var telemetry = Path.Combine(TestEnvironment.ConfigFolder, "telemetry.xml");
            // Both files mark the pairing mode hidden, and each reader must report it as not
            // visible.
            File.WriteAllText(config, File.ReadAllText(config).Replace("<mode>", "<mode visible=\"False\">"));
            // A copy that lacks the shared MID/TID and pairing elements.
            File.WriteAllText(telemetry, "<config><ttainstanceid>tta-test-1</ttainstanceid><pairing><mode visible=\"False\">MachineBased</mode></pairing></config>");

            var provider = new ConfigProviderImpl();
            // Setting these on ConfigProviderImpl must also land in telemetry.xml, which is read
            // back through an XmlConfigProvider opened on that file.
            provider.TtaUpdateManagementUpdateReleaseName = "TTA-9.9";
            provider.DefaultMerchantID = "M10";

            var copy = new XmlConfigProvider("telemetry.xml", true);
            Assert.Equal("TTA-9.9|M10", copy.UpdateReleaseName + "|" + copy.DefaultMerchantID);
            Assert.False(copy.IsParingModeVisible);
            Assert.False(new ConfigProviderImpl().IsPairingModeVisible);
        }

        [Fact]
        public void AConfigReadWhileAnotherProcessWritesItIsReadWhole()
        {
            TestEnvironment.WriteConfig("MachineBased", "M9", "T9", "KEY9", TwoUsers);
            var config = Path.Combine(TestEnvironment.ConfigFolder, "config.xml");
            var whole = File.ReadAllText(config);
            // The file is cut to its first half, and a second thread restores it after 200 ms. The
            // read that starts meanwhile must get past the truncated XML and still return M9.
            File.WriteAllText(config, whole.Substring(0, whole.Length / 2));
            var writer = new Thread(() =>
            {
                Thread.Sleep(200);
                File.WriteAllText(config, whole);
            });

            writer.Start();
            var merchant = new XmlConfigProvider().DefaultMerchantID;
            writer.Join();

            Assert.Equal("M9", merchant);
        }

        [Fact]
        public void ASettingThatCannotBeWrittenFailsTheSetter()
        {
            TestEnvironment.WriteConfig("MachineBased", "M9", "T9", "KEY9", TwoUsers);
            var telemetry = Path.Combine(TestEnvironment.ConfigFolder, "telemetry.xml");
            File.SetLastWriteTime(telemetry, DateTime.Now.AddSeconds(-1));
            var copy = new XmlConfigProvider("telemetry.xml", true);

            // FileShare.None blocks any other open while this handle lives, so the setter's write
            // to telemetry.xml must throw IOException.
            using (File.Open(telemetry, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.Throws<IOException>(() => copy.LogFileUploadUrl = "https://logs.paygate.example/");
            }
        }

        [Fact]
        public void MidTidPairingKeepsEachTidOnceInOrder()
        {
            // The constructor drops the second T1 and AddTid ignores T2, which is already present,
            // so the TIDs keep first-seen order: T1, T2, T3.
            var pairing = new MidTidPairing("M1", new[] { "T1", "T2", "T1" });
            pairing.AddTid("T2");
            pairing.AddTid("T3");

            Assert.Equal(new[] { "T1", "T2", "T3" }, pairing.GetTids());
            // Equality compares the MID and the TIDs in order, so the same TIDs reordered are not
            // equal.
            Assert.Equal(new MidTidPairing("M1", new[] { "T1", "T2", "T3" }), pairing);
            Assert.NotEqual(new MidTidPairing("M1", new[] { "T2", "T1", "T3" }), pairing);
        }
    }
}
