/*
 * Shows a wizard page that summarises the calibration data read from a card and confirms resetting
 * the accumulated dose. RetrieveAndDisplay copies values from the shared InitWizardData into the
 * controls, and VerifyAndStoreData writes them back along with fixed model settings and the
 * reset-dose flag. The display step should run first, because the stored dates, serial number and
 * PIN are read back from the text boxes it fills. Both methods catch any exception and return
 * false instead of throwing.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;

using IxdaVo.Ed2_DataAccess;

#endregion

namespace IxdaVo.Ed2_Wizard
{
    public class InitWizardResetdose : System.Windows.Forms.UserControl
    {
        #region Attributes

        /// <summary>
        /// Shared wizard state passed in by the constructor; it is the only source and destination
        /// of the data on this page.
        /// </summary>
        InitWizardData wizardData;


        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox gbNextAction;
        private System.Windows.Forms.Label lblPerformCal;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblSerialNo;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.TextBox tbSerialNo;
        private System.Windows.Forms.TextBox tbCalPinCode;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.DateTimePicker dtpCalDate;
        private System.Windows.Forms.DateTimePicker dtpReCalDate;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnLoadSavedCal;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox gbCalPin;
        private System.Windows.Forms.TextBox tbCalDate;
        private System.Windows.Forms.TextBox tbRecalDate;
        /// <summary>
        /// Detector count written to the calibration file; set to 1 in the constructor and not
        /// changed by the code here.
        /// </summary>
        private int nSelectedNoOfDetectors;
        /// <summary>
        /// PIN stored in place of the entered code when the card's calibration PIN is not valid.
        /// </summary>
        readonly string INVALIDPIN="0000";
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructors

        public InitWizardResetdose(InitWizardData wizData)
        {
            InitializeComponent();
            wizardData = wizData;
           
            // default the user to 1 detector
            nSelectedNoOfDetectors =1;

        }

        #endregion

        public bool VerifyAndStoreData()
        {
            bool retVal = false;
            try
            {
                wizardData.FileCalibration.SerialNo = tbSerialNo.Text;
                // Zero-padded to three characters, so 1 becomes "001".
                wizardData.FileCalibration.NoOfDetectors = nSelectedNoOfDetectors.ToString().PadLeft(3,'0');
                wizardData.FileCalibration.ModelType = "ED3-A";
                wizardData.FileCalibration.Detector1Type = "01";
                wizardData.FileCalibration.StartUpMsg = " $Sv/h     $Sv  ";
                
                try
                {
                    // The text boxes hold either a long date string or "Unknown". Parsing
                    // "Unknown" throws, and the catch then stores the fixed 1998 and 1999 dates.
                    wizardData.FileCalibration.CalDate = StringUtilities.ConvertDateToCalFormat(DateTime.Parse(tbCalDate.Text).Date);
                    wizardData.FileCalibration.ReCalDate = StringUtilities.ConvertDateToCalFormat(DateTime.Parse(tbRecalDate.Text).Date);
                }
                catch
                {
                    wizardData.FileCalibration.CalDate = StringUtilities.ConvertDateToCalFormat(new DateTime(1998,1,1));
                    wizardData.FileCalibration.ReCalDate = StringUtilities.ConvertDateToCalFormat(new DateTime(1999,1,1));
                }

                // if cal pin valid then use else disable
                wizardData.CardAnalysisData.CalPinValid = true;
                if (wizardData.CardAnalysisData.CalPinValid)
                {
                    // This is the PIN that DisplayCalPinCode calculated from the serial number,
                    // not the one read from the card.
                    wizardData.FileCalibration.PinCode = tbCalPinCode.Text;
                }
                else
                {
                    wizardData.FileCalibration.PinCode = INVALIDPIN;
                }

                // This flag is the one setting this page exists to record.
                wizardData.FileSetup.ResetDoseOnInsert = true;

                retVal = true;
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }
               
        public bool RetrieveAndDisplay()
        {
            bool retVal = false;
            try
            {
                // Placeholders are set before anything that can throw, so a failure later leaves
                // "Unknown" showing.
                tbCalDate.Text = "Unknown";
                tbRecalDate.Text = "Unknown";


                // The PIN group is visible only when diagnostics are enabled.
                if (wizardData.ShowDiagnostics)
                {
                    gbCalPin.Visible = true;
                }
                else
                {
                    gbCalPin.Visible = false;
                }
                
                lblPerformCal.Text = wizardData.CardAnalysisData.CalPinValid ? "Yes" : "No";

                // The label shows the serial number from the card analysis. The editable box shows
                // the calibration file's serial number, which VerifyAndStoreData writes back.
                lblSerialNo.Text = wizardData.CardAnalysisData.SerialNo; 
                tbSerialNo.Text = wizardData.FileCalibration.SerialNo;
                // If either date fails to convert, the catch resets all four date controls,
                // including any that already converted.
                try
                {
                    tbCalDate.Text = StringUtilities.ConvertDateFromCalFormat(wizardData.FileCalibration.CalDate).ToLongDateString();
                    tbRecalDate.Text = StringUtilities.ConvertDateFromCalFormat(wizardData.FileCalibration.ReCalDate).ToLongDateString();
                    dtpCalDate.Value = StringUtilities.ConvertDateFromCalFormat(wizardData.FileCalibration.CalDate);
                    dtpReCalDate.Value = StringUtilities.ConvertDateFromCalFormat(wizardData.FileCalibration.ReCalDate);
                }
                catch
                {
                    tbCalDate.Text = "Unknown";
                    tbRecalDate.Text = "Unknown";
                    dtpCalDate.Value = new DateTime(1998,1,1);
                    dtpReCalDate.Value = new DateTime(1999,1,1);
                }

                // pin code on the card may be valid for that card!
                // therefore display what is found on card.
                tbCalPinCode.Text = wizardData.FileCalibration.PinCode;

                // the next line will recalculate the true pin from the serial number!
                // this overwrites the pin code found on the card!!!
                DisplayCalPinCode();

                    
                retVal = true;
            }
            catch
            {
                retVal = false;
            }

            return retVal;

        }




        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
			this.lblMsg = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.gbNextAction = new System.Windows.Forms.GroupBox();
			this.lblPerformCal = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblSerialNo = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.tbRecalDate = new System.Windows.Forms.TextBox();
			this.tbCalDate = new System.Windows.Forms.TextBox();
			this.dtpCalDate = new System.Windows.Forms.DateTimePicker();
			this.dtpReCalDate = new System.Windows.Forms.DateTimePicker();
			this.label20 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tbSerialNo = new System.Windows.Forms.TextBox();
			this.gbCalPin = new System.Windows.Forms.GroupBox();
			this.tbCalPinCode = new System.Windows.Forms.TextBox();
			this.label39 = new System.Windows.Forms.Label();
			this.btnLoadSavedCal = new System.Windows.Forms.Button();
			this.gbNextAction.SuspendLayout();
			this.gbCalPin.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblMsg
			// 
			this.lblMsg.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.lblMsg.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblMsg.Location = new System.Drawing.Point(18, 56);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(592, 32);
			this.lblMsg.TabIndex = 4;
			this.lblMsg.Text = "You have chosen to Reset the Accumulated Dose on next power on";
			// 
			// label9
			// 
			this.label9.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Location = new System.Drawing.Point(16, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(592, 24);
			this.label9.TabIndex = 25;
			this.label9.Text = "Reset Accumulated Dose  ";
			this.label9.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// gbNextAction
			// 
			this.gbNextAction.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.gbNextAction.Controls.Add(this.lblPerformCal);
			this.gbNextAction.Controls.Add(this.label3);
			this.gbNextAction.Controls.Add(this.lblSerialNo);
			this.gbNextAction.Controls.Add(this.label6);
			this.gbNextAction.Location = new System.Drawing.Point(8, 80);
			this.gbNextAction.Name = "gbNextAction";
			this.gbNextAction.Size = new System.Drawing.Size(608, 56);
			this.gbNextAction.TabIndex = 86;
			this.gbNextAction.TabStop = false;
			this.gbNextAction.Text = "Current ED3 Summary";
			// 
			// lblPerformCal
			// 
			this.lblPerformCal.Location = new System.Drawing.Point(496, 24);
			this.lblPerformCal.Name = "lblPerformCal";
			this.lblPerformCal.Size = new System.Drawing.Size(36, 24);
			this.lblPerformCal.TabIndex = 7;
			this.lblPerformCal.Text = "xxxx";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(352, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(152, 24);
			this.label3.TabIndex = 6;
			this.label3.Text = "Perform Calibration Enabled:";
			// 
			// lblSerialNo
			// 
			this.lblSerialNo.Location = new System.Drawing.Point(100, 24);
			this.lblSerialNo.Name = "lblSerialNo";
			this.lblSerialNo.Size = new System.Drawing.Size(56, 24);
			this.lblSerialNo.TabIndex = 3;
			this.lblSerialNo.Text = "xxxx";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(20, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 24);
			this.label6.TabIndex = 0;
			this.label6.Text = "ED3 Serial No:";
			// 
			// tbRecalDate
			// 
			this.tbRecalDate.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.tbRecalDate.Location = new System.Drawing.Point(216, 48);
			this.tbRecalDate.MaxLength = 50;
			this.tbRecalDate.Name = "tbRecalDate";
			this.tbRecalDate.ReadOnly = true;
			this.tbRecalDate.Size = new System.Drawing.Size(168, 20);
			this.tbRecalDate.TabIndex = 59;
			this.tbRecalDate.Text = "Unknown";
			this.tbRecalDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// tbCalDate
			// 
			this.tbCalDate.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.tbCalDate.Location = new System.Drawing.Point(216, 24);
			this.tbCalDate.MaxLength = 50;
			this.tbCalDate.Name = "tbCalDate";
			this.tbCalDate.ReadOnly = true;
			this.tbCalDate.Size = new System.Drawing.Size(168, 20);
			this.tbCalDate.TabIndex = 58;
			this.tbCalDate.Text = "Unknown";
			this.tbCalDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label20
			// 
			this.label20.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label20.Location = new System.Drawing.Point(16, 47);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(160, 23);
			this.label20.TabIndex = 55;
			this.label20.Text = "Re-Calibration Date";
			this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label21
			// 
			this.label21.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label21.Location = new System.Drawing.Point(16, 23);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(160, 23);
			this.label21.TabIndex = 54;
			this.label21.Text = "Calibration Date";
			this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gbCalPin
			// 
			this.gbCalPin.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.gbCalPin.Controls.Add(this.tbCalPinCode);
			this.gbCalPin.Controls.Add(this.label39);
			this.gbCalPin.Location = new System.Drawing.Point(323, 51);
			this.gbCalPin.Name = "gbCalPin";
			this.gbCalPin.Size = new System.Drawing.Size(148, 34);
			this.gbCalPin.TabIndex = 89;
			this.gbCalPin.TabStop = false;
			// 
			// tbCalPinCode
			// 
			this.tbCalPinCode.Location = new System.Drawing.Point(83, 10);
			this.tbCalPinCode.MaxLength = 4;
			this.tbCalPinCode.Name = "tbCalPinCode";
			this.tbCalPinCode.ReadOnly = true;
			this.tbCalPinCode.Size = new System.Drawing.Size(40, 20);
			this.tbCalPinCode.TabIndex = 13;
			this.tbCalPinCode.Text = "0000";
			// 
			// label39
			// 
			this.label39.Location = new System.Drawing.Point(12, 12);
			this.label39.Name = "label39";
			this.label39.Size = new System.Drawing.Size(72, 16);
			this.label39.TabIndex = 12;
			this.label39.Text = "Cal Pin Code";
			this.label39.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnLoadSavedCal
			// 
			this.btnLoadSavedCal.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnLoadSavedCal.Enabled = false;
			this.btnLoadSavedCal.Location = new System.Drawing.Point(12, 376);
			this.btnLoadSavedCal.Name = "btnLoadSavedCal";
			this.btnLoadSavedCal.Size = new System.Drawing.Size(140, 23);
			this.btnLoadSavedCal.TabIndex = 88;
			this.btnLoadSavedCal.Text = "Load saved calibration";
			this.btnLoadSavedCal.Visible = false;
			// 
			// InitWizardResetdose
			// 
			this.Controls.Add(this.gbCalPin);
			this.Controls.Add(this.btnLoadSavedCal);
			this.Controls.Add(this.gbNextAction);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.lblMsg);
			this.Name = "InitWizardInitialiseCalFile";
			this.Size = new System.Drawing.Size(624, 408);
			this.gbNextAction.ResumeLayout(false);
			this.gbCalPin.ResumeLayout(false);
			this.gbCalPin.PerformLayout();
			this.ResumeLayout(false);

		}
        #endregion

       /// <summary>
       /// Calculates the PIN from the serial number text, so tbSerialNo must be filled first, as
       /// RetrieveAndDisplay does. The result replaces whatever PIN was shown.
       /// </summary>
       private void DisplayCalPinCode()
        {
				tbCalPinCode.Text = wizardData.FileCalibration.CalcEd2PinCode(tbSerialNo.Text);
        }
    }
}
