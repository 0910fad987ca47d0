using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ViewControls
{
	/// <summary>
	/// The dialog around TextualDataEditView, opened from TextualDataView's "Edit Enabled Rows".
	/// The edit view loads its own copy of the trial; OK writes every row's Enabled flag to the
	/// store before returning OK (the caller then reloads from the store); Cancel writes nothing.
	/// </summary>
	public class ViewEditDataForm : System.Windows.Forms.Form
	{
		private TextualDataEditView textualDataEditView;
		private System.Windows.Forms.Panel panelOkCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public ViewEditDataForm(TrialDataSummary tmData, dsTrialData trialRunData, bool bRealTimeData)
		{
			textualDataEditView = new TextualDataEditView();
			panelOkCancel = new Panel();
			btnOK = new Button();
			btnCancel = new Button();

			textualDataEditView.Dock = DockStyle.Fill;
			textualDataEditView.Name = "textualDataEditView";
			btnOK.Text = "OK";
			btnOK.Name = "btnOK";
			btnOK.Location = new Point(652, 8);
			btnOK.Size = new Size(80, 24);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Text = "Cancel";
			btnCancel.Name = "btnCancel";
			btnCancel.Location = new Point(744, 8);
			btnCancel.Size = new Size(80, 24);
			btnCancel.DialogResult = DialogResult.Cancel;
			panelOkCancel.Dock = DockStyle.Bottom;
			panelOkCancel.Size = new Size(840, 40);
			panelOkCancel.Controls.Add(btnOK);
			panelOkCancel.Controls.Add(btnCancel);

			Controls.Add(textualDataEditView);
			Controls.Add(panelOkCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new Size(840, 712);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Edit Enabled Rows - " + tmData.TrialName;

			textualDataEditView.EnableView(tmData, bRealTimeData);
		}

		public void SetUnits(string strDoserateUnits)
		{
			textualDataEditView.DoserateUnits(strDoserateUnits);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			textualDataEditView.LoadData();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// DataModified is cleared on every redraw of the edit view, so the flags are always stored
			textualDataEditView.StoreChanges();
			DialogResult = DialogResult.OK;
		}
	}
}
