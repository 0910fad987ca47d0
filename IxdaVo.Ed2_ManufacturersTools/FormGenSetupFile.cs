using System;
using System.Windows.Forms;

using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_Wizard;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Edits a setup file (SETUP.TXT) with the card wizard's setup page, then opens, saves and
	/// views it through SetupFile. The page keeps its values in an InitWizardData that holds this
	/// form's SetupFile, and a CalibrationFile for the serial number the page shows.
	/// </summary>
	public class FormGenSetupFile : FormGenFileBase
	{
		private SetupFile setupFile;
		private InitWizardData wizardData;
		private InitWizardInitialiseSetupFile setupPage;

		public FormGenSetupFile()
		{
			setupFile = new SetupFile();
			wizardData = new InitWizardData();
			wizardData.FileSetup = setupFile;
			wizardData.FileCalibration = new CalibrationFile();

			setupPage = new InitWizardInitialiseSetupFile(wizardData);
			setupPage.Name = "setupPage";
			setupPage.Location = new System.Drawing.Point(0, 0);
			Controls.Add(setupPage);
			AddButtons(setupPage.Height + 8, setupPage.Width, new EventHandler(btnOpen_Click), "Save...", new EventHandler(btnSave_Click), new EventHandler(btnView_Click));
			Name = "FormGenSetupFile";
			Text = "ED3 Setup File Generator";
			Shown += new EventHandler(FormGenSetupFile_Shown);
		}

		private void FormGenSetupFile_Shown(object sender, EventArgs e)
		{
			// The page reads its Bluetooth panel's visibility, so it is filled once the form shows.
			setupPage.ShowBluetoothOptions = true;
			setupPage.RetrieveAndDisplay();
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			if (setupFile.SelectSetupFileOpen())
			{
				if (setupFile.LoadSetupFile() && setupPage.RetrieveAndDisplay())
				{
					lblStatus.Text = "Loaded " + setupFile.FullPath;
				}
				else
				{
					MessageBox.Show("Failed to open/load saved Setup file", "Open ED3 Setup File Error",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// The page shows the validation errors itself and keeps the file unwritten.
			if (setupPage.VerifyAndStoreData() && setupFile.SelectSetupFileSave() && setupFile.CreateSetupFile())
			{
				lblStatus.Text = "Saved " + setupFile.FullPath;
			}
		}

		private void btnView_Click(object sender, EventArgs e)
		{
			if (!setupFile.ViewSetupFile(setupFile.FullPath.Length == 0))
			{
				MessageBox.Show("Error opening Setup file for viewing", "View Setup File Exception",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
