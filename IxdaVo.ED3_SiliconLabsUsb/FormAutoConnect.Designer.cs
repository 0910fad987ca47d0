namespace IxdaVo.ED3_SiliconLabsUsb
{
    partial class FormAutoConnect
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.Button btnClear;
        private System.IO.Ports.SerialPort serialPort1;
        private System.Windows.Forms.Timer timertimeout;
        private System.Windows.Forms.Timer timerSequence;
        private System.Windows.Forms.Timer timerDiscardData;
        private System.Windows.Forms.Button btnConnectEd3;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.Button btnClosePort;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tbLog = new System.Windows.Forms.TextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timertimeout = new System.Windows.Forms.Timer(this.components);
            this.timerSequence = new System.Windows.Forms.Timer(this.components);
            this.timerDiscardData = new System.Windows.Forms.Timer(this.components);
            this.btnConnectEd3 = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblMsg = new System.Windows.Forms.Label();
            this.btnClosePort = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbLog
            // 
            this.tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLog.BackColor = System.Drawing.Color.White;
            this.tbLog.Location = new System.Drawing.Point(13, 110);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbLog.Size = new System.Drawing.Size(504, 298);
            this.tbLog.TabIndex = 1;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(458, 417);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(59, 23);
            this.btnClear.TabIndex = 2;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 115200;
            this.serialPort1.DtrEnable = true;
            this.serialPort1.RtsEnable = true;
            this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
            this.serialPort1.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.serialPort1_ErrorReceived);
            // 
            // timertimeout
            // 
            this.timertimeout.Interval = 500;
            this.timertimeout.Tick += new System.EventHandler(this.timertimeout_Tick);
            // 
            // timerSequence
            // 
            this.timerSequence.Interval = 10000;
            this.timerSequence.Tick += new System.EventHandler(this.timerSequence_Tick);
            // 
            // timerDiscardData
            // 
            this.timerDiscardData.Interval = 1000;
            this.timerDiscardData.Tick += new System.EventHandler(this.timerDiscardData_Tick);
            // 
            // btnConnectEd3
            // 
            this.btnConnectEd3.Location = new System.Drawing.Point(12, 12);
            this.btnConnectEd3.Name = "btnConnectEd3";
            this.btnConnectEd3.Size = new System.Drawing.Size(125, 52);
            this.btnConnectEd3.TabIndex = 22;
            this.btnConnectEd3.Text = "Connect ED3";
            this.btnConnectEd3.UseVisualStyleBackColor = true;
            this.btnConnectEd3.Click += new System.EventHandler(this.btnConnectEd3_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 443);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(529, 22);
            this.statusStrip1.TabIndex = 24;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblMsg
            // 
            this.lblMsg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMsg.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMsg.Location = new System.Drawing.Point(12, 77);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(504, 23);
            this.lblMsg.TabIndex = 25;
            // 
            // btnClosePort
            // 
            this.btnClosePort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClosePort.Location = new System.Drawing.Point(381, 417);
            this.btnClosePort.Name = "btnClosePort";
            this.btnClosePort.Size = new System.Drawing.Size(71, 23);
            this.btnClosePort.TabIndex = 26;
            this.btnClosePort.Text = "Close Port";
            this.btnClosePort.UseVisualStyleBackColor = true;
            this.btnClosePort.Click += new System.EventHandler(this.btnClosePort_Click);
            // 
            // FormAutoConnect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(529, 465);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tbLog);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.btnConnectEd3);
            this.Controls.Add(this.btnClosePort);
            this.Controls.Add(this.btnClear);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAutoConnect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ED3 Auto Connect";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAutoConnect_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
