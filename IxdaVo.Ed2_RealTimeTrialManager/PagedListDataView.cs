/*
 * A WinForms user control that shows a trial's data records in a list view, a page of 8640 records
 * at a time. DisplayPagedListView stores the trial summary, asks the database helper for the page
 * that starts at nCurrentPageStart, fills the list, and refreshes the buttons and page label. The
 * navigation buttons and the page box only move nCurrentPageStart, then redraw through
 * ReDisplayDetectorData. TempEnable must supply the database helper and tree view before any
 * display or Enter key press.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace IxdaVo.Ed2_RealTimeTrialManager {
 public class PagedListDataView : System.Windows.Forms.UserControl
 {
  /// <summary>
  /// Added to the start record to give the end record, so one page spans 8640 record numbers, which
  /// is the step every navigation handler uses.
  /// </summary>
  private const int nPageSize = 8639;  // page window of records viewable on Paged Read Data form

  private System.Windows.Forms.Panel panelListControl;
  private System.Windows.Forms.TextBox tbPage;
  private System.Windows.Forms.Label lblPages;
  private System.Windows.Forms.Label lblPageText;
  private System.Windows.Forms.Button btnEnd;
  private System.Windows.Forms.Button btnBegin;
  private System.Windows.Forms.Button btnPrevious;
  private System.Windows.Forms.Button btnNext;
  private System.Windows.Forms.ListView lvData;

  /// <summary>
  /// Record count of the current trial, copied from its summary on every display and used for page
  /// totals and button states.
  /// </summary>
  int nTotalDetrEntries;
  /// <summary>
  /// One-based number of the first record on the shown page. It is 1, 8641, 17281 and so on, except
  /// after Previous from a start that is not on a page boundary.
  /// </summary>
  int nCurrentPageStart;
  int nCurrentPage;
  int nTotalPages;
  /// <summary>
  /// Last trial shown. Navigation redraws from this, and ResetView clears it.
  /// </summary>
  Ed2_Tools.TrialDataSummary currentTmData;
  TrialManagerDataBaseAccess tmdBase;
  TreeView tvTrialNames;

  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.Container components = null;

  public PagedListDataView()
  {
   InitializeComponent();
   nTotalDetrEntries = 0;
   nCurrentPageStart = 1;
   nTotalPages = 0;
   nCurrentPage = 0;
   currentTmData = null;

  }

  public void TempEnable(TrialManagerDataBaseAccess dBase, System.Windows.Forms.TreeView tv)
  {
   tmdBase = dBase;
   tvTrialNames = tv;
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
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
  private void InitializeComponent() {
   this.panelListControl = new System.Windows.Forms.Panel();
   this.tbPage = new System.Windows.Forms.TextBox();
   this.lblPages = new System.Windows.Forms.Label();
   this.lblPageText = new System.Windows.Forms.Label();
   this.btnEnd = new System.Windows.Forms.Button();
   this.btnBegin = new System.Windows.Forms.Button();
   this.btnPrevious = new System.Windows.Forms.Button();
   this.btnNext = new System.Windows.Forms.Button();
   this.lvData = new System.Windows.Forms.ListView();
   this.panelListControl.SuspendLayout();
   this.SuspendLayout();
   // 
   // panelListControl
   // 
   this.panelListControl.Controls.Add(this.tbPage);
   this.panelListControl.Controls.Add(this.lblPages);
   this.panelListControl.Controls.Add(this.lblPageText);
   this.panelListControl.Controls.Add(this.btnEnd);
   this.panelListControl.Controls.Add(this.btnBegin);
   this.panelListControl.Controls.Add(this.btnPrevious);
   this.panelListControl.Controls.Add(this.btnNext);
   this.panelListControl.Controls.Add(this.lvData);
   this.panelListControl.Dock = System.Windows.Forms.DockStyle.Fill;
   this.panelListControl.Location = new System.Drawing.Point(0, 0);
   this.panelListControl.Name = "panelListControl";
   this.panelListControl.Size = new System.Drawing.Size(560, 432);
   this.panelListControl.TabIndex = 66;
   // 
   // tbPage
   // 
   this.tbPage.AcceptsReturn = true;
   this.tbPage.AcceptsTab = true;
   this.tbPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.tbPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.tbPage.Location = new System.Drawing.Point(328, 405);
   this.tbPage.MaxLength = 5;
   this.tbPage.Name = "tbPage";
   this.tbPage.Size = new System.Drawing.Size(32, 20);
   this.tbPage.TabIndex = 26;
   this.tbPage.Text = "0";
   this.tbPage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
   this.tbPage.Visible = false;
   this.tbPage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPage_KeyPress);
   this.tbPage.Leave += new System.EventHandler(this.tbPage_Leave);
   // 
   // lblPages
   // 
   this.lblPages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.lblPages.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.lblPages.Location = new System.Drawing.Point(362, 410);
   this.lblPages.Name = "lblPages";
   this.lblPages.Size = new System.Drawing.Size(216, 15);
   this.lblPages.TabIndex = 25;
   // 
   // lblPageText
   // 
   this.lblPageText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.lblPageText.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.lblPageText.Location = new System.Drawing.Point(288, 409);
   this.lblPageText.Name = "lblPageText";
   this.lblPageText.Size = new System.Drawing.Size(32, 16);
   this.lblPageText.TabIndex = 24;
   this.lblPageText.Text = "Page";
   this.lblPageText.TextAlign = System.Drawing.ContentAlignment.TopRight;
   // 
   // btnEnd
   // 
   this.btnEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.btnEnd.Enabled = false;
   this.btnEnd.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.btnEnd.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.btnEnd.Location = new System.Drawing.Point(212, 408);
   this.btnEnd.Name = "btnEnd";
   this.btnEnd.Size = new System.Drawing.Size(56, 23);
   this.btnEnd.TabIndex = 23;
   this.btnEnd.Text = "End >>";
   this.btnEnd.Click += new System.EventHandler(this.btnEnd_Click);
   // 
   // btnBegin
   // 
   this.btnBegin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.btnBegin.Enabled = false;
   this.btnBegin.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.btnBegin.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.btnBegin.Location = new System.Drawing.Point(23, 408);
   this.btnBegin.Name = "btnBegin";
   this.btnBegin.Size = new System.Drawing.Size(56, 23);
   this.btnBegin.TabIndex = 22;
   this.btnBegin.Text = "<< Start";
   this.btnBegin.Click += new System.EventHandler(this.btnBegin_Click);
   // 
   // btnPrevious
   // 
   this.btnPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.btnPrevious.Enabled = false;
   this.btnPrevious.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.btnPrevious.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.btnPrevious.Location = new System.Drawing.Point(86, 408);
   this.btnPrevious.Name = "btnPrevious";
   this.btnPrevious.Size = new System.Drawing.Size(56, 23);
   this.btnPrevious.TabIndex = 21;
   this.btnPrevious.Text = "< Previous";
   this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
   // 
   // btnNext
   // 
   this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
   this.btnNext.Enabled = false;
   this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.btnNext.Location = new System.Drawing.Point(149, 408);
   this.btnNext.Name = "btnNext";
   this.btnNext.Size = new System.Drawing.Size(56, 23);
   this.btnNext.TabIndex = 20;
   this.btnNext.Text = "Next >";
   this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
   // 
   // lvData
   // 
   this.lvData.AllowColumnReorder = true;
   this.lvData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
    | System.Windows.Forms.AnchorStyles.Left) 
    | System.Windows.Forms.AnchorStyles.Right)));
   this.lvData.FullRowSelect = true;
   this.lvData.GridLines = true;
   this.lvData.HideSelection = false;
   this.lvData.Location = new System.Drawing.Point(0, 0);
   this.lvData.MultiSelect = false;
   this.lvData.Name = "lvData";
   this.lvData.Size = new System.Drawing.Size(560, 397);
   this.lvData.TabIndex = 62;
   this.lvData.View = System.Windows.Forms.View.Details;
   // 
   // PagedListDataView
   // 
   this.Controls.Add(this.panelListControl);
   this.Name = "PagedListDataView";
   this.Size = new System.Drawing.Size(560, 432);
   this.panelListControl.ResumeLayout(false);
   this.ResumeLayout(false);

  }
  #endregion

  /// <summary>
  /// Moves to the start of the last page. With 20000 records, 20000/8640 is 2 with a remainder, so
  /// the start is 17281. With 17280 records there is no remainder, so the last full page starts at
  /// 8641.
  /// </summary>
  private void btnEnd_Click(object sender, System.EventArgs e)
  {
   int nPagen;
   nPagen = nTotalDetrEntries/8640;

   if ((nTotalDetrEntries%(8640))==0)
    nCurrentPageStart = (nPagen-1) * 8640 + 1;  
   else
    nCurrentPageStart = nPagen * 8640 + 1;

   ReDisplayDetectorData();
  }
  private void btnNext_Click(object sender, System.EventArgs e)
  {
   // Nothing here stops the start moving past the last record; Next is only reachable while
   // DetermineButtonAvailability leaves it enabled.
   nCurrentPageStart += 8640;
   ReDisplayDetectorData();
  }
  private void btnPrevious_Click(object sender, System.EventArgs e)
  {
   // Steps back one page and clamps to record 1 so the start never drops to zero or below.
   nCurrentPageStart -= 8640;
   if (nCurrentPageStart <= 1)
    nCurrentPageStart = 1;
   ReDisplayDetectorData();
  }
  private void btnBegin_Click(object sender, System.EventArgs e)
  {
   nCurrentPageStart = 1;
   ReDisplayDetectorData();
  }
  private void ReDisplayDetectorData()
  {
   // With no stored trial, navigation only reports the null state and leaves the view unchanged.
   if (currentTmData != null)
   { 
    MessageBox.Show("Display Busy form");
    DisplayPagedListView(currentTmData);
   }
   else
   {
    MessageBox.Show("currentTmData is Null");
    return;
   }
  }
  /// <summary>
  /// Resolves a tree node to its trial summary. A "Summary" tag walks up one level and a
  /// "SummaryItem" tag walks up two, and the parent's Tag is then cast directly. Any other tag, or
  /// a null node, returns null.
  /// </summary>
  private Ed2_Tools.TrialDataSummary GetSelectedTrialDataSummary(System.Windows.Forms.TreeNode tnSelectedNode)
  {
   Ed2_Tools.TrialDataSummary tmData = null;
   if (tnSelectedNode != null)
   { 
    if (tnSelectedNode.Tag is Ed2_Tools.TrialDataSummary)
     tmData = (Ed2_Tools.TrialDataSummary) tnSelectedNode.Tag;
    else if (tnSelectedNode.Tag is String)
    {
     if (((String)tnSelectedNode.Tag)=="Summary")
     {
      tnSelectedNode = tnSelectedNode.Parent;
      tmData = (Ed2_Tools.TrialDataSummary) tnSelectedNode.Tag;
     }
     else if (((String)tnSelectedNode.Tag)=="SummaryItem")
     {
      tnSelectedNode = tnSelectedNode.Parent.Parent;
      tmData = (Ed2_Tools.TrialDataSummary) tnSelectedNode.Tag;
     }
     else
      tmData = null;
    }
    else
     tmData = null;
   }
   else
    tmData = null;
   return tmData;
  }
  /// <summary>
  /// Runs after each redraw from the current start and total. Begin and Previous need a start past
  /// the first page. Next and End need at least start + 8640 records, for example start 1 with 8641
  /// records.
  /// </summary>
  private void DetermineButtonAvailability()
  {
   // not gonna need Begin or Previous if nDetrEntries <= 8640 (not paging
   if (nTotalDetrEntries <= 8640)
   {
    btnBegin.Enabled = false;
    btnPrevious.Enabled = false;
    btnNext.Enabled = false;
    btnEnd.Enabled = false;
    return;
   }

   // test for Begin and Previus availability
   if (nCurrentPageStart > 8640)
   {
    btnBegin.Enabled = true;
    btnPrevious.Enabled = true;
   }
   else
   {
    btnBegin.Enabled = false;
    btnPrevious.Enabled = false;
   }

   // test for Next and End availability
   if (nTotalDetrEntries >= nCurrentPageStart + nPageSize + 1)
   {
    btnNext.Enabled = true;
    btnEnd.Enabled = true;
   }
   else
   {
    btnNext.Enabled = false;
    btnEnd.Enabled = false;
   }
  }
  private void CalcPagePosition()
  {
   int nPagen = nTotalDetrEntries/8640;
   if ((nTotalDetrEntries%(8640))==0)
    nTotalPages = nPagen;   // last page a full page.
   else
    nTotalPages = nPagen + 1;   // last page a partial page.

   // Gives page 1 for start 1 and page 2 for start 8641, since 8641/8640 is 1.
   nCurrentPage = nCurrentPageStart/8640 + 1;

   lblPageText.Text = "Page";
   
   tbPage.Text = nCurrentPage.ToString();
   tbPage.Visible = true;

   lblPages.Text = "of " + nTotalPages.ToString() + "  for " + nTotalDetrEntries + " total records";

  }
  /// <summary>
  /// Fires on leaving the page box, including when Enter moves focus to the tree view. Unparsable
  /// or out-of-range input is replaced by the current page, and a valid new page jumps to that
  /// page's first record.
  /// </summary>
  private void tbPage_Leave(object sender, System.EventArgs e)
  {
   int nPage;
   try
   {
    nPage = int.Parse(tbPage.Text);
   }
   catch
   {
    nPage = 0;
   }

   if (nPage != nCurrentPage)
   { 
    if (nPage <= 0 || nPage > nTotalPages)
    {
     tbPage.Text = nCurrentPage.ToString();
    }
    else
    {
     nCurrentPageStart = (nPage-1) * 8640 + 1;
     ReDisplayDetectorData();
    }
   }
  }
  private void tbPage_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
  {
   if (e.KeyChar == '\n' || e.KeyChar == '\r')
    tvTrialNames.Focus();
  }

  /// <summary>
  /// A null summary resets the control. The column headers are rebuilt on each call because Clear
  /// removes them. The page is requested as StartNum..StartNum+8639, and only the record number,
  /// date, and detector 1 counts come from each record. Any exception is shown in a message box
  /// instead of being thrown.
  /// </summary>
  public void DisplayPagedListView(Ed2_Tools.TrialDataSummary tmData)
  {
   try
   {
    if (tmData != null)
    {
     if (tmData.DataFileRef == "None")
      MessageBox.Show("The database referenced for this trial cannot be found.", "ED3 Database Error");
     else
     { 
      ArrayList detrL = new ArrayList();
      currentTmData = tmData;

      RunDataPage rdPage = new RunDataPage();
      rdPage.StartNum = nCurrentPageStart;
      rdPage.EndNum = rdPage.StartNum + nPageSize;
      rdPage.TrialName = tmData.DataFileRef;
      nTotalDetrEntries = tmData.NoOfDataRecords;

      panelListControl.Enabled = true;
      lvData.BeginUpdate();
      lvData.Clear();
      lvData.Columns.Add("Row",36, System.Windows.Forms.HorizontalAlignment.Center);
      lvData.Columns.Add("Time & Date",125, System.Windows.Forms.HorizontalAlignment.Center);
      lvData.Columns.Add("Counts",76, System.Windows.Forms.HorizontalAlignment.Right);
      lvData.Columns.Add("cps",76, System.Windows.Forms.HorizontalAlignment.Right);
      lvData.Columns.Add("Doserate (uSv/h)",96, System.Windows.Forms.HorizontalAlignment.Right);
      if(tmdBase.GetPagedDetectorRunDetails(rdPage, detrL))
      {
       foreach(Ed2_Tools.DataRecord detr in detrL)
       {
        System.Windows.Forms.ListViewItem lv = new System.Windows.Forms.ListViewItem(detr.RecordNo.ToString());
        lv.SubItems.Add(detr.SampleDateTime.ToString("G"));

        lv.SubItems.Add(detr.Detector1Counts.ToString());
        double dcps = 0.0;
        lv.SubItems.Add(dcps.ToString("F1"));

        double Dose =0;
        lv.SubItems.Add(Dose.ToString("F3"));
        lvData.Items.Add(lv);
       }
      }
      // An empty page still shows a single placeholder row.
      if (lvData.Items.Count < 1)
       lvData.Items.Add("No Data Found");
      lvData.EndUpdate();
      // Buttons are set before the page label, and both read the total refreshed above.
      DetermineButtonAvailability();
      CalcPagePosition();
     }
    }
    else
    {
     ResetView();
    }

   }
   catch(Exception ex)
   {
    MessageBox.Show("DisplayPagedListView Exception: " +  ex.Message);
   }
  }

  /// <summary>
  /// Restores the constructor's paging defaults and disables the panel, so no navigation is
  /// possible until the next display.
  /// </summary>
  public void ResetView()
  {
   currentTmData = null;
   lvData.Clear();
   lblPageText.Text = "";
   lblPages.Text = "";
   tbPage.Visible = false;
   panelListControl.Enabled = false;
   nTotalPages = 0;
   nCurrentPage = 0;
   nTotalDetrEntries = 0;
   nCurrentPageStart = 1;
  }
 }
}
