/*
 * Builds Jet OLE DB connection strings for .mdb files in one database directory, and keeps that
 * directory in a static field. The static constructor loads the directory from an XML settings
 * file in the working directory. If the file is missing, unreadable or empty, it falls back to the
 * dBase subfolder. SetDatabaseDirectory changes the directory and writes it back to the settings
 * file. Every public method takes the shared lock, so a directory change cannot interleave with a
 * connection string being built.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using IxdaVo.Ed2_Utilities;

namespace IxdaVo.Ed2_DataAccess
{
	public class DataBaseConnection
	{
		
		/// <summary>
		/// The directory, database name and ".mdb" are joined with no separator added, so the
		/// directory must end in a backslash; for example "...\dBase\" plus "Trials" gives Data
		/// Source=...\dBase\Trials.mdb.
		/// </summary>
		public static string ConnectionString(string strDatabase)
		{
			System.Text.StringBuilder crString = new System.Text.StringBuilder ();
			string strDBasePath;
			strDBasePath = "";
			
			lock (syncLock)
			{
				// GetDatabaseDirectory locks syncLock again; this works because Monitor locks are
				// re-entrant for the thread that already holds them.
				strDBasePath = GetDatabaseDirectory();

				crString.Append ("Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;");
				crString.Append ("Data Source=" + strDBasePath + strDatabase + ".mdb; ");
				crString.Append ("Mode=Share Deny None;Extended Properties=\"\";Jet OLEDB:System database=\"\";");
				crString.Append ("Jet OLEDB:Registry Path=\"\";Jet OLEDB:Database Password=\"\";Jet OLEDB:Engine Type=5; ");
				crString.Append ("Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1; ");
				crString.Append ("Jet OLEDB:New Database Password=\"\";Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False; ");
				crString.Append ("Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False");
			}
			
			return crString.ToString ();
		}
		
		public static string Ed2ManagerName ()
		{
			string strEd2Manager;
			
			lock (syncLock)
			{
				strEd2Manager = "Ed3Manager";
			}
			return strEd2Manager;
		}
		
		
		public static string GetDatabaseDirectory ()
		{
			string strDBasePath;
			string strReturnPath;
			
			lock (syncLock)
			{
				strDBasePath = "";
				
				// The static constructor never leaves the field empty, so the default branch is
				// reached only after SetDatabaseDirectory was given "".
				if (strDataBaseDir != "")
				{
					strDBasePath = strDataBaseDir;
				}
				else
				{
					strDBasePath = ApplicationSettings.GetWorkingDirectory () +  "dBase\\";
				}
				strReturnPath = strDBasePath;
			}
			return strReturnPath;
		}
		
		/// <summary>
		/// The new path takes effect in memory even when the save fails, because SaveDatabasePath's
		/// result is ignored; in that case the path is lost on the next start.
		/// </summary>
		public static void SetDatabaseDirectory (string strNewPath)
		{
			lock (syncLock)
			{
				strDataBaseDir = strNewPath;
				SaveDatabasePath (strDataBaseDir);
			}
		}
		
		static DataBaseConnection ()
		{
			syncLock = new Object ();
			strDataBaseDir = "";
			
			if (File.Exists (ApplicationSettings.GetWorkingDirectory () + "Ed3DatabasePath.xml"))
			{
				strDataBaseDir = LoadDatabasePath ();
			}
			//If the path fails, revert to default location
			if (strDataBaseDir == "")
			{
				strDataBaseDir = ApplicationSettings.GetWorkingDirectory () + "dBase\\";
			}
		}
		
		/// <summary>
		/// Returns "" on any exception, such as a missing file or invalid XML, and the static
		/// constructor treats "" as "use the default folder".
		/// </summary>
		private static string LoadDatabasePath ()
		{
			//Open the file    
			FileStream s = null;
			string strDatabasePath = "";
			try
			{
				XmlSerializer x = new XmlSerializer (strDatabasePath.GetType ());
				s = new FileStream (ApplicationSettings.GetWorkingDirectory () + DATABASESETTINGS, FileMode.Open, FileAccess.Read, FileShare.Read);
				strDatabasePath = (string) x.Deserialize (s);
			}
			catch
			{
			}
			finally
			{
				if (s != null)
				{
					s.Close ();
				}
			}
			return strDatabasePath;
		}
		
		/// <summary>
		/// Overwrites the settings file with the path serialized as an XML string, returning false
		/// instead of throwing on any exception.
		/// </summary>
		private static bool SaveDatabasePath (string strDatabasePath)
		{
			bool bSuccess = false;
			
			//Open the file
			FileStream s = null;
			try
			{
				XmlSerializer x = new XmlSerializer (strDatabasePath.GetType ());
				s = new FileStream (ApplicationSettings.GetWorkingDirectory () + DATABASESETTINGS, FileMode.Create, FileAccess.Write, FileShare.None);
				x.Serialize (s, strDatabasePath);
				bSuccess = true;
			}
			catch
			{
				bSuccess =false;
			}
			finally
			{
				if (s != null)
				{
					s.Close ();
				}
			}
			return bSuccess;
		}

		private const string DATABASESETTINGS = @"\Ed3DatabasePath.xml";

		private static Object syncLock;
		/// <summary>
		/// Expected to end in a backslash, because ConnectionString appends the file name directly.
		/// </summary>
		private static string strDataBaseDir;

	}
}
