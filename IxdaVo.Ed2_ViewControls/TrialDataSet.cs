/*
 * Reads trial rows through an OleDb adapter into the typed dataset, then fills each row's
 * calculated columns from the counts and the settings in the trial summary. A connection, select
 * command and update command are made once per instance and shared by every method. Call
 * RetrieveData to load and calculate. To write the Enable flags back, call StartUpdate, then one
 * of the Update methods for each row, then EndUpdate. The update methods run the shared command
 * directly on that connection instead of going through the adapter's Update.
 */
namespace IxdaVo.Ed2_ViewControls
{
	using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
	using IxdaVo.Ed2_Tools;
	using IxdaVo.Ed2_DataAccess;
    using IxdaVo.ED2_RealTimeDataAccess;


	/// <summary>
	/// Trial Data Set: loads trial rows into the typed dataset, works out counts per second, dose
	/// rate, dose and running totals for each row, and writes back only the Enabled flag.
	/// </summary>
	public class TrialDataSet
	{
		/// <summary>
		/// Read in the constructors for the data file reference, and in the calculations for the
		/// sample rate, sensitivities and SetupInfo.
		/// </summary>
		private TrialDataSummary	tmData;
        private OleDbDataAdapter    daTrialData;
        private OleDbCommand        cmdSelectData;
        /// <summary>
        /// Shared by both update methods, which reset its connection, text and parameters on every
        /// call.
        /// </summary>
        private OleDbCommand        cmdUpdateData;
        private OleDbConnection 	cnTrialDatabase;
		private dsTrialData			dsTrialData1;

		/// <summary>
		/// Default Constructor
		/// </summary>
		/// <param name="tmDataIn"></param>
		public TrialDataSet(TrialDataSummary tmDataIn)
		{
			tmData = tmDataIn;
			daTrialData = new OleDbDataAdapter();
			cmdSelectData = new OleDbCommand();
			cmdUpdateData = new OleDbCommand();
			cnTrialDatabase = new OleDbConnection();
			dsTrialData1 = new dsTrialData();

			daTrialData.SelectCommand = cmdSelectData;
			daTrialData.UpdateCommand = cmdUpdateData;

			DataTableMappingCollection arrCollMappings = daTrialData.TableMappings;
			
			// Renames the adapter's default source table "Table" to TrialData and each source
			// column to the dataset's spaced name, so D1Count lands in "P1 Count" and Enabled in
			// "Enable", which the typed row exposes as P1_Count and Enable.
			DataTableMapping[] dtMapping = {
											new DataTableMapping
											("Table", "TrialData",
											new DataColumnMapping[] {
														new DataColumnMapping("RecordNo", "Record No"),
														new DataColumnMapping("RecordDate", "Record Date"),
														new DataColumnMapping("D1Count", "P1 Count"),
														new DataColumnMapping("D2Count", "P2 Count"),
														new DataColumnMapping("Status", "Status"),
														new DataColumnMapping("Enabled", "Enable")
													})
											};

			arrCollMappings.AddRange(dtMapping);

			//
			// cmdSelectData
			//
			cmdSelectData.CommandText = "SELECT RecordNo, RecordDate, D1Count, D2Count, Status, Enabled FROM TrialData ORDER BY RecordNo";
			cmdSelectData.Connection = cnTrialDatabase;


			// Get the connection to the correct database
			cnTrialDatabase.ConnectionString = DataBaseConnection.ConnectionString(tmData.DataFileRef);
			//
			// dsTrialData1
			//
			this.dsTrialData1.DataSetName = "dsTrialData";
			// DataSet.Locale sets the culture its tables use to compare and sort strings.
			this.dsTrialData1.Locale = new System.Globalization.CultureInfo("en-GB");
		}

		/// <summary>
		/// Constructor for real time data
		/// </summary>
		/// <param name="tmDataIn"></param>
		/// <param name="bRealTimeData"></param>
		public TrialDataSet(TrialDataSummary tmDataIn, Boolean bRealTimeData)
		{
			// Same setup as the first constructor, except that the select reads RealTimeTrialData
			// and the connection string comes from RealTimeDataBaseConnection.
			tmData = tmDataIn;
			daTrialData = new OleDbDataAdapter();
			cmdSelectData = new OleDbCommand();
			cmdUpdateData = new OleDbCommand();
			cnTrialDatabase = new OleDbConnection();
			dsTrialData1 = new dsTrialData();

			daTrialData.SelectCommand = cmdSelectData;
			daTrialData.UpdateCommand = cmdUpdateData;

			DataTableMappingCollection arrCollMappings = daTrialData.TableMappings;
			
			DataTableMapping[] dtMapping = {
											new DataTableMapping
											("Table", "TrialData",
											new DataColumnMapping[] {
														new DataColumnMapping("RecordNo", "Record No"),
														new DataColumnMapping("RecordDate", "Record Date"),
														new DataColumnMapping("D1Count", "P1 Count"),
														new DataColumnMapping("D2Count", "P2 Count"),
														new DataColumnMapping("Status", "Status"),
														new DataColumnMapping("Enabled", "Enable")
													})
											};

			arrCollMappings.AddRange(dtMapping);

			//
			// cmdSelectData
			//
			cmdSelectData.CommandText = "SELECT RecordNo, RecordDate, D1Count, D2Count, Status, Enabled FROM RealTimeTrialData ORDER BY RecordNo";
			cmdSelectData.Connection = cnTrialDatabase;


			// Get the connection to the correct database
			cnTrialDatabase.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(tmData.DataFileRef);
			//
			// dsTrialData1
			//
			this.dsTrialData1.DataSetName = "dsTrialData";
			this.dsTrialData1.Locale = new System.Globalization.CultureInfo("en-GB");
		}

