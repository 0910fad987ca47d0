using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_DataAccess;

namespace IxdaVo.Ed2_Wizard
{
	/// <summary>
	/// Wizard page "Analyse data files and upload to database": reads the card's DATA.TXT and
	/// stores each trial in the card store, recording the outcome in wizardData.UploadSuccess and
	/// the last trial's reference in wizardData.LastUploadTmRef.
	/// </summary>
	public class InitWizardUploadData : System.Windows.Forms.UserControl
	{
		private InitWizardData					wizardData;
		private System.Windows.Forms.Label		label1;
		private System.Windows.Forms.Label		lblMsg;
		private System.Windows.Forms.TextBox	tbActions;

		public InitWizardUploadData(InitWizardData wizData)
		{
			InitializeComponent();
			wizardData = wizData;
		}

		public bool VerifyAndStoreData()
		{
			return true;
		}

		/// <summary>
		/// Runs on the UI thread and returns when the upload has ended.
		/// </summary>
		public bool RetrieveAndDisplay()
		{
			tbActions.Clear();
			lblMsg.Text = "";
			wizardData.UploadSuccess = false;
			wizardData.LastUploadTmRef = 0;
			Application.DoEvents();

			bool bRet = UploadDataFile();
			wizardData.UploadSuccess = bRet;
			lblMsg.Text = bRet ? "ED3 Data Upload Complete - Click Finish" : "ED3 Data Upload FAILED";
			tbActions.AppendText(lblMsg.Text + "\r\n");
			return bRet;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lblMsg = new System.Windows.Forms.Label();
			this.tbActions = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(424, 24);
			this.label1.Text = "Analysing the ED3 data file and uploading its trials to the database";
			// 
			// tbActions
			// 
			this.tbActions.Location = new System.Drawing.Point(40, 72);
			this.tbActions.Multiline = true;
			this.tbActions.Name = "tbActions";
			this.tbActions.ReadOnly = true;
			this.tbActions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbActions.Size = new System.Drawing.Size(424, 200);
			// 
			// lblMsg
			// 
			this.lblMsg.Location = new System.Drawing.Point(40, 288);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(424, 24);
			// 
			// InitWizardUploadData
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbActions);
			this.Controls.Add(this.lblMsg);
			this.Name = "InitWizardUploadData";
			this.Size = new System.Drawing.Size(504, 344);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Loads DATA.TXT with its data records and stores every trial found; false when the file
		/// does not load, holds no trial, or a trial cannot be stored.
		/// </summary>
		private bool UploadDataFile()
		{
			bool bLoaded = false;
			DataFile dataFile = new DataFile();
			dataFile.FullPath = wizardData.SelectedDrive.DriveLetter + @"\";
			dataFile.StoreData = true;
			dataFile.eventActionMsg += delegate(object obj, EventArgs e) { tbActions.AppendText(obj.ToString() + "\r\n"); };
			dataFile.eventFileCreated += delegate(object obj, EventArgs e) { bLoaded = (bool)obj; };
			tbActions.AppendText("Reading the data file on " + wizardData.SelectedDrive.DriveLetter + "...\r\n");
			dataFile.LoadDataFile();
			if (!bLoaded || dataFile.TrialsData.Count == 0)
			{
				tbActions.AppendText("No trial data could be read from the data file\r\n");
				return false;
			}

			DataBaseCreation crDataBaseCreation = new DataBaseCreation();
			bool bRet = crDataBaseCreation.CheckForEd2DataBases();
			crDataBaseCreation.Dispose();

			foreach (DataTrial dataTrial in dataFile.TrialsData)
			{
				if (!bRet)
					break;
				bRet = StoreTrial(dataTrial);
			}
			return bRet;
		}

		/// <summary>
		/// Stores one trial as the controller stores a real-time trial: the manager entry, its
		/// calibration and setup records (each stored once), then its own data database.
		/// </summary>
		private bool StoreTrial(DataTrial dataTrial)
		{
			TrialDataSummary tdSummary = dataTrial.TrialDataSummary;
			tbActions.AppendText("Storing trial " + tdSummary.TrialNo + " of ED3 Serial No " + tdSummary.SerialNo +
				" (" + dataTrial.DataRecords.Count + " records)...");

			if (!DatabaseAccess.InsertTrialManagerEntry(tdSummary))
				return TrialFailed();
			int nTmRef = DatabaseAccess.GetTrialManagerReference(tdSummary);
			if (nTmRef == 0)
				return TrialFailed();

			int nCalRef = GetConfigReference(dataTrial.CalRecords, ConfigType.CAL);
			int nSetupRef = GetConfigReference(dataTrial.SetupRecords, ConfigType.SETUP);

			string strDataFileName = "Ed3TrialData_" + nTmRef.ToString().PadLeft(6, '0');
			if (!DatabaseAccess.CreateTrialDataDatabase(strDataFileName) ||
				!DatabaseAccess.OpenTrialDataTable(strDataFileName))
				return TrialFailed();
			bool bRet = true;
			foreach (DataRecord dataRecord in dataTrial.DataRecords)
			{
				if (!DatabaseAccess.InsertIntoTrialDataTable(dataRecord, true))
				{
					bRet = false;
					break;
				}
			}
			DatabaseAccess.CloseTrialDataTable();
			if (!bRet || !DatabaseAccess.UpdateTrialManagerReferences(nTmRef, strDataFileName, nSetupRef, nCalRef))
				return TrialFailed();

			wizardData.LastUploadTmRef = nTmRef;
			tbActions.AppendText("SUCCESS\r\n");
			return true;
		}

		private bool TrialFailed()
		{
			tbActions.AppendText("FAILED\r\n");
			return false;
		}

		/// <summary>
		/// The reference of the trial's first record of this type; identical text is stored once,
		/// so it is inserted only when it is not found. 0 when the trial has none.
		/// </summary>
		private int GetConfigReference(System.Collections.ArrayList alRecords, ConfigType eConfigType)
		{
			if (alRecords.Count == 0)
				return 0;
			string strRecord = (string)alRecords[0];
			int nConfigRef = DatabaseAccess.GetConfigFileReference(strRecord, eConfigType);
			if (nConfigRef == 0 && DatabaseAccess.InsertIntoConfigFiles(strRecord, eConfigType))
				nConfigRef = DatabaseAccess.GetConfigFileReference(strRecord, eConfigType);
			return nConfigRef;
		}
	}
}
