/*
 * Runs SQL through OLE DB against two static connections. One is a manager database holding the
 * TrialManager and ConfigFiles tables, and the other is a per-trial database holding a TrialData
 * table. Most methods take one shared lock, open the connection they need, execute a single
 * command and close the connection in finally. Errors are shown in a message box and returned as
 * false or 0 rather than thrown. The trial connection is different: CreateTrialDataDatabase or
 * OpenTrialDataTable point it at a trial file, OpenTrialDataTable leaves it open,
 * InsertIntoTrialDataTable with bKeepConnected true reuses it, and CloseTrialDataTable closes it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Windows.Forms;

using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_DataAccess
{
	public class DatabaseAccess
	{
		
		/// <summary>
		/// Finds the TrialNo matching a serial number and first record time; 0 means no match or a
		/// failure, since ExecuteScalar returns null for no row and the cast in the inner catch-all
		/// then yields 0.
		/// </summary>
		public static int GetTrialManagerReference (TrialDataSummary tdSummary)
		{
			int nTrialManagerNo = 0;
			OleDbCommand crCommand = null;
			
			lock (syncLock)
			{
				crCommand = new OleDbCommand ();
				// Jet reads #...# date literals month first, so formatting with en-US keeps day
				// and month from swapping when the current culture orders them differently.
				DateTimeFormatInfo dateTimeFormat = new CultureInfo ("en-US", false).DateTimeFormat;
				try
				{
					crCommand.CommandText = "SELECT [TrialNo]" +
						"FROM [TrialManager] WHERE ([SerialNo] = " + tdSummary.SerialNo +
						"  AND [RecordDateStart] = #" + tdSummary.FirstRecordDateTime.ToString(dateTimeFormat) + "# )" ;
					
					crCommand.Connection = cnEd2dBaseManager;
					crCommand.CommandType = CommandType.Text;
					
					// Opening an already open connection throws, and the outer catch then reports
					// it; the finally closes the connection whatever happens.
					cnEd2dBaseManager.Open ();
					
					try
					{
						nTrialManagerNo = (Int32) crCommand.ExecuteScalar ();
					}
					catch
					{
						nTrialManagerNo = 0;
					}
				}
				catch (Exception crException)
				{
					string strError ="A database error has occurred reading the ConfigFiles  table:\n" + crException.Message + "\nSQL:" + crCommand.CommandText;
					
					DialogResult dlgResult = MessageBox.Show (strError, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					nTrialManagerNo = 0;
				}
				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close ();
					crCommand.Dispose ();
				}
			}
			return nTrialManagerNo;
		}
		
		
		/// <summary>
		/// Sets the calibration, setup and data file references on one TrialManager row, returning
		/// true only if at least one row matched nTrialRef.
		/// </summary>
		public static bool UpdateTrialManagerReferences(int nTrialRef, string strDatabaseName, int nSetupFileRef, int nCalFileRef)
		{
			bool bSuccess;
			OleDbCommand crCommand;

			lock (syncLock)
			{
				
				bSuccess = false;
				
				crCommand = new OleDbCommand ();
				
				try
				{
					crCommand.CommandText = "UPDATE [TrialManager] SET " + 
						"[CalFileRef] = " + nCalFileRef.ToString()+ ", [SetupFileRef] = " + nSetupFileRef.ToString() +
						", [DataFileRef] = ?" +
						"  WHERE ([TrialNo] = " + nTrialRef + " )";
					// OLE DB binds ? placeholders by position, not by name, so this parameter
					// fills the single ? in the SET list; null is sent as "".
					crCommand.Parameters.AddWithValue ("@DataFileRef", strDatabaseName ?? "");
					
					crCommand.Connection = cnEd2dBaseManager;
					crCommand.CommandType = CommandType.Text;
					
					cnEd2dBaseManager.Open ();
					
					if (crCommand.ExecuteNonQuery () > 0)
					{
						bSuccess = true;
					}
					else
					{
						bSuccess = false;
					}
				}
				catch (Exception crException)
				{
					string strError ="A database error has occurred updating a record in the Trial Managers table:\n" + crException.Message + "\nSQL:" + crCommand.CommandText;
					
					DialogResult dlgResult = MessageBox.Show (strError, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSuccess = false;
				}
				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close ();
					crCommand.Dispose ();
				}
			}
			return bSuccess;
			

		}
		
		
		
		/// <summary>
		/// Adds a TrialManager row with both file references 0, DataFileRef 'None' and TrialName
		/// 'Undefined', for later lookup by GetTrialManagerReference and filling by
		/// UpdateTrialManagerReferences. Dates are quoted in the current culture's "G" format. The
		/// method returns true whenever no exception occurs, without checking the affected row
		/// count.
		/// </summary>
		public static bool InsertTrialManagerEntry (TrialDataSummary tdSummary)
		{
			bool bSuccess;
			OleDbCommand crCommand;
			
			lock (syncLock)
			{
				
				bSuccess = false;
				crCommand = new OleDbCommand ();
				
				try
				{
					crCommand.CommandText = "INSERT INTO [TrialManager] ( " +
						"[SerialNo], [ModelType], [RecordDateStart], " + 
						"[RecordDateEnd], [SamplesTaken], " +
						"[SampleRate], [Detectors], [CalFileRef], " +
						"[SetupFileRef], [DataFileRef], " + 
						"[EntryDate], [TrialName], [Notes] ) VALUES (" +
						tdSummary.SerialNo + ", ?, '" + tdSummary.FirstRecordDateTime.ToString("G") + 
						"', '" + tdSummary.LastRecordDateTime.ToString("G") + "', " + tdSummary.NoOfDataRecords +
						", " + tdSummary.SampleRate + ", " + tdSummary.NoOfDetectors +
						", 0, 0, 'None', '" + DateTime.Now.ToString ("G") + "', 'Undefined', 'None')";
					// Fills the one ? in VALUES, the ModelType column; a null model type is stored
					// as "".
					crCommand.Parameters.AddWithValue ("@ModelType", tdSummary.ModelType ?? "");
					
					crCommand.Connection = cnEd2dBaseManager;
					crCommand.CommandType = CommandType.Text;
					
					cnEd2dBaseManager.Open ();
					
					crCommand.ExecuteNonQuery ();
					bSuccess = true;
				}
				catch (Exception crException)
				{
					string strError ="A database error has occurred inserting a record into the Trial Managers table:\n" + crException.Message + "\nSQL:" +
						crCommand.CommandText + "\n\nSerial No:" + tdSummary.SerialNo + ", Trial Start Date: " + tdSummary.FirstRecordDateTime.ToString("G");
					
					DialogResult dlgResult = MessageBox.Show (strError, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSuccess = false;
				}
				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close ();
					crCommand.Dispose ();
				}
			}
			return bSuccess;
			
		}
		
		
		
		/// <summary>
		/// Creates the empty trial file, points the run connection at it and builds the TrialData
		/// table; true only if both steps succeed. If the file cannot be created, the run
		/// connection is pointed at a database named "Undefined" instead.
		/// </summary>
		public static bool CreateTrialDataDatabase (string strDbaseName)
		{
			
			bool bSuccess;
			
			lock (syncLock)
			{
				
				bSuccess = false;
				
				
				
				//Create an instance of Dbase creation
				DataBaseCreation crDataBaseCreation = new DataBaseCreation ();
				
				//Create the empty database
				if (crDataBaseCreation.CreateAccessDatabase (strDbaseName))
				{
					strTrialDatabaseName = strDbaseName;
					//Once the database has been created set its connection string
					cnEd2dBaseRun.ConnectionString = DataBaseConnection.ConnectionString (strTrialDatabaseName);
					
					// CreateTrialDataTable locks syncLock again, which is allowed because the lock
					// is re-entrant.
					if (CreateTrialDataTable ())
					{
						bSuccess = true;
					}
				
				}
				else
				{
					bSuccess = false;
					strTrialDatabaseName = "Undefined";
					cnEd2dBaseRun.ConnectionString = DataBaseConnection.ConnectionString (strTrialDatabaseName);
				}
				crDataBaseCreation.Dispose ();
			}
			return bSuccess;
		}
		
		/// <summary>
		/// Opens and closes the run connection itself, so the connection must be closed when this
		/// is called.
		/// </summary>
		private static bool CreateTrialDataTable ()
		{
			bool bSuccess;
			OleDbCommand crCommand;
			
			lock (syncLock)
			{
				bSuccess = false;
				
				crCommand = new OleDbCommand ();
				
				try
				{
					// RecordNo is an auto-number key; Status holds the 16-character status string
					// written by InsertIntoTrialDataTable, and Enabled defaults to true.
					crCommand.CommandText = "CREATE TABLE `TrialData` (  `RecordNo` COUNTER ,  `RecordDate` DATETIME ,  `D1Count` INT  DEFAULT 0, `D2Count` INT  DEFAULT 0, `Status` CHAR(16) DEFAULT 0000000000000000, `Enabled` BIT DEFAULT TRUE,  CONSTRAINT `TrialData_PK` primary key (`RecordNo`))";
					crCommand.CommandType = CommandType.Text;
					
					crCommand.Connection = cnEd2dBaseRun;
					
					cnEd2dBaseRun.Open ();
					crCommand.ExecuteNonQuery ();
					bSuccess = true;
				}
				catch (Exception crException)
				{
					//Display message
					string strErrorMessage;
					strErrorMessage = "A database error has occurred while creating the data trial table:\n" + crException.Message;
					
					DialogResult dlgResult = MessageBox.Show (strErrorMessage, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					
					bSuccess = false;
				}
				finally
				{
					if(cnEd2dBaseRun.State == ConnectionState.Open)
						cnEd2dBaseRun.Close ();
					crCommand.Dispose ();
				}
			}
			return bSuccess;
			
		}
		
		
		/// <summary>
		/// The connection goes to the file strDbaseName names. On success the connection is left
		/// open until CloseTrialDataTable is called.
		/// </summary>
		public static bool OpenTrialDataTable (string strDbaseName)
		{
			bool bSuccess;
			string strErrorMessage;
			
			lock (syncLock)
			{
				
				bSuccess = false;
				
				//Once we have created the database all we need to do is open a connection to it
				cnEd2dBaseRun.ConnectionString = DataBaseConnection.ConnectionString (strDbaseName);
				try
				{
					cnEd2dBaseRun.Open ();
					bSuccess = true;
				}
				catch (Exception Ex)
				{
					//Display message
					strErrorMessage = "A database error has occurred opening the Trial Data table: " + strDbaseName + "\nReason:" + Ex.Message;
					
					DialogResult dlgResult = MessageBox.Show (strErrorMessage, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSuccess = false;
				}
			}
			
			return bSuccess;
		}
		
		
		
		/// <summary>
		/// Returns true also when the connection was already closed.
		/// </summary>
		public static bool CloseTrialDataTable ()
		{
			bool bSuccess;
			string strErrorMessage;
			
			lock (syncLock)
			{
				bSuccess = false;
				
				try
				{
					if(cnEd2dBaseRun.State == ConnectionState.Open)
						cnEd2dBaseRun.Close ();
					
					bSuccess = true;
				}
				catch (Exception Ex)
				{
					//Display message
					strErrorMessage = "A database error has occurred closing the Trial Data table: " +
						"\nReason:" + Ex.Message;
					
					DialogResult dlgResult = MessageBox.Show (strErrorMessage, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSuccess = false;
				}
			}
			
			return bSuccess;
		}
		
		
		/// <summary>
		/// With bKeepConnected true, the caller must already have opened the run connection with
		/// OpenTrialDataTable, and this method neither opens nor closes it, so many inserts share
		/// one connection. With false, it opens and closes around this single insert, and it fails
		/// with an error message if the connection was left open.
		/// </summary>
		public static bool InsertIntoTrialDataTable (DataRecord drDataRecord, bool bKeepConnected)
		{
			bool bSuccess;
			OleDbCommand crCommand;
			
			lock (syncLock)
			{
				
				bSuccess = false;
				
				crCommand = new OleDbCommand ();
				
				try
				{
					crCommand.CommandText = "INSERT INTO [TrialData] ( [RecordDate], [Status], [D1Count] " +
						", [D2Count]) VALUES ('" + drDataRecord.SampleDateTime.ToString ("G") +
						"', ?, " +
						drDataRecord.Detector1Counts + ", " + drDataRecord.Detector2Counts + ")";
					// The status string is the only bound parameter; the date is quoted in
					// current-culture "G" format and the counts are concatenated as numbers.
					crCommand.Parameters.AddWithValue ("@Status", drDataRecord.Status.StatusString () ?? "");
					
					crCommand.Connection = cnEd2dBaseRun;
					crCommand.CommandType = CommandType.Text;
					
					if (! bKeepConnected)	cnEd2dBaseRun.Open ();
					crCommand.ExecuteNonQuery ();
					bSuccess = true;
				}
				catch (Exception crException)
				{
					string strError ="A database error has occurred inserting a record into the Trial Data table:\n" + crException.Message + "\nSQL:"+ crCommand.CommandText;
					
					DialogResult dlgResult = MessageBox.Show (strError, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSuccess = false;
				}
				finally
				{
					if (! bKeepConnected)
						if(cnEd2dBaseRun.State == ConnectionState.Open)
							cnEd2dBaseRun.Close ();
					crCommand.Dispose ();
				}
				
			}
			return bSuccess;
			
		}
		
		
		/// <summary>
		/// Looks up the ConfigNo for an exact configuration string and type, with both values bound
		/// to the two ? in order.
		/// </summary>
		public static int GetConfigFileReference (string strDataRecord, ConfigType eConfigType)
		{
			int nConfigFileRef = 0;
			OleDbCommand crCommand = null;
			
			lock (syncLock)
			{
				crCommand = new OleDbCommand ();
				
				try
				{
					crCommand.CommandText = "SELECT [ConfigNo]" +
						"FROM [ConfigFiles] WHERE ([ConfigFileString] = ?" + 
						"  AND [ConfigType] = ? )" ;
					crCommand.Parameters.AddWithValue ("@ConfigFileString", strDataRecord ?? "");
					// The type is compared by its enum member name, the same text
					// InsertIntoConfigFiles stores.
					crCommand.Parameters.AddWithValue ("@ConfigType", eConfigType.ToString());
					
					crCommand.Connection = cnEd2dBaseManager;
					crCommand.CommandType = CommandType.Text;
					
					cnEd2dBaseManager.Open ();
					
					try
					{
						// With no matching row, ExecuteScalar returns null and unboxing it throws
						// NullReferenceException, read here as "not found" (0); any other cast
						// error reaches the outer catch and shows a message.
						nConfigFileRef = (Int32) crCommand.ExecuteScalar ();
					}
					catch (NullReferenceException)
					{
						nConfigFileRef = 0;
					}
				}
				catch (Exception crException)
				{
					string strError ="A database error has occurred reading the ConfigFiles  table:\n" + crException.Message + "\nSQL:" + crCommand.CommandText;
					
					DialogResult dlgResult = MessageBox.Show (strError, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					nConfigFileRef = 0;
				}
				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close ();
					crCommand.Dispose ();
				}
			}
			return nConfigFileRef;
		}
		
		/// <summary>
		/// Adds a ConfigFiles row with entry and creation dates set to now. Nothing here checks for
		/// an existing row with the same string and type, and if duplicates exist,
		/// GetConfigFileReference returns whichever row the query yields first.
		/// </summary>
		public static bool InsertIntoConfigFiles (string strConfigFileValue, ConfigType eConfigType)
		{
			bool bSuccess;
			OleDbCommand crCommand;
			
			lock (syncLock)
			{
				
				bSuccess = false;
				crCommand = new OleDbCommand ();
				
				try
				{
					crCommand.CommandText = "INSERT INTO [ConfigFiles] ( [ConfigType], [ConfigFileString], [EntryDate], " +
						"[DateCreated], [UserCreated], [FriendlyName], [Notes] ) VALUES (?, ?, '" +
						DateTime.Now.ToString ("G") + "', '" + DateTime.Now.ToString ("G") + "', 'No', 'Unknown', " + 
						"'None')";
					// Parameters are added in the same order as the two ? in VALUES, type first
					// and string second, because OLE DB matches by position.
					crCommand.Parameters.AddWithValue ("@ConfigType", eConfigType.ToString());
					crCommand.Parameters.AddWithValue ("@ConfigFileString", strConfigFileValue ?? "");
					
					
					crCommand.Connection = cnEd2dBaseManager;
					crCommand.CommandType = CommandType.Text;
					
					cnEd2dBaseManager.Open ();
					
					crCommand.ExecuteNonQuery ();
					bSuccess = true;
				}
				catch (Exception crException)
				{
					string strError ="A database error has occurred inserting a record into the Config Files table:\n" + crException.Message + "\nSQL:" + crCommand.CommandText;
					
					DialogResult dlgResult = MessageBox.Show (strError, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSuccess = false;
				}
				finally
				{
					if (cnEd2dBaseManager.State == ConnectionState.Open)
						cnEd2dBaseManager.Close ();
					crCommand.Dispose ();
				}
			}
			return bSuccess;
			
		}
		
		
		/// <summary>
		/// Creates the lock object first so the lock statement has something to lock on. Building
		/// the manager connection string triggers DataBaseConnection's static constructor, which
		/// reads the saved directory. That string is set only here, so a later SetDatabaseDirectory
		/// call does not move the manager connection.
		/// </summary>
		static DatabaseAccess ()
		{
			syncLock = new System.Object ();
			lock (syncLock)
			{
				try
				{
					strTrialDatabaseName = "Undefined";
					
					cnEd2dBaseManager = new OleDbConnection ();
					cnEd2dBaseRun = new OleDbConnection ();
					
					strNamedTrial = "";
					
					strManagerFileName = DataBaseConnection.Ed2ManagerName ();
					cnEd2dBaseManager.ConnectionString = DataBaseConnection.ConnectionString (strManagerFileName);
				}
				catch (Exception crException)
				{
					MessageBox.Show ("Database Access:\n\n" + crException.Message, "Exception");
				}
			}
		}
		
		/// <summary>
		/// Stored and returned under the lock; no other member of this class reads it.
		/// </summary>
		public static string CurrentTrialName
		{
			set
			{
				lock (syncLock)
				{
					strNamedTrial = value;
				}
			}
			get
			{
				string strName;
				lock (syncLock)
				{
					strName = strNamedTrial;
				}
				return strName;
			}
		}
		
		/// <summary>
		/// Points at the manager database and is opened and closed within each call that uses it.
		/// </summary>
		private static OleDbConnection cnEd2dBaseManager;
		/// <summary>
		/// Points at the current trial database and may stay open between calls after
		/// OpenTrialDataTable.
		/// </summary>
		private static OleDbConnection cnEd2dBaseRun;
		private static string strNamedTrial;
		private static string strManagerFileName;
		private static string strTrialDatabaseName;
		private static System.Object syncLock;
	}
}