		#region Public Interface

		/// <summary>
		/// Returns the live dataset instance, so anything bound to it sees each ClearData and
		/// RetrieveData.
		/// </summary>
		public dsTrialData TrialRunData
		{
			get{return dsTrialData1;}
		}

		public void ClearData()
		{
			dsTrialData1.Clear();
		}
	
		/// <summary>
		/// The update methods call ExecuteNonQuery, which needs an open connection, so call this
		/// first. Only a Closed connection is opened; any other state is left as it is.
		/// </summary>
		public void StartUpdate()
		{
			if (cnTrialDatabase.State == ConnectionState.Closed)
			{
				cnTrialDatabase.Open();
			}
		}

		public void EndUpdate()
		{
			if (cnTrialDatabase.State == ConnectionState.Open)
			{
				cnTrialDatabase.Close();
			}
		}

		/// <summary>
		/// Writes only this row's Enable value to the record with the same RecordNo. Returns 1 if
		/// the database reports any affected row, and 0 if none matched or the command threw,
		/// because exceptions are swallowed.
		/// </summary>
		public int UpdateDataRows(dsTrialData.TrialDataRow rdr)
		{
			int nRows = 0;

			//
			// cmdUpdateData
			//
			cmdUpdateData.Connection = cnTrialDatabase;
			cmdUpdateData.CommandType = CommandType.Text;
			cmdUpdateData.CommandText = "UPDATE [TrialData] SET  [Enabled] = ? WHERE ([RecordNo] = ? )";
			cmdUpdateData.Parameters.Clear();
			// OleDb binds parameters by position to the ? markers and ignores their names, so
			// Enabled must be added before RecordNo.
			cmdUpdateData.Parameters.AddWithValue("@Enabled", rdr.Enable);
			cmdUpdateData.Parameters.AddWithValue("@RecordNo", rdr.Record_No);
		

			try
			{
				// Several records sharing one RecordNo still count as 1.
				if (cmdUpdateData.ExecuteNonQuery() > 0)
				{		
					nRows = nRows + 1;
				}
			}
			catch
			{}

			return nRows;
		}

		/// <summary>
		/// Same as UpdateDataRows, but against the RealTimeTrialData table.
		/// </summary>
		public int UpdateRealTimeDataRows(dsTrialData.TrialDataRow rdr)
		{
			int nRows = 0;

			//
			// cmdUpdateData
			//
			cmdUpdateData.Connection = cnTrialDatabase;
			cmdUpdateData.CommandType = CommandType.Text;
			cmdUpdateData.CommandText = "UPDATE [RealTimeTrialData] SET  [Enabled] = ? WHERE ([RecordNo] = ? )";
			cmdUpdateData.Parameters.Clear();
			cmdUpdateData.Parameters.AddWithValue("@Enabled", rdr.Enable);
			cmdUpdateData.Parameters.AddWithValue("@RecordNo", rdr.Record_No);
		

			try
			{
				if (cmdUpdateData.ExecuteNonQuery() > 0)
				{		
					nRows = nRows + 1;
				}
			}
			catch
			{}

			return nRows;
		}

