/*
 * Main window that lists the stored trials in a tree and shows the selected one in summary,
 * textual, graphical and paged-list tabs. LoadTrialList rebuilds the tree from the manager data
 * base on load, on Refresh, after a delete and when the new-trial window message arrives. Tree
 * selection maps any node back to its trial, and SelectTrial loads that trial's data set and feeds
 * each view. currentTmData and currentTrialDataSet hold the shown trial for the menu commands and
 * for saving notes, and SelectTrial(null) clears them before the tree or the trial's records
 * change.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_ViewControls;
using IxdaVo.ED2_RealTimeDataAccess;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
    /// <summary>
    /// Main window of the trial manager: the trials of the real-time store in a tree, and the
    /// summary, textual, graphical and paged views of the selected trial.
    /// </summary>
    public class TrialManagerForm : System.Windows.Forms.Form
    {
        // Sent by the real-time controller when it starts a new trial (the controller's ED3_NEWTRIAL_MESSAGE).
        private const int ED3_NEWTRIAL_MESSAGE = 0x4644;

        /// <summary>
        /// When false, trials with no data records are left out of the tree.
        /// </summary>
        private bool bAllowNoRecords;
        private TrialManagerDataBaseAccess tmdBase;
        /// <summary>
        /// The trial on show and its loaded records. The data set stays null when the trial has no
        /// data file or its data could not be read, which keeps Generate Report off.
        /// </summary>
        private TrialDataSummary currentTmData;
        private TrialDataSet currentTrialDataSet;

        private MenuStrip msMain;
        private ToolStripMenuItem miFile;
        private ToolStripMenuItem miRefresh;
        private ToolStripMenuItem miReport;
        private ToolStripMenuItem miDelete;
        private ToolStripMenuItem miExit;
        private TreeView tvTrialNames;
        private Splitter splitter1;
        private TabControl tcViews;
        private TabPage tpSummary;
        private TabPage tpTextual;
        private TabPage tpGraphical;
        private TabPage tpRecords;
        private SummaryDataView summaryDataView1;
        private Label lblName;
        private Label lblNotes;
        private TextBox tbTrialName;
        private TextBox tbTrialNotes;
        private Button btnSaveNotes;
        private TextualDataView textualDataView1;
        private GraphicalDataView graphicalDataView1;
        private PagedListDataView pagedListDataView1;

        public TrialManagerForm(bool bAllowNoRecordsIn)
        {
            bAllowNoRecords = bAllowNoRecordsIn;
            tmdBase = new TrialManagerDataBaseAccess();
            InitializeComponent();
            // The paged list is given the data base access and the tree, and SelectTrial(null)
            // then starts every view empty. That call must follow InitializeComponent because it
            // uses the views and the menu items.
            pagedListDataView1.TempEnable(tmdBase, tvTrialNames);
            SelectTrial(null);
        }

        private void InitializeComponent()
        {
            msMain = new MenuStrip();
            miFile = new ToolStripMenuItem("&File");
            miRefresh = new ToolStripMenuItem("&Refresh", null, new EventHandler(miRefresh_Click), Keys.F5);
            miReport = new ToolStripMenuItem("&Generate Report...", null, new EventHandler(miReport_Click));
            miDelete = new ToolStripMenuItem("&Delete Trial...", null, new EventHandler(miDelete_Click));
            miExit = new ToolStripMenuItem("E&xit", null, new EventHandler(miExit_Click));
            miFile.DropDownItems.AddRange(new ToolStripItem[] { miRefresh, miReport, miDelete, new ToolStripSeparator(), miExit });
            msMain.Items.Add(miFile);

            tvTrialNames = new TreeView();
            tvTrialNames.Name = "tvTrialNames";
            tvTrialNames.Dock = DockStyle.Left;
            tvTrialNames.Width = 260;
            tvTrialNames.HideSelection = false;
            tvTrialNames.AfterSelect += new TreeViewEventHandler(tvTrialNames_AfterSelect);
            splitter1 = new Splitter();
            splitter1.Dock = DockStyle.Left;

            summaryDataView1 = new SummaryDataView();
            summaryDataView1.Location = new Point(8, 8);
            summaryDataView1.Size = new Size(760, 96);
            lblName = new Label();
            lblName.Text = "Trial Name";
            lblName.Location = new Point(8, 116);
            lblName.Size = new Size(80, 20);
            tbTrialName = new TextBox();
            tbTrialName.Name = "tbTrialName";
            tbTrialName.Location = new Point(96, 114);
            tbTrialName.Size = new Size(400, 20);
            lblNotes = new Label();
            lblNotes.Text = "Notes";
            lblNotes.Location = new Point(8, 144);
            lblNotes.Size = new Size(80, 20);
            tbTrialNotes = new TextBox();
            tbTrialNotes.Name = "tbTrialNotes";
            tbTrialNotes.Multiline = true;
            tbTrialNotes.ScrollBars = ScrollBars.Vertical;
            tbTrialNotes.Location = new Point(96, 142);
            tbTrialNotes.Size = new Size(400, 120);
            btnSaveNotes = new Button();
            btnSaveNotes.Name = "btnSaveNotes";
            btnSaveNotes.Text = "Save";
            btnSaveNotes.Location = new Point(96, 272);
            btnSaveNotes.Size = new Size(88, 24);
            btnSaveNotes.Click += new EventHandler(btnSaveNotes_Click);

            textualDataView1 = new TextualDataView();
            textualDataView1.Name = "textualDataView1";
            textualDataView1.Dock = DockStyle.Fill;
            graphicalDataView1 = new GraphicalDataView();
            graphicalDataView1.Name = "graphicalDataView1";
            graphicalDataView1.Dock = DockStyle.Fill;
            pagedListDataView1 = new PagedListDataView();
            pagedListDataView1.Name = "pagedListDataView1";
            pagedListDataView1.Dock = DockStyle.Fill;

            tpSummary = new TabPage("Summary");
            tpSummary.Controls.AddRange(new Control[] { summaryDataView1, lblName, tbTrialName, lblNotes, tbTrialNotes, btnSaveNotes });
            tpTextual = new TabPage("Textual View");
            tpTextual.Controls.Add(textualDataView1);
            tpGraphical = new TabPage("Graphical View");
            tpGraphical.Controls.Add(graphicalDataView1);
            tpRecords = new TabPage("Record List");
            tpRecords.Controls.Add(pagedListDataView1);
            tcViews = new TabControl();
            tcViews.Name = "tcViews";
            tcViews.Dock = DockStyle.Fill;
            tcViews.TabPages.AddRange(new TabPage[] { tpSummary, tpTextual, tpGraphical, tpRecords });
            tcViews.SelectedIndexChanged += new EventHandler(tcViews_SelectedIndexChanged);

            Controls.Add(tcViews);
            Controls.Add(splitter1);
            Controls.Add(tvTrialNames);
            Controls.Add(msMain);
            MainMenuStrip = msMain;
            ClientSize = new Size(1060, 740);
            Name = "TrialManagerForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "ED3 Real Time Session Manager";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The tree is filled once the window loads, not in the constructor.
            LoadTrialList();
        }

        protected override void WndProc(ref Message m)
        {
            // A new trial from the controller rebuilds the list, and the message still goes on to
            // the base handler.
            if (m.Msg == ED3_NEWTRIAL_MESSAGE)
                LoadTrialList();
            base.WndProc(ref m);
        }

        /// <summary>
        /// Reads the trials from the manager file with their calibration and setup, and shows
        /// them grouped by serial number (the order the query returns them in).
        /// </summary>
        private void LoadTrialList()
        {
            ArrayList alTrials = new ArrayList();
            // Empties the views and the current trial first, since every node, the selected one
            // with it, is about to be removed.
            SelectTrial(null);
            tvTrialNames.BeginUpdate();
            tvTrialNames.Nodes.Clear();
            tmdBase.GetTrialManagerEntries(alTrials);
            TreeNode tnSerial = null;
            foreach (TrialDataSummary tmData in alTrials)
            {
                if (!bAllowNoRecords && tmData.NoOfDataRecords == 0)
                    continue;

                string strConfig = "";
                tmdBase.GetConfigFileParameters(tmData.CalFileRef, ConfigType.CAL, ref strConfig);
                // Only a parsed calibration sets the sensitivities: an ISCF of 300 gives 256 / 300
                // = 0.85333, which is kept as 0.853. An exception on either line stops there, so a
                // bad Detector2ISCF leaves P1 set and P2 unchanged.
                if (tmData.CalFileInfo.ParseCalFile(strConfig))
                {
                    // As the controller works it out: 256 / ISCF, rounded to 3 decimals.
                    try
                    {
                        tmData.P1Sensitivity = double.Parse((256 / double.Parse(tmData.CalFileInfo.Detector1ISCF)).ToString("F3"));
                        tmData.P2Sensitivity = double.Parse((256 / double.Parse(tmData.CalFileInfo.Detector2ISCF)).ToString("F3"));
                    }
                    catch
                    {
                    }
                }
                tmdBase.GetConfigFileParameters(tmData.SetupFileRef, ConfigType.SETUP, ref strConfig);
                tmData.SetupInfo.ParseSetupFile(strConfig);

                // A missing .mdb for the trial marks DataFileRef as "None", which SelectTrial
                // checks and the Summary node shows.
                if (!File.Exists(RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory() + tmData.DataFileRef + ".mdb"))
                    tmData.DataFileRef = "None";

                // A serial node is added only when the serial number differs from the previous
                // trial's, so serials A, A, B, A give three nodes: A with two trials, then B, then
                // A again.
                if (tnSerial == null || tnSerial.Text != "Serial No " + tmData.SerialNo)
                    tnSerial = tvTrialNames.Nodes.Add("Serial No " + tmData.SerialNo);
                tnSerial.Nodes.Add(CreateTrialNode(tmData));
            }
            // Only the serial nodes are expanded; the trial nodes stay collapsed.
            foreach (TreeNode tnNode in tvTrialNames.Nodes)
                tnNode.Expand();
            tvTrialNames.EndUpdate();
        }

        /// <summary>
        /// A trial node (Tag: its TrialDataSummary) with a "Summary" child and "SummaryItem"
        /// grandchildren, the tags PagedListDataView resolves to the trial.
        /// </summary>
        private TreeNode CreateTrialNode(TrialDataSummary tmData)
        {
            // This text format is rebuilt in btnSaveNotes_Click after a rename and must stay the
            // same in both places.
            TreeNode tnTrial = new TreeNode(tmData.TrialName + "  " + tmData.FirstRecordDateTime.ToString("g"));
            tnTrial.Tag = tmData;
            TreeNode tnSummary = tnTrial.Nodes.Add("Summary");
            tnSummary.Tag = "Summary";
            string[] strItems = {
                "Model: " + tmData.ModelType,
                "Start: " + tmData.FirstRecordDateTime.ToString("G"),
                "End: " + tmData.LastRecordDateTime.ToString("G"),
                "Records: " + tmData.NoOfDataRecords,
                "Sample rate: " + tmData.SampleRate + " s",
                "Data file: " + tmData.DataFileRef };
            foreach (string strItem in strItems)
                tnSummary.Nodes.Add(strItem).Tag = "SummaryItem";
            return tnTrial;
        }

        private void tvTrialNames_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode tnNode = e.Node;
            // String tags mark the Summary and item nodes, so this walk climbs to the trial node.
            // A serial node has no tag, yields null and clears the views.
            while (tnNode != null && tnNode.Tag is string)
                tnNode = tnNode.Parent;
            TrialDataSummary tmData = (tnNode == null) ? null : tnNode.Tag as TrialDataSummary;
            // Clicking another node of the same trial does not reload its data.
            if (tmData != currentTmData)
                SelectTrial(tmData);
        }

        /// <summary>
        /// Shows the trial in every view; null clears them.
        /// </summary>
        private void SelectTrial(TrialDataSummary tmData)
        {
            currentTmData = tmData;
            currentTrialDataSet = null;
            textualDataView1.ResetView();
            graphicalDataView1.ResetView();
            pagedListDataView1.ResetView();
            // Generate Report stays off until the records load and carry a last record date.
            miReport.Enabled = false;
            miDelete.Enabled = (tmData != null);
            btnSaveNotes.Enabled = (tmData != null);
            if (tmData == null)
            {
                summaryDataView1.ClearData();
                tbTrialName.Text = "";
                tbTrialNotes.Text = "";
                return;
            }
            summaryDataView1.EnableData(tmData);
            tbTrialName.Text = tmData.TrialName;
            tbTrialNotes.Text = tmData.TrialNotes;
            // With no data file the data set stays null, so the graph stays empty and no report
            // can be made.
            if (tmData.DataFileRef == "None")
            {
                // The paged list tells that the trial's database cannot be found.
                pagedListDataView1.DisplayPagedListView(tmData);
                return;
            }

            TrialDataSet ds = new TrialDataSet(tmData, true);
            try
            {
                // RetrieveData returns the count of disabled rows, which ShowGraph uses. On
                // failure the summary and notes stay shown, but the data set is not kept.
                tmData.DisabledRows = ds.RetrieveData();
            }
            catch (Exception ex)
            {
                MessageBox.Show("The data of the trial could not be read:\n" + ex.Message, "ED3 Database Error");
                return;
            }
            currentTrialDataSet = ds;
            // Shown again now that DisabledRows comes from the loaded data.
            summaryDataView1.EnableData(tmData);

            // ED3-B and ED3-C models give dose rates in uGy/h; every other model uses uSv/h.
            string strUnits = (tmData.ModelType == "ED3-B" || tmData.ModelType == "ED3-C") ? "uGy/h" : "uSv/h";
            textualDataView1.DoserateUnits(strUnits);
            textualDataView1.UkFormat(tmData.SetupInfo.UkTimeFormat);
            textualDataView1.EnableView(tmData, ds, true);
            graphicalDataView1.DoserateUnits(strUnits);
            graphicalDataView1.UkFormat(tmData.SetupInfo.UkTimeFormat);
            ShowGraph();
            pagedListDataView1.DisplayPagedListView(tmData);
            // A last record date of DateTime.MinValue keeps Generate Report off.
            miReport.Enabled = (tmData.LastRecordDateTime != DateTime.MinValue);
        }

        /// <summary>
        /// The graph draws the enabled records; with none it is left empty.
        /// </summary>
        private void ShowGraph()
        {
            graphicalDataView1.ResetView();
            // The graph needs at least one enabled row: 10 rows with 10 disabled leave it empty,
            // while 10 with 9 disabled draw one. currentTmData is always set whenever the data set
            // is.
            if (currentTrialDataSet != null && currentTrialDataSet.TrialRunData.TrialData.Rows.Count > currentTmData.DisabledRows)
                graphicalDataView1.EnableView(currentTmData, currentTrialDataSet);
        }

        /// <summary>
        /// Nothing here clears DataModified, so once it is set, every later switch to the graph tab
        /// redraws the graph.
        /// </summary>
        private void tcViews_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An edit of the enabled rows in the textual view reloads the data set in place.
            if (tcViews.SelectedTab == tpGraphical && textualDataView1.DataModified)
                ShowGraph();
            // The summary is redrawn from currentTmData each time its tab is chosen.
            if (currentTmData != null && tcViews.SelectedTab == tpSummary)
                summaryDataView1.EnableData(currentTmData);
        }

        private void btnSaveNotes_Click(object sender, EventArgs e)
        {
            if (currentTmData == null)
                return;
            // The in-memory summary, the summary view and the tree node change only when the data
            // base update succeeds.
            if (tmdBase.UpdateTrialNotes(currentTmData.TrialNo, tbTrialName.Text, tbTrialNotes.Text))
            {
                currentTmData.TrialName = tbTrialName.Text;
                currentTmData.TrialNotes = tbTrialNotes.Text;
                summaryDataView1.EnableData(currentTmData);
                TreeNode tnNode = tvTrialNames.SelectedNode;
                // The same walk as in tvTrialNames_AfterSelect, from a Summary or item node up to
                // the trial node.
                while (tnNode != null && tnNode.Tag is string)
                    tnNode = tnNode.Parent;
                if (tnNode != null)
                    tnNode.Text = currentTmData.TrialName + "  " + currentTmData.FirstRecordDateTime.ToString("g");
            }
        }

        private void miRefresh_Click(object sender, EventArgs e)
        {
            LoadTrialList();
        }

        private void miDelete_Click(object sender, EventArgs e)
        {
            if (currentTmData == null)
                return;
            if (MessageBox.Show("Delete the trial \"" + currentTmData.TrialName + "\" and its data ?", "Session Deletion",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            // The trial is held locally because SelectTrial(null) clears currentTmData before the
            // records are deleted and the tree is reread.
            TrialDataSummary tmData = currentTmData;
            SelectTrial(null);
            tmdBase.DeleteTrialRecords(tmData);
            LoadTrialList();
        }

        private void miReport_Click(object sender, EventArgs e)
        {
            // Both are needed, because the report form reads the summary and walks the loaded data
            // set.
            if (currentTmData == null || currentTrialDataSet == null)
                return;
            GenReportForm frmReport = new GenReportForm(currentTmData, currentTrialDataSet);
            frmReport.ShowDialog(this);
            // The modal form is disposed once it closes, whatever its result.
            frmReport.Dispose();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
