/*
 * Makes sure the Access manager database exists in the database directory with its TrialManager
 * and ConfigFiles tables, and can wipe that directory and rebuild it. CheckForEd2DataBases is the
 * entry point. When the file is missing, it builds the file through CreateAccessDatabase and then
 * both table builders. When the file exists, it probes each table with a SELECT and creates only
 * the tables whose probe fails. All table work shares one OleDbConnection set up in the
 * constructor, and each helper opens and closes it itself, so the helpers must not run at the same
 * time. Errors are shown in message boxes and returned as false.
 */
using System;
using System.IO;
using ADOX;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using IxdaVo.Ed2_Utilities;

namespace IxdaVo.Ed2_DataAccess
{
	public class DataBaseCreation : IDisposable
	{
		#region Member Variables

		/// <summary>
		/// Manager file name without the ".mdb" extension; callers prepend the database directory.
		/// </summary>
		string strManagerFileName;
		/// <summary>
		/// Shared connection; it stays closed between operations and is disposed only by
		/// Dispose(true).
		/// </summary>
		private OleDbConnection cnEd2dBase;

		#endregion Member Variables

		#region Constructor/Destructor

		public DataBaseCreation()
		{
			strManagerFileName=DataBaseConnection.Ed2ManagerName();
			cnEd2dBase = new OleDbConnection();
			// This must resolve to the same file that CreateAccessDatabase writes, or the tables
			// would be created somewhere else.
			cnEd2dBase.ConnectionString = DataBaseConnection.ConnectionString(strManagerFileName);
		}
		/// <summary>
		/// Passes false so the finalizer never touches the connection object, which may already
		/// have been finalized.
		/// </summary>
		~DataBaseCreation()
		{
			Dispose(false);
		}

		#endregion Constructor/Destructor

		#region IDisposable Implementation

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose( bool bDisposing )
		{
			if( bDisposing && cnEd2dBase != null ) {
				cnEd2dBase.Dispose();
			}
			
			strManagerFileName = null;
		}

		#endregion IDisposable Implementation

		#region Public Methods

		// Create Manager data base if required
		public bool CheckForEd2DataBases()
		{
			// Stays false unless the directory, the file and both tables end up present. Every
			// failure lands in the single catch below.
			bool bRet = false;
			
			try {
				// Build the file name & check if it already exists
				string strPath = DataBaseConnection.GetDatabaseDirectory();
				
				// Check if Working Dir exists
				if (!Directory.Exists(strPath))
				{
					// Create the Working Dir
					if (ApplicationSettings.CreateDirWithAcls
						(ApplicationSettings.GetWorkingDirectory(), "Everyone"))
					{
						// The database directory is created only if CreateDirWithAcls succeeds on
						// the working directory; otherwise a message is shown and execution still
						// continues to the file check.
						Directory.CreateDirectory(strPath);
					}
					else 
					{
						MessageBox.Show("Working Dir (with ACLs) NOT Created");
					}
				}
				
				// Plain concatenation, so the directory string must end in a separator to match
				// the path CreateAccessDatabase builds.
				string strFileName = strPath + strManagerFileName + ".mdb";
				// The bare exceptions below only route to the catch for its general message; the
				// failing helper has already shown its detailed one.
				if (File.Exists(strFileName) == false) {
					// File does not exist so CREATE it
					if (! CreateManagerDataBase()) throw new Exception();
				}
				else {
					// Make sure the the Manager contains all
					// Required tables, if not add make them
					if (!CheckForTrialManager())
					{
						// Any probe exception counts as a missing table, not just an absent table.
						if (! CreateTrialManagerTable()) throw new Exception();
					}

					if (!CheckForConfigFileManager())
					{
						if (! CreateConfigFilesTable()) throw new Exception();
					}
				}
				bRet = true;
			}
			catch {
				bRet = false;
				MessageBox.Show("Unable to create files required for the ED3 database operation\nPlease contact Technical Support", "ED3 Database Check", 
								MessageBoxButtons.OK, 
								MessageBoxIcon.Error);
			}
			return bRet;
		}


		#endregion User Methods

		#region Internal Methods

