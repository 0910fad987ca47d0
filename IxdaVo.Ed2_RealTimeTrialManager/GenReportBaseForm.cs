/*
 * Lets a report dialog choose which part of a trial data summary to export: all records, a span of
 * row numbers, or a span of dates and times. A derived form passes the summary to EnableBaseForm,
 * which fills the summary view, preloads the range controls with the data's full extent and
 * selects export all. The shared radio-button handler keeps the range kind in rrdRange matching
 * the checked button and enables only the matching group. ValidateRange calls
 * RetrieveSelectedRangeData to copy the control values into rrdRange, then checks that the bounds
 * are in order and shows a message box if they are not.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_ViewControls;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
	/// <summary>
	/// Derived report dialogs inherit the summary box and range options laid out here, and they use
	/// the protected methods to load data and read back the chosen range.
	/// </summary>
	public class GenReportBaseForm : System.Windows.Forms.Form
	{
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton rbExportRowRange;
        private System.Windows.Forms.RadioButton rbExportAll;
        private System.Windows.Forms.RadioButton rbExportDateRange;
        private System.Windows.Forms.GroupBox gbDataOptions;
        private System.Windows.Forms.GroupBox gbDateRange;
        private System.Windows.Forms.GroupBox gbRowRange;
        private System.Windows.Forms.NumericUpDown nudStartRow;
        private System.Windows.Forms.NumericUpDown nudEndRow;
        private IxdaVo.Ed2_Tools.TrialDataSummary tmData;
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.DateTimePicker dtpStartTime;
        private System.Windows.Forms.DateTimePicker dtpEndTime;

        private SummaryDataView summaryDataView2;

        /// <summary>
        /// A single instance for the form's lifetime: the radio-button handler writes its range
        /// kind, and RetrieveSelectedRangeData writes its bounds into the same object.
        /// </summary>
        private IxdaVo.Ed2_Tools.ReportRangeData rrdRange;

		public GenReportBaseForm()
        {			
            InitializeComponent();
            rrdRange = new ReportRangeData();

		}

        /// <summary>
        /// Fills the summary and preloads the row and date controls with the full extent of the
        /// data; null clears the summary and leaves the controls unchanged.
        /// </summary>
        protected void EnableBaseForm(TrialDataSummary tmDataIn)
        {
            tmData = tmDataIn;

            if (tmData == null)
            {
                summaryDataView2.ClearData();
            }
            else
            {
                summaryDataView2.EnableData(tmDataIn);

                nudStartRow.Value = 1;
                // A record count above the designer's maximum of 1000000 raises both maxima to it.
                nudStartRow.Maximum = nudEndRow.Maximum = Math.Max(nudEndRow.Maximum, tmData.NoOfDataRecords);
                // NumericUpDown rejects a Value above its Maximum, so the maxima must be raised
                // first; with 1500000 records the maxima become 1500000 before the end row is set
                // to it.
                nudEndRow.Value = tmData.NoOfDataRecords;

                dtpStartDate.Value = tmData.FirstRecordDateTime.Date;
                // The time picker shows only the time part, so the full value is passed; the date
                // comes from the date picker.
                dtpStartTime.Value = tmData.FirstRecordDateTime;
                dtpEndDate.Value = tmData.LastRecordDateTime.Date;
                dtpEndTime.Value = tmData.LastRecordDateTime;
            }

            // Export all is always the selection after loading, so both range groups start
            // disabled.
            rbExportAll.Checked = true;   
        }	

        protected override void Dispose(bool disposing)
		{
            if (disposing)
			{
                if (components != null)
				{
                    components.Dispose();
                }
            }
            base.Dispose(disposing);

            GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Designer layout. The date range button starts checked here, but EnableBaseForm switches
        /// the selection to export all once data is loaded.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GenReportBaseForm));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.summaryDataView2 = new IxdaVo.Ed2_ViewControls.SummaryDataView();
            this.gbDataOptions = new System.Windows.Forms.GroupBox();
            this.gbRowRange = new System.Windows.Forms.GroupBox();
            this.nudEndRow = new System.Windows.Forms.NumericUpDown();
            this.nudStartRow = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gbDateRange = new System.Windows.Forms.GroupBox();
            this.dtpEndTime = new System.Windows.Forms.DateTimePicker();
            this.dtpStartTime = new System.Windows.Forms.DateTimePicker();
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.rbExportRowRange = new System.Windows.Forms.RadioButton();
            this.rbExportAll = new System.Windows.Forms.RadioButton();
            this.rbExportDateRange = new System.Windows.Forms.RadioButton();
            this.groupBox2.SuspendLayout();
            this.gbDataOptions.SuspendLayout();
            this.gbRowRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudEndRow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudStartRow)).BeginInit();
            this.gbDateRange.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.summaryDataView2);
            this.groupBox2.Location = new System.Drawing.Point(8, 10);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(776, 126);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Session Data Summary";
            // 
            // summaryDataView2
            // 
            this.summaryDataView2.Location = new System.Drawing.Point(8, 16);
            this.summaryDataView2.Name = "summaryDataView2";
            this.summaryDataView2.Size = new System.Drawing.Size(760, 96);
            this.summaryDataView2.TabIndex = 0;
            // 
            // gbDataOptions
            // 
            this.gbDataOptions.Controls.Add(this.gbRowRange);
            this.gbDataOptions.Controls.Add(this.gbDateRange);
            this.gbDataOptions.Controls.Add(this.rbExportRowRange);
            this.gbDataOptions.Controls.Add(this.rbExportAll);
            this.gbDataOptions.Controls.Add(this.rbExportDateRange);
            this.gbDataOptions.Location = new System.Drawing.Point(8, 144);
            this.gbDataOptions.Name = "gbDataOptions";
            this.gbDataOptions.Size = new System.Drawing.Size(776, 137);
            this.gbDataOptions.TabIndex = 11;
            this.gbDataOptions.TabStop = false;
            this.gbDataOptions.Text = "Session Data Range Options";
            // 
            // gbRowRange
            // 
            this.gbRowRange.Controls.Add(this.nudEndRow);
            this.gbRowRange.Controls.Add(this.nudStartRow);
            this.gbRowRange.Controls.Add(this.label2);
            this.gbRowRange.Controls.Add(this.label1);
            this.gbRowRange.Location = new System.Drawing.Point(288, 48);
            this.gbRowRange.Name = "gbRowRange";
            this.gbRowRange.Size = new System.Drawing.Size(160, 72);
            this.gbRowRange.TabIndex = 12;
            this.gbRowRange.TabStop = false;
            // 
            // nudEndRow
            // 
            this.nudEndRow.Location = new System.Drawing.Point(79, 40);
            this.nudEndRow.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nudEndRow.Name = "nudEndRow";
            this.nudEndRow.Size = new System.Drawing.Size(72, 20);
            this.nudEndRow.TabIndex = 14;
            this.nudEndRow.Value = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            // 
            // nudStartRow
            // 
            this.nudStartRow.Location = new System.Drawing.Point(79, 16);
            this.nudStartRow.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nudStartRow.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudStartRow.Name = "nudStartRow";
            this.nudStartRow.Size = new System.Drawing.Size(72, 20);
            this.nudStartRow.TabIndex = 13;
            this.nudStartRow.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "End Row No";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Start Row No";
            // 
            // gbDateRange
            // 
            this.gbDateRange.Controls.Add(this.dtpEndTime);
            this.gbDateRange.Controls.Add(this.dtpStartTime);
            this.gbDateRange.Controls.Add(this.dtpEndDate);
            this.gbDateRange.Controls.Add(this.dtpStartDate);
            this.gbDateRange.Controls.Add(this.label3);
            this.gbDateRange.Controls.Add(this.label4);
            this.gbDateRange.Location = new System.Drawing.Point(488, 48);
            this.gbDateRange.Name = "gbDateRange";
            this.gbDateRange.Size = new System.Drawing.Size(272, 72);
            this.gbDateRange.TabIndex = 11;
            this.gbDateRange.TabStop = false;
            // 
            // dtpEndTime
            // 
            this.dtpEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpEndTime.Location = new System.Drawing.Point(192, 40);
            this.dtpEndTime.Name = "dtpEndTime";
            this.dtpEndTime.ShowUpDown = true;
            this.dtpEndTime.Size = new System.Drawing.Size(72, 20);
            this.dtpEndTime.TabIndex = 14;
            // 
            // dtpStartTime
            // 
            this.dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpStartTime.Location = new System.Drawing.Point(192, 16);
            this.dtpStartTime.Name = "dtpStartTime";
            this.dtpStartTime.ShowUpDown = true;
            this.dtpStartTime.Size = new System.Drawing.Size(72, 20);
            this.dtpStartTime.TabIndex = 13;
            // 
            // dtpEndDate
            // 
            this.dtpEndDate.Location = new System.Drawing.Point(64, 39);
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.Size = new System.Drawing.Size(120, 20);
            this.dtpEndDate.TabIndex = 12;
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.Location = new System.Drawing.Point(64, 16);
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Size = new System.Drawing.Size(120, 20);
            this.dtpStartDate.TabIndex = 11;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 23);
            this.label3.TabIndex = 8;
            this.label3.Text = "End Date";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 20);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 23);
            this.label4.TabIndex = 7;
            this.label4.Text = "Start Date";
            // 
            // rbExportRowRange
            // 
            this.rbExportRowRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbExportRowRange.Location = new System.Drawing.Point(296, 24);
            this.rbExportRowRange.Name = "rbExportRowRange";
            this.rbExportRowRange.Size = new System.Drawing.Size(112, 24);
            this.rbExportRowRange.TabIndex = 1;
            this.rbExportRowRange.Text = "Export row range";
            this.rbExportRowRange.CheckedChanged += new System.EventHandler(this.rbDataOptions_CheckedChanged);
            // 
            // rbExportAll
            // 
            this.rbExportAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbExportAll.Location = new System.Drawing.Point(120, 24);
            this.rbExportAll.Name = "rbExportAll";
            this.rbExportAll.TabIndex = 0;
            this.rbExportAll.Text = "Export all data";
            this.rbExportAll.CheckedChanged += new System.EventHandler(this.rbDataOptions_CheckedChanged);
            // 
            // rbExportDateRange
            // 
            this.rbExportDateRange.Checked = true;
            this.rbExportDateRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbExportDateRange.Location = new System.Drawing.Point(488, 24);
            this.rbExportDateRange.Name = "rbExportDateRange";
            this.rbExportDateRange.Size = new System.Drawing.Size(112, 24);
            this.rbExportDateRange.TabIndex = 2;
            this.rbExportDateRange.TabStop = true;
            this.rbExportDateRange.Text = "Export date range";
            this.rbExportDateRange.CheckedChanged += new System.EventHandler(this.rbDataOptions_CheckedChanged);
            // 
            // GenReportBaseForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(792, 466);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gbDataOptions);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GenReportBaseForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Report Generator";
            this.groupBox2.ResumeLayout(false);
            this.gbDataOptions.ResumeLayout(false);
            this.gbRowRange.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudEndRow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudStartRow)).EndInit();
            this.gbDateRange.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// All three buttons share this handler; only the checked one decides which range group is
        /// enabled and which range kind is stored.
        /// </summary>
        private void rbDataOptions_CheckedChanged(object sender, System.EventArgs e)
        {
            // A switch fires this handler twice, once for the button losing its check and once for
            // the one gaining it. Reading the Checked flags instead of the sender makes both calls
            // end in the same state.
            if (rbExportAll.Checked)
            {
                gbDateRange.Enabled = false;
                gbRowRange.Enabled = false;
                rrdRange.eRowRange = ReportRange.AllRows;
            }	
            else if (rbExportRowRange.Checked)
            {
                gbDateRange.Enabled = false;
                gbRowRange.Enabled = true;
                rrdRange.eRowRange = ReportRange.SelectedRows;                
            }  
            else if (rbExportDateRange.Checked)
            {
                gbDateRange.Enabled = true;
                gbRowRange.Enabled = false;
                rrdRange.eRowRange = ReportRange.DatedRows;
            }
        }

        /// <summary>
        /// Copies the pickers into the range only for the selected kind; the other fields keep
        /// earlier values.
        /// </summary>
        protected ReportRangeData RetrieveSelectedRangeData()
        {
            if (rrdRange.eRowRange == ReportRange.SelectedRows)
            {
                rrdRange.nFirstSelectedRow = (int)nudStartRow.Value;
                rrdRange.nLastSelectedRow = (int)nudEndRow.Value;
            }
            else if (rrdRange.eRowRange == ReportRange.DatedRows)
            {
                // Joins the date from one picker with the time from another and drops
                // milliseconds, e.g. 3 May plus 14:05:09 gives 3 May 14:05:09.
                rrdRange.dtFirstRecord = new DateTime(dtpStartDate.Value.Year, dtpStartDate.Value.Month, dtpStartDate.Value.Day,
                    dtpStartTime.Value.Hour, dtpStartTime.Value.Minute, dtpStartTime.Value.Second); 
                rrdRange.dtLastRecord = new DateTime(dtpEndDate.Value.Year, dtpEndDate.Value.Month, dtpEndDate.Value.Day,
                    dtpEndTime.Value.Hour, dtpEndTime.Value.Minute, dtpEndTime.Value.Second); 
            }

            // The form's own instance is returned, not a copy, so a caller's reference sees any
            // later retrieval.
            return rrdRange;
        }

        /// <summary>
        /// Refreshes rrdRange from the controls before checking, so the verdict matches what is on
        /// screen. Export all passes with no checks, and on success rrdRange holds the bounds ready
        /// to use.
        /// </summary>
        protected bool ValidateRange()
        {
            bool bValidated = true;
            string strError = "";

            RetrieveSelectedRangeData();

            if (rrdRange.eRowRange == ReportRange.SelectedRows)
            {
                // Equal start and end rows are rejected, so a row range always covers at least two
                // rows.
                if (rrdRange.nFirstSelectedRow >= rrdRange.nLastSelectedRow)
                {
                    strError = "\nThe range End Row number must be higher than the Start Row number";
                    bValidated = false;
                }
            }
            else if (rrdRange.eRowRange == ReportRange.DatedRows)
            {
                // Equal start and end times are rejected as well.
                if (rrdRange.dtFirstRecord >= rrdRange.dtLastRecord)
                {
                    strError = "\nThe range End Date must be later than the Start Date";
                    bValidated = false;
                }
            }
            else bValidated = true;

            // The error is reported here, so callers get only the boolean and need not show a
            // message of their own.
            if (!bValidated)
                MessageBox.Show(strError, "Session Data Range Validation Error");

            return bValidated;
        }
	}   

}
