/*
 * Adds a report-file row and Generate and Cancel buttons to the base report form, which supplies
 * the trial summary and the range choice. Generate first checks the range with the base form and
 * then creates the report file. When detailed data is asked for, it writes a heading and one
 * culture-separated line per record in the range. It then closes the file and ends the dialog with
 * OK. Browse only changes the file name that Generate later reads from the text box.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_Utilities;
using IxdaVo.Ed2_ViewControls;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
    /// <summary>
    /// The report generator: the base form's summary and range choice, a file to save to, and
    /// Generate and Cancel. Generate writes the trial's records of the chosen range.
    /// </summary>
    public class GenReportForm : GenReportBaseForm
    {
        /// <summary>
        /// Both come from the caller: the summary gives the default file name and feeds the base
        /// form, and the data set gives the rows that Generate walks.
        /// </summary>
        private TrialDataSummary tmData;
        private TrialDataSet trialDataSet;
        private Label lblFile;
        private TextBox tbFileName;
        private Button btnBrowse;
        private Button btnGenerate;
        private Button btnCancel;

        public GenReportForm(TrialDataSummary tmDataIn, TrialDataSet trialDataSetIn)
        {
            tmData = tmDataIn;
            trialDataSet = trialDataSetIn;

            lblFile = new Label();
            lblFile.Text = "Report File";
            lblFile.Location = new Point(16, 300);
            lblFile.Size = new Size(80, 20);
            tbFileName = new TextBox();
            tbFileName.Name = "tbFileName";
            tbFileName.Location = new Point(104, 298);
            tbFileName.Size = new Size(560, 20);
            // The default path is a Temp folder under the working directory, with the file named
            // after the trial's data file: a DataFileRef of T12 gives Temp/T12.csv there.
            tbFileName.Text = Path.Combine(Path.Combine(ApplicationSettings.GetWorkingDirectory(), "Temp"), tmData.DataFileRef + ".csv");
            btnBrowse = new Button();
            btnBrowse.Text = "Browse...";
            btnBrowse.Location = new Point(680, 296);
            btnBrowse.Size = new Size(96, 24);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            btnGenerate = new Button();
            btnGenerate.Name = "btnGenerate";
            btnGenerate.Text = "Generate";
            btnGenerate.Location = new Point(576, 424);
            btnGenerate.Size = new Size(96, 28);
            btnGenerate.Click += new EventHandler(btnGenerate_Click);
            btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(680, 424);
            btnCancel.Size = new Size(96, 28);
            Controls.AddRange(new Control[] { lblFile, tbFileName, btnBrowse, btnGenerate, btnCancel });
            // Enter runs Generate, and Escape presses Cancel, whose DialogResult closes the
            // dialog.
            AcceptButton = btnGenerate;
            CancelButton = btnCancel;

            // Runs after the controls are added and passes the same summary to the base form.
            EnableBaseForm(tmData);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Report files (*.csv)|*.csv|All files (*.*)|*.*";
            // The dialog opens on the current name, and only an OK replaces the text box contents.
            sfd.FileName = tbFileName.Text;
            if (sfd.ShowDialog(this) == DialogResult.OK)
                tbFileName.Text = sfd.FileName;
            sfd.Dispose();
        }

        private void btnGenerate_Click(object sender, EventArgs e)
        {
            if (!ValidateRange())
                return;
            ReportRangeData rrData = RetrieveSelectedRangeData();

            ReportFile rfReport = new ReportFile(tbFileName.Text);
            rfReport.CreateReportFile();
            // A LinesWritten count of zero right after creation ends the handler here, with
            // nothing written and the dialog left open.
            if (rfReport.LinesWritten == 0)
                return;
            // Fields are joined with the current culture's list separator, for example a comma
            // under en-US and a semicolon under many European cultures; the numbers and dates
            // below also use that culture.
            string sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            if (rrData.reportOptions.bDetailedData)
            {
                rfReport.WriteReportFile(string.Join(sep, new string[] { "Record No", "Record Date", "P1 Count", "P2 Count",
                    "P1 CPS", "P2 CPS", "P1 Doserate", "P2 Doserate", "P1 Dose", "P2 Dose", "P1 TotalDose", "P2 TotalDose", "Enable" }));
                // nRow counts every row from 1, whether it is skipped or not. With SelectedRows 3
                // to 5, only the third to fifth rows are written. DatedRows keeps rows whose date
                // lies within both bounds, inclusive. Any other range writes every row.
                int nRow = 0;
                foreach (dsTrialData.TrialDataRow rdr in trialDataSet.TrialRunData.TrialData)
                {
                    nRow++;
                    if (rrData.eRowRange == ReportRange.SelectedRows && (nRow < rrData.nFirstSelectedRow || nRow > rrData.nLastSelectedRow))
                        continue;
                    if (rrData.eRowRange == ReportRange.DatedRows && (rdr.Record_Date < rrData.dtFirstRecord || rdr.Record_Date > rrData.dtLastRecord))
                        continue;
                    rfReport.WriteReportFile(string.Join(sep, new string[] { rdr.Record_No.ToString(), rdr.Record_Date.ToString("G"),
                        rdr.P1_Count.ToString(), rdr.P2_Count.ToString(), rdr.P1_CPS.ToString("F1"), rdr.P2_CPS.ToString("F1"),
                        rdr.P1_Doserate.ToString("F3"), rdr.P2_Doserate.ToString("F3"), rdr.P1_Dose.ToString("F5"), rdr.P2_Dose.ToString("F5"),
                        rdr.P1_TotalDose.ToString("F5"), rdr.P2_TotalDose.ToString("F5"), rdr.Enable.ToString() }));
                }
            }
            // Without detailed data, the file is only created and closed. Setting DialogResult
            // closes the modal dialog with OK.
            rfReport.CloseReportFile();
            DialogResult = DialogResult.OK;
        }
    }
}