        private bool CreateManagerDataBase()
        {
            // Create database

            bool bRet = true;
            // Both tables are attempted even if the first fails, so the result is false if either
            // one fails.
            if (CreateAccessDatabase(strManagerFileName))
            {

                // Create Tables
                if (!CreateTrialManagerTable())
                {
                    bRet = false;
                }
                if (!CreateConfigFilesTable())
                {
                    bRet = false;
                }
            }
            else
            {
                bRet = false;
            }

            return (bRet);
        }

		/// <summary>
		/// Method to create the physical MS Access Dbase
		/// </summary>
		/// <param name="strName">Dbase Name</param>
		/// <returns></returns>
		public bool CreateAccessDatabase( string strName )
		{
			bool			bRet=false;
			Catalog			ctlg = new Catalog();

			try
			{
				// Build the file name & check if it already exists
				strName=DataBaseConnection.GetDatabaseDirectory()+strName;
			
				// Create connection string
				string strConnection="Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Password=\"\";User ID=Admin;Data Source="
				+ strName
				+ ".mdb;Jet OLEDB:Engine Type = 5;";
				// Engine Type 5 selects the Jet 4.0 file format; Create writes the new .mdb file
				// from this connection string.
				ctlg.Create(strConnection);
				ctlg = null;

				// NOW test is the DB is accessible by using connection string
				OleDbConnection cn = new OleDbConnection();
				cn.ConnectionString = strConnection;
				// Opening and closing with the same string confirms the new file is usable before
				// reporting success.
				cn.Open();
				cn.Close();

				
				bRet=true;
			}
			catch(Exception err)
			{
				bRet=false;
				// At this point strName already holds the full path, without the extension.
				string strText="A database error has occurred while creating the access database "+strName+":\n\n"+err.Message;
				MessageBox.Show(strText, "ED3 Database Error", 
								MessageBoxButtons.OK, 
								MessageBoxIcon.Error);
			}
			return bRet;
		}

