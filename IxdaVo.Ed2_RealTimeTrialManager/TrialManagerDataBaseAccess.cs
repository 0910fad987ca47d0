/*
 * Reads and changes the real time trial records kept in a manager database and in one database
 * file per trial, over OleDb. All methods share one connection field, and each one resets its
 * connection string before opening it, then closes it in a finally block, so calls can come in any
 * order. Failures are reported to the user in a message box and to the caller as a false return,
 * never as a thrown exception. DeleteTrialRecords chains the two private delete helpers, removing
 * the manager row first and the trial's database file second.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.ED2_RealTimeDataAccess;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
    /// <summary>
    /// Specific data access methods for the real time trial manager
    /// </summary>
    public class TrialManagerDataBaseAccess
    {
        #region |  Private Attributes  |
        /// <summary>
        /// Shared by every method. Each method reassigns its connection string before opening,
        /// because GetPagedDetectorRunDetails points it at a per-trial database rather than the
        /// manager file.
        /// </summary>
        private OleDbConnection cnSRMSdBase;
        string strManagerFileName;
        #endregion

        #region |  Constructor  |
        /// <summary>
        /// Set up local attributes
        /// </summary>
        public TrialManagerDataBaseAccess()
        {
            // Resolved once here and reused by every method that targets the manager database.
            strManagerFileName = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.Ed2RealTimeManagerName();
            cnSRMSdBase = new OleDbConnection();
            cnSRMSdBase.ConnectionString = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.RealTimeConnectionString(strManagerFileName);
        }
        #endregion

        #region  |  Database Maintenance Methods  |
        /// <summary>
        /// Delete gather all relevant records and delete
        /// </summary>
        /// <param name="tmData"></param>
        /// <returns></returns>
        public bool DeleteTrialRecords(TrialDataSummary tmData)
        {
            // If the manager row cannot be removed, the trial's database file is left alone. If
            // the row goes but the file delete fails, the row stays deleted and only the file
            // remains.
            bool blSuccess = true;
            // the trial manager entry needs to be deleted first
            if (DeleteTrialManagerEntryByNumber(tmData.TrialNo))
            {
                // then the run database tables can be deleted
                if (!DeleteRunTimeTablesByName(tmData.DataFileRef))
                {
                    // DeleteRunTimeTablesByName shows no message of its own, so this box is the
                    // only report of a failed file delete.
                    blSuccess = false;
                    MessageBox.Show("An error occurred deleting trial database " + tmData.DataFileRef, "Session Deletion",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else
            {
                // Also reached when no exception occurred but the row count was not exactly one.
                // After a database exception the helper has already shown its own box, so the user
                // sees two.
                blSuccess = false;
                MessageBox.Show("An error occurred deleting trial database entries for " + tmData.DataFileRef, "Session Deletion",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            
            return blSuccess;
        }

        /// <summary>
        /// Delete the entry for a trial from the trial manager table
        /// </summary>
        /// <param name="nTrialRef">Trial number of the entry</param>
        /// <returns>true if exactly one entry was deleted</returns>
        private bool DeleteTrialManagerEntryByNumber(int nTrialRef)
        {
            bool blDeleteSuccess = false;
            // Reset here because the shared connection may still point at a trial database from an
            // earlier paged read.
            cnSRMSdBase.ConnectionString = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.RealTimeConnectionString(strManagerFileName);
            OleDbCommand cmTrialDelete = new OleDbCommand();

            try
            {
                cmTrialDelete.CommandText = "DELETE * FROM [RealTimeTrialManager]  WHERE ([TrialNo] = " + nTrialRef + " )";
                cmTrialDelete.Connection = cnSRMSdBase;
                cmTrialDelete.CommandType = CommandType.Text;
                cnSRMSdBase.Open();
                int nrecs = cmTrialDelete.ExecuteNonQuery();
                cnSRMSdBase.Close();
                // Zero rows (unknown trial number) and several rows (duplicate trial numbers) both
                // give false, although in the duplicate case the rows have already been deleted.
                if (nrecs == 1)
                {
                    blDeleteSuccess = true;
                }
                else
                {
                    blDeleteSuccess = false;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("A database error has occurred deleting records from the Real Time Trial Manager table:\n" +
                    er.Message + "\nSQL:" + cmTrialDelete.CommandText,
                    "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                blDeleteSuccess = false;
            }
            finally
            {
                // Covers the path where ExecuteNonQuery throws before the explicit Close above
                // runs.
                if (cnSRMSdBase.State == ConnectionState.Open) cnSRMSdBase.Close();
                cmTrialDelete.Dispose();
            }
            return blDeleteSuccess;
        }
        
        #endregion

        #region | Helper functions |
        /// <summary>
        /// Get Entries from the Trial manager table
        /// </summary>
        /// <param name="alTrialNames"></param>
        /// <returns>true if successful</returns>
        public bool GetTrialManagerEntries(ArrayList alTrialNames)
        {
            bool blReadSuccess = false;
            // Cleared before reading, so on failure the caller may receive a partly filled list
            // alongside the false return.
            alTrialNames.Clear();
            cnSRMSdBase.ConnectionString = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.RealTimeConnectionString(strManagerFileName);
            OleDbCommand cmRTData = new OleDbCommand();
            OleDbDataReader drRTData = null;
            // The reader below reads columns by position, so the order of this select list must
            // match the indexes 0 to 14 used there. Rows come back grouped by serial number, then
            // by start date.
            cmRTData.CommandText = @"SELECT [TrialNo],  [SerialNo] ,  [RecordDateStart],  [RecordDateEnd],  [SamplesTaken],  [SampleRate],  [Detectors] ,  [CalFileRef],  [SetupFileRef],  [DataFileRef] ,  [EntryDate],  [TrialName],  [Notes] , [ModelType],  [VideoFileRef]  FROM [RealTimeTrialManager]  ORDER BY [SerialNo], [RecordDateStart]";
            cmRTData.Connection = cnSRMSdBase;
            cmRTData.CommandType = CommandType.Text;

            try
            {
                cnSRMSdBase.Open();
                drRTData = cmRTData.ExecuteReader();
                while (drRTData.Read())
                {
                    // A NULL column leaves that property at whatever value a new TrialDataSummary
                    // holds, rather than rejecting the row.
                    TrialDataSummary tmInfo = new TrialDataSummary();
                    if (!drRTData.IsDBNull(0)) tmInfo.TrialNo = drRTData.GetInt32(0);
                    if (!drRTData.IsDBNull(1)) tmInfo.SerialNo = drRTData.GetInt32(1);
                    if (!drRTData.IsDBNull(2)) tmInfo.FirstRecordDateTime = drRTData.GetDateTime(2);
                    if (!drRTData.IsDBNull(3)) tmInfo.LastRecordDateTime = drRTData.GetDateTime(3);
                    if (!drRTData.IsDBNull(4)) tmInfo.NoOfDataRecords = drRTData.GetInt32(4);
                    if (!drRTData.IsDBNull(5)) tmInfo.SampleRate = drRTData.GetInt32(5);
                    if (!drRTData.IsDBNull(6)) tmInfo.NoOfDetectors = drRTData.GetInt32(6);
                    if (!drRTData.IsDBNull(7)) tmInfo.CalFileRef = drRTData.GetInt32(7);
                    if (!drRTData.IsDBNull(8)) tmInfo.SetupFileRef = drRTData.GetInt32(8);
                    if (!drRTData.IsDBNull(9)) tmInfo.DataFileRef = drRTData.GetString(9).Trim();
                    if (!drRTData.IsDBNull(10)) tmInfo.ManagerEntryDate = drRTData.GetDateTime(10);
                    if (!drRTData.IsDBNull(11)) tmInfo.TrialName = drRTData.GetString(11).Trim();
                    if (!drRTData.IsDBNull(12)) tmInfo.TrialNotes = drRTData.GetString(12).Trim();
                    if (!drRTData.IsDBNull(13)) tmInfo.ModelType = drRTData.GetString(13).Trim();
                    if (!drRTData.IsDBNull(14)) tmInfo.VideoFileRef = drRTData.GetInt32(14);
                    alTrialNames.Add(tmInfo);
                }
                // An empty table still counts as success, with an empty list.
                blReadSuccess = true;
            }
            catch (Exception er)
            {
                MessageBox.Show("A database error has occurred reading the Real Time Trial Manager table:\n" + er.Message + "\nSQL:" + cmRTData.CommandText, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                blReadSuccess = false;
            }
            finally
            {
                if (drRTData != null) drRTData.Close();
                if (cnSRMSdBase.State == ConnectionState.Open) cnSRMSdBase.Close();
                cmRTData.Dispose();
            }
            return blReadSuccess;
        }

        /// <summary>
        /// Read the configuration file string of the given number and type
        /// </summary>
        /// <param name="nRef">Configuration number</param>
        /// <param name="eConfigType">The type of configuration file</param>
        /// <param name="strConfigString">Config file string</param>
        /// <returns></returns>
        public bool GetConfigFileParameters(int nRef, ConfigType eConfigType, ref string strConfigString)
        {
            bool blReadSuccess = false;
            // Cleared up front so the caller sees an empty string if no row matches, if the stored
            // value is NULL, or if the read fails.
            strConfigString = "";
            cnSRMSdBase.ConnectionString = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.RealTimeConnectionString(strManagerFileName);
            OleDbCommand cmRTData = new OleDbCommand();
            OleDbDataReader drRTData = null;
            cmRTData.CommandText = "SELECT [ConfigFileString]" +
                "FROM [RealTimeConfigFiles] " +
                "WHERE ([ConfigNo] = " + nRef + "  AND [ConfigType] = '" + eConfigType.ToString() + "' )";
            cmRTData.Connection = cnSRMSdBase;
            cmRTData.CommandType = CommandType.Text;

            try
            {
                cnSRMSdBase.Open();
                drRTData = cmRTData.ExecuteReader();
                // Only the first matching row is used; both paths leave the loop after one row. A
                // NULL value leaves the string empty but still returns true.
                while (drRTData.Read())
                {
                    if (drRTData.IsDBNull(0))
                        break;
                    strConfigString = drRTData.GetString(0).Trim();
                    break;
                }
                // Returning true does not mean a row was found. A missing configuration comes back
                // as true with an empty string.
                blReadSuccess = true;
            }
            catch (Exception er)
            {
                MessageBox.Show("A database error has occurred reading the Real Time Configuration file table:\n" + er.Message + "\nSQL:" + cmRTData.CommandText, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                blReadSuccess = false;
            }
            finally
            {
                if (drRTData != null) drRTData.Close();
                if (cnSRMSdBase.State == ConnectionState.Open) cnSRMSdBase.Close();
                cmRTData.Dispose();
            }
            return blReadSuccess;
        }

        /// <summary>
        /// Update trial notes within the trial manager file
        /// </summary>
        /// <param name="nTmEntryRef"></param>
        /// <param name="strTrialName"></param>
        /// <param name="strNotes"></param>
        /// <returns></returns>
        public bool UpdateTrialNotes(int nTmEntryRef, string strTrialName, string strNotes)
        {
            bool blUpdateSuccess = false;
            cnSRMSdBase.ConnectionString = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.RealTimeConnectionString(strManagerFileName);
            OleDbCommand cmTrialUpdate = new OleDbCommand();
            // The trial number is joined into the text directly, while the notes and name are
            // bound as parameters.
            cmTrialUpdate.CommandText = "UPDATE [RealTimeTrialManager] " +
                "SET  [Notes] = ? , [TrialName] = ?  " +
                "WHERE ([TrialNo] =  " + nTmEntryRef + ")";
            // OleDb binds parameters by position, not by name, so these two must be added in the
            // same order as the ? markers: Notes first, then TrialName. Null inputs are stored as
            // empty strings.
            cmTrialUpdate.Parameters.AddWithValue("@Notes", strNotes ?? "");
            cmTrialUpdate.Parameters.AddWithValue("@TrialName", strTrialName ?? "");
            cmTrialUpdate.Connection = cnSRMSdBase;
            cmTrialUpdate.CommandType = CommandType.Text;

            try
            {
                cnSRMSdBase.Open();
                int nrecs = cmTrialUpdate.ExecuteNonQuery();
                cnSRMSdBase.Close();
                // As with the delete, the result is true only when exactly one row matched the
                // trial number.
                if (nrecs == 1)
                {
                    blUpdateSuccess = true;
                }
                else
                {
                    blUpdateSuccess = false;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("A database error has occurred updating records into the Real Time Trial Manager table:\n" +
                    er.Message + "\nSQL:" + cmTrialUpdate.CommandText,
                    "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                blUpdateSuccess = false;
            }
            finally
            {
                if (cnSRMSdBase.State == ConnectionState.Open) cnSRMSdBase.Close();
                cmTrialUpdate.Dispose();
            }
            return blUpdateSuccess;
        }

        /// <summary>
        /// Reads one page of detector count records from a trial's own database into the list,
        /// skipping any record with a NULL column. Returns false, with a message shown, on a
        /// database error.
        /// </summary>
        public bool GetPagedDetectorRunDetails(RunDataPage rdPage, ArrayList alDetRunData)
        {
            bool blReadSuccess = false;
            alDetRunData.Clear();
            // Unlike the other methods, this opens the per-trial database named by the page's
            // TrialName, not the manager file.
            cnSRMSdBase.ConnectionString = ED2_RealTimeDataAccess.RealTimeDataBaseConnection.RealTimeConnectionString(rdPage.TrialName);
            OleDbCommand cmRTData = new OleDbCommand();
            OleDbDataReader drRTData = null;
            // BETWEEN includes both ends, so StartNum 101 and EndNum 200 ask for up to 100
            // records, numbered 101 through 200, in record order.
            cmRTData.CommandText = " SELECT [RecordNo],  [RecordDate],  [D1Count],  [D2Count]  FROM [RealTimeTrialData]  WHERE ( [RecordNo] BETWEEN " + rdPage.StartNum + " AND " + rdPage.EndNum + " )  ORDER BY [RecordNo]";
            cmRTData.Connection = cnSRMSdBase;
            cmRTData.CommandType = CommandType.Text;

            try
            {
                cnSRMSdBase.Open();
                drRTData = cmRTData.ExecuteReader();
                while (drRTData.Read())
                {
                    DataRecord drRecord = new DataRecord();
                    // Starts true, and any NULL column among the four sets it false. Such a record
                    // is dropped rather than added with partial data, so the list can hold fewer
                    // entries than the range asks for.
                    drRecord.Valid = true;
                    if (!drRTData.IsDBNull(0)) drRecord.RecordNo = drRTData.GetInt32(0); else drRecord.Valid = false;
                    if (!drRTData.IsDBNull(1)) drRecord.SampleDateTime = drRTData.GetDateTime(1); else drRecord.Valid = false;
                    if (!drRTData.IsDBNull(2)) drRecord.Detector1Counts = drRTData.GetInt32(2); else drRecord.Valid = false;
                    if (!drRTData.IsDBNull(3)) drRecord.Detector2Counts = drRTData.GetInt32(3); else drRecord.Valid = false;
                    if (drRecord.Valid) alDetRunData.Add(drRecord);
                }
                // Success even when no records fall in the range.
                blReadSuccess = true;
            }
            catch (Exception er)
            {
                MessageBox.Show("A database error has occurred reading the Rela Time Trial Run table:\n" + er.Message + "\nSQL:" + cmRTData.CommandText, "ED3 Database Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                blReadSuccess = false;
            }
            finally
            {
                if (drRTData != null) drRTData.Close();
                if (cnSRMSdBase.State == ConnectionState.Open) cnSRMSdBase.Close();
                cmRTData.Dispose();
            }
            return blReadSuccess;
        }

        /// <summary>
        /// Delete the real time database file identified by the trial name
        /// </summary>
        /// <param name="strTrialName"></param>
        /// <returns></returns>
        private bool DeleteRunTimeTablesByName(string strTrialName)
        {
            bool blSuccess = false;
            // The directory and the name are joined with no separator added, and ".mdb" is
            // appended. The name comes from the trial's DataFileRef.
            string strPartFileName = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory() + strTrialName + ".mdb";
            try
            {
                // A file that is already absent is treated as deleted, so this step succeeds when
                // it is repeated.
                if (File.Exists(strPartFileName))
                    File.Delete(strPartFileName);
                blSuccess = true;
            }
            catch
            {
                // Any exception, such as the file being in use, is reduced to false here without a
                // message. The caller reports the failure.
                blSuccess = false;
            }
            return blSuccess;
        }

        
        #endregion
    }
}
