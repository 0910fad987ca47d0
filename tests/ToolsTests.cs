/*
 * Tests of the file classes in IxdaVo.Ed2_Tools. Calibration and setup files are written by the
 * two helpers, read back into fresh instances, and then checked to fail after a single-character
 * edit. The same files plus a generated records file are packed into a data file, which is loaded
 * back as trials. Each test writes into its own folder from TestSupport.NewFolder, and file paths
 * are built by plain concatenation, so the folder strings are used as ending in a separator.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using IxdaVo.Ed2_Tools;
using Xunit;

namespace Ed3Tests
{
	public class ToolsTests
	{
		/// <summary>
		/// Fills every field the round-trip test reads back. The pin is computed from the same
		/// serial, so a later load has a matching pair for CheckPinCode. Asserting the create here
		/// fails the calling test at the write instead of at a later load.
		/// </summary>
		private static CalibrationFile WriteCalibrationFile(string strDir, string strSerialNo)
		{
			CalibrationFile cal = new CalibrationFile();
			cal.FullPath = strDir;
			cal.SerialNo = strSerialNo;
			cal.ModelType = "ED3-B";
			cal.NoOfDetectors = "002";
			cal.PinCode = cal.CalcEd2PinCode(strSerialNo);
			cal.CalDate = "20260102";
			Assert.True(cal.CreateCalibrationFile());
			return cal;
		}

		/// <summary>
		/// SampleTime is written as padded text; the round-trip test parses it back to the number
		/// 10, so padding width does not matter there.
		/// </summary>
		private static SetupFile WriteSetupFile(string strDir)
		{
			SetupFile setup = new SetupFile();
			setup.FullPath = strDir;
			setup.UserText = "Bench test user";
			setup.SampleTime = "010";
			setup.UkTimeFormat = false;
			Assert.True(setup.CreateSetupFile());
			return setup;
		}

		[Fact]
		public void CalibrationFileRoundTripsAndItsPinChecks()
		{
			string strDir = TestSupport.NewFolder();
			WriteCalibrationFile(strDir, "1234");

			CalibrationFile read = new CalibrationFile();
			read.FullPath = strDir;
			Assert.True(read.LoadCalibrationFile());
			Assert.Equal("1234", read.SerialNo);
			Assert.Equal("ED3-B", read.ModelType);
			Assert.Equal("002", read.NoOfDetectors);
			Assert.Equal("20260102", read.CalDate);
			// The pin is checked both as computed now and as stored in the file, so the
			// calculation and the round trip of its result are both covered.
			Assert.Equal("5610", read.CalcEd2PinCode("1234"));
			Assert.Equal("5610", read.PinCode);
			Assert.True(read.CheckPinCode());
		}

		[Fact]
		public void SetupFileRoundTrips()
		{
			string strDir = TestSupport.NewFolder();
			WriteSetupFile(strDir);

			SetupFile read = new SetupFile();
			read.FullPath = strDir;
			Assert.True(read.LoadSetupFile());
			// The comparison trims, so padding around the loaded text does not count as a
			// difference.
			Assert.Equal("Bench test user", read.UserText.Trim());
			Assert.Equal(10, int.Parse(read.SampleTime));
			Assert.False(read.UkTimeFormat);
		}

		[Fact]
		public void AChangedCharacterFailsTheChecksum()
		{
			string strDir = TestSupport.NewFolder();
			WriteCalibrationFile(strDir, "1234");
			WriteSetupFile(strDir);
			foreach (string strName in new string[] { "CAL.TXT", "SETUP.TXT" })
			{
				string strText = File.ReadAllText(strDir + strName);
				// Swaps character 12 for 'X', or for 'Y' when it already is 'X', so the text
				// always changes in exactly one place and keeps its length; both loads below must
				// then reject the file.
				File.WriteAllText(strDir + strName, strText.Substring(0, 12) + (strText[12] == 'X' ? 'Y' : 'X') + strText.Substring(13));
			}

			CalibrationFile cal = new CalibrationFile();
			cal.FullPath = strDir;
			Assert.False(cal.LoadCalibrationFile());
			SetupFile setup = new SetupFile();
			setup.FullPath = strDir;
			Assert.False(setup.LoadSetupFile());
		}

		[Fact]
		public void GeneratedRecordsAndDataFileReadBackWithTheirTrials()
		{
			TestSupport.UseDataFolder("ed3-datalayer");
			string strDir = TestSupport.NewFolder();
			WriteCalibrationFile(strDir, "0042");
			WriteSetupFile(strDir);

			// The records file's path is otherwise chosen in a save dialog (SelectDataRecordsFile).
			DataRecordsFile records = new DataRecordsFile();
			// GetField looks the private field up by name, so renaming that field makes this line
			// throw on a null FieldInfo.
			typeof(DataRecordsFile).GetField("strFilePathAndName", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(records, strDir + "RECORDS.TXT");
			records.NumOfRecords = 5;
			records.IncrementCountBy = 3;
			records.SampleTime = 10;
			records.SampleEndDateTime = new DateTime(2026, 3, 4, 10, 0, 0);
			records.Detector1Counts = "100";
			records.Detector2Counts = "200";
			bool bCreated = false;
			// The event passes the success flag as its sender.
			records.eventFileCreated += delegate(object sender, EventArgs e) { bCreated = (bool)sender; };
			records.CreateDataRecordsFile();
			Assert.True(bCreated);
			// Each record takes 512 bytes: 5 records give 2560 bytes.
			Assert.Equal(5 * 512, new FileInfo(strDir + "RECORDS.TXT").Length);

			// Two copies of the CAL, SETUP, RECORDS group, each closed by a "Trial Separator"
			// entry; that entry is what splits the data file into the two trials read back below.
			ArrayList files = new ArrayList();
			foreach (int nTrial in new int[] { 1, 2 })
			{
				files.Add(strDir + "CAL.TXT");
				files.Add(strDir + "SETUP.TXT");
				files.Add(strDir + "RECORDS.TXT");
				files.Add("Trial Separator");
			}
			string strCard = Directory.CreateDirectory(strDir + "card").FullName + "/";
			DataFile data = new DataFile();
			data.FullPath = strCard;
			data.FileList = files;
			data.FileMbSize = 1;
			bool bDataCreated = false;
			data.eventFileCreated += delegate(object sender, EventArgs e) { bDataCreated = (bool)sender; };
			data.CreateDataFile();
			Assert.True(bDataCreated);
			// With FileMbSize 1 the data file is padded to at least 1 MiB.
			Assert.True(new FileInfo(strCard + "DATA.TXT").Length >= 1024 * 1024);

			DataFile read = new DataFile();
			read.FullPath = strCard;
			read.StoreData = true;
			// StoreData makes the reader keep each trial's DataRecords, not just its summary.
			read.LoadDataFile();
			Assert.Equal(2, read.TrialsData.Count);
			foreach (DataTrial trial in read.TrialsData)
			{
				Assert.Equal(42, trial.TrialDataSummary.SerialNo);
				Assert.Equal(5, trial.TrialDataSummary.NoOfDataRecords);
				Assert.Equal(new DateTime(2026, 3, 4, 10, 0, 0), trial.TrialDataSummary.FirstRecordDateTime);
				// 5 records at SampleTime 10 span 4 intervals: the last is 40 s after the first.
				Assert.Equal(new DateTime(2026, 3, 4, 10, 0, 40), trial.TrialDataSummary.LastRecordDateTime);
				Assert.Equal(5, trial.DataRecords.Count);
			}

			// A file that ends on its last record, read by a reader whose last load stopped at an
			// unrecognised record: the trial holds each of its records once.
			File.WriteAllText(strDir + "NOTES.TXT", "Bench notes");
			// With size 0 and no separator, the unrecognised notes file is the last entry, and
			// that load yields no trials; the next file ends on its last record.
			data.FileMbSize = 0;
			data.FileList = new ArrayList(new string[] { strDir + "CAL.TXT", strDir + "SETUP.TXT", strDir + "RECORDS.TXT", strDir + "NOTES.TXT" });
			data.CreateDataFile();
			read.LoadDataFile();
			Assert.Empty(read.TrialsData);
			data.FileList = new ArrayList(new string[] { strDir + "CAL.TXT", strDir + "SETUP.TXT", strDir + "RECORDS.TXT" });
			data.CreateDataFile();
			Assert.True(bDataCreated);
			// The five 512-byte records plus one 512-byte block for each of the two configuration
			// files give 7 * 512.
			Assert.Equal(7 * 512, new FileInfo(strCard + "DATA.TXT").Length);
			read.LoadDataFile();
			Assert.Single(read.TrialsData);
			Assert.Equal(5, ((DataTrial)read.TrialsData[0]).DataRecords.Count);
		}
	}
}
