/*
 * A Windows Forms window for submitting Easyclaim claim payloads through a
 * TerminalAdapterEasyclaim that the constructor builds once. Picking one of three claim-type radio
 * buttons loads a matching sample XML payload into an editable box, and shows the rights-assigned
 * choice only for bulk bill. Pressing the button reads the edited payload and the optional Mid and
 * Tid text, then picks one of six adapter calls by claim type and by whether either identifier was
 * entered. Outcomes are reported only through message boxes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivolin.Integ;
using Mivolin.Integ.Domain;
using Newtonsoft.Json;

namespace CSharpExample
{
    public class MedicareEasyclaimSimulator:Form
    {
        private readonly TerminalAdapterEasyclaim _easyclaimAdapter;
        private POSInformation _posInfo;

        private Button _btnProcessClaim;
        private TextBox _txtPayload;
        private GroupBox groupBox1;
        private RadioButton _radPartPaid;
        private RadioButton _radBulkBill;
        private RadioButton _radFullyPaid;
        private GroupBox _grbRightsAssigned;
        private RadioButton _radRightsAssignedFalse;
        private RadioButton _radRightsAssignedTrue;
        private TextBox _textBoxMid;
        private Label label1;
        private Label label2;
        private TextBox _textBoxTid;
        private GroupBox groupBox2;
        /// <summary>
        /// Each sample payload is formatted once, when the form is created, with DateTime.Now as
        /// its date of service, written as year-month-day plus the UTC offset, such as a day
        /// followed by +10:00. A form left open across midnight keeps the earlier day unless the
        /// text is edited.
        /// </summary>
        private string payloadBulkbill = String.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
<ns1:bulkBilleClaimingRequest xmlns:ns1=""http://medicareaustralia.gov.au/eclaiming/version-2"">
<claim cevRequestInd=""N"">
<voucher voucherId=""01"" serviceTypeCde=""O"">
<service mbsItemNum=""23"" dateOfService=""{0:yyyy-MM-ddzzz}"" serviceId=""0001""/>
</voucher>
<patient memberNum=""3950120841"" memberRefNum=""1""/>
<servicingProvider providerNum=""2147661H""/>
</claim>
</ns1:bulkBilleClaimingRequest>", DateTime.Now);

        private string payloadPartPaid = String.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
<ns1:patienteClaimingRequest xmlns:ns1=""http://medicareaustralia.gov.au/eclaiming/version-2"">
<claim accountReferenceNum=""123456789"" accountPaidInd=""N"">
<voucher voucherId=""01"" serviceTypeCde=""O"">
<service lspnNum=""1"" dateOfService=""{0:yyyy-MM-ddzzz}"" itemOverrideCde=""AP"" mbsItemNum=""23"" chargeAmount=""10000"" serviceId=""0001""/>
</voucher>
<patient memberNum=""5950086671"" memberRefNum=""1""/>
<servicingProvider providerNum=""2147661H""/>
</claim>
</ns1:patienteClaimingRequest>", DateTime.Now);

        private string payloadFullyPaid = String.Format(@"<?xml version=""1.0"" encoding=""UTF-8""?>
<ns1:patienteClaimingRequest xmlns:ns1=""http://medicareaustralia.gov.au/eclaiming/version-2"">
<claim accountReferenceNum=""123456789"" accountPaidInd=""Y"">
<voucher voucherId=""01"" serviceTypeCde=""O"">
<service lspnNum=""1"" dateOfService=""{0:yyyy-MM-ddzzz}"" itemOverrideCde=""AP"" mbsItemNum=""23"" chargeAmount=""10000"" serviceId=""0001""/>
</voucher>
<patient memberNum=""5950086671"" memberRefNum=""1""/>
<servicingProvider providerNum=""2147661H""/>
</claim>
</ns1:patienteClaimingRequest>", DateTime.Now);
        private IContainer components = null;

        public MedicareEasyclaimSimulator()
        {
            InitializeComponent();
            _posInfo = new POSInformation("ACME", "ACME POS", "1.2.3", "123 Happy Lane");
            // The adapter takes the POSInformation built on the line above, so that object must
            // exist first.
            _easyclaimAdapter = new TerminalAdapterEasyclaim(_posInfo);
            _txtPayload.Text = payloadBulkbill;
            // No claim-type button is checked after InitializeComponent, so this change raises
            // CheckedChanged, which reloads the bulk bill payload and shows the rights group.
            _radBulkBill.Checked = true;

            _textBoxMid.Text = "";
            _textBoxTid.Text = "";
        }

        private void _btnProcessClaim_Click(object sender,EventArgs e)
        {
            ITransactionResult result;
            string payload = _txtPayload.Text;
            string mid = _textBoxMid.Text;
            string tid = _textBoxTid.Text;

            // The three claim-type buttons share one group box, so exactly one is checked; the
            // final else therefore means Fully Paid.
            if (_radBulkBill.Checked)
            {

                // A non-empty Mid or Tid selects the MidTid overload, and both values are passed
                // even if one is empty. Only bulk bill claims pass the rights-assigned flag, which
                // is true when the True button is checked.
                result = ((mid.Length != 0 || tid.Length != 0) ? _easyclaimAdapter.BulkBillClaimMidTid(mid, tid, payload, _radRightsAssignedTrue.Checked) : _easyclaimAdapter.BulkBillClaim(payload, _radRightsAssignedTrue.Checked));

            } else if (_radPartPaid.Checked)
            {
                result = ((mid.Length != 0 || tid.Length != 0) ? _easyclaimAdapter.PartPaidClaimMidTid(mid, tid, payload) : _easyclaimAdapter.PartPaidClaim(payload));
            } else
            {
                result = ((mid.Length != 0 || tid.Length != 0) ? _easyclaimAdapter.FullyPaidClaimMidTid(mid, tid, payload) : _easyclaimAdapter.FullyPaidClaim(payload));
            }

            if (result.ErrorOccurred())
            {
                MessageBox.Show(result.GetError().GetErrorMessage());
            }
            else
            {
                MessageBox.Show(result.GetTransaction().GetStatus());
            }

            // This second box is shown whether or not an error occurred, after the error message
            // or the status.
            MessageBox.Show("Status code: " + result.GetTransaction().GetEasyclaimStatusCode());

        }

        /// <summary>
        /// All three claim-type buttons share this handler. WinForms raises it for both the button
        /// being unchecked and the one being checked, so it runs twice per switch; each run reads
        /// the current state and gives the same result.
        /// </summary>
        private void ClaimType_CheckedChanged(object sender,EventArgs e)
        {
            if (_radBulkBill.Checked)
            {
                _txtPayload.Text = payloadBulkbill;
                _grbRightsAssigned.Visible = true; // only bulkbill claims need this field
            }
            else if (_radPartPaid.Checked)
            {
                _txtPayload.Text = payloadPartPaid;
                _grbRightsAssigned.Visible = false; // this should now be hidden for non-bulkbill claims
            }
            else
            {
                _txtPayload.Text = payloadFullyPaid;
                _grbRightsAssigned.Visible = false; // this should now be hidden for non-bulkbill claims
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls and wires the Click and CheckedChanged handlers. Rights
        /// Assigned starts as True, and the payload box starts with a tab that the constructor
        /// replaces.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnProcessClaim = new System.Windows.Forms.Button();
            this._txtPayload = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._radFullyPaid = new System.Windows.Forms.RadioButton();
            this._radPartPaid = new System.Windows.Forms.RadioButton();
            this._radBulkBill = new System.Windows.Forms.RadioButton();
            this._grbRightsAssigned = new System.Windows.Forms.GroupBox();
            this._radRightsAssignedFalse = new System.Windows.Forms.RadioButton();
            this._radRightsAssignedTrue = new System.Windows.Forms.RadioButton();
            this._textBoxMid = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._textBoxTid = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this._grbRightsAssigned.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnProcessClaim
            // 
            this._btnProcessClaim.Location = new System.Drawing.Point(456, 298);
            this._btnProcessClaim.Name = "_btnProcessClaim";
            this._btnProcessClaim.Size = new System.Drawing.Size(200, 23);
            this._btnProcessClaim.TabIndex = 0;
            this._btnProcessClaim.Text = "Process Claim";
            this._btnProcessClaim.UseVisualStyleBackColor = true;
            this._btnProcessClaim.Click += new System.EventHandler(this._btnProcessClaim_Click);
            // 
            // _txtPayload
            // 
            this._txtPayload.Location = new System.Drawing.Point(161, 13);
            this._txtPayload.Multiline = true;
            this._txtPayload.Name = "_txtPayload";
            this._txtPayload.Size = new System.Drawing.Size(495, 267);
            this._txtPayload.TabIndex = 1;
            this._txtPayload.Text = "\t";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._radFullyPaid);
            this.groupBox1.Controls.Add(this._radPartPaid);
            this.groupBox1.Controls.Add(this._radBulkBill);
            this.groupBox1.Location = new System.Drawing.Point(22, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(118, 99);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Claim Types";
            // 
            // _radFullyPaid
            // 
            this._radFullyPaid.AutoSize = true;
            this._radFullyPaid.Location = new System.Drawing.Point(19, 67);
            this._radFullyPaid.Name = "_radFullyPaid";
            this._radFullyPaid.Size = new System.Drawing.Size(70, 17);
            this._radFullyPaid.TabIndex = 2;
            this._radFullyPaid.TabStop = true;
            this._radFullyPaid.Text = "Fully Paid";
            this._radFullyPaid.UseVisualStyleBackColor = true;
            this._radFullyPaid.CheckedChanged += new System.EventHandler(this.ClaimType_CheckedChanged);
            // 
            // _radPartPaid
            // 
            this._radPartPaid.AutoSize = true;
            this._radPartPaid.Location = new System.Drawing.Point(19, 44);
            this._radPartPaid.Name = "_radPartPaid";
            this._radPartPaid.Size = new System.Drawing.Size(68, 17);
            this._radPartPaid.TabIndex = 1;
            this._radPartPaid.TabStop = true;
            this._radPartPaid.Text = "Part Paid";
            this._radPartPaid.UseVisualStyleBackColor = true;
            this._radPartPaid.CheckedChanged += new System.EventHandler(this.ClaimType_CheckedChanged);
            // 
            // _radBulkBill
            // 
            this._radBulkBill.AutoSize = true;
            this._radBulkBill.Location = new System.Drawing.Point(19, 21);
            this._radBulkBill.Name = "_radBulkBill";
            this._radBulkBill.Size = new System.Drawing.Size(62, 17);
            this._radBulkBill.TabIndex = 0;
            this._radBulkBill.TabStop = true;
            this._radBulkBill.Text = "Bulk Bill";
            this._radBulkBill.UseVisualStyleBackColor = true;
            this._radBulkBill.CheckedChanged += new System.EventHandler(this.ClaimType_CheckedChanged);
            // 
            // _grbRightsAssigned
            // 
            this._grbRightsAssigned.Controls.Add(this._radRightsAssignedFalse);
            this._grbRightsAssigned.Controls.Add(this._radRightsAssignedTrue);
            this._grbRightsAssigned.Location = new System.Drawing.Point(22, 127);
            this._grbRightsAssigned.Name = "_grbRightsAssigned";
            this._grbRightsAssigned.Size = new System.Drawing.Size(118, 76);
            this._grbRightsAssigned.TabIndex = 3;
            this._grbRightsAssigned.TabStop = false;
            this._grbRightsAssigned.Text = "Rights Assigned";
            // 
            // _radRightsAssignedFalse
            // 
            this._radRightsAssignedFalse.AutoSize = true;
            this._radRightsAssignedFalse.Location = new System.Drawing.Point(18, 42);
            this._radRightsAssignedFalse.Name = "_radRightsAssignedFalse";
            this._radRightsAssignedFalse.Size = new System.Drawing.Size(50, 17);
            this._radRightsAssignedFalse.TabIndex = 1;
            this._radRightsAssignedFalse.Text = "False";
            this._radRightsAssignedFalse.UseVisualStyleBackColor = true;
            // 
            // _radRightsAssignedTrue
            // 
            this._radRightsAssignedTrue.AutoSize = true;
            this._radRightsAssignedTrue.Checked = true;
            this._radRightsAssignedTrue.Location = new System.Drawing.Point(18, 19);
            this._radRightsAssignedTrue.Name = "_radRightsAssignedTrue";
            this._radRightsAssignedTrue.Size = new System.Drawing.Size(47, 17);
            this._radRightsAssignedTrue.TabIndex = 0;
            this._radRightsAssignedTrue.TabStop = true;
            this._radRightsAssignedTrue.Text = "True";
            this._radRightsAssignedTrue.UseVisualStyleBackColor = true;
            // 
            // _textBoxMid
            // 
            this._textBoxMid.Location = new System.Drawing.Point(42, 13);
            this._textBoxMid.Name = "_textBoxMid";
            this._textBoxMid.Size = new System.Drawing.Size(69, 20);
            this._textBoxMid.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Mid:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 39);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(25, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Tid:";
            // 
            // _textBoxTid
            // 
            this._textBoxTid.Location = new System.Drawing.Point(42, 36);
            this._textBoxTid.Name = "_textBoxTid";
            this._textBoxTid.Size = new System.Drawing.Size(69, 20);
            this._textBoxTid.TabIndex = 7;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this._textBoxTid);
            this.groupBox2.Controls.Add(this._textBoxMid);
            this.groupBox2.Location = new System.Drawing.Point(22, 218);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(118, 62);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Optional";
            // 
            // MedicareEasyclaimSimulator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(668, 333);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this._grbRightsAssigned);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._txtPayload);
            this.Controls.Add(this._btnProcessClaim);
            this.Name = "MedicareEasyclaimSimulator";
            this.Text = "Medicare Easyclaim Simulator";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this._grbRightsAssigned.ResumeLayout(false);
            this._grbRightsAssigned.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
