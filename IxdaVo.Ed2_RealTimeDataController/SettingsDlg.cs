/*
 * A modal dialog that edits two free-text combos, the port and the serial settings string. The
 * caller seeds the port list through the constructor, may preset either text through PortNo and
 * Settings, shows the dialog, and reads both properties back after OK.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaVo.Ed2_RealTimeDataController
{
	/// <summary>
	/// Manual serial settings: the port ("COMn", chosen from the list or typed, since a linked
	/// port need not be listed) and the settings string "baud,parity,databits,stopbits".
	/// </summary>
	public class SettingsDlg : System.Windows.Forms.Form
	{
		private ComboBox cbPortNo;
		private ComboBox cbSettings;

		public SettingsDlg(ArrayList alPortNumbers)
		{
			Label lblPort = new Label();
			lblPort.Location = new Point(12, 15);
			lblPort.Size = new Size(80, 20);
			lblPort.Text = "Port";
			cbPortNo = new ComboBox();
			cbPortNo.Name = "cbPortNo";
			// DropDown style lets the user type a port that is not in the list.
			cbPortNo.DropDownStyle = ComboBoxStyle.DropDown;
			cbPortNo.Location = new Point(100, 12);
			cbPortNo.Size = new Size(160, 21);
			// Each item shows in the list by its ToString, so the caller decides how ports appear.
			cbPortNo.Items.AddRange(alPortNumbers.ToArray());
			Label lblSettings = new Label();
			lblSettings.Location = new Point(12, 45);
			lblSettings.Size = new Size(80, 20);
			lblSettings.Text = "Settings";
			cbSettings = new ComboBox();
			cbSettings.Name = "cbSettings";
			cbSettings.DropDownStyle = ComboBoxStyle.DropDown;
			cbSettings.Location = new Point(100, 42);
			cbSettings.Size = new Size(160, 21);
			// These presets follow the baud,parity,databits,stopbits form. The field is still
			// editable, and nothing here checks what is typed.
			cbSettings.Items.AddRange(new object[] { "115200,n,8,1", "57600,n,8,1", "38400,n,8,1", "19200,n,8,1", "9600,n,8,1" });
			Button btnOK = new Button();
			// Giving the buttons DialogResult values makes them close a modal dialog with OK or
			// Cancel without click handlers.
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(104, 78);
			btnOK.Size = new Size(75, 26);
			btnOK.Text = "OK";
			Button btnCancel = new Button();
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(185, 78);
			btnCancel.Size = new Size(75, 26);
			btnCancel.Text = "Cancel";

			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(272, 116);
			Controls.AddRange(new Control[] { lblPort, cbPortNo, lblSettings, cbSettings, btnOK, btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Manual Com Settings";
		}

		/// <summary>
		/// Returns the combo's text rather than SelectedItem, so a typed port counts the same as
		/// one picked from the list.
		/// </summary>
		public string PortNo
		{
			get { return cbPortNo.Text; }
			set { cbPortNo.Text = value; }
		}

		public string Settings
		{
			get { return cbSettings.Text; }
			set { cbSettings.Text = value; }
		}
	}
}
