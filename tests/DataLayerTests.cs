/*
 * Drives the card store and the real-time store end to end on SQLite files in a per-process
 * temporary folder. Each test creates the databases and writes a trial's manager entry, config
 * references and data rows through the access classes. It then opens the files directly with
 * SqliteConnection to check what was stored, and erases everything with ReInitialiseAllDatabases
 * while a WinForms timer confirms the deletion box. The static constructor sets ED3_WORKING_DIR
 * before the tests touch either store. Helpers build summaries and records with predictable
 * values, check file headers, and answer modal boxes while a call blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IxdaVo.Ed2_DataAccess;
using IxdaVo.ED2_RealTimeDataAccess;
using IxdaVo.Ed2_Tools;
using Mono.Data.Sqlite;
using Xunit;

namespace Ed3Tests
{
	/// <summary>
	/// The card and real-time stores fix their database folders once per process (static
	/// constructors), and ReInitialiseAllDatabases erases them: every test class that uses either
	/// store joins this collection, so they never run at the same time.
	/// </summary>
	[CollectionDefinition("Ed3 data folder")]
	public class Ed3DataFolderCollection
	{
	}

	[Collection("Ed3 data folder")]
	public class DataLayerTests
	{
		/// <summary>
		/// UseDataFolder sets ED3_WORKING_DIR only when it is still unset. If another class set it
		/// earlier, the stores use that earlier folder and the "ed3-datalayer" folder stays empty.
		/// </summary>
		static DataLayerTests()
		{
			TestSupport.UseDataFolder("ed3-datalayer");
		}

		// The real-time store, in the order the controller uses it (IxdaVo.Ed2_RealTimeDataController/FormRealDataController.cs).
		[Fact]
		public void RealTimeTrialIsStoredFromStartToEnd()
		{
			// Collects the title of every modal box answered by AnswerDialogs, so later asserts
			// can check exactly which boxes appeared.
			List<string> lstDialogs = new List<string>();
			RealTimeDataBaseCreation crCreation = new RealTimeDataBaseCreation();
			Assert.True(crCreation.CheckForEd2RealTimeDataBases());
			crCreation.Dispose();
			// The directory is joined to file names by plain concatenation in FilePath, so it has
			// to end in a separator.
			string strDir = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory();
			string strManager = FilePath(strDir, "Ed3RealTimeManager");
			// Proves that the manager, despite its .mdb name, is a SQLite database.
			AssertSqliteFile(strManager);

			TrialDataSummary tdSummary = NewSummary(4711, new DateTime(2024, 12, 13, 17, 41, 5));
			Assert.True(RealTimeDatabaseAccess.InsertRealTimeTrialManagerEntry(tdSummary));
			int nTrialNo = RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(tdSummary);
			Assert.True(nTrialNo > 0);

			int nCalRef = RealTimeConfigReference("CAL 4711 " + nTrialNo, ConfigType.CAL);
			int nSetupRef = RealTimeConfigReference("SETUP 4711 " + nTrialNo, ConfigType.SETUP);
			Assert.True(nCalRef > 0 && nSetupRef > 0 && nCalRef != nSetupRef);
			Assert.Equal(nCalRef, RealTimeConfigReference("CAL 4711 " + nTrialNo, ConfigType.CAL));

			// Zero-pads the trial number to six digits: trial 7 gives
			// "Ed3RealTimeTrialData_000007".
			string strTrial = "Ed3RealTimeTrialData_" + nTrialNo.ToString().PadLeft(6, '0');
			Assert.True(RealTimeDatabaseAccess.CreateRealTimeTrialDataDatabase(strTrial));
			tdSummary.DataFileRef = strTrial;
			// Links the manager row to the data file name and the setup and calibration references
			// once the data database exists.
			Assert.True(RealTimeDatabaseAccess.UpdateRealTimeTrialManagerReferences(nTrialNo, strTrial, nSetupRef, nCalRef, 0));

			// Rows inserted with true go to the connection opened here, and that connection must
			// be closed before the single-row insert below, which passes false.
			Assert.True(RealTimeDatabaseAccess.OpenRealTimeTrialDataTable(strTrial));
			// Three records at 0, 10 and 20 seconds after the start, with Detector1Counts 100, 101
			// and 102.
			for (int i = 0; i < 3; i++)
				Assert.True(RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(NewRecord(tdSummary.FirstRecordDateTime.AddSeconds(10 * i), i), true));
			Assert.True(RealTimeDatabaseAccess.CloseRealTimeTrialDataTable());
			// The controller stores each live sample on its own connection.
			Assert.True(RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(NewRecord(tdSummary.FirstRecordDateTime.AddSeconds(30), 3), false));

			tdSummary.LastRecordDateTime = tdSummary.FirstRecordDateTime.AddSeconds(40);
			// FirstRecordDateTime is unchanged, so the summary still finds the same manager row.
			Assert.True(RealTimeDatabaseAccess.UpdateTrialAsCompleted(RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(tdSummary), tdSummary));
			// 4 = three rows on the opened connection plus one on its own connection.
			Assert.Equal(4, RealTimeDatabaseAccess.GetTrialRecordCount(strTrial));

			using (SqliteConnection cn = OpenFile(strManager))
			using (SqliteCommand cmd = new SqliteCommand("SELECT SamplesTaken, CalFileRef, SetupFileRef, DataFileRef, TrialInProgress, RecordDateEnd FROM RealTimeTrialManager WHERE TrialNo = " + nTrialNo, cn))
			using (SqliteDataReader rdr = cmd.ExecuteReader())
			{
				Assert.True(rdr.Read());
				// SamplesTaken equals the four rows written across both connections.
				Assert.Equal(4L, rdr.GetInt64(0));
				Assert.Equal(nCalRef, (int)rdr.GetInt64(1));
				Assert.Equal(nSetupRef, (int)rdr.GetInt64(2));
				Assert.Equal(strTrial, rdr.GetString(3).Trim());
				// TrialInProgress is compared as trimmed text "False", not as a boolean.
				Assert.Equal("False", rdr.GetString(4).Trim());
				Assert.Equal(tdSummary.LastRecordDateTime, rdr.GetDateTime(5));
			}
			// Sorting by RecordDate descending puts the last sample (30 s) first.
			using (SqliteConnection cn = OpenFile(FilePath(strDir, strTrial)))
			using (SqliteCommand cmd = new SqliteCommand("SELECT RecordNo, RecordDate, D1Count, Enabled FROM RealTimeTrialData ORDER BY RecordDate DESC", cn))
			using (SqliteDataReader rdr = cmd.ExecuteReader())
			{
				Assert.True(rdr.Read());
				// RecordNo 4 shows that numbering continues across the two connections; D1Count
				// 103 = 100 + index 3.
				Assert.Equal(4L, rdr.GetInt64(0));
				Assert.Equal(tdSummary.FirstRecordDateTime.AddSeconds(30), rdr.GetDateTime(1));
				Assert.Equal(103, rdr.GetInt32(2));
				Assert.True(rdr.GetBoolean(3));
			}

			// A second trial takes the next number, and a missing manager table is added again.
			DropTable(strManager, "RealTimeConfigFiles");
			Assert.True(new RealTimeDataBaseCreation().CheckForEd2RealTimeDataBases());
			Assert.Equal(0, RealTimeDatabaseAccess.GetRealTimeConfigFileReference("CAL 4711 " + nTrialNo, ConfigType.CAL));
			Assert.True(RealTimeConfigReference("CAL 4711 " + nTrialNo, ConfigType.CAL) > 0);

			// ReInitialiseAllDatabases asks once for confirmation, and the box is answered Yes.
			Assert.True(AnswerDialogs(() => new RealTimeDataBaseCreation().ReInitialiseAllDatabases(), DialogResult.Yes, lstDialogs));
			Assert.Equal(new[] { "Confirm File Deletion" }, lstDialogs);
			// Only the manager file is left; both sides use forward slashes because FilePath
			// replaces backslashes.
			Assert.Equal(new[] { strManager.Replace('\\', '/') }, Directory.GetFiles(strDir.Replace('\\', '/')));
			// The manager is recreated empty, so the earlier summary no longer finds a row.
			Assert.Equal(0, RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(tdSummary));
			AssertSqliteFile(strManager);
		}

		// The card store, in a culture that writes day before month.
		[Fact]
		public void CardTrialIsStoredFromStartToEnd()
		{
			// The culture is saved here and restored in finally, so later tests on this thread
			// keep theirs.
			CultureInfo ciBefore = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			try
			{
				List<string> lstDialogs = new List<string>();
				Assert.True(new DataBaseCreation().CheckForEd2DataBases());
				string strDir = DataBaseConnection.GetDatabaseDirectory();
				string strManager = FilePath(strDir, "Ed3Manager");
				AssertSqliteFile(strManager);

				TrialDataSummary tdSummary = NewSummary(815, new DateTime(2025, 3, 14, 9, 26, 53));
				Assert.True(DatabaseAccess.InsertTrialManagerEntry(tdSummary));
				Assert.True(DatabaseAccess.InsertTrialManagerEntry(NewSummary(815, tdSummary.FirstRecordDateTime.AddDays(1))));
				int nTrialNo = DatabaseAccess.GetTrialManagerReference(tdSummary);
				Assert.True(nTrialNo > 0);
				Assert.Equal(nTrialNo + 1, DatabaseAccess.GetTrialManagerReference(NewSummary(815, tdSummary.FirstRecordDateTime.AddDays(1))));

				// Before the insert the name has no reference.
				Assert.Equal(0, DatabaseAccess.GetConfigFileReference("CAL 815", ConfigType.CAL));
				Assert.True(DatabaseAccess.InsertIntoConfigFiles("CAL 815", ConfigType.CAL));
				int nCalRef = DatabaseAccess.GetConfigFileReference("CAL 815", ConfigType.CAL);
				Assert.True(nCalRef > 0);
				// The lookup is keyed by name and type: the same name under SETUP is not found.
				Assert.Equal(0, DatabaseAccess.GetConfigFileReference("CAL 815", ConfigType.SETUP));
				Assert.True(DatabaseAccess.InsertIntoConfigFiles("CAL 815", ConfigType.CAL));
				Assert.Equal(nCalRef, DatabaseAccess.GetConfigFileReference("CAL 815", ConfigType.CAL));

				// Unlike the real-time name, the card trial number is not padded.
				string strTrial = "Ed3TrialData_" + nTrialNo;
				// In the card store the references are set before the data database exists, with 0
				// as the setup reference.
				Assert.True(DatabaseAccess.UpdateTrialManagerReferences(nTrialNo, strTrial, 0, nCalRef));
				Assert.True(DatabaseAccess.CreateTrialDataDatabase(strTrial));
				Assert.True(DatabaseAccess.OpenTrialDataTable(strTrial));
				for (int i = 0; i < 3; i++)
					Assert.True(DatabaseAccess.InsertIntoTrialDataTable(NewRecord(tdSummary.FirstRecordDateTime.AddSeconds(10 * i), i), true));
				Assert.True(DatabaseAccess.CloseTrialDataTable());

				using (SqliteConnection cn = OpenFile(FilePath(strDir, strTrial)))
				using (SqliteCommand cmd = new SqliteCommand("SELECT Count(*), Max(RecordDate), Max(RecordNo) FROM TrialData", cn))
				using (SqliteDataReader rdr = cmd.ExecuteReader())
				{
					Assert.True(rdr.Read());
					Assert.Equal(3L, rdr.GetInt64(0));
					// Max(RecordDate) is read as text: the third record is 09:26:53 + 20 s =
					// 09:27:13.
					Assert.Equal("2025-03-14 09:27:13", rdr.GetString(1));
					// Three rows numbered 1 to 3.
					Assert.Equal(3L, rdr.GetInt64(2));
				}

				Assert.True(AnswerDialogs(() => new DataBaseCreation().ReInitialiseAllDatabases(), DialogResult.Yes, lstDialogs));
				Assert.Equal(new[] { "Confirm File Deletion" }, lstDialogs);
				Assert.Equal(new[] { strManager.Replace('\\', '/') }, Directory.GetFiles(strDir.Replace('\\', '/')));
				Assert.Equal(0, DatabaseAccess.GetTrialManagerReference(tdSummary));
			}
			finally
			{
				// Restored even when an assert above throws.
				Thread.CurrentThread.CurrentCulture = ciBefore;
			}
		}

		// The error paths the code checks: names that are not there fail, as with Jet, and create nothing.
		[Fact]
		public void MissingTrialFilesAndReferencesAreReported()
		{
			List<string> lstDialogs = new List<string>();
			Assert.True(new RealTimeDataBaseCreation().CheckForEd2RealTimeDataBases());
			Assert.True(new DataBaseCreation().CheckForEd2DataBases());
			string strRtDir = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory();
			string strDir = DataBaseConnection.GetDatabaseDirectory();

			Assert.Equal(0, RealTimeDatabaseAccess.GetTrialRecordCount("NoSuchTrial"));
			Assert.Equal(0, RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(NewSummary(99, new DateTime(2020, 1, 2, 3, 4, 5))));
			// Updating a trial number that has no manager row returns false.
			Assert.False(RealTimeDatabaseAccess.UpdateRealTimeTrialManagerReferences(999999, "None", 0, 0, 0));
			Assert.False(RealTimeDatabaseAccess.UpdateTrialAsCompleted(999999, NewSummary(99, DateTime.Now)));
			Assert.Equal(0, DatabaseAccess.GetTrialManagerReference(NewSummary(99, new DateTime(2020, 1, 2, 3, 4, 5))));
			Assert.False(DatabaseAccess.UpdateTrialManagerReferences(999999, "None", 0, 0));
			// None of the failing lookups and updates above shows a box.
			Assert.Empty(lstDialogs);

			// A trial file that already exists is not created again; the current trial is then
			// "Undefined", which does not exist and cannot be opened, while the trial named on
			// opening takes the rows.
			string strTrial = "Ed3RealTimeTrialData_Twice";
			Assert.True(RealTimeDatabaseAccess.CreateRealTimeTrialDataDatabase(strTrial));
			Assert.False(AnswerDialogs(() => RealTimeDatabaseAccess.CreateRealTimeTrialDataDatabase(strTrial), DialogResult.OK, lstDialogs));
			Assert.Equal("Undefined", RealTimeDatabaseAccess.CurrentRealTimeTrialName);
			Assert.True(AnswerDialogs(() => RealTimeDatabaseAccess.OpenRealTimeTrialDataTable(strTrial), DialogResult.OK, lstDialogs));
			// With true, the row goes to the connection opened for strTrial, so that trial counts
			// one row.
			Assert.True(RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(NewRecord(DateTime.Now, 1), true));
			Assert.True(RealTimeDatabaseAccess.CloseRealTimeTrialDataTable());
			Assert.Equal(1, RealTimeDatabaseAccess.GetTrialRecordCount(strTrial));
			Assert.False(AnswerDialogs(() => RealTimeDatabaseAccess.OpenRealTimeTrialDataTable("Undefined"), DialogResult.OK, lstDialogs));
			Assert.False(AnswerDialogs(() => RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(NewRecord(DateTime.Now, 1), false), DialogResult.OK, lstDialogs));

			// The card store: rows kept on a connection that was never opened fail.
			Assert.True(DatabaseAccess.CreateTrialDataDatabase("Ed3TrialData_Closed"));
			Assert.False(AnswerDialogs(() => DatabaseAccess.InsertIntoTrialDataTable(NewRecord(DateTime.Now, 1), true), DialogResult.OK, lstDialogs));
			Assert.False(AnswerDialogs(() => DatabaseAccess.CreateTrialDataDatabase("Ed3TrialData_Closed"), DialogResult.OK, lstDialogs));
			Assert.True(AnswerDialogs(() => DatabaseAccess.OpenTrialDataTable("Ed3TrialData_Closed"), DialogResult.OK, lstDialogs));
			Assert.True(DatabaseAccess.CloseTrialDataTable());
			Assert.False(AnswerDialogs(() => DatabaseAccess.OpenTrialDataTable("Undefined"), DialogResult.OK, lstDialogs));

			// Across all the calls wrapped in AnswerDialogs, six boxes appear, each titled with
			// "Database Error".
			Assert.Equal(6, lstDialogs.Count);
			Assert.All(lstDialogs, s => Assert.Contains("Database Error", s));
			Assert.False(File.Exists(FilePath(strRtDir, "NoSuchTrial")));
			Assert.False(File.Exists(FilePath(strRtDir, "Undefined")));
			Assert.False(File.Exists(FilePath(strDir, "Undefined")));
		}

		/// <summary>
		/// Looks the name up, inserts it only when the lookup gives 0, and looks it up again;
		/// returns 0 when the insert fails.
		/// </summary>
		private static int RealTimeConfigReference(string strConfig, ConfigType eType)
		{
			int nRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strConfig, eType);
			if (nRef == 0 && RealTimeDatabaseAccess.InsertIntoRealTimeConfigFiles(strConfig, eType))
				nRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strConfig, eType);
			return nRef;
		}

		/// <summary>
		/// First and last record times both start at dtStart, so two summaries with the same serial
		/// and start find the same manager row.
		/// </summary>
		private static TrialDataSummary NewSummary(int nSerialNo, DateTime dtStart)
		{
			TrialDataSummary tdSummary = new TrialDataSummary();
			tdSummary.SerialNo = nSerialNo;
			tdSummary.ModelType = "ED3";
			tdSummary.FirstRecordDateTime = dtStart;
			tdSummary.LastRecordDateTime = dtStart;
			tdSummary.SampleRate = 10;
			tdSummary.NoOfDetectors = 2;
			return tdSummary;
		}

		/// <summary>
		/// Counts are 100 + index and 200 + index, so a stored count shows which record it came
		/// from: index 3 gives 103 and 203.
		/// </summary>
		private static DataRecord NewRecord(DateTime dtSample, int nIndex)
		{
			DataRecord drRecord = new DataRecord();
			drRecord.SampleDateTime = dtSample;
			drRecord.Detector1Counts = 100 + nIndex;
			drRecord.Detector2Counts = 200 + nIndex;
			return drRecord;
		}

		private static string FilePath(string strDir, string strName)
		{
			// Example: "/tmp/x/" and "Ed3Manager" give "/tmp/x/Ed3Manager.mdb"; strDir must
			// already end in a separator.
			return (strDir + strName + ".mdb").Replace('\\', '/');
		}

		private static void AssertSqliteFile(string strFile)
		{
			// A SQLite database begins with the 16-byte text "SQLite format 3" followed by a NUL.
			byte[] arrHeader = new byte[16];
			using (FileStream fs = File.OpenRead(strFile))
				fs.Read(arrHeader, 0, 16);
			Assert.Equal("SQLite format 3\0", System.Text.Encoding.ASCII.GetString(arrHeader));
		}

		private static SqliteConnection OpenFile(string strFile)
		{
			// FailIfMissing=True makes opening a missing file throw instead of creating an empty
			// database, so these checks never create files.
			SqliteConnection cn = new SqliteConnection("Data Source=" + strFile + ";FailIfMissing=True");
			cn.Open();
			return cn;
		}

		private static void DropTable(string strFile, string strTable)
		{
			using (SqliteConnection cn = OpenFile(strFile))
			using (SqliteCommand cmd = new SqliteCommand("DROP TABLE " + strTable, cn))
				cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Runs fnBody while a WinForms timer answers each message box that it opens, noting the captions.
		/// </summary>
		private static T AnswerDialogs<T>(Func<T> fnBody, DialogResult drAnswer, List<string> lstCaptions)
		{
			// WinForms timer ticks run on this thread's message loop, which the modal box pumps
			// while fnBody is blocked in it. Disposing the timer on return stops the answering.
			using (System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer())
			{
				tmr.Interval = 50;
				tmr.Tick += (s, e) =>
				{
					// Works on a copy because setting DialogResult closes the form and changes
					// Application.OpenForms during the loop.
					foreach (Form frm in new List<Form>(GetOpenForms()))
					{
						if (frm.Modal && frm.Visible)
						{
							lstCaptions.Add(frm.Text);
							// Setting DialogResult on a modal form ends its ShowDialog with that
							// answer.
							frm.DialogResult = drAnswer;
						}
					}
				};
				// The timer is started before fnBody runs, because fnBody does not return until
				// its box is answered.
				tmr.Start();
				return fnBody();
			}
		}

		private static IEnumerable<Form> GetOpenForms()
		{
			// Yields the non-generic OpenForms as typed Forms so that they can be copied into a
			// List<Form>.
			foreach (Form frm in Application.OpenForms)
				yield return frm;
		}
	}
}
