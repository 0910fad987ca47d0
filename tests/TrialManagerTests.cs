/*
 * Drives TrialManagerForm through its own controls, menu items and window messages against trials
 * stored with RealTimeDatabaseAccess in the shared "ed3-datalayer" data folder. StoreTrial builds
 * each finished trial, and ShowForm opens the form. Select, Find, FindTrialNode and MenuItem reach
 * into the form by control name and menu position, while AnswerDialogs answers the modal dialogs a
 * click opens. Form work runs on an STA thread through TestSupport.RunSta. Each test stores trials
 * under its own serial numbers, so trials left by other tests in the shared store do not change
 * its assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IxdaVo.ED2_RealTimeDataAccess;
using IxdaVo.Ed2_RealTimeTrialManager;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_ViewControls;
using Xunit;

namespace Ed3Tests
{
	/// <summary>
	/// The trial manager's jobs, through TrialManagerForm's own handlers, on trials stored
	/// through the real-time store's own calls as the controller stores them.
	/// </summary>
	[Collection("Ed3 data folder")]
	public class TrialManagerTests
	{
		/// <summary>
		/// Base time for stored trials. StoreTrial offsets it by whole days from serial minus 7000
		/// and by minutes from the record count, so trials of different tests and sizes get
		/// distinct times; serial 7004 with 12 records starts 4 days and 12 minutes later.
		/// </summary>
		private static readonly DateTime dtStart = new DateTime(2025, 1, 2, 10, 0, 0);

		/// <summary>
		/// Points the data layer at the test folder once, before any test in the class touches the
		/// store.
		/// </summary>
		static TrialManagerTests()
		{
			TestSupport.UseDataFolder("ed3-datalayer");
		}

		[Fact]
		public void SecondStartIsRefusedWhileOneRuns()
		{
			StoreTrial(7001, 3);
			string strExe = Path.Combine(Path.GetDirectoryName(typeof(TrialManagerForm).Assembly.Location), "Ed3_RealTimeTrialManager.exe");
			Process prFirst = StartProgram(strExe);
			try
			{
				// The first start holds the data folder's lock once it runs.
				string strLock = Environment.GetEnvironmentVariable("ED3_WORKING_DIR") + "Ed3_RealTimeTrialManager.lock";
				// Polls up to 200 times at 100 ms (about 20 s) until the lock file holds the first
				// process's id, then waits half a second more so the first start is fully running.
				for (int i = 0; i < 200 && !(File.Exists(strLock) && File.ReadAllText(strLock).Trim() == prFirst.Id.ToString()); i++)
					Thread.Sleep(100);
				Thread.Sleep(500);
				Assert.False(prFirst.HasExited);
				Process prSecond = StartProgram(strExe);
				// The second start counts as refused if it exits within 15 s while the first one
				// is still running.
				Assert.True(prSecond.WaitForExit(15000));
				Assert.False(prFirst.HasExited);
			}
			finally
			{
				// Killing the first process lets later tests start the program.
				prFirst.Kill();
				prFirst.WaitForExit(5000);
			}
		}

		[Fact]
		public void ListsTrialsWithTheirConfigurationAndLeavesOutEmptyOnesOnRequest()
		{
			// A trial with records, an empty trial under the same serial, and a trial whose data
			// file is deleted, so the list's handling of each case can be checked.
			TrialDataSummary tmFull = StoreTrial(7002, 5);
			TrialDataSummary tmEmpty = StoreTrial(7002, 0);
			TrialDataSummary tmGone = StoreTrial(7003, 2);
			File.Delete(DataFile(tmGone));
			TestSupport.RunSta(() =>
			{
				using (TrialManagerForm frm = ShowForm(true))
				{
					TreeNode tnFull = FindTrialNode(frm, tmFull.TrialNo);
					Assert.NotNull(FindTrialNode(frm, tmEmpty.TrialNo));
					// Trials are grouped under one node per serial number; each trial node's Tag
					// is its TrialDataSummary, and its first child is the summary node with its
					// items below.
					Assert.Equal("Serial No 7002", tnFull.Parent.Text);
					Assert.Same(tnFull.Parent, FindTrialNode(frm, tmEmpty.TrialNo).Parent);
					Assert.Equal("Summary", tnFull.Nodes[0].Tag);
					Assert.Equal("SummaryItem", tnFull.Nodes[0].Nodes[0].Tag);
					TrialDataSummary tm = (TrialDataSummary)tnFull.Tag;
					Assert.Equal(2.0, tm.P1Sensitivity);
					Assert.Equal(2.0, tm.P2Sensitivity);
					Assert.Equal("ED3-B", tm.CalFileInfo.ModelType);
					Assert.Equal(tmFull.DataFileRef, tm.DataFileRef);
					// A trial whose data file is gone is still listed, with "None" as its file
					// reference.
					Assert.Equal("None", ((TrialDataSummary)FindTrialNode(frm, tmGone.TrialNo).Tag).DataFileRef);
				}
				using (TrialManagerForm frm = ShowForm(false))
				{
					Assert.NotNull(FindTrialNode(frm, tmFull.TrialNo));
					// Passing false to the form leaves the empty trial out while keeping the one
					// with records.
					Assert.Null(FindTrialNode(frm, tmEmpty.TrialNo));

					// The controller's new-trial message (0x4644) reloads the list.
					TrialDataSummary tmNew = StoreTrial(7003, 1);
					Assert.Null(FindTrialNode(frm, tmNew.TrialNo));
					Message msg = Message.Create(frm.Handle, 0x4644, IntPtr.Zero, IntPtr.Zero);
					// WndProc is protected, so it is invoked through reflection; calling it
					// directly makes the reload finish before the next assert, with no message
					// queue in between.
					typeof(Form).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, new object[] { msg });
					Assert.NotNull(FindTrialNode(frm, tmNew.TrialNo));
				}
			});
		}

		[Fact]
		public void SelectingATrialShowsItsSummaryTextGraphAndRecordList()
		{
			TrialDataSummary tmStored = StoreTrial(7004, 12);
			TestSupport.RunSta(() =>
			{
				using (TrialManagerForm frm = ShowForm(true))
				{
					// A summary item resolves to its trial, as PagedListDataView does.
					Select(frm, FindTrialNode(frm, tmStored.TrialNo).Nodes[0].Nodes[2]);
					Assert.Equal(tmStored.TrialName, Find<Label>(frm, "lblTrial").Text);
					Assert.Equal("12", Find<Label>(frm, "lblRecords").Text);
					Assert.Equal(tmStored.TrialName, Find<TextBox>(frm, "tbTrialName").Text);
					Assert.Equal("0 Rows Disabled", Find<TextBox>(frm, "tbNoDisabled").Text);
					// The peak record of 1000 counts shows as 50 uGy/h; all 12 records appear in
					// the grid, the graph and the record list.
					Assert.Equal("50.000 uGy/h", Find<TextBox>(frm, "tbMaxDoserateP1").Text);
					Assert.Equal(12, ((DataTable)Find<DataGrid>(frm, "dataGrid1").DataSource).Rows.Count);
					Assert.Equal(12, GraphPoints(frm));
					ListView lvData = Find<ListView>(frm, "lvData");
					Assert.Equal(12, lvData.Items.Count);
					// Item 5 is record 6, the peak; subitem 2 holds its P1 count.
					Assert.Equal("1000", lvData.Items[5].SubItems[2].Text);

					// A trial longer than a page whose file has gone: the next page shows the
					// placeholder, not the rows of the page before.
					Select(frm, FindTrialNode(frm, tmStored.TrialNo).Parent);
					((TrialDataSummary)FindTrialNode(frm, tmStored.TrialNo).Tag).NoOfDataRecords = 9000;
					Select(frm, FindTrialNode(frm, tmStored.TrialNo));
					File.Delete(DataFile(tmStored));
					Find<TabControl>(frm, "tcViews").SelectedIndex = 3;
					AnswerDialogs(() => Find<Button>(frm, "btnNext").PerformClick(), (f) => f.DialogResult = DialogResult.OK);
					Assert.Equal("No Data Found", ((ListViewItem)Assert.Single(lvData.Items)).Text);
				}
			});
		}

		[Fact]
		public void EditingEnabledRowsNeedsTheSupervisorAndUpdatesStoreAndViews()
		{
			TrialDataSummary tmStored = StoreTrial(7005, 12);
			if (Environment.GetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD") == null)
				Environment.SetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD", "sup3r");
			TestSupport.RunSta(() =>
			{
				using (TrialManagerForm frm = ShowForm(true))
				{
					Select(frm, FindTrialNode(frm, tmStored.TrialNo));
					Find<TabControl>(frm, "tcViews").SelectedIndex = 1;
					// The first attempt uses the password with an extra character, which must not
					// be accepted.
					string strPassword = Environment.GetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD") + "x";
					Action<Form> fnAnswer = (f) =>
					{
						if (f.Text == "Restricted Access")
							f.DialogResult = DialogResult.Yes;
						else if (f.Text == "Supervisor Login")
						{
							Find<TextBox>(f, "txtPassword").Text = strPassword;
							f.DialogResult = DialogResult.OK;
						}
						else if (f is ViewEditDataForm)
						{
							// Disable the records above 20 uGy/h: the peak of 1000 counts (50 uGy/h).
							Find<RadioButton>(f, "rbDisableAbove").Checked = true;
							Find<NumericUpDown>(f, "nudValue").Value = 20;
							Find<Button>(f, "btnGoEnableDisable").PerformClick();
							Find<Button>(f, "btnOK").PerformClick();
						}
					};
					List<string> lstCaptions;
					// When CheckCookie reports false, a wrong-password attempt runs first and must
					// open no editor. The password is then corrected for the real attempt.
					if (!IxdaVo.Ed2_Utilities.Security.CheckCookie(true))
					{
						// Without the login (a wrong password) no editor opens.
						lstCaptions = AnswerDialogs(() => Find<Button>(frm, "btnEditEnabledRows").PerformClick(), fnAnswer);
						Assert.Equal(new[] { "Restricted Access", "Supervisor Login" }, lstCaptions);
						// The value RetrieveData returns moves from 0 here to 1 after the editor
						// disables one row.
						Assert.Equal(0, new TrialDataSet(tmStored, true).RetrieveData());
						strPassword = Environment.GetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD");
					}
					lstCaptions = AnswerDialogs(() => Find<Button>(frm, "btnEditEnabledRows").PerformClick(), fnAnswer);
					Assert.StartsWith("Edit Enabled Rows", lstCaptions[lstCaptions.Count - 1]);
					Assert.Equal(1, new TrialDataSet(tmStored, true).RetrieveData());
					Assert.Equal("1 Rows Disabled", Find<TextBox>(frm, "tbNoDisabled").Text);
					// With the peak disabled, the highest remaining count is 100, shown as 5.000
					// uGy/h, and the graph drops from 12 points to 11.
					Assert.Equal("5.000 uGy/h", Find<TextBox>(frm, "tbMaxDoserateP1").Text);
					Find<TabControl>(frm, "tcViews").SelectedIndex = 2;
					// Lets the tab change redraw the graph before its points are counted.
					Application.DoEvents();
					Assert.Equal(11, GraphPoints(frm));
				}
			});
		}

		[Fact]
		public void RenameAndNotesAreSavedAndShownAgainAfterAReload()
		{
			TrialDataSummary tmStored = StoreTrial(7006, 2);
			TestSupport.RunSta(() =>
			{
				using (TrialManagerForm frm = ShowForm(true))
				{
					Select(frm, FindTrialNode(frm, tmStored.TrialNo));
					Find<TextBox>(frm, "tbTrialName").Text = "Roof survey";
					Find<TextBox>(frm, "tbTrialNotes").Text = "North side, 2 m";
					Find<Button>(frm, "btnSaveNotes").PerformClick();
					// The tree node's text follows the rename at once. Menu item 0 then reloads
					// the list, so the label and notes below come back from the store.
					Assert.StartsWith("Roof survey", FindTrialNode(frm, tmStored.TrialNo).Text);
					MenuItem(frm, 0).PerformClick();
					Select(frm, FindTrialNode(frm, tmStored.TrialNo));
					Assert.Equal("Roof survey", Find<Label>(frm, "lblTrial").Text);
					Assert.Equal("North side, 2 m", Find<TextBox>(frm, "tbTrialNotes").Text);
				}
			});
		}

		[Fact]
		public void DeletingATrialRemovesItsEntryAndItsFile()
		{
			TrialDataSummary tmStored = StoreTrial(7007, 2);
			Assert.True(File.Exists(DataFile(tmStored)));
			TestSupport.RunSta(() =>
			{
				using (TrialManagerForm frm = ShowForm(true))
				{
					Select(frm, FindTrialNode(frm, tmStored.TrialNo));
					// Menu item 2 deletes the selected trial after a single confirmation, answered
					// Yes.
					List<string> lstCaptions = AnswerDialogs(() => MenuItem(frm, 2).PerformClick(), (f) => f.DialogResult = DialogResult.Yes);
					Assert.Equal(new[] { "Session Deletion" }, lstCaptions);
					Assert.Null(FindTrialNode(frm, tmStored.TrialNo));
				}
			});
			// After the form is gone, both the trial's data file and its manager entry must be
			// missing.
			Assert.False(File.Exists(DataFile(tmStored)));
			ArrayList alTrials = new ArrayList();
			Assert.True(new TrialManagerDataBaseAccess().GetTrialManagerEntries(alTrials));
			Assert.DoesNotContain(alTrials.ToArray(), o => ((TrialDataSummary)o).TrialNo == tmStored.TrialNo);
		}

		[Fact]
		public void ReportWritesTheHeaderAndExactlyTheRecordsOfTheRange()
		{
			TrialDataSummary tmStored = StoreTrial(7008, 12);
			// The process id in the name keeps concurrent test runs from sharing one report file.
			string strFile = Path.Combine(Path.GetTempPath(), "ed3-report-" + Process.GetCurrentProcess().Id + ".csv");
			TestSupport.RunSta(() =>
			{
				using (TrialManagerForm frm = ShowForm(true))
				{
					Select(frm, FindTrialNode(frm, tmStored.TrialNo));
					Assert.Equal(Range(1, 12), Report(frm, strFile, "rbExportAll", null));
					Assert.Equal(Range(3, 5), Report(frm, strFile, "rbExportRowRange", (f) =>
					{
						Find<NumericUpDown>(f, "nudStartRow").Value = 3;
						Find<NumericUpDown>(f, "nudEndRow").Value = 5;
					}));
					// Records fall every 10 s from the first: +30 s is record 4 and +60 s is
					// record 7, and both ends are included.
					Assert.Equal(Range(4, 7), Report(frm, strFile, "rbExportDateRange", (f) =>
					{
						Find<DateTimePicker>(f, "dtpStartTime").Value = tmStored.FirstRecordDateTime.AddSeconds(30);
						Find<DateTimePicker>(f, "dtpEndTime").Value = tmStored.FirstRecordDateTime.AddSeconds(60);
					}));

					// An end before the start gets the code's own validation message and writes nothing.
					File.Delete(strFile);
					// End row 2 before start row 6: Generate shows a validation message, answered
					// OK, and Cancel then closes the generator.
					List<string> lstCaptions = AnswerDialogs(() => MenuItem(frm, 1).PerformClick(), (f) =>
					{
						if (f is GenReportForm)
						{
							Find<TextBox>(f, "tbFileName").Text = strFile;
							Find<RadioButton>(f, "rbExportRowRange").Checked = true;
							Find<NumericUpDown>(f, "nudStartRow").Value = 6;
							Find<NumericUpDown>(f, "nudEndRow").Value = 2;
							Find<Button>(f, "btnGenerate").PerformClick();
							Find<Button>(f, "btnCancel").PerformClick();
						}
						else
							f.DialogResult = DialogResult.OK;
					});
					Assert.Equal(new[] { "Report Generator", "Session Data Range Validation Error" }, lstCaptions);
					Assert.False(File.Exists(strFile));

					// A trial of more than a million records opens with its whole row range.
					((TrialDataSummary)FindTrialNode(frm, tmStored.TrialNo).Tag).NoOfDataRecords = 1000001;
					decimal dEndRow = 0;
					AnswerDialogs(() => MenuItem(frm, 1).PerformClick(), (f) =>
					{
						dEndRow = Find<NumericUpDown>(f, "nudEndRow").Value;
						Find<Button>(f, "btnCancel").PerformClick();
					});
					Assert.Equal(1000001, dEndRow);
				}
			});
		}

		/// <summary>
		/// Runs one report through the menu and returns the record numbers in the file.
		/// </summary>
		private static int[] Report(TrialManagerForm frm, string strFile, string strRange, Action<Form> fnSetRange)
		{
			// Menu item 1 opens the generator; the answer fills the file name and range, then
			// clicks Generate.
			AnswerDialogs(() => MenuItem(frm, 1).PerformClick(), (f) =>
			{
				Find<TextBox>(f, "tbFileName").Text = strFile;
				Find<RadioButton>(f, strRange).Checked = true;
				if (fnSetRange != null)
					fnSetRange(f);
				Find<Button>(f, "btnGenerate").PerformClick();
			});
			// Expects four header lines (title, generation line, blank, column names); each later
			// line starts with its record number.
			string[] arrLines = File.ReadAllLines(strFile);
			Assert.StartsWith("ED3 Generated Report File", arrLines[0]);
			Assert.StartsWith("Report Generated,,:", arrLines[1]);
			Assert.Equal("", arrLines[2]);
			Assert.StartsWith("Record No,Record Date,P1 Count", arrLines[3]);
			List<int> lstRecords = new List<int>();
			for (int i = 4; i < arrLines.Length; i++)
				lstRecords.Add(int.Parse(arrLines[i].Split(',')[0]));
			return lstRecords.ToArray();
		}

		/// <summary>
		/// Both ends are included: Range(3, 5) gives 3, 4, 5.
		/// </summary>
		private static int[] Range(int nFirst, int nLast)
		{
			List<int> lst = new List<int>();
			for (int i = nFirst; i <= nLast; i++)
				lst.Add(i);
			return lst.ToArray();
		}

		/// <summary>
		/// Stores a finished trial the way the controller does: manager entry, calibration and
		/// setup strings, trial file, records (10 s apart, record 6 a peak of 1000 counts), end.
		/// </summary>
		private static TrialDataSummary StoreTrial(int nSerialNo, int nRecords)
		{
			// Makes sure the real-time databases exist before any entry is inserted.
			Assert.True(new RealTimeDataBaseCreation().CheckForEd2RealTimeDataBases());
			CalibrationFile calFile = new CalibrationFile();
			calFile.ModelType = "ED3-B";
			calFile.Detector1ISCF = "0128";
			calFile.Detector2ISCF = "0128";
			TrialDataSummary tm = new TrialDataSummary();
			tm.SerialNo = nSerialNo;
			tm.ModelType = "ED3-B";
			tm.FirstRecordDateTime = dtStart.AddDays(nSerialNo - 7000).AddMinutes(nRecords);
			// The last record is 10 s per interval after the first (12 records give 110 s), with
			// zero intervals for an empty trial.
			tm.LastRecordDateTime = tm.FirstRecordDateTime.AddSeconds(10 * Math.Max(nRecords - 1, 0));
			tm.SampleRate = 10;
			tm.NoOfDetectors = 2;
			Assert.True(RealTimeDatabaseAccess.InsertRealTimeTrialManagerEntry(tm));
			// The trial number is read back after the insert. It names the trial's own data
			// database, padded to six digits, so trial 7 gives a name ending in 000007.
			tm.TrialNo = RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(tm);
			tm.DataFileRef = "Ed3RealTimeTrialData_" + tm.TrialNo.ToString().PadLeft(6, '0');
			Assert.True(RealTimeDatabaseAccess.CreateRealTimeTrialDataDatabase(tm.DataFileRef));
			// Default setup and calibration strings are stored as configuration entries, and the
			// trial entry is pointed at them and at its data database.
			Assert.True(RealTimeDatabaseAccess.UpdateRealTimeTrialManagerReferences(tm.TrialNo, tm.DataFileRef,
				ConfigReference(new SetupFile().WriteSetupFileString(), ConfigType.SETUP), ConfigReference(calFile.WriteCalFileString(), ConfigType.CAL), 0));
			for (int i = 0; i < nRecords; i++)
			{
				DataRecord dr = new DataRecord();
				dr.SampleDateTime = tm.FirstRecordDateTime.AddSeconds(10 * i);
				dr.SampleRate = 10;
				// Index 5, record 6, is the single peak that the graph, list and editing tests
				// look for.
				dr.Detector1Counts = (i == 5) ? 1000 : 100;
				dr.Detector2Counts = 200;
				Assert.True(RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(dr, false));
			}
			Assert.True(RealTimeDatabaseAccess.UpdateTrialAsCompleted(tm.TrialNo, tm));
			// Set only on the returned copy, so tests can compare against the name the form shows
			// for an unnamed trial.
			tm.TrialName = "Undefined";
			return tm;
		}

		/// <summary>
		/// Reuses an existing reference for an identical configuration string. Otherwise it inserts
		/// the string and looks it up again, returning 0 when the insert fails.
		/// </summary>
		private static int ConfigReference(string strConfig, ConfigType eType)
		{
			int nRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strConfig, eType);
			if (nRef == 0 && RealTimeDatabaseAccess.InsertIntoRealTimeConfigFiles(strConfig, eType))
				nRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strConfig, eType);
			return nRef;
		}

		private static string DataFile(TrialDataSummary tm)
		{
			// Backslashes are turned into forward slashes, so File calls find the file on a Unix
			// file system.
			return (RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory() + tm.DataFileRef + ".mdb").Replace('\\', '/');
		}

		private static Process StartProgram(string strExe)
		{
			// Runs the program under mono, with the same ED3_WORKING_DIR so it uses the same data
			// folder and lock file. MONO_IOMAP=all lets mono resolve backslash and case-differing
			// paths.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + strExe + "\"");
			psi.UseShellExecute = false;
			psi.EnvironmentVariables["ED3_WORKING_DIR"] = Environment.GetEnvironmentVariable("ED3_WORKING_DIR");
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(psi);
		}

		private static TrialManagerForm ShowForm(bool bAllowNoRecords)
		{
			TrialManagerForm frm = new TrialManagerForm(bAllowNoRecords);
			TestSupport.ShowActivated(frm);
			// Lets the form's load handlers fill the tree before a test reads it.
			Application.DoEvents();
			return frm;
		}

		private static void Select(TrialManagerForm frm, TreeNode tn)
		{
			Find<TreeView>(frm, "tvTrialNames").SelectedNode = tn;
			// Lets the selection handlers run before the test reads the views.
			Application.DoEvents();
		}

		private static TreeNode FindTrialNode(TrialManagerForm frm, int nTrialNo)
		{
			// Only searches two levels, serial nodes and then their trial nodes, each of whose Tag
			// must be a TrialDataSummary.
			foreach (TreeNode tnSerial in Find<TreeView>(frm, "tvTrialNames").Nodes)
				foreach (TreeNode tn in tnSerial.Nodes)
					if (((TrialDataSummary)tn.Tag).TrialNo == nTrialNo)
						return tn;
			return null;
		}

		private static ToolStripMenuItem MenuItem(TrialManagerForm frm, int nIndex)
		{
			// Items of the first top-level menu by position: 0 reloads, 1 opens the report
			// generator, 2 deletes.
			return (ToolStripMenuItem)((ToolStripMenuItem)frm.MainMenuStrip.Items[0]).DropDownItems[nIndex];
		}

		private static int GraphPoints(TrialManagerForm frm)
		{
			SoftwareFX.ChartFX.Data.ListProvider lp = (SoftwareFX.ChartFX.Data.ListProvider)Find<SoftwareFX.ChartFX.Chart>(frm, "chartData").DataSourceSettings.DataSource;
			// Counts the entries of the first list the chart's ListProvider holds.
			return ((IList)lp.List[0]).Count;
		}

		private static T Find<T>(Control ctlParent, string strName) where T : Control
		{
			// Searches all descendants and takes the first match; it throws when no control has
			// the name.
			return (T)ctlParent.Controls.Find(strName, true)[0];
		}

		/// <summary>
		/// Runs fnBody while a WinForms timer hands each modal form it opens to fnAnswer (once,
		/// from the form's own message loop), and returns their captions.
		/// </summary>
		private static List<string> AnswerDialogs(Action fnBody, Action<Form> fnAnswer)
		{
			List<string> lstCaptions = new List<string>();
			List<Form> lstSeen = new List<Form>();
			// The timer ticks on the UI thread, and the modal loop of any ShowDialog inside fnBody
			// keeps pumping, so ticks still fire while a dialog blocks. OpenForms is copied first
			// because answering can close forms. lstSeen makes each form answered once, and
			// BeginInvoke defers the answer until after the tick, so a dialog opened by an answer
			// is caught by a later tick. Disposing the timer stops it once fnBody returns.
			using (System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer())
			{
				tmr.Interval = 50;
				tmr.Tick += (s, e) =>
				{
					List<Form> lstOpen = new List<Form>();
					foreach (Form frm in Application.OpenForms)
						lstOpen.Add(frm);
					foreach (Form frm in lstOpen)
					{
						if (frm.Modal && frm.Visible && !lstSeen.Contains(frm))
						{
							lstSeen.Add(frm);
							lstCaptions.Add(frm.Text);
							Form frmAnswer = frm;
							frm.BeginInvoke(new MethodInvoker(() => fnAnswer(frmAnswer)));
						}
					}
				};
				tmr.Start();
				fnBody();
			}
			return lstCaptions;
		}
	}
}
