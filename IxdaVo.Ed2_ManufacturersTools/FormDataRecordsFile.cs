using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Generates a file of simulated data records (DATARECORDS.TXT) through DataRecordsFile: the
	/// number of records, their counts and times, and the statuses with the record at which each
	/// starts. FormCreatingDataFile shows the progress.
	/// </summary>
	public class FormDataRecordsFile : FormGenFileBase
	{
		private DataRecordsFile drFile;
		private NumericUpDown nudNumOfRecords;
		private NumericUpDown nudIncrementCountBy;
		private NumericUpDown nudNumOfDetectors;
		private NumericUpDown nudSampleTime;
		private DateTimePicker dtpFirstRecord;
		private TextBox tbDetector1Counts;
		private TextBox tbDetector2Counts;
		private NumericUpDown nudStatusPosition;
		private CheckedListBox clbStatusFlags;
		private ListBox lbStatusMsgs;

		public FormDataRecordsFile()
		{
			InitializeComponent();

			drFile = new DataRecordsFile();
			dtpFirstRecord.Value = drFile.SampleEndDateTime;
		}

		private void InitializeComponent()
		{
			nudNumOfRecords = AddNumber("Number Of Records", "nudNumOfRecords", 12, 1, 1000000);
			nudIncrementCountBy = AddNumber("Count Increment", "nudIncrementCountBy", 40, 0, 1000000);
			nudNumOfDetectors = AddNumber("No Of Detectors", "nudNumOfDetectors", 68, 1, 2);
			nudNumOfDetectors.Value = 2;
			nudSampleTime = AddNumber("Sample Time (s)", "nudSampleTime", 96, 1, 9999);
			nudSampleTime.Value = 10;
			AddLabel("First Record's Time", 12, 126);
			dtpFirstRecord = new DateTimePicker();
			dtpFirstRecord.Name = "dtpFirstRecord";
			dtpFirstRecord.Format = DateTimePickerFormat.Custom;
			dtpFirstRecord.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			dtpFirstRecord.SetBounds(140, 124, 150, 20);
			Controls.Add(dtpFirstRecord);
			AddLabel("Detector 1 Counts", 12, 154);
			tbDetector1Counts = AddBox("tbDetector1Counts", 140, 152, 100);
			tbDetector1Counts.Text = "0";
			AddLabel("Detector 2 Counts", 12, 182);
			tbDetector2Counts = AddBox("tbDetector2Counts", 140, 180, 100);
			tbDetector2Counts.Text = "0";

			AddLabel("Status", 310, 12);
			clbStatusFlags = new CheckedListBox();
			clbStatusFlags.Name = "clbStatusFlags";
			clbStatusFlags.CheckOnClick = true;
			// The order of DataStatus.StatusString.
			clbStatusFlags.Items.AddRange(new object[] { "First record after standby", "Accumulated dose reset",
				"Dose alarm", "Dose rate alarm", "Dose alarm accepted", "Dose rate alarm accepted",
				"Dose overload", "Dose rate overload", "Low battery" });
			clbStatusFlags.SetBounds(310, 32, 200, 140);
			Controls.Add(clbStatusFlags);
			AddLabel("From Record", 310, 182);
			nudStatusPosition = new NumericUpDown();
			nudStatusPosition.Name = "nudStatusPosition";
			nudStatusPosition.Maximum = 1000000;
			nudStatusPosition.SetBounds(400, 180, 110, 20);
			Controls.Add(nudStatusPosition);
			AddButton("Add Status", "btnAddStatus", 310, 208, new EventHandler(btnAddStatus_Click));
			AddButton("Remove", "btnRemoveStatus", 400, 208, new EventHandler(btnRemoveStatus_Click));
			lbStatusMsgs = new ListBox();
			lbStatusMsgs.Name = "lbStatusMsgs";
			lbStatusMsgs.SetBounds(310, 240, 260, 80);
			Controls.Add(lbStatusMsgs);

			AddButtons(332, 582, null, "Create...", new EventHandler(btnCreate_Click), new EventHandler(btnView_Click));
			Name = "FormDataRecordsFile";
			Text = "ED3 Data Records File Generator";
		}

		private NumericUpDown AddNumber(string strLabel, string strName, int nY, int nMin, int nMax)
		{
			AddLabel(strLabel, 12, nY + 2);
			NumericUpDown number = new NumericUpDown();
			number.Name = strName;
			number.Minimum = nMin;
			number.Maximum = nMax;
			number.SetBounds(140, nY, 100, 20);
			Controls.Add(number);
			return number;
		}

		/// <summary>
		/// A status with the ticked flags, starting at the chosen record. It stays on the records
		/// that follow until a later status starts.
		/// </summary>
		private void btnAddStatus_Click(object sender, EventArgs e)
		{
			string strFlags = "";
			for (int i = 0; i < clbStatusFlags.Items.Count; i++)
			{
				strFlags += clbStatusFlags.GetItemChecked(i) ? "1" : "0";
			}
			DataStatus status = new DataStatus();
			status.DecodeDataStatusMsg(strFlags);
			status.GenerationPosition = (int)nudStatusPosition.Value;
			lbStatusMsgs.Items.Add(status);
		}

		private void btnRemoveStatus_Click(object sender, EventArgs e)
		{
			if (lbStatusMsgs.SelectedIndex >= 0)
			{
				lbStatusMsgs.Items.RemoveAt(lbStatusMsgs.SelectedIndex);
			}
		}

		private void btnCreate_Click(object sender, EventArgs e)
		{
			drFile.NumOfRecords = (int)nudNumOfRecords.Value;
			drFile.IncrementCountBy = (int)nudIncrementCountBy.Value;
			drFile.NumOfDetectors = (int)nudNumOfDetectors.Value;
			drFile.SampleTime = (int)nudSampleTime.Value;
			drFile.SampleEndDateTime = dtpFirstRecord.Value;
			drFile.Detector1Counts = tbDetector1Counts.Text;
			drFile.Detector2Counts = tbDetector2Counts.Text;
			drFile.StatusMsgList = new ArrayList(lbStatusMsgs.Items);

			// The path has no other setter, so nothing is generated unless a file is chosen.
			if (drFile.SelectDataRecordsFile())
			{
				// The progress form subscribes in its constructor, before the worker starts.
				FormCreatingDataFile createMsg = new FormCreatingDataFile(drFile);
				createMsg.Show();

				Thread fileThread = new Thread(new ThreadStart(drFile.CreateDataRecordsFile));
				fileThread.Start();

				// The progress form updates through Invoke, so this thread keeps pumping messages.
				// Create is off meanwhile: a second run would change the file being written.
				((Control)sender).Enabled = false;
				while (fileThread.IsAlive)
				{
					Thread.Sleep(25);
					Application.DoEvents();
				}
				((Control)sender).Enabled = true;
				lblStatus.Text = "Created " + drFile.FullFileName;
			}
		}

		private void btnView_Click(object sender, EventArgs e)
		{
			if (!drFile.ViewDataRecordsFile(drFile.FullFileName.Length == 0))
			{
				MessageBox.Show("Error opening Data Records file for viewing", "View Data Records File Exception",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
