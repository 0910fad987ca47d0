/*
 * Runs a wizard page where the user picks the removable drive that holds the ED3 data.
 * RetrieveAndDisplay scans drives through DriveUtilities on the first display only and fills the
 * combo box. It then reselects the drive already stored in the shared wizardData by matching
 * DriveLetter. VerifyAndStoreData writes the current choice back, and View Disk opens Explorer at
 * the chosen drive's root. The combo box holds either DriveInfo entries or one placeholder string,
 * and GetSelectedDrive hides that difference from the other methods.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using System.Diagnostics;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_Wizard
{
	public class InitWizardDriveSelect : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnRefreshDriveList;
		private System.Windows.Forms.ComboBox cbRemovableDrives;
		private System.Windows.Forms.Button btnViewDisk;
		/// <summary>
		/// Holds the result of the last scan; each refresh replaces the whole list, and
		/// ShowAvailableRemovableDrives copies it into the combo box.
		/// </summary>
		private ArrayList alDrives;
		/// <summary>
		/// Wizard state shared with other pages; this page reads SelectedDrive in
		/// RetrieveAndDisplay and writes it in VerifyAndStoreData.
		/// </summary>
		private InitWizardData wizardData;
		private Timer timerStartup;
        private Label lblPleaseWait;
		private System.ComponentModel.IContainer components;
        private GroupBox gbSelectDisk;

        private bool bFirstRun;

		public InitWizardDriveSelect(InitWizardData wizData)
		{
			InitializeComponent();
			alDrives = new ArrayList();
			wizardData = wizData;
            // Makes the first RetrieveAndDisplay call fill the drive list.
            bFirstRun = true;
		}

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

		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.label3 = new System.Windows.Forms.Label();
            this.gbSelectDisk = new System.Windows.Forms.GroupBox();
            this.btnRefreshDriveList = new System.Windows.Forms.Button();
            this.cbRemovableDrives = new System.Windows.Forms.ComboBox();
            this.btnViewDisk = new System.Windows.Forms.Button();
            this.timerStartup = new System.Windows.Forms.Timer(this.components);
            this.lblPleaseWait = new System.Windows.Forms.Label();
            this.gbSelectDisk.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label3.Location = new System.Drawing.Point(16, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(368, 24);
            this.label3.TabIndex = 2;
            this.label3.Text = "Please select the drive where the ED3 data is located and click Next";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbSelectDisk
            // 
            this.gbSelectDisk.Controls.Add(this.btnRefreshDriveList);
            this.gbSelectDisk.Controls.Add(this.cbRemovableDrives);
            this.gbSelectDisk.Controls.Add(this.btnViewDisk);
            this.gbSelectDisk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.gbSelectDisk.Location = new System.Drawing.Point(16, 96);
            this.gbSelectDisk.Name = "gbSelectDisk";
            this.gbSelectDisk.Size = new System.Drawing.Size(256, 88);
            this.gbSelectDisk.TabIndex = 77;
            this.gbSelectDisk.TabStop = false;
            this.gbSelectDisk.Text = "Select ED3 Drive Letter";
            // 
            // btnRefreshDriveList
            // 
            this.btnRefreshDriveList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRefreshDriveList.Location = new System.Drawing.Point(16, 52);
            this.btnRefreshDriveList.Name = "btnRefreshDriveList";
            this.btnRefreshDriveList.Size = new System.Drawing.Size(109, 24);
            this.btnRefreshDriveList.TabIndex = 1;
            this.btnRefreshDriveList.Text = "Refresh Drive List";
            this.btnRefreshDriveList.Click += new System.EventHandler(this.btnRefreshDriveList_Click);
            // 
            // cbRemovableDrives
            // 
            this.cbRemovableDrives.Location = new System.Drawing.Point(16, 21);
            this.cbRemovableDrives.Name = "cbRemovableDrives";
            this.cbRemovableDrives.Size = new System.Drawing.Size(224, 21);
            this.cbRemovableDrives.TabIndex = 0;
            // 
            // btnViewDisk
            // 
            this.btnViewDisk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnViewDisk.Location = new System.Drawing.Point(131, 52);
            this.btnViewDisk.Name = "btnViewDisk";
            this.btnViewDisk.Size = new System.Drawing.Size(109, 23);
            this.btnViewDisk.TabIndex = 2;
            this.btnViewDisk.Text = "View Disk";
            this.btnViewDisk.Click += new System.EventHandler(this.btnViewDisk_Click);
            // 
            // timerStartup
            // 
            this.timerStartup.Tick += new System.EventHandler(this.timerStartup_Tick);
            // 
            // lblPleaseWait
            // 
            this.lblPleaseWait.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPleaseWait.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblPleaseWait.Location = new System.Drawing.Point(32, 200);
            this.lblPleaseWait.Name = "lblPleaseWait";
            this.lblPleaseWait.Size = new System.Drawing.Size(296, 24);
            this.lblPleaseWait.TabIndex = 78;
            this.lblPleaseWait.Text = "Please wait while searching for removable drives...";
            this.lblPleaseWait.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // InitWizardDriveSelect
            // 
            this.Controls.Add(this.lblPleaseWait);
            this.Controls.Add(this.gbSelectDisk);
            this.Controls.Add(this.label3);
            this.Name = "InitWizardDriveSelect";
            this.Size = new System.Drawing.Size(408, 288);
            this.gbSelectDisk.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void btnViewDisk_Click(object sender, System.EventArgs e)
		{
			ViewDisk();
		}

        /// <summary>
        /// Returns false instead of showing an error when Explorer cannot be started.
        /// </summary>
        protected bool ViewDisk ()
        {
            bool result = true;
            string rootPath = "";

            try
            {
                // With the placeholder selected this reads DriveLetter from a default DriveInfo,
                // so Explorer is started with whatever that default holds.
                rootPath = GetSelectedDrive().DriveLetter;
                Process p = new Process();
                p.StartInfo.FileName = "explorer.exe";
                // Appending the platform separator makes the argument name the drive's root folder
                // rather than the bare drive letter.
                p.StartInfo.Arguments = rootPath + System.IO.Path.DirectorySeparatorChar;
                p.Start();
                // Dispose releases only this process object; the Explorer window it started stays
                // open.
                p.Dispose();
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns a default DriveInfo rather than null when nothing or the placeholder string is
        /// selected, so callers can read its members directly.
        /// </summary>
        private DriveInfo GetSelectedDrive ()
        {
            DriveInfo result;

            // The type test is false both for the placeholder string and for no selection, so both
            // cases fall through to the default DriveInfo.
            if (cbRemovableDrives.SelectedItem is DriveInfo)
            {
                result = (DriveInfo)cbRemovableDrives.SelectedItem;
            }
            else
            {
                result = new DriveInfo();
            }
            return result;
		}

        private void btnRefreshDriveList_Click(object sender, System.EventArgs e)
        {
            RefreshRemovableDriveList();
        }

        private void RefreshRemovableDriveList()
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                lblPleaseWait.Visible = true;
                gbSelectDisk.Enabled = false;
                // Lets the wait label and the disabled group repaint before the scan blocks the UI
                // thread.
                Application.DoEvents();

                // The scan must finish before ShowAvailableRemovableDrives runs, because that
                // method copies from alDrives.
                alDrives = DriveUtilities.GetRemovableDrives();
                ShowAvailableRemovableDrives();
            }
            catch ( Exception e )
            {
                // The message is shown before the finally block runs, so the page stays disabled
                // until the user closes the box.
                MessageBox.Show("RefreshRemovableDriveList Exception " + e.Message);
            }
            finally
            {
                // A failed scan leaves the page usable, so the user can refresh again.
                gbSelectDisk.Enabled = true;
                lblPleaseWait.Visible = false;
                Cursor = Cursors.Default;
            }
        }

        private void ShowAvailableRemovableDrives()
        {
            // The combo box is disabled while its items are cleared and re-added.
            cbRemovableDrives.Enabled = false;
            cbRemovableDrives.Items.Clear();

            
            foreach(DriveInfo d in alDrives)
            {
                cbRemovableDrives.Items.Add(d);
            }

            if (cbRemovableDrives.Items.Count == 0)
            {
                // The placeholder keeps the list non-empty so that setting SelectedIndex to 0
                // below is always valid.
                cbRemovableDrives.Items.Add("No Removable Disks Found");
            }

            cbRemovableDrives.SelectedIndex = 0;
            cbRemovableDrives.Enabled = true;
        }

        private void timerStartup_Tick(object sender, System.EventArgs e)
        {

        }

        public bool VerifyAndStoreData()
        {
            bool result = false;
            DriveInfo selectedDrive = GetSelectedDrive();

            // Only a drive with a positive VolumeSize is stored; otherwise wizardData is left
            // unchanged.
            if (selectedDrive.VolumeSize > 0)
            {
                // Only a passing check writes SelectedDrive, so a failed check leaves the value
                // stored earlier in place.
                wizardData.SelectedDrive = selectedDrive;
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public bool RetrieveAndDisplay()
        {
            bool result = false; //false if no existing selectd drive, true if existing selected drive

            try
            {
                if (bFirstRun)
                {
                    bFirstRun = false;
                    // The drive scan runs only on the first display of this page; later visits
                    // keep the current list, including any manual refresh.
                    RefreshRemovableDriveList();
                }
                // Matching by DriveLetter lets a drive stored earlier be found even when the list
                // now holds different DriveInfo objects.
                DriveInfo newSportdaq = wizardData.SelectedDrive;

                
                // see if previously selected drive is in the list
                if (cbRemovableDrives.Items[0] is DriveInfo)
                {
                    foreach (DriveInfo d in cbRemovableDrives.Items)
                    {
                        if (d.DriveLetter == newSportdaq.DriveLetter)
                        {
                            cbRemovableDrives.SelectedItem = d;
                            result = true; //set result to true since the drive is found
                            break;
                        }
                    }
                }

                // If the list is empty, Items[0] above throws and the empty catch returns false.
                if (!result && cbRemovableDrives.Items.Count > 0)
                {
                    // When only the placeholder is present, this selects the placeholder itself.
                    cbRemovableDrives.SelectedIndex = 0; //default to first if no drive found in list
                }
                
            }
            catch
            {
            }
            return result; //result true if existing drive found and selected
        }

    }
}