		/// <summary>
		/// Refills the dataset and returns how many rows have Enable false. With no summary, it
		/// returns 0 and leaves the tables empty.
		/// </summary>
		public int RetrieveData()
		{
			int nNotEnabled = 0;

			// clear the event data set
			ClearData();

			// if there is a trial summary associated with the trial view
			if (null != tmData)
			{
				// get the data based in the parameters in the trial summary class
				daTrialData.Fill(dsTrialData1.TrialData);

				dsTrialData.TrialDataRow	rdrData = null;
				double dAccumulatedDose1	= 0F,
					dAccumulatedDose2		= 0F;

				// Rows arrive ordered by RecordNo, so the totals run in record order.
				for (int nLoopRows = 0; nLoopRows < this.dsTrialData1.TrialData.Rows.Count; nLoopRows++)
				{
					rdrData = (dsTrialData.TrialDataRow)this.dsTrialData1.TrialData.Rows[nLoopRows];

					// Example: a count of 600 at sample rate 10 gives 60 CPS. With sensitivity 3
					// that gives a dose rate of 20 (or 2 without UkTimeFormat), and a dose of 20 /
					// 3600 * 10 ≈ 0.0556.
					rdrData.P1_CPS = CalcCPS(rdrData.P1_Count, tmData.SampleRate);
					rdrData.P2_CPS = CalcCPS(rdrData.P2_Count, tmData.SampleRate);

					rdrData.P1_Doserate = CalcDoseRate(rdrData.P1_CPS, tmData.P1Sensitivity);
					rdrData.P2_Doserate = CalcDoseRate(rdrData.P2_CPS, tmData.P2Sensitivity);

					rdrData.P1_Dose = CalcDose(rdrData.P1_Doserate, tmData.SampleRate);
					rdrData.P2_Dose = CalcDose(rdrData.P2_Doserate, tmData.SampleRate);

					// Disabled rows add nothing and show a total of 0, while enabled rows keep
					// accumulating across them. Example: doses 2, 3 and 4 with the middle row
					// disabled give totals 2, 0 and 6.
					if (rdrData.Enable)
					{
						dAccumulatedDose1 += rdrData.P1_Dose;
						rdrData.P1_TotalDose = dAccumulatedDose1;

						dAccumulatedDose2 += rdrData.P2_Dose;
						rdrData.P2_TotalDose = dAccumulatedDose2;
					}
					else
					{
						rdrData.P1_TotalDose = 0f;
						rdrData.P2_TotalDose = 0f;
						nNotEnabled += 1;
					}
				}
			}

			return nNotEnabled;
		}

		/// <summary>
		/// Calculate dose
		/// </summary>
		/// <param name="dDoserate">Double dose rate value</param>
		/// <param name="nSampleRate">Integer sample rate value</param>
		private double CalcDose(double dDoserate, int nSampleRate)
		{
			double dtmpDose = 0f;

			// catch a divide by zero error
			try
			{
				// Floating-point division does not throw on zero, so the checks below clamp the
				// result. NaN becomes 0 and an infinity becomes plus or minus Single.MaxValue,
				// which keeps values inside float range.
				dtmpDose = (dDoserate / 3600f) * nSampleRate;
				if ( double.IsNaN( dtmpDose ) )
				{
					dtmpDose = 0;
				}
				else if ( double.IsNegativeInfinity( dtmpDose ) )
				{
					dtmpDose = -Single.MaxValue;
				}
				else if ( double.IsPositiveInfinity( dtmpDose ) )
				{
					dtmpDose = Single.MaxValue;
				}
			}

			catch (Exception ex)
			{
				string str = ex.Message;
				dtmpDose = 0f;
			}

			return dtmpDose;
		
		}

		/// <summary>
		/// Calculate counts per second
		/// </summary>
		/// <param name="nCount">Integer count value</param>
		/// <param name="nSampleRate">Integer sample rate value</param>
		private double CalcCPS(int nCount, int nSampleRate)
		{
			double dtmpCPS = 0f;

			// catch a divide by zero error
			try
			{
				// Both operands are cast to double, so a sample rate of 0 yields infinity or NaN
				// instead of DivideByZeroException. Example: 5 / 0 is clamped to Single.MaxValue
				// and 0 / 0 becomes 0.
				dtmpCPS = ((double)nCount / (double)nSampleRate);
				if ( double.IsNaN( dtmpCPS ) )
				{
					dtmpCPS = 0;
				}
				else if ( double.IsNegativeInfinity( dtmpCPS ) )
				{
					dtmpCPS = -Single.MaxValue;
				}
				else if ( double.IsPositiveInfinity( dtmpCPS ) )
				{
					dtmpCPS = Single.MaxValue;
				}
			}

			catch (Exception ex)
			{
				string str = ex.Message;
				dtmpCPS = 0f;
			}

			return dtmpCPS;
		
		}

		/// <summary>
		/// Calculate dose rate
		/// </summary>
		/// <param name="dCPS">Double cps value</param>
		/// <param name="dFixedSensitivity">Double sensitivity value</param>
		private double CalcDoseRate(double dCPS, double dFixedSensitivity)
		{
			double dtmpDoseRate = 0f;
      
			// catch a divide by zero error
			try
			{
				// The UkTimeFormat setting chooses the scale. Without it the rate is divided by 10
				// more, so 60 CPS at sensitivity 3 gives 2 instead of 20. A sensitivity of 0 is
				// clamped like the other calculations.
				if (tmData.SetupInfo.UkTimeFormat)
				{
					dtmpDoseRate = (dCPS / dFixedSensitivity);
				}
				else
				{
					dtmpDoseRate = (dCPS / dFixedSensitivity) / 10f;
				}
				if ( double.IsNaN( dtmpDoseRate ) )
				{
					dtmpDoseRate = 0;
				}
				else if ( double.IsNegativeInfinity( dtmpDoseRate ) )
				{
					dtmpDoseRate = -Single.MaxValue;
				}
				else if ( double.IsPositiveInfinity( dtmpDoseRate ) )
				{
					dtmpDoseRate = Single.MaxValue;
				}
			}
            
			catch (Exception ex)
			{
				string str = ex.Message;
				dtmpDoseRate = 0.0;
			}

			return dtmpDoseRate;

		}
		#endregion
	}
}
