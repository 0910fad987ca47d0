#region File Description
//
// TextualDataView.cs
//
//  View the textual trial data in the standard way
//
#endregion


using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;


namespace IxdaVo.Ed2_ViewControls
{
    /// <summary>
    /// Standard TextualDataView display for Trial Data
    /// </summary>
    public class TextualDataView : System.Windows.Forms.UserControl
    {
        #region Component Designer generated code
        /// <summary>
        /// Custom grid subclass that fills the control above the bottom panel; its second table
        /// style is the one ModifyGridHeadings adds at run time and ReDrawDataGrid repopulates.
        /// </summary>
        private EditDataGrid dataGrid1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Summary of the trial now shown. Null means nothing is bound, and EnableView then always
        /// rebuilds; its DataFileRef is what EnableView compares to skip a redundant redraw.
        /// </summary>
        private IxdaVo.Ed2_Tools.TrialDataSummary currentTmData = null;
        /// <summary>
        /// Data set whose TrialRunData.TrialData table is bound to the grid and scanned by
        /// ReCalcMaxValues; btnEditEnabledRows_Click does nothing while it is null.
        /// </summary>
        private TrialDataSet currentTrialDataSet = null;
        /// <summary>
        /// Holds the per-column styles for the "TrialData" mapping. ReDrawDataGrid clears and
        /// refills it, and the gridlines checkbox switches its line style.
        /// </summary>
        private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
        /// <summary>
        /// Designer-created style with an empty MappingName; the shown code never puts columns in
        /// it.
        /// </summary>
        private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;


        /// <summary>
        /// Column styles are built in ModifyGridHeadings, not by the designer. Columns 1, 2 and the
        /// bool column are shared, 3 to 6 show P1 data, and 13 to 16 are their P2 counterparts in
        /// the same order.
        /// </summary>
        private DataGridColoredBoolColumn dataGridBoolColumn1;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn1;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn2;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn3;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn4;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn5;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn6;
          

        private DataGridColoredTextBoxColumn dataGridTextBoxColumn13;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn14;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn15;
        private DataGridColoredTextBoxColumn dataGridTextBoxColumn16;
		

        /// <summary>
        /// Backing field for DisabledCount; write it through the property so the text box stays in
        /// step.
        /// </summary>
        private int nDisabledCount = 0;
        private System.Windows.Forms.Panel panelButtons;
        /// <summary>
        /// Set true after a confirmed edit of enabled rows and read by callers through
        /// DataModified; nothing in this class sets it back to false afterwards.
        /// </summary>
        private bool bDataModified = false;
        private System.Windows.Forms.TextBox tbNoDisabled;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cbGridlines;
        private System.Windows.Forms.TextBox tbMaxDoserateP1;
        private System.Windows.Forms.TextBox tbTotalDoseP1;
        private System.Windows.Forms.TextBox tbMaxDoserateP2;
        private System.Windows.Forms.TextBox tbTotalDoseP2;
        private System.Windows.Forms.Label lblP2MaxDoserate;
        private System.Windows.Forms.Label lblP2MaxDose;
        private System.Windows.Forms.Button btnEditEnabledRows;
        /// <summary>
        /// Last value passed to EnableView, handed on to the edit form when the enabled rows are
        /// edited.
        /// </summary>
        private bool bRealTimeData = false;
        private bool bUkFormat = true;
        private System.Windows.Forms.Label lblP1MaxDose;
        private System.Windows.Forms.Label lblP1MaxDoserate;
        private System.Windows.Forms.Panel panelMaxP1P2Labels;
        private System.Windows.Forms.Panel panelP1;
        private System.Windows.Forms.Panel panelP2;
        /// <summary>
        /// Doserate unit label used in headers and summary boxes. The dose label is derived by
        /// removing "/h", so the default "uSv/h" gives "uSv".
        /// </summary>
        string strDoserateUnits = "uSv/h";
        #endregion

        #region Constructor, Destructor

        /// <summary>
        /// Builds the designer controls first, because ModifyGridHeadings adds its table style to
        /// dataGrid1 and would fail on a null grid.
        /// </summary>
        public TextualDataView()
        {
            InitializeComponent();
            currentTmData     = null;
            currentTrialDataSet = null;
            ModifyGridHeadings();
            DisabledCount = 0;
            bDataModified = false;
            bRealTimeData = false;

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components are released, and only during an explicit Dispose, not from
            // a finalizer.
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }
        #endregion


