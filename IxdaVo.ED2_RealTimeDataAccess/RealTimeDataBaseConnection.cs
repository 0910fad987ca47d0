/*
 * Finds and saves the folder that holds the real-time Access (.mdb) databases, and builds Jet OLE
 * DB connection strings that point into it. The static constructor reads the folder from an XML
 * settings file in the working directory. If that gives an empty string, it falls back to a
 * "dBaseRealTime" subfolder of the working directory. All public members share one static folder
 * field under a single lock. Setting a new folder updates the field and writes it back to the same
 * XML file, so later runs load it.
 */
#region UsingDirectives

using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using IxdaVo.Ed2_Utilities;

#endregion

namespace IxdaVo.ED2_RealTimeDataAccess
{
    public class RealTimeDataBaseConnection
    {
        /// <summary>
        /// The load and save methods append this to the working directory. The file holds one
        /// XML-serialized string.
        /// </summary>
        private const string DATABASESETTINGS = @"\Ed3DatabasePath.xml";

        private static object syncLock = new object();
        private static string strRealTimeDataBaseDir;

        /// <summary>
        /// If the file is missing, or the load fails and returns "", the default subfolder is used
        /// instead.
        /// </summary>
        static RealTimeDataBaseConnection()
        {
            strRealTimeDataBaseDir = "";
   
            if ( File.Exists( ApplicationSettings.GetWorkingDirectory() + "Ed3DatabasePath.xml" ) )
            {
                strRealTimeDataBaseDir = RealTimeDataBaseConnection.LoadDatabasePath();
            }

            if ( strRealTimeDataBaseDir == "" )
            {
                strRealTimeDataBaseDir = ApplicationSettings.GetWorkingDirectory() + @"dBaseRealTime\";
            }
        }

        #region Connection String Maniplation

        /// <summary>
        /// strDatabase is a file name without its extension. For example, folder
        /// C:\App\dBaseRealTime\ and "Live" give Data Source C:\App\dBaseRealTime\Live.mdb. Nothing
        /// adds a separator, so the folder must end with a backslash.
        /// </summary>
        public static string RealTimeConnectionString(string strDatabase)
        {
            lock (syncLock)
            {
                StringBuilder strb = new StringBuilder();
                string strDBPath = "";

                // This call takes syncLock again on the same thread, and C# locks are reentrant,
                // so it does not deadlock. The folder cannot change while the string is being
                // built.
                strDBPath = GetRealTimeDatabaseDirectory();

                strb.Append("Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;");
                strb.Append("Data Source=" + strDBPath + strDatabase + ".mdb; ");

                strb.Append("Mode=Share Deny None;Extended Properties=\"\";Jet OLEDB:System database=\"\";");
                strb.Append("Jet OLEDB:Registry Path=\"\";Jet OLEDB:Database Password=\"\";Jet OLEDB:Engine Type=5; ");
                strb.Append("Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1; ");
                strb.Append("Jet OLEDB:New Database Password=\"\";Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False; ");
                strb.Append("Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False");

                return strb.ToString();
            }
        }

        public static string Ed2RealTimeManagerName()
        {
            lock (syncLock)
            {
                return "Ed3RealTimeManager";
            }
        }

        public static String GetRealTimeDatabaseDirectory()
        {
            lock (syncLock)
            {
                string strDBPath = "";
                // The fallback applies when the stored folder is "", for example after
                // SetRealTimeDatabaseDirectory("").
                if (strRealTimeDataBaseDir != "")
                {
                    strDBPath = strRealTimeDataBaseDir;
                }
                else
                {
                    strDBPath = ApplicationSettings.GetWorkingDirectory() + @"dBaseRealTime\";
                }
                return strDBPath;
            }
        }

        public static void SetRealTimeDatabaseDirectory(string strNewPath)
        {
            lock (syncLock)
            {
                // The new path is used as given, so it needs a trailing backslash for the
                // connection strings. The field changes even if the save fails, because the
                // returned bool is ignored.
                strRealTimeDataBaseDir = strNewPath;
                RealTimeDataBaseConnection.SaveDatabasePath(strRealTimeDataBaseDir);
            }
        }

        /// <summary>
        /// Any exception, such as a missing file or bad XML, is swallowed, and "" is returned so
        /// the caller falls back to the default.
        /// </summary>
        private static string LoadDatabasePath()
        {
            FileStream serializationStream = null;
            string temp = "";
            try
            {
                XmlSerializer sz = new XmlSerializer(temp.GetType());
                serializationStream = new FileStream(ApplicationSettings.GetWorkingDirectory() + RealTimeDataBaseConnection.DATABASESETTINGS, FileMode.Open, FileAccess.Read, FileShare.Read);
                temp = (string)sz.Deserialize(serializationStream);
            }
            catch
            {
            }
            finally
            {
                // Closing in finally releases the file handle even when opening succeeded but
                // deserializing threw.
                if (serializationStream != null)
                    serializationStream.Close();
            }
            return temp;
        }

        private static bool SaveDatabasePath(String strDatabasePath)
        {
            bool blnOk = false;
            FileStream serializationStream = null;
            try
            {
                XmlSerializer sz = new XmlSerializer(strDatabasePath.GetType());
                // FileMode.Create replaces any earlier settings file. FileShare.None blocks other
                // readers while it is written.
                serializationStream = new System.IO.FileStream(ApplicationSettings.GetWorkingDirectory() + RealTimeDataBaseConnection.DATABASESETTINGS, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                sz.Serialize(serializationStream, strDatabasePath);
                blnOk = true;
            }
            catch
            {
                blnOk = false;
            }
            finally
            {
                if (serializationStream != null)
                    serializationStream.Close();
            }
            // The result is true only when serialization completed without an exception.
            return blnOk;
        }
        #endregion
    }
}
