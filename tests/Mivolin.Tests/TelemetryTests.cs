/*
 * Runs the telemetry program's entry point end to end and checks what StandIn recorded for the
 * telemetry endpoint. The constructor resets StandIn and writes a config with three shared
 * pairings across two MIDs and one POS assembly. It also appends a POSInformation line to the
 * adapter log, where the POS vendor, name, version and site are read from. The success test checks
 * the headers and JSON body built from these inputs, and the failure test checks that a 500
 * response is logged to the same file.
 */
using System;
using System.IO;
using System.Linq;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Telemetry;
using Xunit;

namespace Mivolin.Tests
{
    public class TelemetryTests
    {
        /// <summary>
        /// The adapter log under the user profile; if USERPROFILE is unset, this becomes a relative
        /// path.
        /// </summary>
        private static readonly string AdapterLog =
            Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE") ?? "", "Mivolin Terminal Adapter", "TTALog.txt");

        public TelemetryTests()
        {
            StandIn.Reset();
            IoC.Initialise(null);
            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K-alice", new[]
            {
                new[] { "alice", "M100,T1", "K-alice" },
                new[] { "bob", "M100,T2", "K-bob" },
                new[] { "carol", "M200,T3", "K-carol" }
            }, "ExamplePOS.exe");
            // Uses the same timestamp and POSInformation layout that TerminalAdapterTests expects
            // the adapter to write.
            File.AppendAllText(AdapterLog, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") +
                " [1] INFO  - POSInformation - Vendor: 'Test Vendor', Name: 'Test POS', Version: '9.1', Site Ref: 'Lab'\n");
        }

        [Fact]
        public void TheProgramPutsItsTelemetryToTheTap()
        {
            TelemetryStart.Main(new string[0]);

            var received = StandIn.ReceivedBy("telemetry").Single();
            Assert.Equal(200, (int)received["status"]);
            // The header lists one MID per shared pairing with duplicates kept, while the body
            // groups them into two pairings, with T1 and T2 under M100.
            Assert.Equal("M100,M100,M200", (string)received["headers"]["X-Mivolin-Mids"]);
            var json = received["json"];
            Assert.Equal(2, json["pairings"].Count());
            Assert.Equal(new[] { "T1", "T2" }, json["pairings"].Single(p => (string)p["mid"] == "M100")["tids"].Select(t => (string)t));
            Assert.Equal("Windows 10 Pro", (string)json["osName"]);
            Assert.Equal("10.0.19045", (string)json["osVersion"]);
            Assert.Contains("4.8.04084", json["dotNetVersions"].Select(v => (string)v));
            // The TTA id and POS assembly come from the config written in the constructor.
            Assert.Equal("tta-test-1", (string)json["ttaId"]);
            Assert.Equal("1.0.0", (string)json["currentVersion"]);
            Assert.Equal(new[] { "ExamplePOS.exe" }, json["posAssemblies"].Select(v => (string)v));
            Assert.Equal("Test Vendor|Test POS|9.1|Lab",
                string.Join("|", json["posVendor"], json["posName"], json["posVersion"], json["posSiteReference"]));
        }

        [Fact]
        public void AFailingTapIsLoggedAndTheRunEnds()
        {
            // The request is still recorded with its 500 status, and Main returns instead of
            // throwing.
            StandIn.Fail("telemetry");

            TelemetryStart.Main(new string[0]);

            Assert.Equal(500, (int)StandIn.ReceivedBy("telemetry").Single()["status"]);
            Assert.Contains("Telemetry: Failed to send telemetry. The remote server returned an error: (500)", File.ReadAllText(AdapterLog));
        }
    }
}
