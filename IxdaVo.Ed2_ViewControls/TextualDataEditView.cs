/*
 * Shows the rows of one trial's data set in a grid where each row can be enabled or disabled, and
 * keeps running dose totals and peak doserates over the enabled rows for detectors P1 and P2. A
 * caller passes the trial summary to EnableView, calls LoadData to fetch and draw the rows, and
 * later calls StoreChanges to write every row back. Each edit path changes the rows' Enable flags
 * and then calls ReDrawDataGrid. These paths are a click in the Enabled column, the all/selected
 * buttons and the doserate threshold. ReDrawDataGrid rebuilds the columns, recalculates totals
 * through ReCalcTotalDose and rebinds the grid. The stored scroll position and row let each redraw
 * return the user to the same place.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using IxdaVo.Ed2_Tools;


namespace IxdaVo.Ed2_ViewControls
{
	/// <summary>
	/// Summary description for TextualDataEditView.
	/// </summary>
	public class TextualDataEditView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Bound to the TrialData table by ReDrawDataGrid; its MouseUp event drives the single-row
		/// toggle.
		/// </summary>
		private IxdaVo.Ed2_ViewControls.EditDataGrid dataGrid1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        // CAL FILE SPECIFICATION
        private TrialDataSummary currentTmData;

        /// <summary>
        /// Replaced by each LoadData; every method that reads or changes rows goes through its
        /// TrialRunData.TrialData table, so LoadData must have run before any of them.
        /// </summary>
        private TrialDataSet newTrialDataSet;

        // GRIDSTYLES
        private DataGridTableStyle dataGridTableStyle1;
        /// <summary>
        /// ModifyGridHeadings assigns fresh instances to these fields, and ReDrawDataGrid adds a
        /// subset of them to the table style for each detector layout. Columns 3 to 6 hold the P1
        /// count, CPS, doserate and total dose, and 13 to 16 hold the matching P2 columns.
        /// </summary>
        private System.Windows.Forms.DataGridBoolColumn dataGridBoolColumn1;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn3;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn4;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn5;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn6;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn13;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn14;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn15;
        private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn16;
        private System.Windows.Forms.Button btnEnableAll;
        private System.Windows.Forms.Button btnEnableNone;
        /// <summary>
        /// Recounted from zero on every ReCalcTotalDose pass.
        /// </summary>
        private int nDisabledCount = 0;
        private System.Windows.Forms.Button btnDisableSelected;
        private System.Windows.Forms.Button btnEnableSelected;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;
        private System.Windows.Forms.CheckBox cbGridlines;
        private System.Windows.Forms.Panel panelSelectionBtns;
        /// <summary>
        /// Cleared at the end of ReDrawDataGrid and set again by each edit path after its redraw,
        /// so it is false right after LoadData and true after any edit.
        /// </summary>
        private bool   bDataModified = false;
        /// <summary>
        /// nLastRowSelected and nScrollPosition are stored by the edit handlers before a redraw and
        /// read by ReDrawDataGrid to reselect the row and restore the scroll position;
        /// EnableAllRows leaves them as they were.
        /// </summary>
        private int    nLastRowSelected = 0;
        private int    nScrollPosition = 0;
        private System.Windows.Forms.Panel panelSummary;
        private System.Windows.Forms.Label lblUnits;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbEnableBelow;
        private System.Windows.Forms.RadioButton rbDisableAbove;
        private System.Windows.Forms.RadioButton rbDisableBelow;
        private System.Windows.Forms.RadioButton rbEnableAbove;
        private System.Windows.Forms.Button btnGoEnableDisable;
        private System.Windows.Forms.NumericUpDown nudValue;
        private System.Windows.Forms.TextBox tbNoDisabled;
        private System.Windows.Forms.Panel panelMaxP1P2Labels;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panelP1;
        private System.Windows.Forms.Label lblP1MaxDose;
        private System.Windows.Forms.Label lblP1MaxDoserate;
        private System.Windows.Forms.Panel panelP2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private bool    bUkFormat = true;
        /// <summary>
        /// The doserate unit text; dose units are derived from it by removing "/h", so "uSv/h"
        /// gives "uSv".
        /// </summary>
        private string  strDoserateUnits = "uSv/h";
        /// <summary>
        /// Chooses both the TrialDataSet constructor in LoadData and which per-row update method
        /// StoreChanges calls.
        /// </summary>
        private bool    bRealTimeData = false;
        private System.Windows.Forms.TextBox tbTotalDoseP1;
        private System.Windows.Forms.TextBox tbTotalDoseP2;
        private System.Windows.Forms.TextBox tbMaxDoserateP1;
        private System.Windows.Forms.TextBox tbMaxDoserateP2;



		/// <summary>
		/// InitializeComponent must run first because ModifyGridHeadings attaches its table style
		/// to dataGrid1, which InitializeComponent creates.
		/// </summary>
		public TextualDataEditView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            currentTmData   = null;
            newTrialDataSet = null;

            ModifyGridHeadings();
            bDataModified = false;
            bRealTimeData = false;
        }

        /***********************************************
         * PROPERTY:    UkFormat - controls whether time 
         *                          data is in UK format
         *                          (mm:ss) or US format
         *                          (hh:mm:ss).
        ************************************************/
        public void UkFormat(bool bUk)
        {
            bUkFormat = bUk;
        }

        /// <summary>
        /// Takes effect at the next ReDrawDataGrid, which rewrites the column headers and the
        /// summary unit suffixes from this value.
        /// </summary>
        public void DoserateUnits(string strType)
        {
            strDoserateUnits = strType;
        }

        /// <summary>
        /// Lets the owner ask whether rows were enabled or disabled since the data was loaded.
        /// </summary>
        public bool DataModified
        {
            get { return bDataModified; }
        }

        /// <summary>
        /// Only stores its arguments; nothing is fetched or drawn until LoadData is called.
        /// </summary>
        public void EnableView(TrialDataSummary tmDataIn, bool bRealTimeManagerData)
        {
            bRealTimeData = bRealTimeManagerData;
            currentTmData = tmDataIn;
        }
        
        /// <summary>
        /// Builds a new data set for the stored summary, fetches its rows, and draws them only when
        /// a summary is present.
        /// </summary>
        public void LoadData()
        {
            if (bRealTimeData)
            {
                newTrialDataSet = new TrialDataSet(currentTmData, true);
            }
            else
            {
                newTrialDataSet = new TrialDataSet(currentTmData);
            }

            // retrieve data from DB
            newTrialDataSet.RetrieveData();

            // Populate the dataGrids
            if (currentTmData != null)
            {
                // ReCalcTotalDose, called inside the redraw, writes the running totals into every
                // row. AcceptChanges then makes that state the baseline, so those writes are not
                // left as pending row changes.
                ReDrawDataGrid();
                newTrialDataSet.TrialRunData.AcceptChanges();
            }
         }
        
        /// <summary>
        /// Sends every row of the table, changed or not, to the data set's update method for the
        /// current data kind.
        /// </summary>
        public void StoreChanges()
        {
            try 
            {
                // StartUpdate is paired with EndUpdate in the finally block, which runs even when
                // a row update throws.
                newTrialDataSet.StartUpdate();
                // ADD ALL RECORDS TO DATABASE
                if (bRealTimeData)
                {                
                    foreach (dsTrialData.TrialDataRow dataRowToAdd in newTrialDataSet.TrialRunData.TrialData)
                    {
                        newTrialDataSet.UpdateRealTimeDataRows(dataRowToAdd);

                        // Lets the window repaint and handle input between rows during a long
                        // write.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                else
                {
                    foreach (dsTrialData.TrialDataRow dataRowToAdd in newTrialDataSet.TrialRunData.TrialData)
                    {
                        newTrialDataSet.UpdateDataRows(dataRowToAdd);

                        System.Windows.Forms.Application.DoEvents();
                    }
                }
			}
			catch (Exception ex)
			{
				// The error is reported in a message box and not passed on to the caller; rows
				// after the one that failed are not sent.
				MessageBox.Show("Exception updating data source: " + ex.Message);
			}
			finally
			{
				newTrialDataSet.EndUpdate();
			}
        }

             /***********************************************************
        * PROCEDURE:    ReDrawDataGrid
        * PURPOSE:      Redraws the datagrid and fills its content, 
        *               allowing enabling/disabling of chosen rows.
        ***********************************************************/
        private void ReDrawDataGrid()
        {
            // remove any reference to data sources
            this.Cursor = Cursors.WaitCursor;
            // The grid is unbound before its column styles are cleared and rebuilt.
            dataGrid1.DataSource = null;

            // herd all the grid columns
            dataGridTableStyle1.GridColumnStyles.Clear(); 


            // Layout by detector type code. Only P1 columns appear when Detector2Type is "00" and
            // Detector1Type is not, and only P2 columns appear in the mirror case. Every other
            // case, including both codes being "00", gets the interleaved P1/P2 set. The Enabled
            // column comes first in all three layouts, which the column-0 writes in the edit
            // handlers rely on.
            if ((currentTmData.CalFileInfo.Detector1Type != "00") && (currentTmData.CalFileInfo.Detector2Type == "00"))
            {
                // P1 only.
                this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
                this.dataGridBoolColumn1,
                this.dataGridTextBoxColumn1,
                this.dataGridTextBoxColumn2,
                this.dataGridTextBoxColumn3,
                this.dataGridTextBoxColumn4,
                this.dataGridTextBoxColumn5,
                this.dataGridTextBoxColumn6});
            }
            else if ((currentTmData.CalFileInfo.Detector2Type != "00") && (currentTmData.CalFileInfo.Detector1Type == "00"))
            {
                // P2 only.
                this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
                this.dataGridBoolColumn1,
                this.dataGridTextBoxColumn1,
                this.dataGridTextBoxColumn2,
                this.dataGridTextBoxColumn13,
                this.dataGridTextBoxColumn14,
                this.dataGridTextBoxColumn15,
                this.dataGridTextBoxColumn16});
            }
            else
            {
                // P1 and P2
                this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
                this.dataGridBoolColumn1,
                this.dataGridTextBoxColumn1,
                this.dataGridTextBoxColumn2,
                this.dataGridTextBoxColumn3,
                this.dataGridTextBoxColumn13,
                this.dataGridTextBoxColumn4,
                this.dataGridTextBoxColumn14,
                this.dataGridTextBoxColumn5,
                this.dataGridTextBoxColumn15,
                this.dataGridTextBoxColumn6,
                this.dataGridTextBoxColumn16});
            }

            // Update Units
            dataGridTextBoxColumn5.HeaderText = "P1 Instantaneous \nDoserate (" + strDoserateUnits + ")";
            dataGridTextBoxColumn15.HeaderText = "P2 Instantaneous \nDoserate (" + strDoserateUnits + ")";
            // The dose headers drop "/h" from the doserate unit; for example "uSv/h" becomes "P1
            // Accumulated \nDose (uSv)".
            dataGridTextBoxColumn6.HeaderText = "P1 Accumulated \nDose (" + strDoserateUnits.Replace("/h", "") + ")";
            dataGridTextBoxColumn16.HeaderText = "P2 Accumulated \nDose (" + strDoserateUnits.Replace("/h", "") + ")";

            tbTotalDoseP1.Text = "...";
            tbMaxDoserateP1.Text = "...";
            tbTotalDoseP2.Text = "...";
            tbMaxDoserateP2.Text = "...";

            // When Detector1Type is "00", P1's summary panel is hidden and P2's is shown whatever
            // Detector2Type holds.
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
            
            // These placeholders are replaced by ReCalcTotalDose on the next call.
            tbTotalDoseP1.Text = "...";
            tbMaxDoserateP1.Text = "...";
            tbTotalDoseP2.Text = "...";
            tbMaxDoserateP2.Text = "...";

            // recalculate totals
            ReCalcTotalDose();
            // Rebinding happens only after the totals are recalculated, so the grid shows the new
            // running totals. The flag is cleared after ReCalcTotalDose because that method sets
            // it, so a redraw alone never leaves it true. The saved scroll position and row are
            // applied after the rebind.
            dataGrid1.DataSource = newTrialDataSet.TrialRunData.TrialData;
            dataGrid1.Enabled = true;
            panelButtons.Enabled = true;
            bDataModified = false;
            // Binding a DataTable gives a DataView as the currency manager's list; turning off
            // AllowNew removes the grid's empty new-row line.
            CurrencyManager myCurrencyManager = (CurrencyManager)this.BindingContext[dataGrid1.DataSource, dataGrid1.DataMember];
            // Prevent new rows.
            ((DataView)myCurrencyManager.List).AllowNew = false;

            // scroll to last view position
            dataGrid1.ScrollToRow(nScrollPosition);
            // highlight last row selected.
            dataGrid1.Select(nLastRowSelected);

            this.Cursor = Cursors.Default;
        }

        /***********************************************************
        * PROCEDURE:    ResetView
        * PURPOSE:      Reset Textual presentation of data.
        ***********************************************************/
        public void ResetView()
        {
            // The loaded data set is kept, but the view is unbound, its buttons are disabled
            // until the next load and the summary boxes are cleared.
            currentTmData = null;
            // With currentTmData now null, a later LoadData fetches rows but skips its redraw
            // unless EnableView supplies a summary first.
            dataGrid1.DataSource = null;
            dataGrid1.Enabled = false;
            panelButtons.Enabled = false;
            
            tbTotalDoseP1.Text = "";
            tbMaxDoserateP1.Text = "";
            tbTotalDoseP2.Text = "";
            tbMaxDoserateP2.Text = "";
        }

        /// <summary>
        /// Creates the table style and all eleven column styles and sets their formats, widths and
        /// headers. It also attaches the style to dataGrid1. No columns are added to the style
        /// here; ReDrawDataGrid adds them according to the detector layout.
        /// </summary>
        private void ModifyGridHeadings()
        {
            dataGridTableStyle1 = new DataGridTableStyle();
            dataGridBoolColumn1 = new DataGridColoredBoolColumn();
            dataGridTextBoxColumn1 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn2 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn3 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn4 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn5 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn6 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn13 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn14 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn15 = new DataGridColoredTextBoxColumn();
            dataGridTextBoxColumn16 = new DataGridColoredTextBoxColumn();

            //
            // dataGrid1.TableStyles
            //
            // The style applies only while the bound table is named "TrialData". Each column
            // MappingName below must match its data column name exactly, spaces included.
            // Named before it is added: a second style with an empty name is refused under Mono.
            this.dataGridTableStyle1.MappingName = "TrialData";
            // Added to the grid's style collection alongside the designer's dataGridTableStyle2.
            this.dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {this.dataGridTableStyle1});

            //
            // dataGridTableStyle1
            //
            this.dataGridTableStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridTableStyle1.ForeColor = System.Drawing.Color.MidnightBlue;
            // Rows alternate between WhiteSmoke and Lavender backgrounds.
            this.dataGridTableStyle1.AlternatingBackColor = System.Drawing.Color.Lavender;

            this.dataGridTableStyle1.DataGrid = this.dataGrid1;
            this.dataGridTableStyle1.GridLineColor = System.Drawing.Color.LightSlateGray;
            this.dataGridTableStyle1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.Solid;
            this.dataGridTableStyle1.HeaderBackColor = System.Drawing.Color.LightSteelBlue;
            this.dataGridTableStyle1.HeaderForeColor = System.Drawing.Color.Black;

            //
            // dataGridBoolColumn1
            //
            this.dataGridBoolColumn1.AllowNull = false;
            this.dataGridBoolColumn1.HeaderText = "\nEnabled";
            // Matches the Enable field that the edit handlers and ReCalcTotalDose read and write
            // on each row.
            this.dataGridBoolColumn1.MappingName = "Enable";
            this.dataGridBoolColumn1.Width = 62;

            dataGridBoolColumn1.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            // Read-only, so a click does not flip the checkbox by itself; dataGrid1_MouseUp writes
            // the new value instead.
            dataGridBoolColumn1.ReadOnly = true;

            //
            // dataGridTextBoxColumn1
            //
            this.dataGridTextBoxColumn1.Format = "";
            this.dataGridTextBoxColumn1.FormatInfo = null;
            this.dataGridTextBoxColumn1.HeaderText = "\nRecord No ";
            this.dataGridTextBoxColumn1.MappingName = "Record No";
            this.dataGridTextBoxColumn1.Width = 62;
            dataGridTextBoxColumn1.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn1.ReadOnly = true;

            //
            // dataGridTextBoxColumn2
            //
            this.dataGridTextBoxColumn2.Format = "G";
            // "G" shows the general date with long time, so each record's date and time appear
            // together.
            this.dataGridTextBoxColumn2.FormatInfo = null;
            this.dataGridTextBoxColumn2.HeaderText = "\nRecord Date ";
            this.dataGridTextBoxColumn2.MappingName = "Record Date";
            dataGridTextBoxColumn2.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn2.Width = 122;
            dataGridTextBoxColumn2.ReadOnly = true;

            //
            // dataGridTextBoxColumn3
            //
            this.dataGridTextBoxColumn3.Format = "";
            this.dataGridTextBoxColumn3.FormatInfo = null;
            this.dataGridTextBoxColumn3.HeaderText = "P1 \nCount  ";
            this.dataGridTextBoxColumn3.MappingName = "P1 Count";
            dataGridTextBoxColumn3.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn3.Width = 82;
            dataGridTextBoxColumn3.ReadOnly = true;

            //
            // dataGridTextBoxColumn13
            //
            this.dataGridTextBoxColumn13.Format = "";
            this.dataGridTextBoxColumn13.FormatInfo = null;
            this.dataGridTextBoxColumn13.HeaderText = "P2 \nCount  ";
            this.dataGridTextBoxColumn13.MappingName = "P2 Count";
            dataGridTextBoxColumn13.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn13.Width = 82;
            dataGridTextBoxColumn13.ReadOnly = true;

            //
            // dataGridTextBoxColumn4
            //
            this.dataGridTextBoxColumn4.Format = "F1";
            // "F1" shows one decimal place, so 12.345 counts per second displays as "12.3".
            this.dataGridTextBoxColumn4.FormatInfo = null;
            this.dataGridTextBoxColumn4.HeaderText = "P1\nCPS  ";
            this.dataGridTextBoxColumn4.MappingName = "P1 CPS";
            dataGridTextBoxColumn4.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn4.Width = 82;
            dataGridTextBoxColumn4.ReadOnly = true;

            //
            // dataGridTextBoxColumn14
            //
            this.dataGridTextBoxColumn14.Format = "F1";
            this.dataGridTextBoxColumn14.FormatInfo = null;
            this.dataGridTextBoxColumn14.HeaderText = "P2\nCPS  ";
            this.dataGridTextBoxColumn14.MappingName = "P2 CPS";
            dataGridTextBoxColumn14.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn14.Width = 82;
            dataGridTextBoxColumn14.ReadOnly = true;

            //
            // dataGridTextBoxColumn5
            //
            this.dataGridTextBoxColumn5.Format = "F3";
            // The header's unit is a default; ReDrawDataGrid rewrites it from strDoserateUnits.
            // "F3" shows three decimals.
            this.dataGridTextBoxColumn5.FormatInfo = null;
            this.dataGridTextBoxColumn5.HeaderText = "P1 Instantaneous \nDoserate (uSv/h)";
            this.dataGridTextBoxColumn5.MappingName = "P1 Doserate";
            dataGridTextBoxColumn5.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn5.Width = 135;
            dataGridTextBoxColumn5.ReadOnly = true;

            //
            // dataGridTextBoxColumn15
            //
            this.dataGridTextBoxColumn15.Format = "F3";
            this.dataGridTextBoxColumn15.FormatInfo = null;
            this.dataGridTextBoxColumn15.HeaderText = "P2 Instantaneous \nDoserate (uSv/h)";
            this.dataGridTextBoxColumn15.MappingName = "P2 Doserate";
            dataGridTextBoxColumn15.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn15.Width = 135;
            dataGridTextBoxColumn15.ReadOnly = true;

            //
            // dataGridTextBoxColumn6
            //
            this.dataGridTextBoxColumn6.Format = "F3";
            this.dataGridTextBoxColumn6.FormatInfo = null;
            // The header's unit is a default; ReDrawDataGrid rewrites it with the dose unit.
            this.dataGridTextBoxColumn6.HeaderText = "P1 Accumulated \nDose (uSv)";
            this.dataGridTextBoxColumn6.MappingName = "P1 TotalDose";
            dataGridTextBoxColumn6.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn6.Width = 125;
            dataGridTextBoxColumn6.ReadOnly = true;

            //
            // dataGridTextBoxColumn16
            //
            this.dataGridTextBoxColumn16.Format = "F3";
            this.dataGridTextBoxColumn16.FormatInfo = null;
            this.dataGridTextBoxColumn16.HeaderText = "P2 Accumulated \nDose (uSv)";
            this.dataGridTextBoxColumn16.MappingName = "P2 TotalDose";
            dataGridTextBoxColumn16.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            dataGridTextBoxColumn16.Width = 125;
            dataGridTextBoxColumn16.ReadOnly = true;
        }

        /***********************************************************
        * PROCEDURE:    CellToggle - toggles enable/disable for each
        *               table cell and changes its entry in the DB.
        * REMARKS:      uses the standard Windows.Form mouse/selection
        *               event handling to determine which cell has been cliked
        *               and the cliked state.
        ***********************************************************/
        private void dataGrid1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Display index of the Enabled column, which is first in every layout ReDrawDataGrid
            // builds.
            int nEnableCol = 0;
            DataGrid.HitTestInfo hitTest;
            Point pt = new Point(e.X, e.Y);
            hitTest = dataGrid1.HitTest(pt);

            // Clicks on headers, row headers or empty space are ignored.
            if (hitTest.Type == DataGrid.HitTestType.Cell)
            {
                // select row if not already selected
                if (dataGrid1.IsSelected(hitTest.Row) == false)
                {
                    // The toggle fires only on the click that first selects a row. Clicking a row
                    // that is already selected neither toggles nor redraws.
                    dataGrid1.Select(hitTest.Row);

                    // toggle enable status.
                    if (hitTest.Column == nEnableCol)
                    {                    
                        // toggle
                        dataGrid1[hitTest.Row, nEnableCol] = !(bool)dataGrid1[hitTest.Row, nEnableCol];

                        // remember data for view replication
                        nLastRowSelected = hitTest.Row;
                        // stop screen flicker.
                        nScrollPosition = dataGrid1.ScrollBarPosition;

                        // FLAG DB CHANGES.  
                        ReDrawDataGrid();
                        // Set after the redraw because ReDrawDataGrid clears the flag.
                        bDataModified = true;
                    }
                }
            }
        }

        /***********************************************************
        * PROCEDURE:    btnEnableAll_Click - enables all
        *               visible table rows.
        * REMARKS:      Supports the EnableAllRows procedure.
        ***********************************************************/
        private void btnEnableAll_Click(object sender, System.EventArgs e)
        {
            EnableAllRows(true);
        }

        /***********************************************************
        * PROCEDURE:    btnEnableNone_Click - disables all
        *               visible table rows.
        * REMARKS:      Supports the EnableAllRows procedure.
        ***********************************************************/
        private void btnEnableNone_Click(object sender, System.EventArgs e)
        {
            EnableAllRows(false);
        }

        /***********************************************************
        * PROCEDURE:    EnableSelectedRows - enables or disables
        *               selected view rows.
        ***********************************************************/
        private void EnableSelectedRows(bool bEnable)
        {
            // Both values are reset so that, after the loop, nLastRowSelected holds the highest
            // selected row index, or 0 if none was selected. The scroll position is then captured
            // from the grid.
            nLastRowSelected = 0;
            nScrollPosition = 0;

            this.Cursor = Cursors.WaitCursor;	

            // The count is the number of rows in the bound view, which matches the grid's row
            // indexes used by IsSelected.
            CurrencyManager myCurrencyManager = (CurrencyManager)this.BindingContext[dataGrid1.DataSource];
            int nRowCount = myCurrencyManager.Count; 
            nScrollPosition = dataGrid1.ScrollBarPosition;
            
            for (int n=0;n<nRowCount;n++)
            {
                if (dataGrid1.IsSelected(n) == true)
                {
                    // Column 0 is the Enabled column in every layout. Each changed row is
                    // unselected, so after the redraw only nLastRowSelected is selected again.
                    dataGrid1[n, 0] = bEnable;
                    nLastRowSelected = n;
                    dataGrid1.UnSelect(n);
                }
            }
            
            ReDrawDataGrid();
            bDataModified = true;
            this.Cursor = Cursors.Default;
        }

        /***********************************************************
        * PROCEDURE:    btnEnableSelected_Click - enables 
        *               selected view rows.
        ***********************************************************/
        private void btnEnableSelected_Click(object sender, System.EventArgs e)
        {
            EnableSelectedRows(true);
        }

        /***********************************************************
        * PROCEDURE:    btnDisableSelected_Click - disables 
        *               selected view rows.
        ***********************************************************/
        private void btnDisableSelected_Click(object sender, System.EventArgs e)
        {
            EnableSelectedRows(false);
        }

        /***********************************************************
        * PROCEDURE:    EnableAllRows - enables or disables all
        *               visible view rows.
        * REMARKS:      Also updates the Total Dose figures for
        *               the enabled rows.
        ***********************************************************/
        private void EnableAllRows(bool bSelectAll)
        {
            // The grid is unbound while the rows change. No scroll position or row is stored here,
            // so the redraw reuses the values from the last edit.
            this.Cursor = Cursors.WaitCursor;	
            dataGrid1.DataSource = null;  

            dsTrialData.TrialDataRow dataRow = null;
             
            // Every row in the table gets the new flag, not only the rows on screen.
            int nRowCount = newTrialDataSet.TrialRunData.TrialData.Rows.Count;
            for (int n=0;n<nRowCount;n++)
            {
                dataRow = (dsTrialData.TrialDataRow)newTrialDataSet.TrialRunData.TrialData.Rows[n];

                dataRow.Enable = bSelectAll;
            }
            ReDrawDataGrid();
            bDataModified = true;
            this.Cursor = Cursors.Default;
        }

        /***********************************************************
        * PROCEDURE:    ReCalcTotalDose - re-calculates the measurement
        *               accumulation column based on the enable status.
        ***********************************************************/
        private void ReCalcTotalDose()
        {
            // Walks the rows in table order and keeps separate running sums of P1_Dose and P2_Dose
            // over enabled rows. It writes each running sum into that row's total column and
            // tracks the highest enabled doserate per detector. For example, take enabled rows
            // with P1_Dose 1.0 and 0.5 around a disabled row with 2.0. Their P1_TotalDose values
            // become 1.0, 0 and 1.5, the P1 total shows 1.500, and one row is counted as disabled.
            dsTrialData.TrialDataRow dataRow = null;
             
            // data storage for totals
            Double totalDoseP1 = 0;
            // Maxima start at 0, so with no enabled rows, or only negative doserates, the maximum
            // shows 0.000.
            Double maxDoserateP1 = 0;
            Double totalDoseP2 = 0;
            Double maxDoserateP2 = 0;
            nDisabledCount = 0;

            for (int n=0;n<newTrialDataSet.TrialRunData.TrialData.Rows.Count;n++)
            {
                dataRow = (dsTrialData.TrialDataRow)newTrialDataSet.TrialRunData.TrialData.Rows[n];

                // Disabled rows get 0 in both total columns and do not add to the sums, so later
                // enabled rows continue from the previous enabled total.
                if (dataRow.Enable == true)
                {
                    totalDoseP1 = totalDoseP1 + dataRow.P1_Dose;
                    dataRow.P1_TotalDose = totalDoseP1;

                    if (dataRow.P1_Doserate > maxDoserateP1)
                    {
                        maxDoserateP1 = dataRow.P1_Doserate;
                    }

                    totalDoseP2 = totalDoseP2 + dataRow.P2_Dose;
                    dataRow.P2_TotalDose = totalDoseP2;

                    if (dataRow.P2_Doserate > maxDoserateP2)
                    {
                        maxDoserateP2 = dataRow.P2_Doserate;
                    }
                }
                else
                {
                    // if disabled
                    dataRow.P1_TotalDose = 0;
                    dataRow.P2_TotalDose = 0;
                    nDisabledCount = nDisabledCount + 1;
                }
            }

            // The summary boxes are written from the sums. The dose boxes get the unit without
            // "/h", for example "1.500 uSv", and the doserate boxes get the full unit.
            tbNoDisabled.Text = nDisabledCount.ToString() + " Rows Disabled";
            tbTotalDoseP1.Text = totalDoseP1.ToString("F3");
            tbMaxDoserateP1.Text = maxDoserateP1.ToString("F3");
            tbTotalDoseP2.Text = totalDoseP2.ToString("F3");
            tbMaxDoserateP2.Text = maxDoserateP2.ToString("F3");
            tbTotalDoseP1.Text += " " + strDoserateUnits.Replace("/h","");
            tbMaxDoserateP1.Text += " " + strDoserateUnits;
            tbTotalDoseP2.Text += " " + strDoserateUnits.Replace("/h","");
            tbMaxDoserateP2.Text += " " + strDoserateUnits;
            lblUnits.Text = strDoserateUnits;
            
            // ReDrawDataGrid clears this flag again after calling here.
            bDataModified = true;
        }

        /***********************************************************
        * PROCEDURE:    cbGridlines_CheckedChanged
        * PURPOSE:      toggles display of gridlines on textual
        *               graph presentation,
        ***********************************************************/
        private void cbGridlines_CheckedChanged(object sender, System.EventArgs e)
        {
            // toggle to on
            if (cbGridlines.Checked == true)
            {
                // Changes the line style on the table style already attached to the grid; no
                // redraw is needed.
                dataGridTableStyle1.GridLineStyle = DataGridLineStyle.Solid;
            }
            else
            {
                dataGridTableStyle1.GridLineStyle = DataGridLineStyle.None;
            }
        }

        /***********************************************************
         * PROCEDURE:   ChangeEnableForRange 
         ***********************************************************/
        private void btnGoEnableDisable_Click(object sender, System.EventArgs e)
        {
            ChangeEnableForRange();
        }
        private void ChangeEnableForRange()
        {
            // Saves the current row and scroll position so the redraw after the range change
            // returns to them.
            nLastRowSelected = dataGrid1.CurrentRowIndex;
            // stop screen flicker.
            nScrollPosition = dataGrid1.ScrollBarPosition;

            // indicate operation in progress
            this.Cursor = Cursors.WaitCursor;	
            dataGrid1.DataSource = null;  

            dsTrialData.TrialDataRow dataRow = null;
             
            // Converts the threshold from the numeric box's decimal; all comparisons below are
            // strict, so a doserate equal to the threshold leaves the row unchanged.
            Double dValue = (Double)nudValue.Value;
            for (int i=0;i<newTrialDataSet.TrialRunData.TrialData.Count;i++)
            {
                dataRow = (dsTrialData.TrialDataRow)newTrialDataSet.TrialRunData.TrialData.Rows[i];

                // A row matches when either detector's doserate passes the test. Matching rows get
                // the chosen flag and other rows keep theirs. With a threshold of 100, P1 at 150
                // and P2 at 50, "enable above" enables the row and "disable below" disables it.
                if (rbEnableAbove.Checked == true)
                {
                    if (dataRow.P1_Doserate > dValue)
                    {
                        dataRow.Enable = true;
                    }
                    if (dataRow.P2_Doserate > dValue)
                    {
                        dataRow.Enable = true;
                    }
                }
                else if (rbDisableAbove.Checked == true)
                {
                    if (dataRow.P1_Doserate > dValue)
                    {
                        dataRow.Enable = false;
                    }
                    if (dataRow.P2_Doserate > dValue)
                    {
                        dataRow.Enable = false;
                    }
                }
                else if (rbEnableBelow.Checked == true)
                {
                    if (dataRow.P1_Doserate < dValue)
                    {
                        dataRow.Enable = true;
                    }
                    if (dataRow.P2_Doserate < dValue)
                    {
                        dataRow.Enable = true;
                    }
                }
                else
                {
                    // Reached when none of the other three options is checked, which is the
                    // "Disable doserates below" option.
                    if (dataRow.P1_Doserate < dValue)
                    {
                        dataRow.Enable = false;
                    }
                    if (dataRow.P2_Doserate < dValue)
                    {
                        dataRow.Enable = false;
                    }
                }
            }
            ReDrawDataGrid();
            bDataModified = true;
            this.Cursor = Cursors.Default;
        }
