/*
 * Tests drive three example POS forms through their named controls on the shared UI thread from
 * Dialogs, collecting each message box text in order. Each test resets StandIn and pairs the
 * machine as M100, T1. After the form is disposed, it checks the requests StandIn recorded per
 * endpoint, indexed in sending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CSharpExample;
using Xunit;

namespace Mivolin.Tests
{
    /// <summary>
    /// The example POS forms, used through their controls as a person would, against the stand-in.
    /// </summary>
    public class ExamplePosTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with no recorded requests and
        /// the same pairing.
        /// </summary>
        public ExamplePosTests()
        {
            StandIn.Reset();
            TestEnvironment.PairThisMachine("M100", "T1", "K-alice");
        }

        /// <summary>
        /// Shows the form as the program's start does, its message boxes closed and kept.
        /// </summary>
        private static void WithForm<T>(Func<T> create, Action<T, List<string>> test) where T : Form
        {
            Dialogs.Run(boxes =>
            {
                // The form is shown rather than run modally, so the test code keeps control; it is
                // disposed before Run returns.
                using (var form = create())
                {
                    form.Show();
                    test(form, boxes);
                }
            });
        }

        private static T Get<T>(Form form, string name) where T : Control
        {
            // Find searches nested containers too, and Single fails at once on a missing or
            // repeated name.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Click(Form form, string button)
        {
            // PerformClick runs the handler synchronously, so an exception it raises reaches the
            // test.
            Get<Button>(form, button).PerformClick();
        }

        [Fact]
        public void TheHeadlessFormRunsPurchasesQuestionsCancelsAndAlternativePayments()
        {
            WithForm(() => new HeadlessSimulator(), (form, boxes) =>
            {
                Get<TextBox>(form, "_txtAmount").Text = "x";
                // The bad amount throws before any request is sent, so the first recorded
                // transaction is the surcharge purchase.
                Assert.Throws<FormatException>(() => Click(form, "_startPurchase"));

                Get<TextBox>(form, "_txtAmount").Text = "1000";
                Get<RadioButton>(form, "_enableSurchargeYes").Checked = true;
                Assert.True(Get<RadioButton>(form, "eftposRadioButton").Checked);
                Click(form, "_startPurchase");
                // WaitFor pumps messages until the background purchase shows its question.
                Dialogs.WaitFor(() => Get<Button>(form, "_btnAnswer2").Visible);
                // The message is empty while a question is shown; copying it copies nothing.
                Click(form, "buttonC2C");
                Assert.Equal("SIGNATURE OK?|Yes|No", string.Join("|", Get<Label>(form, "_lblQuestion").Text,
                    Get<Button>(form, "_btnAnswer1").Text, Get<Button>(form, "_btnAnswer2").Text));
                Click(form, "_btnAnswer1");
                // Each transaction here adds three boxes, so the counts awaited run 3, 6, 9, 12,
                // 15. That makes boxes[5] and boxes[14] the last boxes of the second and fifth
                // transactions.
                Dialogs.WaitFor(() => boxes.Count == 3);
                Assert.Contains("SURCHARGE $0.15", boxes[0]);
                Assert.Equal("Transaction Complete : APPROVED", boxes[2]);
                // The surcharge is 15 cents on 1000, matching the $0.15 in the first box.
                Assert.Equal("surchargeAmount : 15", Get<Label>(form, "extraDataTextBox").Text.Trim());
                Assert.False(Get<Button>(form, "_btnAnswer1").Visible);

                Get<RadioButton>(form, "_enableSurchargeNo").Checked = true;
                Click(form, "_startPurchase");
                Dialogs.WaitFor(() => Get<Button>(form, "_btnAnswer1").Visible);
                // Cancelling while the question is shown ends the second purchase as CANCELLED.
                Click(form, "_btnCancel");
                Dialogs.WaitFor(() => boxes.Count == 6);
                Assert.Equal("Transaction Complete : CANCELLED", boxes[5]);

                Get<RadioButton>(form, "alipayRadioButton").Checked = true;
                Get<TextBox>(form, "otherAltPaymentInfoTextBox").Text = "BUYER-1";
                // With the alternative payment chosen, the request goes to the altpayment endpoint
                // carrying the buyer code. The label is set at once, before the boxes appear.
                Click(form, "_startPurchase");
                Assert.Equal("True check the callback results!", Get<Label>(form, "_lblMessages").Text);
                Dialogs.WaitFor(() => boxes.Count == 9);
                Click(form, "buttonC2C");
                Assert.Equal(Get<Label>(form, "_lblMessages").Text, Clipboard.GetText());
                // The refund also goes to altpayment, with amountInCents 1000.
                Click(form, "_btnRefund");
                Dialogs.WaitFor(() => boxes.Count == 12);

                // Refunds take the amount alone.
                Get<RadioButton>(form, "eftposRadioButton").Checked = true;
                // Back on the card option, the refund is the third transaction request: REFUND,
                // amount 1000, with no cashout field.
                Click(form, "_btnRefund");
                Dialogs.WaitFor(() => boxes.Count == 15);
                Assert.Equal("Transaction Complete : APPROVED", boxes[14]);
            });

            // Indices 0 and 1 are the two purchases, with surcharge on and then off, and index 2
            // is the card refund.
            var sent = StandIn.ReceivedBy("transaction");
            Assert.Equal("{\"enableSurcharge\":true,\"requestCardToken\":false}", (string)sent[0]["form"]["additionalData"]);
            Assert.Equal("{\"enableSurcharge\":false,\"requestCardToken\":false}", (string)sent[1]["form"]["additionalData"]);
            Assert.Equal("1000|1000", sent[2]["form"]["amount"] + "|" + StandIn.ReceivedBy("altpayment")[1]["json"]["amountInCents"]);
            Assert.Equal("BUYER-1", (string)StandIn.ReceivedBy("altpayment")[0]["json"]["buyerRequestCode"]);
            Assert.Equal("REFUND", (string)sent[2]["form"]["transactionType"]);
            Assert.Null(sent[2]["form"]["cashout"]);
        }

        [Fact]
        public void TheHealthpointFormClaimsAndCancelsByTheRefTagTheClaimFilledIn()
        {
            WithForm(() => new HealthpointSimulator(), (form, boxes) =>
            {
                // Emptied to type anew, the count leaves the preview as it was.
                Get<TextBox>(form, "_txtItemCount").Text = "";
                Get<TextBox>(form, "_txtAmount").Text = "2500";
                Click(form, "_btnAddItem");
                // Emptying the count does not reset the items, so adding one item of 2500 gives 2
                // items totalling 12508.
                Assert.Equal("2|12508", Get<TextBox>(form, "_txtItemCount").Text + "|" + Get<TextBox>(form, "_txtTotalAmount").Text);

                Click(form, "_btnProcessClaim");
                var response = Get<TextBox>(form, "_txtResponse").Text;
                Assert.Contains("Final Status: COMPLETE", response);
                // The gap of 5004 cents and the benefit of 7504 cents make up the 12508 total.
                Assert.Contains("HealthpointGapAmount: 5004", response);
                Assert.Contains("    BENEFIT $75.04", response);
                var refTag = Get<TextBox>(form, "_txtRefTag").Text;
                Assert.StartsWith("HP", refTag);

                // Ticking cancel rewrites the request text to a HEALTHPOINT_CANCEL carrying the
                // tag the claim returned.
                Get<CheckBox>(form, "_chkCancel").Checked = true;
                Assert.StartsWith("transactionType=HEALTHPOINT_CANCEL&", Get<TextBox>(form, "_txtUri").Text);
                Assert.Contains("&refTag=" + refTag + "&", Get<TextBox>(form, "_txtUri").Text);
                Get<TextBox>(form, "_txtMid").Text = "M100";
                Get<TextBox>(form, "_txtTid").Text = "T2";
                // With TID T2, the rebate estimate goes to /terminals/M100/T2/transactions, which
                // is checked later as sent[1].
                Click(form, "_btnRebateEstimate");
                Assert.Contains("HealthpointVoidResponseCode: 00", Get<TextBox>(form, "_txtResponse").Text);
                // The cancel claim gets a 404. The response ends with the message, the status code
                // and a separator line, and the third box repeats the message.
                Click(form, "_btnProcessClaim");
                Assert.EndsWith("Error Message: The transaction was not processed (404).\r\nStatus Code: 404\r\n" +
                                "--------------------------------------------\r\n", Get<TextBox>(form, "_txtResponse").Text);
                Dialogs.WaitFor(() => boxes.Count == 3);
                Assert.Equal(new[] { "COMPLETE", "COMPLETE", "The transaction was not processed (404)." }, boxes);

                Click(form, "_btnClearResponsesTab");
                // Clearing leaves no response, a count and total of 0, and a payload with no
                // items.
                Click(form, "_btnClear");
                Assert.Equal("", Get<TextBox>(form, "_txtResponse").Text);
                Assert.Equal("0|0", Get<TextBox>(form, "_txtItemCount").Text + "|" + Get<TextBox>(form, "_txtTotalAmount").Text);
                Assert.Equal("<?xml version='1.0' encoding='utf-8'?>\r\n<healthpoint-claim-items>\r\n</healthpoint-claim-items>",
                    Get<TextBox>(form, "_txtPayload").Text);
            });

            var sent = StandIn.ReceivedBy("transaction");
            Assert.Equal("/terminals/M100/T2/transactions", (string)sent[1]["path"]);
            Assert.Equal("HEALTHPOINT_CANCEL", (string)sent[2]["form"]["transactionType"]);
        }

        [Fact]
        public void TheEasyclaimFormSendsEachClaimTypeAndShowsTheStatusCodeAlsoOnError()
        {
            WithForm(() => new MedicareEasyclaimSimulator(), (form, boxes) =>
            {
                Get<RadioButton>(form, "_radRightsAssignedFalse").Checked = true;
                // The first claim is a bulk bill with rights not assigned.
                Click(form, "_btnProcessClaim");
                Get<RadioButton>(form, "_radPartPaid").Checked = true;
                // Part paid hides the rights group and puts accountPaidInd N in the payload; the
                // MID M100 then sends the claim to the T1 path.
                Assert.False(Get<GroupBox>(form, "_grbRightsAssigned").Visible);
                Assert.Contains("accountPaidInd=\"N\"", Get<TextBox>(form, "_txtPayload").Text);
                Get<TextBox>(form, "_textBoxMid").Text = "M100";
                Click(form, "_btnProcessClaim");
                Get<RadioButton>(form, "_radFullyPaid").Checked = true;
                // Fully paid switches the payload to accountPaidInd Y. The hand-written empty
                // claim draws a 400, yet its status code 9202 is still shown.
                Assert.Contains("accountPaidInd=\"Y\"", Get<TextBox>(form, "_txtPayload").Text);
                Get<TextBox>(form, "_txtPayload").Text = "<claim />";
                Click(form, "_btnProcessClaim");
                // Each claim shows two boxes, the result and then the status code, so three claims
                // give six.
                Dialogs.WaitFor(() => boxes.Count == 6);
                Assert.Equal(new[]
                {
                    "COMPLETE", "Status code: 9105", "COMPLETE", "Status code: 0000",
                    "The transaction was not processed (400).", "Status code: 9202"
                }, boxes);
            });

            var sent = StandIn.ReceivedBy("transaction");
            Assert.Equal("EASYCLAIM_BULK_BILL False", sent[0]["form"]["transactionType"] + " " + sent[0]["form"]["rightsAssigned"]);
            Assert.Equal("/terminals/M100/T1/transactions", (string)sent[1]["path"]);
            Assert.Equal("EASYCLAIM_FULLY_PAID", (string)sent[2]["form"]["transactionType"]);
        }
    }
}
