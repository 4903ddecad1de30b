/*
 * Drives the terminal adapter classes against StandIn's integration server and checks both what
 * they report and the requests StandIn recorded. Each test starts from a reset StandIn and a
 * machine pairing for M100/T1, so requests go to that terminal unless a call names another.
 * Headless adapters report through events: the Events helper logs each one in order and lets a
 * test block until a question, an error or a completed transaction ends the current step. The
 * sync, Healthpoint and Easyclaim adapters return their results directly. Errors are checked for
 * their message, their status and whether the transaction had started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Mivolin.Integ;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;
using Xunit;

namespace Mivolin.Tests
{
    /// <summary>
    /// The adapter classes against the integration server stand-in.
    /// </summary>
    public class TerminalAdapterTests
    {
        /// <summary>
        /// The POS details every adapter is built with; this four-argument form includes a site
        /// reference.
        /// </summary>
        public static readonly POSInformation PosInfo = new POSInformation("ACME", "ACME POS", "1.2.3", "123 Happy Lane");

        public TerminalAdapterTests()
        {
            StandIn.Reset();
            TestEnvironment.PairThisMachine("M100", "T1", "K-alice");
        }

        /// <summary>
        /// Records a headless adapter's events in order, and waits for the one that ends a step.
        /// </summary>
        private class Events
        {
            public readonly List<string> Seen = new List<string>();
            public Transaction Completed;
            /// <summary>
            /// Auto-reset, so each WaitForStep consumes exactly one ending event.
            /// </summary>
            private readonly AutoResetEvent _stepEnded = new AutoResetEvent(false);

            public Events(ITerminalAdapterHeadless adapter)
            {
                adapter.NewMessage += m => Seen.Add("message " + m);
                // Only the receipt's second line is kept, which is enough to tell receipts apart.
                adapter.ReceiptReturned += r => Seen.Add("receipt " + r.Text.Split('\n')[1]);
                adapter.QuestionAsked += q => { Seen.Add("question " + q.Text + " " + string.Join("/", q.Answers)); _stepEnded.Set(); };
                adapter.ErrorOccured += e => { Seen.Add("error " + e.ErrorMessage); _stepEnded.Set(); };
                adapter.TransactionCompleted += t => { Completed = t; Seen.Add("completed " + t.Result); _stepEnded.Set(); };
            }

            public void WaitForStep()
            {
                // Fails after 20 seconds, with every event seen so far in the message.
                Assert.True(_stepEnded.WaitOne(20000), "no event ended the step: " + string.Join("; ", Seen));
            }
        }

        [Fact]
        public void AHeadlessPurchaseAsksItsQuestionAndCompletesWithTheAnswer()
        {
            var adapter = new TerminalAdapterHeadless(PosInfo);
            var events = new Events(adapter);

            // The extra-data JSON turns on surcharging; the resulting surcharge of 19 shows up in
            // the completed transaction's extra data.
            Assert.True(adapter.PurchaseAdditionalData(1234, 500, "{\"enableSurcharge\":true,\"requestCardToken\":false}"));
            events.WaitForStep();
            // A second transaction is refused while the first is waiting on its question.
            Assert.False(adapter.Refund(100));
            adapter.AnswerQuestion("Yes");
            events.WaitForStep();

            // After the answer, the flow restarts from PRESENT CARD before it is approved.
            Assert.Equal(new[]
            {
                "message PRESENT CARD", "message PROCESSING", "question SIGNATURE OK? Yes/No",
                "message PRESENT CARD", "message PROCESSING", "message APPROVED", "receipt PURCHASE", "completed APPROVED"
            }, events.Seen);
            Assert.Equal("<surchargeAmount>19</surchargeAmount>", events.Completed.GetExtraData());
            var sent = StandIn.ReceivedBy("transaction").Single();
            Assert.Equal("K-alice", (string)sent["headers"]["Terminal-Key"]);
            Assert.Equal("/terminals/M100/T1/transactions", (string)sent["path"]);
            // Amount and cashout are sent as the cents passed in, and the headless adapter asks
            // the server for questions.
            Assert.Equal("1234|500|True", string.Join("|", sent["form"]["amount"], sent["form"]["cashout"], sent["form"]["askQuestions"]));
            Assert.Equal("Yes", (string)StandIn.ReceivedBy("answer").Single()["form"]["answer"]);

            // The next transaction starts once the last one has completed.
            Assert.True(adapter.Refund(100));
            events.WaitForStep();
            Assert.Equal("completed APPROVED", events.Seen.Last());
        }

        [Fact]
        public void AHeadlessPurchaseCanBeCancelledOrDeclinedWhileItsQuestionWaits()
        {
            var adapter = new TerminalAdapterHeadless(PosInfo);
            var events = new Events(adapter);

            // Each purchase stops at its question; cancelling ends it as CANCELLED and answering
            // No ends it as DECLINED.
            adapter.Purchase(1000, 0);
            events.WaitForStep();
            adapter.AttemptCancel();
            events.WaitForStep();
            Assert.Equal("CANCELLED", events.Completed.Result);

            adapter.Purchase(1000, 0);
            events.WaitForStep();
            adapter.AnswerQuestion("No");
            events.WaitForStep();
            Assert.Equal("DECLINED", events.Completed.Result);

            // With no question waiting, neither call sends anything.
            adapter.AttemptCancel();
            adapter.AnswerQuestion("Yes");
            // Gives any stray request time to arrive before counting the one cancel and one answer
            // from the steps above.
            Thread.Sleep(500);
            Assert.Single(StandIn.ReceivedBy("cancel"));
            Assert.Single(StandIn.ReceivedBy("answer"));
        }

        [Fact]
        public void AlternativePaymentsGoToTheirServiceAndCompleteThroughTheEvents()
        {
            var adapter = new TerminalAdapterHeadless(PosInfo);
            var events = new Events(adapter);

            // The amount in the JSON is in cents: 250 shows on the receipt as $2.50.
            Assert.True(adapter.PurchaseWithAlternativePayment("alipay", "{\"amountInCents\":\"250\",\"buyerRequestCode\":\"B1\"}"));
            events.WaitForStep();
            var purchase = events.Completed;
            // The refund names the purchase by the ID of its completed transaction.
            adapter.RefundWithAlternativePayment("alipay", "{\"amountInCents\":\"250\",\"originalTransactionId\":\"" + purchase.ID + "\"}");
            events.WaitForStep();

            // The first three events belong to the purchase; the refund's events follow and also
            // end in an approval.
            Assert.Equal(new[] { "message ALIPAY APPROVED", "receipt AMOUNT   $2.50", "completed APPROVED" }, events.Seen.Take(3));
            Assert.Equal("completed APPROVED", events.Seen.Last());
            var sent = StandIn.ReceivedBy("altpayment");
            Assert.Equal("/payments/pay/v1/terminals/M100/T1/alipay/refund", (string)sent[1]["path"]);
            Assert.Equal(purchase.ID, (string)sent[1]["json"]["originalTransactionId"]);
        }

        [Fact]
        public void HealthpointClaimsAreEstimatedClaimedAndCancelledByTheirRefTag()
        {
            var adapter = new TerminalAdapterHealthpoint(PosInfo);
            var payload = "<?xml version='1.0' encoding='utf-8'?><healthpoint-claim-items>" +
                          "<claim-item><claim-amount>10000</claim-amount><patient-id>21</patient-id></claim-item></healthpoint-claim-items>";

            // For a 10000-cent claim, the estimate gives 6000 and the claim leaves a gap of 4000,
            // shown as $60.00 and $40.00.
            var estimate = adapter.RebateEstimate("P1", "F", 1, 10000, payload).GetTransaction();
            // ClaimMidTid overrides the paired terminal, so this request goes to T2.
            var claim = adapter.ClaimMidTid("M100", "T2", "P1", "F", 1, 10000, payload);
            var refTag = claim.GetTransaction().HealthpointTransactionID;
            var cancel = adapter.Cancel("P1", "F", 1, 10000, refTag, payload);
            // Cancelling the same ref tag again gets a 404, with both an error and a transaction
            // returned.
            var cancelAgain = adapter.Cancel("P1", "F", 1, 10000, refTag, payload);

            Assert.Equal("ESTIMATE ONLY 6000", estimate.HealthpointFreeText + " " + estimate.HealthpointTotalAmount);
            Assert.False(claim.ErrorOccurred());
            Assert.Equal("COMPLETE APPROVED 4000 21", string.Join(" ", claim.GetTransaction().GetStatus(), claim.GetTransaction().Result,
                claim.GetTransaction().HealthpointGapAmount, claim.GetTransaction().HealthpointMemberNumber));
            Assert.Equal(new[] { "BENEFIT $60.00", "GAP $40.00" }, claim.GetTransaction().HealthpointMessages);
            Assert.Equal("00", cancel.GetTransaction().HealthpointVoidResponseCode);
            Assert.Equal("The transaction was not processed (404).", cancelAgain.GetError().ErrorMessage);
            Assert.Equal("E4", cancelAgain.GetTransaction().HealthpointErrorCode);

            var sent = StandIn.ReceivedBy("transaction");
            Assert.Equal("/terminals/M100/T2/transactions", (string)sent[1]["path"]);
            // The recorded cancel body must equal what the request builder produces from the same
            // inputs.
            Assert.Equal(new HealthpointTransactionRequest.CancelBuilder()
                .SetServiceProviderInformation(new ServiceProviderInformation("F", "P1"))
                .SetClaimDetails(new ClaimDetails(1, 10000)).SetRefTag(refTag).SetPayload(payload).Build().RequestParameters,
                (string)sent[2]["body"]);
        }

        [Fact]
        public void EasyclaimClaimsCarryTheirStatusCodeAlsoWhenRejected()
        {
            var adapter = new TerminalAdapterEasyclaim(PosInfo);
            var bulkBill = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ns1:bulkBilleClaimingRequest xmlns:ns1=\"urn:x\"><claim /></ns1:bulkBilleClaimingRequest>";
            var fullyPaid = "<ns1:patienteClaimingRequest xmlns:ns1=\"urn:x\"><claim accountPaidInd=\"Y\" /></ns1:patienteClaimingRequest>";

            // The status code is kept on success and also on the rejected part-paid claim below.
            Assert.Equal("0000", adapter.BulkBillClaim(bulkBill, true).GetTransaction().GetEasyclaimStatusCode());
            // An empty MID with T2 still goes to M100, the paired MID, as the recorded path shows.
            Assert.Equal("9105", adapter.BulkBillClaimMidTid("", "T2", bulkBill, false).GetTransaction().GetEasyclaimStatusCode());
            Assert.Equal("0000", adapter.FullyPaidClaim(fullyPaid).GetTransaction().GetEasyclaimStatusCode());
            var rejected = adapter.PartPaidClaim(fullyPaid);

            Assert.True(rejected.ErrorOccurred());
            Assert.Equal("9202", rejected.GetTransaction().GetEasyclaimStatusCode());
            Assert.Equal("/terminals/M100/T2/transactions", (string)StandIn.ReceivedBy("transaction")[1]["path"]);
        }

        [Fact]
        public void SyncTransactionsReturnTheirOutcome()
        {
            var adapter = new TerminalAdapterSync();

            var approved = adapter.Purchase(1234, 2000);
            var declined = adapter.Refund(551);

            Assert.Equal("APPROVED", approved.GetTransaction().Result);
            Assert.Contains("CASHOUT  $20.00", approved.GetTransaction().Receipts.Single().Text);
            Assert.False(declined.ErrorOccurred());
            Assert.Equal("DECLINED", declined.GetTransaction().Result);
            // Sync transactions send no askQuestions field.
            Assert.Null(StandIn.ReceivedBy("transaction")[0]["form"]["askQuestions"]);
        }

        [Fact]
        public void WithoutAPairingOrValidPosInformationNothingIsSent()
        {
            // POS information with an empty name and no site reference is refused before anything
            // is sent.
            var invalid = new TerminalAdapterEasyclaim(new POSInformation("ACME", "", "1.0")).FullyPaidClaim("<x />");
            // With an empty pairing, the sync purchase fails with the configuration-not-set error
            // but still returns a transaction.
            TestEnvironment.PairThisMachine("", "", "");
            var unpaired = new TerminalAdapterSync().Purchase(100, 0);

            Assert.StartsWith("The POS information is not valid", invalid.GetError().ErrorMessage);
            Assert.False(invalid.GetError().TransactionStarted);
            Assert.Equal(new MivolinConfigurationNotSetException().Error.ErrorMessage, unpaired.GetError().ErrorMessage);
            Assert.NotNull(unpaired.GetTransaction());
            Assert.Empty(StandIn.ReceivedBy("transaction"));
        }

        [Fact]
        public void FailuresBecomeErrorsWithTheirStatus()
        {
            StandIn.Fail("transaction");
            var serverError = new TerminalAdapterSync().Purchase(100, 0);

            var adapter = new TerminalAdapterHeadless(PosInfo);
            var events = new Events(adapter);
            adapter.Refund(100);
            events.WaitForStep();

            // Swaps the server URL for a plain-http one and restores the old value in finally, so
            // later tests get the original URL even if the purchase throws.
            const string key = @"HKEY_LOCAL_MACHINE\Software\Mivolin";
            var url = Registry.GetValue(key, "Mivolin.IntegrationServer.Url", null);
            Registry.SetValue(key, "Mivolin.IntegrationServer.Url", "http://integrationtta.paygate.example/");
            ITransactionResult notSent;
            try
            {
                notSent = new TerminalAdapterSync().Purchase(100, 0);
            }
            finally
            {
                Registry.SetValue(key, "Mivolin.IntegrationServer.Url", url);
            }

            // A server 500 counts as a started transaction; the HTTPS refusal does not.
            Assert.Equal("500", serverError.GetError().StatusCode);
            Assert.True(serverError.GetError().TransactionStarted);
            Assert.NotNull(serverError.GetTransaction());
            Assert.Equal(new[] { "error The transaction was not processed (500)." }, events.Seen);
            Assert.Equal("Request must use HTTPS (SecureChannelFailure).", notSent.GetError().ErrorMessage);
            Assert.False(notSent.GetError().TransactionStarted);
        }

        [Fact]
        public void ThePosInformationIsLoggedForTelemetry()
        {
            // The adapter log that the POSInformation line is appended to.
            var log = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE") ?? "", "Mivolin Terminal Adapter", "TTALog.txt");

            // Building the adapter is enough to log the POS details.
            new TerminalAdapterHealthpoint(new POSInformation("Vendor X", "POS X", "7.1", "Site 9"));

            Assert.Matches(@" - POSInformation - Vendor: 'Vendor X', Name: 'POS X', Version: '7.1', Site Ref: 'Site 9'\r?$",
                File.ReadAllLines(log).Last());
        }
    }
}