/*************************WINFORMS CODE***************************/
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer's component container is disposed here; the grid and other child
			// controls are released by the base class.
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
            this.dataGrid1 = new IxdaVo.Ed2_ViewControls.EditDataGrid();
            this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
            this.btnEnableAll = new System.Windows.Forms.Button();
            this.btnEnableNone = new System.Windows.Forms.Button();
            this.btnEnableSelected = new System.Windows.Forms.Button();
            this.btnDisableSelected = new System.Windows.Forms.Button();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panelSelectionBtns = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnGoEnableDisable = new System.Windows.Forms.Button();
            this.rbEnableAbove = new System.Windows.Forms.RadioButton();
            this.rbDisableBelow = new System.Windows.Forms.RadioButton();
            this.rbDisableAbove = new System.Windows.Forms.RadioButton();
            this.rbEnableBelow = new System.Windows.Forms.RadioButton();
            this.nudValue = new System.Windows.Forms.NumericUpDown();
            this.lblUnits = new System.Windows.Forms.Label();
            this.panelSummary = new System.Windows.Forms.Panel();
            this.tbNoDisabled = new System.Windows.Forms.TextBox();
            this.cbGridlines = new System.Windows.Forms.CheckBox();
            this.panelMaxP1P2Labels = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.panelP1 = new System.Windows.Forms.Panel();
            this.tbTotalDoseP1 = new System.Windows.Forms.TextBox();
            this.lblP1MaxDose = new System.Windows.Forms.Label();
            this.lblP1MaxDoserate = new System.Windows.Forms.Label();
            this.tbMaxDoserateP1 = new System.Windows.Forms.TextBox();
            this.panelP2 = new System.Windows.Forms.Panel();
            this.tbTotalDoseP2 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbMaxDoserateP2 = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.panelSelectionBtns.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).BeginInit();
            this.panelSummary.SuspendLayout();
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
            this.dataGrid1.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.Location = new System.Drawing.Point(0, 0);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.PreferredColumnWidth = 100;
            this.dataGrid1.PreferredRowHeight = 18;
            this.dataGrid1.RowHeaderWidth = 30;
            this.dataGrid1.Size = new System.Drawing.Size(840, 504);
            this.dataGrid1.TabIndex = 7;
            this.dataGrid1.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle2});
            this.dataGrid1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseUp);
            // 
            // dataGridTableStyle2
            // 
            this.dataGridTableStyle2.DataGrid = this.dataGrid1;
            this.dataGridTableStyle2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            // 
            // btnEnableAll
            // 
            this.btnEnableAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnEnableAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEnableAll.Location = new System.Drawing.Point(169, 14);
            this.btnEnableAll.Name = "btnEnableAll";
            this.btnEnableAll.Size = new System.Drawing.Size(98, 24);
            this.btnEnableAll.TabIndex = 10;
            this.btnEnableAll.Text = "Enable All";
            this.btnEnableAll.Click += new System.EventHandler(this.btnEnableAll_Click);
            // 
            // btnEnableNone
            // 
            this.btnEnableNone.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnEnableNone.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEnableNone.Location = new System.Drawing.Point(169, 46);
            this.btnEnableNone.Name = "btnEnableNone";
            this.btnEnableNone.Size = new System.Drawing.Size(98, 24);
            this.btnEnableNone.TabIndex = 11;
            this.btnEnableNone.Text = "Disable All";
            this.btnEnableNone.Click += new System.EventHandler(this.btnEnableNone_Click);
            // 
            // btnEnableSelected
            // 
            this.btnEnableSelected.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnEnableSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEnableSelected.Location = new System.Drawing.Point(273, 14);
            this.btnEnableSelected.Name = "btnEnableSelected";
            this.btnEnableSelected.Size = new System.Drawing.Size(98, 24);
            this.btnEnableSelected.TabIndex = 13;
            this.btnEnableSelected.Text = "Enable Selected";
            this.btnEnableSelected.Click += new System.EventHandler(this.btnEnableSelected_Click);
            // 
            // btnDisableSelected
            // 
            this.btnDisableSelected.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.btnDisableSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDisableSelected.Location = new System.Drawing.Point(273, 46);
            this.btnDisableSelected.Name = "btnDisableSelected";
            this.btnDisableSelected.Size = new System.Drawing.Size(98, 24);
            this.btnDisableSelected.TabIndex = 14;
            this.btnDisableSelected.Text = "Disable Selected";
            this.btnDisableSelected.Click += new System.EventHandler(this.btnDisableSelected_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.SystemColors.Control;
            this.panelButtons.Controls.Add(this.panelSelectionBtns);
            this.panelButtons.Controls.Add(this.panelSummary);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 504);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(840, 168);
            this.panelButtons.TabIndex = 15;
            // 
            // panelSelectionBtns
            // 
            this.panelSelectionBtns.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelSelectionBtns.Controls.Add(this.groupBox1);
            this.panelSelectionBtns.Controls.Add(this.btnEnableAll);
            this.panelSelectionBtns.Controls.Add(this.btnDisableSelected);
            this.panelSelectionBtns.Controls.Add(this.btnEnableSelected);
            this.panelSelectionBtns.Controls.Add(this.btnEnableNone);
            this.panelSelectionBtns.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSelectionBtns.Location = new System.Drawing.Point(0, 56);
            this.panelSelectionBtns.Name = "panelSelectionBtns";
            this.panelSelectionBtns.Size = new System.Drawing.Size(840, 112);
            this.panelSelectionBtns.TabIndex = 24;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.groupBox1.Controls.Add(this.btnGoEnableDisable);
            this.groupBox1.Controls.Add(this.rbEnableAbove);
            this.groupBox1.Controls.Add(this.rbDisableBelow);
            this.groupBox1.Controls.Add(this.rbDisableAbove);
            this.groupBox1.Controls.Add(this.rbEnableBelow);
            this.groupBox1.Controls.Add(this.nudValue);
            this.groupBox1.Controls.Add(this.lblUnits);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(379, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(288, 96);
            this.groupBox1.TabIndex = 33;
            this.groupBox1.TabStop = false;
            // 
            // btnGoEnableDisable
            // 
            this.btnGoEnableDisable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnGoEnableDisable.Location = new System.Drawing.Point(168, 48);
            this.btnGoEnableDisable.Name = "btnGoEnableDisable";
            this.btnGoEnableDisable.Size = new System.Drawing.Size(109, 24);
            this.btnGoEnableDisable.TabIndex = 35;
            this.btnGoEnableDisable.Text = "Enable/Disable";
            this.btnGoEnableDisable.Click += new System.EventHandler(this.btnGoEnableDisable_Click);
            // 
            // rbEnableAbove
            // 
            this.rbEnableAbove.Checked = true;
            this.rbEnableAbove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbEnableAbove.Location = new System.Drawing.Point(16, 9);
            this.rbEnableAbove.Name = "rbEnableAbove";
            this.rbEnableAbove.Size = new System.Drawing.Size(144, 24);
            this.rbEnableAbove.TabIndex = 34;
            this.rbEnableAbove.TabStop = true;
            this.rbEnableAbove.Text = "Enable doserates above";
            // 
            // rbDisableBelow
            // 
            this.rbDisableBelow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbDisableBelow.Location = new System.Drawing.Point(16, 68);
            this.rbDisableBelow.Name = "rbDisableBelow";
            this.rbDisableBelow.Size = new System.Drawing.Size(152, 24);
            this.rbDisableBelow.TabIndex = 33;
            this.rbDisableBelow.Text = "Disable doserates below";
            // 
            // rbDisableAbove
            // 
            this.rbDisableAbove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbDisableAbove.Location = new System.Drawing.Point(16, 48);
            this.rbDisableAbove.Name = "rbDisableAbove";
            this.rbDisableAbove.Size = new System.Drawing.Size(152, 24);
            this.rbDisableAbove.TabIndex = 32;
            this.rbDisableAbove.Text = "Disable doserates above";
            // 
            // rbEnableBelow
            // 
            this.rbEnableBelow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbEnableBelow.Location = new System.Drawing.Point(16, 29);
            this.rbEnableBelow.Name = "rbEnableBelow";
            this.rbEnableBelow.Size = new System.Drawing.Size(144, 24);
            this.rbEnableBelow.TabIndex = 31;
            this.rbEnableBelow.Text = "Enable doserates below";
            // 
            // nudValue
            // 
            this.nudValue.DecimalPlaces = 2;
            this.nudValue.Location = new System.Drawing.Point(168, 24);
            this.nudValue.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nudValue.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.nudValue.Name = "nudValue";
            this.nudValue.Size = new System.Drawing.Size(72, 20);
            this.nudValue.TabIndex = 28;
            this.nudValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.nudValue.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // lblUnits
            // 
            this.lblUnits.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblUnits.Location = new System.Drawing.Point(240, 27);
            this.lblUnits.Name = "lblUnits";
            this.lblUnits.Size = new System.Drawing.Size(40, 16);
            this.lblUnits.TabIndex = 29;
            this.lblUnits.Text = "uSV/h";
            this.lblUnits.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelSummary
            // 
            this.panelSummary.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelSummary.Controls.Add(this.tbNoDisabled);
            this.panelSummary.Controls.Add(this.cbGridlines);
            this.panelSummary.Controls.Add(this.panelMaxP1P2Labels);
            this.panelSummary.Controls.Add(this.panelP1);
            this.panelSummary.Controls.Add(this.panelP2);
            this.panelSummary.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSummary.Location = new System.Drawing.Point(0, 0);
            this.panelSummary.Name = "panelSummary";
            this.panelSummary.Size = new System.Drawing.Size(840, 56);
            this.panelSummary.TabIndex = 25;
            // 
            // tbNoDisabled
            // 
            this.tbNoDisabled.Location = new System.Drawing.Point(8, 6);
            this.tbNoDisabled.Name = "tbNoDisabled";
            this.tbNoDisabled.ReadOnly = true;
            this.tbNoDisabled.Size = new System.Drawing.Size(120, 20);
            this.tbNoDisabled.TabIndex = 21;
            this.tbNoDisabled.Text = "0 Rows Disabled";
            this.tbNoDisabled.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cbGridlines
            // 
            this.cbGridlines.Checked = true;
            this.cbGridlines.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbGridlines.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbGridlines.Location = new System.Drawing.Point(136, 7);
            this.cbGridlines.Name = "cbGridlines";
            this.cbGridlines.Size = new System.Drawing.Size(111, 19);
            this.cbGridlines.TabIndex = 16;
            this.cbGridlines.Text = "Display Gridlines";
            this.cbGridlines.CheckedChanged += new System.EventHandler(this.cbGridlines_CheckedChanged);
            // 
            // panelMaxP1P2Labels
            // 
            this.panelMaxP1P2Labels.Controls.Add(this.label2);
            this.panelMaxP1P2Labels.Controls.Add(this.label7);
            this.panelMaxP1P2Labels.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelMaxP1P2Labels.Location = new System.Drawing.Point(396, 0);
            this.panelMaxP1P2Labels.Name = "panelMaxP1P2Labels";
            this.panelMaxP1P2Labels.Size = new System.Drawing.Size(168, 52);
            this.panelMaxP1P2Labels.TabIndex = 46;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Location = new System.Drawing.Point(8, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(152, 16);
            this.label2.TabIndex = 25;
            this.label2.Text = "Max Doserate (Enabled Values)";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label7.Location = new System.Drawing.Point(8, 35);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(152, 16);
            this.label7.TabIndex = 26;
            this.label7.Text = "Total Dose (Enabled Values)";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // panelP1
            // 
            this.panelP1.Controls.Add(this.tbTotalDoseP1);
            this.panelP1.Controls.Add(this.lblP1MaxDose);
            this.panelP1.Controls.Add(this.lblP1MaxDoserate);
            this.panelP1.Controls.Add(this.tbMaxDoserateP1);
            this.panelP1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelP1.Location = new System.Drawing.Point(564, 0);
            this.panelP1.Name = "panelP1";
            this.panelP1.Size = new System.Drawing.Size(136, 52);
            this.panelP1.TabIndex = 47;
            // 
            // tbTotalDoseP1
            // 
            this.tbTotalDoseP1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTotalDoseP1.Location = new System.Drawing.Point(24, 32);
            this.tbTotalDoseP1.Name = "tbTotalDoseP1";
            this.tbTotalDoseP1.ReadOnly = true;
            this.tbTotalDoseP1.Size = new System.Drawing.Size(104, 20);
            this.tbTotalDoseP1.TabIndex = 28;
            this.tbTotalDoseP1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblP1MaxDose
            // 
            this.lblP1MaxDose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
            this.lblP1MaxDoserate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblP1MaxDoserate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblP1MaxDoserate.Location = new System.Drawing.Point(5, 12);
            this.lblP1MaxDoserate.Name = "lblP1MaxDoserate";
            this.lblP1MaxDoserate.Size = new System.Drawing.Size(16, 16);
            this.lblP1MaxDoserate.TabIndex = 34;
            this.lblP1MaxDoserate.Text = "P1";
            this.lblP1MaxDoserate.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tbMaxDoserateP1
            // 
            this.tbMaxDoserateP1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMaxDoserateP1.Location = new System.Drawing.Point(24, 8);
            this.tbMaxDoserateP1.Name = "tbMaxDoserateP1";
            this.tbMaxDoserateP1.ReadOnly = true;
            this.tbMaxDoserateP1.Size = new System.Drawing.Size(104, 20);
            this.tbMaxDoserateP1.TabIndex = 29;
            this.tbMaxDoserateP1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // panelP2
            // 
            this.panelP2.Controls.Add(this.tbTotalDoseP2);
            this.panelP2.Controls.Add(this.label3);
            this.panelP2.Controls.Add(this.label4);
            this.panelP2.Controls.Add(this.tbMaxDoserateP2);
            this.panelP2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelP2.Location = new System.Drawing.Point(700, 0);
            this.panelP2.Name = "panelP2";
            this.panelP2.Size = new System.Drawing.Size(136, 52);
            this.panelP2.TabIndex = 48;
            // 
            // tbTotalDoseP2
            // 
            this.tbTotalDoseP2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTotalDoseP2.Location = new System.Drawing.Point(24, 32);
            this.tbTotalDoseP2.Name = "tbTotalDoseP2";
            this.tbTotalDoseP2.ReadOnly = true;
            this.tbTotalDoseP2.Size = new System.Drawing.Size(104, 20);
            this.tbTotalDoseP2.TabIndex = 30;
            this.tbTotalDoseP2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(2, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 16);
            this.label3.TabIndex = 32;
            this.label3.Text = "P2";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label4.Location = new System.Drawing.Point(2, 36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(16, 16);
            this.label4.TabIndex = 33;
            this.label4.Text = "P2";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tbMaxDoserateP2
            // 
            this.tbMaxDoserateP2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbMaxDoserateP2.Location = new System.Drawing.Point(24, 8);
            this.tbMaxDoserateP2.Name = "tbMaxDoserateP2";
            this.tbMaxDoserateP2.ReadOnly = true;
            this.tbMaxDoserateP2.Size = new System.Drawing.Size(104, 20);
            this.tbMaxDoserateP2.TabIndex = 31;
            this.tbMaxDoserateP2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // TextualDataEditView
            // 
            this.Controls.Add(this.dataGrid1);
            this.Controls.Add(this.panelButtons);
            this.Name = "TextualDataEditView";
            this.Size = new System.Drawing.Size(840, 672);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.panelSelectionBtns.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudValue)).EndInit();
            this.panelSummary.ResumeLayout(false);
            this.panelSummary.PerformLayout();
            this.panelMaxP1P2Labels.ResumeLayout(false);
            this.panelP1.ResumeLayout(false);
            this.panelP1.PerformLayout();
            this.panelP2.ResumeLayout(false);
            this.panelP2.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
/*************************WINFORMS CODE***************************/
	}
}
