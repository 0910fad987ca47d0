// Stand-in for the sign-in service (not rebuilt here). CheckAuthenticated shows a supervisor
// login box and succeeds only for the password that the ED3_SUPERVISOR_PASSWORD setting holds;
// with no setting, or a wrong or empty password, it refuses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaVo.Ed2_Utilities
{
	public class Security
	{
		private static bool bLoggedIn;

		public static bool CheckAuthenticated()
		{
			string strPassword = Environment.GetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD");
			bool bAccepted = false;
			using (LoginForm login = new LoginForm())
			{
				if ((login.ShowDialog() == DialogResult.OK) && (strPassword != null) && (strPassword.Length > 0)
					&& (login.Password == strPassword))
				{
					bLoggedIn = true;
					bAccepted = true;
				}
			}
			return bAccepted;
		}

		/// <summary>
		/// True when a login succeeded earlier in this process.
		/// </summary>
		public static bool CheckCookie(bool bSupervisor)
		{
			return bLoggedIn;
		}

		private class LoginForm : Form
		{
			private TextBox txtPassword = new TextBox();

			public LoginForm()
			{
				Label lblPassword = new Label();
				Button btnOK = new Button();
				Button btnCancel = new Button();
				lblPassword.Text = "Supervisor password:";
				lblPassword.Location = new Point(12, 15);
				lblPassword.Size = new Size(130, 20);
				txtPassword.Name = "txtPassword";
				txtPassword.PasswordChar = '*';
				txtPassword.Location = new Point(145, 12);
				txtPassword.Size = new Size(150, 20);
				btnOK.Text = "OK";
				btnOK.DialogResult = DialogResult.OK;
				btnOK.Location = new Point(139, 48);
				btnOK.Size = new Size(75, 26);
				btnCancel.Text = "Cancel";
				btnCancel.DialogResult = DialogResult.Cancel;
				btnCancel.Location = new Point(220, 48);
				btnCancel.Size = new Size(75, 26);
				AcceptButton = btnOK;
				CancelButton = btnCancel;
				ClientSize = new Size(310, 86);
				Controls.AddRange(new Control[] { lblPassword, txtPassword, btnOK, btnCancel });
				FormBorderStyle = FormBorderStyle.FixedDialog;
				StartPosition = FormStartPosition.CenterScreen;
				Text = "Supervisor Login";
			}

			public string Password
			{
				get { return txtPassword.Text; }
			}
		}
	}
}
