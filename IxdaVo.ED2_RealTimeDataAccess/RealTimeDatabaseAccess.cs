using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using ADOX;

namespace IxdaVo.ED2_RealTimeDataAccess
{
	/// <summary>
	/// Provides database functionality for the ED3 Real Time trials
	/// </summary>
	public class RealTimeDatabaseAccess
	{
		/// <summary>
		/// Two connections are shared by every method: one to the central manager database and one
		/// to whichever per-trial database was set most recently. All access goes through syncLock,
		/// so only one method uses them at a time.
		/// </summary>
		static OleDbConnection cnEd2dBaseManager;
		static OleDbConnection cnEd2dBaseRun;
		static string strRealTimeManagerFileName;
		static string strRealTimeTrialDatabaseName;
		/// <summary>
		/// A single lock guards both connections and the trial name. Monitor locks are re-entrant,
		/// which lets UpdateTrialAsCompleted call GetTrialRecordCount while it already holds the
		/// lock.
		/// </summary>
		static private Object syncLock = new object();

		/// <summary>
		/// Access Real Time Database folder etc
		/// </summary>
		static RealTimeDatabaseAccess()
		{
			// The static constructor runs once, before any member is first used. If it fails, only
			// a message box is shown, and later calls run with whatever connection strings had
			// been set before the failure.
			lock (syncLock)
			{
				try
				{
					// "Undefined" is the name used whenever no trial database is current.
					// CreateRealTimeTrialDataDatabase returns to it after a failed creation.
					strRealTimeTrialDatabaseName = "Undefined";
					cnEd2dBaseManager = new OleDbConnection();
					cnEd2dBaseRun = new OleDbConnection();

					strRealTimeManagerFileName = RealTimeDataBaseConnection.Ed2RealTimeManagerName();

					cnEd2dBaseManager.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(strRealTimeManagerFileName);
				}
				catch (Exception myException)
				{
					MessageBox.Show("RealTimeDatabaseAccess:Constructor\n\n" + myException.Message, "Exception");
				}
			}
		}


		/// <summary>
		/// The name of the current Real Time Trial 
		/// </summary>
		public static string CurrentRealTimeTrialName
		{
			get
			{
				lock (syncLock) { return strRealTimeTrialDatabaseName; }
			}
			set
			{
				lock (syncLock) { strRealTimeTrialDatabaseName = value; }
			}
		}


		/// <summary>
		/// Gets the count of a the real time actual Trial Data Table. Closes the connection on exit
		/// </summary>
		/// <returns>The count of the trial table</returns> 
		public static int GetTrialRecordCount(string strTrialName)
		{
			lock (syncLock)
			{
				int nCount = 0;
				OleDbCommand cmdText = new OleDbCommand();
				cmdText.CommandText = " SELECT Count(*) FROM RealTimeTrialData ";
				cmdText.Connection = cnEd2dBaseRun;

				// This repoints the shared run connection at the named trial, replacing the
				// connection set by CreateRealTimeTrialDataDatabase or OpenRealTimeTrialDataTable.
				// An OleDbConnection throws if its ConnectionString is changed while it is open,
				// so call this only while the run connection is closed.
				cnEd2dBaseRun.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(strTrialName);

				cmdText.CommandType = System.Data.CommandType.Text;

				try
				{
					cnEd2dBaseRun.Open();

					// Count(*) comes back from Access as an Int32, so the direct cast holds. Any
					// failure, such as a missing file or table, is reported as a count of 0 with
					// no message.
					nCount = (int)cmdText.ExecuteScalar();
				}
				catch
				{
					nCount = 0;
				}

				finally
				{
					if (cnEd2dBaseRun.State == ConnectionState.Open)
					{
						cnEd2dBaseRun.Close();
					}
				}
				// The run connection is always closed on return, even if it had been opened by
				// OpenRealTimeTrialDataTable.
				return nCount;
			}
		}

