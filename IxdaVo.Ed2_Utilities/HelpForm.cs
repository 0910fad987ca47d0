/*
 * About dialog showing the program file name, its file version read from disk, the database folder
 * when one is given, and a Diagnostics check box that the caller sets and reads through
 * DiagnosticState.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IxdaVo.Ed2_Utilities
{
	/// <summary>
	/// The About box: the program file's name and version, the database folder when one is
	/// given, and the Diagnostics switch.
	/// </summary>
	public class HelpForm : Form
	{
		private Label lblProgram;
		private Label lblVersion;
		private Label lblDatabase;
		private CheckBox chkDiagnostics;
		private Button btnOK;

		public HelpForm(string strBaseDirectory, string strAssemblyFile, string strDatabaseDirectory)
		{
			InitializeComponent();

			string strFile = Path.Combine(strBaseDirectory, strAssemblyFile);
			lblProgram.Text = "Program: " + strAssemblyFile;
			// A missing program file shows "not found" in place of the version.
			lblVersion.Text = "Version: " + (File.Exists(strFile) ? FileVersionInfo.GetVersionInfo(strFile).FileVersion : "not found");
			// A null or empty folder hides the database line, though its text is set either way.
			lblDatabase.Visible = (strDatabaseDirectory != null) && (strDatabaseDirectory.Length > 0);
			lblDatabase.Text = "Database: " + strDatabaseDirectory;
		}

		public bool DiagnosticState
		{
			get { return chkDiagnostics.Checked; }
			set { chkDiagnostics.Checked = value; }
		}

		private void InitializeComponent()
		{
			lblProgram = new Label();
			lblVersion = new Label();
			lblDatabase = new Label();
			chkDiagnostics = new CheckBox();
			btnOK = new Button();
			SuspendLayout();
			lblProgram.Location = new Point(12, 12);
			lblProgram.Size = new Size(400, 20);
			lblVersion.Location = new Point(12, 36);
			lblVersion.Size = new Size(400, 20);
			lblDatabase.Location = new Point(12, 60);
			lblDatabase.Size = new Size(400, 36);
			chkDiagnostics.Location = new Point(12, 100);
			chkDiagnostics.Size = new Size(200, 24);
			chkDiagnostics.Text = "Diagnostics";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(337, 130);
			btnOK.Size = new Size(75, 26);
			btnOK.Text = "OK";
			AcceptButton = btnOK;
			ClientSize = new Size(424, 168);
			Controls.AddRange(new Control[] { lblProgram, lblVersion, lblDatabase, chkDiagnostics, btnOK });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "About";
			ResumeLayout(false);
		}
	}
}
