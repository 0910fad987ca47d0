/*
 * A settings page for an ED3 setup record, converting between a SetupFile and its form controls in
 * both directions. EnableControl copies a record and a serial number into the controls, turning
 * the stored fixed-point alarm levels into decimal text and stripping leading zeros.
 * VerifyAndGetData runs ValidateFields and, only when every field passes, builds a new SetupFile
 * from the controls, which GetSetupFile then returns. The setupFile field is the only state the
 * two directions share. The event handlers keep the page consistent: the chirp caption follows the
 * track bar, the unit labels follow the radio buttons, and the alarm group and LCD panel are
 * enabled by their checkboxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_RealTimeDataController
{
    /// <summary>
    /// Setup the setup file - read from ED2 and preset to current setting
    /// </summary>
    public class InitWizardInitialiseSetupFile : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Read-only caption box that trackBarChirp_ValueChanged writes a description into; the
        /// saved AllowChirp value comes from trackBarChirp, never from this text.
        /// </summary>
        private System.Windows.Forms.TextBox tbAllowChirp;
        private System.Windows.Forms.CheckBox cbAllowLCDBlanking;
        private System.Windows.Forms.CheckBox cbAllowClearDose;
        private System.Windows.Forms.CheckBox cbAllowPushButtonSetTime;
        private System.Windows.Forms.CheckBox cbAllowStandby;
        private System.Windows.Forms.CheckBox cbAllowBacklight;
        private System.Windows.Forms.CheckBox cbAllowCalDisplay;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label39;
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
        /// <summary>
        /// Range 0 to 9 with steps of 1; its integer Value is what gets saved and loaded as
        /// AllowChirp.
        /// </summary>
        private System.Windows.Forms.TrackBar trackBarChirp;
        private System.Windows.Forms.RadioButton rbCounts;
        private System.Windows.Forms.RadioButton rbSv;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Read-only and filled only by EnableControl, yet ValidateFields still checks it, so the
        /// designer default "0000" parses to 0 and fails until a real serial number is loaded.
        /// </summary>
        private System.Windows.Forms.TextBox tbSerialNo;
        /// <summary>
        /// Enabled and disabled by cbEnableAlarms; disabling it greys the levels but does not skip
        /// their validation or saving.
        /// </summary>
        private System.Windows.Forms.GroupBox gbAlarms;
        private System.Windows.Forms.CheckBox cbEnableAlarms;
        /// <summary>
        /// Holds the LCD timeout box and its labels so cbAllowLCDBlanking can enable or disable
        /// them together.
        /// </summary>
        private System.Windows.Forms.Panel panelLcdBlank;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox tbAlarmSoundLength;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.CheckBox cbAllowButtonBeep;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.TextBox tbDateTimeTimeout;

        private System.Windows.Forms.Panel panel2;

        /// <summary>
        /// Checked means the record's UkTimeFormat is false, in both load and save.
        /// </summary>
        private System.Windows.Forms.CheckBox cbUkDateFormat;
        private System.Windows.Forms.CheckBox cbDataCardLogging;
        private System.Windows.Forms.CheckBox cbBluetoothEnabled;
        /// <summary>
        /// Null until the first successful VerifyAndGetData; each later success replaces it with a
        /// fresh object rather than updating the old one.
        /// </summary>
        private IxdaVo.Ed2_Tools.SetupFile setupFile;
        private System.Windows.Forms.Label lblUnitsTotalDoseRate;
        private System.Windows.Forms.Label lblUnitsTotalDose;
        private System.Windows.Forms.Label label9;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Constructor
        /// </summary>
        public InitWizardInitialiseSetupFile()
        {
            // Until EnableControl runs, the page shows the designer defaults, such as sample time
            // 100, alarms enabled and a serial number of "0000".
            InitializeComponent();
           
        }
        /// <summary>
        /// Get the Setup File
        /// </summary>
        /// <returns></returns>
        public SetupFile GetSetupFile()
        {
            // Returns the record built by the last successful VerifyAndGetData, or null if none
            // has succeeded yet, so VerifyAndGetData must be called first.
            return this.setupFile;
        }
        /// <summary>
        /// Validate fields and create a setup file
        /// </summary>
        /// <returns></returns>
        public bool VerifyAndGetData()
        {
            bool bSuccess = false;
            try
            {
                // ValidateFields clears this and appends one line per bad field; it is only shown
                // when validation fails.
                string strErrorText = "";

                // The record is only rebuilt when every field validates. When validation fails,
                // setupFile keeps whatever value it held before, and GetSetupFile returns that.
                if (ValidateFields(ref strErrorText))
                {
                    // A new record is created each time, so any SetupFile reference handed out
                    // earlier is not changed by this call.
                    setupFile = new SetupFile();


                    // Numeric fields are stored as the raw text the user entered; only the alarm
                    // levels are reformatted.
                    setupFile.UserText = tbUserText.Text.TrimEnd();
                    setupFile.SampleTime = tbSampleTime.Text;
                    setupFile.AlarmSoundLength = tbAlarmSoundLength.Text;
                    try
                    {
                        // Alarm levels are stored as fixed-point strings with one implied decimal
                        // place: "F1" rounds to one digit and the point is removed, so 12.34
                        // becomes "12.3" and is stored as "123". No leading zeros are added here,
                        // although EnableControl reads the value back assuming the point belongs
                        // after the sixth character.
                        setupFile.TotalDoseAlarmLevel = double.Parse(tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture).ToString("F1", CultureInfo.InvariantCulture).Replace(".", "");
                        setupFile.TotalDoseRateAlarmLevel = double.Parse(tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture).ToString("F1", CultureInfo.InvariantCulture).Replace(".", "");
                    }
                    catch
                    {
                        // These values are only reached if parsing fails after ValidateFields
                        // passed. The dose level gets seven nines and the rate level six.
                        setupFile.TotalDoseAlarmLevel = "9999999";
                        setupFile.TotalDoseRateAlarmLevel = "999999";

                    }
                    // The alarm levels above are saved whether or not this box is ticked.
                    setupFile.EnableAlarms = this.cbEnableAlarms.Checked;

                    setupFile.LCDBlankingTime = tbLCDBlankingTime.Text;
                    setupFile.BackLightBlankingTime = tbBackLightBlankingTime.Text;
                    setupFile.DiskLoggingOnStatus = cbDataCardLogging.Checked;

                    //Chirp Setup
                    setupFile.AllowChirp = trackBarChirp.Value.ToString();

                    // The boolean options are copied straight from their checkboxes with no
                    // conversion.
                    setupFile.AllowBackLight = cbAllowBacklight.Checked;
                    setupFile.BluetoothOn = cbBluetoothEnabled.Checked;
                    setupFile.AllowStandby = cbAllowStandby.Checked;
                    setupFile.AllowPushButtonSetTime = cbAllowPushButtonSetTime.Checked;
                    setupFile.AllowLCDBlanking = cbAllowLCDBlanking.Checked;
                    setupFile.ClearDose = cbAllowClearDose.Checked;
                    setupFile.AllowCalDisplay = cbAllowCalDisplay.Checked;
                    // rbSv and rbCounts share panel2, so exactly one is checked and this single
                    // flag records which: true for uSv, false for Counts.
                    setupFile.DisplaySv = this.rbSv.Checked;

                    setupFile.ButtonBeep = cbAllowButtonBeep.Checked;
                    // Saved as typed, for example "10"; EnableControl puts it back without
                    // trimming.
                    setupFile.DateTimeTimeout = tbDateTimeTimeout.Text;
                    // The record's UkTimeFormat is the inverse of this checkbox, and EnableControl
                    // applies the same inversion, so a setting passes through a load and save
                    // unchanged.
                    setupFile.UkTimeFormat = !this.cbUkDateFormat.Checked;
                   
                    
                    // Reached only after every field has been copied, so a true result means
                    // setupFile is fully filled.
                    bSuccess = true;

                }
                else
                {
                    bSuccess = false;
                    // strErrorText already holds one line per failing field, so for example a
                    // sample time of "0" and an LCD time of "5" produce two lines in this box.
                    MessageBox.Show("Setup File not constructed due to the following validation errors:\n" + strErrorText,
                        "Setup File Validation Errors", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

                }
            }
            catch
            {
                // Any exception while building the record is reported only as a false return, with
                // no message shown, and setupFile may be left partly filled.
                bSuccess = false;

            }

            // False here means either a validation failure, which was shown to the user, or an
            // exception, which was not.
            return bSuccess;
        }
        /// <summary>
        /// Show all the controls
        /// </summary>
        /// <param name="setupFileOriginal"></param>
        /// <returns></returns>
        public bool EnableControl(SetupFile setupFileOriginal, string  serialNo)
        {
            // Stays false unless every control was filled without an exception.
            bool bSuccess = false;

            // Set before the try, so the page is enabled even when loading fails; controls filled
            // before the failure keep their new values.
            this.Enabled = true;

            try
            {  
                //Data
                this.tbSerialNo.ReadOnly = true;
                // Shown as given, with no checks here; its range is only tested when
                // ValidateFields runs.
                this.tbSerialNo.Text = serialNo;
                // Throws if UserText is null; the catch below turns that into a false return.
                this.tbUserText.Text = setupFileOriginal.UserText.TrimEnd();
                // Stored numeric fields may carry leading zeros; these are stripped for display. A
                // value of all zeros becomes an empty box and then fails validation.
                this.tbSampleTime.Text = setupFileOriginal.SampleTime.TrimStart('0');
                this.tbAlarmSoundLength.Text = setupFileOriginal.AlarmSoundLength.TrimStart('0');
                // Setting Checked raises cbEnableAlarms_CheckedChanged when the value changes, so
                // the alarm group's enabled state follows the record.
                this.cbEnableAlarms.Checked = setupFileOriginal.EnableAlarms;
                // The stored level is a fixed-point string with an implied decimal after the sixth
                // character, so "0001234" becomes "000123.4" and then "123.4" once the leading
                // zeros go. A value shorter than six characters makes Insert throw, which lands in
                // the outer catch and returns false.
                this.tbTotalDoseAlarmLevel.Text = setupFileOriginal.TotalDoseAlarmLevel.Insert(6, ".").TrimStart('0');
                // Same layout as the dose level: "0000500" becomes "000050.0" and then "50.0".
                // "0000000" becomes ".0", which still parses as 0 with the invariant culture.
                this.tbTotalDoseRateAlarmLevel.Text = setupFileOriginal.TotalDoseRateAlarmLevel.Insert(6, ".").TrimStart('0');

                // Both levels holding seven nines is read as meaning the alarms are off, so the
                // checkbox is cleared even when the record says EnableAlarms. This test runs after
                // EnableAlarms is copied so that it can override it.
                if ((setupFileOriginal.TotalDoseAlarmLevel == "9999999")
                    && (setupFileOriginal.TotalDoseRateAlarmLevel == "9999999"))
                {
                    this.cbEnableAlarms.Checked = false;
                }

                this.tbLCDBlankingTime.Text = setupFileOriginal.LCDBlankingTime.TrimStart('0');
                this.tbBackLightBlankingTime.Text = setupFileOriginal.BackLightBlankingTime.TrimStart('0');
                // The handlers for this checkbox and the next do nothing, so setting them changes
                // no other control.
                this.cbDataCardLogging.Checked = setupFileOriginal.DiskLoggingOnStatus;
                this.cbBluetoothEnabled.Checked = setupFileOriginal.BluetoothOn;
   

                try
                {
                    // The track bar runs from 0 to 9. A value that does not parse falls back to 0.
                    // A number that parses but lies outside 0 to 9 makes the Value setter throw,
                    // which the catch also turns into 0.
                    this.trackBarChirp.Value = int.Parse(setupFileOriginal.AllowChirp);
                }
                catch
                {
                    this.trackBarChirp.Value = 0;

                }
                this.cbAllowBacklight.Checked = setupFileOriginal.AllowBackLight;
                this.cbAllowStandby.Checked = setupFileOriginal.AllowStandby;
                this.cbAllowPushButtonSetTime.Checked = setupFileOriginal.AllowPushButtonSetTime;
                // Changing this raises cbAllowLCDBlanking_CheckedChanged, which greys or enables
                // the LCD timeout panel to match.
                this.cbAllowLCDBlanking.Checked = setupFileOriginal.AllowLCDBlanking;
                this.cbAllowClearDose.Checked = setupFileOriginal.ClearDose;
                this.cbAllowCalDisplay.Checked = setupFileOriginal.AllowCalDisplay;
              

                // Copied straight from the record, like the other boolean options.
                this.cbAllowButtonBeep.Checked = setupFileOriginal.ButtonBeep;
                // Unlike the other numeric fields, leading zeros are not stripped here. int.Parse
                // still accepts them, so validation is unaffected.
                this.tbDateTimeTimeout.Text = setupFileOriginal.DateTimeTimeout;
                // This is the inverse of the mapping in VerifyAndGetData; the two must stay
                // matched.
                this.cbUkDateFormat.Checked = !setupFileOriginal.UkTimeFormat;

                // Both radio buttons are set explicitly because they share a panel and their
                // CheckedChanged handler updates the unit labels.
                this.rbSv.Checked = setupFileOriginal.DisplaySv;
                this.rbCounts.Checked = !setupFileOriginal.DisplaySv;


                // Only reached when every assignment above succeeded.
                bSuccess = true;

            }
            catch
            {
                // No message is shown, so a caller seeing false must report the failure itself.
                bSuccess = false;


            }


            return bSuccess;
        }

        #region "Components"

        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // True when called through Dispose rather than from a finaliser; only then are the
            // designer components released.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // Always runs, so the base control is disposed in both cases.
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
            this.label18 = new System.Windows.Forms.Label();
            this.cbAllowButtonBeep = new System.Windows.Forms.CheckBox();
            this.cbAllowPushButtonSetTime = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.tbBackLightBlankingTime = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cbAllowLCDBlanking = new System.Windows.Forms.CheckBox();
            this.cbAllowClearDose = new System.Windows.Forms.CheckBox();
            this.cbEnableAlarms = new System.Windows.Forms.CheckBox();
            this.gbAlarms = new System.Windows.Forms.GroupBox();
            this.lblUnitsTotalDose = new System.Windows.Forms.Label();
            this.lblUnitsTotalDoseRate = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tbAlarmSoundLength = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.tbTotalDoseAlarmLevel = new System.Windows.Forms.TextBox();
            this.tbTotalDoseRateAlarmLevel = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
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
            this.cbDataCardLogging = new System.Windows.Forms.CheckBox();
            this.cbBluetoothEnabled = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.gbAlarms.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarChirp)).BeginInit();
            this.panelLcdBlank.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbUkDateFormat);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.cbAllowButtonBeep);
            this.groupBox1.Controls.Add(this.cbAllowPushButtonSetTime);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.tbBackLightBlankingTime);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.cbAllowLCDBlanking);
            this.groupBox1.Controls.Add(this.cbAllowClearDose);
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
            this.groupBox1.Controls.Add(this.cbDataCardLogging);
            this.groupBox1.Controls.Add(this.cbBluetoothEnabled);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(624, 456);
            this.groupBox1.TabIndex = 87;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ED3 Settings";
            // 
            // cbUkDateFormat
            // 
            this.cbUkDateFormat.Checked = true;
            this.cbUkDateFormat.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbUkDateFormat.Location = new System.Drawing.Point(432, 72);
            this.cbUkDateFormat.Name = "cbUkDateFormat";
            this.cbUkDateFormat.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbUkDateFormat.Size = new System.Drawing.Size(136, 24);
            this.cbUkDateFormat.TabIndex = 139;
            this.cbUkDateFormat.Text = "mrem";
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
            this.rbSv.Text = "uSv";
            this.rbSv.CheckedChanged += new System.EventHandler(this.rbSv_CheckedChanged);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(304, 304);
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
            this.cbAllowButtonBeep.Location = new System.Drawing.Point(304, 336);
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
            this.cbAllowPushButtonSetTime.Location = new System.Drawing.Point(24, 336);
            this.cbAllowPushButtonSetTime.Name = "cbAllowPushButtonSetTime";
            this.cbAllowPushButtonSetTime.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowPushButtonSetTime.Size = new System.Drawing.Size(224, 24);
            this.cbAllowPushButtonSetTime.TabIndex = 15;
            this.cbAllowPushButtonSetTime.Text = "Allow time to be set when switched on";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(464, 274);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(112, 23);
            this.label12.TabIndex = 20;
            this.label12.Text = "(10 to 99) Seconds";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbBackLightBlankingTime
            // 
            this.tbBackLightBlankingTime.Location = new System.Drawing.Point(424, 276);
            this.tbBackLightBlankingTime.MaxLength = 2;
            this.tbBackLightBlankingTime.Name = "tbBackLightBlankingTime";
            this.tbBackLightBlankingTime.Size = new System.Drawing.Size(32, 20);
            this.tbBackLightBlankingTime.TabIndex = 8;
            this.tbBackLightBlankingTime.Text = "10";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(304, 275);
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
            this.cbAllowLCDBlanking.Location = new System.Drawing.Point(24, 248);
            this.cbAllowLCDBlanking.Name = "cbAllowLCDBlanking";
            this.cbAllowLCDBlanking.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowLCDBlanking.Size = new System.Drawing.Size(168, 24);
            this.cbAllowLCDBlanking.TabIndex = 16;
            this.cbAllowLCDBlanking.Text = "Enable LCD Auto Switch Off";
            this.cbAllowLCDBlanking.CheckedChanged += new System.EventHandler(this.cbAllowLCDBlanking_CheckedChanged);
            // 
            // cbAllowClearDose
            // 
            this.cbAllowClearDose.Checked = true;
            this.cbAllowClearDose.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAllowClearDose.Location = new System.Drawing.Point(304, 368);
            this.cbAllowClearDose.Name = "cbAllowClearDose";
            this.cbAllowClearDose.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowClearDose.Size = new System.Drawing.Size(256, 24);
            this.cbAllowClearDose.TabIndex = 132;
            this.cbAllowClearDose.Text = "Allow user to clear accum. dose";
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
            this.gbAlarms.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbAlarms.Controls.Add(this.lblUnitsTotalDose);
            this.gbAlarms.Controls.Add(this.lblUnitsTotalDoseRate);
            this.gbAlarms.Controls.Add(this.label10);
            this.gbAlarms.Controls.Add(this.tbAlarmSoundLength);
            this.gbAlarms.Controls.Add(this.label16);
            this.gbAlarms.Controls.Add(this.tbTotalDoseAlarmLevel);
            this.gbAlarms.Controls.Add(this.tbTotalDoseRateAlarmLevel);
            this.gbAlarms.Controls.Add(this.label8);
            this.gbAlarms.Controls.Add(this.label39);
            this.gbAlarms.Controls.Add(this.label4);
            this.gbAlarms.Controls.Add(this.label3);
            this.gbAlarms.Location = new System.Drawing.Point(16, 139);
            this.gbAlarms.Name = "gbAlarms";
            this.gbAlarms.Size = new System.Drawing.Size(592, 98);
            this.gbAlarms.TabIndex = 96;
            this.gbAlarms.TabStop = false;
            this.gbAlarms.Text = "Alarms";
            // 
            // lblUnitsTotalDose
            // 
            this.lblUnitsTotalDose.Location = new System.Drawing.Point(384, 21);
            this.lblUnitsTotalDose.Name = "lblUnitsTotalDose";
            this.lblUnitsTotalDose.Size = new System.Drawing.Size(184, 23);
            this.lblUnitsTotalDose.TabIndex = 98;
            this.lblUnitsTotalDose.Text = "(uSv, mrem)";
            this.lblUnitsTotalDose.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUnitsTotalDoseRate
            // 
            this.lblUnitsTotalDoseRate.Location = new System.Drawing.Point(384, 46);
            this.lblUnitsTotalDoseRate.Name = "lblUnitsTotalDoseRate";
            this.lblUnitsTotalDoseRate.Size = new System.Drawing.Size(200, 23);
            this.lblUnitsTotalDoseRate.TabIndex = 97;
            this.lblUnitsTotalDoseRate.Text = "(uSv/h , mrem/h)";
            this.lblUnitsTotalDoseRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblUnitsTotalDoseRate.Visible = false;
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
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(288, 45);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(88, 23);
            this.label8.TabIndex = 61;
            this.label8.Text = "(0 to 99999.9)";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label39
            // 
            this.label39.Location = new System.Drawing.Point(288, 21);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(88, 23);
            this.label39.TabIndex = 59;
            this.label39.Text = "(0 to 999999.9)";
            this.label39.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.tbSerialNo.ReadOnly = true;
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
            this.cbAllowStandby.Location = new System.Drawing.Point(24, 304);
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
            this.cbAllowCalDisplay.Location = new System.Drawing.Point(24, 368);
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
            this.tbUserText.Location = new System.Drawing.Point(160, 424);
            this.tbUserText.MaxLength = 64;
            this.tbUserText.Multiline = true;
            this.tbUserText.Name = "tbUserText";
            this.tbUserText.Size = new System.Drawing.Size(448, 24);
            this.tbUserText.TabIndex = 0;
            this.tbUserText.Text = "Add any user information here";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(24, 424);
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
            this.panelLcdBlank.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelLcdBlank.Controls.Add(this.label11);
            this.panelLcdBlank.Controls.Add(this.tbLCDBlankingTime);
            this.panelLcdBlank.Controls.Add(this.label7);
            this.panelLcdBlank.Location = new System.Drawing.Point(296, 240);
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
            this.cbAllowBacklight.Location = new System.Drawing.Point(24, 276);
            this.cbAllowBacklight.Name = "cbAllowBacklight";
            this.cbAllowBacklight.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbAllowBacklight.Size = new System.Drawing.Size(192, 24);
            this.cbAllowBacklight.TabIndex = 11;
            this.cbAllowBacklight.Text = "Enable backlight on button press";
            // 
            // tbDateTimeTimeout
            // 
            this.tbDateTimeTimeout.Location = new System.Drawing.Point(424, 304);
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
            this.label34.Location = new System.Drawing.Point(464, 303);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(120, 23);
            this.label34.TabIndex = 125;
            this.label34.Text = "(1 to 99) Seconds";
            this.label34.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbDataCardLogging
            // 
            this.cbDataCardLogging.Location = new System.Drawing.Point(24, 397);
            this.cbDataCardLogging.Name = "cbDataCardLogging";
            this.cbDataCardLogging.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbDataCardLogging.Size = new System.Drawing.Size(160, 24);
            this.cbDataCardLogging.TabIndex = 139;
            this.cbDataCardLogging.Text = "Enable Data Logging";
            this.cbDataCardLogging.CheckedChanged += new System.EventHandler(this.cbDataCardLogging_CheckedChanged);
            // 
            // cbBluetoothEnabled
            // 
            this.cbBluetoothEnabled.Checked = true;
            this.cbBluetoothEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbBluetoothEnabled.Location = new System.Drawing.Point(304, 397);
            this.cbBluetoothEnabled.Name = "cbBluetoothEnabled";
            this.cbBluetoothEnabled.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cbBluetoothEnabled.Size = new System.Drawing.Size(160, 24);
            this.cbBluetoothEnabled.TabIndex = 138;
            this.cbBluetoothEnabled.Text = "Enable Bluetooth Output";
            this.cbBluetoothEnabled.CheckedChanged += new System.EventHandler(this.cbBluetoothEnabled_CheckedChanged);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(224, 400);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(24, 16);
            this.label9.TabIndex = 99;
            this.label9.Text = "or";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label9.Visible = false;
            // 
            // InitWizardInitialiseSetupFile
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "InitWizardInitialiseSetupFile";
            this.Size = new System.Drawing.Size(640, 472);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.gbAlarms.ResumeLayout(false);
            this.gbAlarms.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarChirp)).EndInit();
            this.panelLcdBlank.ResumeLayout(false);
            this.panelLcdBlank.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        #endregion

        #region Local Methods
        /// <summary>
        /// Fires only when Value actually changes, including changes made by EnableControl; while
        /// the bar stays at 0, tbAllowChirp keeps its designer text "0" rather than "Off".
        /// </summary>
        private void trackBarChirp_ValueChanged(object sender, System.EventArgs e)
        {

            // Every branch below overwrites this, so the starting text is never shown.
            string chirpText = "None";

            // The track bar position is an index, not a rate; the number in brackets in each label
            // doubles at every step from 1 upward. Values outside 0 to 9 show "Off".
            switch (trackBarChirp.Value)
            {
                case 0:
                    chirpText = "Off";
                    break;
                case 1:
                    chirpText = "High (1)";
                    break;
                case 2:
                    chirpText = "High (2)";
                    break;
                case 3:
                    chirpText = "High (4)";
                    break;
                case 4:
                    chirpText = "Medium (8)";
                    break;
                // For example, value 5 is two to the power 4, shown as 16.
                case 5:
                    chirpText = "Medium (16)";
                    break;
                case 6:
                    chirpText = "Medium (32)";
                    break;
                case 7:
                    chirpText = "Low (64)";
                    break;
                case 8:
                    chirpText = "Low (128)";
                    break;
                case 9:
                    chirpText = "Low (256)";
                    break;

                default:
                    chirpText = "Off";
                    break;

            }

            // Display only; nothing reads this text back.
            this.tbAllowChirp.Text = chirpText;
        }

        /// <summary>
        /// Both radio buttons are wired to this handler, so it runs for each button whenever the
        /// selection moves.
        /// </summary>
        private void rbSv_CheckedChanged(object sender, System.EventArgs e)
        {
            // Reads rbSv.Checked rather than the sender, so both calls made on a switch produce
            // the same labels.
            if (rbSv.Checked == true)
            {
                lblUnitsTotalDose.Text = "uSv";
                lblUnitsTotalDoseRate.Text = "uSv/h";

            }
            else
            {

                // lblUnitsTotalDoseRate starts hidden in the designer, so only the dose units
                // label is visible when the unit changes.
                lblUnitsTotalDose.Text = "Counts";
                lblUnitsTotalDoseRate.Text = "CPS";
            }

        }

        /// <summary>
        /// Checks every field and collects every error rather than stopping at the first one. Each
        /// bad entry adds a line to strValidationErrors, which starts out cleared. Parse failures
        /// such as empty text or non-numbers are reported with the same message as out-of-range
        /// values.
        /// </summary>
        private bool ValidateFields(ref string strValidationErrors)
        {
            // Cleared to false by any failing check and never set back to true, so one bad field
            // is enough to fail.
            bool bValid = true;

            try
            {
                // Any text the caller passed in is discarded here.
                strValidationErrors = "";


                try
                {
                    // int.Parse uses the current culture and accepts leading zeros, so "0042"
                    // passes as 42. This message starts with a blank line, unlike the others.
                    if ((int.Parse(this.tbSerialNo.Text) < 1) || (int.Parse(this.tbSerialNo.Text) > 9999))
                    {
                        strValidationErrors = strValidationErrors + "\n\nSerial No must be between 1 and 9999";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\n\nSerial No must be between 1 and 9999";
                    bValid = false;
                }

                try
                {
                    // "100" passes and "0" fails; empty text throws and gets the same message.
                    if ((int.Parse(this.tbSampleTime.Text) < 1) || (int.Parse(this.tbSampleTime.Text) > 9999))
                    {
                        strValidationErrors = strValidationErrors + "\nSample Time must be between 1 and 9999 seconds";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nSample Time must be between 1 and 9999 seconds";
                    bValid = false;
                }


               

                try
                {
                    // The levels are read with a decimal point, as EnableControl shows them,
                    // whatever the machine's locale.
                    if ((double.Parse(this.tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture) < 0) || (double.Parse(this.tbTotalDoseAlarmLevel.Text, CultureInfo.InvariantCulture) > 999999.9))
                    {
                        // For example, "1000000" exceeds 999999.9 and "-1" is below 0; the box's
                        // MaxLength of 8 just fits "999999.9".
                        strValidationErrors = strValidationErrors + "\nTotal Dose Alarm Level must be between 0 and 999999.9";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nTotal Dose Alarm Level must be between 0 and 999999.9";
                    bValid = false;
                }

                try
                {
                    // The upper limit is ten times smaller than the dose level's, matching the
                    // box's MaxLength of 7 for "99999.9".
                    if ((double.Parse(this.tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture) < 0) || (double.Parse(this.tbTotalDoseRateAlarmLevel.Text, CultureInfo.InvariantCulture) > 99999.9))
                    {
                        strValidationErrors = strValidationErrors + "\nTotal Dose Rate Alarm Level must be between 0 and 99999.9";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nTotal Dose Rate Alarm Level must be between 0 and 99999.9";
                    bValid = false;
                }

                try
                {
                    // MaxLength only limits typing, and text set by EnableControl can be longer,
                    // so this range check still matters for loaded values; "5" fails and "60"
                    // passes.
                    if ((int.Parse(this.tbLCDBlankingTime.Text) < 10) || (int.Parse(this.tbLCDBlankingTime.Text) > 99))
                    {
                        strValidationErrors = strValidationErrors + "\nLCD blanking time must be between 10 and 99";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nLCD blanking time must be between 10 and 99";
                    bValid = false;
                }

                try
                {
                    // Same 10 to 99 range as the LCD time; "10" is the designer default and
                    // passes.
                    if ((int.Parse(this.tbBackLightBlankingTime.Text) < 10) || (int.Parse(this.tbBackLightBlankingTime.Text) > 99))
                    {
                        strValidationErrors = strValidationErrors + "\nBacklight blanking time must be between 10 and 99";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nBacklight blanking time must be between 10 and 99";
                    bValid = false;
                }

                try
                {
                    // "15" is the designer default and passes; "0" fails.
                    if ((int.Parse(this.tbAlarmSoundLength.Text) < 1) || (int.Parse(this.tbAlarmSoundLength.Text) > 99))
                    {
                        strValidationErrors = strValidationErrors + "\nAlarm Sound Length must be between 1 and 99 seconds";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nAlarm Sound Length must be between 1 and 99 seconds";
                    bValid = false;
                }

                try
                {
                    // Checked even though EnableControl loads this field without trimming; "05"
                    // parses as 5 and passes.
                    if ((int.Parse(this.tbDateTimeTimeout.Text) < 1) || (int.Parse(this.tbDateTimeTimeout.Text) > 99))
                    {
                        strValidationErrors = strValidationErrors + "\nDate & Time Timeout must be between 1 and 99 seconds";
                        bValid = false;
                    }
                }
                catch
                {
                    strValidationErrors = strValidationErrors + "\nDate & Time Timeout must be between 1 and 99 seconds";
                    bValid = false;
                }


            }
            catch (Exception exc)
            {
                // Errors collected before the exception are replaced by this single message.
                bValid = false;
                strValidationErrors = "Exception validating parameters, " + exc.Message;
            }


            // The caller must only show strValidationErrors when this is false; on success it is
            // empty.
            return bValid;

        }
        /// <summary>
        /// Disabling the group leaves its values in place, and ValidateFields still checks them, so
        /// a bad level blocks saving even with alarms off.
        /// </summary>
        private void cbEnableAlarms_CheckedChanged(object sender, System.EventArgs e)
        {
            if (cbEnableAlarms.Checked == true)
            {
                this.gbAlarms.Enabled = true;
            }
            else
            {
                this.gbAlarms.Enabled = false;

            }
        }

        /// <summary>
        /// The LCD timeout panel is greyed out while auto switch off is unchecked. Its value is
        /// still validated and saved.
        /// </summary>
        private void cbAllowLCDBlanking_CheckedChanged(object sender, System.EventArgs e)
        {
            if (cbAllowLCDBlanking.Checked == true)
            {

                // Re-enabling restores editing of the value kept while the panel was disabled.
                panelLcdBlank.Enabled = true;
            }
            else
            {
                panelLcdBlank.Enabled = false;

            }
        }

        /// <summary>
        /// Both checkboxes are read only by VerifyAndGetData, so these handlers need no action.
        /// </summary>
        private void cbDataCardLogging_CheckedChanged(object sender, System.EventArgs e)
        {

        }

        private void cbBluetoothEnabled_CheckedChanged(object sender, System.EventArgs e)
        {

        }
        #endregion

    }
}
