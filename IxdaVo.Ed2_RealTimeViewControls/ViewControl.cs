using System;
using System.Drawing;
using System.Windows.Forms;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_RealTimeViewControls
{
	/// <summary>
	/// Live display of the real-time records from the ED3: one row per record with its time,
	/// sample time, and the counts, counts per second and dose rate of each fitted detector.
	/// Counts per second and dose rate are worked out as the stored trial views do:
	/// CPS = counts / sample time, dose rate = CPS / sensitivity (a further /10 in US format).
	/// </summary>
	public class ViewControl : System.Windows.Forms.UserControl
	{
		private ListView lvData;
		private Label lblConfiguration;
		private bool bEnableView;
		private bool bUkFormat;
		private double dP1Sensitivity;
		private double dP2Sensitivity;
		private int nDetector1Type;
		private int nDetector2Type;
		private int nNoOfDetectors;

		public ViewControl()
		{
			bEnableView = true;
			bUkFormat = true;
			dP1Sensitivity = 1;
			dP2Sensitivity = 1;
			nNoOfDetectors = 2;

			lblConfiguration = new Label();
			lblConfiguration.Dock = DockStyle.Top;
			lblConfiguration.Height = 20;
			lvData = new ListView();
			lvData.Name = "lvData";
			lvData.Dock = DockStyle.Fill;
			lvData.View = System.Windows.Forms.View.Details;
			lvData.FullRowSelect = true;
			lvData.GridLines = true;
			Controls.Add(lvData);
			Controls.Add(lblConfiguration);
			ConfigureDisplay();
		}

		/// <summary>
		/// True shows each record as it arrives; false stops the live updates.
		/// </summary>
		public bool EnableView
		{
			get
			{
				return bEnableView;
			}
			set
			{
				bEnableView = value;
				lvData.ForeColor = value ? SystemColors.WindowText : SystemColors.GrayText;
			}
		}

		public void SetSensitivityCorrectionFactors(double dP1Sen, double dP2Sen)
		{
			dP1Sensitivity = dP1Sen;
			dP2Sensitivity = dP2Sen;
		}

		public void SetDetectorConfiguration(int nDetr1Type, int nDetr2Type, int nNoOfDetrs)
		{
			nDetector1Type = nDetr1Type;
			nDetector2Type = nDetr2Type;
			nNoOfDetectors = nNoOfDetrs;
		}

		public void SetDetectorFormat(bool bUkFormatIn)
		{
			bUkFormat = bUkFormatIn;
		}

		/// <summary>
		/// Lays out the columns for the detectors that are fitted and clears the rows.
		/// </summary>
		public void ConfigureDisplay()
		{
			lvData.Items.Clear();
			lvData.Columns.Clear();
			lvData.Columns.Add("Time", 130, HorizontalAlignment.Left);
			lvData.Columns.Add("Sample (s)", 70, HorizontalAlignment.Right);
			for (int nDetr = 1; nDetr <= nNoOfDetectors && nDetr <= 2; nDetr++)
			{
				lvData.Columns.Add("P" + nDetr + " Counts", 80, HorizontalAlignment.Right);
				lvData.Columns.Add("P" + nDetr + " CPS", 80, HorizontalAlignment.Right);
				lvData.Columns.Add("P" + nDetr + " Dose Rate", 90, HorizontalAlignment.Right);
			}
			lblConfiguration.Text = "Detectors: " + nNoOfDetectors +
				"   P1 type " + nDetector1Type + ", sensitivity " + dP1Sensitivity.ToString("F3") +
				"   P2 type " + nDetector2Type + ", sensitivity " + dP2Sensitivity.ToString("F3") +
				"   " + (bUkFormat ? "UK" : "USA") + " format";
		}

		public void ClearData()
		{
			lvData.Items.Clear();
		}

		/// <summary>
		/// Adds one real-time record as a row, while the view is enabled.
		/// </summary>
		public void UpdateDisplay(DataRecord dataRecord)
		{
			if (!bEnableView)
			{
				return;
			}
			string strFormat = bUkFormat ? "dd/MM/yyyy HH:mm:ss" : "MM/dd/yyyy HH:mm:ss";
			ListViewItem lviRow = new ListViewItem(dataRecord.SampleDateTime.ToString(strFormat));
			lviRow.SubItems.Add(dataRecord.SampleRate.ToString());
			int[] nCounts = { dataRecord.Detector1Counts, dataRecord.Detector2Counts };
			double[] dSensitivity = { dP1Sensitivity, dP2Sensitivity };
			for (int nDetr = 0; nDetr < nNoOfDetectors && nDetr < 2; nDetr++)
			{
				double dCps = CalcFinite((double)nCounts[nDetr] / dataRecord.SampleRate);
				double dDoseRate = CalcFinite(dCps / dSensitivity[nDetr]);
				if (!bUkFormat)
				{
					dDoseRate = dDoseRate / 10f;
				}
				lviRow.SubItems.Add(nCounts[nDetr].ToString());
				lviRow.SubItems.Add(dCps.ToString("F2"));
				lviRow.SubItems.Add(dDoseRate.ToString("F3"));
			}
			lvData.Items.Add(lviRow);
			lviRow.EnsureVisible();
		}

		// A zero sample time or sensitivity gives NaN or an infinity; these show as 0 or the
		// largest single value, as in the stored trial views.
		private double CalcFinite(double dValue)
		{
			if (double.IsNaN(dValue))
			{
				return 0;
			}
			if (double.IsInfinity(dValue))
			{
				return Math.Sign(dValue) * Single.MaxValue;
			}
			return dValue;
		}
	}
}
