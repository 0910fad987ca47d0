using System;
using System.Data.OleDb;
using ADOX;//NOTE: Reference to installed Microsoft ADOX library
using System.Windows.Forms;
using System.IO;
using System.Data;
using IxdaVo.Ed2_Utilities;

namespace IxdaVo.ED2_RealTimeDataAccess
{
	/// <summary>
	/// This class is responsible for checking the existance of ED3 real time database
	/// components. If these are not found, they are created.
	/// </summary>
	public class RealTimeDataBaseCreation :  IDisposable
	{
		private string strManagerFileName;
		private OleDbConnection cnEd2dBase;

		/// <summary>
		/// Constructor
		/// </summary>
		public RealTimeDataBaseCreation()
		{
			// Get Manager filename
			strManagerFileName = RealTimeDataBaseConnection.Ed2RealTimeManagerName();

			// And Connection String
			cnEd2dBase = new OleDbConnection();
			// The connection string is built once, so the manager file name is fixed for the life
			// of this object.
			cnEd2dBase.ConnectionString = RealTimeDataBaseConnection.RealTimeConnectionString(strManagerFileName);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~RealTimeDataBaseCreation()
		{
			Dispose(false);
		}

		/// <summary>
		/// IDisposable interface implementation - level 2 release
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases publick unmanaged resources
		/// </summary>
		/// <param name="bDisposing">When true, aquired heap resources will be released</param>
		protected virtual void Dispose(bool bDisposing)
		{
			// Release Heap objects
			if (bDisposing)
			{
				// Only the disposing path touches the connection. From the finalizer it may
				// already have been finalized.
				if (cnEd2dBase != null)
					cnEd2dBase.Dispose();
			}
			
			// Release public unmanaged resources
			strManagerFileName = null;
		}

		/// <summary>
		/// Checks for the existance of a remote working directory, and database manager file within that remote working
		/// directory
		/// </summary>
		/// <returns>method completedsuccessfully flag</returns>
		public bool CheckForEd2RealTimeDataBases()
		{
			bool bOk = false;

			try 
			{
				// Get path to remote working directory
				string strDir = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory();
				
				// Check for remote working directory
				if (Directory.Exists(strDir) == false)
				{
					// The ACL-granted working directory is created before the database directory.
					// If that reports failure, the user is told and the method still goes on to
					// the file check.
					if (ApplicationSettings.CreateDirWithAcls(ApplicationSettings.GetWorkingDirectory(), "Everyone") == true)
					{
						// Create the working directory
						Directory.CreateDirectory(strDir);
					}
					else
					{
						// Inform user
                        MessageBox.Show("Working Dir (with ACLs) NOT Created");
					}
				}
					
				// Check whether Manager file exists with real time working directory
				string strManagerFile = strDir + strManagerFileName + ".mdb";
				// The manager file path joins directory and name with no separator, so the
				// directory value must already end in one. Tables are probed only for an existing
				// file, because a new file gets both tables from CreateRealTimeManagerDataBase.
				if (File.Exists(strManagerFile) == false)
				{
					// The empty exception only routes to the shared catch, which shows the support
					// message and returns false.
					if (CreateRealTimeManagerDataBase() == false)
						throw new Exception();
				}
				else
				{
					// The Manager File already exists, check for RealTimeTrialManager and RealTimeConfigFilesTable
					if (CheckForRealTimeTrialManager() == false)
					{
						if (CreateRealTimeTrialManagerTable() == false)
							throw new Exception();
					}

					// Each table is probed separately, so a file that lacks only one table gets
					// only that table created.
					if (CheckForRealTimeConfigFileManager() == false)
					{
						if (CreateRealTimeConfigFilesTable() == false)
							throw new Exception();
					}
				}
				// Reached only after every create or check step above succeeded.
				bOk = true;
			} 
			catch 
			{
				bOk = false;

				// Inform user
				MessageBox.Show("Unable to create files required for the ED3 realtime database operation\n" +
					"Please contact Technical Support", 
					"ED3 Database Check", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return bOk;
		}

		/// <summary>
		/// Creates the ED3 real time manager access database, and creates tables for real time trials
		/// and real time configuration files
		/// </summary>
		/// <returns>method completedsuccessfully flag</returns>
		private bool CreateRealTimeManagerDataBase()
		{
			// Create Database
			bool bOk = true;
			if (CreateRealTimeAccessDatabase(strManagerFileName) == true)
			{
				// Create RealTimeTrialManager Table
				if (CreateRealTimeTrialManagerTable() == false)
					bOk = false;

				// Create RealTimeConfigFilesTable Table
				if (CreateRealTimeConfigFilesTable() == false)
					bOk = false;
			}
			else
				bOk = false;

			return bOk;
		}

		/// <summary>
		/// Creates real time access to database
		/// </summary>
		/// <param name="strName">file name of database</param>
		/// <returns>method completedsuccessfully flag</returns>
		public bool CreateRealTimeAccessDatabase(string strName)
		{
			// Create ADOX Catalog
			bool bOk = false;
			// Catalog.Create writes the .mdb file. Engine Type 5 selects the Jet 4.0 file format.
			Catalog cat = new Catalog();

			try
			{
				// Define connection where the DB will be created
				strName = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory() +strName;

				// Create connection string from given path
				string strCreate = "Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";" 
					+"User ID=Admin;Data Source=" +strName 
					+".mdb;Jet OLEDB:Engine Type = 5;";

				// Create Database at WDCT descriptive directory
				cat.Create(strCreate);

				// Close ADOX Catalog
				cat = null;

				// Open connection to newly created database
				OleDbConnection cn = new OleDbConnection();
				// Opening and closing with the same string checks that the new file can be opened
				// before reporting success.
				cn.ConnectionString = strCreate;
				cn.Open();
				cn.Close();
				bOk = true; 
			}
			catch(Exception exException)
			{
				bOk = false;
				string strMessage = "A database error has occurred while creating the real time access "
					+"database " +strName +":\n\n" +exException.Message;
				MessageBox.Show(strMessage, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The error has already been shown to the user, so the caller only sees false.
				return bOk;
			}

			return bOk;
		}

		/// <summary>
		/// Creates RealTimeTrialManager database table
		/// </summary>
		/// <returns>method completedsuccessfully flag</returns>
		private bool CreateRealTimeTrialManagerTable()
		{
			// Create Results Manager table
			bool bOk = false;
			// The command uses the connection built from strManagerFileName in the constructor, so
			// the table goes into the manager file.
			OleDbCommand cmd = new OleDbCommand();

			try
			{
				// Create Command
				cmd.CommandText = "CREATE TABLE `RealTimeTrialManager`  (" +
					"  `TrialNo` COUNTER ," +
					"  `SerialNo` INT  DEFAULT 0," +
					"  `ModelType` CHAR(12)," +
					"  `RecordDateStart` DATETIME ," +
					"  `RecordDateEnd` DATETIME ," +
					"  `SamplesTaken` INT  DEFAULT 0," +
					" `SampleRate` INT DEFAULT 0," +
					"  `Detectors` INT DEFAULT 0," +
					"  `CalFileRef` INT DEFAULT 0," +
					"  `SetupFileRef` INT DEFAULT 0," +
					"  `VideoFileRef` INT DEFAULT 0," +
					"  `DataFileRef` CHAR(30)," +
					"  `EntryDate` DATETIME ," +
					"  `TrialName` CHAR(64) ," +
					"  `Notes` CHAR(200) ," +
					"  `TrialInProgress` CHAR(8) ," +
					"  CONSTRAINT `RealTimeTrialManager_PK` PRIMARY KEY  (`TrialNo`)" +
					" )";
				// CREATE TABLE fails if the table exists. It is reached only for a new file or
				// after the probe failed.
				cmd.CommandType = CommandType.Text;
				cmd.Connection = cnEd2dBase;
				// The shared connection is opened per call and closed in finally, because Open
				// throws if it is already open and the next check or create step reopens it.
				cnEd2dBase.Open();
				cmd.ExecuteNonQuery();
				bOk = true;
			} 
			catch (Exception exException)
			{
				string strMessage = "A database error has occurred while creating the RealTimeTrialManager table:\n\n" +exException.Message;
				MessageBox.Show(strMessage, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				bOk = false;
			}
			finally
			{
				// Close only when Open succeeded. The state is Closed if Open itself threw.
				if (cnEd2dBase.State == System.Data.ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}

			return bOk;
		}

		/// <summary>
		/// Checks for real time database table RealTimeTrialManager
		/// </summary>
		/// <returns>method completed Successfully flag</returns>
		private bool CheckForRealTimeTrialManager()
		{
			bool bOk = false;
			OleDbCommand cmd = null;

			cmd = new OleDbCommand();

			try
			{
				// This query is only a probe: any failure, such as a missing table, counts as
				// table absent. ExecuteScalar returns null for an empty table without throwing, so
				// an empty table still counts as present.
				cmd.CommandText = "SELECT [TrialName] FROM [RealTimeTrialManager]";
				cmd.Connection = cnEd2dBase;
				cmd.CommandType = CommandType.Text;
				cnEd2dBase.Open();
				cmd.ExecuteScalar();
				bOk = true;
			} 
			catch
			{
				bOk = false;
			}	
			finally
			{
				if (cnEd2dBase.State == System.Data.ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}

			return bOk;
		}

		/// <summary>
		/// Creates RealTimeConfigFiles database table
		/// </summary>
		/// <returns>method completedsuccessfully flag</returns>
		private bool CreateRealTimeConfigFilesTable()
		{
			//  Create realtime configuration files table in database
			bool bOk = false;
			OleDbCommand cmd = new OleDbCommand();

			try
			{
				// Create Command
				cmd.CommandText = "CREATE TABLE `RealTimeConfigFiles`  (" +
					"  `ConfigNo` COUNTER ," +
					"  `ConfigType` CHAR(8) ," +
					"  `ConfigFileString` CHAR(200) ," +
					"  `EntryDate` DATETIME ," +
					"  `DateCreated` DATETIME ," +
					"  `UserCreated` CHAR(4) ," +
					"  `FriendlyName` CHAR(64) ," +
					"  `Notes` CHAR(200) ," +
					"  CONSTRAINT `RealTimeConfigFiles_PK` PRIMARY KEY  (`ConfigNo`)" +
					" )";
				cmd.CommandType = CommandType.Text;
				cmd.Connection = cnEd2dBase;
				cnEd2dBase.Open();
				cmd.ExecuteNonQuery();
				bOk = true;
			} 
			catch (Exception exException)
			{
				string strMessage = "A database error has occurred while creating/filling the RealTimeConfigFiles " +
					"table:\n\n" +exException.Message;
				MessageBox.Show(strMessage, "ED3 Real Time Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				bOk = false;
			}
			finally
			{
				if (cnEd2dBase.State == System.Data.ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}

			return bOk;
		}

		/// <summary>
		/// Checks for real time database table RealTimeConfigFiles
		/// </summary>
		/// <returns>method completed successfully flag</returns>
		private bool CheckForRealTimeConfigFileManager()
		{
			bool bOk = false;
			OleDbCommand cmd = null;

			cmd = new OleDbCommand();

			try
			{
				// Same probe as for RealTimeTrialManager. An empty table passes, and any error
				// means absent.
				cmd.CommandText = "SELECT [ConfigNo] FROM [RealTimeConfigFiles]";
				cmd.Connection = cnEd2dBase;
				cmd.CommandType = CommandType.Text;
				cnEd2dBase.Open();
				cmd.ExecuteScalar();
				bOk = true;
			} 
			catch
			{
				bOk = false;
			}	
			finally
			{
				if (cnEd2dBase.State == System.Data.ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}

			return bOk;
		}

		/// <summary>
		/// Obliterates all database tables and disk files, and re-creates them
		/// </summary>
		/// <returns>method completedsuccessfully flag</returns>
		public bool ReInitialiseAllDatabases()
		{
			bool bOk = false;

			try
			{
				// Get ED3 database remote working directory name from stored catalogue
				string strDir = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory();

				// Confirm intent with user
				string strMessage = "Please confirm deletion of all files and subdirectory in the directory " +strDir;
				// Files are erased only on Yes. Any other answer leaves the directory untouched.
				if (MessageBox.Show(strMessage, "Confirm File Deletion", MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Delete all subdirectories and disk files in WDCT
					bOk = EraseDatabaseDiskFiles(strDir);

					// Recreate all databases
					bOk = CheckForEd2RealTimeDataBases() && bOk;
				}
			}
			catch (Exception exException)
			{
				bOk = false;
				MessageBox.Show("Exception ReInitialising Database: " +exException.Message);
			}

			return bOk;
		}

		/// <summary>
		/// Deletes subdirectories and disk files in given path
		/// </summary>
		/// <param name="strPath">directory path to be cleaned</param>
		/// <returns>method completedsuccessfully flag</returns>
		private bool EraseDatabaseDiskFiles(string strPath)
		{
			// Delete all subdirectories and disk files in the given path
			bool bOk = false;

			try
			{
				// Get any subdirectories in path
				string[] ptDirArray = System.IO.Directory.GetDirectories(strPath);
				// Subdirectories go first, recursively, then the top-level files. The directory
				// itself is kept, so the recheck finds it and skips the ACL creation.
				foreach(string strDir in ptDirArray)
				{
					// Delete recursively
					Directory.Delete(strDir, true);
				}

				// Get any files at path (excluding subdirectories' files)
				string[] ptFileArray = System.IO.Directory.GetFiles(strPath);
				foreach(string strFile in ptFileArray)
				{
					// File.Delete throws for a read-only or in-use file, such as an open .mdb. The
					// first failure ends the loop and leaves the remaining files in place.
					File.Delete(strFile);
				}
				bOk = true;
			}
			catch (Exception exException)
			{
				bOk = false;
				MessageBox.Show("Erase Disk Files Exception: " +exException.Message);
			}

			return bOk;
		}
	}
}
