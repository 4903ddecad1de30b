namespace CSharpExample
{
    partial class HeadlessSimulator
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._startPurchase = new System.Windows.Forms.Button();
            this._txtAmount = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.otherAltPaymentInfoTextBox = new System.Windows.Forms.TextBox();
            this.paymentTypeLabel = new System.Windows.Forms.Label();
            this.alipayRadioButton = new System.Windows.Forms.RadioButton();
            this.eftposRadioButton = new System.Windows.Forms.RadioButton();
            this.surchargeLabel = new System.Windows.Forms.Label();
            this._enableSurchargeNo = new System.Windows.Forms.RadioButton();
            this._enableSurchargeYes = new System.Windows.Forms.RadioButton();
            this.surchargePanel = new System.Windows.Forms.Panel();
            this._btnRefund = new System.Windows.Forms.Button();
            this._lblCashout = new System.Windows.Forms.Label();
            this._txtCashout = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._lblMessages = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._btnAnswer3 = new System.Windows.Forms.Button();
            this._btnAnswer2 = new System.Windows.Forms.Button();
            this._btnAnswer1 = new System.Windows.Forms.Button();
            this._lblQuestion = new System.Windows.Forms.Label();
            this._btnCancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.extraDataTextBox = new System.Windows.Forms.Label();
            this.buttonC2C = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // _startPurchase
            // 
            this._startPurchase.Location = new System.Drawing.Point(78, 79);
            this._startPurchase.Name = "_startPurchase";
            this._startPurchase.Size = new System.Drawing.Size(66, 23);
            this._startPurchase.TabIndex = 0;
            this._startPurchase.Text = "Purchase";
            this._startPurchase.UseVisualStyleBackColor = true;
            this._startPurchase.Click += new System.EventHandler(this.startPurchase_Click);
            // 
            // _txtAmount
            // 
            this._txtAmount.Location = new System.Drawing.Point(78, 27);
            this._txtAmount.Name = "_txtAmount";
            this._txtAmount.Size = new System.Drawing.Size(48, 20);
            this._txtAmount.TabIndex = 1;
            this._txtAmount.Text = "10008";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.otherAltPaymentInfoTextBox);
            this.groupBox1.Controls.Add(this.paymentTypeLabel);
            this.groupBox1.Controls.Add(this.alipayRadioButton);
            this.groupBox1.Controls.Add(this.eftposRadioButton);
            this.groupBox1.Controls.Add(this.surchargeLabel);
            this.groupBox1.Controls.Add(this.surchargePanel);
            this.groupBox1.Controls.Add(this._btnRefund);
            this.groupBox1.Controls.Add(this._lblCashout);
            this.groupBox1.Controls.Add(this._txtCashout);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._txtAmount);
            this.groupBox1.Controls.Add(this._startPurchase);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(498, 108);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Start Transaction";
            // 
            // otherAltPaymentInfoTextBox
            // 
            this.otherAltPaymentInfoTextBox.Location = new System.Drawing.Point(252, 71);
            this.otherAltPaymentInfoTextBox.Name = "otherAltPaymentInfoTextBox";
            this.otherAltPaymentInfoTextBox.Size = new System.Drawing.Size(117, 20);
            this.otherAltPaymentInfoTextBox.TabIndex = 13;
            // 
            // paymentTypeLabel
            // 
            this.paymentTypeLabel.AutoSize = true;
            this.paymentTypeLabel.Location = new System.Drawing.Point(170, 30);
            this.paymentTypeLabel.Name = "paymentTypeLabel";
            this.paymentTypeLabel.Size = new System.Drawing.Size(75, 13);
            this.paymentTypeLabel.TabIndex = 12;
            this.paymentTypeLabel.Text = "Payment Type";
            // 
            // alipayRadioButton
            // 
            this.alipayRadioButton.AutoSize = true;
            this.alipayRadioButton.Location = new System.Drawing.Point(182, 72);
            this.alipayRadioButton.Name = "alipayRadioButton";
            this.alipayRadioButton.Size = new System.Drawing.Size(53, 17);
            this.alipayRadioButton.TabIndex = 11;
            this.alipayRadioButton.Text = "Alipay";
            this.alipayRadioButton.UseVisualStyleBackColor = true;
            // 
            // eftposRadioButton
            // 
            this.eftposRadioButton.AutoSize = true;
            this.eftposRadioButton.Checked = true;
            this.eftposRadioButton.Location = new System.Drawing.Point(182, 50);
            this.eftposRadioButton.Name = "eftposRadioButton";
            this.eftposRadioButton.Size = new System.Drawing.Size(67, 17);
            this.eftposRadioButton.TabIndex = 10;
            this.eftposRadioButton.TabStop = true;
            this.eftposRadioButton.Text = "EFTPOS";
            this.eftposRadioButton.UseVisualStyleBackColor = true;
            // 
            // surchargeLabel
            // 
            this.surchargeLabel.AutoSize = true;
            this.surchargeLabel.Location = new System.Drawing.Point(400, 30);
            this.surchargeLabel.Name = "surchargeLabel";
            this.surchargeLabel.Size = new System.Drawing.Size(92, 13);
            this.surchargeLabel.TabIndex = 9;
            this.surchargeLabel.Text = "Enable Surcharge";
            // 
            // _enableSurchargeNo
            // 
            this._enableSurchargeNo.AutoSize = true;
            this._enableSurchargeNo.Location = new System.Drawing.Point(0, 22);
            this._enableSurchargeNo.Name = "_enableSurchargeNo";
            this._enableSurchargeNo.Size = new System.Drawing.Size(39, 17);
            this._enableSurchargeNo.TabIndex = 8;
            this._enableSurchargeNo.Text = "No";
            this._enableSurchargeNo.UseVisualStyleBackColor = true;
            // 
            // _enableSurchargeYes
            // 
            this._enableSurchargeYes.AutoSize = true;
            this._enableSurchargeYes.Location = new System.Drawing.Point(0, 0);
            this._enableSurchargeYes.Name = "_enableSurchargeYes";
            this._enableSurchargeYes.Size = new System.Drawing.Size(43, 17);
            this._enableSurchargeYes.TabIndex = 7;
            this._enableSurchargeYes.Text = "Yes";
            this._enableSurchargeYes.UseVisualStyleBackColor = true;
            // 
            // surchargePanel
            // 
            this.surchargePanel.Controls.Add(this._enableSurchargeNo);
            this.surchargePanel.Controls.Add(this._enableSurchargeYes);
            this.surchargePanel.Location = new System.Drawing.Point(412, 50);
            this.surchargePanel.Name = "surchargePanel";
            this.surchargePanel.Size = new System.Drawing.Size(60, 40);
            this.surchargePanel.TabIndex = 14;
            // 
            // _btnRefund
            // 
            this._btnRefund.Location = new System.Drawing.Point(6, 79);
            this._btnRefund.Name = "_btnRefund";
            this._btnRefund.Size = new System.Drawing.Size(66, 23);
            this._btnRefund.TabIndex = 5;
            this._btnRefund.Text = "Refund";
            this._btnRefund.UseVisualStyleBackColor = true;
            this._btnRefund.Click += new System.EventHandler(this.startRefund_Click);
            // 
            // _lblCashout
            // 
            this._lblCashout.AutoSize = true;
            this._lblCashout.Location = new System.Drawing.Point(26, 56);
            this._lblCashout.Name = "_lblCashout";
            this._lblCashout.Size = new System.Drawing.Size(49, 13);
            this._lblCashout.TabIndex = 4;
            this._lblCashout.Text = "Cashout:";
            this._lblCashout.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _txtCashout
            // 
            this._txtCashout.Location = new System.Drawing.Point(78, 53);
            this._txtCashout.Name = "_txtCashout";
            this._txtCashout.Size = new System.Drawing.Size(48, 20);
            this._txtCashout.TabIndex = 3;
            this._txtCashout.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Amount:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lblMessages
            // 
            this._lblMessages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblMessages.Location = new System.Drawing.Point(13, 134);
            this._lblMessages.Name = "_lblMessages";
            this._lblMessages.Size = new System.Drawing.Size(656, 100);
            this._lblMessages.TabIndex = 3;
            this._lblMessages.Text = "Messages";
            this._lblMessages.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._btnAnswer3);
            this.groupBox2.Controls.Add(this._btnAnswer2);
            this.groupBox2.Controls.Add(this._btnAnswer1);
            this.groupBox2.Controls.Add(this._lblQuestion);
            this.groupBox2.Location = new System.Drawing.Point(12, 256);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(657, 150);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Question Box";
            // 
            // _btnAnswer3
            // 
            this._btnAnswer3.Location = new System.Drawing.Point(271, 105);
            this._btnAnswer3.Name = "_btnAnswer3";
            this._btnAnswer3.Size = new System.Drawing.Size(98, 28);
            this._btnAnswer3.TabIndex = 3;
            this._btnAnswer3.UseVisualStyleBackColor = true;
            this._btnAnswer3.Visible = false;
            // 
            // _btnAnswer2
            // 
            this._btnAnswer2.Location = new System.Drawing.Point(147, 105);
            this._btnAnswer2.Name = "_btnAnswer2";
            this._btnAnswer2.Size = new System.Drawing.Size(98, 28);
            this._btnAnswer2.TabIndex = 2;
            this._btnAnswer2.UseVisualStyleBackColor = true;
            this._btnAnswer2.Visible = false;
            // 
            // _btnAnswer1
            // 
            this._btnAnswer1.Location = new System.Drawing.Point(19, 105);
            this._btnAnswer1.Name = "_btnAnswer1";
            this._btnAnswer1.Size = new System.Drawing.Size(98, 28);
            this._btnAnswer1.TabIndex = 1;
            this._btnAnswer1.UseVisualStyleBackColor = true;
            this._btnAnswer1.Visible = false;
            // 
            // _lblQuestion
            // 
            this._lblQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblQuestion.Location = new System.Drawing.Point(6, 16);
            this._lblQuestion.Name = "_lblQuestion";
            this._lblQuestion.Size = new System.Drawing.Size(645, 76);
            this._lblQuestion.TabIndex = 0;
            this._lblQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _btnCancel
            // 
            this._btnCancel.Location = new System.Drawing.Point(570, 422);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(99, 40);
            this._btnCancel.TabIndex = 5;
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this.attemptCancel_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.extraDataTextBox);
            this.groupBox3.Location = new System.Drawing.Point(675, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(323, 450);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Extra Data Box";
            // 
            // extraDataTextBox
            // 
            this.extraDataTextBox.AutoSize = true;
            this.extraDataTextBox.Location = new System.Drawing.Point(23, 27);
            this.extraDataTextBox.Name = "extraDataTextBox";
            this.extraDataTextBox.Size = new System.Drawing.Size(55, 13);
            this.extraDataTextBox.TabIndex = 0;
            this.extraDataTextBox.Text = "Extra data";
            // 
            // buttonC2C
            // 
            this.buttonC2C.Location = new System.Drawing.Point(12, 422);
            this.buttonC2C.Name = "buttonC2C";
            this.buttonC2C.Size = new System.Drawing.Size(106, 40);
            this.buttonC2C.TabIndex = 6;
            this.buttonC2C.Text = "Copy To Clipboard";
            this.buttonC2C.UseVisualStyleBackColor = true;
            this.buttonC2C.Click += new System.EventHandler(this.buttonC2C_Click);
            // 
            // HeadlessSimulator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1004, 470);
            this.Controls.Add(this.buttonC2C);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this._lblMessages);
            this.Controls.Add(this.groupBox1);
            this.Name = "HeadlessSimulator";
            this.Text = "HeadlessSimulator";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
