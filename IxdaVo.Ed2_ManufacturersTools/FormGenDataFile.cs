/*
 * Runs a dialog that builds an ordered list of source file paths and "Trial Separator" markers and
 * gives it, with a minimum size in MB, to a DataFile that writes the output file on a worker
 * thread while a progress form is shown. The same DataFile can then open the result for viewing. A
 * second panel lists removable drives, either passed in through SetAvailableDrives or fetched
 * again with Refresh. It can open the selected drive in Explorer or start a batch file that
 * formats it. Closing only hides the form, so the list, the drives and the DataFile stay in place
 * between showings.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Summary description for FormGenDataFile.
	/// </summary>
	public class FormGenDataFile : Form
	{
		private Button btnExit;
		private GroupBox groupBox4;
		private ColumnHeader colFile;
		private Label label1;
		private Label label2;
		private Button AddDataRecordsFile;
		private Button btnAddSetupFile;
		private Button btnAddCalFile;
		private Button btnAddTrialSeparator;
		private NumericUpDown nudFileSizeMinimum;
		private Button btnCreateED2DataFile;
		private Button btnViewDataFile;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Button btnClearList;
		private ListView lvFiles;
		private OpenFileDialog openFileDialog1;
		private Button btnRemoveSelected;
		private Button btnFormat;
		private ComboBox cbRemovableDrives;
		/// <summary>
		/// One DataFile per form, reused on every run; FileMbSize, FileList and OverWriteSource are
		/// set again before each generation.
		/// </summary>
		private DataFile dataFile;
		private GroupBox groupBox1;
		private Button btnRefreshDriveList;
		private Button btnViewDisk;
		/// <summary>
		/// Holds the DriveInfo entries behind the combo. Refresh and SetAvailableDrives replace the
		/// whole list rather than merging into it.
		/// </summary>
		private ArrayList alDrives;

		/// <summary>
		/// alDrives starts empty and Load does nothing, so the drive combo stays empty until
		/// SetAvailableDrives or Refresh fills it.
		/// </summary>
		public FormGenDataFile()
		{
			InitializeComponent();

			dataFile = new DataFile();

			alDrives = new ArrayList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormGenDataFile));
			this.btnExit = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.btnRemoveSelected = new System.Windows.Forms.Button();
			this.btnClearList = new System.Windows.Forms.Button();
			this.btnAddTrialSeparator = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.nudFileSizeMinimum = new System.Windows.Forms.NumericUpDown();
			this.AddDataRecordsFile = new System.Windows.Forms.Button();
			this.btnAddSetupFile = new System.Windows.Forms.Button();
			this.btnAddCalFile = new System.Windows.Forms.Button();
			this.lvFiles = new System.Windows.Forms.ListView();
			this.colFile = new System.Windows.Forms.ColumnHeader();
			this.btnCreateED2DataFile = new System.Windows.Forms.Button();
			this.btnViewDataFile = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.btnFormat = new System.Windows.Forms.Button();
			this.cbRemovableDrives = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnViewDisk = new System.Windows.Forms.Button();
			this.btnRefreshDriveList = new System.Windows.Forms.Button();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudFileSizeMinimum)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnExit
			// 
			this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnExit.Location = new System.Drawing.Point(568, 344);
			this.btnExit.Name = "btnExit";
			this.btnExit.TabIndex = 4;
			this.btnExit.Text = "Exit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.btnRemoveSelected);
			this.groupBox4.Controls.Add(this.btnClearList);
			this.groupBox4.Controls.Add(this.btnAddTrialSeparator);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.label1);
			this.groupBox4.Controls.Add(this.nudFileSizeMinimum);
			this.groupBox4.Controls.Add(this.AddDataRecordsFile);
			this.groupBox4.Controls.Add(this.btnAddSetupFile);
			this.groupBox4.Controls.Add(this.btnAddCalFile);
			this.groupBox4.Controls.Add(this.lvFiles);
			this.groupBox4.Location = new System.Drawing.Point(8, 10);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(544, 310);
			this.groupBox4.TabIndex = 9;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Data File Creation";
			// 
			// btnRemoveSelected
			// 
			this.btnRemoveSelected.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRemoveSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemoveSelected.Location = new System.Drawing.Point(96, 284);
			this.btnRemoveSelected.Name = "btnRemoveSelected";
			this.btnRemoveSelected.Size = new System.Drawing.Size(104, 23);
			this.btnRemoveSelected.TabIndex = 12;
			this.btnRemoveSelected.Text = "Remove Selected";
			this.btnRemoveSelected.Click += new System.EventHandler(this.btnRemoveSelected_Click);
			// 
			// btnClearList
			// 
			this.btnClearList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnClearList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClearList.Location = new System.Drawing.Point(8, 284);
			this.btnClearList.Name = "btnClearList";
			this.btnClearList.Size = new System.Drawing.Size(75, 23);
			this.btnClearList.TabIndex = 11;
			this.btnClearList.Text = "Clear List";
			this.btnClearList.Click += new System.EventHandler(this.btnClearList_Click);
			// 
			// btnAddTrialSeparator
			// 
			this.btnAddTrialSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddTrialSeparator.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAddTrialSeparator.Location = new System.Drawing.Point(384, 120);
			this.btnAddTrialSeparator.Name = "btnAddTrialSeparator";
			this.btnAddTrialSeparator.Size = new System.Drawing.Size(136, 23);
			this.btnAddTrialSeparator.TabIndex = 10;
			this.btnAddTrialSeparator.Text = "Add Trial Separator";
			this.btnAddTrialSeparator.Click += new System.EventHandler(this.btnAddTrialSeparator_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.Location = new System.Drawing.Point(504, 232);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(28, 23);
			this.label2.TabIndex = 9;
			this.label2.Text = "MB";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(384, 232);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 8;
			this.label1.Text = "Min File Size";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// nudFileSizeMinimum
			// 
			this.nudFileSizeMinimum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.nudFileSizeMinimum.DecimalPlaces = 1;
			this.nudFileSizeMinimum.Location = new System.Drawing.Point(456, 232);
			this.nudFileSizeMinimum.Maximum = new System.Decimal(new int[] {
																			   256,
																			   0,
																			   0,
																			   0});
			this.nudFileSizeMinimum.Minimum = new System.Decimal(new int[] {
																			   1,
																			   0,
																			   0,
																			   65536});
			this.nudFileSizeMinimum.Name = "nudFileSizeMinimum";
			this.nudFileSizeMinimum.Size = new System.Drawing.Size(48, 20);
			this.nudFileSizeMinimum.TabIndex = 7;
			this.nudFileSizeMinimum.Value = new System.Decimal(new int[] {
																			 5,
																			 0,
																			 0,
																			 0});
			// 
			// AddDataRecordsFile
			// 
			this.AddDataRecordsFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.AddDataRecordsFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AddDataRecordsFile.Location = new System.Drawing.Point(384, 88);
			this.AddDataRecordsFile.Name = "AddDataRecordsFile";
			this.AddDataRecordsFile.Size = new System.Drawing.Size(136, 23);
			this.AddDataRecordsFile.TabIndex = 5;
			this.AddDataRecordsFile.Text = "Add Data Records File";
			this.AddDataRecordsFile.Click += new System.EventHandler(this.AddDataRecordsFile_Click);
			// 
			// btnAddSetupFile
			// 
			this.btnAddSetupFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddSetupFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAddSetupFile.Location = new System.Drawing.Point(384, 56);
			this.btnAddSetupFile.Name = "btnAddSetupFile";
			this.btnAddSetupFile.Size = new System.Drawing.Size(136, 23);
			this.btnAddSetupFile.TabIndex = 4;
			this.btnAddSetupFile.Text = "Add Setup File";
			this.btnAddSetupFile.Click += new System.EventHandler(this.btnAddSetupFile_Click);
			// 
			// btnAddCalFile
			// 
			this.btnAddCalFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAddCalFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAddCalFile.Location = new System.Drawing.Point(384, 24);
			this.btnAddCalFile.Name = "btnAddCalFile";
			this.btnAddCalFile.Size = new System.Drawing.Size(136, 23);
			this.btnAddCalFile.TabIndex = 3;
			this.btnAddCalFile.Text = "Add Calibration File";
			this.btnAddCalFile.Click += new System.EventHandler(this.btnAddCalFile_Click);
			// 
			// lvFiles
			// 
			this.lvFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.colFile});
			this.lvFiles.FullRowSelect = true;
			this.lvFiles.GridLines = true;
			this.lvFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvFiles.Location = new System.Drawing.Point(8, 24);
			this.lvFiles.MultiSelect = false;
			this.lvFiles.Name = "lvFiles";
			this.lvFiles.Size = new System.Drawing.Size(360, 254);
			this.lvFiles.TabIndex = 0;
			this.lvFiles.View = System.Windows.Forms.View.Details;
			// 
			// colFile
			// 
			this.colFile.Text = "File Name";
			this.colFile.Width = 400;
			// 
			// btnCreateED2DataFile
			// 
			this.btnCreateED2DataFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCreateED2DataFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCreateED2DataFile.Location = new System.Drawing.Point(568, 16);
			this.btnCreateED2DataFile.Name = "btnCreateED2DataFile";
			this.btnCreateED2DataFile.TabIndex = 6;
			this.btnCreateED2DataFile.Text = "Create File";
			this.btnCreateED2DataFile.Click += new System.EventHandler(this.btnCreateED2DataFile_Click);
			// 
			// btnViewDataFile
			// 
			this.btnViewDataFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnViewDataFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnViewDataFile.Location = new System.Drawing.Point(568, 48);
			this.btnViewDataFile.Name = "btnViewDataFile";
			this.btnViewDataFile.TabIndex = 10;
			this.btnViewDataFile.Text = "ViewFile";
			this.btnViewDataFile.Click += new System.EventHandler(this.btnViewDataFile_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "txt";
			this.openFileDialog1.Title = "Select File";
			// 
			// btnFormat
			// 
			this.btnFormat.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFormat.Location = new System.Drawing.Point(456, 20);
			this.btnFormat.Name = "btnFormat";
			this.btnFormat.Size = new System.Drawing.Size(80, 23);
			this.btnFormat.TabIndex = 13;
			this.btnFormat.Text = "Format Disk";
			this.btnFormat.Click += new System.EventHandler(this.btnFormat_Click);
			// 
			// cbRemovableDrives
			// 
			this.cbRemovableDrives.Location = new System.Drawing.Point(11, 21);
			this.cbRemovableDrives.Name = "cbRemovableDrives";
			this.cbRemovableDrives.Size = new System.Drawing.Size(245, 21);
			this.cbRemovableDrives.TabIndex = 14;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnViewDisk);
			this.groupBox1.Controls.Add(this.btnRefreshDriveList);
			this.groupBox1.Controls.Add(this.cbRemovableDrives);
			this.groupBox1.Controls.Add(this.btnFormat);
			this.groupBox1.Location = new System.Drawing.Point(8, 324);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(544, 56);
			this.groupBox1.TabIndex = 15;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Removable Disks";
			// 
			// btnViewDisk
			// 
			this.btnViewDisk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnViewDisk.Location = new System.Drawing.Point(374, 20);
			this.btnViewDisk.Name = "btnViewDisk";
			this.btnViewDisk.TabIndex = 71;
			this.btnViewDisk.Text = "View Disk";
			this.btnViewDisk.Click += new System.EventHandler(this.btnViewDisk_Click);
			// 
			// btnRefreshDriveList
			// 
			this.btnRefreshDriveList.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRefreshDriveList.Location = new System.Drawing.Point(261, 20);
			this.btnRefreshDriveList.Name = "btnRefreshDriveList";
			this.btnRefreshDriveList.Size = new System.Drawing.Size(107, 23);
			this.btnRefreshDriveList.TabIndex = 15;
			this.btnRefreshDriveList.Text = "Refresh Drive List";
			this.btnRefreshDriveList.Click += new System.EventHandler(this.btnRefreshDriveList_Click);
			// 
			// FormGenDataFile
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(664, 382);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnViewDataFile);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnCreateED2DataFile);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormGenDataFile";
			this.Text = "ED3 Data File Generator";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormGenDataFile_Closing);
			this.Load += new System.EventHandler(this.FormGenDataFile_Load);
			this.groupBox4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudFileSizeMinimum)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Form closing Event

		/// <summary>
		/// Cancelling the close and hiding keeps this instance, its DataFile and its drive list
		/// alive, so the form can be shown again with its state intact.
		/// </summary>
		private void FormGenDataFile_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			Hide();
			return;
		}
		#endregion

		#region Exit Button Event Handler

		private void btnExit_Click(object sender, EventArgs e)
		{
			// This goes through FormGenDataFile_Closing, so Exit only hides the form.
			this.Close ();
		}
		#endregion

		#region Add a Calibration File Event Handler

		private void btnAddCalFile_Click(object sender, EventArgs e)
		{
			// The preset name is only the dialog's suggestion. Cancel adds nothing, and the chosen
			// path is added without a duplicate check, so one file can appear twice.
			this.openFileDialog1.FileName = "CAL.TXT"; 
			
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// Add the path file to the listView Control.
				this.lvFiles.Items.Add (this.openFileDialog1.FileName);
			}

		}

		#endregion
		
		#region Add Setup File

		/// <summary>
		/// Works the same way as the calibration button. Each add goes to the bottom of the list,
		/// so the order of clicks becomes the file order.
		/// </summary>
		private void btnAddSetupFile_Click(object sender, EventArgs e)
		{
			this.openFileDialog1.FileName = "SETUP.TXT"; 
			
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// Add the path file to the listView Control.
				this.lvFiles.Items.Add (this.openFileDialog1.FileName);
			}

		}
		#endregion

		#region Add Data Records File 

		private void AddDataRecordsFile_Click(object sender, EventArgs e)
		{
			// Same pattern, with a third suggested name.
			this.openFileDialog1.FileName = "DATARECORDS.TXT"; 
			if (this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				this.lvFiles.Items.Add (this.openFileDialog1.FileName);
			}
		}

		#endregion

		#region Add Trial Separator

		private void btnAddTrialSeparator_Click(object sender, EventArgs e)
		{
			// The separator goes into FileList as this literal text, next to the file paths.
			string file = "Trial Separator";
			lvFiles.Items.Add(file);
		}

		#endregion

		#region Create File

		private void btnCreateED2DataFile_Click(object sender, EventArgs e)
		{
			// The list keeps the on-screen order of lvFiles.
			ArrayList list = new ArrayList();

			// No check for an empty list is made here; an empty list is passed on as it is.
			foreach (ListViewItem item in lvFiles.Items)
			{
				list.Add(item.Text);
			}

			// The range is 0.1 to 256 MB in steps of one decimal, and the default is 5. The
			// minimum's bits {1,0,0,65536} mean 1 at scale 1, which is 0.1.
			dataFile.FileMbSize = (double)this.nudFileSizeMinimum.Value;
			dataFile.FileList = list;

			// Nothing is generated unless SelectDataFileSave returns true.
			if (dataFile.SelectDataFileSave())
			{
				GenerateDataFile();
			}
		}

		private void GenerateDataFile() 
		{
			// The progress form subscribes in its constructor, so it has to exist before the
			// worker starts or the early events are lost.
			FormCreatingDataFile dataFileMsg = new FormCreatingDataFile(dataFile);
			dataFileMsg.Show();

			// Reset on every run, before the worker starts and can read it.
			dataFile.OverWriteSource = false;

			Thread fileThread = new Thread(new ThreadStart(dataFile.CreateDataFile));
			fileThread.Start();

			// The progress form updates through synchronous Invoke, so this thread must keep
			// pumping messages. A blocking Join here would leave the worker waiting forever. Other
			// handlers on this form can also run inside this loop, so Create File is off until the
			// worker ends: a second run would change the DataFile this one is writing.
			btnCreateED2DataFile.Enabled = false;
			while (fileThread.IsAlive)
			{
				Thread.Sleep(25);
				Application.DoEvents();
			}
			btnCreateED2DataFile.Enabled = true;
		}

		#endregion

		#region View File

		private void btnViewDataFile_Click(object sender, EventArgs e)
		{
			ViewFile();
		}

		private void ViewFile()
		{
			// Any false result from ViewDataFile gives this one generic message, with no further
			// detail.
			if (!dataFile.ViewDataFile(true))
			{
                MessageBox.Show("Error opening Data file for viewing", "View Data File Exception", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
		}

		#endregion
	
		#region Clear List

		private void btnClearList_Click(object sender, EventArgs e)
		{
			lvFiles.Items.Clear();
		}
		#endregion

		#region Remove Selected

		private void btnRemoveSelected_Click(object sender, EventArgs e)
		{
			// MultiSelect is false, so at most one item is removed. With nothing selected the
			// click does nothing.
			ListView.SelectedListViewItemCollection selection = this.lvFiles.SelectedItems;

			foreach (ListViewItem item in selection)
			{
				item.Remove();
			}
		}

		#endregion

		#region Format Disk

		private void btnFormat_Click(object sender, EventArgs e)
		{
			// When no drives were found, the selected item is the placeholder string, so the type
			// check keeps it from being formatted.
			if (cbRemovableDrives.SelectedItem is DriveInfo)
			{
				DriveInfo di = (DriveInfo)cbRemovableDrives.SelectedItem;

				DialogResult yesNo = MessageBox.Show("You are about to format a drive " + di.DriveLetter +"\\"  +", Are you sure", "Format Warning", 
														MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

				// Only Yes starts the formatter; No leaves the drive untouched.
				if ( yesNo == DialogResult.Yes )
				{
					this.startFormatter(di.DriveLetter);
				}
			}
			else
			{
				// Shown when the placeholder is selected or nothing is selected at all.
				MessageBox.Show("An error occurred trying to formatting the selected drive)", "Format Error");
			}
		}

		protected void startFormatter(string strDrive)
		{
			try
			{
				Process formatter = new Process();
				// The batch file must sit in the application's base directory. The drive letter is
				// its only argument, and it is not waited for.
				formatter.StartInfo.FileName = Thread.GetDomain().BaseDirectory + @"FormatEd2Drive.bat";
				formatter.StartInfo.Arguments = strDrive;
				formatter.Start();
			}
			catch (Exception e)
			{
				// Catches failures to start the batch file, for example when it is not in the base
				// directory. The batch file's own exit result is never checked.
				MessageBox.Show("Format Exception: " + e.Message);
			}
		}

		#endregion

		#region Form Load

		/// <summary>
		/// No setup happens here; drives are loaded elsewhere.
		/// </summary>
		private void FormGenDataFile_Load(object sender, EventArgs e)
		{

		}

		#endregion

		#region Show Removable Drives

		private void ShowAvailableRemovableDrives()
		{
			// Entries are appended to whatever the combo already holds.
			foreach (DriveInfo di in alDrives)
			{
				cbRemovableDrives.Items.Add(di);
			}

			// The placeholder keeps SelectedIndex = 0 valid. On an empty list that assignment
			// would throw.
			if (cbRemovableDrives.Items.Count == 0)
				cbRemovableDrives.Items.Add("No Removalble Disks Found");

			// Selects the first drive, or the placeholder when there are no drives.
			cbRemovableDrives.SelectedIndex = 0;
		}

		#endregion

		#region Refresh Drives

		private void btnRefreshDriveList_Click(object sender, EventArgs e)
		{
			// The wait cursor covers the drive scan, which may take a moment.
			this.Cursor = Cursors.WaitCursor;
			// ShowAvailableRemovableDrives only appends, so the old entries are cleared first.
			cbRemovableDrives.Items.Clear();

			alDrives = DriveUtilities.GetRemovableDrives();

			ShowAvailableRemovableDrives();

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Unlike Refresh, this does not clear the combo first. Entries already in it stay, and the
		/// new ones are added after them.
		/// </summary>
		public void SetAvailableDrives(ArrayList alDrives)
		{
			this.alDrives = alDrives;
			ShowAvailableRemovableDrives();
		}
		#endregion

		#region View Disk

		private void btnViewDisk_Click(object sender, EventArgs e)
		{
			ViewDisk();
		}

		/// <summary>
		/// Returns false when the placeholder is selected or Explorer fails to start.
		/// </summary>
		protected bool ViewDisk()
		{
			bool bSuccess = false;

			try
			{
				if (cbRemovableDrives.SelectedItem is DriveInfo)
				{
					DriveInfo di = (DriveInfo)cbRemovableDrives.SelectedItem;

					// View using windows explorer..
					Process view = new Process();
					view.StartInfo.FileName = @"explorer.exe";
					// A separator is added after the drive letter so Explorer opens the root of
					// the drive ("E:\" on Windows; Mono reads a trailing backslash as an escape).
					view.StartInfo.Arguments = di.DriveLetter + System.IO.Path.DirectorySeparatorChar;
					view.Start();
					// Disposing releases only this Process object; the Explorer window keeps
					// running.
					view.Dispose();

					bSuccess = true;
				}
				else
				{
					bSuccess = false;
				}

			}
			catch 
			{
				bSuccess = false;
			}

			return bSuccess;
		}

		#endregion
	}
}
