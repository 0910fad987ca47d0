using System;
using System.Text;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Shows the trials of a loaded data file: each trial's summary, then its data records, one a
	/// line (sample time, sample rate, the nine status flags, detector 1 and 2 counts).
	/// </summary>
	public class FormViewDataFile : FormViewFile
	{
		public FormViewDataFile(DataFile dataFile)
			: base("Data File", dataFile.FullPath, TrialsText(dataFile))
		{
		}

		private static string TrialsText(DataFile dataFile)
		{
			StringBuilder sbResult = new StringBuilder();
			sbResult.Append("Trials = " + dataFile.TrialsData.Count + "\n\n");
			foreach (DataTrial trial in dataFile.TrialsData)
			{
				sbResult.Append(trial.DataSummaryString);
				sbResult.Append("Sample Time\tRate\tStandby\tAccReset\tDoseAlm\tRateAlm\tDoseAcc\tRateAcc\tDoseOvl\tRateOvl\tLowBatt\tDet1\tDet2\n");
				foreach (DataRecord record in trial.DataRecords)
				{
					sbResult.Append(record.SampleDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + record.SampleRate + "\t"
						+ record.Status.FormattedStatusString() + "\t" + record.Detector1Counts + "\t" + record.Detector2Counts + "\n");
				}
				sbResult.Append("\n");
			}
			return sbResult.ToString();
		}
	}
}
