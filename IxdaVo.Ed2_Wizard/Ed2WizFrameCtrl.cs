using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaVo.Ed2_Wizard
{
	/// <summary>
	/// Hosts the wizard pages with Back, Next and Cancel. Each page fills itself on entry
	/// (RetrieveAndDisplay) and keeps the user on it while VerifyAndStoreData returns false.
	/// The order: drive select, quick analysis, then by the action chosen the setup page, the
	/// reset-dose page, the upload, or straight on, then the page that writes the card.
	/// </summary>
	public class Ed2WizFrameCtrl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Raised with WizardEvent.Close on Cancel, on "Cancel initialisation" and on Finish.
		/// </summary>
		public event WizFrameCtrlEventHandler eventWizFrameCancel;

		private InitWizardData					wizardData;
		private InitWizardDriveSelect			pageDriveSelect;
		private InitWizardQuickAnalysis			pageQuickAnalysis;
		private InitWizardInitialiseSetupFile	pageSetup;
		private InitWizardResetdose				pageResetdose;
		private InitWizardUploadData			pageUpload;
		private InitWizardCreateFiles			pageCreateFiles;
		private UserControl						currentPage;
		/// <summary>
		/// Pages left by Next, newest on top, for Back to return to.
		/// </summary>
		private Stack							stkPrevious;
		private System.Windows.Forms.Panel		panelPage;
		private System.Windows.Forms.Panel		panelButtons;
		private System.Windows.Forms.Button		btnBack;
		private System.Windows.Forms.Button		btnNext;
		private System.Windows.Forms.Button		btnCancel;

		public Ed2WizFrameCtrl()
		{
			InitializeComponent();
			wizardData = new InitWizardData();
			stkPrevious = new Stack();
			pageDriveSelect = new InitWizardDriveSelect(wizardData);
			pageQuickAnalysis = new InitWizardQuickAnalysis(wizardData);
			pageSetup = new InitWizardInitialiseSetupFile(wizardData);
			pageResetdose = new InitWizardResetdose(wizardData);
			pageUpload = new InitWizardUploadData(wizardData);
			pageCreateFiles = new InitWizardCreateFiles(wizardData);
		}

		public bool RealTime
		{
			set { pageQuickAnalysis.RealTime = value; }
		}

		public bool ShowBluetooth
		{
			set { pageSetup.ShowBluetoothOptions = value; }
		}

		/// <summary>
		/// The trial manager reference of the last trial uploaded, 0 when none was.
		/// </summary>
		public int UploadTmReference
		{
			get { return wizardData.LastUploadTmRef; }
		}

		private void InitializeComponent()
		{
			this.panelPage = new System.Windows.Forms.Panel();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPage
			// 
			this.panelPage.AutoScroll = true;
			this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelPage.Name = "panelPage";
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.btnBack);
			this.panelButtons.Controls.Add(this.btnNext);
			this.panelButtons.Controls.Add(this.btnCancel);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(832, 44);
			// 
			// btnBack
			// 
			this.btnBack.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnBack.Location = new System.Drawing.Point(552, 10);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(80, 24);
			this.btnBack.Text = "< Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnNext.Location = new System.Drawing.Point(640, 10);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(80, 24);
			this.btnNext.Text = "Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.Location = new System.Drawing.Point(736, 10);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Ed2WizFrameCtrl
			// 
			this.Controls.Add(this.panelPage);
			this.Controls.Add(this.panelButtons);
			this.Name = "Ed2WizFrameCtrl";
			this.Size = new System.Drawing.Size(832, 546);
			this.Load += new System.EventHandler(this.Ed2WizFrameCtrl_Load);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void Ed2WizFrameCtrl_Load(object sender, System.EventArgs e)
		{
			// The wizard always starts at drive select.
			ShowPage(pageDriveSelect);
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// A page that fails verification keeps the user on it.
			if (!VerifyPage(currentPage))
				return;
			UserControl nextPage = NextPage(currentPage);
			if (nextPage == null)
			{
				// A null next page ends the wizard. That happens at Finish on the upload or
				// create-files page, and after quick analysis chooses CancelInit.
				RaiseClose();
				return;
			}
			// Pushed only when moving forward. A page reached again by Back is pushed again on the
			// next Next.
			stkPrevious.Push(currentPage);
			ShowPage(nextPage);
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Back does not verify, so anything entered on the page being left is not stored. The
			// earlier page refills itself on entry.
			if (stkPrevious.Count > 0)
				ShowPage((UserControl)stkPrevious.Pop());
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			RaiseClose();
		}

		private void RaiseClose()
		{
			if (eventWizFrameCancel != null)
				eventWizFrameCancel(WizardEvent.Close, EventArgs.Empty);
		}

		/// <summary>
		/// The page after this one, or null where the wizard ends (Finish, Cancel initialisation).
		/// </summary>
		private UserControl NextPage(UserControl page)
		{
			if (page == pageDriveSelect)
				return pageQuickAnalysis;
			if (page == pageQuickAnalysis)
			{
				switch (wizardData.ActionRecommended)
				{
					case RecommendedAction.InitCard:
					case RecommendedAction.InitSetupAndCal:
					case RecommendedAction.Calibrate:
						return pageSetup;
					case RecommendedAction.Resetdose:
						return pageResetdose;
					case RecommendedAction.AnalyseCard:
						return pageUpload;
					case RecommendedAction.CancelInit:
						return null;
					// Any other action goes straight to the page that writes the card.
					default:
						return pageCreateFiles;
				}
			}
			if (page == pageSetup || page == pageResetdose)
				return pageCreateFiles;
			return null;
		}

		private void ShowPage(UserControl page)
		{
			panelPage.Controls.Clear();
			page.Location = new Point(0, 0);
			panelPage.Controls.Add(page);
			currentPage = page;
			// Upload and create files are the only pages whose next page is null, so Next reads
			// Finish there.
			bool bLastPage = (page == pageCreateFiles || page == pageUpload);
			btnNext.Text = bLastPage ? "Finish" : "Next >";
			// The create-files and upload pages do their work on entry, pumping messages while
			// they do: the buttons stay off until they have finished.
			panelButtons.Enabled = false;
			if (page == pageCreateFiles)
			{
				// The new data file takes the whole volume of the selected drive.
				wizardData.NewDataFileSize = wizardData.SelectedDrive.VolumeSize;
				// Calibration mode needs the PIN derived from the serial, which the setup page keeps.
				if (wizardData.ActionRecommended == RecommendedAction.Calibrate)
					wizardData.FileCalibration.PinCode = wizardData.FileCalibration.CalcEd2PinCode(wizardData.FileCalibration.SerialNo);
			}
			// The result is not checked; the page is shown whatever RetrieveAndDisplay returns.
			RetrievePage(page);
			panelButtons.Enabled = true;
			// Back is on only when there is a page to return to.
			btnBack.Enabled = (stkPrevious.Count > 0);
		}

		private bool RetrievePage(UserControl page)
		{
			if (page == pageDriveSelect) return pageDriveSelect.RetrieveAndDisplay();
			if (page == pageQuickAnalysis) return pageQuickAnalysis.RetrieveAndDisplay();
			if (page == pageSetup) return pageSetup.RetrieveAndDisplay();
			if (page == pageResetdose) return pageResetdose.RetrieveAndDisplay();
			if (page == pageUpload) return pageUpload.RetrieveAndDisplay();
			// Every page other than those above is the create-files page.
			return pageCreateFiles.RetrieveAndDisplay();
		}

		private bool VerifyPage(UserControl page)
		{
			if (page == pageDriveSelect) return pageDriveSelect.VerifyAndStoreData();
			if (page == pageQuickAnalysis) return pageQuickAnalysis.VerifyAndStoreData();
			if (page == pageSetup) return pageSetup.VerifyAndStoreData();
			if (page == pageResetdose) return pageResetdose.VerifyAndStoreData();
			if (page == pageUpload) return pageUpload.VerifyAndStoreData();
			return pageCreateFiles.VerifyAndStoreData();
		}
	}
}