        private void InitializeComponent()
        {
            this.dataGrid1 = new EditDataGrid();
            this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.lblP1MaxDose = new System.Windows.Forms.Label();
            this.lblP1MaxDoserate = new System.Windows.Forms.Label();
            this.lblP2MaxDose = new System.Windows.Forms.Label();
            this.lblP2MaxDoserate = new System.Windows.Forms.Label();
            this.tbMaxDoserateP2 = new System.Windows.Forms.TextBox();
            this.tbTotalDoseP2 = new System.Windows.Forms.TextBox();
            this.tbMaxDoserateP1 = new System.Windows.Forms.TextBox();
            this.tbTotalDoseP1 = new System.Windows.Forms.TextBox();
            this.tbNoDisabled = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbGridlines = new System.Windows.Forms.CheckBox();
            this.btnEditEnabledRows = new System.Windows.Forms.Button();
            this.panelMaxP1P2Labels = new System.Windows.Forms.Panel();
            this.panelP1 = new System.Windows.Forms.Panel();
            this.panelP2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.panelMaxP1P2Labels.SuspendLayout();
            this.panelP1.SuspendLayout();
            this.panelP2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGrid1
            // 
            this.dataGrid1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGrid1.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
            this.dataGrid1.DataMember = "";
            this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGrid1.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(0, 0);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.PreferredColumnWidth = 100;
            this.dataGrid1.PreferredRowHeight = 18;
            this.dataGrid1.RowHeaderWidth = 30;
            this.dataGrid1.Size = new System.Drawing.Size(712, 616);
            this.dataGrid1.TabIndex = 7;
            this.dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle2});
            // 
            // dataGridTableStyle2
            // 
            this.dataGridTableStyle2.DataGrid = this.dataGrid1;
            this.dataGridTableStyle2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridTableStyle2.MappingName = "";
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.SystemColors.Control;
            this.panelButtons.Controls.Add(this.panelMaxP1P2Labels);
            this.panelButtons.Controls.Add(this.panelP1);
            this.panelButtons.Controls.Add(this.tbNoDisabled);
            this.panelButtons.Controls.Add(this.cbGridlines);
            this.panelButtons.Controls.Add(this.btnEditEnabledRows);
            this.panelButtons.Controls.Add(this.panelP2);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 616);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(712, 56);
            this.panelButtons.TabIndex = 15;
            // 
            // lblP1MaxDose
            // 
            this.lblP1MaxDose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblP1MaxDose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblP1MaxDose.Location = new System.Drawing.Point(5, 36);
            this.lblP1MaxDose.Name = "lblP1MaxDose";
            this.lblP1MaxDose.Size = new System.Drawing.Size(16, 16);
            this.lblP1MaxDose.TabIndex = 35;
            this.lblP1MaxDose.Text = "P1";
            this.lblP1MaxDose.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblP1MaxDoserate
            // 
            this.lblP1MaxDoserate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblP1MaxDoserate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblP1MaxDoserate.Location = new System.Drawing.Point(5, 12);
            this.lblP1MaxDoserate.Name = "lblP1MaxDoserate";
            this.lblP1MaxDoserate.Size = new System.Drawing.Size(16, 16);
            this.lblP1MaxDoserate.TabIndex = 34;
            this.lblP1MaxDoserate.Text = "P1";
            this.lblP1MaxDoserate.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblP2MaxDose
            // 
            this.lblP2MaxDose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblP2MaxDose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblP2MaxDose.Location = new System.Drawing.Point(2, 36);
            this.lblP2MaxDose.Name = "lblP2MaxDose";
            this.lblP2MaxDose.Size = new System.Drawing.Size(16, 16);
            this.lblP2MaxDose.TabIndex = 33;
            this.lblP2MaxDose.Text = "P2";
            this.lblP2MaxDose.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblP2MaxDoserate
            // 
            this.lblP2MaxDoserate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblP2MaxDoserate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblP2MaxDoserate.Location = new System.Drawing.Point(2, 12);
            this.lblP2MaxDoserate.Name = "lblP2MaxDoserate";
            this.lblP2MaxDoserate.Size = new System.Drawing.Size(16, 16);
            this.lblP2MaxDoserate.TabIndex = 32;
            this.lblP2MaxDoserate.Text = "P2";
            this.lblP2MaxDoserate.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tbMaxDoserateP2
            // 
            this.tbMaxDoserateP2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.tbMaxDoserateP2.Location = new System.Drawing.Point(24, 8);
            this.tbMaxDoserateP2.Name = "tbMaxDoserateP2";
            this.tbMaxDoserateP2.ReadOnly = true;
            this.tbMaxDoserateP2.Size = new System.Drawing.Size(104, 20);
            this.tbMaxDoserateP2.TabIndex = 31;
            this.tbMaxDoserateP2.Text = "";
            this.tbMaxDoserateP2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbTotalDoseP2
            // 
            this.tbTotalDoseP2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.tbTotalDoseP2.Location = new System.Drawing.Point(24, 32);
            this.tbTotalDoseP2.Name = "tbTotalDoseP2";
            this.tbTotalDoseP2.ReadOnly = true;
            this.tbTotalDoseP2.Size = new System.Drawing.Size(104, 20);
            this.tbTotalDoseP2.TabIndex = 30;
            this.tbTotalDoseP2.Text = "";
            this.tbTotalDoseP2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbMaxDoserateP1
            // 
            this.tbMaxDoserateP1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.tbMaxDoserateP1.Location = new System.Drawing.Point(24, 8);
            this.tbMaxDoserateP1.Name = "tbMaxDoserateP1";
            this.tbMaxDoserateP1.ReadOnly = true;
            this.tbMaxDoserateP1.Size = new System.Drawing.Size(104, 20);
            this.tbMaxDoserateP1.TabIndex = 29;
            this.tbMaxDoserateP1.Text = "";
            this.tbMaxDoserateP1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbTotalDoseP1
            // 
            this.tbTotalDoseP1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.tbTotalDoseP1.Location = new System.Drawing.Point(24, 32);
            this.tbTotalDoseP1.Name = "tbTotalDoseP1";
            this.tbTotalDoseP1.ReadOnly = true;
            this.tbTotalDoseP1.Size = new System.Drawing.Size(104, 20);
            this.tbTotalDoseP1.TabIndex = 28;
            this.tbTotalDoseP1.Text = "";
            this.tbTotalDoseP1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tbNoDisabled
            // 
            this.tbNoDisabled.Location = new System.Drawing.Point(8, 5);
            this.tbNoDisabled.Name = "tbNoDisabled";
            this.tbNoDisabled.ReadOnly = true;
            this.tbNoDisabled.Size = new System.Drawing.Size(120, 20);
            this.tbNoDisabled.TabIndex = 27;
            this.tbNoDisabled.Text = "0 Rows Disabled";
            this.tbNoDisabled.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(8, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(152, 16);
            this.label3.TabIndex = 25;
            this.label3.Text = "Max Doserate (Enabled Values)";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label4.Location = new System.Drawing.Point(8, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(152, 16);
            this.label4.TabIndex = 26;
            this.label4.Text = "Total Dose (Enabled Values)";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbGridlines
            // 
            this.cbGridlines.Checked = true;
            this.cbGridlines.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbGridlines.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbGridlines.Location = new System.Drawing.Point(152, 6);
            this.cbGridlines.Name = "cbGridlines";
            this.cbGridlines.Size = new System.Drawing.Size(111, 19);
            this.cbGridlines.TabIndex = 24;
            this.cbGridlines.Text = "Display Gridlines";
            this.cbGridlines.CheckedChanged += new System.EventHandler(this.cbGridlines_CheckedChanged);
            // 
            // btnEditEnabledRows
            // 
            this.btnEditEnabledRows.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEditEnabledRows.Location = new System.Drawing.Point(8, 28);
            this.btnEditEnabledRows.Name = "btnEditEnabledRows";
            this.btnEditEnabledRows.Size = new System.Drawing.Size(120, 22);
            this.btnEditEnabledRows.TabIndex = 21;
            this.btnEditEnabledRows.Text = "Edit Enabled Rows";
            this.btnEditEnabledRows.Click += new System.EventHandler(this.btnEditEnabledRows_Click);
            // 
            // panelMaxP1P2Labels
            // 
            this.panelMaxP1P2Labels.Controls.Add(this.label3);
            this.panelMaxP1P2Labels.Controls.Add(this.label4);
            this.panelMaxP1P2Labels.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelMaxP1P2Labels.Location = new System.Drawing.Point(272, 0);
            this.panelMaxP1P2Labels.Name = "panelMaxP1P2Labels";
            this.panelMaxP1P2Labels.Size = new System.Drawing.Size(168, 56);
            this.panelMaxP1P2Labels.TabIndex = 36;
            // 
            // panelP1
            // 
            this.panelP1.Controls.Add(this.tbTotalDoseP1);
            this.panelP1.Controls.Add(this.lblP1MaxDose);
            this.panelP1.Controls.Add(this.lblP1MaxDoserate);
            this.panelP1.Controls.Add(this.tbMaxDoserateP1);
            this.panelP1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelP1.Location = new System.Drawing.Point(440, 0);
            this.panelP1.Name = "panelP1";
            this.panelP1.Size = new System.Drawing.Size(136, 56);
            this.panelP1.TabIndex = 37;
            // 
            // panelP2
            // 
            this.panelP2.Controls.Add(this.tbTotalDoseP2);
            this.panelP2.Controls.Add(this.lblP2MaxDoserate);
            this.panelP2.Controls.Add(this.lblP2MaxDose);
            this.panelP2.Controls.Add(this.tbMaxDoserateP2);
            this.panelP2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelP2.Location = new System.Drawing.Point(576, 0);
            this.panelP2.Name = "panelP2";
            this.panelP2.Size = new System.Drawing.Size(136, 56);
            this.panelP2.TabIndex = 38;
            // 
            // TextualDataView
            // 
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.panelButtons);
            this.Name = "TextualDataView";
            this.Size = new System.Drawing.Size(712, 672);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.panelMaxP1P2Labels.ResumeLayout(false);
            this.panelP1.ResumeLayout(false);
            this.panelP2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Stores the flag; it has no effect on the drawing done in this class.
        /// </summary>
        public void UkFormat(bool bUk)
        {
            bUkFormat = bUk;
        }

        /// <summary>
        /// The new label is used only when ReDrawDataGrid or ReCalcMaxValues next runs, so headers
        /// already on screen keep the old units until a redraw.
        /// </summary>
        public void DoserateUnits(string strType)
        {
            strDoserateUnits = strType;
        }

        public bool DataModified
        {
            get { return bDataModified; }
        }

        #region Public Interface
        /// <summary>
        /// Rebuilds the grid on the first call after construction or ResetView, and again whenever
        /// the summary names a different DataFileRef. Otherwise the call only updates the real-time
        /// flag, so a new trialDataSet with the same file reference is not rebound.
        /// </summary>
        public void EnableView(IxdaVo.Ed2_Tools.TrialDataSummary tmDataIn, TrialDataSet trialDataSet, bool bRealTimeManagerData)
        {
            bRealTimeData = bRealTimeManagerData;
            // The null check must come first, because the comparison below dereferences
            // currentTmData.
            if (currentTmData == null)
            {
                ReFreshDataGrid(tmDataIn, trialDataSet);
                return;
            }
            if (currentTmData.DataFileRef != tmDataIn.DataFileRef)
                ReFreshDataGrid(tmDataIn, trialDataSet);
        }
        #endregion

        /// <summary>
        /// Setting the count also rewrites the read-only text box, e.g. 3 becomes "3 Rows
        /// Disabled".
        /// </summary>
        private int DisabledCount 
        {
            get { return nDisabledCount; }
            set 
            { 
                nDisabledCount = value;
                tbNoDisabled.Text = nDisabledCount.ToString() + " Rows Disabled";
            }
        }

        #region Data Grid
        /// <summary>
        /// Stores both references before drawing, because ReDrawDataGrid and ReCalcMaxValues read
        /// only the fields.
        /// </summary>
        private void ReFreshDataGrid(IxdaVo.Ed2_Tools.TrialDataSummary tmDataIn, TrialDataSet trialDataSet)
        {
            currentTmData = tmDataIn;
            currentTrialDataSet = trialDataSet;
            ReDrawDataGrid();
        }

        /// <summary>
        /// Requires currentTmData and currentTrialDataSet to be set. It picks columns from the two
        /// detector types, rewrites unit headers, binds the table, shows the disabled count and
        /// recomputes the summary boxes.
        /// </summary>
        private void ReDrawDataGrid()
        {
            this.Cursor = Cursors.WaitCursor;
            // Pumps pending messages so the wait cursor appears before the rebuild, which may take
            // a while.
            Application.DoEvents();

            //set the style of the datagrid
            dataGridTableStyle1.GridColumnStyles.Clear();
            // Only detector 1 is set (detector 2 is "00"): record number, date, the four P1
            // columns and Enabled, seven columns in all.
            if (currentTmData.CalFileInfo.Detector1Type != "00" && currentTmData.CalFileInfo.Detector2Type == "00")
            {
                this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {this.dataGridTextBoxColumn1,
                                                                                                                this.dataGridTextBoxColumn2,
                                                                                                                this.dataGridTextBoxColumn3,
                                                                                                                this.dataGridTextBoxColumn4,
                                                                                                                this.dataGridTextBoxColumn5,
                                                                                                                this.dataGridTextBoxColumn6,
                                                                                                                this.dataGridBoolColumn1});
            }
            else if (currentTmData.CalFileInfo.Detector2Type != "00" && currentTmData.CalFileInfo.Detector1Type == "00")
            {
                // Only detector 2 is set: the same layout with the four P2 columns in place of P1.
                this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {this.dataGridTextBoxColumn1,
                                                                                                                this.dataGridTextBoxColumn2,
                                                                                                                this.dataGridTextBoxColumn13,
                                                                                                                this.dataGridTextBoxColumn14,
                                                                                                                this.dataGridTextBoxColumn15,
                                                                                                                this.dataGridTextBoxColumn16,
                                                                                                                this.dataGridBoolColumn1});
            }
            else
            {
                // Both detectors set, or neither: P1 and P2 columns are interleaved per quantity,
                // giving eleven columns.
                this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {this.dataGridTextBoxColumn1,
                                                                                                                this.dataGridTextBoxColumn2,
                                                                                                                this.dataGridTextBoxColumn3,
                                                                                                                this.dataGridTextBoxColumn13,
                                                                                                                this.dataGridTextBoxColumn4,
                                                                                                                this.dataGridTextBoxColumn14,
                                                                                                                this.dataGridTextBoxColumn5,
                                                                                                                this.dataGridTextBoxColumn15,
                                                                                                                this.dataGridTextBoxColumn6,
                                                                                                                this.dataGridTextBoxColumn16,
                                                                                                                this.dataGridBoolColumn1});
            }

            // Headers are rewritten on every redraw so a changed unit shows. With "mSv/h" the dose
            // headers read "mSv", because only the "/h" suffix is stripped.
            dataGridTextBoxColumn5.HeaderText = "P1 Instantaneous \nDoserate (" + strDoserateUnits + ")";
            dataGridTextBoxColumn15.HeaderText = "P2 Instantaneous \nDoserate (" + strDoserateUnits + ")";
            dataGridTextBoxColumn6.HeaderText = "P1 Accumulated \nDose (" + strDoserateUnits.Replace("/h", "") + ")";
            dataGridTextBoxColumn16.HeaderText = "P2 Accumulated \nDose (" + strDoserateUnits.Replace("/h", "") + ")";

            // Placeholders show while the totals are recomputed; ReCalcMaxValues overwrites all
            // four boxes.
            tbTotalDoseP1.Text = "...";
            tbMaxDoserateP1.Text = "...";
            tbTotalDoseP2.Text = "...";
            tbMaxDoserateP2.Text = "...";

            // Panel visibility follows a slightly different rule from the column choice. When
            // detector 1 is "00", the P2 panel is shown whatever detector 2's type is.
            if (currentTmData.CalFileInfo.Detector1Type != "00")
            {
                panelP1.Visible = true;
                if (currentTmData.CalFileInfo.Detector2Type != "00")
                {
                    panelP2.Visible = true;
                }
                else
                {
                    panelP2.Visible = false;
                }
            }
            else
            {
                panelP1.Visible = false;
                panelP2.Visible = true;
            }

            // Binding a DataTable makes the grid work through that table's DataView; the
            // "TrialData" style applies only if the table name matches that mapping name.
            dataGrid1.DataSource = currentTrialDataSet.TrialRunData.TrialData;
            dataGrid1.Enabled = true;

            // Takes the count stored on the summary rather than counting rows, so it is only as
            // current as DisabledRows.
            DisabledCount = currentTmData.DisabledRows;
            //recalculate the max dose/doserate taking into account the disabled rows  
            ReCalcMaxValues();
            // The currency manager's list for a bound DataTable is a DataView, hence the cast.
            // Turning off AllowNew removes the blank append row, so users cannot add records
            // through the grid.
            CurrencyManager myCurrencyManager = (CurrencyManager)this.BindingContext[dataGrid1.DataSource, dataGrid1.DataMember];
            DataView dv = (DataView)myCurrencyManager.List;
            dv.AllowNew = false;

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Clears both references so the next EnableView rebuilds unconditionally. The disabled
        /// count, panel visibility and bDataModified are left as they were.
        /// </summary>
        public void ResetView()
        {
            currentTmData = null;
            currentTrialDataSet = null;
            dataGrid1.DataSource = null;
            dataGrid1.Enabled = false;
            tbTotalDoseP1.Text = "";
            tbMaxDoserateP1.Text = "";
            tbTotalDoseP2.Text = "";
            tbMaxDoserateP2.Text = "";
        }

        /// <summary>
        /// Called once from the constructor. It creates every column style and sets its mapping,
        /// format, width and read-only state, but adds none to the table style; that is left to
        /// ReDrawDataGrid.
        /// </summary>
        private void ModifyGridHeadings()
        {
            // dummy grid styles - so that the columns need not be added by the designer
            this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridBoolColumn1 = new DataGridColoredBoolColumn();
            this.dataGridTextBoxColumn1 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn2 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn3 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn4 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn5 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn6 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn13 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn14 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn15 = new DataGridColoredTextBoxColumn();
            this.dataGridTextBoxColumn16 = new DataGridColoredTextBoxColumn();

            // Named before it is added: a second style with an empty name is refused under Mono.
            this.dataGridTableStyle1.MappingName = "TrialData";
            // Added with its name already set; the properties below are applied to the style once
            // it is in the grid.
            dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
             this.dataGridTableStyle1});

            this.dataGridTableStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridTableStyle1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.dataGridTableStyle1.AlternatingBackColor = System.Drawing.Color.Lavender;
            this.dataGridTableStyle1.DataGrid = this.dataGrid1;
            this.dataGridTableStyle1.GridLineColor = System.Drawing.Color.LightSlateGray;
            this.dataGridTableStyle1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.Solid;
            this.dataGridTableStyle1.HeaderBackColor = System.Drawing.Color.LightSteelBlue;
            this.dataGridTableStyle1.HeaderForeColor = System.Drawing.Color.Black;
           
            // Read-only like every column here, so the Enable flags change only through the edit
            // form.
            this.dataGridBoolColumn1.AllowNull = false;
            this.dataGridBoolColumn1.HeaderText = "\nEnabled";
            this.dataGridBoolColumn1.MappingName = "Enable";
            this.dataGridBoolColumn1.Width = 62;
            this.dataGridBoolColumn1.Alignment = HorizontalAlignment.Left;
            this.dataGridBoolColumn1.ReadOnly = true;

            this.dataGridTextBoxColumn1.Format = "";
            this.dataGridTextBoxColumn1.FormatInfo = null;
            this.dataGridTextBoxColumn1.HeaderText = "\nRecord No ";
            this.dataGridTextBoxColumn1.MappingName = "Record No";
            this.dataGridTextBoxColumn1.Width = 62;
            this.dataGridTextBoxColumn1.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn1.ReadOnly = true;
            
            // "G" shows the record's date and short time using the current culture.
            this.dataGridTextBoxColumn2.Format = "G";
            this.dataGridTextBoxColumn2.FormatInfo = null;
            this.dataGridTextBoxColumn2.HeaderText = "\nRecord Date ";
            this.dataGridTextBoxColumn2.MappingName = "Record Date";
            this.dataGridTextBoxColumn2.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn2.Width = 122;
            this.dataGridTextBoxColumn2.ReadOnly = true;
            
            this.dataGridTextBoxColumn3.Format = "";
            this.dataGridTextBoxColumn3.FormatInfo = null;
            this.dataGridTextBoxColumn3.HeaderText = "P1 \nCount  ";
            this.dataGridTextBoxColumn3.MappingName = "P1 Count";
            this.dataGridTextBoxColumn3.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn3.Width = 82;
            this.dataGridTextBoxColumn3.ReadOnly = true;

            this.dataGridTextBoxColumn13.Format = "";
            this.dataGridTextBoxColumn13.FormatInfo = null;
            this.dataGridTextBoxColumn13.HeaderText = "P2 \nCount  ";
            this.dataGridTextBoxColumn13.MappingName = "P2 Count";
            this.dataGridTextBoxColumn13.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn13.Width = 82;
            this.dataGridTextBoxColumn13.ReadOnly = true;
            
            // CPS columns show one decimal place; doserate and dose columns use three.
            this.dataGridTextBoxColumn4.Format = "F1";
            this.dataGridTextBoxColumn4.FormatInfo = null;
            this.dataGridTextBoxColumn4.HeaderText = "P1\nCPS  ";
            this.dataGridTextBoxColumn4.MappingName = "P1 CPS";
            this.dataGridTextBoxColumn4.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn4.Width = 82;
            this.dataGridTextBoxColumn4.ReadOnly = true;
            
            this.dataGridTextBoxColumn14.Format = "F1";
            this.dataGridTextBoxColumn14.FormatInfo = null;
            this.dataGridTextBoxColumn14.HeaderText = "P2\nCPS  ";
            this.dataGridTextBoxColumn14.MappingName = "P2 CPS";
            this.dataGridTextBoxColumn14.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn14.Width = 82;
            this.dataGridTextBoxColumn14.ReadOnly = true;
 
            this.dataGridTextBoxColumn5.Format = "F3";
            this.dataGridTextBoxColumn5.FormatInfo = null;
            // Initial header text with default units; ReDrawDataGrid replaces it using
            // strDoserateUnits.
            this.dataGridTextBoxColumn5.HeaderText = "P1 Instantaneous \nDoserate (uSv/h)";
            this.dataGridTextBoxColumn5.MappingName = "P1 Doserate";
            this.dataGridTextBoxColumn5.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn5.Width = 135;
            this.dataGridTextBoxColumn5.ReadOnly = true;
 
            this.dataGridTextBoxColumn15.Format = "F3";
            this.dataGridTextBoxColumn15.FormatInfo = null;
            this.dataGridTextBoxColumn15.HeaderText = "P2 Instantaneous \nDoserate (uSv/h)";
            this.dataGridTextBoxColumn15.MappingName = "P2 Doserate";
            this.dataGridTextBoxColumn15.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn15.Width = 135;
            this.dataGridTextBoxColumn15.ReadOnly = true;
            
            this.dataGridTextBoxColumn6.Format = "F3";
            this.dataGridTextBoxColumn6.FormatInfo = null;
            // This column shows the "P1 TotalDose" field, while ReCalcMaxValues sums the separate
            // "P1 Dose" field.
            this.dataGridTextBoxColumn6.HeaderText = "P1 Accumulated \nDose (uSv)";
            this.dataGridTextBoxColumn6.MappingName = "P1 TotalDose";
            this.dataGridTextBoxColumn6.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn6.Width = 125;
            this.dataGridTextBoxColumn6.ReadOnly = true;
            
            this.dataGridTextBoxColumn16.Format = "F3";
            this.dataGridTextBoxColumn16.FormatInfo = null;
            this.dataGridTextBoxColumn16.HeaderText = "P2 Accumulated \nDose (uSv)";
            this.dataGridTextBoxColumn16.MappingName = "P2 TotalDose";
            this.dataGridTextBoxColumn16.Alignment = HorizontalAlignment.Left;
            this.dataGridTextBoxColumn16.Width = 125;
            this.dataGridTextBoxColumn16.ReadOnly = true;

        }

        /// <summary>
        /// Works on a private DataView, so sorting here does not reorder the bound grid. Max values
        /// come from the first enabled row in descending order, and totals from summing enabled
        /// rows. A channel with no enabled rows, or whose detector type is "00", shows 0.000 for
        /// its maximum.
        /// </summary>
        private void ReCalcMaxValues()
        {
            DataView tmpTrialData = new DataView(currentTrialDataSet.TrialRunData.TrialData);
            double tempMaxDoserateP1 = 0, tempMaxDoserateP2 = 0;
            double tempTotalDoseP1 = 0;
            double tempTotalDoseP2 = 0;
            if (currentTmData.CalFileInfo.Detector1Type != "00")
            {
                // Sorted highest first, so the first enabled row holds the maximum. With doserates
                // 5.0 (disabled), 4.2 (enabled) and 3.1, the loop stops at 4.2.
                tmpTrialData.Sort = "P1 Doserate DESC";
                for (int nRow = 0; nRow < tmpTrialData.Count; nRow++)
                {
                    // The casts require Enable to hold a bool and the dose columns to hold doubles
                    // for every row visited.
                    if ((bool)(tmpTrialData[nRow].Row["Enable"]) == true)
                    {
                        tempMaxDoserateP1 = (double)tmpTrialData[nRow].Row["P1 Doserate"];
                        break;
                    }
                }
            }
            if (currentTmData.CalFileInfo.Detector2Type != "00")
            {
                tmpTrialData.Sort = "P2 Doserate DESC";
                for (int nRow = 0; nRow < tmpTrialData.Count; nRow++)
                {
                    if ((bool)(tmpTrialData[nRow].Row["Enable"]) == true)
                    {
                        tempMaxDoserateP2 = (double)tmpTrialData[nRow].Row["P2 Doserate"];
                        break;
                    }
                }
            }
            // Totals are summed in record order; the sum runs over enabled rows whatever the
            // detector types are.
            tmpTrialData.Sort = "[Record No] ASC"; // need to sort back in ascending order
            for (int nRow = 0; nRow < tmpTrialData.Count; nRow++)
            {
                if ((bool)(tmpTrialData[nRow].Row["Enable"]) == true)
                {
                    // Both channels are summed from the per-row "P1 Dose" and "P2 Dose" fields,
                    // not from the accumulated columns shown in the grid.
                    tempTotalDoseP1 += (double)tmpTrialData[nRow].Row["P1 Dose"];
                    tempTotalDoseP2 += (double)tmpTrialData[nRow].Row["P2 Dose"];
                }
            }
            tmpTrialData.Dispose();
            // Values are formatted to three decimals with units appended, e.g. 12.34567 with
            // "uSv/h" gives "12.346 uSv" for a total and "12.346 uSv/h" for a rate.
            tbTotalDoseP1.Text = tempTotalDoseP1.ToString("F3");
            tbMaxDoserateP1.Text = tempMaxDoserateP1.ToString("F3");
            tbTotalDoseP2.Text = tempTotalDoseP2.ToString("F3");
            tbMaxDoserateP2.Text = tempMaxDoserateP2.ToString("F3");
            tbTotalDoseP1.Text += " " + strDoserateUnits.Replace("/h", "");
            tbMaxDoserateP1.Text += " " + strDoserateUnits;
            tbTotalDoseP2.Text += " " + strDoserateUnits.Replace("/h", "");
            tbMaxDoserateP2.Text += " " + strDoserateUnits;

        }
        #endregion
 
        #region GUI Events
        /// <summary>
        /// Only the "TrialData" style is changed, so the setting applies to the columns
        /// ReDrawDataGrid fills.
        /// </summary>
        private void cbGridlines_CheckedChanged(object sender, System.EventArgs e)
        {
            if (cbGridlines.Checked)
                dataGridTableStyle1.GridLineStyle = DataGridLineStyle.Solid;
            else
                dataGridTableStyle1.GridLineStyle = DataGridLineStyle.None;
        }

        private void btnEditEnabledRows_Click(object sender, System.EventArgs e)
        {
            // With no trial shown there is nothing to edit. Otherwise a supervisor session is
            // checked first, else the user is offered a login, and the editor opens only if they
            // answer Yes and then authenticate. Any other outcome leaves the data untouched.
            if (currentTrialDataSet == null)
                return;
            // The argument and the session rules belong to the Security helper; the editor opens
            // at once only when this check succeeds.
            if (Ed2_Utilities.Security.CheckCookie(true))
                EditEnabledDataRows();
            else
                if (MessageBox.Show("You must be logged in as Supervisor to edit the selection of data records\n\nDo you want to login now ?", "Restricted Access", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    if (Ed2_Utilities.Security.CheckAuthenticated() == true)
                        EditEnabledDataRows();
        }

        /// <summary>
        /// Opens the modal editor on the current trial's run data. If the user confirms with OK,
        /// the flag is set, the data is reloaded and the grid redrawn; any other result leaves
        /// everything unchanged.
        /// </summary>
        private void EditEnabledDataRows()
        {
            // Receives the same summary and run data objects this view holds, along with the
            // real-time flag from the last EnableView.
            ViewEditDataForm editData = new ViewEditDataForm(currentTmData, currentTrialDataSet.TrialRunData, bRealTimeData);
            editData.SetUnits(strDoserateUnits);
            if (editData.ShowDialog() == DialogResult.OK)  // need to redraw
            {
                bDataModified = true;
                dataGrid1.DataSource = null; // remove before reset
                // The grid is unbound first, and RetrieveData's return value becomes the summary's
                // disabled count. ReDrawDataGrid then rebinds, shows that count and recomputes the
                // totals.
                currentTmData.DisabledRows = currentTrialDataSet.RetrieveData();
                ReDrawDataGrid();
            }
        }
        #endregion
    }
}
