/*
 * Runs the toolkit's main window, which opens a set of child tool windows. A one-shot startup
 * timer does the real setup after the window appears: it reads the removable drive list, creates
 * one instance of each child form, passes the drive list to the data-file and disk-analysis forms,
 * and then checks authentication. Each button and its matching menu item call one shared
 * Open/Start method. That method shows the existing child instance and brings it to the front, so
 * the child fields stay null until the first timer tick. Closing asks the operator to confirm,
 * unless a failed authentication has set the bypass flag.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using System.Reflection;



using IxdaVo.Ed2_Utilities;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Summary description for FormMain.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.Button btnGenCalFile;
		private System.Windows.Forms.Button btnGenSetupFile;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem miGenCalFile;
		private System.Windows.Forms.MenuItem miGenSetupFile;
		private System.Windows.Forms.MenuItem miGenDataRecordsFile;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnIRCommsManager;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem miIRCommsManager;
		private FormGenCalFile formCalSetup;
		private FormGenSetupFile formSetupSetup;
		private FormGenDataFile formDataSetup;
		private FormDataRecordsFile formDataRecordsSetup;
		private FormIRCommsManager formIRManager;
		private FormAnalyseED2Disk formAnalyseEd2Disk;
		private System.Windows.Forms.Button btnGenDataRecordsFile;
		private System.Windows.Forms.Button btnGenDataDisc;
		private System.Windows.Forms.MenuItem miGenerateED2Disc;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Button btnAnalyseFiles;
		private System.Windows.Forms.Timer timerStartUp;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Starts as an empty list from the constructor and is replaced by the drive utility's
		/// result on the first timer tick.
		/// </summary>
		private System.Collections.ArrayList alDrives;
		private System.Windows.Forms.MenuItem miAnalyseDisk;
		private System.Windows.Forms.MenuItem menuItem6;

		/// <summary>
		/// Set true only by AuthenticateUser, just before it closes the form, so FormMain_Closing
		/// skips the Yes/No prompt.
		/// </summary>
		bool bBypassCloseMsg;

		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Keeps alDrives non-null from construction until GetDriveList replaces it.
			alDrives = new ArrayList();
			//::: Setup Status Bar

			statusBar1.Text = "Initialising....";

			//::: Setup Private Request Flag
			bBypassCloseMsg = false;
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.btnGenCalFile = new System.Windows.Forms.Button();
			this.btnGenSetupFile = new System.Windows.Forms.Button();
			this.btnGenDataRecordsFile = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.btnGenDataDisc = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miGenCalFile = new System.Windows.Forms.MenuItem();
			this.miGenSetupFile = new System.Windows.Forms.MenuItem();
			this.miGenDataRecordsFile = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miGenerateED2Disc = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miIRCommsManager = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnIRCommsManager = new System.Windows.Forms.Button();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.btnAnalyseFiles = new System.Windows.Forms.Button();
			this.timerStartUp = new System.Windows.Forms.Timer(this.components);
			this.miAnalyseDisk = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.groupBox1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnGenCalFile
			// 
			this.btnGenCalFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGenCalFile.Location = new System.Drawing.Point(16, 24);
			this.btnGenCalFile.Name = "btnGenCalFile";
			this.btnGenCalFile.Size = new System.Drawing.Size(152, 23);
			this.btnGenCalFile.TabIndex = 0;
			this.btnGenCalFile.Text = "Generate Calibration File";
			this.btnGenCalFile.Click += new System.EventHandler(this.btnGenCalFile_Click);
			// 
			// btnGenSetupFile
			// 
			this.btnGenSetupFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGenSetupFile.Location = new System.Drawing.Point(16, 56);
			this.btnGenSetupFile.Name = "btnGenSetupFile";
			this.btnGenSetupFile.Size = new System.Drawing.Size(152, 23);
			this.btnGenSetupFile.TabIndex = 1;
			this.btnGenSetupFile.Text = "Generate Setup File";
			this.btnGenSetupFile.Click += new System.EventHandler(this.btnGenSetupFile_Click);
			// 
			// btnGenDataRecordsFile
			// 
			this.btnGenDataRecordsFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGenDataRecordsFile.Location = new System.Drawing.Point(16, 24);
			this.btnGenDataRecordsFile.Name = "btnGenDataRecordsFile";
			this.btnGenDataRecordsFile.Size = new System.Drawing.Size(152, 23);
			this.btnGenDataRecordsFile.TabIndex = 2;
			this.btnGenDataRecordsFile.Text = "Generate DataRecords File";
			this.btnGenDataRecordsFile.Click += new System.EventHandler(this.btnGenDataRecordsFile_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.groupBox4);
			this.groupBox1.Controls.Add(this.groupBox3);
			this.groupBox1.Location = new System.Drawing.Point(16, 14);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(216, 242);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Generate Files";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.btnGenDataDisc);
			this.groupBox4.Controls.Add(this.btnGenCalFile);
			this.groupBox4.Controls.Add(this.btnGenSetupFile);
			this.groupBox4.Location = new System.Drawing.Point(16, 24);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(184, 123);
			this.groupBox4.TabIndex = 7;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Setup";
			// 
			// btnGenDataDisc
			// 
			this.btnGenDataDisc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGenDataDisc.Location = new System.Drawing.Point(16, 88);
			this.btnGenDataDisc.Name = "btnGenDataDisc";
			this.btnGenDataDisc.Size = new System.Drawing.Size(152, 23);
			this.btnGenDataDisc.TabIndex = 2;
			this.btnGenDataDisc.Text = "Generate Data File";
			this.btnGenDataDisc.Click += new System.EventHandler(this.btnGenDataDisc_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.btnGenDataRecordsFile);
			this.groupBox3.Location = new System.Drawing.Point(16, 160);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(184, 64);
			this.groupBox3.TabIndex = 6;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Simulation";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuItem1,
            this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.miExit});
			this.menuFile.Text = "File";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 1;
			this.miExit.Text = "Exit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miGenCalFile,
            this.miGenSetupFile,
            this.miGenDataRecordsFile,
            this.menuItem3,
            this.miGenerateED2Disc,
            this.menuItem5,
            this.miAnalyseDisk,
            this.menuItem6,
            this.miIRCommsManager});
			this.menuItem1.Text = "Tools";
			// 
			// miGenCalFile
			// 
			this.miGenCalFile.Index = 0;
			this.miGenCalFile.Text = "Generate Cal File";
			this.miGenCalFile.Click += new System.EventHandler(this.miGenCalFile_Click);
			// 
			// miGenSetupFile
			// 
			this.miGenSetupFile.Index = 1;
			this.miGenSetupFile.Text = "Generate Setup File";
			this.miGenSetupFile.Click += new System.EventHandler(this.miGenSetupFile_Click);
			// 
			// miGenDataRecordsFile
			// 
			this.miGenDataRecordsFile.Index = 2;
			this.miGenDataRecordsFile.Text = "Generate ED3 Data Records";
			this.miGenDataRecordsFile.Click += new System.EventHandler(this.miGenDataRecordsFile_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			// 
			// miGenerateED2Disc
			// 
			this.miGenerateED2Disc.Index = 4;
			this.miGenerateED2Disc.Text = "Generate Data File";
			this.miGenerateED2Disc.Click += new System.EventHandler(this.miGenerateED2Disc_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			this.menuItem5.Text = "-";
			// 
			// miIRCommsManager
			// 
			this.miIRCommsManager.Enabled = false;
			this.miIRCommsManager.Index = 8;
			this.miIRCommsManager.Text = "IR Comms Manager";
			this.miIRCommsManager.Click += new System.EventHandler(this.miIRCommsManager_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miAbout});
			this.menuHelp.Text = "Help";
			// 
			// miAbout
			// 
			this.miAbout.Index = 0;
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 411);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(248, 22);
			this.statusBar1.TabIndex = 4;
			this.statusBar1.Text = "Ready";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnIRCommsManager);
			this.groupBox2.Location = new System.Drawing.Point(16, 336);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(216, 64);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "IR ";
			// 
			// btnIRCommsManager
			// 
			this.btnIRCommsManager.Enabled = false;
			this.btnIRCommsManager.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnIRCommsManager.Location = new System.Drawing.Point(32, 24);
			this.btnIRCommsManager.Name = "btnIRCommsManager";
			this.btnIRCommsManager.Size = new System.Drawing.Size(152, 23);
			this.btnIRCommsManager.TabIndex = 1;
			this.btnIRCommsManager.Text = "IR Comms Manager ";
			this.btnIRCommsManager.Click += new System.EventHandler(this.btnIRCommsManager_Click);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.btnAnalyseFiles);
			this.groupBox5.Location = new System.Drawing.Point(16, 264);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(216, 64);
			this.groupBox5.TabIndex = 6;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Analysis";
			// 
			// btnAnalyseFiles
			// 
			this.btnAnalyseFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAnalyseFiles.Location = new System.Drawing.Point(32, 24);
			this.btnAnalyseFiles.Name = "btnAnalyseFiles";
			this.btnAnalyseFiles.Size = new System.Drawing.Size(152, 23);
			this.btnAnalyseFiles.TabIndex = 1;
			this.btnAnalyseFiles.Text = "Analyse ED3 Disk";
			this.btnAnalyseFiles.Click += new System.EventHandler(this.btnAnalyseFiles_Click);
			// 
			// timerStartUp
			// 
			this.timerStartUp.Enabled = true;
			this.timerStartUp.Interval = 200;
			this.timerStartUp.Tick += new System.EventHandler(this.timerStartUp_Tick);
			// 
			// miAnalyseDisk
			// 
			this.miAnalyseDisk.Index = 6;
			this.miAnalyseDisk.Text = "Analyse ED3 Disk";
			this.miAnalyseDisk.Click += new System.EventHandler(this.miAnalyseDisk_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 7;
			this.menuItem6.Text = "-";
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 433);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ED3 Manufacturers Toolkit";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void miExit_Click(object sender, System.EventArgs e)
		{
			// Close raises the Closing event, so the exit confirmation in FormMain_Closing still
			// applies here.
			Close();
		}


		private void btnGenCalFile_Click(object sender, System.EventArgs e)
		{
			OpenGenCalFile();
		}

		private void miGenCalFile_Click(object sender, System.EventArgs e)
		{
			OpenGenCalFile();
		}
		private void OpenGenCalFile()
		{
			// Reuses the single instance built in timerStartUp_Tick; BringToFront raises it when
			// it is already open behind other windows.
			formCalSetup.Show();
			formCalSetup.BringToFront();
		}


		private void btnGenSetupFile_Click(object sender, System.EventArgs e)
		{
			OpenGenSetupFile();
		}

		private void miGenSetupFile_Click(object sender, System.EventArgs e)
		{
			OpenGenSetupFile();
		}
		private void OpenGenSetupFile()
		{
			formSetupSetup.Show();
			formSetupSetup.BringToFront();
		}



		private void btnGenDataRecordsFile_Click(object sender, System.EventArgs e)
		{
			OpenGenDataRecordsFile();
		}

		private void miGenDataRecordsFile_Click(object sender, System.EventArgs e)
		{
			OpenGenDataRecordsFile();
		}
		private void OpenGenDataRecordsFile()
		{
			formDataRecordsSetup.Show();
			formDataRecordsSetup.BringToFront();
		}

		private void btnGenDataDisc_Click(object sender, System.EventArgs e)
		{
			OpenED2FileCreator();
		}

		private void miGenerateED2Disc_Click(object sender, System.EventArgs e)
		{
			OpenED2FileCreator();
		}
		private void OpenED2FileCreator()
		{
			formDataSetup.Show();
			formDataSetup.BringToFront();
		}

		private void btnIRCommsManager_Click(object sender, System.EventArgs e)
		{
			StartIrCommsManager();
		}

		private void miIRCommsManager_Click(object sender, System.EventArgs e)
		{
			StartIrCommsManager();
		}
		private void StartIrCommsManager()
		{
			// FormIRCommsManager cancels its own close and hides instead, so this same instance
			// can be shown again after the user closes it.
			formIRManager.Show();
			formIRManager.BringToFront();
		}

		/// <summary>
		/// Sets e.Cancel only when the operator answers No; a Yes answer, or a set bypass flag,
		/// lets the window close.
		/// </summary>
		private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//::: Should Application Just close or ask
			if(!bBypassCloseMsg)
			{
				//::: Ask OperatorA
				DialogResult dr = MessageBox.Show("Closing this window, will close all other ED3 Manufacturers Toolkit windows which are open\r\n\r\nDo you want to Exit the ED3 Manufacturers Tool Kit",
					"Exit Warning",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);
				if(dr == DialogResult.No)
				{
					//::: cancel exit
					e.Cancel = true;
				}

			}

		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			// Builds the executable name from the running assembly's name plus ".exe" and passes
			// the application's base directory; ShowDialog blocks until the help form closes.
			HelpForm helpForm = new HelpForm(Thread.GetDomain().BaseDirectory, Assembly.GetExecutingAssembly().GetName().Name+".exe", "");
			helpForm.ShowDialog();
		}

		private void btnAnalyseFiles_Click(object sender, System.EventArgs e)
		{
			StartAnalyseDisk();
		}

		private void StartAnalyseDisk()
		{
			formAnalyseEd2Disk.Show();
			formAnalyseEd2Disk.BringToFront();
		}


		/// <summary>
		/// Returns at once when authenticated; otherwise it raises the bypass flag first, so the
		/// close below happens without asking the operator.
		/// </summary>
		private void AuthenticateUser()
		{
			if(IxdaVo.Ed2_Utilities.Security.CheckAuthenticated())
			{
				return;
			}
			bBypassCloseMsg = true;

			Close();
		}

		private void timerStartUp_Tick(object sender, System.EventArgs e)
		{
			// Stopped first so the 200 ms timer runs this setup only once.
			timerStartUp.Stop();
			//::: Get Drive List
			GetDriveList();

			//::: Initialise all the child windows
			formCalSetup = new FormGenCalFile();
			formSetupSetup = new FormGenSetupFile();
			formDataSetup = new FormGenDataFile();
			formDataRecordsSetup = new FormDataRecordsFile();
			formAnalyseEd2Disk = new FormAnalyseED2Disk();
			formIRManager = new FormIRCommsManager();
			//::: set available ED2 Drives
			formDataSetup.SetAvailableDrives(alDrives);
			formAnalyseEd2Disk.SetAvailableDrives(alDrives);

			statusBar1.Text = "Ready";

			// Runs last, after the status bar reads "Ready", so a failed check closes a fully
			// initialised window.
			AuthenticateUser();


		}
		private void GetDriveList()
		{
			// Replaces the constructor's empty list with the current removable drives.
			alDrives = DriveUtilities.GetRemovableDrives();
		}

		private void miAnalyseDisk_Click(object sender, System.EventArgs e)
		{
			StartAnalyseDisk();
		}




	}
}
