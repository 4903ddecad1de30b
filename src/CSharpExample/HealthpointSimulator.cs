/*
 * Windows Forms test window that builds claim items, previews the request parameters, sends claim,
 * cancel or rebate-estimate transactions through the terminal adapter and appends each result to
 * the response tab. Adding or clearing items rewrites the payload, count and total boxes. Every
 * change to those boxes or the claim fields rebuilds the preview through RefreshUriBox. The two
 * send buttons pick a call by the cancel check box and by whether both optional Mid and Tid fields
 * are filled. A successful result writes its transaction ID into the ref tag box, so a later
 * cancel can reuse it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivolin.Integ;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;


namespace CSharpExample
{
    public partial class HealthpointSimulator : Form
    {
        /// <summary>
        /// Clear replaces this with a fresh instance instead of emptying it.
        /// </summary>
        ClaimItems _claimItems = new ClaimItems();
        private readonly TerminalAdapterHealthpoint _healthpointAdapter;
        private POSInformation _posInfo;

        public HealthpointSimulator()
        {
            InitializeComponent();
            // Set after InitializeComponent has filled the controls with their designer defaults,
            // so the first item added below carries today's date in yyyyMMdd form.
            _txtServiceDate.Text=DateTime.Now.ToString("yyyyMMdd");
            _posInfo = new POSInformation("ACME", "ACME POS", "1.2.3", "123 Happy Lane");
            _healthpointAdapter = new TerminalAdapterHealthpoint(_posInfo);
            // Adds one item from the default field values so the form opens with a ready payload,
            // count and total.
            _btnAddItem_Click(this, new EventArgs());
        }

        /// <summary>
        /// Count and total are parsed with Int32.Parse here, so text that is empty or not a 32-bit
        /// integer throws FormatException or OverflowException before any call is made, whereas the
        /// preview simply skips such values.
        /// </summary>
        private void _btnProcessClaim_Click(object sender, EventArgs e)
        {
            ITransactionResult result;

            // Cancel also sends the ref tag, which the claim calls do not take.
            if (_chkCancel.Checked)
            {
                if (MidAndTidSupplied())
                {
                    result= _healthpointAdapter.CancelMidTid(_txtMid.Text, _txtTid.Text, _txtProviderID.Text, _txtServiceType.Text, Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text),
                                                _txtRefTag.Text, _txtPayload.Text);
                }
                else
                {
                    result = _healthpointAdapter.Cancel(_txtProviderID.Text, _txtServiceType.Text, Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text),
                                                _txtRefTag.Text, _txtPayload.Text);                    
                }   
            }
            else
            {
                if (MidAndTidSupplied())
                {
                    result= _healthpointAdapter.ClaimMidTid(_txtMid.Text, _txtTid.Text, _txtProviderID.Text, _txtServiceType.Text, Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text),
                                                _txtPayload.Text);
                }
                else
                {
                    result = _healthpointAdapter.Claim(_txtProviderID.Text, _txtServiceType.Text, Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text), _txtPayload.Text);                    
                }
            }

            AssembleAndDisplayHealthResult(result);
            
        }

        /// <summary>
        /// Both boxes must hold text; with only one filled, the calls without Mid and Tid are used
        /// and the filled value is ignored.
        /// </summary>
        private bool MidAndTidSupplied()
        {
            return _txtMid.TextLength > 0 && _txtTid.TextLength > 0;
        }

        private void _btnAddItem_Click(object sender, EventArgs e)
        {
            // Fields are stored as typed; an amount that is not a number makes Sum throw in
            // RefreshBoxes after the item has already been added.
            _claimItems.Add(new ClaimItem(_txtAmount.Text, _txtItemCode.Text, _txtServiceRef.Text, _txtPatientID.Text, _txtServiceDate.Text ));
    
            RefreshBoxes();
        }

        private void _btnClear_Click(object sender, EventArgs e)
        {
            _claimItems = new ClaimItems();
            RefreshBoxes();
        }

        /// <summary>
        /// Writing the payload, count and total boxes each raises TextChanged, which runs
        /// RefreshUriBox with a mix of old and new values. The explicit call at the end builds the
        /// preview once all three are current, and also covers the case where no text actually
        /// changed.
        /// </summary>
        private void RefreshBoxes()
        {
            _txtPayload.Text = _claimItems.ToString();
            _txtItemCount.Text = _claimItems.Count();
            _txtTotalAmount.Text = _claimItems.Sum();
            RefreshUriBox(this, new EventArgs());
        }

        /// <summary>
        /// Runs on every TextChanged of the claim fields and the payload. While the count or total
        /// is empty or not a number, as while the user is still typing, the preview is left as it is.
        /// </summary>
        private void RefreshUriBox(object sender, EventArgs e)
        {
            TransactionRequest request;
            int itemCount;
            long totalAmount;
            if (!Int32.TryParse(_txtItemCount.Text, out itemCount) || !Int64.TryParse(_txtTotalAmount.Text, out totalAmount))
            {
                return;
            }

            // The cancel request adds the ref tag; otherwise both requests are built from the same
            // provider, claim details and payload.
            if (_chkCancel.Checked)
            {
                request = new HealthpointTransactionRequest.CancelBuilder()
                    .SetServiceProviderInformation(new ServiceProviderInformation(_txtServiceType.Text, _txtProviderID.Text))
                    .SetClaimDetails(new ClaimDetails(itemCount, totalAmount))
                    .SetRefTag(_txtRefTag.Text)
                    .SetPayload(_txtPayload.Text)
                    .Build();
            }
            else
            {
                request = new HealthpointTransactionRequest.ClaimBuilder()
                    .SetServiceProviderInformation(new ServiceProviderInformation(_txtServiceType.Text, _txtProviderID.Text))
                    .SetClaimDetails(new ClaimDetails(itemCount, totalAmount))
                    .SetPayload(_txtPayload.Text)
                    .Build();
            }
            // Shows the built request's parameters in the read-only box at the top of the Request
            // tab.
            _txtUri.Text = request.RequestParameters;
        }

        /// <summary>
        /// The ref tag row is visible only while cancel is checked, and the preview is rebuilt
        /// because the request type follows the check box.
        /// </summary>
        private void _chkCancel_CheckedChanged(object sender, EventArgs e)
        {
            Boolean cancelSelected = _chkCancel.Checked;
            _lblRefTag.Visible = cancelSelected;
            _txtRefTag.Visible = cancelSelected;
            RefreshUriBox(this, new EventArgs());
        }

        private void _btnRebateEstimate_Click(object sender, EventArgs e)
        {
            ITransactionResult result;

            // With cancel checked this button makes the same cancel calls as Process Claim; only
            // the unchecked path asks for a rebate estimate.
            if (_chkCancel.Checked)
            {
                if (MidAndTidSupplied())
                {
                    result = _healthpointAdapter.CancelMidTid(_txtMid.Text, _txtTid.Text, _txtProviderID.Text, _txtServiceType.Text, 
                                                              Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text),
                                                              _txtRefTag.Text, _txtPayload.Text);
                }
                else
                {
                    result = _healthpointAdapter.Cancel(_txtProviderID.Text, _txtServiceType.Text, 
                                                        Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text),
                                                        _txtRefTag.Text, _txtPayload.Text);
                }
            }
            else
            {
                if (MidAndTidSupplied())
                {
                    result = _healthpointAdapter.RebateEstimateMidTid(_txtMid.Text, _txtTid.Text, _txtProviderID.Text, _txtServiceType.Text, 
                                                                      Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text),
                                                                      _txtPayload.Text);
                }
                else
                {
                    result = _healthpointAdapter.RebateEstimate(_txtProviderID.Text, _txtServiceType.Text, 
                                                                Int32.Parse(_txtItemCount.Text), Int32.Parse(_txtTotalAmount.Text), _txtPayload.Text);
                }
            }

            AssembleAndDisplayHealthResult(result);
        }

        /// <summary>
        /// Output is appended to the response box, so results of successive calls pile up until
        /// Clear Responses empties it. Each block ends with a dashed line, and a message box then
        /// shows the error message or the transaction status.
        /// </summary>
        private void AssembleAndDisplayHealthResult(ITransactionResult result)
        {
            _tabControl.SelectTab("tabResponse");
            // Fetched and cast before the error check but read only on success.
            var transaction = (Transaction)result.GetTransaction();
            
            if (result.ErrorOccurred())
            {
                Error error = (Error) result.GetError();
                _txtResponse.Text += "Error occurred!\r\n";
                _txtResponse.Text += String.Format("Error Message: {0}\r\n", error.ErrorMessage);
                _txtResponse.Text += String.Format("Status Code: {0}\r\n", error.StatusCode);
                
            }
            else
            {
                _txtResponse.Text += String.Format("Final Status: {0}\r\n", transaction.Status);
                _txtResponse.Text += String.Format("Mivolin Transaction ID: {0}\r\n", transaction.ID);
                _txtResponse.Text += String.Format("Healthpoint Transaction ID: {0}\r\n", transaction.HealthpointTransactionID);
                _txtResponse.Text += String.Format("Healthpoint Error Code: {0}\r\n", transaction.HealthpointErrorCode);
                _txtResponse.Text += String.Format("Healthpoint Error Description: {0}\r\n", transaction.HealthpointErrorDescription);

                _txtResponse.Text += String.Format("HealthpointTotalAmount: {0}\r\n", transaction.HealthpointTotalAmount);
                _txtResponse.Text += String.Format("HealthpointSettlementDateTime: {0}\r\n", transaction.HealthpointSettlementDateTime);
                _txtResponse.Text += String.Format("HealthpointTransactionDateTime: {0}\r\n", transaction.HealthpointTransactionDateTime);
                _txtResponse.Text += String.Format("HealthpointTerminalDateTime: {0}\r\n", transaction.HealthpointTerminalDateTime);
                _txtResponse.Text += String.Format("HealthpointMemberNumber: {0}\r\n", transaction.HealthpointMemberNumber);
                _txtResponse.Text += String.Format("HealthpointProviderID: {0}\r\n", transaction.HealthpointProviderId);
                _txtResponse.Text += String.Format("HealthpointServiceType: {0}\r\n", transaction.HealthpointServiceType);
                _txtResponse.Text += String.Format("HealthpointClaimItems: {0}\r\n", transaction.HealthpointClaimItems);
                _txtResponse.Text += String.Format("HealthpointFreeText: {0}\r\n", transaction.HealthpointFreeText);
                _txtResponse.Text += String.Format("HealthpointVoidResponseCode: {0}\r\n", transaction.HealthpointVoidResponseCode);
                _txtResponse.Text += String.Format("HealthpointGapAmount: {0}\r\n", transaction.HealthpointGapAmount);
                _txtResponse.Text += String.Format("HealthpointPhfResponseCode: {0}\r\n", transaction.HealthpointPhfResponseCode);
                _txtResponse.Text += String.Format("HealthpointPhfResponseCodeDescription: {0}\r\n", transaction.HealthpointPhfResponseCodeDescription);
                _txtResponse.Text += String.Format("HealthpointErrorCode: {0}\r\n", transaction.HealthpointErrorCode);
                _txtResponse.Text += String.Format("HealthpointErrorDescription: {0}\r\n", transaction.HealthpointErrorDescription);
                _txtResponse.Text += String.Format("HealthpointHealthFundName: {0}\r\n", transaction.HealthpointHealthFundName);
                _txtResponse.Text += String.Format("HealthPointHealthFundIdentifyingDigits: {0}\r\n", transaction.HealthpointHealthFundIdentifyingDigits);
                _txtResponse.Text += "--------------------------------------------\r\n";
                //Display a list of general status messages received
                _txtResponse.Text += "Status messages:\r\n";
                // The status message header is written even when the list is empty, while the
                // second list gets its header only when it has entries.
                foreach (Mivolin.Integ.Domain.Message message in transaction.Messages)
                {
                    _txtResponse.Text += String.Format("    {0}\r\n", message.Text);
                }
                
                //Display Health Fund information
                _txtResponse.Text += transaction.HealthpointMessages.Count > 0 ? "Healthpoint messages:\r\n" : "";
                foreach (String message in transaction.HealthpointMessages)
                {
                    _txtResponse.Text += String.Format("    {0}\r\n", message);
                }
                // Copying the returned transaction ID into the ref tag box raises its TextChanged,
                // which rebuilds the preview, and leaves the ID ready for a cancel request.
                _txtRefTag.Text = transaction.HealthpointTransactionID;
            }
            _txtResponse.Text += "--------------------------------------------\r\n";

            // The message box is modal and appears only after the response text has been written.
            if (result.ErrorOccurred())
                MessageBox.Show(result.GetError().GetErrorMessage());
            else
                MessageBox.Show(result.GetTransaction().GetStatus());
        }

        private void _btnClearResponsesTab_Click(object sender, EventArgs e)
        {
            // Only the response text is cleared; claim items and the ref tag stay as they are.
            _txtResponse.Text = "";
        }
    }
}