		/// <summary>
		/// Reads the reference to the current real time trial for the first record of this trial
		/// </summary>
		/// <param name="tdSummary">The TrialDataSummary of the trial</param>
		/// <returns>The reference to the trial, zero if not found</returns>
		public static int GetRealTimeTrialManagerReference(TrialDataSummary tdSummary)
		{
			lock (syncLock)
			{
				int nTrialManagerNo = 0;
				OleDbCommand cmdText = null;
				cmdText = new OleDbCommand();
				// Access date literals between # marks are read in US month/day order. Formatting
				// with the en-US culture keeps the match independent of the machine's locale.
				DateTimeFormatInfo shortUSDateFormat = new CultureInfo("en-US", false).DateTimeFormat;

				try
				{
					// The start time is matched to the exact second, so the summary must hold the
					// same FirstRecordDateTime that InsertRealTimeTrialManagerEntry stored.
					cmdText.CommandText =
						"SELECT [TrialNo]" +
						"FROM [RealTimeTrialManager] " +
						"WHERE (" +
						"[SerialNo] = " + tdSummary.SerialNo.ToString() + "  " +
						"AND [RecordDateStart] = " +
						"#" + tdSummary.FirstRecordDateTime.ToString(shortUSDateFormat) + "# " +
						")";
					cmdText.Connection = cnEd2dBaseManager;
					cmdText.CommandType = CommandType.Text;

					cnEd2dBaseManager.Open();		   // keep this open till all database querys are complete

					try
					{
						// ExecuteScalar returns null when no row matches, and the cast then
						// throws. That case, and any other query failure, gives 0 with no message
						// box. Only a failure to open the connection is shown to the user.
						nTrialManagerNo = (int)cmdText.ExecuteScalar();
					}
					catch
					{
						nTrialManagerNo = 0;
					}
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred reading the RealTimeTrialManager  table:\n"
						+ myException.Message + "\nSQL:" + cmdText.CommandText;
					System.Windows.Forms.MessageBox.Show(strErrMsg, "ED3 Real TIme Database Error",
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					nTrialManagerNo = 0;
				}

				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
					{
						cnEd2dBaseManager.Close();
					}
					cmdText.Dispose();
				}

				return nTrialManagerNo;
			}
		}

		/// <summary>
		/// Updates the Trial Manager database with the setup, calibration and video file references. 
		/// </summary>
		/// <param name="nTrialRef">The trial reference</param>
		/// <param name="strDatabaseName">The name of the trial database</param>
		/// <param name="nSetupFileRef">The reference to the Setup file</param>
		/// <param name="nCalFileRef">the reference to the Calibration file</param>
		/// <param name="nVideoFileRef">the reference to the video file</param>
		/// <returns><see langword="true"/> if updated, <see langword="false"/> otherwise</returns>

		public static bool UpdateRealTimeTrialManagerReferences(int nTrialRef, string strDatabaseName, int nSetupFileRef, int nCalFileRef, int nVideoFileRef)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				OleDbCommand cmdText = new OleDbCommand();

				try
				{
					// Numbers are written straight into the SQL text. The file name goes through
					// the single positional "?" parameter because it may contain quotes.
					cmdText.CommandText =
						"UPDATE [RealTimeTrialManager] " +
						"SET  " +
						"[CalFileRef] = " + nCalFileRef.ToString() +
						", [SetupFileRef] = " + nSetupFileRef.ToString() +
						", [VideoFileRef] = " + nVideoFileRef.ToString() +
						", [DataFileRef] = ? " +
						" WHERE ([TrialNo] = " + nTrialRef + " )";
					// OleDb binds parameters by position, not by name. If more "?" markers are
					// added, their parameters must be added in the same order they appear in the
					// SQL.
					cmdText.Parameters.AddWithValue("@DataFileRef", strDatabaseName ?? string.Empty);
					cmdText.Connection = cnEd2dBaseManager;
					cmdText.CommandType = CommandType.Text;

					cnEd2dBaseManager.Open();
					// Any number of affected rows above zero counts as success. A TrialNo that
					// matches no row gives false without a message box.
					if (cmdText.ExecuteNonQuery() > 0)
					{
						bOperationSuccessful = true;
					}
					else
					{
						bOperationSuccessful = false;
					}
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred updating a record in the Real Time Trial Managers table:\n" + myException.Message + "\nSQL:" + cmdText.CommandText;
					MessageBox.Show(strErrMsg, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}

				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close();
					cmdText.Dispose();
				}