		// Create Manager Table
		private bool CreateTrialManagerTable() {
			bool bRet=false;

			OleDbCommand cmd = new OleDbCommand();
			try {
				// COUNTER is Jet's auto-increment type and serves as the primary key; backticks
				// quote the identifiers.
				cmd.CommandText="CREATE TABLE `TrialManager`  ("
					+"  `TrialNo` COUNTER ,"
					+"  `SerialNo` INT  DEFAULT 0,"
					+"  `ModelType` CHAR(12),"
					+"  `RecordDateStart` DATETIME ,"
					+"  `RecordDateEnd` DATETIME ,"
					+"  `SamplesTaken` INT  DEFAULT 0,"
				    +" `SampleRate` INT DEFAULT 0, "
					+"  `Detectors` INT DEFAULT 0,"
					+"  `CalFileRef` INT DEFAULT 0,"
					+"  `SetupFileRef` INT DEFAULT 0,"
					+"  `DataFileRef` CHAR(25),"
                    + "  `EntryDate` DATETIME ,"
                    + "  `TrialName` CHAR(64) ,"
					+"  `Notes` CHAR(200) ,"
					+"  CONSTRAINT `ED2TrialManager_PK` PRIMARY KEY  (`TrialNo`)"
					+" )";

                cmd.CommandType = CommandType.Text;
				cmd.Connection = cnEd2dBase;
				// Open sits inside the try, so a failed open is reported like a failed CREATE, and
				// the finally closes only an open connection.
				cnEd2dBase.Open();

				cmd.ExecuteNonQuery();
				bRet=true;
			}
			catch(Exception err) {
				string	strText="A database error has occurred while creating the TrialManager table:\n\n"+err.Message;
				MessageBox.Show(strText, "ED3 Database Error", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
				bRet=false;
			}
			finally {
				if (cnEd2dBase.State==ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}
			return bRet;
		}

		// Check if TrialManager table exists in Manager
		private bool CheckForTrialManager() {
			bool bRet=false;

			OleDbCommand cmd=null;
			cmd=new OleDbCommand();
			try {
				// Only a probe: ExecuteScalar returns the first value, or null for an empty table,
				// and both count as present. Only an exception, such as a missing table or column,
				// yields false.
				cmd.CommandText="SELECT [TrialName] FROM [TrialManager]";
				cmd.Connection=cnEd2dBase;
				cmd.CommandType=CommandType.Text;

				cnEd2dBase.Open();

				cmd.ExecuteScalar();
				bRet=true;
			}
			catch {
				// Errors here are silent, unlike in the create methods, because false simply
				// triggers table creation.
				bRet=false;
			}
			finally {
				if (cnEd2dBase.State==ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}
			return bRet;
		}

		private bool CreateConfigFilesTable() {
			bool bRet=false;

			OleDbCommand cmd = new OleDbCommand();
			try {
				// Same pattern as CreateTrialManagerTable, with ConfigNo as the auto-increment
				// primary key.
				cmd.CommandText="CREATE TABLE `ConfigFiles`  ("

					+"  `ConfigNo` COUNTER ,"
					+"  `ConfigType` CHAR(8) ,"
					+"  `ConfigFileString` CHAR(200) ,"
					+"  `EntryDate` DATETIME ,"
					+"  `DateCreated` DATETIME ,"
					+"  `UserCreated` CHAR(4) ,"
					+"  `FriendlyName` CHAR(64) ,"
					+"  `Notes` CHAR(200) ,"
					+"  CONSTRAINT `ConfigFiles_PK` PRIMARY KEY  (`ConfigNo`)"
					+" )";

				cmd.CommandType=CommandType.Text;
				cmd.Connection=cnEd2dBase;
				cnEd2dBase.Open();

				cmd.ExecuteNonQuery();
				bRet=true;
			}
			catch(Exception err) {
				string	strText="A database error has occurred while creating/filling the ConfigFiles table:\n\n"+err.Message;
				MessageBox.Show(strText, "ED3 Database Error", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
				bRet=false;
			}
			finally {
				if (cnEd2dBase.State==ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}
			return bRet;
		}

		// Check if ConfigFiles table exists in Manager
		private bool CheckForConfigFileManager() {
			bool bRet=false;

			OleDbCommand cmd=null;
			cmd=new OleDbCommand();
			try {
				// Probes the ConfigFiles table the same way as CheckForTrialManager.
				cmd.CommandText="SELECT [ConfigNo] FROM [ConfigFiles]";
				cmd.Connection=cnEd2dBase;
				cmd.CommandType=CommandType.Text;

				cnEd2dBase.Open();

				cmd.ExecuteScalar();
				bRet=true;
			}
			catch {
				bRet=false;
			}
			finally {
				if (cnEd2dBase.State==ConnectionState.Open) cnEd2dBase.Close();
				cmd.Dispose();
			}
			return bRet;
		}

		#endregion Internal Methods

		#region Difficult Methods

		// It deletes all the files and subdirectories in the database directory
		// But leaves the database directory itself
		public bool ReInitialiseAllDatabases()
		{
			bool			bRet=false;
			try {
				string strPath=DataBaseConnection.GetDatabaseDirectory();
				// Nothing is deleted unless the user answers Yes; on No the method returns false.
				if (MessageBox.Show("Please confirm deletion of all files and subdirectory in the directory "+strPath, "Confirm File Deletion", 
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Question)==DialogResult.Yes) 
                {
					// Delete all the files and subdirectories in Database directory
                    bRet = EraseDatabaseDiskFiles(strPath);
                    // CheckForEd2DataBases sits on the left of &&, so the rebuild always runs even
                    // if erasing failed, while a false from erasing still makes the overall result
                    // false.
                    bRet = CheckForEd2DataBases() && bRet;
                }
			}
			catch (Exception err) {
				bRet=false;
				MessageBox.Show("Exception ReInitialising Database: "+err.Message);
			}
			return bRet;
		}

		private bool EraseDatabaseDiskFiles(string strPath)
		{
			bool			bRet=false;
			try {
				// Delete all the subdirectories & files in directory (NOT the directory itself)
				string[] strDirs=Directory.GetDirectories(strPath);
				foreach(string strDir in strDirs) {
					// Recursive delete removes each subdirectory with its whole contents.
					Directory.Delete(strDir, true);
				}

				// The directory itself is kept, so the following CheckForEd2DataBases finds it and
				// skips the ACL creation step.
				string[] strFiles=Directory.GetFiles(strPath);
				foreach(string strFile in strFiles) {
					// The first file that cannot be deleted throws and ends the loop, leaving the
					// remaining files in place.
					File.Delete(strFile);
				}
				bRet=true;
			}
			catch (Exception err) {
				bRet=false;
				MessageBox.Show("Erase Disk Files Exception: "+err.Message);
			}
			return bRet;
		}

		#endregion Difficult Methods

	}
}
