using System;
using System.Drawing;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ViewControls
{
	/// <summary>
	/// Read-only summary of one trial: name, serial number, model, first and last record, record
	/// count, sample rate, detectors, disabled rows and notes.
	/// </summary>
	public class SummaryDataView : System.Windows.Forms.UserControl
	{
		private static readonly string[] arrCaptions = {"Trial Name", "Serial No", "Model",
			"First Record", "Last Record", "Records", "Sample Rate (s)", "Detectors", "Disabled Rows", "Notes"};
		private Label[] arrValues = new Label[arrCaptions.Length];

		public SummaryDataView()
		{
			// Three columns of caption and value, then the notes across the whole width
			for (int nItem = 0; nItem < arrCaptions.Length; nItem++)
			{
				// Three items per row, 252 apart and 22 down. Item 4 (Last Record) sits at (252,
				// 26), and item 9 (Notes) at (0, 70) alone on the last row.
				Point ptItem = new Point((nItem % 3) * 252, (nItem / 3) * 22 + 4);
				Label lblCaption = new Label();
				lblCaption.Text = arrCaptions[nItem];
				lblCaption.Location = ptItem;
				lblCaption.Size = new Size(96, 18);
				arrValues[nItem] = new Label();
				// Named from the caption's first word, for example "lblSample" for "Sample Rate
				// (s)". The first words are all distinct.
				arrValues[nItem].Name = "lbl" + arrCaptions[nItem].Split(' ')[0];
				arrValues[nItem].Location = new Point(ptItem.X + 98, ptItem.Y);
				// Only Notes, the last item, gets the wide value label.
				arrValues[nItem].Size = new Size(nItem == arrCaptions.Length - 1 ? 650 : 150, 18);
				arrValues[nItem].BorderStyle = BorderStyle.Fixed3D;
				Controls.Add(lblCaption);
				Controls.Add(arrValues[nItem]);
			}
			this.Name = "SummaryDataView";
			this.Size = new System.Drawing.Size(760, 96);
		}

		public void ClearData()
		{
			foreach (Label lblValue in arrValues)
			{
				lblValue.Text = "";
			}
		}

		public void EnableData(TrialDataSummary tmData)
		{
			// The order must match arrCaptions, one text per value label. tmData must not be null.
			string[] arrText = {tmData.TrialName, tmData.SerialNo.ToString(), tmData.ModelType,
				tmData.FirstRecordDateTime.ToString(), tmData.LastRecordDateTime.ToString(), tmData.NoOfDataRecords.ToString(),
				tmData.SampleRate.ToString(), tmData.NoOfDetectors.ToString(), tmData.DisabledRows.ToString(), tmData.TrialNotes};
			for (int nItem = 0; nItem < arrValues.Length; nItem++)
			{
				arrValues[nItem].Text = arrText[nItem];
			}
		}
	}
}
