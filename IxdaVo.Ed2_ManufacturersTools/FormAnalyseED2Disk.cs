/*
 * An MDI parent window for inspecting ED3 disks. The user picks a removable drive, can open it in
 * Explorer, and can analyse its setup, calibration and data files, either chosen through open
 * dialogs or found at the drive root. Setup and calibration files load on the UI thread and each
 * opens a viewer child window. The data file loads on a worker thread while the UI thread pumps
 * messages, and the loader's events are marshalled back through Invoke to log progress and open
 * the data viewer. Progress goes to a numbered action log, and closing the window only hides it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Reflection;                // For Assembly Class

using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_Utilities;

namespace IxdaVo.Ed2_ManufacturersTools
{
	public class FormAnalyseED2Disk : System.Windows.Forms.Form
	{
		#region Properties
			// Delegates	
			delegate void UpdateUiCompleteDelegate(bool bSuccess);
			/// <summary>
			/// Signature for progress messages, invoked on the UI thread for each eventActionMsg
			/// string.
			/// </summary>
			delegate void UpdateUiDelegate(string strMsg);
			
			/// <summary>
			/// Cap on open MDI children: a viewer is shown only while fewer than 36 are open, so 35
			/// open allows one more and 36 blocks.
			/// </summary>
			private const int maxMdiWindows = 36;		// Number of windows allowed
		#endregion

		#region Member Variabiles
			private System.ComponentModel.Container	components;
			private System.Windows.Forms.SaveFileDialog saveFileDialog1;
			private System.Windows.Forms.GroupBox groupBox3;
			private System.Windows.Forms.GroupBox groupBox4;
			private System.Windows.Forms.GroupBox groupBox5;
			private System.Windows.Forms.GroupBox groupBox6;
			private System.Windows.Forms.GroupBox groupBox7;
			private System.Windows.Forms.Button btnRefreshDriveList;
			private System.Windows.Forms.ComboBox cbRemovableDrives;
			private System.Windows.Forms.Button btnViewDisk;
			private System.Windows.Forms.Button btnAnalyseDisk;
			private System.Windows.Forms.Button btnAnalyseDataFile;
			private System.Windows.Forms.Button btnAnalyseCalFile;
			private System.Windows.Forms.Button btnAnalyseSetupFile;
			private System.Windows.Forms.Label label11;
			private System.Windows.Forms.GroupBox groupBox8;
			private System.Windows.Forms.RichTextBox rtbLog;
			private System.Windows.Forms.Button btnClearActionList;
			private System.Windows.Forms.MainMenu mainMenu1;
			private System.Windows.Forms.MenuItem menuItem1;
			private System.Windows.Forms.MenuItem miExit;
			private System.Windows.Forms.StatusBar statusBar1;
			private System.Windows.Forms.MenuItem menuItem2;
			/// <summary>
			/// Holds DriveInfo entries, replaced by the refresh button or by SetAvailableDrives.
			/// </summary>
			private System.Collections.ArrayList alDrives;
			private System.Windows.Forms.Panel panelLeft;
			private System.Windows.Forms.Panel panelBottom;
			private System.Windows.Forms.Splitter splitter1;
			private System.Windows.Forms.Splitter splitter2;
			private System.Windows.Forms.MenuItem menuItem3;
			private System.Windows.Forms.MenuItem miAbout;
			
			/// <summary>
			/// Replaced with a new DataFile on each data analysis, read by the loader thread and by
			/// the completion handler.
			/// </summary>
			private IxdaVo.Ed2_Tools.DataFile dataFile;
			/// <summary>
			/// Increments once per WriteActionLog call and resets to 0 on Clear, so the first entry
			/// after a clear is numbered 1.
			/// </summary>
			private int nCounter;										// Used for numbering Actions
		#endregion
		
		#region Member Methods
			public FormAnalyseED2Disk()
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				alDrives = new ArrayList();

				dataFile = new DataFile();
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


			#region Windows Form Designer generated code
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
				System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormAnalyseED2Disk));
				this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
				this.btnAnalyseDisk = new System.Windows.Forms.Button();
				this.btnAnalyseDataFile = new System.Windows.Forms.Button();
				this.btnAnalyseCalFile = new System.Windows.Forms.Button();
				this.btnAnalyseSetupFile = new System.Windows.Forms.Button();
				this.groupBox3 = new System.Windows.Forms.GroupBox();
				this.groupBox4 = new System.Windows.Forms.GroupBox();
				this.groupBox5 = new System.Windows.Forms.GroupBox();
				this.btnViewDisk = new System.Windows.Forms.Button();
				this.groupBox6 = new System.Windows.Forms.GroupBox();
				this.groupBox7 = new System.Windows.Forms.GroupBox();
				this.btnRefreshDriveList = new System.Windows.Forms.Button();
				this.cbRemovableDrives = new System.Windows.Forms.ComboBox();
				this.groupBox8 = new System.Windows.Forms.GroupBox();
				this.btnClearActionList = new System.Windows.Forms.Button();
				this.label11 = new System.Windows.Forms.Label();
				this.rtbLog = new System.Windows.Forms.RichTextBox();
				this.mainMenu1 = new System.Windows.Forms.MainMenu();
				this.menuItem1 = new System.Windows.Forms.MenuItem();
				this.miExit = new System.Windows.Forms.MenuItem();
				this.menuItem2 = new System.Windows.Forms.MenuItem();
				this.menuItem3 = new System.Windows.Forms.MenuItem();
				this.miAbout = new System.Windows.Forms.MenuItem();
				this.panelLeft = new System.Windows.Forms.Panel();
				this.statusBar1 = new System.Windows.Forms.StatusBar();
				this.panelBottom = new System.Windows.Forms.Panel();
				this.splitter1 = new System.Windows.Forms.Splitter();
				this.splitter2 = new System.Windows.Forms.Splitter();
				this.groupBox3.SuspendLayout();
				this.groupBox4.SuspendLayout();
				this.groupBox5.SuspendLayout();
				this.groupBox6.SuspendLayout();
				this.groupBox7.SuspendLayout();
				this.groupBox8.SuspendLayout();
				this.panelLeft.SuspendLayout();
				this.panelBottom.SuspendLayout();
				this.SuspendLayout();
				// 
				// btnAnalyseDisk
				// 
				this.btnAnalyseDisk.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnAnalyseDisk.Location = new System.Drawing.Point(8, 56);
				this.btnAnalyseDisk.Name = "btnAnalyseDisk";
				this.btnAnalyseDisk.Size = new System.Drawing.Size(224, 24);
				this.btnAnalyseDisk.TabIndex = 68;
				this.btnAnalyseDisk.Text = "Analyse ED3 Disk";
				this.btnAnalyseDisk.Click += new System.EventHandler(this.btnAnalyseDisk_Click);
				// 
				// btnAnalyseDataFile
				// 
				this.btnAnalyseDataFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnAnalyseDataFile.Location = new System.Drawing.Point(52, 24);
				this.btnAnalyseDataFile.Name = "btnAnalyseDataFile";
				this.btnAnalyseDataFile.Size = new System.Drawing.Size(120, 23);
				this.btnAnalyseDataFile.TabIndex = 69;
				this.btnAnalyseDataFile.Text = "View DataFile";
				this.btnAnalyseDataFile.Click += new System.EventHandler(this.btnAnalyseDataFile_Click);
				// 
				// btnAnalyseCalFile
				// 
				this.btnAnalyseCalFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnAnalyseCalFile.Location = new System.Drawing.Point(52, 27);
				this.btnAnalyseCalFile.Name = "btnAnalyseCalFile";
				this.btnAnalyseCalFile.Size = new System.Drawing.Size(120, 23);
				this.btnAnalyseCalFile.TabIndex = 70;
				this.btnAnalyseCalFile.Text = "View Calibration File";
				this.btnAnalyseCalFile.Click += new System.EventHandler(this.btnAnalyseCalFile_Click);
				// 
				// btnAnalyseSetupFile
				// 
				this.btnAnalyseSetupFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnAnalyseSetupFile.Location = new System.Drawing.Point(52, 24);
				this.btnAnalyseSetupFile.Name = "btnAnalyseSetupFile";
				this.btnAnalyseSetupFile.Size = new System.Drawing.Size(120, 23);
				this.btnAnalyseSetupFile.TabIndex = 71;
				this.btnAnalyseSetupFile.Text = "View Setup File";
				this.btnAnalyseSetupFile.Click += new System.EventHandler(this.btnAnalyseSetupFile_Click);
				// 
				// groupBox3
				// 
				this.groupBox3.Controls.Add(this.btnAnalyseDataFile);
				this.groupBox3.Location = new System.Drawing.Point(8, 360);
				this.groupBox3.Name = "groupBox3";
				this.groupBox3.Size = new System.Drawing.Size(224, 64);
				this.groupBox3.TabIndex = 72;
				this.groupBox3.TabStop = false;
				this.groupBox3.Text = "Data Analysis";
				// 
				// groupBox4
				// 
				this.groupBox4.Controls.Add(this.btnAnalyseCalFile);
				this.groupBox4.Location = new System.Drawing.Point(8, 216);
				this.groupBox4.Name = "groupBox4";
				this.groupBox4.Size = new System.Drawing.Size(224, 64);
				this.groupBox4.TabIndex = 73;
				this.groupBox4.TabStop = false;
				this.groupBox4.Text = "Calibration Analysis";
				// 
				// groupBox5
				// 
				this.groupBox5.Controls.Add(this.btnAnalyseSetupFile);
				this.groupBox5.Location = new System.Drawing.Point(8, 288);
				this.groupBox5.Name = "groupBox5";
				this.groupBox5.Size = new System.Drawing.Size(224, 64);
				this.groupBox5.TabIndex = 74;
				this.groupBox5.TabStop = false;
				this.groupBox5.Text = "Setup Analysis";
				// 
				// btnViewDisk
				// 
				this.btnViewDisk.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnViewDisk.Location = new System.Drawing.Point(136, 48);
				this.btnViewDisk.Name = "btnViewDisk";
				this.btnViewDisk.TabIndex = 70;
				this.btnViewDisk.Text = "View Disk";
				this.btnViewDisk.Click += new System.EventHandler(this.btnViewDisk_Click);
				// 
				// groupBox6
				// 
				this.groupBox6.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
					| System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right));
				this.groupBox6.Controls.Add(this.btnAnalyseDisk);
				this.groupBox6.Controls.Add(this.groupBox3);
				this.groupBox6.Controls.Add(this.groupBox4);
				this.groupBox6.Controls.Add(this.groupBox5);
				this.groupBox6.Controls.Add(this.groupBox7);
				this.groupBox6.Location = new System.Drawing.Point(8, 8);
				this.groupBox6.Name = "groupBox6";
				this.groupBox6.Size = new System.Drawing.Size(240, 615);
				this.groupBox6.TabIndex = 75;
				this.groupBox6.TabStop = false;
				this.groupBox6.Text = "Analyse ED3 Data";
				// 
				// groupBox7
				// 
				this.groupBox7.Controls.Add(this.btnRefreshDriveList);
				this.groupBox7.Controls.Add(this.cbRemovableDrives);
				this.groupBox7.Controls.Add(this.btnViewDisk);
				this.groupBox7.Location = new System.Drawing.Point(8, 96);
				this.groupBox7.Name = "groupBox7";
				this.groupBox7.Size = new System.Drawing.Size(224, 83);
				this.groupBox7.TabIndex = 76;
				this.groupBox7.TabStop = false;
				this.groupBox7.Text = "Select ED3 Disk";
				// 
				// btnRefreshDriveList
				// 
				this.btnRefreshDriveList.FlatStyle = System.Windows.Forms.FlatStyle.System;
				this.btnRefreshDriveList.Location = new System.Drawing.Point(11, 48);
				this.btnRefreshDriveList.Name = "btnRefreshDriveList";
				this.btnRefreshDriveList.Size = new System.Drawing.Size(107, 23);
				this.btnRefreshDriveList.TabIndex = 15;
				this.btnRefreshDriveList.Text = "Refresh Drive List";
				this.btnRefreshDriveList.Click += new System.EventHandler(this.btnRefreshDriveList_Click);
				// 
				// cbRemovableDrives
				// 
				this.cbRemovableDrives.Location = new System.Drawing.Point(11, 17);
				this.cbRemovableDrives.Name = "cbRemovableDrives";
				this.cbRemovableDrives.Size = new System.Drawing.Size(205, 21);
				this.cbRemovableDrives.TabIndex = 14;
				// 
				// groupBox8
				// 
				this.groupBox8.Controls.Add(this.btnClearActionList);
				this.groupBox8.Controls.Add(this.label11);
				this.groupBox8.Controls.Add(this.rtbLog);
				this.groupBox8.Dock = System.Windows.Forms.DockStyle.Fill;
				this.groupBox8.Location = new System.Drawing.Point(0, 0);
				this.groupBox8.Name = "groupBox8";
				this.groupBox8.Size = new System.Drawing.Size(1012, 96);
				this.groupBox8.TabIndex = 80;
				this.groupBox8.TabStop = false;
				// 
				// btnClearActionList
				// 
				this.btnClearActionList.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
				this.btnClearActionList.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
				this.btnClearActionList.Location = new System.Drawing.Point(8, 71);
				this.btnClearActionList.Name = "btnClearActionList";
				this.btnClearActionList.Size = new System.Drawing.Size(40, 23);
				this.btnClearActionList.TabIndex = 79;
				this.btnClearActionList.Text = "Clear";
				this.btnClearActionList.Click += new System.EventHandler(this.btnClearActionList_Click);
				// 
				// label11
				// 
				this.label11.Location = new System.Drawing.Point(8, 16);
				this.label11.Name = "label11";
				this.label11.Size = new System.Drawing.Size(48, 16);
				this.label11.TabIndex = 78;
				this.label11.Text = "Actions:";
				// 
				// rtbLog
				// 
				this.rtbLog.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
					| System.Windows.Forms.AnchorStyles.Left) 
					| System.Windows.Forms.AnchorStyles.Right));
				this.rtbLog.Location = new System.Drawing.Point(56, 12);
				this.rtbLog.Name = "rtbLog";
				this.rtbLog.ReadOnly = true;
				this.rtbLog.Size = new System.Drawing.Size(944, 75);
				this.rtbLog.TabIndex = 81;
				this.rtbLog.Text = "";
				// 
				// mainMenu1
				// 
				this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItem1,
																						  this.menuItem2,
																						  this.menuItem3});
				// 
				// menuItem1
				// 
				this.menuItem1.Index = 0;
				this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.miExit});
				this.menuItem1.Text = "File";
				// 
				// miExit
				// 
				this.miExit.Index = 0;
				this.miExit.Text = "Exit";
				this.miExit.Click += new System.EventHandler(this.miExit_Click);
				// 
				// menuItem2
				// 
				this.menuItem2.Index = 1;
				this.menuItem2.MdiList = true;
				this.menuItem2.Text = "Window";
				// 
				// menuItem3
				// 
				this.menuItem3.Index = 2;
				this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.miAbout});
				this.menuItem3.Text = "Help";
				// 
				// miAbout
				// 
				this.miAbout.Index = 0;
				this.miAbout.Text = "About";
				this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
				// 
				// panelLeft
				// 
				this.panelLeft.Controls.Add(this.groupBox6);
				this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
				this.panelLeft.Location = new System.Drawing.Point(0, 0);
				this.panelLeft.Name = "panelLeft";
				this.panelLeft.Size = new System.Drawing.Size(256, 562);
				this.panelLeft.TabIndex = 77;
				// 
				// statusBar1
				// 
				this.statusBar1.Location = new System.Drawing.Point(0, 663);
				this.statusBar1.Name = "statusBar1";
				this.statusBar1.Size = new System.Drawing.Size(1012, 22);
				this.statusBar1.TabIndex = 79;
				this.statusBar1.Text = "Ready";
				// 
				// panelBottom
				// 
				this.panelBottom.Controls.Add(this.groupBox8);
				this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.panelBottom.Location = new System.Drawing.Point(0, 567);
				this.panelBottom.Name = "panelBottom";
				this.panelBottom.Size = new System.Drawing.Size(1012, 96);
				this.panelBottom.TabIndex = 80;
				// 
				// splitter1
				// 
				this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.splitter1.Location = new System.Drawing.Point(0, 562);
				this.splitter1.Name = "splitter1";
				this.splitter1.RightToLeft = System.Windows.Forms.RightToLeft.No;
				this.splitter1.Size = new System.Drawing.Size(1012, 5);
				this.splitter1.TabIndex = 81;
				this.splitter1.TabStop = false;
				// 
				// splitter2
				// 
				this.splitter2.Location = new System.Drawing.Point(256, 0);
				this.splitter2.Name = "splitter2";
				this.splitter2.Size = new System.Drawing.Size(3, 562);
				this.splitter2.TabIndex = 82;
				this.splitter2.TabStop = false;
				// 
				// FormAnalyseED2Disk
				// 
				this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
				this.ClientSize = new System.Drawing.Size(1012, 685);
				this.Controls.Add(this.splitter2);
				this.Controls.Add(this.panelLeft);
				this.Controls.Add(this.splitter1);
				this.Controls.Add(this.panelBottom);
				this.Controls.Add(this.statusBar1);
				this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
				this.IsMdiContainer = true;
				this.Menu = this.mainMenu1;
				this.Name = "FormAnalyseED2Disk";
				this.Text = "ED3 Disk Analyser";
				this.Closing += new System.ComponentModel.CancelEventHandler(this.FormAnalyseED2Disk_Closing);
				this.groupBox3.ResumeLayout(false);
				this.groupBox4.ResumeLayout(false);
				this.groupBox5.ResumeLayout(false);
				this.groupBox6.ResumeLayout(false);
				this.groupBox7.ResumeLayout(false);
				this.groupBox8.ResumeLayout(false);
				this.panelLeft.ResumeLayout(false);
				this.panelBottom.ResumeLayout(false);
				this.ResumeLayout(false);

			}
			#endregion

			/// <summary>
			/// Exit also ends up here through Close, so neither the close box nor File &gt; Exit
			/// destroys the form.
			/// </summary>
			private void FormAnalyseED2Disk_Closing(object sender, System.ComponentModel.CancelEventArgs e)
			{
				// Can't actually close this Window, so hide it instead
				e.Cancel = true;
				this.Hide();
			}

			/// <summary>
			/// Appends to the combo box without clearing it, so the refresh handler clears the
			/// items first.
			/// </summary>
			private void ShowAvailableRemovableDrives()
			{
				foreach (DriveInfo driveInfo in alDrives)
				{
					cbRemovableDrives.Items.Add(driveInfo);
				}

				if(cbRemovableDrives.Items.Count == 0)
				{
					// This placeholder is a string and not a DriveInfo, so GetDriveLetter returns
					// "Error" while it is selected.
					cbRemovableDrives.Items.Add("No Removalble Disks Found");
				}
				// Index 0 always exists here, because the placeholder is added when the list would
				// otherwise be empty.
				cbRemovableDrives.SelectedIndex = 0;
			}

			private void btnRefreshDriveList_Click(object sender, System.EventArgs e)
			{
				this.Cursor = Cursors.WaitCursor;

				cbRemovableDrives.Items.Clear();
				alDrives = DriveUtilities.GetRemovableDrives();    // Update Available Removable disks
				ShowAvailableRemovableDrives();

				this.Cursor = Cursors.Default;
			}

			/// <summary>
			/// Lets a caller supply the drive list. The combo box is not cleared first, so any
			/// existing items stay.
			/// </summary>
			public void SetAvailableDrives(ArrayList alDrives)
			{
				this.alDrives = alDrives;
				ShowAvailableRemovableDrives();
			}

			private void btnViewDisk_Click(object sender, System.EventArgs e)
			{
				ViewDisk();
			}

			/// <summary>
			/// Returns false only when an exception is thrown. The "Error" path shows a message and
			/// still returns true.
			/// </summary>
			protected bool ViewDisk()
			{
				bool bOk = true;
				string driveName = "";

				try
				{
					driveName = GetDriveLetter();
					if(driveName != "Error")
					{
						// Display disk using Windows Explorer
						Process myProcess = new Process();
						myProcess.StartInfo.FileName = "explorer.exe";
						myProcess.StartInfo.Arguments = driveName + System.IO.Path.DirectorySeparatorChar;		// Root Directory
						myProcess.Start();
						// Disposing the Process object releases only the handle, and the Explorer
						// window keeps running.
						myProcess.Dispose();
					}
					else
					{
						MessageBox.Show("Error retrieving drive name");
					}
				}
				catch
				{
					bOk = false;
				}
				return bOk;

			}

			
			private void btnAnalyseCalFile_Click(object sender, System.EventArgs e)
			{
				AnalyseCalibrationFile(true, "");
			}

			/// <summary>
			/// With bShowOpenDialog false, strPath is the drive root passed by disk analysis and
			/// goes into FullPath as is. A cancelled dialog loads nothing and logs nothing.
			/// </summary>
			private void AnalyseCalibrationFile(bool bShowOpenDialog, string strPath)
			{
				bool bFileSelected = false;
				CalibrationFile calFile;

				calFile = new CalibrationFile();

				// Select File
				if(bShowOpenDialog)
				{
					// Show Open Dialog box to lets user select file to Load
					if(calFile.SelectCalFileOpen())
					{
						bFileSelected = true;
					}
				}
				else
				{
					// do not show open dialog, but use passed path
					calFile.FullPath = strPath;					
					bFileSelected = true;
				}
				
				// If File selected, open and read into Cal structure,
				if(bFileSelected)
				{
					// Load file into File Cal Structure
					if(calFile.LoadCalibrationFile())
					{
						DisplayCalibrationForm(calFile);
						WriteActionLog("Loaded Calibration file " + calFile.FullPath + " OK\n");
					}
					else
					{
						// Load failure and user cancellation are reported through the same log
						// entry and warning.
						WriteActionLog("Failed to open/load saved Calibration file or User cancelled\n");
						MessageBox.Show("Failed to open/load saved Calibration file or User cancelled",
							"Open ED3 Calibration File Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}				
			}
			private void btnAnalyseSetupFile_Click(object sender, System.EventArgs e)
			{
				AnalyseSetupFile(true, "");
			}

			/// <summary>
			/// Follows the same select-then-load pattern as the calibration analysis, with its own
			/// file type and viewer.
			/// </summary>
			private void AnalyseSetupFile(bool bShowOpenDialog, string strPath)
			{
				bool bFileSelected = false;
				SetupFile setupFile;

				setupFile = new SetupFile();

				// Select File
				if(bShowOpenDialog)
				{
					// Show Open Dialog box to lets user select file to Load
					if(setupFile.SelectSetupFileOpen())
					{
						bFileSelected = true;
					}
				}
				else
				{
					// do not show open dialog, but use passed path
					setupFile.FullPath = strPath;					
					bFileSelected = true;
				}
				
				// If File selected, open and read into Setup structure,
				if(bFileSelected)
				{
					// Load file into File Setup Structure
					if(setupFile.LoadSetupFile())
					{
						DisplaySetupForm(setupFile);
						WriteActionLog("Loaded Setup file " + setupFile.FullPath + " OK\n");
					}
					else
					{
						WriteActionLog("Failed to open/load saved Setup file or User cancelled\n");
						MessageBox.Show("Failed to open/load saved Setup file or User cancelled",
							"Open ED3 Setup File Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}

			private void btnAnalyseDataFile_Click(object sender, System.EventArgs e)
			{
				AnalyseDataFile(true, "");
			}

			/// <summary>
			/// A fresh DataFile is created on each call, so the viewer opened at completion shows
			/// only this load. The event handlers are attached even when no file was selected.
			/// </summary>
			private void AnalyseDataFile(bool bShowOpenDialog, string strPath)
			{
				bool bFileSelected = false;

				dataFile = new DataFile();

				// Select File
				if(bShowOpenDialog)
				{
					// Show Open Dialog box to lets user select file to Load
					if(dataFile.SelectDataFileOpen())
					{
						bFileSelected = true;
					}
					else
					{
						bFileSelected = false;

						WriteActionLog("Failed to open/load saved Data file as User cancelled\n");
						MessageBox.Show("Failed to open/load saved Data file as User cancelled",
							"Open ED3 Data File Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);	
					}
				}
				else
				{
					// do not show open dialog, but use passed path
					dataFile.FullPath = strPath;	

					// Now load data
					bFileSelected = true;
				}

				// Set up callback handler for this class
				// These delgates are used to allow this UI to update during the thread activity.
				dataFile.eventActionMsg += new DataFileEventHandler(dataFile_eventActionMsg);
				// Both handlers are attached before the load starts and are removed in
				// DataFileAnalysisComplete.
				dataFile.eventFileCreated += new DataFileEventHandler(dataFile_eventFileComplete);
				
				// If File selected...
				//
				if(bFileSelected)
				{
					dataFile.StoreData = true;
					// Blocks in the message-pumping loop until the worker thread finishes.
					LoadFileData();
				}
				else
				{
					// Issue info message only
					WriteActionLog("Failed to open/load saved Data file\n");
				}

			}

			/// <summary>
			/// Load saved file and store contents in structures
			/// </summary>
			private void LoadFileData()
			{
				// Run thread in background as this can take a very long time
				Thread myThread = new Thread(new ThreadStart(dataFile.LoadDataFile));
				myThread.Start();

				// The analysis buttons are off until the load ends: a second analysis would replace
				// dataFile while this one is still loading it.
				btnAnalyseDisk.Enabled = false;
				btnAnalyseDataFile.Enabled = false;
				// While  this thread is running just wait and do nothing
				while (myThread.IsAlive)
				{
					// The UI thread is not blocked on Join: DoEvents lets the worker's Invoke
					// calls run on the UI thread. A blocking wait would stall those Invoke calls
					// and the worker with them. At 25 ms per pass this polls about 40 times a
					// second.
					Thread.Sleep(25);
					Application.DoEvents();
				}
				// Only these two buttons are disabled during the load, so the calibration, setup
				// and View Disk buttons stay usable.
				btnAnalyseDisk.Enabled = true;
				btnAnalyseDataFile.Enabled = true;
			}

			private void dataFile_eventFileComplete(Object obj, System.EventArgs e)
			{
				// The eventFileCreated sender carries a boxed bool success flag, and the cast
				// fails for any other type.
				bool bSuccess = (bool)obj;

				if (this.InvokeRequired)
				{
					// On Different Thread - use invoke to update UI
					UpdateUiCompleteDelegate uucd = new UpdateUiCompleteDelegate(this.DataFileAnalysisComplete);
					object[] args  = {bSuccess};
					// Invoke holds the worker thread until the UI thread runs the handler, which
					// happens inside the DoEvents loop of LoadFileData.
					this.Invoke(uucd,args); 
				}
				else
				{
					// On Same Thread - no need to invoke
					DataFileAnalysisComplete(bSuccess);
				}
			}

			/// <summary>
			/// Both outcomes open the data viewer, and only the log text differs.
			/// </summary>
			private void DataFileAnalysisComplete(bool bSuccess)
			{
				if(bSuccess)
				{
					WriteActionLog("Data file analysis complete...SUCCESS " + "\n");
					DisplayDataForm(dataFile);
				}
				else
				{
					WriteActionLog("Data file analysis complete...FAILED " + "\n");
					DisplayDataForm(dataFile);
				}

				// A new delegate with the same target and method is equal to the subscribed one,
				// so this removes the handler attached in AnalyseDataFile.
				dataFile.eventFileCreated -= new DataFileEventHandler(dataFile_eventFileComplete);
				dataFile.eventActionMsg -= new DataFileEventHandler(dataFile_eventActionMsg);
			}

			private void dataFile_eventActionMsg(Object obj, System.EventArgs e)
			{
				if (this.InvokeRequired)
				{
					// On Different Thread - use invoke to update UI
					UpdateUiDelegate uud = new UpdateUiDelegate(this.ActionMsg);
					// The action-message sender is the message string itself.
					object[] args  = { (string) obj };
					this.Invoke(uud,args); 
				}
				else
				{
					// On Same Thread - no need to invoke
					ActionMsg((string)obj);
				}
			}

			private void ActionMsg(string strMsg)
			{
				WriteActionLog(strMsg + "\n");
			}


			/// <summary>
			/// Retrieves the Drive letter from the combobox
			/// </summary>
			/// <returns></returns>
			private string GetDriveLetter()
			{
				// Stays "Error" unless the selected item is a DriveInfo, which excludes both the
				// placeholder and no selection.
				string driveName = "Error";

				if (cbRemovableDrives.SelectedItem is DriveInfo)
				{
					DriveInfo driveInfo = (DriveInfo)cbRemovableDrives.SelectedItem;
					driveName = driveInfo.DriveLetter;
				}

				return driveName;

			}

			/// <summary>
			/// Writes a string message to the Action Log Window
			/// </summary>
			/// <param name="strMsg"></param>
			private void WriteActionLog(string strMsg)
			{
				try
				{
					// Keeps the log bounded. For example, at 512100 characters the first 256000
					// are removed, leaving 256100 characters before the new entry is appended.
					if(rtbLog.TextLength > 512000)
					{
						// ReadOnly is lifted only around the trim. The selection is replaced with
						// nothing rather than cut, so the clipboard is left alone.
						rtbLog.ReadOnly = false;
						// Move text to trim it and make it smaller
						rtbLog.Select (0, 256000);
						rtbLog.SelectedText = "";
						rtbLog.ReadOnly = true;
					}

					nCounter ++;
					rtbLog.Focus();
					// AppendText leaves the caret at the end, so ScrollToCaret brings the newest
					// entry into view.
					rtbLog.AppendText(nCounter.ToString() + ": " +  strMsg );
				
					rtbLog.ScrollToCaret();
				}
				catch(Exception ex)
				{
					// Log write failures are shown to the user instead of being passed up to the
					// caller.
					MessageBox.Show("Rich Text Box Write Exception( Action Window): \r\n" + ex.Message);
				}
			}

			private void btnAnalyseDisk_Click(object sender, System.EventArgs e)
			{
				// No drive check is made here. With no drive selected, rootDir becomes "Error\", a
				// relative path, so the existence checks look under the working directory.
				string rootDir = GetDriveLetter() + @"\";		// Root Directory

				WriteActionLog("Analysing Disk " + rootDir + "\n");

				// Analyse Setup File
				WriteActionLog("Checking for Setup File...");
				// The "Checking" messages have no newline, so the result shares their line, for
				// example "3: Checking for Setup File...4: Setup File found, analysing..".
				if(System.IO.File.Exists(rootDir  + "SETUP.TXT"))
				{
					WriteActionLog("Setup File found, analysing..\n");
					AnalyseSetupFile(false, rootDir);
				}
				else
				{
					WriteActionLog("Setup File not found\n");
				}

				// Analyse Calibration File
				WriteActionLog("Checking for Calibration File...");
				if(System.IO.File.Exists(rootDir  + "CAL.TXT"))
				{
					WriteActionLog("Calibration File found, analysing..\n");
					AnalyseCalibrationFile(false, rootDir);
				}
				else
				{
					WriteActionLog("Calibration File not found\n");
				}

				// Analyse Data File
				WriteActionLog("Checking for Data File...");
				// Lets the log entries written so far repaint before the data load begins.
				Application.DoEvents();				// Message Pump

				if(System.IO.File.Exists(rootDir  + "DATA.TXT"))
				{
					WriteActionLog("Data File found, analysing..\n");
					// Returns only after the worker thread has ended. The completion entry arrives
					// through Invoke during that wait, so it is logged before "End of Disk
					// Analysis".
					AnalyseDataFile(false, rootDir);
				}
				else
				{
					WriteActionLog("Data File not found\n");
				}

				WriteActionLog("End of Disk Analysis\n\n");
			}

			private void btnClearActionList_Click(object sender, System.EventArgs e)
			{
				rtbLog.Clear();
				// Numbering restarts at 1 for the next entry.
				nCounter = 0;
			}

			/// <summary>
			/// A viewer is built first so its Tag can be compared with the Tags of open children.
			/// On a match the existing window is activated and the new viewer is never shown.
			/// </summary>
			private void DisplayDataForm(DataFile dataFile)
			{
				WriteActionLog("Opening Data Window for file " + dataFile.FullPath + ".....Please Wait\n");

				bool bAlreadyOpen = false;

				// Create form from set data structures
				FormViewDataFile formViewDataFile = new FormViewDataFile(dataFile);
				
				// Search Open Forms from this familly
				foreach(Form form in MdiChildren)
				{
					if(form.Tag.ToString() == formViewDataFile.Tag.ToString())
					{
						bAlreadyOpen = true;
						form.Activate();
						WriteActionLog("Data Window already open" + "\n");
						break;
					}
				}

				if(!bAlreadyOpen)
				{
					// Check number of open windows doesnt exceed limit
					if(MdiChildren.Length < maxMdiWindows)
					{
						// OK to proceed
						formViewDataFile.MdiParent = this;
						formViewDataFile.Show();
					}
					else
					{
						// max of open windows exceeded limit, so warn user
						WriteActionLog("Display Data Form: Max number of windows already open" + "\n");
											
						MessageBox.Show("Maximum number of " + maxMdiWindows.ToString() + " windows already open",
							"Window Limit", MessageBoxButtons.OK, MessageBoxIcon.Information);	
					}
				}
			}

		
			/// <summary>
			/// Uses the same Tag match and window limit as DisplayDataForm, but for calibration
			/// viewers.
			/// </summary>
			private void DisplayCalibrationForm(CalibrationFile calFile)
			{
				WriteActionLog("Opening Calibration Window for file " + calFile.FullPath + "\n");

				bool bAlreadyOpen = false;

				// Create form from set data structures
				FormViewCalFile formViewCalFile = new FormViewCalFile(calFile);
				
				// Search Open Forms from this familly
				foreach(Form form in MdiChildren)
				{
					if(form.Tag.ToString() == formViewCalFile.Tag.ToString())
					{
						bAlreadyOpen = true;
						form.Activate();
						WriteActionLog("Calibration Window already open" + "\n");
						break;
					}
				}

				if(!bAlreadyOpen)
				{
					// Check number of open windows doesnt exceed limit
					if(MdiChildren.Length < maxMdiWindows)
					{
						// OK to proceed
						formViewCalFile.MdiParent = this;
						formViewCalFile.Show();
					}
					else
					{
						// max of open windows exceeded limit, so warn user
						WriteActionLog("Display Calibration Form: Max number of windows already open" + "\n");
											
						MessageBox.Show("Maximum number of " + maxMdiWindows.ToString() + " windows already open",
							"Window Limit", MessageBoxButtons.OK, MessageBoxIcon.Information);	
					}
				}
			}

			/// <summary>
			/// Uses the same Tag match and window limit as DisplayDataForm, but for setup viewers.
			/// </summary>
			private void DisplaySetupForm(SetupFile setupFile)
			{
				WriteActionLog("Opening Setup Window for file " + setupFile.FullPath +  "\n");

				bool bAlreadyOpen = false;

				// Create form from set data structures
				FormViewSetupFile formViewSetupFile = new FormViewSetupFile(setupFile);
				
				// Search Open Forms from this familly
				foreach(Form form in MdiChildren)
				{
					if(form.Tag.ToString() == formViewSetupFile.Tag.ToString())
					{
						bAlreadyOpen = true;
						form.Activate();
						WriteActionLog("Setup Window already open" + "\n");
						break;
					}
				}

				if(!bAlreadyOpen)
				{
					// Check number of open windows doesnt exceed limit
					if(MdiChildren.Length < maxMdiWindows)
					{
						// OK to proceed
						formViewSetupFile.MdiParent = this;
						formViewSetupFile.Show();
					}
					else
					{
						// max of open windows exceeded limit, so warn user
						WriteActionLog("Display Setup Form: Max number of windows already open" + "\n");
											
						MessageBox.Show("Maximum number of " + maxMdiWindows.ToString() + " windows already open",
							"Window Limit", MessageBoxButtons.OK, MessageBoxIcon.Information);	
					}
				}
			}

			private void miExit_Click(object sender, System.EventArgs e)
			{
				// Raises Closing, which cancels the close and hides the form.
				this.Close();
			}

			private void miAbout_Click(object sender, System.EventArgs e)
			{
				// Get the help file from the root of this installation (just in case user has moved .exe)
				HelpForm frmHelp = new HelpForm(AppDomain.CurrentDomain.BaseDirectory, 
					Assembly.GetExecutingAssembly().GetName().Name + ".exe", "");
				// Shown modally, so the main window waits until the help form closes. It is given
				// the application base directory and the executing assembly's name plus ".exe".
				frmHelp.ShowDialog();
			}

		#endregion
	}
}
