using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Summary description for FormIRCommsManager.
	/// </summary>
	public class FormIRCommsManager : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public FormIRCommsManager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormIRCommsManager));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormIRCommsManager";
			this.Text = "IR Comms Manager";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormIRCommsManager_Closing);

		}
		#endregion

		/// <summary>
		/// Closing is cancelled and the form hidden, so the single instance built by the main form
		/// is never disposed and can be shown again. Show on a disposed form would throw.
		/// </summary>
		private void FormIRCommsManager_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//::: Don't close just hide
			e.Cancel = true;
			this.Hide();

		}



	}


}
