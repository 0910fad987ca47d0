using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// What the calibration, setup and data records generators share: their Open, Save, View File
	/// and Close buttons, a status line, and hiding on close, because FormMain makes each of them
	/// once and shows the same instance again.
	/// </summary>
	public class FormGenFileBase : Form
	{
		protected Label lblStatus;

		protected FormGenFileBase()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Closing += new System.ComponentModel.CancelEventHandler(FormGenFile_Closing);
		}

		protected Label AddLabel(string strText, int nX, int nY)
		{
			Label label = new Label();
			label.Text = strText;
			label.AutoSize = true;
			label.Location = new Point(nX, nY);
			Controls.Add(label);
			return label;
		}

		protected TextBox AddBox(string strName, int nX, int nY, int nWidth)
		{
			TextBox textBox = new TextBox();
			textBox.Name = strName;
			textBox.SetBounds(nX, nY, nWidth, 20);
			Controls.Add(textBox);
			return textBox;
		}

		protected Button AddButton(string strText, string strName, int nX, int nY, EventHandler handler)
		{
			Button button = new Button();
			button.Text = strText;
			button.Name = strName;
			button.SetBounds(nX, nY, 80, 24);
			button.Click += handler;
			Controls.Add(button);
			return button;
		}

		/// <summary>
		/// The row of buttons at nY with the status line under it, then the form's size. A form
		/// with no open handler gets no Open button.
		/// </summary>
		protected void AddButtons(int nY, int nWidth, EventHandler open, string strSave, EventHandler save, EventHandler view)
		{
			if (open != null)
			{
				AddButton("Open...", "btnOpen", 12, nY, open);
			}
			AddButton(strSave, "btnSave", 102, nY, save);
			AddButton("View File", "btnView", 192, nY, view);
			AddButton("Close", "btnClose", nWidth - 92, nY, new EventHandler(btnClose_Click));
			lblStatus = AddLabel("", 12, nY + 32);
			lblStatus.Name = "lblStatus";
			ClientSize = new Size(nWidth, nY + 56);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void FormGenFile_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			Hide();
		}
	}
}
