using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaVo.Ed2_RealTimeDataController
{
	/// <summary>
	/// Progress box shown while the controller connects to the ED3. It is made once and reused:
	/// its button and AutoCloseWithTimer only hide it, and hiding it ends the connect sequence
	/// (the controller watches VisibleChanged).
	/// </summary>
	public class EstablishCommsForm : System.Windows.Forms.Form
	{
		private Label lblTop;
		private Label lblMiddle;
		private ProgressBar pbProgress;
		private Button btnClose;
		private Timer timerAutoClose;

		public EstablishCommsForm()
		{
			lblTop = new Label();
			lblTop.Location = new Point(12, 12);
			lblTop.Size = new Size(336, 20);
			lblTop.Text = "Looking for ED3...";
			lblMiddle = new Label();
			lblMiddle.Location = new Point(12, 36);
			lblMiddle.Size = new Size(336, 36);
			pbProgress = new ProgressBar();
			pbProgress.Location = new Point(12, 76);
			pbProgress.Size = new Size(336, 16);
			pbProgress.Maximum = 20;
			btnClose = new Button();
			btnClose.Location = new Point(273, 102);
			btnClose.Size = new Size(75, 26);
			btnClose.Text = "Cancel";
			btnClose.Click += new EventHandler(btnClose_Click);
			timerAutoClose = new Timer();
			timerAutoClose.Interval = 1500;
			timerAutoClose.Tick += new EventHandler(timerAutoClose_Tick);

			ClientSize = new Size(360, 140);
			Controls.AddRange(new Control[] { lblTop, lblMiddle, pbProgress, btnClose });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			Text = "ED3 Connect";
		}

		public string MiddleLabel
		{
			set { lblMiddle.Text = value; }
		}

		public Label TopLabel
		{
			get { return lblTop; }
		}

		public string ButtonLabel
		{
			set { btnClose.Text = value; }
		}

		public void ShowProgressValue()
		{
			pbProgress.Value = 0;
			pbProgress.Visible = true;
		}

		public void HideProgressValue()
		{
			pbProgress.Visible = false;
		}

		// The retries have no limit, so the bar wraps round.
		public void IncrementProgressValue()
		{
			pbProgress.Value = (pbProgress.Value + 1) % (pbProgress.Maximum + 1);
		}

		public void AutoCloseWithTimer()
		{
			timerAutoClose.Start();
		}

		private void timerAutoClose_Tick(object sender, EventArgs e)
		{
			timerAutoClose.Stop();
			Hide();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			timerAutoClose.Stop();
			Hide();
		}

		// The form is reused, so a close by the user only hides it.
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