				return (bOperationSuccessful);
			}
		}

		/// <summary>
		/// Inserts a new database entry in the Real Time trial manager 
		/// </summary>
		/// <param name="tdSummary">An instance of Trial Summary Data</param>
		/// <returns><see langword="true"/> if inserted, <see langword="false"/> otherwise</returns>
		public static bool InsertRealTimeTrialManagerEntry(TrialDataSummary tdSummary)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				OleDbCommand cmdText = new OleDbCommand();

				try
				{
					DateTime dtCurrentTime = System.DateTime.Now;
					dtCurrentTime.ToUniversalTime();
					// The new row starts with 0 for every file reference, 'None' as the data file,
					// 'Undefined' as the trial name, and TrialInProgress set to 'True'.
					// UpdateRealTimeTrialManagerReferences and UpdateTrialAsCompleted fill these
					// in later.
					cmdText.CommandText =
						"INSERT INTO [RealTimeTrialManager] " +
						"( " +
						"[SerialNo], " +
						"[ModelType], " +
						"[RecordDateStart], " +
						"[RecordDateEnd], " +
						"[SamplesTaken], " +
						"[SampleRate], " +
						"[Detectors], " +
						"[CalFileRef], " +
						"[SetupFileRef], " +
						"[VideoFileRef], " +
						"[DataFileRef], " +
						"[EntryDate], " +
						"[TrialName], [Notes],  [TrialInProgress] " +
						") VALUES (" +
						tdSummary.SerialNo.ToString() +
						", " +
						"?" +
						", '" +
						tdSummary.FirstRecordDateTime.ToString("G") +
						"', '" +
						tdSummary.LastRecordDateTime.ToString("G") +
						"', " +
						tdSummary.NoOfDataRecords.ToString() +
						", " +
						tdSummary.SampleRate.ToString() +
						", " +
						tdSummary.NoOfDetectors.ToString() +
						", "
						+ "0, "  //CalFileRef 
						+ "0, "  // SetupFileRef 
						+ "0, "   // VideoFileRef
						+ "'None', "   //DataFileRef                 
						+ "'" + DateTime.Now.ToString("G") + "', "
						+ "'Undefined', 'None'," +
						"'True')";
					// This is the only positional parameter, and it matches the single "?" in the
					// VALUES list for ModelType.
					cmdText.Parameters.AddWithValue("@ModelType", tdSummary.ModelType ?? string.Empty);

					cmdText.Connection = cnEd2dBaseManager;
					cmdText.CommandType = CommandType.Text;

					cnEd2dBaseManager.Open();
					cmdText.ExecuteNonQuery();

					// Success is reported whether or not the insert produced a row. The new
					// TrialNo is not returned here and has to be looked up with
					// GetRealTimeTrialManagerReference.
					bOperationSuccessful = true;
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred inserting a record into the Real Time Trial Managers table:\n"
						+ myException.Message + "\nSQL:" + cmdText.CommandText + "\n\n"
						+ "Serial No:" + tdSummary.SerialNo.ToString()
						+ ", Trial Start Date: " + tdSummary.FirstRecordDateTime.ToString("G");

					MessageBox.Show(strErrMsg, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}

				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close();
					cmdText.Dispose();
				}

				return (bOperationSuccessful);
			}
		}
		/// <summary>
		/// Marks the current trial as completed in the manager database
		/// </summary>
		/// <param name="nTrialRef">Reference to the current Trial</param>
		/// <param name="tdSummary">The trial data</param>
		/// <returns><see langword="true"/> if updated, <see langword="false"/> otherwise</returns>
		public static bool UpdateTrialAsCompleted(int nTrialRef, TrialDataSummary tdSummary)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				//  Update the record count 
				tdSummary.NoOfDataRecords = GetTrialRecordCount(tdSummary.DataFileRef);

				OleDbCommand cmdText = new OleDbCommand();

				try
				{
					cmdText.CommandText =
						"UPDATE [RealTimeTrialManager] " +
						"SET  " +
						"[RecordDateEnd] = '" + tdSummary.LastRecordDateTime.ToString("G") + "', " +
						"[SamplesTaken] = " + tdSummary.NoOfDataRecords.ToString() +
						",  [TrialInProgress] = 'False' " +
						" WHERE ([TrialNo] = " + nTrialRef + " )";
					cmdText.Connection = cnEd2dBaseManager;
					cmdText.CommandType = CommandType.Text;

					cnEd2dBaseManager.Open();

					int nRecords = cmdText.ExecuteNonQuery();
					// Unlike UpdateRealTimeTrialManagerReferences, this succeeds only when exactly
					// one row changed.
					if (nRecords == 1)
					{
						bOperationSuccessful = true;
					}
					else
					{
						bOperationSuccessful = false;
					}
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred updating a record into the Real Time Trial Managers table:\n"
						+ myException.Message + "\nSQL:" + cmdText.CommandText + "\n\n"
						+ "Serial No:" + tdSummary.SerialNo.ToString()
						+ ", Trial Start Date: " + tdSummary.FirstRecordDateTime.ToString("G");
					MessageBox.Show(strErrMsg, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}

				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close();
					cmdText.Dispose();
				}

				return (bOperationSuccessful);
			}
		}


		/// <summary>
		/// Creates a  database for Runtime real time trial data records
		/// </summary>
		/// <returns><see langword="true"/> if the database and its data table were created, <see langword="false"/> otherwise</returns>
		public static bool CreateRealTimeTrialDataDatabase(string strDbaseName)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				// This first creates the empty Access file, then adds the RealTimeTrialData table
				// through the run connection. The trial name stays set even if creating the table
				// fails.
				RealTimeDataBaseCreation rtDataBaseCreator = new RealTimeDataBaseCreation();

				// When creating the file fails, the current trial name and the run connection go
				// back to "Undefined".
				if (rtDataBaseCreator.CreateRealTimeAccessDatabase(strDbaseName))
				{
					strRealTimeTrialDatabaseName = strDbaseName;
					cnEd2dBaseRun.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(strRealTimeTrialDatabaseName);
					if (CreateRealTimeTrialDataTable())
					{
						bOperationSuccessful = true;
					}
				}
				else
				{
					bOperationSuccessful = false;
					strRealTimeTrialDatabaseName = "Undefined";
					cnEd2dBaseRun.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(strRealTimeTrialDatabaseName);
				}

				// The creator is released on both paths before returning.
				rtDataBaseCreator.Dispose();
				return bOperationSuccessful;
			}
		}

		/// <summary>
		/// Creates the data table of Trial Records. Closes the connection on exit
		/// </summary>
		/// <returns><see langword="true"/> if the table was created, <see langword="false"/> otherwise</returns>
		private static bool CreateRealTimeTrialDataTable()
		{
			lock (syncLock)
			{
				bool bTableCreated = false;

				OleDbCommand cmdText = new OleDbCommand();

				try
				{
					// The table uses Access DDL: COUNTER is an auto-number key, and BIT holds a
					// true/false value. The column list must match the INSERT in
					// InsertIntoRealTimeTrialDataTable and the Count(*) query in
					// GetTrialRecordCount.
					cmdText.CommandText =
											"CREATE TABLE `RealTimeTrialData` (" +

											"  `RecordNo` COUNTER ," +
											"  `RecordDate` DATETIME ," +
											"  `D1Count` INT  DEFAULT 0," +
											" `D2Count` INT  DEFAULT 0," +
											" `SampleRate` INT  DEFAULT 0, " +
											"`Status` CHAR(16) DEFAULT 0000000000000000, `Enabled` BIT DEFAULT TRUE, " +
											" CONSTRAINT `TrialData_PK` primary key (`RecordNo`))";
					cmdText.CommandType = System.Data.CommandType.Text;
					cmdText.Connection = cnEd2dBaseRun;

					cnEd2dBaseRun.Open();
					cmdText.ExecuteNonQuery();
					bTableCreated = true;
				}

				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred while creating the real time data trial table:\n"
						+ myException.Message;
					MessageBox.Show(strErrMsg, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bTableCreated = false;
				}

				finally
				{
					if (cnEd2dBaseRun.State == ConnectionState.Open)
						cnEd2dBaseRun.Close();
					cmdText.Dispose();
				}

				return (bTableCreated);
			}
		}


		/// <summary>
		/// Opens the real time Trial data table. 
		/// </summary>
		/// <returns><see langword="true"/> if open, <see langword="false"/> otherwise</returns>   
		/// <see cref="CloseRealTimeTrialDataTable"/>
		public static bool OpenRealTimeTrialDataTable(string strDbaseName)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				// The connection is built from the given trial name, whatever the stored current
				// trial name is.
				cnEd2dBaseRun.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(strDbaseName);
				try
				{
					// The connection is left open on success. It stays open until
					// CloseRealTimeTrialDataTable, until a call with bKeepConnected false, or
					// until GetTrialRecordCount closes it.
					cnEd2dBaseRun.Open();
					bOperationSuccessful = true;
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred opening the Real Time Trial Data table: " + strDbaseName + "\nReason:" + myException.Message;
					MessageBox.Show(strErrMsg, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}
				return (bOperationSuccessful);
			}
		}

		/// <summary>
		/// Closes the real time Trial data table
		/// </summary>
		/// <returns><see langword="true"/> if closed, <see langword="false"/> otherwise</returns>   
		/// <see cref="OpenRealTimeTrialDataTable"/>
		public static bool CloseRealTimeTrialDataTable()
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				try
				{
					// Closing a connection that is already closed is allowed, so this still
					// returns true.
					if (cnEd2dBaseRun.State == ConnectionState.Open)
						cnEd2dBaseRun.Close();
					bOperationSuccessful = true;
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred closing the Real Time Trial Data table: \nReason:" + myException.Message;
					MessageBox.Show(strErrMsg, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}
				return (bOperationSuccessful);
			}
		}
		/// <summary>
		/// Insets a real time data record into the actual trial data table
		/// </summary>
		/// <param name="drDataRecord">The data record to insert</param>
		/// <param name="bKeepConnected">Whether the connection is already open and stays open once the record is inserted</param>
		/// <returns><see langword="true"/> if inserted, <see langword="false"/> otherwise</returns> 
		public static bool InsertIntoRealTimeTrialDataTable(DataRecord drDataRecord, bool bKeepConnected)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				OleDbCommand cmdText = new OleDbCommand();

				try
				{
					// The record values are written straight into the SQL text. The status text
					// must fit the CHAR(16) Status column.
					cmdText.CommandText =
						"INSERT INTO [RealTimeTrialData] ( " +
						"[RecordDate], " +
						"[Status], " +
						"[SampleRate] , " +
						"[D1Count] , [D2Count]) VALUES ('" +
						drDataRecord.SampleDateTime.ToString("G") + "', '"
						+ drDataRecord.Status.StatusString() + "', "
						+ drDataRecord.SampleRate.ToString() + ", "
						+ drDataRecord.Detector1Counts.ToString() + ", "
					   + drDataRecord.Detector2Counts.ToString()
					   + ")";
					cmdText.Connection = cnEd2dBaseRun;
					cmdText.CommandType = CommandType.Text;
					// When bKeepConnected is true, the caller must already have opened the run
					// connection with OpenRealTimeTrialDataTable. Otherwise ExecuteNonQuery fails
					// and a message box is shown. This lets many records be inserted without
					// reopening the connection each time.
					if (!bKeepConnected)
					{
						cnEd2dBaseRun.Open();
					}
					cmdText.ExecuteNonQuery();
					bOperationSuccessful = true;
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred inserting a record into the Real Time Trial Data table:\n"
						+ myException.Message + "\nSQL:" + cmdText.CommandText;
					MessageBox.Show(strErrMsg, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}

				finally
				{
					// The connection is closed only when this call opened it, so a batch opened by
					// the caller stays open after an error.
					if (!bKeepConnected && cnEd2dBaseRun.State == ConnectionState.Open)
					{
						cnEd2dBaseRun.Close();
					}
					cmdText.Dispose();
				}

				return (bOperationSuccessful);
			}
		}



		/// <summary>
		/// Requests an Config File Reference. Returns reference if successful
		/// </summary>
		/// <param name="strDataRecord">The Config Setup File or Calibration File string</param>
		/// <param name="eConfigType">The ConfigType  file type</param>
		/// <returns>Reference number, zero if none found</returns>  
		public static int GetRealTimeConfigFileReference(string strDataRecord, ConfigType eConfigType)
		{
			lock (syncLock)
			{
				int nConfigFileRef = 0;
				OleDbCommand cmdText = null;
				cmdText = new OleDbCommand();

				try
				{
					// The enum's name is stored as text in ConfigType, so renaming an enum member
					// stops it from matching rows that were already stored.
					cmdText.CommandText =
						"SELECT [ConfigNo]" +
						"FROM [RealTimeConfigFiles] " +
						"WHERE (" +
						"[ConfigFileString] = ?  " +
						"AND [ConfigType] = '" + eConfigType.ToString() + "' " +
						")";
					// The config content goes in through the positional "?" parameter. An empty
					// string is used in place of null, and it is compared against the whole stored
					// string.
					cmdText.Parameters.AddWithValue("@ConfigFileString", strDataRecord ?? string.Empty);
					cmdText.Connection = cnEd2dBaseManager;
					cmdText.CommandType = CommandType.Text;

					cnEd2dBaseManager.Open();		   // keep this open till all database querys are complete

					try
					{
						// With no match, ExecuteScalar returns null, the cast throws, and the
						// result is 0. If there are duplicates, the first row returned is used.
						nConfigFileRef = (int)cmdText.ExecuteScalar();
					}
					catch (NullReferenceException)
					{
						nConfigFileRef = 0;
					}
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred reading the Real Time ConfigFiles  table:\n"
						+ myException.Message + "\nSQL:" + cmdText.CommandText;
					System.Windows.Forms.MessageBox.Show(strErrMsg, "ED3 Real Time Database Error",
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					nConfigFileRef = 0;
				}

				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
					{
						cnEd2dBaseManager.Close();
					}
					cmdText.Dispose();
				}

				return nConfigFileRef;
			}

		}
		/// <summary>
		/// Inserts a string into the  SetupFiles or Calibration file table
		/// </summary>
		/// <param name="strConfigFileValue">The string to be inserted</param>
		/// <param name="eConfigType">The ConfigType file type</param>
		/// <returns><see langword="true"/> if inserted, <see langword="false"/> otherwise</returns>   
		public static bool InsertIntoRealTimeConfigFiles(string strConfigFileValue, ConfigType eConfigType)
		{
			lock (syncLock)
			{
				bool bOperationSuccessful = false;

				OleDbCommand cmdText = new OleDbCommand();

				try
				{
					// The insert does not check for an existing identical entry. Call
					// GetRealTimeConfigFileReference first to avoid storing duplicates, and call
					// it again afterwards to get the new ConfigNo.
					cmdText.CommandText =
						"INSERT INTO [RealTimeConfigFiles] " +
						"( [ConfigType], " +
						"[ConfigFileString], " +
						"[EntryDate], " +
						"[DateCreated], " +
						"[UserCreated], " +
						"[FriendlyName], " +
						"[Notes] " +
						") VALUES ('" +
						eConfigType.ToString() +
						"', " +
						"?" +
						", '" +
						DateTime.Now.ToString("G") +
						"', '" +
						DateTime.Now.ToString("G") +
						"', 'No', 'Unknown', 'None')";
					cmdText.Parameters.AddWithValue("@ConfigFileString", strConfigFileValue ?? string.Empty);
					cmdText.Connection = cnEd2dBaseManager;
					cmdText.CommandType = CommandType.Text;

					cnEd2dBaseManager.Open();
					cmdText.ExecuteNonQuery();

					bOperationSuccessful = true;
				}
				catch (Exception myException)
				{
					string strErrMsg = "A database error has occurred inserting a record into the Real Time Config Files table:\n"
						+ myException.Message + "\nSQL:" + cmdText.CommandText;
					MessageBox.Show(strErrMsg, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bOperationSuccessful = false;
				}

				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close();
					cmdText.Dispose();
				}

				return (bOperationSuccessful);
			}

		}



	}
}
