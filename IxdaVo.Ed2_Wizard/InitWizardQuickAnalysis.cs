/*
 * A wizard step that checks the selected drive's root for a setup, calibration and data file,
 * shows a summary and a recommended action, and lets the user choose what to do next.
 * RetrieveAndDisplay clears the earlier results and starts timerLoad. Its tick runs
 * QuickDiskAnalysis, which calls the three Analyse methods. Each writes its findings into
 * wizardData.CardAnalysisData, and DetermineRecommendedAction then sets the defaults and enabled
 * state of the radio buttons. VerifyAndStoreData, called later, maps the checked radio button back
 * into wizardData.ActionRecommended. WriteActionLog and ClearActionLog share nCounter to number
 * the diagnostic log lines.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_Wizard
{
	/// <summary>
	/// Thi control embodies the initialisation wizard step to perform a quick
	/// analysis of the ED3 datafiles to determine any actions needed.
	/// </summary>
	public class InitWizardQuickAnalysis : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The object passed to the constructor. The analysis writes its results here, in
		/// CardAnalysisData, FileSetup and FileCalibration, and VerifyAndStoreData writes the
		/// user's choice here.
		/// </summary>
		private IxdaVo.Ed2_Wizard.InitWizardData	wizardData;
		private System.Windows.Forms.Timer				timerLoad;
		private System.Windows.Forms.Label				label2;
		private System.Windows.Forms.Label				label3;
		private System.Windows.Forms.Label				label4;
		private System.Windows.Forms.Label				lblDataFileSize;
		private System.Windows.Forms.Label				lblCardSize;
		private System.Windows.Forms.Label				lblSerialNo;
		private System.Windows.Forms.Label				lblContainsData;
		private System.Windows.Forms.Label				label11;
		private System.Windows.Forms.GroupBox			groupBox2;
		private System.Windows.Forms.Label				lblRecAction;
		private System.Windows.Forms.Label				lblHeading;
		private System.Windows.Forms.Label				label1;
		private System.Windows.Forms.Label				lblValidFiles;
		private System.Windows.Forms.GroupBox			groupBox3;
		private System.Windows.Forms.RadioButton		rbInitCard;
		private System.Windows.Forms.RadioButton		rbCreateNewDataFile;
		private System.Windows.Forms.RadioButton		rbAnalyseFile;
		private System.Windows.Forms.GroupBox			gbNextAction;
		private System.Windows.Forms.RadioButton		rbCancelInitialisation;
		private System.Windows.Forms.RichTextBox		rtbLog;
		private System.Windows.Forms.GroupBox			gbDiagnostics;
		private System.Windows.Forms.RadioButton		rbModifySettingsOnly;
		private System.Windows.Forms.Label				lblModelType;
		private System.Windows.Forms.Label				label6;
		/// <summary>
		/// The running line number put in front of each log entry. Only WriteActionLog and
		/// ClearActionLog change it.
		/// </summary>
		private int										nCounter;
		private System.Windows.Forms.RadioButton		rbCalibrationMode;
		private System.Windows.Forms.RadioButton		rbResetdose;
		private System.ComponentModel.IContainer		components;
		/// <summary>
		/// Set to false by the constructor and replaced through the write-only RealTime property.
		/// </summary>
		private bool									bRealTime;

		/// <summary>
		/// Keeps a reference to wizData rather than a copy. Anything written into it by this step
		/// can be seen by any other code that holds the same object.
		/// </summary>
		public InitWizardQuickAnalysis(IxdaVo.Ed2_Wizard.InitWizardData wizData)
		{
			// Must run first, because it creates gbDiagnostics and every other control that is
			// used below.
			InitializeComponent();

			bRealTime = false;
			wizardData = wizData;
			// Hidden until RetrieveAndDisplay applies ShowDiagnostics.
			gbDiagnostics.Visible = false;
		}

		/// <summary>
		/// Verify the users selected options and save to the provate wizData object
		/// </summary>
		public bool VerifyAndStoreData()
		{
			// Returns true unless the erase prompt below is answered No. For example, data was
			// found and rbInitCard is checked: Yes gives true and No gives false, and InitCard has
			// been stored in both cases.
			bool bSuccess = false;

			// Only the first checked button counts. If none is checked, ActionRecommended keeps
			// its previous value, which is None after an analysis.
			if (rbInitCard.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.InitCard;
			}
			else if(rbCreateNewDataFile.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.InitDataFile;
			}
			else if(rbCancelInitialisation.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.CancelInit;
			}
			else if(rbAnalyseFile.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.AnalyseCard;
			}
			else if(rbModifySettingsOnly.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.InitSetupAndCal;
			}
			else if(rbCalibrationMode.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.Calibrate;
			}
			else if(rbResetdose.Checked)
			{
				wizardData.ActionRecommended = RecommendedAction.Resetdose;
			}

			// From here the result can only be turned to false, and only by the confirmation
			// prompt.
			bSuccess = true;

			// After an analysis that found data, the default choice is rbAnalyseFile, so no prompt
			// appears. The user sees the prompt only after switching to one of these two erase
			// options.
			if (((!wizardData.CardAnalysisData.DataFileEmpty) && rbCreateNewDataFile.Checked) ||
				((!wizardData.CardAnalysisData.DataFileEmpty) && rbInitCard.Checked))
			{
				// Both of these options erase the data files, so confirmation is asked only when
				// the last analysis found logged data. "No" returns false, but the chosen action
				// has already been stored above.
				if (System.Windows.Forms.MessageBox.Show
					("You have chosen to erase the data in the current ED3 data files.\n\nAre You Sure ?",
					"Erase Data", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) 
					== System.Windows.Forms.DialogResult.Yes)
				{
					bSuccess = true;
				}
				else
				{
					bSuccess = false;
				}
			}
			return bSuccess;
		}

		/// <summary>
		/// Populate the control and set to active
		/// </summary>
		public bool RetrieveAndDisplay()
		{
			// This value is never changed, so the method returns false every time. The analysis
			// results reach the caller only through wizardData.
			bool bSuccess = false;

			gbDiagnostics.Visible = wizardData.ShowDiagnostics;
			// SelectedDrive must survive this clear, because QuickDiskAnalysis builds its paths
			// from the drive letter.
			wizardData.ClearAllButDriveInfo();

			// The analysis runs on the first tick rather than here, so the step can be shown
			// before the blocking file checks start. The tick cannot fire until this method
			// returns, so the flags below are reset before the analysis runs.
			timerLoad.Start();

			// These upload and initialisation flags are reset every time this step is shown.
			wizardData.InitialisationSuccess = false;
			wizardData.UploadSuccess = false;
			wizardData.LastUploadTmRef = 0;

			return bSuccess;
		}

		/// <summary>
		/// tell the control wether the instrument will be used in real-time mode.
		/// it will adjust the strings accordingly
		/// </summary>
		public bool RealTime
		{
			set
			{
				// Write-only: the class offers no getter, and this setter only stores the value.
				bRealTime = value;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns timerLoad, so disposing it also stops the timer.
			if( disposing )
			{
				// components is created in InitializeComponent, so it is only null if disposal
				// happens before that method has run.
				if(components != null)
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
			components = new System.ComponentModel.Container();
			this.lblHeading = new System.Windows.Forms.Label();
			this.timerLoad = new System.Windows.Forms.Timer(components);
			this.rtbLog = new System.Windows.Forms.RichTextBox();
			this.gbNextAction = new System.Windows.Forms.GroupBox();
			this.lblModelType = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblValidFiles = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblContainsData = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.lblDataFileSize = new System.Windows.Forms.Label();
			this.lblCardSize = new System.Windows.Forms.Label();
			this.lblSerialNo = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblRecAction = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.rbCalibrationMode = new System.Windows.Forms.RadioButton();
			this.rbResetdose = new System.Windows.Forms.RadioButton();
			this.rbModifySettingsOnly = new System.Windows.Forms.RadioButton();
			this.rbCancelInitialisation = new System.Windows.Forms.RadioButton();
			this.rbAnalyseFile = new System.Windows.Forms.RadioButton();
			this.rbCreateNewDataFile = new System.Windows.Forms.RadioButton();
			this.rbInitCard = new System.Windows.Forms.RadioButton();
			this.gbDiagnostics = new System.Windows.Forms.GroupBox();
			this.gbNextAction.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.gbDiagnostics.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblHeading
			// 
			this.lblHeading.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHeading.Location = new System.Drawing.Point(16, 32);
			this.lblHeading.Name = "lblHeading";
			this.lblHeading.Size = new System.Drawing.Size(368, 16);
			this.lblHeading.TabIndex = 4;
			this.lblHeading.Text = "Performing quick disk analysis";
			// 
			// timerLoad
			// 
			this.timerLoad.Tick += new System.EventHandler(this.timerLoad_Tick);
			// 
			// rtbLog
			// 
			this.rtbLog.BackColor = System.Drawing.SystemColors.Control;
			this.rtbLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbLog.Location = new System.Drawing.Point(3, 16);
			this.rtbLog.Name = "rtbLog";
			this.rtbLog.ReadOnly = true;
			this.rtbLog.Size = new System.Drawing.Size(378, 128);
			this.rtbLog.TabIndex = 84;
			this.rtbLog.Text = "";
			this.rtbLog.WordWrap = false;
			// 
			// gbNextAction
			// 
			this.gbNextAction.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.gbNextAction.Controls.Add(this.lblModelType);
			this.gbNextAction.Controls.Add(this.label6);
			this.gbNextAction.Controls.Add(this.lblValidFiles);
			this.gbNextAction.Controls.Add(this.label1);
			this.gbNextAction.Controls.Add(this.lblContainsData);
			this.gbNextAction.Controls.Add(this.label11);
			this.gbNextAction.Controls.Add(this.lblDataFileSize);
			this.gbNextAction.Controls.Add(this.lblCardSize);
			this.gbNextAction.Controls.Add(this.lblSerialNo);
			this.gbNextAction.Controls.Add(this.label4);
			this.gbNextAction.Controls.Add(this.label3);
			this.gbNextAction.Controls.Add(this.label2);
			this.gbNextAction.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbNextAction.Location = new System.Drawing.Point(8, 128);
			this.gbNextAction.Name = "gbNextAction";
			this.gbNextAction.Size = new System.Drawing.Size(384, 104);
			this.gbNextAction.TabIndex = 85;
			this.gbNextAction.TabStop = false;
			this.gbNextAction.Text = "ED3 Summary";
			// 
			// lblModelType
			// 
			this.lblModelType.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblModelType.Location = new System.Drawing.Point(200, 24);
			this.lblModelType.Name = "lblModelType";
			this.lblModelType.Size = new System.Drawing.Size(176, 16);
			this.lblModelType.TabIndex = 13;
			this.lblModelType.Text = "xxxx";
			this.lblModelType.Visible = false;
			// 
			// label6
			// 
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(158, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(34, 16);
			this.label6.TabIndex = 12;
			this.label6.Text = "Type:";
			this.label6.Visible = false;
			// 
			// lblValidFiles
			// 
			this.lblValidFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblValidFiles.Location = new System.Drawing.Point(302, 72);
			this.lblValidFiles.Name = "lblValidFiles";
			this.lblValidFiles.Size = new System.Drawing.Size(72, 24);
			this.lblValidFiles.TabIndex = 11;
			this.lblValidFiles.Text = "xxxx";
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(158, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 24);
			this.label1.TabIndex = 10;
			this.label1.Text = "Valid Setup Files:";
			// 
			// lblContainsData
			// 
			this.lblContainsData.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblContainsData.Location = new System.Drawing.Point(302, 48);
			this.lblContainsData.Name = "lblContainsData";
			this.lblContainsData.Size = new System.Drawing.Size(72, 24);
			this.lblContainsData.TabIndex = 9;
			this.lblContainsData.Text = "xxxx";
			// 
			// label11
			// 
			this.label11.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label11.Location = new System.Drawing.Point(158, 48);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(144, 24);
			this.label11.TabIndex = 8;
			this.label11.Text = "Contains Logged Data:";
			// 
			// lblDataFileSize
			// 
			this.lblDataFileSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDataFileSize.Location = new System.Drawing.Point(94, 72);
			this.lblDataFileSize.Name = "lblDataFileSize";
			this.lblDataFileSize.Size = new System.Drawing.Size(56, 24);
			this.lblDataFileSize.TabIndex = 5;
			this.lblDataFileSize.Text = "xxxMB";
			// 
			// lblCardSize
			// 
			this.lblCardSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCardSize.Location = new System.Drawing.Point(94, 48);
			this.lblCardSize.Name = "lblCardSize";
			this.lblCardSize.Size = new System.Drawing.Size(56, 24);
			this.lblCardSize.TabIndex = 4;
			this.lblCardSize.Text = "xxxMB";
			// 
			// lblSerialNo
			// 
			this.lblSerialNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblSerialNo.Location = new System.Drawing.Point(94, 24);
			this.lblSerialNo.Name = "lblSerialNo";
			this.lblSerialNo.Size = new System.Drawing.Size(56, 24);
			this.lblSerialNo.TabIndex = 3;
			this.lblSerialNo.Text = "xxxx";
			// 
			// label4
			// 
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(14, 72);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(80, 24);
			this.label4.TabIndex = 2;
			this.label4.Text = "Data File Size:";
			// 
			// label3
			// 
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(14, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 24);
			this.label3.TabIndex = 1;
			this.label3.Text = "Memory Size:";
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(14, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 24);
			this.label2.TabIndex = 0;
			this.label2.Text = "ED3 Serial No:";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox2.Controls.Add(this.lblRecAction);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(8, 56);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(384, 64);
			this.groupBox2.TabIndex = 86;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Recommended Action";
			// 
			// lblRecAction
			// 
			this.lblRecAction.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblRecAction.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblRecAction.Location = new System.Drawing.Point(19, 23);
			this.lblRecAction.Name = "lblRecAction";
			this.lblRecAction.Size = new System.Drawing.Size(352, 33);
			this.lblRecAction.TabIndex = 8;
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.groupBox3.Controls.Add(this.rbCalibrationMode);
			this.groupBox3.Controls.Add(this.rbResetdose);
			this.groupBox3.Controls.Add(this.rbModifySettingsOnly);
			this.groupBox3.Controls.Add(this.rbCancelInitialisation);
			this.groupBox3.Controls.Add(this.rbAnalyseFile);
			this.groupBox3.Controls.Add(this.rbCreateNewDataFile);
			this.groupBox3.Controls.Add(this.rbInitCard);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(8, 240);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(384, 199);
			this.groupBox3.TabIndex = 87;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Select Next Action";
			// 
			// rbCalibrationMode
			// 
			this.rbCalibrationMode.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCalibrationMode.Location = new System.Drawing.Point(16, 144);
			this.rbCalibrationMode.Name = "rbCalibrationMode";
			this.rbCalibrationMode.Size = new System.Drawing.Size(350, 16);
			this.rbCalibrationMode.TabIndex = 6;
			this.rbCalibrationMode.Text = "Set Calibration Mode";
			// 
			// rbResetdose
			// 
			this.rbResetdose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbResetdose.Location = new System.Drawing.Point(16, 120);
			this.rbResetdose.Name = "rbResetdose";
			this.rbResetdose.Size = new System.Drawing.Size(350, 16);
			this.rbResetdose.TabIndex = 5;
			this.rbResetdose.Text = "Reset Accumulated Dose";
			// 
			// rbModifySettingsOnly
			// 
			this.rbModifySettingsOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbModifySettingsOnly.Location = new System.Drawing.Point(16, 72);
			this.rbModifySettingsOnly.Name = "rbModifySettingsOnly";
			this.rbModifySettingsOnly.Size = new System.Drawing.Size(350, 16);
			this.rbModifySettingsOnly.TabIndex = 4;
			this.rbModifySettingsOnly.Text = "Modify settings and keep current data files";
			// 
			// rbCancelInitialisation
			// 
			this.rbCancelInitialisation.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCancelInitialisation.Location = new System.Drawing.Point(16, 168);
			this.rbCancelInitialisation.Name = "rbCancelInitialisation";
			this.rbCancelInitialisation.Size = new System.Drawing.Size(350, 16);
			this.rbCancelInitialisation.TabIndex = 3;
			this.rbCancelInitialisation.Text = "Cancel initialisation";
			// 
			// rbAnalyseFile
			// 
			this.rbAnalyseFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbAnalyseFile.Location = new System.Drawing.Point(16, 96);
			this.rbAnalyseFile.Name = "rbAnalyseFile";
			this.rbAnalyseFile.Size = new System.Drawing.Size(350, 16);
			this.rbAnalyseFile.TabIndex = 2;
			this.rbAnalyseFile.Text = "Analyse data files and upload to database";
			// 
			// rbCreateNewDataFile
			// 
			this.rbCreateNewDataFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbCreateNewDataFile.Location = new System.Drawing.Point(16, 48);
			this.rbCreateNewDataFile.Name = "rbCreateNewDataFile";
			this.rbCreateNewDataFile.Size = new System.Drawing.Size(350, 16);
			this.rbCreateNewDataFile.TabIndex = 1;
			this.rbCreateNewDataFile.Text = "Erase data files and keep current settings";
			// 
			// rbInitCard
			// 
			this.rbInitCard.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbInitCard.Location = new System.Drawing.Point(16, 24);
			this.rbInitCard.Name = "rbInitCard";
			this.rbInitCard.Size = new System.Drawing.Size(350, 16);
			this.rbInitCard.TabIndex = 0;
			this.rbInitCard.Text = "Initialise ED3 with new settings and erase data files";
			// 
			// gbDiagnostics
			// 
			this.gbDiagnostics.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.gbDiagnostics.Controls.Add(this.rtbLog);
			this.gbDiagnostics.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbDiagnostics.Location = new System.Drawing.Point(8, 421);
			this.gbDiagnostics.Name = "gbDiagnostics";
			this.gbDiagnostics.Size = new System.Drawing.Size(384, 147);
			this.gbDiagnostics.TabIndex = 89;
			this.gbDiagnostics.TabStop = false;
			this.gbDiagnostics.Text = "Analysis";
			// 
			// InitWizardQuickAnalysis
			// 
			this.Controls.Add(this.gbDiagnostics);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.gbNextAction);
			this.Controls.Add(this.lblHeading);
			this.Name = "InitWizardQuickAnalysis";
			this.Size = new System.Drawing.Size(400, 576);
			this.gbNextAction.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.gbDiagnostics.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Functions

		/// <summary>
		/// Sets BaseDataFileSize, DataFileValid and DataFileEmpty on every path, so no value from
		/// an earlier run is left. strPath is the drive root, and DataFile is given that root
		/// rather than a file name. For example, a base size of 64 logs "Data file base size is
		/// 64MB" and then the empty check decides DataFileEmpty.
		/// </summary>
		private void AnalyseDataFile(bool bShowOpenDialog, string strPath)
		{
			IxdaVo.Ed2_Tools.DataFile dftFile = new IxdaVo.Ed2_Tools.DataFile();
			long BaseSize;

			BaseSize = dftFile.BaseFileSize(strPath);

			// A base size of zero or less counts as no valid data file. It is also reported as
			// empty, so the summary shows "No" and erasing asks for no confirmation.
			if (BaseSize > 0)
			{
				wizardData.CardAnalysisData.BaseDataFileSize = BaseSize;
				WriteActionLog("Data file base size is " + BaseSize.ToString() + "MB" + "\n");
				if (dftFile.IsDataFileEmpty(strPath))
				{
					wizardData.CardAnalysisData.DataFileEmpty = true;
					wizardData.CardAnalysisData.DataFileValid = true;
					WriteActionLog("Data file " + dftFile.FullPath + " is empty" + "\n");
				}
				else
				{
					wizardData.CardAnalysisData.DataFileValid = true;
					wizardData.CardAnalysisData.DataFileEmpty = false;
					WriteActionLog("Data file contains data" + "\n");
				}
			}
			else
			{
				wizardData.CardAnalysisData.BaseDataFileSize = 0;
				wizardData.CardAnalysisData.DataFileValid = false;
				wizardData.CardAnalysisData.DataFileEmpty = true;
				WriteActionLog("Data file base size unknown" + "\n");
			}
		}

		/// <summary>
		/// With bShowOpenDialog the path comes from the user's choice. If that choice is cancelled,
		/// nothing is changed or logged. Otherwise FullPath is set to strPath, which is the drive
		/// root. A failed load clears SetupFileValid but leaves any earlier wizardData.FileSetup in
		/// place.
		/// </summary>
		private void AnalyseSetupFile(bool bShowOpenDialog, string strPath)
		{
			bool bOk = false;
			IxdaVo.Ed2_Tools.SetupFile setFile = new IxdaVo.Ed2_Tools.SetupFile();

			if (bShowOpenDialog)
			{
				if (setFile.SelectSetupFileOpen())
				{
					bOk = true;
				}
			}
			else
			{
				setFile.FullPath = strPath;
				bOk = true;
			}

			if (bOk)
			{
				if (setFile.LoadSetupFile())
				{
					wizardData.CardAnalysisData.SetupFileValid = true;
					wizardData.FileSetup = setFile;
					WriteActionLog("Setup file " + setFile.FullPath + " validated" + "\n");
				}
				else
				{
					wizardData.CardAnalysisData.SetupFileValid = false;
					WriteActionLog("Setup file invalid" + "\n");
				}
			}
		}

		/// <summary>
		/// Follows the same dialog-or-path rule as AnalyseSetupFile. This is the only analysis that
		/// fills SerialNo, ModelType and NumberOfDetectors, and only when the load succeeds. A
		/// failed load clears both validity flags but leaves the serial number and model type as
		/// they were.
		/// </summary>
		private void AnalyseCalibrationFile(bool bShowOpenDialog, string strPath)
		{
			bool bOk = false;
			IxdaVo.Ed2_Tools.CalibrationFile calFile = new IxdaVo.Ed2_Tools.CalibrationFile();

			if (bShowOpenDialog)
			{
				if (calFile.SelectCalFileOpen())
				{
					bOk = true;
				}
			}
			else
			{
				calFile.FullPath = strPath;
				bOk = true;
			}

			if (bOk)
			{
				if (calFile.LoadCalibrationFile())
				{
					wizardData.CardAnalysisData.CalFileValid = true;
					wizardData.FileCalibration = calFile;
					wizardData.CardAnalysisData.SerialNo = calFile.SerialNo;
					wizardData.CardAnalysisData.ModelType = calFile.ModelType;
					
					try
					{
						// Int32.Parse throws on null, non-numeric or out-of-range text, and that
						// case gives a detector count of 0.
						wizardData.CardAnalysisData.NumberOfDetectors = Int32.Parse(calFile.NoOfDetectors);
					}
					catch
					{
						wizardData.CardAnalysisData.NumberOfDetectors = 0;
					}

					WriteActionLog("Calibration file " + calFile.FullPath + " validated" + "\n");

					// The PIN is checked only after a successful load. Its result picks between
					// the two empty-data branches in DetermineRecommendedAction.
					if (calFile.CheckPinCode())
					{
						wizardData.CardAnalysisData.CalPinValid = true;
						WriteActionLog("Calibration file PIN correct" + "\n");

					}
					else
					{
						wizardData.CardAnalysisData.CalPinValid = false;
						WriteActionLog("Calibration file PIN invalid" + "\n");
					}
				}
				else
				{
					WriteActionLog("Calibration file invalid" + "\n");
					wizardData.CardAnalysisData.CalFileValid = false;
					wizardData.CardAnalysisData.CalPinValid = false;
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread from the timer tick, so the window does not respond while the
		/// files are checked. It resets the summary, the log and the recommendation, fills
		/// CardAnalysisData through the Analyse methods, then updates the labels and the action
		/// choices.
		/// </summary>
		private void QuickDiskAnalysis()
		{
			lblHeading.Text = "Performing ED3 data quick analysis....";
			lblRecAction.Text  = "";
			lblSerialNo.Text  = "";
			lblDataFileSize.Text  = "";
			lblContainsData.Text  = "";
			lblCardSize.Text  = "";
			lblModelType.Text  = "";

			// Disabled while the analysis runs and enabled again in DetermineRecommendedAction.
			gbNextAction.Enabled = false;
			// Only four of the radio buttons are cleared here. The branch chosen in
			// DetermineRecommendedAction then checks one of them, which unchecks the others in
			// groupBox3.
			rbCancelInitialisation.Checked = false;
			rbAnalyseFile.Checked = false;
			rbInitCard.Checked = false;
			rbCreateNewDataFile.Checked = false;
			
			wizardData.ActionRecommended = RecommendedAction.None;

			ClearActionLog();

			string FullPath;

			// This is the drive root, for example "E:\". The Analyse methods get this root, not
			// the path of the file found.
			FullPath = wizardData.SelectedDrive.DriveLetter + "\\";

			// Scan now for specific Files that exist
			WriteActionLog("Checking for Setup File...\n");
			// Checked in the order setup, calibration, data. Only the calibration file supplies
			// the serial number and model type shown in the summary. A missing file leaves its
			// fields as ClearAllButDriveInfo set them.
			if (File.Exists(FullPath + "SETUP.TXT"))
			{
				WriteActionLog("Setup File found, analysing..\n");
				AnalyseSetupFile(false, FullPath);
			}
			else
			{
				WriteActionLog("Setup File not found\n");
			}

			WriteActionLog("Checking for Calibration File...\n");
			if (File.Exists(FullPath + "CAL.TXT"))
			{
				WriteActionLog("Calibration File found, analysing..\n");
				AnalyseCalibrationFile(false, FullPath);
			}
			else
			{
				WriteActionLog("Calibration File not found\n");
			}

			WriteActionLog("Checking for Data File...\n");
			if (File.Exists(FullPath + "DATA.TXT"))
			{
				WriteActionLog("Data File found, analysing..\n");
				AnalyseDataFile(false, FullPath);
			}
			else
			{
				WriteActionLog("Data File not found\n");
			}

			WriteActionLog("End of Disk Quick Analysis");
			lblHeading.Text = "ED3 data quick analysis complete.";

			// VolumeSize comes from SelectedDrive, which ClearAllButDriveInfo keeps, so it
			// reflects the drive and not the analysis.
			lblCardSize.Text = wizardData.SelectedDrive.VolumeSize.ToString() + "MB";
			lblContainsData.Text = (wizardData.CardAnalysisData.DataFileEmpty)?"No":"Yes";
			lblDataFileSize.Text = wizardData.CardAnalysisData.BaseDataFileSize.ToString() + "MB";
			lblSerialNo.Text = wizardData.CardAnalysisData.SerialNo;

			// For any model other than "Unknown", the detector count is appended, for example
			// "ModelType (2 detector)".
			if (wizardData.CardAnalysisData.ModelType == "Unknown")
				lblModelType.Text  = wizardData.CardAnalysisData.ModelType;
			else
				lblModelType.Text  = wizardData.CardAnalysisData.ModelType + " (" +
					wizardData.CardAnalysisData.NumberOfDetectors.ToString() + " detector)";

			// The summary says "Yes" only when all three files passed. DetermineRecommendedAction
			// branches on the same condition.
			bool bFilesValid = (wizardData.CardAnalysisData.SetupFileValid && 
				wizardData.CardAnalysisData.CalFileValid &&
				wizardData.CardAnalysisData.DataFileValid);
			lblValidFiles.Text = (bFilesValid)?"Yes":"No";

			// Has to run last, because its branches read the validity, empty and PIN flags set by
			// the Analyse calls above.
			lblRecAction.Text = DetermineRecommendedAction();
		}

		/// <summary>
		/// Returns the recommendation text and sets which next-action radio buttons are enabled and
		/// which one is checked by default. When all three files are valid, the three inner
		/// conditions cover every combination of DataFileEmpty and CalPinValid, so the starting
		/// value "Unknown" is always replaced.
		/// </summary>
		private string DetermineRecommendedAction()
		{
			string strRecommendation = "Unknown";

			gbNextAction.Enabled = true;
			// Every option is first disabled, then each branch enables its own set and checks the
			// default. rbCalibrationMode and rbResetdose are not touched here.
			rbModifySettingsOnly.Enabled = false;
			rbInitCard.Enabled = false;
			rbCreateNewDataFile.Enabled = false;
			rbCancelInitialisation.Enabled = false;
			rbAnalyseFile.Enabled = false;


			// For example, if the setup and calibration files load but DATA.TXT is missing,
			// DataFileValid stays false. Control then goes to the else branch, where rbInitCard is
			// the only option enabled.
			if (wizardData.CardAnalysisData.SetupFileValid && 
				wizardData.CardAnalysisData.CalFileValid &&
				wizardData.CardAnalysisData.DataFileValid)
			{
				// The data file is empty and the calibration PIN failed, so the default is to
				// cancel.
				if (wizardData.CardAnalysisData.DataFileEmpty && !wizardData.CardAnalysisData.CalPinValid)
				{
					strRecommendation = "The instrument is already initialised for ED3 Serial No " + 
						wizardData.CardAnalysisData.SerialNo;
					rbCancelInitialisation.Checked = true;
					rbInitCard.Enabled = true;
					rbCreateNewDataFile.Enabled = true;
					rbCancelInitialisation.Enabled = true;
					rbAnalyseFile.Enabled = false;
					rbModifySettingsOnly.Enabled = true;
				}
				else if (wizardData.CardAnalysisData.DataFileEmpty && wizardData.CardAnalysisData.CalPinValid)
				{
					strRecommendation = "The instrument is already initialised for ED3 Serial No " + 
						wizardData.CardAnalysisData.SerialNo +
						" and will calibrate the instument when inserted";
					rbInitCard.Checked = true;
					rbInitCard.Enabled = true;
					rbCreateNewDataFile.Enabled = true;
					rbCancelInitialisation.Enabled = true;
					rbAnalyseFile.Enabled = false;
					rbModifySettingsOnly.Enabled = true;
				}
				else if (!wizardData.CardAnalysisData.DataFileEmpty)
				{
					strRecommendation = "The instrument contains data for ED3 Serial No " + 
						wizardData.CardAnalysisData.SerialNo + ". \r\nCheck that the data has already been downloaded and stored before re-initialising.";
					// Data is present, so analysing and uploading is the default. This is also the
					// only branch that enables rbAnalyseFile.
					rbAnalyseFile.Checked = true;
					rbInitCard.Enabled = true;
					rbCreateNewDataFile.Enabled = true;
					rbCancelInitialisation.Enabled = true;
					rbAnalyseFile.Enabled = true;
					rbModifySettingsOnly.Enabled = true;
				}
			}
			else
			{
				// At least one file is missing or invalid, so initialising is the only option
				// enabled.
				strRecommendation = "The ED3 requires initialisation";
				rbInitCard.Checked = true;
				rbInitCard.Enabled = true;
				rbCreateNewDataFile.Enabled = false;
				rbCancelInitialisation.Enabled = false;
				rbAnalyseFile.Enabled = false;
				rbModifySettingsOnly.Enabled = false;
			}

			return strRecommendation;
		}

		/// <summary>
		/// Appends a numbered line to rtbLog. Messages carry their own "\n", and the final "End of
		/// Disk Quick Analysis" has none. For example, when the box holds 512001 characters, the
		/// first 256000 are removed before the new line is added.
		/// </summary>
		private void WriteActionLog(string strMsg)
		{
			try
			{
				// Keeps the log bounded. Past 512000 characters, the oldest 256000 are cut.
				// ReadOnly is lifted because Cut does not remove text from a read-only box. Cut
				// also puts the removed text on the clipboard.
				if(rtbLog.TextLength>512000)
				{
					rtbLog.ReadOnly=false;
					rtbLog.Select(0,256000);
					rtbLog.Cut();
					rtbLog.ReadOnly=true;
				}
				
				// ClearActionLog resets this counter, so the first line after a clear is numbered
				// "1: ".
				nCounter++;

				// Focus moves to the log on each write. AppendText leaves the caret at the end,
				// and ScrollToCaret then brings the newest line into view.
				rtbLog.Focus();
				rtbLog.AppendText(nCounter.ToString()+ ": " + strMsg);
				rtbLog.ScrollToCaret();
			}
			catch(System.Exception e)
			{
				// Write failures are shown to the user and not rethrown, so the analysis carries
				// on.
				MessageBox.Show("Rich Text Box Write Exception( Action Window): \r\n"+e.Message);
			}
		}

		/// <summary>
		/// Called at the start of each analysis, so the log only ever shows the latest run,
		/// numbered from 1.
		/// </summary>
		private void ClearActionLog()
		{
			rtbLog.Clear();
			nCounter = 0;
		}
		#endregion

		#region global vent handlers

		/// <summary>
		/// Interval is never set, so the first tick comes after the default Windows Forms Timer
		/// interval of 100 ms. That gives the step time to be painted first.
		/// </summary>
		private void timerLoad_Tick(object sender, System.EventArgs e)
		{
			// Stopped first, so each RetrieveAndDisplay call runs the analysis only once.
			timerLoad.Stop();
			QuickDiskAnalysis();
		}
		#endregion
	}
}
