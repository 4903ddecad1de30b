/*
 * Exercises the RMS hook classes, and the TenderProcessor, ReceiptHandler and RegistryHelper they
 * use, against registry settings and the StandIn server. The constructor resets StandIn, pairs the
 * machine and initialises IoC. It also wipes the machine-wide settings key and sets the per-user
 * receipt variable index to 3 with IncludeAllReceipts off, which is why receipts are read back
 * from session[3]. Sale builds a Session whose transaction holds the given tenders, and Tender
 * fills only the fields the hooks read. The nested Terminal records purchase, refund and input-box
 * calls, so a test can check amounts in cents and call order without the server.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain;
using Mivolin.Terminal.Adapter.RMS.Interface.Utility;
using RmsHost;
using Xunit;

namespace Mivolin.Tests
{
    /// <summary>
    /// The RMS hooks, called as the host calls them with a session of the host stand-in's kind.
    /// </summary>
    public class RmsHookTests
    {
        /// <summary>
        /// Registry paths the hooks read: the machine-wide settings, the per-tender cashout totals
        /// kept under them, and the per-user receipt settings.
        /// </summary>
        private const string Settings = @"HKEY_LOCAL_MACHINE\SOFTWARE\Mivolin\RMS.Interface";
        private const string CashoutTotals = Settings + @"\System\CashoutTotals";
        private const string UserSettings = @"HKEY_CURRENT_USER\SOFTWARE\Mivolin\RMS.Interface";

        public RmsHookTests()
        {
            StandIn.Reset();
            TestEnvironment.PairThisMachine("M100", "T1", "K-alice");
            IoC.Initialise(null);
            // Deleting the whole tree with throwOnMissing false removes settings and totals left
            // by earlier tests, and does not fail when none exist.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Mivolin\RMS.Interface", false);
            // The key's default value sets the session variable index that receipts are written
            // to.
            Registry.SetValue(UserSettings + @"\Receipt.Variable.Index", "", "3");
            Registry.SetValue(UserSettings, "Receipt.IncludeAllReceipts", "False");
        }

        private static Tender Tender(string description, string key, double amountIn, double amountOut)
        {
            return new Tender { Descriptor = new Descriptor { Description = description }, Key = key, AmountIn = amountIn, AmountOut = amountOut };
        }

        private static Session Sale(params Tender[] tenders)
        {
            var session = new Session();
            session.Transaction.Tenders.AddRange(tenders);
            return session;
        }

        [Fact]
        public void TheTenderHookChargesTheTendersAsksForCashoutAndPutsItAndTheReceiptIntoTheSale()
        {
            // Names the tender description that gets a cashout prompt, so exactly one prompt is
            // expected below.
            Registry.SetValue(Settings, "TendersWithCashout", "Mivolin");
            var session = Sale(Tender("Mivolin", "7", 12.34, 0), Tender("Cash", "1", 0, 0), Tender("Visa", "9", 3, 0));
            var prompts = new List<string>();

            // Dialogs.Run answers the prompt with "20" and hands the texts it showed to the
            // callback.
            Dialogs.Run(shown =>
            {
                object hookSession = session;
                Assert.True(new MivolinTerminalRMSInterface().Process(ref hookSession));
                prompts = shown;
            }, "20");

            Assert.Contains("Amount: $12.34", prompts.Single());
            var sent = StandIn.ReceivedBy("transaction").Single();
            // Worked example: the $12.34 tender goes out as 1234 cents and the $20 cashout as
            // 2000.
            Assert.Equal("1234|2000", sent["form"]["amount"] + "|" + sent["form"]["cashout"]);
            // The cashout is added to the charged tender, 12.34 + 20 = 32.34, and paid from the
            // cash tender's AmountOut; only one transaction is sent, so the Visa tender stays at
            // 3.0.
            Assert.Equal(new[] { 32.34, 0.0, 3.0 }, session.Transaction.Tenders.Select(t => t.AmountIn));
            Assert.Equal(20, session.Transaction.Tenders[1].AmountOut);
            // The cashout total is stored under the tender's key "7".
            Assert.Equal("20", Registry.GetValue(CashoutTotals, "7", null));
            Assert.Contains("CASHOUT  $20.00", session[3]);
        }

        [Fact]
        public void ARefusedTenderLeavesTheSaleAsItWas()
        {
            // The first sale is sent and comes back declined; the second starts with a lowercase
            // tender that holds both an AmountIn and an AmountOut.
            var declined = Sale(Tender("Mivolin", "7", 12.51, 0), Tender("Cash", "1", 0, 0));
            var invalid = Sale(Tender("mivolin", "7", 10, 5), Tender("Mivolin", "8", 1, 0));

            object hookSession = declined;
            Assert.False(new MivolinTerminalRMSInterface().Process(ref hookSession));
            hookSession = invalid;
            Assert.False(new MivolinTerminalRMSInterface().Process(ref hookSession));

            // A declined sale keeps its original AmountIn and pays out no cash, but its receipt
            // still lands in session[3].
            Assert.Equal("12.51 0", declined.Transaction.Tenders[0].AmountIn + " " + declined.Transaction.Tenders[1].AmountOut);
            Assert.Contains("DECLINED", declined[3]);
            // The invalid tender stops the hook before the next one is charged.
            Assert.Single(StandIn.ReceivedBy("transaction"));
        }

        [Fact]
        public void ASaleWithNoCashTenderIsChargedToo()
        {
            // There is no cash tender to pay a cashout from and no TendersWithCashout setting, yet
            // the tender is still charged in cents.
            object hookSession = Sale(Tender("Mivolin", "7", 12.34, 0));

            Assert.True(new MivolinTerminalRMSInterface().Process(ref hookSession));
            Assert.Equal("1234", (string)StandIn.ReceivedBy("transaction").Single()["form"]["amount"]);
        }

        [Fact]
        public void TheClearHookForgetsTheCashoutAndEmptiesTheReceiptVariable()
        {
            // Totals left from an earlier sale for tender key 7; the clear hook must remove both
            // subkeys entirely.
            Registry.SetValue(CashoutTotals, "7", "20");
            Registry.SetValue(Settings + @"\System\TotalsProcessed", "7", "True");
            var session = new Session();
            session[3] = "old receipt";
            session[4] = "kept";

            object hookSession = session;
            Assert.True(new MivolinTerminalRMSClear().Process(ref hookSession));

            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Mivolin\RMS.Interface\System\CashoutTotals"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Mivolin\RMS.Interface\System\TotalsProcessed"));
            // Only the configured index 3 is emptied; index 4 is left alone.
            Assert.Equal("|kept", session[3] + "|" + session[4]);
        }

        /// <summary>
        /// Keeps what the tender processor asks of the terminal; it approves unless told not to.
        /// </summary>
        private class Terminal : ITTAManager, IMessageBoxProvider
        {
            /// <summary>
            /// Each call as text, in the order it was made, so assertions check both the cents sent
            /// and the sequence.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Set to false to make later purchases and refunds report refusal.
            /// </summary>
            public bool Approve = true;

            public bool Purchase(double amount, double cashoutAmount)
            {
                Calls.Add("purchase " + amount + " " + cashoutAmount);
                return Approve;
            }

            public bool Refund(double amount)
            {
                Calls.Add("refund " + amount);
                return Approve;
            }

            public double ShowInputBox(string message, string title, string defaultAmount)
            {
                Calls.Add("asked " + defaultAmount);
                // Every prompt answers 19.6; the assertions below show it reaching the terminal as
                // 2000 cents of cashout and stored as a total of 20.
                return 19.6;
            }

            public void ShowMessageBox(string message)
            {
            }
        }

        [Fact]
        public void TheTenderProcessorSendsPurchasesAndRefundsInCentsAndSkipsZeroAndInvalidTenders()
        {
            var terminal = new Terminal();
            var processor = new TenderProcessor(terminal, terminal, new RegistryHelper());
            // Key 1 is all zero, key 2 has both an amount in and an amount out, key 3 is 29 cents
            // in, and key 4 is 5.00 out.
            object[] tenders = { Tender("a", "1", 0, 0), Tender("a", "2", 2, 1), Tender("a", "3", 0.29, 0), Tender("a", "4", 0, 5) };

            var results = tenders.Select(t => processor.ProcessTender(ref t, false)).ToArray();
            object cashout = Tender("a", "5", 1, 0);
            processor.ProcessTender(ref cashout, true);
            // From here purchases are refused: the declined cashout still asks and sends, but its
            // total is not stored.
            terminal.Approve = false;
            object declined = Tender("a", "6", 1, 0);
            processor.ProcessTender(ref declined, true);

            // The zero tender succeeds without a call, and the tender with both amounts is refused
            // and sends nothing; 0.29 becomes a 29-cent purchase and 5 out becomes a 500-cent
            // refund.
            Assert.Equal(new[] { true, false, true, true }, results);
            Assert.Equal(new[] { "purchase 29 0", "refund 500", "asked 0", "purchase 100 2000", "asked 0", "purchase 100 2000" },
                terminal.Calls);
            // Only the approved cashout's total is kept, under its tender key.
            Assert.Equal("20", Registry.GetValue(CashoutTotals, "5", null));
            Assert.Null(Registry.GetValue(CashoutTotals, "6", null));
        }

        [Fact]
        public void ThePurchaseSentRoundsTheTendersCentsAndItsReceiptsFollowTheSettings()
        {
            // IncludeAllReceipts is read when receipts are put into the session, so the test flips
            // it between calls.
            Registry.SetValue(UserSettings, "Receipt.IncludeAllReceipts", "True");
            var handler = new ReceiptHandler(new RegistryHelper());
            var session = new Session();
            handler.Session = session;
            // The Terminal fills the first role and a TTAManager the second, so this purchase
            // really goes to the server.
            var processor = new TenderProcessor(new Terminal(), new TTAManager(handler), new RegistryHelper());
            object tender = Tender("Mivolin", "7", 0.29, 0);

            Assert.True(processor.ProcessTender(ref tender, false));
            // 0.29 * 100 is just under 29 as a double, so the expected "29" shows the amount is
            // rounded rather than truncated.
            Assert.Equal("29", (string)StandIn.ReceivedBy("transaction").Single()["form"]["amount"]);

            var transaction = new Mivolin.Integ.Domain.Transaction { Receipts = { new Receipt { Text = "merchant" }, new Receipt { Text = "customer" } } };
            handler.PutReceiptsInSession(transaction);
            var all = session[3];
            Registry.SetValue(UserSettings, "Receipt.IncludeAllReceipts", "False");
            handler.PutReceiptsInSession(transaction);
            var last = session[3];
            // Moving the index to 11 sends the next receipt elsewhere, so session[3] keeps the
            // earlier result.
            Registry.SetValue(UserSettings + @"\Receipt.Variable.Index", "", "11");
            handler.PutReceiptsInSession(new Mivolin.Integ.Domain.Transaction { Receipts = { new Receipt { Text = "not written" } } });

            // With all receipts included, the texts are joined by a line break (carriage returns
            // are stripped for the comparison); otherwise only the last receipt is kept.
            Assert.Equal("merchant\ncustomer|customer", all.Replace("\r", "") + "|" + last);
            Assert.Equal("customer", session[3]);
        }

        [Fact]
        public void SettingsAreReadAsTheHooksExpect()
        {
            var helper = new RegistryHelper();
            // Values with spaces, mixed case and empty items, to show how lists are split.
            Registry.SetValue(Settings, "TenderTypes", " Mivolin, Card ,,");
            Registry.SetValue(Settings, "Amounts", "x");
            Registry.SetValue(Settings, "Half", "2.5");

            // Items are trimmed and lowercased and empty ones are kept; a missing value yields the
            // default alone.
            Assert.Equal(new[] { "mivolin", "card", "", "" }, helper.ConvertStringHiveToList(Settings + @"\TenderTypes", "mivolin"));
            Assert.Equal(new[] { "mivolin" }, helper.ConvertStringHiveToList(Settings + @"\Missing", "mivolin"));
            // A missing or non-numeric amount gives the default -1, and "2.5" comes back as 2.0.
            Assert.Equal(new[] { -1.0, -1.0, 2.0 }, new[] { "Missing", "Amounts", "Half" }.Select(name => helper.GetIntegerAmount(Settings, name, -1)));
            // Items are quoted and comma-joined; an empty list gives an empty string.
            Assert.Equal("'a', 'b'|", MivolinTerminalRMSInterface.ListToCommaString(new[] { "a", "b" }) + "|" +
                                      MivolinTerminalRMSInterface.ListToCommaString(new string[0]));
        }
    }
}
