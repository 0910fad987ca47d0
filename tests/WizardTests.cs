/*
 * Drives the card-initialisation wizard end to end on card folders in a temporary area, then
 * checks what it left on the card or in the Sqlite stores. NewCards sets the environment the
 * wizard's drive list reflects, namely the card folders, the card size and the supervisor
 * password, and WriteCard fills each card with calibration, setup and data files. Every test runs
 * its body through TestSupport.RunSta, opens a Wizard, which logs in and waits for the first page,
 * then steps through pages with Analyse, Choose, Click and Finish. The environment variables are
 * process-wide, so each NewCards call replaces the cards and settings of the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_Wizard;
using Mono.Data.Sqlite;
using Xunit;

namespace Ed3Tests
{
	/// <summary>
	/// The card wizard driven through its window as a host opens it: the login, then the
	/// pages as the frame joins them, on card folders (ED3_CARD_FOLDERS) written with the tools
	/// library's own file classes. Message boxes and the login box are answered from a WinForms timer.
	/// </summary>
	public class WizardTests
	{
		/// <summary>
		/// Set as the supervisor password by NewCards and typed in by the login answerer; a Wizard
		/// given any other string is refused.
		/// </summary>
		private const string PASSWORD = "wizard-test";

		#region Cards

		/// <summary>
		/// New empty card folders in a new folder, listed in ED3_CARD_FOLDERS.
		/// </summary>
		private static string[] NewCards(double dCardMb, params string[] astrNames)
		{
			// Points the stores at the shared data folder that uploads go to, then makes a new
			// work folder to hold the cards.
			TestSupport.UseDataFolder("ed3-datalayer");
			string strWork = TestSupport.NewFolder();
			string[] astrCards = new string[astrNames.Length];
			for (int i = 0; i < astrNames.Length; i++)
			{
				// Each card path is the work folder plus its name, so the names passed must be
				// distinct.
				astrCards[i] = strWork + astrNames[i];
				Directory.CreateDirectory(astrCards[i]);
			}
			// Folders are joined with ':'; the drive entry text shows this whole string, as the
			// refusal test checks.
			Environment.SetEnvironmentVariable("ED3_CARD_FOLDERS", string.Join(":", astrCards));
			// Invariant culture keeps the decimal point, so 0.5 is written as "0.5" even under a
			// comma culture.
			Environment.SetEnvironmentVariable("ED3_CARD_SIZE_MB", dCardMb.ToString(System.Globalization.CultureInfo.InvariantCulture));
			Environment.SetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD", PASSWORD);
			return astrCards;
		}

		/// <summary>
		/// Writes CAL.TXT, SETUP.TXT and a DATA.TXT of the given size holding the given trials
		/// (each its calibration, setup, records and a separator) on the card.
		/// </summary>
		private static void WriteCard(string strCard, string strSerialNo, bool bValidPin, double dDataMb, params int[] anTrialRecords)
		{
			string strRoot = strCard + "/";
			CalibrationFile cal = new CalibrationFile();
			cal.FullPath = strRoot;
			cal.SerialNo = strSerialNo;
			// A valid pin comes from CalcEd2PinCode on the serial; otherwise a fixed pin is
			// written.
			cal.PinCode = bValidPin ? cal.CalcEd2PinCode(strSerialNo) : "0000";
			Assert.True(cal.CreateCalibrationFile());
			SetupFile setup = new SetupFile();
			setup.FullPath = strRoot;
			Assert.True(setup.CreateSetupFile());

			ArrayList alFiles = new ArrayList();
			for (int t = 0; t < anTrialRecords.Length; t++)
			{
				// Records files sit beside the card folder, not in it, so only what DataFile
				// writes reaches the card.
				string strRecords = Path.GetDirectoryName(strCard) + "/records" + t + ".dat";
				using (StreamWriter sw = new StreamWriter(strRecords))
				{
					for (int r = 0; r < anTrialRecords[t]; r++)
					{
						DataRecord rec = new DataRecord();
						// Trial t starts t days after the first, its records 10 s apart, with
						// detector 1 counts 100 + r.
						rec.SampleDateTime = new DateTime(2026, 3, 1 + t, 9, 0, 0).AddSeconds(10 * r);
						rec.Detector1Counts = 100 + r;
						string strBody = rec.CreateDataRecordString(1);
						// Each record is a three-digit body length, the checksum string and the
						// body, padded to 512 characters; a 45-character body starts "045".
						sw.Write((strBody.Length.ToString("000") + StringUtilities.CalcCheckSumString(strBody) + strBody).PadRight(512));
					}
				}
				// Four entries per trial in this order, ending with the "Trial Separator" marker;
				// a card with no trials gets an empty list.
				alFiles.AddRange(new string[] { strRoot + "CAL.TXT", strRoot + "SETUP.TXT", strRecords, "Trial Separator" });
			}
			bool bCreated = false;
			DataFile data = new DataFile();
			// Success is reported through the event's sender as a bool; the assert fails if the
			// event never fires or reports false.
			data.eventFileCreated += delegate(object obj, EventArgs e) { bCreated = (bool)obj; };
			data.FileList = alFiles;
			data.FileMbSize = dDataMb;
			data.FullPath = strRoot;
			data.CreateDataFile();
			Assert.True(bCreated);
		}

		private static CalibrationFile ReadCal(string strCard)
		{
			CalibrationFile cal = new CalibrationFile();
			cal.FullPath = strCard + "/";
			Assert.True(cal.LoadCalibrationFile());
			return cal;
		}

		private static SetupFile ReadSetup(string strCard)
		{
			SetupFile setup = new SetupFile();
			setup.FullPath = strCard + "/";
			Assert.True(setup.LoadSetupFile());
			return setup;
		}

		/// <summary>
		/// lBytes is DATA.TXT's expected size, e.g. 2 MB = 2 × 1048576; the file must also read as
		/// holding no data.
		/// </summary>
		private static void AssertEmptyDataFile(string strCard, long lBytes)
		{
			Assert.Equal(lBytes, new FileInfo(strCard + "/DATA.TXT").Length);
			Assert.True(new DataFile().IsDataFileEmpty(strCard + "/"));
		}

		#endregion Cards

		#region Driving the window

		/// <summary>
		/// The wizard window opened as a host does, behind the login; the captions of the
		/// message boxes answered (with AnswerButton) are collected in Messages.
		/// </summary>
		private class Wizard
		{
			/// <summary>
			/// The wizard window; once it is disposed the answering timer stops itself.
			/// </summary>
			public Ed2WizForm Form;
			public List<string> Messages = new List<string>();
			/// <summary>
			/// Button text clicked on each message box, with '&amp;' ignored; tests switch it to
			/// "OK" for OK-only boxes.
			/// </summary>
			public string AnswerButton = "Yes";
			private string strPassword;
			/// <summary>
			/// Set once the login box has been filled, so the constructor can wait for it.
			/// </summary>
			private bool bLoginAnswered;
			/// <summary>
			/// A WinForms timer, so answers run on the test's STA thread whenever Pump or a modal
			/// loop processes messages.
			/// </summary>
			private System.Windows.Forms.Timer timerAnswer = new System.Windows.Forms.Timer();

			public Wizard(string strPassword)
			{
				this.strPassword = strPassword;
				// Started before the form is created, so the login box the form brings up can be
				// answered.
				timerAnswer.Interval = 50;
				timerAnswer.Tick += AnswerDialogs;
				timerAnswer.Start();
				Form = new Ed2WizForm(false);
				TestSupport.ShowActivated(Form);
				// Waits up to 10 s for the login to be answered and the first page to appear, then
				// pumps 200 ms more so the page settles.
				Pump(() => bLoginAnswered && Page != null);
				Pump(() => false, 200);
			}

			private void AnswerDialogs(object sender, EventArgs e)
			{
				if (Form.IsDisposed)
				{
					timerAnswer.Stop();
					return;
				}
				// Iterates a copy, since clicking a button closes a form during the loop.
				foreach (Form f in new ArrayList(Application.OpenForms))
				{
					// Wizards left open by other tests run on other threads.
					if (f is Ed2WizForm || f.InvokeRequired || !f.Visible)
						continue;
					if (f.Text == "Supervisor Login")
					{
						f.Controls.Find("txtPassword", true)[0].Text = strPassword;
						bLoginAnswered = true;
						ClickButton(f, "OK");
					}
					else
					{
						Messages.Add(f.Text);
						// Every other visible form counts as a message box: its caption is
						// recorded, then AnswerButton is clicked.
						ClickButton(f, AnswerButton);
					}
				}
			}

			/// <summary>
			/// Depth-first search for a button whose text, without '&amp;' mnemonics, matches;
			/// "&amp;Yes" matches "Yes".
			/// </summary>
			private static void ClickButton(Control parent, string strText)
			{
				foreach (Control c in parent.Controls)
				{
					if (c is Button && c.Text.Replace("&", "") == strText)
					{
						((Button)c).PerformClick();
						return;
					}
					ClickButton(c, strText);
				}
			}

			/// <summary>
			/// Processes messages every 10 ms until done returns true or nMaxMs passes (10 s by
			/// default); a timeout does not fail, so callers assert afterwards, and with done
			/// always false it simply pumps for nMaxMs.
			/// </summary>
			public static void Pump(Func<bool> done, int nMaxMs = 10000)
			{
				DateTime dtEnd = DateTime.Now.AddMilliseconds(nMaxMs);
				while (!done() && DateTime.Now < dtEnd)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}

			/// <summary>
			/// The page the frame shows.
			/// </summary>
			public Control Page
			{
				get
				{
					// Null while panelPage is missing or holds anything but exactly one control,
					// e.g. during a page change.
					Control[] ac = Form.Controls.Find("panelPage", true);
					return (ac.Length == 1 && ac[0].Controls.Count == 1) ? ac[0].Controls[0] : null;
				}
			}

			/// <summary>
			/// Searches only the current page; indexing [0] throws when nothing matches.
			/// </summary>
			public T Find<T>(string strName) where T : Control
			{
				return (T)Page.Controls.Find(strName, true)[0];
			}

			/// <summary>
			/// Navigation buttons are searched on the whole form; 100 ms of pumping lets the page
			/// change and any message boxes get answered.
			/// </summary>
			public void Click(string strButton)
			{
				((Button)Form.Controls.Find(strButton, true)[0]).PerformClick();
				Pump(() => false, 100);
			}

			/// <summary>
			/// Next from the drive page, after choosing the card, to the finished quick analysis.
			/// </summary>
			public string Analyse(int nCard)
			{
				Find<ComboBox>("cbRemovableDrives").SelectedIndex = nCard;
				// A page kept from an earlier Analyse still shows the "complete" heading; clearing
				// it makes the wait below succeed only on a fresh analysis.
				if (pageAnalysis != null)
					pageAnalysis.Controls.Find("lblHeading", true)[0].Text = "";
				Click("btnNext");
				pageAnalysis = Assert.IsType<InitWizardQuickAnalysis>(Page);
				// Waits up to 10 s; if the heading never changes, the label text returned is
				// whatever it holds.
				Pump(() => Find<Label>("lblHeading").Text == "ED3 data quick analysis complete.");
				return Find<Label>("lblRecAction").Text;
			}

			/// <summary>
			/// The last analysis page seen, kept across calls for the heading reset above.
			/// </summary>
			private Control pageAnalysis;

			public void Choose(string strRadio)
			{
				Find<RadioButton>(strRadio).Checked = true;
				Click("btnNext");
			}

			/// <summary>
			/// The final Next must close the window.
			/// </summary>
			public void Finish()
			{
				Click("btnNext");
				Assert.True(Form.IsDisposed);
			}
		}

		#endregion Driving the window

		[Fact]
		public void QuickAnalysisGivesEachOutcome()
		{
			TestSupport.RunSta(() =>
			{
				// Card size 2 MB; cards hold a valid pin and no trials, one 20-record trial, a pin
				// not derived from the serial and no trials, and a 0.5 MB data file.
				string[] astrCards = NewCards(2, "pin", "data", "nopin", "small");
				WriteCard(astrCards[0], "1234", true, 1);
				WriteCard(astrCards[1], "2345", false, 1, 20);
				WriteCard(astrCards[2], "3456", false, 1);
				WriteCard(astrCards[3], "4567", false, 0.5);

				Wizard wiz = new Wizard(PASSWORD);
				Assert.IsType<InitWizardDriveSelect>(wiz.Page);
				// One drive entry per folder in ED3_CARD_FOLDERS.
				Assert.Equal(4, wiz.Find<ComboBox>("cbRemovableDrives").Items.Count);

				Assert.Equal("The instrument is already initialised for ED3 Serial No 1234 and will calibrate the instument when inserted", wiz.Analyse(0));
				Assert.True(wiz.Find<RadioButton>("rbInitCard").Checked);
				// The card size label reads "2MB", from the 2 set by NewCards.
				Assert.Equal("2MB", wiz.Find<Label>("lblCardSize").Text);
				wiz.Click("btnBack");
				Assert.StartsWith("The instrument contains data for ED3 Serial No 2345", wiz.Analyse(1));
				Assert.True(wiz.Find<RadioButton>("rbAnalyseFile").Checked);
				wiz.Click("btnBack");
				// Cards are analysed out of order, 3 before 2; each Back returns to the drive page
				// and Analyse clears the kept heading first.
				Assert.Equal("The ED3 requires initialisation", wiz.Analyse(3));
				// For the card with the 0.5 MB data file, analysing the file is not offered.
				Assert.False(wiz.Find<RadioButton>("rbAnalyseFile").Enabled);
				wiz.Click("btnBack");
				Assert.Equal("The instrument is already initialised for ED3 Serial No 3456", wiz.Analyse(2));
				Assert.True(wiz.Find<RadioButton>("rbCancelInitialisation").Checked);

				// Cancel initialisation ends the wizard without touching the card.
				string strCal = File.ReadAllText(astrCards[2] + "/CAL.TXT");
				wiz.Click("btnNext");
				Assert.True(wiz.Form.IsDisposed);
				// Next on Cancel Initialisation closes the wizard and CAL.TXT text is unchanged.
				Assert.Equal(strCal, File.ReadAllText(astrCards[2] + "/CAL.TXT"));
			});
		}

		[Fact]
		public void InitialiseCardErasesAndWritesTheNewFiles()
		{
			TestSupport.RunSta(() =>
			{
				// A 5-record trial plus two extra files; after initialising, NOTES.TXT must be
				// gone and keep.dat kept.
				string strCard = NewCards(2, "card")[0];
				WriteCard(strCard, "2345", false, 1, 5);
				File.WriteAllText(strCard + "/NOTES.TXT", "old");
				File.WriteAllText(strCard + "/keep.dat", "kept");

				Wizard wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				wiz.Choose("rbInitCard");
				// Initialising asks once, in a box captioned "Erase Data", answered Yes.
				Assert.Equal(new[] { "Erase Data" }, wiz.Messages.ToArray());
				Assert.IsType<InitWizardInitialiseSetupFile>(wiz.Page);
				wiz.Find<TextBox>("tbSerialNo").Text = "812";
				wiz.Find<TextBox>("tbUserText").Text = "Site A";
				wiz.Find<TextBox>("tbSampleTime").Text = "30";
				wiz.Click("btnNext");
				Assert.IsType<InitWizardCreateFiles>(wiz.Page);
				Assert.Equal("ED3 Data Generation Complete - Click Next to Finish", wiz.Find<Label>("lblMsg").Text);
				wiz.Finish();

				Assert.False(File.Exists(strCard + "/NOTES.TXT"));
				Assert.True(File.Exists(strCard + "/keep.dat"));
				CalibrationFile cal = ReadCal(strCard);
				// Serial "812" is stored as four digits, "0812", and sample time "30" as "0030".
				Assert.Equal("0812", cal.SerialNo);
				Assert.Equal("0000", cal.PinCode);
				SetupFile setup = ReadSetup(strCard);
				Assert.Equal("Site A", setup.UserText.TrimEnd());
				Assert.Equal("0030", setup.SampleTime);
				// The new data file takes the card size, 2 × 1048576 bytes, not the 1 MB written
				// before.
				AssertEmptyDataFile(strCard, 2 * 1048576);
			});
		}

		[Fact]
		public void InitialiseDataFileKeepsSetupAndCalibration()
		{
			TestSupport.RunSta(() =>
			{
				// Card size 3 MB while the old data file is 1 MB; the new empty file must be 3 ×
				// 1048576 bytes and CAL.TXT unchanged.
				string strCard = NewCards(3, "card")[0];
				WriteCard(strCard, "2345", false, 1, 5);
				string strCal = File.ReadAllText(strCard + "/CAL.TXT");

				Wizard wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				wiz.Choose("rbCreateNewDataFile");
				Assert.IsType<InitWizardCreateFiles>(wiz.Page);
				wiz.Finish();

				Assert.Equal(strCal, File.ReadAllText(strCard + "/CAL.TXT"));
				AssertEmptyDataFile(strCard, 3 * 1048576);
			});
		}

		[Fact]
		public void ModifySettingsWritesSetupAndClearsThePin()
		{
			TestSupport.RunSta(() =>
			{
				string strCard = NewCards(2, "card")[0];
				WriteCard(strCard, "1234", true, 1);
				// The alarm levels read and write the same where the decimal separator is a comma.
				Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");

				Wizard wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				wiz.Choose("rbModifySettingsOnly");
				Assert.False(wiz.Find<TextBox>("tbSerialNo").ReadOnly);
				// Typed with a decimal point although the culture uses a comma; it must read back
				// as "0000125".
				wiz.Find<TextBox>("tbTotalDoseAlarmLevel").Text = "12.5";
				// Clearing the check box disables the alarm group.
				wiz.Find<CheckBox>("cbEnableAlarms").Checked = false;
				Assert.False(wiz.Find<GroupBox>("gbAlarms").Enabled);
				wiz.AnswerButton = "OK";
				wiz.Click("btnNext");
				// No message box opened for these entries.
				Assert.Empty(wiz.Messages);
				wiz.Finish();

				Assert.Equal("0000125", ReadSetup(strCard).TotalDoseAlarmLevel);
				Assert.Equal("0999999", ReadSetup(strCard).TotalDoseRateAlarmLevel);
				CalibrationFile cal = ReadCal(strCard);
				Assert.Equal("1234", cal.SerialNo);
				Assert.Equal("0000", cal.PinCode);
				// The data file keeps its 1 MB although the card size is 2 MB: only the setup and
				// calibration files are rewritten.
				AssertEmptyDataFile(strCard, 1048576);

				// A card taken out before the files are written: the page reports the failure.
				wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				wiz.Choose("rbModifySettingsOnly");
				// The card folder is removed after the page is chosen but before Next writes the
				// files.
				Directory.Delete(strCard, true);
				wiz.AnswerButton = "OK";
				wiz.Click("btnNext");
				// Two file-error boxes, each answered OK; the actions log must not report SUCCESS
				// and the completion message must not appear.
				Assert.Equal(new[] { "ED3 File Error", "ED3 File Error" }, wiz.Messages.ToArray());
				Assert.DoesNotContain("SUCCESS", wiz.Find<TextBox>("tbActions").Text);
				Assert.NotEqual("ED3 Data Generation Complete - Click Next to Finish", wiz.Find<Label>("lblMsg").Text);
				wiz.Finish();
			});
		}

		[Fact]
		public void CalibrationModeWritesThePinDerivedFromTheSerial()
		{
			TestSupport.RunSta(() =>
			{
				string strCard = NewCards(2, "card")[0];
				WriteCard(strCard, "1234", false, 1);

				Wizard wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				// In calibration mode the serial is read-only, and the pin written is the one
				// derived from serial 1234, which must pass CheckPinCode.
				wiz.Choose("rbCalibrationMode");
				Assert.True(wiz.Find<TextBox>("tbSerialNo").ReadOnly);
				wiz.Find<TextBox>("tbUserText").Text = "Calibration bench";
				wiz.Click("btnNext");
				wiz.Finish();

				Assert.Equal("Calibration bench", ReadSetup(strCard).UserText.TrimEnd());
				CalibrationFile cal = ReadCal(strCard);
				Assert.Equal("5610", cal.PinCode);
				Assert.True(cal.CheckPinCode());
			});
		}

		[Fact]
		public void ResetDoseSetsTheFlagAndAValidPin()
		{
			TestSupport.RunSta(() =>
			{
				string strCard = NewCards(2, "card")[0];
				WriteCard(strCard, "3456", false, 1);

				Wizard wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				wiz.Choose("rbResetdose");
				Assert.IsType<InitWizardResetdose>(wiz.Page);
				wiz.Click("btnNext");
				wiz.Finish();

				// Reset Dose sets ResetDoseOnInsert and rewrites the calibration keeping serial
				// 3456, with model type ED3-A and a valid pin.
				Assert.True(ReadSetup(strCard).ResetDoseOnInsert);
				CalibrationFile cal = ReadCal(strCard);
				Assert.Equal("3456", cal.SerialNo);
				Assert.Equal("ED3-A", cal.ModelType);
				Assert.True(cal.CheckPinCode());
			});
		}

		[Fact]
		public void AnalyseAndUploadStoresEachTrial()
		{
			TestSupport.RunSta(() =>
			{
				string strCard = NewCards(2, "card")[0];
				// Two trials on one card, of 3 and 5 records.
				WriteCard(strCard, "6021", false, 1, 3, 5);

				Wizard wiz = new Wizard(PASSWORD);
				wiz.Analyse(0);
				wiz.Choose("rbAnalyseFile");
				Assert.IsType<InitWizardUploadData>(wiz.Page);
				wiz.Finish();
				Assert.Empty(wiz.Messages);

				// Backslashes become '/', so file names can be appended directly.
				string strStore = IxdaVo.Ed2_DataAccess.DataBaseConnection.GetDatabaseDirectory().Replace('\\', '/');
				// Trials for serial 6021 ordered by TrialNo, so index 0 must be the 3-record
				// trial.
				List<object[]> trials = Query(strStore + "Ed3Manager.mdb",
					"SELECT TrialNo, SamplesTaken, CalFileRef, SetupFileRef, DataFileRef FROM TrialManager WHERE SerialNo = 6021 ORDER BY TrialNo");
				Assert.Equal(2, trials.Count);
				// The form exposes the number of the last trial uploaded.
				Assert.Equal(Convert.ToInt32(trials[1][0]), wiz.Form.UploadTmReference);
				string strCal = File.ReadAllText(strCard + "/CAL.TXT");
				for (int t = 0; t < 2; t++)
				{
					Assert.Equal(t == 0 ? 3 : 5, Convert.ToInt32(trials[t][1]));
					// The stored CAL text must equal the card's CAL.TXT exactly.
					Assert.Equal(strCal, Query(strStore + "Ed3Manager.mdb",
						"SELECT ConfigFileString FROM ConfigFiles WHERE ConfigNo = " + trials[t][2] + " AND ConfigType = 'CAL'")[0][0]);
					Assert.Single(Query(strStore + "Ed3Manager.mdb",
						"SELECT ConfigNo FROM ConfigFiles WHERE ConfigNo = " + trials[t][3] + " AND ConfigType = 'SETUP'"));
					// Each trial's own database, DataFileRef plus ".mdb", holds one row per
					// record.
					Assert.Equal(t == 0 ? 3 : 5, Query(strStore + trials[t][4] + ".mdb", "SELECT RecordNo FROM TrialData").Count);
				}
				// Both trials share one calibration and one setup record.
				Assert.Equal(trials[0][2], trials[1][2]);
			});
		}

		/// <summary>
		/// Runs strSql on a Sqlite file and returns every row as an object array sized to its
		/// column count; no rows gives an empty list.
		/// </summary>
		private static List<object[]> Query(string strFile, string strSql)
		{
			List<object[]> rows = new List<object[]>();
			using (SqliteConnection cn = new SqliteConnection("Data Source=" + strFile))
			{
				cn.Open();
				using (SqliteCommand cmd = new SqliteCommand(strSql, cn))
				using (SqliteDataReader rd = cmd.ExecuteReader())
				{
					while (rd.Read())
					{
						object[] row = new object[rd.FieldCount];
						rd.GetValues(row);
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		[Fact]
		public void PagesRefuseBadInputAndCancelCloses()
		{
			TestSupport.RunSta(() =>
			{
				// A login refused closes the wizard at once.
				NewCards(0.5, "small");
				// With a wrong password the wizard closes itself; Pump waits up to 10 s for that.
				Wizard refused = new Wizard("wrong");
				Wizard.Pump(() => refused.Form.IsDisposed);
				Assert.True(refused.Form.IsDisposed);

				// A card under 1 MB keeps the drive page.
				Wizard wiz = new Wizard(PASSWORD);
				// While the card size is 0.5 the entry reads the folder list, the card name and
				// "No Disk".
				Assert.Equal("Removable Disk (" + Environment.GetEnvironmentVariable("ED3_CARD_FOLDERS") + ") small No Disk",
					wiz.Find<ComboBox>("cbRemovableDrives").Text);
				wiz.Click("btnNext");
				Assert.IsType<InitWizardDriveSelect>(wiz.Page);
				// A drive scan that fails (a card size that is not a number) leaves the page
				// usable: Refresh lists the card once the setting is right.
				wiz.AnswerButton = "OK";
				// "1 MB" is not a number, so Refresh raises one message box, answered OK.
				Environment.SetEnvironmentVariable("ED3_CARD_SIZE_MB", "1 MB");
				wiz.Click("btnRefreshDriveList");
				Assert.Single(wiz.Messages);
				Environment.SetEnvironmentVariable("ED3_CARD_SIZE_MB", "1");
				wiz.Click("btnRefreshDriveList");
				// With "1" the same card is listed as 1MB.
				Assert.Equal("Removable Disk (" + Environment.GetEnvironmentVariable("ED3_CARD_FOLDERS") + ") small 1MB",
					wiz.Find<ComboBox>("cbRemovableDrives").Text);
				wiz.Click("btnCancel");
				Assert.True(wiz.Form.IsDisposed);

				// A new card's serial number 0000 fails validation: the setup page stays.
				string strCard = NewCards(1, "card")[0];
				// A card folder with no files; the setup page's default serial fails and the one
				// validation box is answered OK.
				wiz = new Wizard(PASSWORD);
				wiz.AnswerButton = "OK";
				wiz.Analyse(0);
				wiz.Choose("rbInitCard");
				wiz.Click("btnNext");
				Assert.Equal(new[] { "Setup File Validation Errors" }, wiz.Messages.ToArray());
				Assert.IsType<InitWizardInitialiseSetupFile>(wiz.Page);
				wiz.Click("btnCancel");
				Assert.True(wiz.Form.IsDisposed);
				// Cancelling from the setup page leaves the card folder without files.
				Assert.Empty(Directory.GetFiles(strCard));
			});
		}
	}
}
