/*
 * Edits a calibration file through one CalibrationFile object. ShowFields copies that object into
 * the controls, and StoreFields copies the controls back into it. Open loads a chosen file and
 * then calls ShowFields. Save calls StoreFields before asking for a path and writing. View opens
 * the file last saved or loaded. The PIN label is recalculated whenever the serial number text or
 * the calibrate check box changes. A detector count or date that cannot be parsed falls back to 1
 * or to today.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Edits every field of a calibration file (CAL.TXT), then opens, saves and views it through
	/// CalibrationFile. Made once by FormMain and shown again, so closing only hides it.
	/// </summary>
	public class FormGenCalFile : FormGenFileBase
	{
		private CalibrationFile calFile;
		private TextBox tbSerialNo;
		private TextBox tbSoftwareVersion;
		private TextBox tbModelType;
		private TextBox tbDeadTime;
		private TextBox tbStartUpMsg;
		private NumericUpDown nudNoOfDetectors;
		private DateTimePicker dtpCalDate;
		private DateTimePicker dtpReCalDate;
		private CheckBox cbCalcPinCode;
		private Label lblPinCode;
		/// <summary>
		/// Six boxes per column, matching nudNoOfDetectors' maximum of 6 and the six Detector Type
		/// and ISCF properties.
		/// </summary>
		private TextBox[] tbDetectorType = new TextBox[6];
		private TextBox[] tbDetectorISCF = new TextBox[6];

		public FormGenCalFile()
		{
			InitializeComponent();

			// calFile must exist before ShowFields. Setting tbSerialNo.Text there raises
			// TextChanged, and PinCode_Changed then calls calFile.CalcEd2PinCode when the box is
			// ticked.
			calFile = new CalibrationFile();
			ShowFields();
		}

		private void InitializeComponent()
		{
			tbSerialNo = AddField("Serial No", "tbSerialNo", 12);
			tbSoftwareVersion = AddField("Software Version", "tbSoftwareVersion", 40);
			tbModelType = AddField("Model Type", "tbModelType", 68);
			tbDeadTime = AddField("Dead Time", "tbDeadTime", 96);
			tbStartUpMsg = AddField("Start-up Message", "tbStartUpMsg", 124);

			AddLabel("No Of Detectors", 12, 152);
			nudNoOfDetectors = new NumericUpDown();
			nudNoOfDetectors.Name = "nudNoOfDetectors";
			nudNoOfDetectors.Minimum = 1;
			nudNoOfDetectors.Maximum = 6;
			nudNoOfDetectors.SetBounds(130, 150, 60, 20);
			Controls.Add(nudNoOfDetectors);

			AddLabel("Calibration Date", 12, 180);
			dtpCalDate = AddDate("dtpCalDate", 178);
			AddLabel("Re-calibration Date", 12, 208);
			dtpReCalDate = AddDate("dtpReCalDate", 206);

			cbCalcPinCode = new CheckBox();
			cbCalcPinCode.Name = "cbCalcPinCode";
			cbCalcPinCode.Text = "Calibrate on insert (PIN from the serial no)";
			cbCalcPinCode.SetBounds(12, 236, 280, 22);
			Controls.Add(cbCalcPinCode);
			lblPinCode = AddLabel("PIN Code: 0000", 12, 262);
			lblPinCode.Name = "lblPinCode";
			cbCalcPinCode.CheckedChanged += new EventHandler(PinCode_Changed);
			tbSerialNo.TextChanged += new EventHandler(PinCode_Changed);

			AddLabel("Detector    Type     ISCF", 310, 12);
			for (int i = 0; i < 6; i++)
			{
				AddLabel((i + 1).ToString(), 320, 42 + (i * 28));
				tbDetectorType[i] = AddBox("tbDetector" + (i + 1) + "Type", 360, 40 + (i * 28), 40);
				tbDetectorISCF[i] = AddBox("tbDetector" + (i + 1) + "ISCF", 410, 40 + (i * 28), 60);
			}

			AddButtons(296, 484, new EventHandler(btnOpen_Click), "Save...", new EventHandler(btnSave_Click), new EventHandler(btnView_Click));
			Name = "FormGenCalFile";
			Text = "ED3 Calibration File Generator";
		}

		private DateTimePicker AddDate(string strName, int nY)
		{
			DateTimePicker picker = new DateTimePicker();
			picker.Name = strName;
			picker.Format = DateTimePickerFormat.Custom;
			picker.CustomFormat = "yyyy-MM-dd";
			picker.SetBounds(130, nY, 150, 20);
			Controls.Add(picker);
			return picker;
		}

		private TextBox AddField(string strLabel, string strName, int nY)
		{
			AddLabel(strLabel, 12, nY + 2);
			return AddBox(strName, 130, nY, 150);
		}

		/// <summary>
		/// Puts the calibration file's fields into the controls.
		/// </summary>
		private void ShowFields()
		{
			tbSerialNo.Text = calFile.SerialNo;
			tbSoftwareVersion.Text = calFile.SoftwareVersion;
			tbModelType.Text = calFile.ModelType;
			tbDeadTime.Text = calFile.DeadTime;
			tbStartUpMsg.Text = calFile.StartUpMsg;
			try
			{
				// A stored "003" parses to 3. Text that is not a number throws, and so does a
				// value outside 1 to 6, which the NumericUpDown rejects. Both cases end in the
				// catch and show 1.
				nudNoOfDetectors.Value = int.Parse(calFile.NoOfDetectors);
			}
			catch
			{
				nudNoOfDetectors.Value = 1;
			}
			dtpCalDate.Value = ParseDate(calFile.CalDate);
			dtpReCalDate.Value = ParseDate(calFile.ReCalDate);
			// Setting Checked raises CheckedChanged when the value changes, so the PIN label
			// follows the serial number that was just set.
			cbCalcPinCode.Checked = calFile.CheckPinCode();
			string[] strTypes = { calFile.Detector1Type, calFile.Detector2Type, calFile.Detector3Type, calFile.Detector4Type, calFile.Detector5Type, calFile.Detector6Type };
			string[] strISCFs = { calFile.Detector1ISCF, calFile.Detector2ISCF, calFile.Detector3ISCF, calFile.Detector4ISCF, calFile.Detector5ISCF, calFile.Detector6ISCF };
			for (int i = 0; i < 6; i++)
			{
				tbDetectorType[i].Text = strTypes[i];
				tbDetectorISCF[i].Text = strISCFs[i];
			}
		}

		/// <summary>
		/// Copies the controls into the calibration file. The PIN is the one derived from the
		/// serial number when calibration is chosen, else "0000".
		/// </summary>
		private void StoreFields()
		{
			calFile.SerialNo = tbSerialNo.Text;
			calFile.SoftwareVersion = tbSoftwareVersion.Text;
			calFile.ModelType = tbModelType.Text;
			calFile.DeadTime = tbDeadTime.Text;
			calFile.StartUpMsg = tbStartUpMsg.Text;
			// The "000" format writes 3 as "003", a form the int.Parse in ShowFields reads back.
			calFile.NoOfDetectors = nudNoOfDetectors.Value.ToString("000");
			// Dates are stored as yyyyMMdd, the exact pattern ParseDate expects when the file is
			// reloaded.
			calFile.CalDate = dtpCalDate.Value.ToString("yyyyMMdd");
			calFile.ReCalDate = dtpReCalDate.Value.ToString("yyyyMMdd");
			calFile.PinCode = GetPinCode();
			calFile.Detector1Type = tbDetectorType[0].Text;
			calFile.Detector2Type = tbDetectorType[1].Text;
			calFile.Detector3Type = tbDetectorType[2].Text;
			calFile.Detector4Type = tbDetectorType[3].Text;
			calFile.Detector5Type = tbDetectorType[4].Text;
			calFile.Detector6Type = tbDetectorType[5].Text;
			calFile.Detector1ISCF = tbDetectorISCF[0].Text;
			calFile.Detector2ISCF = tbDetectorISCF[1].Text;
			calFile.Detector3ISCF = tbDetectorISCF[2].Text;
			calFile.Detector4ISCF = tbDetectorISCF[3].Text;
			calFile.Detector5ISCF = tbDetectorISCF[4].Text;
			calFile.Detector6ISCF = tbDetectorISCF[5].Text;
		}

		private string GetPinCode()
		{
			// A PIN is computed from the serial number only when calibrate-on-insert is ticked;
			// otherwise "0000" is stored.
			return cbCalcPinCode.Checked ? calFile.CalcEd2PinCode(tbSerialNo.Text) : "0000";
		}

		private static DateTime ParseDate(string strDate)
		{
			try
			{
				// Parsing uses the invariant culture, so the result does not depend on the
				// machine's regional settings. An empty or malformed string throws and falls back
				// to today's date.
				return DateTime.ParseExact(strDate, "yyyyMMdd", CultureInfo.InvariantCulture);
			}
			catch
			{
				return DateTime.Today;
			}
		}

		private void PinCode_Changed(object sender, EventArgs e)
		{
			lblPinCode.Text = "PIN Code: " + GetPinCode();
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			// When the open dialog is cancelled this returns false and the controls stay as they
			// are.
			if (calFile.SelectCalFileOpen())
			{
				if (calFile.LoadCalibrationFile())
				{
					ShowFields();
					lblStatus.Text = "Loaded " + calFile.FullPath;
				}
				else
				{
					MessageBox.Show("Failed to open/load saved Calibration file", "Open ED3 Calibration File Error",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// The controls are copied into calFile even if the save dialog is then cancelled.
			StoreFields();
			// CreateFile reports its own failure in a message box.
			if (calFile.SelectCalFileSave() && calFile.CreateCalibrationFile())
			{
				lblStatus.Text = "Saved " + calFile.FullPath;
			}
		}

		private void btnView_Click(object sender, EventArgs e)
		{
			// The file last saved or loaded is shown; with none yet, an open dialog asks for one.
			if (!calFile.ViewCalibrationFile(calFile.FullPath.Length == 0))
			{
				MessageBox.Show("Error opening Calibration file for viewing", "View Calibration File Exception",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
