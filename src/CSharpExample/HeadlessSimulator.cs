/*
 * Drives a payment terminal through a headless adapter from a Windows form. Button handlers read
 * the amount, cashout, payment type and surcharge choice, then call the adapter's purchase, refund
 * or cancel methods. The adapter reports back through five events wired in the constructor.
 * Questions from the adapter are shown on up to three answer buttons, and clicking one sends that
 * button's text back and hides the buttons. RemoveQuestion is the shared reset, run on answer,
 * completion, error and cancel.
 */
using System;
using System.Collections.Generic;
using CSharpExample.Properties;
using Newtonsoft.Json;
using System.Windows.Forms;
using Mivolin.Integ;
using Mivolin.Integ.Domain;

namespace CSharpExample
{
    public partial class HeadlessSimulator : Form
    {
        /// <summary>
        /// The three answer buttons in display order; index y shows the question's answer y.
        /// </summary>
        private List<Button> answerButtons;

        readonly ITerminalAdapterHeadless _terminalAdapterHeadless;
        POSInformation _posInfo;
        private Button _startPurchase;
        private TextBox _txtAmount;
        private GroupBox groupBox1;
        private Label label1;
        private Label _lblMessages;
        private GroupBox groupBox2;
        private Button _btnAnswer3;
        private Button _btnAnswer2;
        private Button _btnAnswer1;
        private Label _lblQuestion;
        private Button _btnCancel;
        private Label _lblCashout;
        private TextBox _txtCashout;
        private Button _btnRefund;
        private GroupBox groupBox3;
        private RadioButton _enableSurchargeNo;
        private RadioButton _enableSurchargeYes;
        private Panel surchargePanel;
        private Label surchargeLabel;
        private Label extraDataTextBox;
        private Label paymentTypeLabel;
        private RadioButton alipayRadioButton;
        private RadioButton eftposRadioButton;
        private TextBox otherAltPaymentInfoTextBox;
        private Button buttonC2C;

        public HeadlessSimulator()
        {
            InitializeComponent();

            answerButtons = new List<Button>();
            answerButtons.Add(_btnAnswer1);
            answerButtons.Add(_btnAnswer2);
            answerButtons.Add(_btnAnswer3);

            //POSInformation values are static as an example,
            //these would need to be passed from the POS.
            _posInfo = new POSInformation("ACME", "ACME POS", "1.2.3", "123 Happy Lane");

            _terminalAdapterHeadless = new TerminalAdapterHeadless(_posInfo);

            _terminalAdapterHeadless.NewMessage += NewMessage;
            _terminalAdapterHeadless.ErrorOccured += ErrorOccurred;
            _terminalAdapterHeadless.TransactionCompleted += TransactionComplete;
            _terminalAdapterHeadless.ReceiptReturned += ReceiptReturned;
            _terminalAdapterHeadless.QuestionAsked += QuestionAsked;
        }

        private void QuestionAsked(Question question)
        {
            // Clears the status line while the question is showing.
            NewMessage(string.Empty);

            _lblQuestion.Text = question.Text;

            // Only three buttons exist, so a question with more than three answers throws on the
            // fourth index. Unused buttons stay hidden as RemoveQuestion left them.
            for (int y = 0; y < question.Answers.Count; y++)
            {
                answerButtons[y].Text = question.Answers[y];
                answerButtons[y].Visible = true;
                // Each call adds one more Click handler, so RemoveQuestion must run before the
                // next question, or a single click would send the answer twice.
                answerButtons[y].Click += AnswerClick;
            }
        }

        private void AnswerClick(object sender, EventArgs e)
        {
            // Hiding the buttons first keeps a second click from sending another answer.
            RemoveQuestion();
            NewMessage("Sending Answer");

            // The button's caption is the answer itself, so the text set in QuestionAsked is what
            // goes back to the adapter.
            _terminalAdapterHeadless.AnswerQuestion(((Button)sender).Text);
        }
        
        private void RemoveQuestion()
        {
            _lblQuestion.Text = string.Empty;

            // Covers all three buttons however many were shown; removing a handler that was never
            // added does nothing.
            for (int y = 0; y < answerButtons.Count; y++)
            {
                answerButtons[y].Visible = false;
                answerButtons[y].Click -= AnswerClick;
            }
        }

