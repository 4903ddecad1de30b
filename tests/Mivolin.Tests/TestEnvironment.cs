/*
 * Writes the config files the programs read and creates scratch folders for tests. The assembly
 * attribute turns off parallel test runs, because all tests share these files, the registry and
 * the StandIn server. WriteConfig builds one XML document from a pairing, shared MID/TID entries
 * and POS assemblies, and writes it as both config.xml and telemetry.xml. PairThisMachine is its
 * machine-based shortcut with one shared entry, and WriteMigrationPendingConfig writes a minimal
 * config marked as not migrated.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mivolin.Tests
{
    /// <summary>
    /// The files and folders the programs read, as the installer stand-in lays them out.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// Under the common application data folder, shared by all users rather than per profile.
        /// </summary>
        public static readonly string ConfigFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivolin");

        /// <summary>
        /// Writes config.xml and its telemetry.xml copy with a pairing, shared MID/TIDs as
        /// (user, "mid,tid", key) and POS assemblies.
        /// </summary>
        public static void WriteConfig(string mode, string mid, string tid, string key,
            string[][] sharedMidTids, params string[] posAssemblies)
        {
            var shared = "";
            // Each entry must have three items: user, "mid,tid" and key; values go into the XML
            // unescaped, so they must not contain quotes or angle brackets.
            foreach (var user in sharedMidTids)
                shared += string.Format("<sharedmidtid username=\"{0}\" midtid=\"{1}\" integrationkey=\"{2}\" />", user[0], user[1], user[2]);
            var assemblies = "";
            foreach (var assembly in posAssemblies)
                assemblies += "<posassembly>" + assembly + "</posassembly>";

            // The fixed ttainstanceid is the id the telemetry test expects.
            var xml = "<config><ttainstanceid>tta-test-1</ttainstanceid>" +
                      "<sharedmidtids migrated=\"True\">" + shared + "</sharedmidtids>" +
                      "<pairing><mode>" + mode + "</mode><mid>" + mid + "</mid><tid>" + tid + "</tid>" +
                      "<posname>POS1</posname><key>" + key + "</key><printertype>0</printertype></pairing>" +
                      "<posassemblies>" + assemblies + "</posassemblies></config>";
            Directory.CreateDirectory(ConfigFolder);
            File.WriteAllText(Path.Combine(ConfigFolder, "config.xml"), xml);
            File.WriteAllText(Path.Combine(ConfigFolder, "telemetry.xml"), xml);
            // The providers reload a file only when it is newer than their last read.
            File.SetLastWriteTime(Path.Combine(ConfigFolder, "config.xml"), DateTime.Now.AddSeconds(1));
            File.SetLastWriteTime(Path.Combine(ConfigFolder, "telemetry.xml"), DateTime.Now.AddSeconds(1));
        }

        public static void PairThisMachine(string mid, string tid, string key)
        {
            WriteConfig("MachineBased", mid, tid, key, new[] { new[] { "alice", "M100,T1", "K-alice" } });
        }

        public static void WriteMigrationPendingConfig()
        {
            var xml = "<config><sharedmidtids migrated=\"False\" /><pairing><mode>MachineBased</mode></pairing><posassemblies /></config>";
            Directory.CreateDirectory(ConfigFolder);
            File.WriteAllText(Path.Combine(ConfigFolder, "config.xml"), xml);
            File.WriteAllText(Path.Combine(ConfigFolder, "telemetry.xml"), xml);
        }

        public static string TempFolder()
        {
            // A new GUID in the name gives each call its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "mivolin-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
