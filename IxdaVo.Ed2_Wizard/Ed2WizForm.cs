/*
 * Hosts the wizard frame control, which fills the window, and passes its UploadTmReference
 * through. A startup timer ticks once after the form starts running and checks authentication; if
 * the check fails, the form closes. The bChildCancel flag marks closes made by code, either a
 * Close event from the frame or a failed authentication check, so Form_Closing skips its
 * confirmation prompt for them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace IxdaVo.Ed2_Wizard
{
	/// <summary>
	/// Summary description for ED2Wizard.
	/// </summary>
	public class Ed2WizForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private Ed2WizFrameCtrl ed2WizFrameCtrl1;
		private System.Windows.Forms.Timer timeStartup;
		/// <summary>
		/// Once set, this flag is never reset, so every later close of this form skips the prompt.
		/// </summary>
		private bool bChildCancel;

		public Ed2WizForm(bool bShowBluetoothOptions)
		{
			InitializeComponent();

			// This lets the wizard frame close its host form.
			this.ed2WizFrameCtrl1.eventWizFrameCancel += new IxdaVo.Ed2_Wizard.WizFrameCtrlEventHandler(this.wizFrame_Cancel);
			ed2WizFrameCtrl1.RealTime = true;
			ed2WizFrameCtrl1.ShowBluetooth = bShowBluetoothOptions;
		}

		/// <summary>
		/// code to handle cancel from the free-floating windows
		/// </summary>
		private void wizFrame_Cancel(IxdaVo.Ed2_Wizard.WizardEvent wizEvent, System.EventArgs e)
		{
			// Other WizardEvent values are ignored, so only Close shuts the form.
			if (wizEvent == IxdaVo.Ed2_Wizard.WizardEvent.Close)
			{
				bChildCancel = true;
				this.Close();
			}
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


        public int UploadTmReference
        {
            get
            {
                return this.ed2WizFrameCtrl1.UploadTmReference;
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ed2WizForm));
            this.ed2WizFrameCtrl1 = new IxdaVo.Ed2_Wizard.Ed2WizFrameCtrl();
            this.timeStartup = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // ed2WizFrameCtrl1
            // 
            this.ed2WizFrameCtrl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.ed2WizFrameCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ed2WizFrameCtrl1.Location = new System.Drawing.Point(0, 0);
            this.ed2WizFrameCtrl1.Name = "ed2WizFrameCtrl1";
            this.ed2WizFrameCtrl1.Size = new System.Drawing.Size(832, 546);
            this.ed2WizFrameCtrl1.TabIndex = 0;
            // 
            // timeStartup
            // 
            this.timeStartup.Enabled = true;
            this.timeStartup.Tick += new System.EventHandler(this.timeStartup_Tick);
            // 
            // Ed2WizForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(832, 546);
            this.Controls.Add(this.ed2WizFrameCtrl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 272);
            this.Name = "Ed2WizForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Tag = "Ed2InitWizard";
            this.Text = "ED3 Data & Configuration Wizard";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.ResumeLayout(false);

		}
		#endregion

		private void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A close made by the user is confirmed first; answering No cancels it and keeps the
			// wizard open.
			if (!bChildCancel)
			{
				if (MessageBox.Show("Closing this window, will close the ED3 Data &Configuration Wizard\n\nDo you want to continue ?","ED3 Wizard",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No)
					e.Cancel = true;
			}
		}

        /// <summary>
        /// Authenticate user
        /// </summary>
        private void AuthenticateUser()
        {
            bool bCheckAuthenticated = IxdaVo.Ed2_Utilities.Security.CheckAuthenticated();
            if (bCheckAuthenticated)
                return;
            // Close form
            bChildCancel = true;
            this.Close();
        }

        private void timeStartup_Tick(object sender, System.EventArgs e)
        {
            // Stopping the timer first makes the check run only once, on the UI thread, after the
            // form is running.
            this.timeStartup.Stop();
            this.AuthenticateUser();
        }

	}
}
