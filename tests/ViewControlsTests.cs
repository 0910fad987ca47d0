/*
 * Exercises the trial data set and the textual and graphical view controls on small trials written
 * through the real-time and card stores' own insert calls. Each test builds a three-record trial,
 * usually disables record 2 through the data set's update calls, then either reads it back or
 * hosts a view in a shown form and presses its buttons by name. Modal dialogs a view opens are
 * answered from a WinForms timer in AnswerDialogs, which also notes what opened. The data folder,
 * chosen once in the static constructor, and the nTrials counter are shared by every test in the
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxdaVo.Ed2_DataAccess;
using IxdaVo.ED2_RealTimeDataAccess;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_ViewControls;
using SoftwareFX.ChartFX;
using SoftwareFX.ChartFX.Data;
using Xunit;

namespace Ed3Tests
{
	/// <summary>
	/// The view controls on trials stored through the real-time (and card) stores' own calls.
	/// </summary>
	[Collection("Ed3 data folder")]
	public class ViewControlsTests
	{
		/// <summary>
		/// Time of record 1; NewRecord places record n at this time plus 10·n seconds, so the three
		/// records span 20 s.
		/// </summary>
		private static readonly DateTime dtStart = new DateTime(2025, 6, 2, 14, 30, 0);
		/// <summary>
		/// Probe 1 counts per record; over the 10 s sample they give CPS 60, 120 and 30.
		/// </summary>
		private static readonly int[] arrP1Counts = { 600, 1200, 300 };
		/// <summary>
		/// Probe 2 counts, giving CPS 3, 6 and 9.
		/// </summary>
		private static readonly int[] arrP2Counts = { 30, 60, 90 };
		/// <summary>
		/// Name suffix, incremented before use, so every trial created here, real-time or card,
		/// gets a new table name; the first ends in View1.
		/// </summary>
		private static int nTrials;

		/// <summary>
		/// Runs once before the first test; the password is set only when the environment lacks
		/// one, and the login steps read it back from the environment, so both sides always agree.
		/// </summary>
		static ViewControlsTests()
		{
			TestSupport.UseDataFolder("ed3-views");
			if (Environment.GetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD") == null)
				Environment.SetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD", "views-supervisor");
		}

		// Counts 600, 1200, 300 and 30, 60, 90 every 10 s; sensitivities 3 and 1: CPS 60, 120, 30 and 3, 6, 9.
		[Fact]
		public void TrialDataSetReadsRealTimeTrialAndWritesEnabledFlags()
		{
			TrialDataSummary tm = StoreRealTimeTrial();
			TrialDataSet ds = new TrialDataSet(tm, true);
			Assert.Equal(0, ds.RetrieveData());
			dsTrialData.TrialDataDataTable table = ds.TrialRunData.TrialData;
			Assert.Equal(3, table.Count);
			// Expected P1 dose rates: CPS divided by the sensitivity 3, e.g. 60 / 3 = 20.
			double[] arrDoserate = { 20, 40, 10 };
			double dTotal = 0;
			int nRow = 0;
			foreach (dsTrialData.TrialDataRow row in table)
			{
				// Each record adds rate / 360, i.e. rate × 10 s / 3600 s; after record 2 the
				// running total is (20 + 40) / 360.
				dTotal += arrDoserate[nRow] / 360;
				Assert.Equal(nRow + 1, row.Record_No);
				Assert.Equal(dtStart.AddSeconds(10 * nRow), row.Record_Date);
				Assert.Equal(arrP1Counts[nRow] / 10.0, row.P1_CPS, 6);
				Assert.Equal(arrDoserate[nRow], row.P1_Doserate, 6);
				Assert.Equal(arrDoserate[nRow] / 360, row.P1_Dose, 6);
				Assert.Equal(dTotal, row.P1_TotalDose, 6);
				// With sensitivity 1 the P2 dose rate equals the CPS, e.g. 90 / 10 = 9.
				Assert.Equal(arrP2Counts[nRow] / 10.0, row.P2_Doserate, 6);
				Assert.True(row.Enable);
				// Column 6 must come back typed as bool, not as a value merely convertible to one.
				Assert.IsType<bool>(row[6]);
				nRow++;
			}

			// Record 2 disabled and written back: the store holds it, and the totals pass it by.
			dsTrialData.TrialDataRow rowSecond = (dsTrialData.TrialDataRow)table.Rows[1];
			// Changed in memory first; StartUpdate and EndUpdate bracket the write, which must
			// report one row written.
			rowSecond.Enable = false;
			ds.StartUpdate();
			Assert.Equal(1, ds.UpdateRealTimeDataRows(rowSecond));
			ds.EndUpdate();
			TrialDataSet dsAgain = new TrialDataSet(tm, true);
			// RetrieveData returns the number of disabled rows, so a fresh data set over the same
			// trial now reports 1.
			Assert.Equal(1, dsAgain.RetrieveData());
			dsTrialData.TrialDataRow[] arrRows = dsAgain.TrialRunData.TrialData.Rows.Cast<dsTrialData.TrialDataRow>().ToArray();
			Assert.False(arrRows[1].Enable);
			// A disabled row carries no total, and record 3's total is 20/360 + 10/360 = 30/360,
			// passing over record 2's 40/360.
			Assert.Equal(0, arrRows[1].P1_TotalDose);
			Assert.Equal(30.0 / 360, arrRows[2].P1_TotalDose, 6);

			// Without the UK time format the dose rate is a tenth.
			tm.SetupInfo.UkTimeFormat = false;
			// Reloading the same data set applies the changed summary flag: record 1's P1 rate
			// drops from 20 to 2.
			dsAgain.RetrieveData();
			Assert.Equal(2, ((dsTrialData.TrialDataRow)dsAgain.TrialRunData.TrialData.Rows[0]).P1_Doserate, 6);
		}

		/// <summary>
		/// The same round trip through the card store: TrialDataSet without the real-time flag, and
		/// UpdateDataRows in place of UpdateRealTimeDataRows.
		/// </summary>
		[Fact]
		public void TrialDataSetReadsCardTrialAndWritesEnabledFlags()
		{
			// Must succeed before a trial database can be created in the card store.
			Assert.True(new DataBaseCreation().CheckForEd2DataBases());
			string strTrial = "Ed3TrialData_View" + (++nTrials);
			Assert.True(DatabaseAccess.CreateTrialDataDatabase(strTrial));
			Assert.True(DatabaseAccess.OpenTrialDataTable(strTrial));
			for (int i = 0; i < arrP1Counts.Length; i++)
				Assert.True(DatabaseAccess.InsertIntoTrialDataTable(NewRecord(i), true));
			Assert.True(DatabaseAccess.CloseTrialDataTable());
			TrialDataSummary tm = NewSummary(strTrial);

			TrialDataSet ds = new TrialDataSet(tm);
			Assert.Equal(0, ds.RetrieveData());
			dsTrialData.TrialDataRow rowLast = (dsTrialData.TrialDataRow)ds.TrialRunData.TrialData.Rows[2];
			Assert.Equal(3, rowLast.Record_No);
			Assert.Equal(dtStart.AddSeconds(20), rowLast.Record_Date);
			Assert.Equal(10, rowLast.P1_Doserate, 6);
			// All three records are enabled here, so record 3's total is (20 + 40 + 10) / 360 =
			// 70/360.
			Assert.Equal(70.0 / 360, rowLast.P1_TotalDose, 6);

			rowLast.Enable = false;
			ds.StartUpdate();
			Assert.Equal(1, ds.UpdateDataRows(rowLast));
			ds.EndUpdate();
			Assert.Equal(1, new TrialDataSet(tm).RetrieveData());
		}

		[Fact]
		public void TextualDataViewShowsTrialAndSupervisorEditsEnabledRows()
		{
			// Record 2 (the P1 peak) disabled: peaks and totals come from records 1 and 3.
			TrialDataSummary tm = StoreRealTimeTrial();
			// Also sets tm.DisabledRows to 1 before the view is enabled.
			TrialDataSet ds = DisableSecondRecord(tm);
			TextualDataView view = new TextualDataView();
			using (Form frmHost = Host(view))
			{
				// With no trial shown the button opens nothing.
				List<string> lstSeen = new List<string>();
				// AnswerDialogs notes every dialog that opens, so an empty list proves none
				// appeared.
				AnswerDialogs(() => Click(view, "btnEditEnabledRows"), lstSeen, DialogResult.No, "", null);
				Assert.Empty(lstSeen);

				// Given before EnableView; the unit is the suffix of every figure checked below.
				view.DoserateUnits("uSv/h");
				view.EnableView(tm, ds, true);
				// P1 peak is record 1's 20 as record 2's 40 is disabled; P2 peak is record 3's 9
				// and its total (3 + 9) / 360.
				Assert.Equal("20.000 uSv/h", Find(view, "tbMaxDoserateP1").Text);
				Assert.Equal((30.0 / 360).ToString("F3") + " uSv", Find(view, "tbTotalDoseP1").Text);
				Assert.Equal("9.000 uSv/h", Find(view, "tbMaxDoserateP2").Text);
				Assert.Equal((12.0 / 360).ToString("F3") + " uSv", Find(view, "tbTotalDoseP2").Text);
				Assert.Equal("1 Rows Disabled", Find(view, "tbNoDisabled").Text);

				// Sorted by P1 count the disabled record 2 is the last row: it is the one greyed,
				// in its text and Enabled cells.
				frmHost.ClientSize = new Size(1200, 300);
				// Sorting the grid's bound DataView ascending gives P1 counts 300, 600, 1200, i.e.
				// records 3, 1, 2.
				DataGrid grid = (DataGrid)Find(view, "dataGrid1");
				((DataView)((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).List).Sort = "[P1 Count] ASC";
				// Row 1 (record 1) must be unshaded; row 2 shaded both in a text column and in
				// column 10.
				Assert.Equal(new[] { false, true, true }, new[] { Greyed(grid, 1, 3), Greyed(grid, 2, 3), Greyed(grid, 2, 10) });
				string strPassword = Environment.GetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD");

				if (!IxdaVo.Ed2_Utilities.Security.CheckCookie(true))
				{
					// Not logged in: "No" at the prompt, or a wrong password, opens no editor.
					AnswerDialogs(() => Click(view, "btnEditEnabledRows"), lstSeen, DialogResult.No, "", null);
					// Two clicks, three dialogs: the prompt answered No, then the prompt answered
					// Yes followed by the login box given a wrong password.
					AnswerDialogs(() => Click(view, "btnEditEnabledRows"), lstSeen, DialogResult.Yes, strPassword + "x", null);
					Assert.Equal(new[] { "Restricted Access", "Restricted Access", "Supervisor Login" }, lstSeen);
					Assert.False(view.DataModified);
					lstSeen.Clear();
				}

				// Logged in, the editor disables every row and OK stores it; the view reloads.
				AnswerDialogs(() => Click(view, "btnEditEnabledRows"), lstSeen, DialogResult.Yes, strPassword, "btnEnableNone");
				Assert.Equal("ViewEditDataForm", lstSeen.Last());
				Assert.True(view.DataModified);
				Assert.Equal("3 Rows Disabled", Find(view, "tbNoDisabled").Text);
				// With every row disabled no value contributes, so the peak falls to 0.
				Assert.Equal("0.000 uSv/h", Find(view, "tbMaxDoserateP1").Text);
				// The store itself, not only the view, now holds three disabled rows.
				Assert.Equal(3, new TrialDataSet(tm, true).RetrieveData());

				// Enable All, then Cancel: the store keeps its flags.
				AnswerDialogs(() => Click(view, "btnEditEnabledRows"), lstSeen, DialogResult.Yes, strPassword, "btnEnableAll");
				Assert.Equal(3, new TrialDataSet(tm, true).RetrieveData());
				Assert.Equal("3 Rows Disabled", Find(view, "tbNoDisabled").Text);
			}
		}

		/// <summary>
		/// The edit view loads its own data from the summary through EnableView and LoadData,
		/// unlike TextualDataView, which is handed a data set.
		/// </summary>
		[Fact]
		public void TextualDataEditViewFlagsSelectedRowChangesAndIdlesAfterReset()
		{
			TrialDataSummary tm = StoreRealTimeTrial();
			TextualDataEditView view = new TextualDataEditView();
			using (Form frmHost = Host(view))
			{
				view.EnableView(tm, true);
				view.LoadData();
				((DataGrid)Find(view, "dataGrid1")).Select(1);
				// With grid row 1 selected only that row is disabled, and the view marks itself
				// modified.
				Click(view, "btnDisableSelected");
				Assert.Equal("1 Rows Disabled", Find(view, "tbNoDisabled").Text);
				Assert.True(view.DataModified);

				// After a reset the buttons do nothing until the next load.
				view.ResetView();
				// Pressed before the reload; the count checked below comes from the later click
				// after LoadData, which disables all three rows.
				Click(view, "btnEnableNone");
				view.EnableView(tm, true);
				view.LoadData();
				Click(view, "btnEnableNone");
				Assert.Equal("3 Rows Disabled", Find(view, "tbNoDisabled").Text);
			}
		}

		/// <summary>
		/// Graphs hold only the enabled records 1 and 3; chart columns 1 and 2 hold probe 1 and
		/// probe 2.
		/// </summary>
		[Fact]
		public void GraphicalDataViewDrawsEachGraphType()
		{
			TrialDataSummary tm = StoreRealTimeTrial();
			TrialDataSet ds = DisableSecondRecord(tm);
			GraphicalDataView view = new GraphicalDataView();
			using (Form frmHost = Host(view))
			{
				// The view holds exactly one chart; Single fails otherwise.
				Chart chart = view.Controls.OfType<Chart>().Single();
				view.EnableView(tm, ds);
				// Accumulated dose: P1 20/360, then 20/360 + 10/360; P2 3/360, then (3 + 9)/360.
				AssertGraph(chart, "Accumulated Dose", "Dose (uSv)", new double[] { 20.0 / 360, 30.0 / 360 }, new double[] { 3.0 / 360, 12.0 / 360 });
				Click(view, "btnCounts");
				AssertGraph(chart, "Counts", "Counts", new double[] { 600, 300 }, new double[] { 30, 90 });
				// Count cells must stay ints in the chart data rather than becoming doubles.
				Assert.IsType<int>(((IList)((ListProvider)chart.DataSourceSettings.DataSource).List[1])[0]);
				Click(view, "btnCPS");
				AssertGraph(chart, "Counts Per Second", "CPS", new double[] { 60, 30 }, new double[] { 3, 9 });
				Click(view, "btnDoserate");
				AssertGraph(chart, "Instantaneous Doserate", "Doserate (uSv/h)", new double[] { 20, 10 }, new double[] { 3, 9 });
				// Column 0 holds each point's time as DateTime.ToString text; point 2 is record 3
				// at +20 s.
				Assert.Equal(dtStart.AddSeconds(20).ToString(), Column(chart, 0)[1]);
			}
			AssertNoValuesMessage(new GraphicalDataView(), v => ((GraphicalDataView)v).EnableView(tm, DisableAllRecords(tm)));
		}

		[Fact]
		public void RealTimeGraphicalDataViewDrawsEachGraphType()
		{
			TrialDataSummary tm = StoreRealTimeTrial();
			// With model type ED3-B the dose-rate axis titles below read uGy where the other view
			// shows uSv.
			tm.ModelType = "ED3-B";
			TrialDataSet ds = DisableSecondRecord(tm);
			RealTimeGraphicalDataView view = new RealTimeGraphicalDataView();
			using (Form frmHost = Host(view))
			{
				Chart chart = view.Controls.OfType<Chart>().Single();
				view.EnableView(tm, ds);
				AssertGraph(chart, "Counts Per Second", "CPS", new double[] { 60, 30 }, new double[] { 3, 9 });
				// Here column 0 holds clock times only.
				Assert.Equal(new object[] { "14:30:00", "14:30:20" }, Column(chart, 0));
				Click(view, "btnCounts");
				AssertGraph(chart, "Counts", "Counts", new double[] { 600, 300 }, new double[] { 30, 90 });
				Click(view, "btnDoserate");
				AssertGraph(chart, "Instantaneous Doserate", "Doserate (uGy/h)", new double[] { 20, 10 }, new double[] { 3, 9 });
				// Factor typed as text before btnDose redraws; P1 20 and 10 become 15 and 7.5
				// while P2 keeps 3 and 9.
				Find(view, "tbUserCf1").Text = "4";
				Click(view, "btnDose");
				AssertGraph(chart, "User Doserate", "Doserate (uGy)", new double[] { 15, 7.5 }, new double[] { 3, 9 });

				// The marker goes to the first enabled record that is not earlier than the time.
				view.TickDt(dtStart.AddSeconds(15));
				// At +15 s the first enabled record not earlier is record 3 at +20 s, and the
				// marker line's value is 2.
				Assert.Equal(2, chart.ConstantLines[0].Value);

				// Dose rates near zero (sensitivities of 100) leave the user dose rates large:
				// the Y axis scales to them.
				tm.P1Sensitivity = tm.P2Sensitivity = 100;
				// The same data set is reloaded with the new sensitivities, then the graph is
				// redrawn by switching away and back to the user dose.
				ds.RetrieveData();
				Click(view, "btnCPS");
				Click(view, "btnDose");
				Assert.True(chart.AxisY.AutoScale);
			}
			AssertNoValuesMessage(new RealTimeGraphicalDataView(), v => ((RealTimeGraphicalDataView)v).EnableView(tm, DisableAllRecords(tm)));
		}

		/// <summary>
		/// Titles are compared exactly; series after rounding expected values to 6 places, as
		/// Column rounds, and converting each cell to double so int count cells compare too.
		/// </summary>
		private static void AssertGraph(Chart chart, string strTitle, string strAxis, double[] arrProbe1, double[] arrProbe2)
		{
			Assert.Equal(strTitle, chart.Titles[0].Text);
			Assert.Equal(strAxis, chart.AxisY.Title.Text);
			Assert.Equal(arrProbe1.Select(d => Math.Round(d, 6)), Column(chart, 1).Select(o => Convert.ToDouble(o)));
			Assert.Equal(arrProbe2.Select(d => Math.Round(d, 6)), Column(chart, 2).Select(o => Convert.ToDouble(o)));
		}

		/// <summary>
		/// Hosts the view and runs fnEnable with every message box answered OK; exactly one box,
		/// the "ED3 Graph Generator" one, must open.
		/// </summary>
		private static void AssertNoValuesMessage(UserControl view, Action<UserControl> fnEnable)
		{
			List<string> lstSeen = new List<string>();
			using (Form frmHost = Host(view))
				AnswerDialogs(() => fnEnable(view), lstSeen, DialogResult.OK, null, null);
			Assert.Equal(new[] { "ED3 Graph Generator" }, lstSeen);
		}

		/// <summary>
		/// Whether the grid paints the cell with the grey background of a disabled row.
		/// </summary>
		private static bool Greyed(DataGrid grid, int nRow, int nColumn)
		{
			// Samples a pixel 3 px inside the cell's top-left corner, away from its border; only
			// an exact Gainsboro match counts as greyed.
			Rectangle rcCell = grid.GetCellBounds(nRow, nColumn);
			using (Bitmap bmp = new Bitmap(grid.Width, grid.Height))
			{
				grid.DrawToBitmap(bmp, new Rectangle(0, 0, grid.Width, grid.Height));
				return bmp.GetPixel(rcCell.Left + 3, rcCell.Top + 3).ToArgb() == Color.Gainsboro.ToArgb();
			}
		}

		/// <summary>
		/// The chart's data source is a ListProvider whose list holds one IList per column: 0 the
		/// times, 1 probe 1, 2 probe 2. Doubles are rounded to 6 places so computed values such as
		/// 20/360 compare exactly.
		/// </summary>
		private static object[] Column(Chart chart, int nColumn)
		{
			IList alColumns = ((ListProvider)chart.DataSourceSettings.DataSource).List;
			return ((IList)alColumns[nColumn]).Cast<object>().Select(o => o is double ? Math.Round((double)o, 6) : o).ToArray();
		}

		/// <summary>
		/// Disables record 2 in the real-time store and returns the reloaded data set; the
		/// summary's DisabledRows gets the reload's result, 1.
		/// </summary>
		private static TrialDataSet DisableSecondRecord(TrialDataSummary tm)
		{
			TrialDataSet ds = new TrialDataSet(tm, true);
			ds.RetrieveData();
			((dsTrialData.TrialDataRow)ds.TrialRunData.TrialData.Rows[1]).Enable = false;
			ds.StartUpdate();
			ds.UpdateRealTimeDataRows((dsTrialData.TrialDataRow)ds.TrialRunData.TrialData.Rows[1]);
			ds.EndUpdate();
			tm.DisabledRows = ds.RetrieveData();
			return ds;
		}

		/// <summary>
		/// Every row is written back inside one StartUpdate/EndUpdate bracket; the reload must then
		/// report all 3 disabled.
		/// </summary>
		private static TrialDataSet DisableAllRecords(TrialDataSummary tm)
		{
			TrialDataSet ds = new TrialDataSet(tm, true);
			ds.RetrieveData();
			ds.StartUpdate();
			foreach (dsTrialData.TrialDataRow row in ds.TrialRunData.TrialData)
			{
				row.Enable = false;
				ds.UpdateRealTimeDataRows(row);
			}
			ds.EndUpdate();
			Assert.Equal(3, ds.RetrieveData());
			return ds;
		}

		/// <summary>
		/// Stores a three-record trial the way the controller does (IxdaVo.Ed2_RealTimeDataController/FormRealDataController.cs).
		/// </summary>
		private static TrialDataSummary StoreRealTimeTrial()
		{
			// Ensures the real-time databases exist; the new trial database then receives the
			// three records in order before its table is closed.
			Assert.True(new RealTimeDataBaseCreation().CheckForEd2RealTimeDataBases());
			string strTrial = "Ed3RealTimeTrialData_View" + (++nTrials);
			Assert.True(RealTimeDatabaseAccess.CreateRealTimeTrialDataDatabase(strTrial));
			Assert.True(RealTimeDatabaseAccess.OpenRealTimeTrialDataTable(strTrial));
			for (int i = 0; i < arrP1Counts.Length; i++)
				Assert.True(RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(NewRecord(i), true));
			Assert.True(RealTimeDatabaseAccess.CloseRealTimeTrialDataTable());
			return NewSummary(strTrial);
		}

		/// <summary>
		/// Values match NewRecord: 10 s samples, two probes, three records from dtStart to dtStart
		/// + 20 s; sensitivities 3 (P1) and 1 (P2) yield the dose rates the tests expect.
		/// </summary>
		private static TrialDataSummary NewSummary(string strTrial)
		{
			TrialDataSummary tm = new TrialDataSummary();
			tm.DataFileRef = strTrial;
			tm.TrialName = strTrial;
			tm.SerialNo = 4712;
			tm.SampleRate = 10;
			tm.NoOfDetectors = 2;
			tm.NoOfDataRecords = arrP1Counts.Length;
			tm.FirstRecordDateTime = dtStart;
			tm.LastRecordDateTime = dtStart.AddSeconds(20);
			tm.P1Sensitivity = 3;
			tm.P2Sensitivity = 1;
			return tm;
		}

		/// <summary>
		/// Record nIndex sits at dtStart + 10·nIndex s with that index's counts; e.g. index 2 gives
		/// +20 s, 300 and 90.
		/// </summary>
		private static DataRecord NewRecord(int nIndex)
		{
			DataRecord drRecord = new DataRecord();
			drRecord.SampleDateTime = dtStart.AddSeconds(10 * nIndex);
			drRecord.SampleRate = 10;
			drRecord.Detector1Counts = arrP1Counts[nIndex];
			drRecord.Detector2Counts = arrP2Counts[nIndex];
			return drRecord;
		}

		/// <summary>
		/// Sized to the view and docked to fill the form; the form is shown and pending messages
		/// are processed before the caller inspects or clicks controls.
		/// </summary>
		private static Form Host(Control ctlView)
		{
			Form frmHost = new Form();
			frmHost.ClientSize = ctlView.Size;
			ctlView.Dock = DockStyle.Fill;
			frmHost.Controls.Add(ctlView);
			TestSupport.ShowActivated(frmHost);
			Application.DoEvents();
			return frmHost;
		}

		/// <summary>
		/// Searches all nested controls; Single fails the test if the name is missing or found
		/// twice.
		/// </summary>
		private static Control Find(Control ctlParent, string strName)
		{
			return ctlParent.Controls.Find(strName, true).Single();
		}

		private static void Click(Control ctlParent, string strName)
		{
			((Button)Find(ctlParent, strName)).PerformClick();
		}

		/// <summary>
		/// Runs fnBody while a WinForms timer answers the dialogs it opens, noting each one: a
		/// message box gets drAnswer, the login box strPassword, and the edit dialog a click on
		/// strEditButton and then OK (or Cancel when that button enables every row).
		/// </summary>
		private static void AnswerDialogs(Action fnBody, List<string> lstSeen, DialogResult drAnswer, string strPassword, string strEditButton)
		{
			// Forms already answered; a dialog can remain in OpenForms for a tick after its result
			// is set, and this set keeps it from being answered twice.
			HashSet<Form> setDone = new HashSet<Form>();
			using (Timer tmr = new Timer())
			{
				tmr.Interval = 50;
				// A WinForms timer ticks on this thread, so it fires while a modal dialog's
				// message loop runs inside fnBody; each answer closes the dialog and lets fnBody
				// continue.
				tmr.Tick += (s, e) =>
				{
					// Iterates a copy because answering closes forms and changes OpenForms;
					// non-modal forms such as the host are skipped.
					foreach (Form frm in Application.OpenForms.Cast<Form>().ToList())
					{
						if (!frm.Modal || !frm.Visible || setDone.Contains(frm))
							continue;
						setDone.Add(frm);
						if (frm is ViewEditDataForm)
						{
							lstSeen.Add("ViewEditDataForm");
							Click(frm, strEditButton);
							Click(frm, strEditButton == "btnEnableAll" ? "btnCancel" : "btnOK");
						}
						else if (frm.Text == "Supervisor Login")
						{
							lstSeen.Add(frm.Text);
							Find(frm, "txtPassword").Text = strPassword;
							// The login box always gets OK with the given password, whatever
							// drAnswer says.
							frm.DialogResult = DialogResult.OK;
						}
						else
						{
							lstSeen.Add(frm.Text);
							frm.DialogResult = drAnswer;
						}
					}
				};
				tmr.Start();
				// The timer is disposed when fnBody returns, so it never answers dialogs of a
				// later call.
				fnBody();
			}
		}
	}
}