        private void ReceiptReturned(Receipt receipt)
        {
            MessageBox.Show(receipt.Text);
        }

        private void TransactionComplete(Transaction transaction)
        {
            RemoveQuestion();
            MessageBox.Show("Transaction complete callback: " + JsonConvert.SerializeObject(transaction, Formatting.Indented));
            MessageBox.Show(string.Format("Transaction Complete : {0}", transaction.Result));
            // Shows the transaction's extra data XML as "name : value" lines in the side panel.
            extraDataTextBox.Text = AdditionalDataUtility.AdditionalDataXmlToFormattedString(transaction.GetExtraData());
        }
        
        private void ErrorOccurred(Error error)
        {
            // Clears any open question so its buttons cannot answer after the failure.
            RemoveQuestion();
            MessageBox.Show(error.ErrorMessage);
        }

        private void startPurchase_Click(object sender, EventArgs e)
        {
            // Amount and, except for Alipay, cashout are parsed with the current culture and rounded
            // to whole units; empty or non-numeric text throws before anything is sent.
            var amount = Convert.ToInt32(double.Parse(_txtAmount.Text));

            // Alipay sends the raw amount text rather than the parsed value, and the info box text
            // as the buyer code. Cashout and surcharge are not read.
            if (alipayRadioButton.Checked)
            {
                var posAlipayPurchaseRequest = new AltPaymentPOSPurchaseRequest(_txtAmount.Text, otherAltPaymentInfoTextBox.Text);
                var result = _terminalAdapterHeadless.PurchaseWithAlternativePayment("alipay", JsonConvert.SerializeObject(posAlipayPurchaseRequest));
                _lblMessages.Text = result  + " check the callback results!";
                return;
            }

            var cashout = Convert.ToInt32(double.Parse(_txtCashout.Text));

            // Neither surcharge option starts checked, so a plain Purchase is sent until the user
            // picks Yes or No; after that, one of them stays checked.
            var shouldPassAdditionalData = _enableSurchargeYes.Checked || _enableSurchargeNo.Checked;

            if (!shouldPassAdditionalData)
            {
                _terminalAdapterHeadless.Purchase(amount, cashout);
                return;
            }


            // Create additionalData json value
            var additionalData = new AdditionalData();
            additionalData.enableSurcharge = _enableSurchargeYes.Checked;
            var jsonSerializerSettings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            
            // The null cardToken is dropped, so choosing No gives
            // {"enableSurcharge":false,"requestCardToken":false}.
            var additionalDataJson = JsonConvert.SerializeObject(additionalData, Formatting.None, jsonSerializerSettings);

            _terminalAdapterHeadless.PurchaseAdditionalData(amount, cashout, additionalDataJson);
        }

        private void startRefund_Click(object sender, EventArgs e)
        {
            if (alipayRadioButton.Checked)
            {
                var posAlipayRefundRequest = new AltPaymentPOSRefundRequest(_txtAmount.Text, otherAltPaymentInfoTextBox.Text);
                var result = _terminalAdapterHeadless.RefundWithAlternativePayment("alipay", JsonConvert.SerializeObject(posAlipayRefundRequest));
                _lblMessages.Text = result + " check the callback results!";
                return;
            }

            // Card refunds take only the amount, parsed and rounded as for a purchase; the cashout
            // box is not read.
            _terminalAdapterHeadless.Refund(Convert.ToInt32(double.Parse(_txtAmount.Text)));
        }
        
        private void attemptCancel_Click(object sender, EventArgs e)
        {
            // The question is cleared locally before the terminal is asked to cancel.
            RemoveQuestion();
            _terminalAdapterHeadless.AttemptCancel();
        }

        private void NewMessage(string message)
        {
            // Serves both as the adapter's NewMessage handler and as the local way to set or clear
            // the status line.
            _lblMessages.Text = message;
        }

        private void buttonC2C_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on an empty string, so nothing is copied when no message is
            // shown.
            if (_lblMessages.Text != string.Empty)
                Clipboard.SetText(_lblMessages.Text);
        }
    }
}
