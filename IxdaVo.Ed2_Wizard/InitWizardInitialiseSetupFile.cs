/*
 * A wizard page that shows an instrument's setup and calibration values, checks them, and writes
 * them back into the shared InitWizardData. RetrieveAndDisplay fills the controls from FileSetup
 * and FileCalibration, and setting those controls raises change handlers that switch unit captions
 * and enable or disable groups. VerifyAndStoreData runs ValidateFields first and copies the
 * controls back only if every check passes. Alarm levels travel as digit strings without a decimal
 * point, and the US units check box decides whether they carry one or two implied decimals, both
 * when stored and when SetUkUsOptions decodes them. ShowBluetoothOptions must be set before
 * RetrieveAndDisplay, which reads the panel's visibility.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using IxdaVo;

namespace IxdaVo.Ed2_Wizard
{
	/// <summary>
	/// Summary description for InitWizardInitialiseSetupFile.
	/// </summary>
	public class InitWizardInitialiseSetupFile : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The shared wizard state passed to the constructor. This page reads ActionRecommended and
		/// reads and writes FileSetup and FileCalibration, so other pages see its changes through
		/// the same object.
		/// </summary>
		private InitWizardData wizardData=null;

		#region Form objects
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox tbAllowChirp;
		private System.Windows.Forms.CheckBox cbAllowLCDBlanking;
		private System.Windows.Forms.CheckBox cbAllowClearDose;
		private System.Windows.Forms.CheckBox cbAllowPushButtonSetTime;
		private System.Windows.Forms.CheckBox cbAllowStandby;
		private System.Windows.Forms.CheckBox cbAllowBacklight;
		private System.Windows.Forms.CheckBox cbAllowCalDisplay;
		private System.Windows.Forms.Label lblDoseRateAlarmRange;
		private System.Windows.Forms.Label lblDoseAlarmRange;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox tbBackLightBlankingTime;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox tbSampleTime;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbUserText;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbTotalDoseRateAlarmLevel;
		private System.Windows.Forms.TextBox tbLCDBlankingTime;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tbTotalDoseAlarmLevel;
		private System.Windows.Forms.Button btnLoadSavedSetup;
		private System.Windows.Forms.TrackBar trackBarChirp;
        private RadioButton rbCounts;
        private RadioButton rbSv;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblUnitsTotalDose;
		private System.Windows.Forms.Label lblUnitsTotalDoseRate;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox tbSerialNo;
        private GroupBox gbAlarms;
        private CheckBox cbEnableAlarms;
		private Panel panelLcdBlank;
		private Label label10;
		private TextBox tbAlarmSoundLength;
		private Label label16;
		private CheckBox cbAllowButtonBeep;
		private Label label18;
		private Label label34;
		private TextBox tbDateTimeTimeout;
		private Panel panelBluetoothoptions;
		private Panel panel2;
		private CheckBox cbUkDateFormat;
		private CheckBox cbBluetoothEnabled;
		private CheckBox cbDataCardLogging;
        private Label label9;
		private System.ComponentModel.Container components;

		#endregion

		#region Constructor
		
		/// <summary>
		/// Handlers that reach SetUkUsOptions read wizardData, so they must not run before the
		/// assignment below. The designer code sets no value that would raise them.
		/// </summary>
		public InitWizardInitialiseSetupFile(InitWizardData wizData)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			wizardData=wizData;
		}


		/// <summary>
		/// Write only. Hiding the panel also makes RetrieveAndDisplay force logging on and
		/// Bluetooth off.
		/// </summary>
		public bool ShowBluetoothOptions
		{
			set
			{
				panelBluetoothoptions.Visible=value;
			}
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// Validates every field, then copies the page into FileSetup and FileCalibration. It
		/// returns false and shows all range errors together when validation fails, and also
		/// returns false without a message if anything throws while storing.
		/// </summary>
		public bool VerifyAndStoreData()
		{
			bool bRet;
			try
			{
				string strValidationErrors;
				if(ValidateFields(out strValidationErrors))
				{
					// The serial number is stored exactly as typed, for example "0012", not as the
					// parsed number that ValidateFields checked.
					wizardData.FileCalibration.SerialNo=tbSerialNo.Text;
					wizardData.FileSetup.UserText=tbUserText.Text.TrimEnd(null);
					// Sample time, alarm length and the two blanking times are stored as entered,
					// without zero padding. RetrieveAndDisplay strips leading zeros when showing
					// them.
					wizardData.FileSetup.SampleTime=tbSampleTime.Text;
					wizardData.FileSetup.AlarmSoundLength=tbAlarmSoundLength.Text;
						
					// The stored flag is the inverse of the check box. The box is captioned "US
					// (CGS) Units", so UkTimeFormat true means radiological SI units with one
					// decimal place, and false means two decimal places.
					wizardData.FileSetup.UkTimeFormat=!cbUkDateFormat.Checked;
					
					try
					{
						

						// Alarm levels are stored as digit strings with the decimal point removed,
						// as fixed point. In SI mode 999999.9 becomes "9999999" (tenths). In US
						// mode 99999.99 becomes "9999999" (hundredths). At the upper limit of each
						// range both give seven digits. The boxes show a point in every locale, so
						// the levels are read and written in the invariant culture.
						if(wizardData.FileSetup.UkTimeFormat==true)
						{
							// F1 rounds to one decimal before the point is removed. For example,
							// 12.34 becomes "12.3" and then "123", so any further digits that
							// validation accepted are lost.
							wizardData.FileSetup.TotalDoseAlarmLevel =double.Parse(
								tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture).ToString("F1", CultureInfo.InvariantCulture).Replace(".","");

							wizardData.FileSetup.TotalDoseRateAlarmLevel  = double.Parse(
								tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture).ToString("F1", CultureInfo.InvariantCulture).Replace(".","");
						
						}
						else
						{
							// F2 keeps two decimals. For example, 12.5 becomes "12.50" and then
							// "1250". No leading zeros are added here.
							wizardData.FileSetup.TotalDoseAlarmLevel =double.Parse(
								tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture).ToString("F2", CultureInfo.InvariantCulture).Replace(".","");
						
							wizardData.FileSetup.TotalDoseRateAlarmLevel = double.Parse(
								tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture).ToString("F2", CultureInfo.InvariantCulture).Replace(".","");
						}
					}
					catch
					{
						// Any parse failure here falls back to these fixed strings for both levels
						// rather than failing the whole store.
						wizardData.FileSetup.TotalDoseAlarmLevel="9999999";
						wizardData.FileSetup.TotalDoseRateAlarmLevel = "999999";
					}

                    // The alarm fields are still validated and stored while this box is unchecked.
                    // The check box only disables their group.
                    wizardData.FileSetup.EnableAlarms = cbEnableAlarms.Checked;

					wizardData.FileSetup.LCDBlankingTime = tbLCDBlankingTime.Text;
					wizardData.FileSetup.BackLightBlankingTime = tbBackLightBlankingTime.Text;

					// When the Bluetooth panel is hidden, RetrieveAndDisplay has already forced
					// this box on and Bluetooth off, so those forced values are what get stored.
					wizardData.FileSetup.DiskLoggingOnStatus = cbDataCardLogging.Checked;

					// The chirp setting is stored as the track bar index 0 to 9, not as the label
					// text.
					wizardData.FileSetup.AllowChirp = trackBarChirp.Value.ToString();

					wizardData.FileSetup.AllowBackLight	= cbAllowBacklight.Checked;
					wizardData.FileSetup.BluetoothOn	= cbBluetoothEnabled.Checked;
					wizardData.FileSetup.AllowStandby	= cbAllowStandby.Checked;
					wizardData.FileSetup.AllowPushButtonSetTime = cbAllowPushButtonSetTime.Checked;
					wizardData.FileSetup.AllowLCDBlanking = cbAllowLCDBlanking.Checked;
					wizardData.FileSetup.ClearDose		= cbAllowClearDose.Checked;
					wizardData.FileSetup.AllowCalDisplay = cbAllowCalDisplay.Checked;
					// Only rbSv is stored. Counts mode is recorded as DisplaySv false.
					wizardData.FileSetup.DisplaySv	= rbSv.Checked;
					wizardData.FileSetup.ButtonBeep = cbAllowButtonBeep.Checked;

					// The timeout is stored as typed, and RetrieveAndDisplay shows it back without
					// trimming, so leading zeros survive a round trip.
					wizardData.FileSetup.DateTimeTimeout= tbDateTimeTimeout.Text;
                    // Outside a calibration run the PIN code is reset to "0000" on every store.
                    if (wizardData.ActionRecommended != RecommendedAction.Calibrate)
                    {
                        wizardData.FileCalibration.PinCode = "0000";
                    }
					bRet=true;
				}
				else
				{
					bRet=false;
					// Every message that ValidateFields gathered is shown in one dialog, and
					// nothing is written to FileSetup.
					MessageBox.Show("Setup File not created due to the following validation errors:\n"
						+strValidationErrors,"Setup File Validation Errors",
						MessageBoxButtons.OK,MessageBoxIcon.Warning);
				}
			}
			catch
			{
				bRet=false;
			}

			return bRet;
		}

		/// <summary>
		/// Loads the stored setup into the controls. It returns false if any step throws, for
		/// example when a stored alarm level is too short for the decimal point to be inserted.
		/// </summary>
		public bool RetrieveAndDisplay()
		{
			bool bRet;
			try
			{
                // During calibration the serial number comes from the calibration data and cannot
                // be edited here.
                if (wizardData.ActionRecommended == RecommendedAction.Calibrate)
                {
                    tbSerialNo.ReadOnly = true;
                }
                else
                {
                    tbSerialNo.ReadOnly = false;
                }
				// The serial number is shown untrimmed, unlike the numeric setup fields below.
				tbSerialNo.Text = wizardData.FileCalibration.SerialNo;
				// TrimEnd(null) removes trailing white space, matching the trim applied when
				// storing.
				tbUserText.Text = wizardData.FileSetup.UserText.TrimEnd(null);
				// Stored numeric fields carry leading zeros, which are removed for display.
				tbSampleTime.Text = wizardData.FileSetup.SampleTime.TrimStart('0');
				// A stored value of all zeros, such as "00", trims to an empty box, which
				// ValidateFields then reports as out of range.
				tbAlarmSoundLength.Text = wizardData.FileSetup.AlarmSoundLength.TrimStart('0');
				// When this changes the check state, cbUkDateFormat_CheckedChanged runs and
				// SetUkUsOptions refreshes the captions and alarm boxes from the store. An Insert
				// failure there also ends up in the outer catch. The lines below then set the same
				// boxes again.
				cbUkDateFormat.Checked = !wizardData.FileSetup.UkTimeFormat;

				// A change here raises cbEnableAlarms_CheckedChanged, which enables or disables
				// the alarm group to match.
				cbEnableAlarms.Checked = wizardData.FileSetup.EnableAlarms;
				cbAllowClearDose.Checked = wizardData.FileSetup.ClearDose;

						
				// This reverses the fixed-point encoding. Insert(5) restores two decimals:
				// "0012345" becomes "00123.45" and then "123.45". Insert(6) restores one decimal:
				// "0012345" becomes "001234.5" and then "1234.5". The stored string must be at
				// least 5 or 6 characters long.
				if(cbUkDateFormat.Checked)
				{
					tbTotalDoseAlarmLevel.Text = wizardData.FileSetup.TotalDoseAlarmLevel.Insert(5,".").TrimStart('0');

					tbTotalDoseRateAlarmLevel.Text = wizardData.FileSetup.TotalDoseRateAlarmLevel.Insert(5,".").TrimStart('0');
				}
				else
				{
					tbTotalDoseAlarmLevel.Text = wizardData.FileSetup.TotalDoseAlarmLevel.Insert(6,".").TrimStart('0');

					tbTotalDoseRateAlarmLevel.Text = wizardData.FileSetup.TotalDoseRateAlarmLevel.Insert(6,".").TrimStart('0');
				}
				
				tbLCDBlankingTime.Text = wizardData.FileSetup.LCDBlankingTime.TrimStart('0');
				tbBackLightBlankingTime.Text = wizardData.FileSetup.BackLightBlankingTime.TrimStart('0');

				cbDataCardLogging.Checked = wizardData.FileSetup.DiskLoggingOnStatus;
				cbBluetoothEnabled.Checked = wizardData.FileSetup.BluetoothOn;
				// With the Bluetooth options hidden, the stored choices are overridden: logging is
				// always on and Bluetooth always off.
				if(panelBluetoothoptions.Visible==false)
				{
					// In Windows Forms, Visible reads false while any parent is hidden. This
					// branch therefore depends on the page being shown, as well as on what
					// ShowBluetoothOptions set.
					cbDataCardLogging.Checked=true;
					cbBluetoothEnabled.Checked=false;
				}
				
				// A change of Value raises trackBarChirp_ValueChanged, which rewrites the
				// read-only chirp caption. If the value is unchanged, the caption is left as it
				// was.
				try
				{
					// A stored value that is not a number, or is outside the track bar's 0 to 9
					// range, throws and falls back to 0 (Off).
					trackBarChirp.Value = Int32.Parse(wizardData.FileSetup.AllowChirp);
				}
				catch
				{
					trackBarChirp.Value=0;
				}

				cbAllowBacklight.Checked = wizardData.FileSetup.AllowBackLight;
				cbAllowStandby.Checked = wizardData.FileSetup.AllowStandby;
				cbAllowPushButtonSetTime.Checked = wizardData.FileSetup.AllowPushButtonSetTime;
				// A change here raises cbAllowLCDBlanking_CheckedChanged, which enables the LCD
				// off time panel only when blanking is allowed.
				cbAllowLCDBlanking.Checked = wizardData.FileSetup.AllowLCDBlanking;
				cbAllowClearDose.Checked = wizardData.FileSetup.ClearDose;
				cbAllowCalDisplay.Checked = wizardData.FileSetup.AllowCalDisplay;
				cbAllowButtonBeep.Checked=wizardData.FileSetup.ButtonBeep;
				// This field is shown as stored, without the leading-zero trim used for the other
				// numeric fields.
				tbDateTimeTimeout.Text = wizardData.FileSetup.DateTimeTimeout;
				// Both radio buttons share rbSv_CheckedChanged. Selecting rbSv reloads the alarm
				// boxes through SetUkUsOptions, and selecting Counts sets the Counts and CPS
				// captions. The complement is assigned explicitly on the next line.
				rbSv.Checked =  wizardData.FileSetup.DisplaySv ;
				rbCounts.Checked =  !wizardData.FileSetup.DisplaySv ;

				bRet=true;
			}
			catch
			{
				bRet=false;
			}

			return bRet;
		}
		#endregion

		#region Private methods

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on an explicit Dispose. The base call then disposes the
			// child controls.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbUkDateFormat = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rbCounts = new System.Windows.Forms.RadioButton();
            this.rbSv = new System.Windows.Forms.RadioButton();
            this.panelBluetoothoptions = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.cbDataCardLogging = new System.Windows.Forms.CheckBox();
            this.cbBluetoothEnabled = new System.Windows.Forms.CheckBox();
            this.cbAllowClearDose = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.cbAllowButtonBeep = new System.Windows.Forms.CheckBox();
            this.cbAllowPushButtonSetTime = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tbBackLightBlankingTime = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cbAllowLCDBlanking = new System.Windows.Forms.CheckBox();
            this.cbEnableAlarms = new System.Windows.Forms.CheckBox();
            this.gbAlarms = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbAlarmSoundLength = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.lblUnitsTotalDoseRate = new System.Windows.Forms.Label();
            this.lblUnitsTotalDose = new System.Windows.Forms.Label();
            this.tbTotalDoseAlarmLevel = new System.Windows.Forms.TextBox();
            this.tbTotalDoseRateAlarmLevel = new System.Windows.Forms.TextBox();
            this.lblDoseRateAlarmRange = new System.Windows.Forms.Label();
            this.lblDoseAlarmRange = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tbSerialNo = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.trackBarChirp = new System.Windows.Forms.TrackBar();
            this.tbAllowChirp = new System.Windows.Forms.TextBox();
            this.cbAllowStandby = new System.Windows.Forms.CheckBox();
            this.cbAllowCalDisplay = new System.Windows.Forms.CheckBox();
            this.label38 = new System.Windows.Forms.Label();
            this.tbSampleTime = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbUserText = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.panelLcdBlank = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.tbLCDBlankingTime = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbAllowBacklight = new System.Windows.Forms.CheckBox();
            this.tbDateTimeTimeout = new System.Windows.Forms.TextBox();
            this.label34 = new System.Windows.Forms.Label();
            this.btnLoadSavedSetup = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelBluetoothoptions.SuspendLayout();
            this.gbAlarms.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarChirp)).BeginInit();
            this.panelLcdBlank.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox1.Controls.Add(this.cbUkDateFormat);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Controls.Add(this.panelBluetoothoptions);
            this.groupBox1.Controls.Add(this.cbAllowClearDose);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.cbAllowButtonBeep);
            this.groupBox1.Controls.Add(this.cbAllowPushButtonSetTime);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.tbBackLightBlankingTime);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.cbAllowLCDBlanking);
            this.groupBox1.Controls.Add(this.cbEnableAlarms);
            this.groupBox1.Controls.Add(this.gbAlarms);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.tbSerialNo);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.trackBarChirp);
            this.groupBox1.Controls.Add(this.tbAllowChirp);
            this.groupBox1.Controls.Add(this.cbAllowStandby);
            this.groupBox1.Controls.Add(this.cbAllowCalDisplay);
            this.groupBox1.Controls.Add(this.label38);
            this.groupBox1.Controls.Add(this.tbSampleTime);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbUserText);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label20);
            this.groupBox1.Controls.Add(this.panelLcdBlank);
            this.groupBox1.Controls.Add(this.cbAllowBacklight);
            this.groupBox1.Controls.Add(this.tbDateTimeTimeout);
            this.groupBox1.Controls.Add(this.label34);
            this.groupBox1.Location = new System.Drawing.Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(624, 512);
            this.groupBox1.TabIndex = 87;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ED3 Settings";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // cbUkDateFormat
            // 
            this.cbUkDateFormat.Location = new System.Drawing.Point(432, 72);
            this.cbUkDateFormat.Name = "cbUkDateFormat";
            this.cbUkDateFormat.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbUkDateFormat.Size = new System.Drawing.Size(136, 24);
            this.cbUkDateFormat.TabIndex = 139;
            this.cbUkDateFormat.Text = "US (CGS) Units";
            this.cbUkDateFormat.CheckedChanged += new System.EventHandler(this.cbUkDateFormat_CheckedChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.rbCounts);
            this.panel2.Controls.Add(this.rbSv);
            this.panel2.Location = new System.Drawing.Point(180, 67);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(216, 32);
            this.panel2.TabIndex = 137;
            // 
            // rbCounts
            // 
            this.rbCounts.Location = new System.Drawing.Point(134, 5);
            this.rbCounts.Name = "rbCounts";
            this.rbCounts.Size = new System.Drawing.Size(64, 24);
            this.rbCounts.TabIndex = 90;
            this.rbCounts.Text = "Counts";
            this.rbCounts.CheckedChanged += new System.EventHandler(this.rbSv_CheckedChanged);
            // 
            // rbSv
            // 
            this.rbSv.Checked = true;
            this.rbSv.Location = new System.Drawing.Point(6, 5);
            this.rbSv.Name = "rbSv";
            this.rbSv.Size = new System.Drawing.Size(120, 24);
            this.rbSv.TabIndex = 89;
            this.rbSv.TabStop = true;
            this.rbSv.Text = "Radiological Units";
            this.rbSv.CheckedChanged += new System.EventHandler(this.rbSv_CheckedChanged);
            // 
            // panelBluetoothoptions
            // 
            this.panelBluetoothoptions.Controls.Add(this.label9);
            this.panelBluetoothoptions.Controls.Add(this.cbDataCardLogging);
            this.panelBluetoothoptions.Controls.Add(this.cbBluetoothEnabled);
            this.panelBluetoothoptions.Location = new System.Drawing.Point(16, 408);
            this.panelBluetoothoptions.Name = "panelBluetoothoptions";
            this.panelBluetoothoptions.Size = new System.Drawing.Size(592, 32);
            this.panelBluetoothoptions.TabIndex = 136;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(216, 8);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(24, 16);
            this.label9.TabIndex = 138;
            this.label9.Text = "or";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label9.Visible = false;
            // 
            // cbDataCardLogging
            // 
            this.cbDataCardLogging.Checked = true;
            this.cbDataCardLogging.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDataCardLogging.Location = new System.Drawing.Point(8, 4);
            this.cbDataCardLogging.Name = "cbDataCardLogging";
            this.cbDataCardLogging.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbDataCardLogging.Size = new System.Drawing.Size(160, 24);
            this.cbDataCardLogging.TabIndex = 137;
            this.cbDataCardLogging.Text = "Enable Data Logging";
            this.cbDataCardLogging.CheckedChanged += new System.EventHandler(this.cbDataCardLogging_CheckedChanged);
            // 
            // cbBluetoothEnabled
            // 
            this.cbBluetoothEnabled.Checked = true;
            this.cbBluetoothEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbBluetoothEnabled.Location = new System.Drawing.Point(288, 5);
            this.cbBluetoothEnabled.Name = "cbBluetoothEnabled";
            this.cbBluetoothEnabled.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbBluetoothEnabled.Size = new System.Drawing.Size(160, 24);
            this.cbBluetoothEnabled.TabIndex = 136;
            this.cbBluetoothEnabled.Text = "Enable Bluetooth Output";
            this.cbBluetoothEnabled.CheckedChanged += new System.EventHandler(this.cbBluetoothEnabled_CheckedChanged);
            // 
            // cbAllowClearDose
            // 
            this.cbAllowClearDose.Checked = true;
            this.cbAllowClearDose.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowClearDose.Location = new System.Drawing.Point(304, 384);
            this.cbAllowClearDose.Name = "cbAllowClearDose";
            this.cbAllowClearDose.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowClearDose.Size = new System.Drawing.Size(224, 24);
            this.cbAllowClearDose.TabIndex = 132;
            this.cbAllowClearDose.Text = "Allow user to clear accum. dose ";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(304, 320);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(120, 23);
            this.label18.TabIndex = 126;
            this.label18.Text = "Date && Time Timeout";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbAllowButtonBeep
            // 
            this.cbAllowButtonBeep.Checked = true;
            this.cbAllowButtonBeep.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowButtonBeep.Location = new System.Drawing.Point(304, 352);
            this.cbAllowButtonBeep.Name = "cbAllowButtonBeep";
            this.cbAllowButtonBeep.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowButtonBeep.Size = new System.Drawing.Size(168, 24);
            this.cbAllowButtonBeep.TabIndex = 130;
            this.cbAllowButtonBeep.Text = "Click on button press";
            // 
            // cbAllowPushButtonSetTime
            // 
            this.cbAllowPushButtonSetTime.Checked = true;
            this.cbAllowPushButtonSetTime.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowPushButtonSetTime.Location = new System.Drawing.Point(24, 352);
            this.cbAllowPushButtonSetTime.Name = "cbAllowPushButtonSetTime";
            this.cbAllowPushButtonSetTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowPushButtonSetTime.Size = new System.Drawing.Size(224, 24);
            this.cbAllowPushButtonSetTime.TabIndex = 15;
            this.cbAllowPushButtonSetTime.Text = "Allow time to be set when switched on";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(464, 293);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(112, 23);
            this.label12.TabIndex = 20;
            this.label12.Text = "(10 to 99) Seconds";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbBackLightBlankingTime
            // 
            this.tbBackLightBlankingTime.Location = new System.Drawing.Point(424, 293);
            this.tbBackLightBlankingTime.MaxLength = 2;
            this.tbBackLightBlankingTime.Name = "tbBackLightBlankingTime";
            this.tbBackLightBlankingTime.Size = new System.Drawing.Size(32, 20);
            this.tbBackLightBlankingTime.TabIndex = 8;
            this.tbBackLightBlankingTime.Text = "10";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(304, 293);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(128, 23);
            this.label13.TabIndex = 18;
            this.label13.Text = "Backlight Auto Off Time";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbAllowLCDBlanking
            // 
            this.cbAllowLCDBlanking.Checked = true;
            this.cbAllowLCDBlanking.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowLCDBlanking.Location = new System.Drawing.Point(24, 264);
            this.cbAllowLCDBlanking.Name = "cbAllowLCDBlanking";
            this.cbAllowLCDBlanking.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowLCDBlanking.Size = new System.Drawing.Size(168, 24);
            this.cbAllowLCDBlanking.TabIndex = 16;
            this.cbAllowLCDBlanking.Text = "Enable LCD Auto Switch Off";
            this.cbAllowLCDBlanking.CheckedChanged += new System.EventHandler(this.cbAllowLCDBlanking_CheckedChanged);
            // 
            // cbEnableAlarms
            // 
            this.cbEnableAlarms.Checked = true;
            this.cbEnableAlarms.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbEnableAlarms.Location = new System.Drawing.Point(24, 135);
            this.cbEnableAlarms.Name = "cbEnableAlarms";
            this.cbEnableAlarms.Size = new System.Drawing.Size(150, 24);
            this.cbEnableAlarms.TabIndex = 0;
            this.cbEnableAlarms.Text = "Enable Audio Alarms";
            this.cbEnableAlarms.CheckedChanged += new System.EventHandler(this.cbEnableAlarms_CheckedChanged);
            // 
            // gbAlarms
            // 
            this.gbAlarms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.gbAlarms.Controls.Add(this.label10);
            this.gbAlarms.Controls.Add(this.tbAlarmSoundLength);
            this.gbAlarms.Controls.Add(this.label16);
            this.gbAlarms.Controls.Add(this.lblUnitsTotalDoseRate);
            this.gbAlarms.Controls.Add(this.lblUnitsTotalDose);
            this.gbAlarms.Controls.Add(this.tbTotalDoseAlarmLevel);
            this.gbAlarms.Controls.Add(this.tbTotalDoseRateAlarmLevel);
            this.gbAlarms.Controls.Add(this.lblDoseRateAlarmRange);
            this.gbAlarms.Controls.Add(this.lblDoseAlarmRange);
            this.gbAlarms.Controls.Add(this.label4);
            this.gbAlarms.Controls.Add(this.label3);
            this.gbAlarms.Location = new System.Drawing.Point(16, 139);
            this.gbAlarms.Name = "gbAlarms";
            this.gbAlarms.Size = new System.Drawing.Size(592, 101);
            this.gbAlarms.TabIndex = 96;
            this.gbAlarms.TabStop = false;
            this.gbAlarms.Text = "Alarms";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(288, 69);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(120, 23);
            this.label10.TabIndex = 96;
            this.label10.Text = "(1 to 99)  Seconds";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbAlarmSoundLength
            // 
            this.tbAlarmSoundLength.Location = new System.Drawing.Point(176, 69);
            this.tbAlarmSoundLength.MaxLength = 2;
            this.tbAlarmSoundLength.Name = "tbAlarmSoundLength";
            this.tbAlarmSoundLength.Size = new System.Drawing.Size(104, 20);
            this.tbAlarmSoundLength.TabIndex = 94;
            this.tbAlarmSoundLength.Text = "15";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(24, 69);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(112, 23);
            this.label16.TabIndex = 95;
            this.label16.Text = "Alarm Sound Length";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUnitsTotalDoseRate
            // 
            this.lblUnitsTotalDoseRate.Location = new System.Drawing.Point(376, 44);
            this.lblUnitsTotalDoseRate.Name = "lblUnitsTotalDoseRate";
            this.lblUnitsTotalDoseRate.Size = new System.Drawing.Size(200, 23);
            this.lblUnitsTotalDoseRate.TabIndex = 93;
            this.lblUnitsTotalDoseRate.Text = "uSv/h ";
            this.lblUnitsTotalDoseRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUnitsTotalDose
            // 
            this.lblUnitsTotalDose.Location = new System.Drawing.Point(376, 20);
            this.lblUnitsTotalDose.Name = "lblUnitsTotalDose";
            this.lblUnitsTotalDose.Size = new System.Drawing.Size(184, 23);
            this.lblUnitsTotalDose.TabIndex = 92;
            this.lblUnitsTotalDose.Text = "uSv";
            this.lblUnitsTotalDose.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbTotalDoseAlarmLevel
            // 
            this.tbTotalDoseAlarmLevel.Location = new System.Drawing.Point(176, 21);
            this.tbTotalDoseAlarmLevel.MaxLength = 8;
            this.tbTotalDoseAlarmLevel.Name = "tbTotalDoseAlarmLevel";
            this.tbTotalDoseAlarmLevel.Size = new System.Drawing.Size(104, 20);
            this.tbTotalDoseAlarmLevel.TabIndex = 3;
            this.tbTotalDoseAlarmLevel.Text = "999999.9";
            // 
            // tbTotalDoseRateAlarmLevel
            // 
            this.tbTotalDoseRateAlarmLevel.Location = new System.Drawing.Point(176, 45);
            this.tbTotalDoseRateAlarmLevel.MaxLength = 7;
            this.tbTotalDoseRateAlarmLevel.Name = "tbTotalDoseRateAlarmLevel";
            this.tbTotalDoseRateAlarmLevel.Size = new System.Drawing.Size(104, 20);
            this.tbTotalDoseRateAlarmLevel.TabIndex = 4;
            this.tbTotalDoseRateAlarmLevel.Text = "99999.9";
            // 
            // lblDoseRateAlarmRange
            // 
            this.lblDoseRateAlarmRange.Location = new System.Drawing.Point(288, 45);
            this.lblDoseRateAlarmRange.Name = "lblDoseRateAlarmRange";
            this.lblDoseRateAlarmRange.Size = new System.Drawing.Size(88, 23);
            this.lblDoseRateAlarmRange.TabIndex = 61;
            this.lblDoseRateAlarmRange.Text = "(0 to 99999.9)";
            this.lblDoseRateAlarmRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblDoseAlarmRange
            // 
            this.lblDoseAlarmRange.Location = new System.Drawing.Point(288, 21);
            this.lblDoseAlarmRange.Name = "lblDoseAlarmRange";
            this.lblDoseAlarmRange.Size = new System.Drawing.Size(88, 23);
            this.lblDoseAlarmRange.TabIndex = 59;
            this.lblDoseAlarmRange.Text = "(0 to 999999.9)";
            this.lblDoseAlarmRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(168, 23);
            this.label4.TabIndex = 6;
            this.label4.Text = "Total Dose Rate Alarm Level";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(24, 21);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(168, 23);
            this.label3.TabIndex = 4;
            this.label3.Text = "Total Dose Alarm Level";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(256, 23);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(208, 20);
            this.label6.TabIndex = 95;
            this.label6.Text = "(1 to 9999)  (See label on back of ED3)";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbSerialNo
            // 
            this.tbSerialNo.Location = new System.Drawing.Point(184, 23);
            this.tbSerialNo.MaxLength = 4;
            this.tbSerialNo.Name = "tbSerialNo";
            this.tbSerialNo.Size = new System.Drawing.Size(64, 20);
            this.tbSerialNo.TabIndex = 94;
            this.tbSerialNo.Text = "0000";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 71);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 24);
            this.label1.TabIndex = 88;
            this.label1.Text = "LCD Display Units";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trackBarChirp
            // 
            this.trackBarChirp.LargeChange = 1;
            this.trackBarChirp.Location = new System.Drawing.Point(176, 97);
            this.trackBarChirp.Maximum = 9;
            this.trackBarChirp.Name = "trackBarChirp";
            this.trackBarChirp.Size = new System.Drawing.Size(344, 45);
            this.trackBarChirp.TabIndex = 74;
            this.trackBarChirp.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarChirp.ValueChanged += new System.EventHandler(this.trackBarChirp_ValueChanged);
            // 
            // tbAllowChirp
            // 
            this.tbAllowChirp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbAllowChirp.Location = new System.Drawing.Point(528, 110);
            this.tbAllowChirp.MaxLength = 1;
            this.tbAllowChirp.Name = "tbAllowChirp";
            this.tbAllowChirp.ReadOnly = true;
            this.tbAllowChirp.Size = new System.Drawing.Size(80, 13);
            this.tbAllowChirp.TabIndex = 10;
            this.tbAllowChirp.Text = "0";
            // 
            // cbAllowStandby
            // 
            this.cbAllowStandby.Checked = true;
            this.cbAllowStandby.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowStandby.Location = new System.Drawing.Point(24, 320);
            this.cbAllowStandby.Name = "cbAllowStandby";
            this.cbAllowStandby.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowStandby.Size = new System.Drawing.Size(232, 24);
            this.cbAllowStandby.TabIndex = 14;
            this.cbAllowStandby.Text = "Allow user to put ED3 into standby mode";
            // 
            // cbAllowCalDisplay
            // 
            this.cbAllowCalDisplay.Checked = true;
            this.cbAllowCalDisplay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowCalDisplay.Location = new System.Drawing.Point(24, 384);
            this.cbAllowCalDisplay.Name = "cbAllowCalDisplay";
            this.cbAllowCalDisplay.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowCalDisplay.Size = new System.Drawing.Size(272, 24);
            this.cbAllowCalDisplay.TabIndex = 19;
            this.cbAllowCalDisplay.Text = "Display calibration information when switched on";
            // 
            // label38
            // 
            this.label38.Location = new System.Drawing.Point(256, 48);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(120, 23);
            this.label38.TabIndex = 58;
            this.label38.Text = "(1 to 9999)  Seconds";
            this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbSampleTime
            // 
            this.tbSampleTime.Location = new System.Drawing.Point(184, 48);
            this.tbSampleTime.MaxLength = 4;
            this.tbSampleTime.Name = "tbSampleTime";
            this.tbSampleTime.Size = new System.Drawing.Size(64, 20);
            this.tbSampleTime.TabIndex = 1;
            this.tbSampleTime.Text = "100";
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(24, 103);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(168, 16);
            this.label19.TabIndex = 24;
            this.label19.Text = "Chirp Frequency";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "Sample Time";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbUserText
            // 
            this.tbUserText.Location = new System.Drawing.Point(160, 440);
            this.tbUserText.MaxLength = 64;
            this.tbUserText.Multiline = true;
            this.tbUserText.Name = "tbUserText";
            this.tbUserText.Size = new System.Drawing.Size(448, 24);
            this.tbUserText.TabIndex = 0;
            this.tbUserText.Text = "Add any user information here";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(24, 440);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(168, 23);
            this.label5.TabIndex = 0;
            this.label5.Text = "User Text (up to 64 chars)";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(24, 27);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(112, 20);
            this.label20.TabIndex = 4;
            this.label20.Text = "ED3 Serial No:";
            // 
            // panelLcdBlank
            // 
            this.panelLcdBlank.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panelLcdBlank.Controls.Add(this.label11);
            this.panelLcdBlank.Controls.Add(this.tbLCDBlankingTime);
            this.panelLcdBlank.Controls.Add(this.label7);
            this.panelLcdBlank.Location = new System.Drawing.Point(296, 256);
            this.panelLcdBlank.Name = "panelLcdBlank";
            this.panelLcdBlank.Size = new System.Drawing.Size(312, 32);
            this.panelLcdBlank.TabIndex = 90;
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label11.Location = new System.Drawing.Point(168, 7);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(112, 23);
            this.label11.TabIndex = 17;
            this.label11.Text = "(10 to 99) Seconds";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbLCDBlankingTime
            // 
            this.tbLCDBlankingTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tbLCDBlankingTime.Location = new System.Drawing.Point(128, 8);
            this.tbLCDBlankingTime.MaxLength = 2;
            this.tbLCDBlankingTime.Name = "tbLCDBlankingTime";
            this.tbLCDBlankingTime.Size = new System.Drawing.Size(32, 20);
            this.tbLCDBlankingTime.TabIndex = 7;
            this.tbLCDBlankingTime.Text = "60";
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label7.Location = new System.Drawing.Point(8, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(112, 23);
            this.label7.TabIndex = 12;
            this.label7.Text = "LCD Auto Off Time";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbAllowBacklight
            // 
            this.cbAllowBacklight.Checked = true;
            this.cbAllowBacklight.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowBacklight.Location = new System.Drawing.Point(24, 293);
            this.cbAllowBacklight.Name = "cbAllowBacklight";
            this.cbAllowBacklight.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowBacklight.Size = new System.Drawing.Size(192, 24);
            this.cbAllowBacklight.TabIndex = 11;
            this.cbAllowBacklight.Text = "Enable backlight on button press";
            // 
            // tbDateTimeTimeout
            // 
            this.tbDateTimeTimeout.Location = new System.Drawing.Point(424, 320);
            this.tbDateTimeTimeout.MaxLength = 2;
            this.tbDateTimeTimeout.Name = "tbDateTimeTimeout";
            this.tbDateTimeTimeout.Size = new System.Drawing.Size(32, 20);
            this.tbDateTimeTimeout.TabIndex = 124;
            this.tbDateTimeTimeout.Text = "10";
            // 
            // label34
            // 
            this.label34.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label34.Location = new System.Drawing.Point(464, 320);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(120, 23);
            this.label34.TabIndex = 125;
            this.label34.Text = "(1 to 99) Seconds";
            this.label34.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnLoadSavedSetup
            // 
            this.btnLoadSavedSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnLoadSavedSetup.Enabled = false;
            this.btnLoadSavedSetup.Location = new System.Drawing.Point(10, 536);
            this.btnLoadSavedSetup.Name = "btnLoadSavedSetup";
            this.btnLoadSavedSetup.Size = new System.Drawing.Size(140, 23);
            this.btnLoadSavedSetup.TabIndex = 89;
            this.btnLoadSavedSetup.Text = "Load saved setup";
            this.btnLoadSavedSetup.Visible = false;
            this.btnLoadSavedSetup.Click += new System.EventHandler(this.btnLoadSavedSetup_Click);
            // 
            // InitWizardInitialiseSetupFile
            // 
            this.Controls.Add(this.btnLoadSavedSetup);
            this.Controls.Add(this.groupBox1);
            this.Name = "InitWizardInitialiseSetupFile";
            this.Size = new System.Drawing.Size(640, 568);
            this.Load += new System.EventHandler(this.InitWizardInitialiseSetupFile_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panelBluetoothoptions.ResumeLayout(false);
            this.gbAlarms.ResumeLayout(false);
            this.gbAlarms.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarChirp)).EndInit();
            this.panelLcdBlank.ResumeLayout(false);
            this.panelLcdBlank.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the label for the chirp index. The number in brackets doubles at each step from
		/// index 1, so 1, 2, 4 and so on up to 256 at index 9.
		/// </summary>
		private void trackBarChirp_ValueChanged(object sender, System.EventArgs e)
		{
			// The switch has a default, so this initial text is always replaced. Value stays
			// within 0 to 9 because the designer sets Maximum to 9. For example, 4 shows "Medium
			// (8)".
			string strChirp="None";
			switch(trackBarChirp.Value)
			{
				case 0:
					strChirp="Off";
					break;
				case 1:
					strChirp="High (1)";
					break;
				case 2:
					strChirp="High (2)";
					break;
				case 3:
					strChirp="High (4)";
					break;
				case 4:
					strChirp="Medium (8)";
					break;
				case 5:
					strChirp="Medium (16)";
					break;
				case 6:
					strChirp="Medium (32)";
					break;
				case 7:
					strChirp="Low (64)";
					break;
				case 8:
					strChirp="Low (128)";
					break;
				case 9:
					strChirp="Low (256)";
					break;
				default:
					strChirp="Off";
					break;
			}
			// The caption is for display only. VerifyAndStoreData stores trackBarChirp.Value and
			// never reads this box.
			tbAllowChirp.Text = strChirp;
		}

		/// <summary>
		/// Both unit radio buttons share this handler, so it runs for each of them whenever the
		/// selection changes.
		/// </summary>
		private void rbSv_CheckedChanged(object sender, System.EventArgs e)
		{
			// The branch is chosen from rbSv's current state rather than from sender, so either
			// button's event follows the actual selection.
			if(rbSv.Checked)
			{
				// Radiological units take their captions from the SI/US choice, and counts use
				// fixed captions.
				SetUkUsOptions();
			}
			else
			{
				// Counts mode changes only the unit captions. The range hints, the validation
				// limits and the stored encoding still follow cbUkDateFormat.
				lblUnitsTotalDose.Text = "Counts";
				lblUnitsTotalDoseRate.Text = "CPS";
			}
		}

		/// <summary>
		/// Sets the unit captions and range hints for the SI/US choice and reloads both alarm boxes
		/// from the stored values. Any unsaved edits in those two boxes are replaced, and a stored
		/// string that is too short makes Insert throw.
		/// </summary>
		private void SetUkUsOptions()
		{
			if(cbUkDateFormat.Checked)
			{
				lblUnitsTotalDose.Text = "mrem";
				lblUnitsTotalDoseRate.Text = "mrem/h";
				lblDoseAlarmRange.Text = "(0 to 99999.99)";
				lblDoseRateAlarmRange.Text = "(0 to 9999.99)";

				// An all-zero store decodes to ".00": "0000000" becomes "00000.00" and then ".00".
				// The invariant-culture parse in ValidateFields accepts that text as 0.
				tbTotalDoseAlarmLevel.Text = wizardData.FileSetup.TotalDoseAlarmLevel.Insert(5,".").TrimStart('0');

				tbTotalDoseRateAlarmLevel.Text = wizardData.FileSetup.TotalDoseRateAlarmLevel.Insert(5,".").TrimStart('0');
			}
			else
			{
				lblUnitsTotalDose.Text = "uSv";
				lblUnitsTotalDoseRate.Text = "uSv/h";
				lblDoseAlarmRange.Text = "(0 to 999999.9)";
				lblDoseRateAlarmRange.Text = "(0 to 99999.9)";

				// With one decimal, "0000000" becomes "000000.0" and then ".0", which still parses
				// as 0.
				tbTotalDoseAlarmLevel.Text = wizardData.FileSetup.TotalDoseAlarmLevel.Insert(6,".").TrimStart('0');

				tbTotalDoseRateAlarmLevel.Text = wizardData.FileSetup.TotalDoseRateAlarmLevel.Insert(6,".").TrimStart('0');
			}
		}


		/// <summary>
		/// Checks every field and appends one message per failure, so the user sees all problems at
		/// once. The ranges match the stored encodings: one decimal for SI, two decimals in US
		/// units.
		/// </summary>
		private bool ValidateFields(out string strValidationErrors)
		{
			// Each field has its own try, so one bad field adds its message and the remaining
			// checks still run.
			bool bRet=true;
			try
			{
				strValidationErrors="";

				#region Serial No
				// Int32.Parse accepts leading zeros and surrounding spaces, so "0012" passes as
				// 12. The designer default "0000" parses as 0 and fails.
				try
				{
					// Empty, non-numeric or overflowing text makes Parse throw. The catch reports
					// the same range message as an out-of-range value.
					if(Int32.Parse(tbSerialNo.Text)<1 || Int32.Parse(tbSerialNo.Text)>9999)
					{
						strValidationErrors+="\n\nSerial No must be between 1 and 9999";
						bRet=false;
					}
				}
				catch
				{
					strValidationErrors+="\n\nSerial No must be between 1 and 9999";
					bRet=false;
				}
				#endregion

				#region Sample Time
				try
				{
					// MaxLength 4 on the box keeps typed input within four digits, so the upper
					// limit mainly catches values set from the store.
					if(Int32.Parse(tbSampleTime.Text)<1 || Int32.Parse(tbSampleTime.Text)>9999)
					{
						strValidationErrors+="\nSample Time must be between 1 and 9999 seconds";
						bRet=false;
					}
				}
				catch
				{
					strValidationErrors+="\nSample Time must be between 1 and 9999 seconds";
					bRet=false;
				}
				#endregion

				#region Total Dose Alarm
				// The alarm level limits depend on the unit mode: 99999.99 in US units and
				// 999999.9 in SI.
				if(cbUkDateFormat.Checked)
				{
					// double.Parse with its default styles also accepts exponents and thousands
					// separators, so "1e3" and "1,000" both pass as 1000.
					try
					{
						if(double.Parse(tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture)<0 || double.Parse(tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture)>99999.99)
						{
							strValidationErrors+="\nTotal Dose Alarm Level must be between 0 and 99999.99";
							bRet=false;
						}
					}
					catch
					{
						strValidationErrors+="\nTotal Dose Alarm Level must be between 0 and 99999.99";
						bRet=false;
					}
				}
				else
				{
					try
					{
						if(double.Parse(tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture)<0 || double.Parse(tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture)>999999.9)
						{
							strValidationErrors+="\nTotal Dose Alarm Level must be between 0 and 999999.9";
							bRet=false;
						}
					}
					catch
					{
						strValidationErrors+="\nTotal Dose Alarm Level must be between 0 and 999999.9";
						bRet=false;
					}
				}
				#endregion

				#region Total Dose Rate Alarm
				// Each rate limit is one tenth of its dose limit. At the top of the range, 9999.99
				// in US units and 99999.9 in SI both encode to six digits.
				if(cbUkDateFormat.Checked)
				{
					try
					{
						if(double.Parse(tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture)<0 || double.Parse(tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture)>9999.99)
						{
							strValidationErrors+="\nTotal Dose Rate Alarm Level must be between 0 and 9999.99";
							bRet=false;
						}
					}
					catch
					{
						strValidationErrors+="\nTotal Dose Rate Alarm Level must be between 0 and 9999.99";
						bRet=false;
					}
				}
				else
				{
					try
					{
						if(double.Parse(tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture)<0 || double.Parse(tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture)>99999.9)
						{
							strValidationErrors+="\nTotal Dose Rate Alarm Level must be between 0 and 99999.9";
							bRet=false;
						}
					}
					catch
					{
						strValidationErrors+="\nTotal Dose Rate Alarm Level must be between 0 and 99999.9";
						bRet=false;
					}
				}
				#endregion

				#region LCD Blanking Time
				// "5" fails the lower bound here, although the same value is accepted for the
				// alarm length and the date and time timeout.
				try
				{
					// The LCD and backlight timeouts allow 10 to 99 seconds. The alarm length and
					// date/time timeout allow 1 to 99.
					if(Int32.Parse(tbLCDBlankingTime.Text)<10 || Int32.Parse(tbLCDBlankingTime.Text)>99)
					{
						strValidationErrors+="\nLCD blanking time must be between 10 and 99";
						bRet=false;
					}
				}
				catch
				{
					strValidationErrors+="\nLCD blanking time must be between 10 and 99";
					bRet=false;
				}
				#endregion

				#region Backlight Blanking Time
				try
				{
					if(Int32.Parse(tbBackLightBlankingTime.Text)<10 || Int32.Parse(tbBackLightBlankingTime.Text)>99)
					{
						strValidationErrors+="\nBacklight blanking time must be between 10 and 99";
						bRet=false;
					}
				}
				catch
				{
					strValidationErrors+="\nBacklight blanking time must be between 10 and 99";
					bRet=false;
				}
				#endregion

				#region Alarm sound length
				try
				{
					if(Int32.Parse(tbAlarmSoundLength.Text)<1 || Int32.Parse(tbAlarmSoundLength.Text)>99)
					{
						strValidationErrors+="\nAlarm Sound Length must be between 1 and 99 seconds";
						bRet=false;
					}
				}
				catch
				{
					strValidationErrors+="\nAlarm Sound Length must be between 1 and 99 seconds";
					bRet=false;
				}
				#endregion

				#region Date Time timeout
				try
				{
					if(Int32.Parse(tbDateTimeTimeout.Text)<1 || Int32.Parse(tbDateTimeTimeout.Text)>99)
					{
						strValidationErrors+="\nDate & Time Timeout must be between 1 and 99 seconds";
						bRet=false;
					}
				}
				catch
				{
					strValidationErrors+="\nDate & Time Timeout must be between 1 and 99 seconds";
					bRet=false;
				}
				#endregion

			}
			catch(Exception e2)
			{
				// Any messages gathered so far are replaced, not appended, by this single message.
				bRet=false;
				strValidationErrors="Exception validating parameters, "+e2.Message;
			}
			return bRet;
		}

		private void cbEnableAlarms_CheckedChanged(object sender, System.EventArgs e)
		{
			// Disabling the group does not skip validation. An out-of-range level still blocks
			// VerifyAndStoreData while alarms are off.
			if(cbEnableAlarms.Checked)
			{
				gbAlarms.Enabled=true;
			}
			else
			{
				gbAlarms.Enabled=false;
			}
		}

		/// <summary>
		/// The LCD off time can only be edited while LCD auto switch off is enabled.
		/// </summary>
		private void cbAllowLCDBlanking_CheckedChanged(object sender, System.EventArgs e)
		{
			// The LCD off time is still validated and stored while the panel is disabled.
			if(cbAllowLCDBlanking.Checked)
			{
				panelLcdBlank.Enabled=true;
			}
			else
			{
				panelLcdBlank.Enabled=false;
			}
		}

		private void OutputSelection_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void btnLoadSavedSetup_Click(object sender, System.EventArgs e)
		{
		
		}

		private void cbDataCardLogging_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void cbBluetoothEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void cbUkDateFormat_CheckedChanged(object sender, System.EventArgs e)
		{
			// The alarm boxes are reloaded from FileSetup in the new mode, so typed levels are
			// discarded and the stored digits are read again. For example, "0012345" shows as
			// 123.45 in US units and as 1234.5 in SI.
			SetUkUsOptions();
			// In counts mode the captions stay Counts and CPS.
			if(!rbSv.Checked)
				rbSv_CheckedChanged(sender, e);
		}

		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void InitWizardInitialiseSetupFile_Load(object sender, System.EventArgs e)
		{
		
		}
		#endregion

	}
}
