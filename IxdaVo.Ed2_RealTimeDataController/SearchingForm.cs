/*
 * A small fixed tool window with one centred label and no control box, so the user cannot close
 * it. StartPosition is Manual, so the caller sets its location and hides it when the port listing
 * ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaVo.Ed2_RealTimeDataController
{
	/// <summary>
	/// The plain box shown while the serial ports are listed.
	/// </summary>
	public class SearchingForm : System.Windows.Forms.Form
	{
		public SearchingForm()
		{
			Label lblSearching = new Label();
			lblSearching.Dock = DockStyle.Fill;
			lblSearching.TextAlign = ContentAlignment.MiddleCenter;
			lblSearching.Text = "Searching for available ports...";
			ClientSize = new Size(260, 60);
			Controls.Add(lblSearching);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Text = "Searching";
		}
	}
}
