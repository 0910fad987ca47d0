// Tests of the real-time data controller: its form, shown, driven through its own handlers
// and menu items against the ED3 and dongle simulator (SimulatorLink, in SerialTests.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxdaVo.ED2_RealTimeDataAccess;
using IxdaVo.ED3_SiliconLabsUsb;
using IxdaVo.Ed2_RealTimeDataController;
using IxdaVo.Ed2_SerialPort;
using IxdaVo.Ed2_Utilities;
using Mono.Data.Sqlite;
using Xunit;
using static Ed3Tests.SerialTests;
using static Ed3Tests.TestSupport;

namespace Ed3Tests
{
	/// <summary>
	/// The controller's form after its start-up, with the modal boxes answered from a timer: the
	/// connect box with OK, the About box by switching diagnostics on, the rest by the test's own
	/// answers.
	/// </summary>
	sealed class Controller : IDisposable
	{
		/// <summary>
		/// The form under test. Every helper below reaches into it by reflection, through its
		/// private fields and private handlers, so a renamed field or handler breaks the tests only
		/// when they run.
		/// </summary>
		public readonly FormRealDataController frm;
		/// <summary>
		/// Answers registered through OnDialog. Each one gets whatever form the timer hands over
		/// and must check the kind or title itself, ignoring any form that is not its own.
		/// </summary>
		readonly List<Action<Form>> lstAnswers = new List<Action<Form>>();
		/// <summary>
		/// Disposed first in Dispose, before the port is closed and the form is disposed.
		/// </summary>
		readonly Timer timerAnswer;

		/// <summary>
		/// The order matters. The form is shown, then the default answer is registered as the first
		/// in the list, then the answer timer starts. Only then does the constructor wait for
		/// start-up.
		/// </summary>
		public Controller()
		{
			frm = new FormRealDataController();
			TestSupport.ShowActivated(frm);
			// The default answer presses OK on the "ED3 Connect" box. It switches diagnostics on
			// in the HelpForm and then closes that with OK.
			OnDialog(delegate(Form f)
			{
				if (IsMessageBox(f, "ED3 Connect"))
				{
					f.DialogResult = DialogResult.OK;
				}
				else if (f is HelpForm)
				{
					((HelpForm)f).DiagnosticState = true;
					f.DialogResult = DialogResult.OK;
				}
			});
			// Runs every registered answer, in the order registered, on the form it is given. It
			// walks a copy (ToList), so an answer that calls OnDialog cannot change the list while
			// it is being walked.
			timerAnswer = Answer(delegate(Form f)
			{
				foreach (Action<Form> answer in lstAnswers.ToList())
				{
					answer(f);
				}
			});
			// Start-up counts as done once the private establishCommsForm field is set. If that
			// takes over 5000 ms, the test fails here.
			Assert.True(Until(() => Get<object>("establishCommsForm") != null, 5000), "the start-up did not run");
		}

		public void OnDialog(Action<Form> answer)
		{
			lstAnswers.Add(answer);
		}

		/// <summary>
		/// Reads a private instance field by name. A misspelt name yields a null FieldInfo, and
		/// GetValue then throws NullReferenceException. A wrong T throws InvalidCastException.
		/// </summary>
		public T Get<T>(string strField)
		{
			return (T)typeof(FormRealDataController).GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
		}

		public string Text(string strControl)
		{
			return Get<Control>(strControl).Text;
		}

		/// <summary>
		/// Invokes a private handler with a null sender and EventArgs.Empty, so a handler that
		/// reads its sender sees null. An exception inside the handler arrives wrapped in
		/// TargetInvocationException.
		/// </summary>
		public void Call(string strHandler)
		{
			typeof(FormRealDataController).GetMethod(strHandler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { null, EventArgs.Empty });
		}

		/// <summary>
		/// PerformClick raises the item's Click synchronously. A modal box opened by the item holds
		/// this call until an answer closes it.
		/// </summary>
		public void Click(string strMenuItem)
		{
			Get<MenuItem>(strMenuItem).PerformClick();
		}

		/// <summary>
		/// Returns false on timeout rather than failing. Callers assert on the result, or pass ()
		/// =&gt; false to use it as a pause that keeps messages flowing.
		/// </summary>
		public bool Until(Func<bool> done, int nMs = 8000)
		{
			return PumpUntil(done, nMs);
		}

		public bool Connected
		{
			// Both must hold: the caption reads "Disconnect" and the button is enabled. The
			// caption alone does not count as connected.
			get { return Text("btnEstablishComms") == "Disconnect" && Get<Button>("btnEstablishComms").Enabled; }
		}

		public string PortStatus
		{
			// In these tests the panel reads like "Com 9, 57600,n,8,1 - Closed", with " - Open"
			// once the port is open.
			get { return Get<StatusBarPanel>("sbpComms").Text; }
		}

		public Form CommsForm
		{
			get { return Get<Form>("establishCommsForm"); }
		}

		public void Connect()
		{
			// The same handler both connects and disconnects. The wait uses the 8000 ms default,
			// and the failure message carries the port status.
			Call("btnEstablishComms_Click");
			Assert.True(Until(() => Connected), "not connected: " + PortStatus);
		}

		// Sends a diagnostics command and waits for its line in the command window.
		public void Command(string strHandler, string strExpected)
		{
			// Clearing first means the Contains check can only match a line written by this
			// command, not one left over from an earlier command.
			Call("btnCmdClear_Click");
			Call(strHandler);
			Assert.True(Until(() => Text("rtbCmd").Contains(strExpected), 5000), strHandler + ": no \"" + strExpected + "\" in\n" + Text("rtbCmd"));
		}

		public void Dispose()
		{
			timerAnswer.Dispose();
			// The port's reader would outlive the form and report each late frame in an error box.
			Call("menuCommClose_Click");
			frm.Dispose();
		}
	}

	/// <summary>
	/// Tests in the same xUnit collection never run in parallel, so these tests and the other
	/// classes in "Ed3 data folder" do not share the data folder at the same time.
	/// </summary>
	[Collection("Ed3 data folder")]
	public class ControllerTests
	{
		static ControllerTests()
		{
			// Runs once, before the first test of this class.
			TestSupport.UseDataFolder("ed3-controller");
		}

		static string SettingsFile
		{
			// The file name is appended to the working directory with no separator in between.
			get { return ApplicationSettings.GetWorkingDirectory() + "Ed2RealTimeDataControllerSettings.xml"; }
		}

		static void WriteSettings(int nPort, string strBaud)
		{
			// Replaces the whole file. For example, (9, "57600,n,8,1") leads the first test to
			// expect the status "Com 9, 57600,n,8,1 - Closed".
			File.WriteAllText(SettingsFile, "<?xml version=\"1.0\"?>\n<Settings><ComPort>" + nPort + "</ComPort><BaudString>" + strBaud + "</BaudString><SaveDirectory /></Settings>");
		}

		static int SavedPort()
		{
			// A fresh settings object reads the file from disk. SavedPort therefore shows what has
			// been saved, not what the form holds in memory.
			RealTimeDataControllerSettings settings = new RealTimeDataControllerSettings();
			Assert.True(settings.LoadSettings());
			return settings.AppSettings.ComPort;
		}

		static SqliteConnection OpenManager()
		{
			// Backslashes become slashes for the SQLite path. FailIfMissing=True makes Open throw
			// rather than create an empty store.
			string strFile = (RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory() + "Ed3RealTimeManager.mdb").Replace('\\', '/');
			SqliteConnection cn = new SqliteConnection("Data Source=" + strFile + ";FailIfMissing=True");
			cn.Open();
			return cn;
		}

		static string TrialInProgress(string strTrial)
		{
			using (SqliteConnection cn = OpenManager())
			using (SqliteCommand cmd = new SqliteCommand("SELECT TrialInProgress FROM RealTimeTrialManager WHERE DataFileRef = @f", cn))
			{
				cmd.Parameters.AddWithValue("@f", strTrial);
				// The flag is held as text and trimmed. With no row for the trial, ExecuteScalar
				// gives null and Trim throws.
				return ((string)cmd.ExecuteScalar()).Trim();
			}
		}

		[Fact]
		public void StartUp_ReadsTheSettings_AndCreatesTheRealTimeStore()
		{
			RunSta(delegate
			{
				string strManager = (RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory() + "Ed3RealTimeManager.mdb").Replace('\\', '/');
				// Deleting the manager store first lets the test show that start-up creates it.
				// The COUNT query below throws if the table is absent.
				File.Delete(strManager);
				WriteSettings(9, "57600,n,8,1");
				using (Controller c = new Controller())
				{
					Assert.Equal("Com 9, 57600,n,8,1 - Closed", c.PortStatus);
					Assert.False(c.CommsForm.Visible);
					Assert.True(File.Exists(strManager));
					using (SqliteConnection cn = OpenManager())
					using (SqliteCommand cmd = new SqliteCommand("SELECT COUNT(*) FROM RealTimeTrialManager", cn))
					{
						cmd.ExecuteScalar();
					}
				}
			});
		}

		[Fact]
		public void ConnectAuto_UsesTheDonglesPort_FillsTheSummary_AndDisconnects()
		{
			RunSta(delegate
			{
				// The settings say port 1, yet after the automatic connect the status and the
				// saved settings carry the simulator's port.
				WriteSettings(1, "115200,n,8,1");
				using (SimulatorLink sim = new SimulatorLink("--serial 4321"))
				using (Controller c = new Controller())
				{
					c.Connect();
					Assert.Equal("4321", c.Text("tbSerialNo"));
					Assert.Equal("2", c.Text("tbNumOfDetrs"));
					Assert.Equal("Compensated", c.Text("tbDetr1Type"));
					Assert.Equal("Low Energy", c.Text("tbDetr2Type"));
					Assert.Equal("0.853", c.Text("tbP1Sensitivity"));
					Assert.Equal("2.000", c.Text("tbP2Sensitivity"));
					Assert.Equal("1", c.Text("tbSampleRate"));
					Assert.Equal("UK", c.Text("tbUkFormat"));
					Assert.Equal("Com " + sim.nPort + ", 115200,n,8,1 - Open", c.PortStatus);
					Assert.Equal(sim.nPort, SavedPort());

					// A second call of the same handler disconnects.
					c.Call("btnEstablishComms_Click");
					Assert.True(c.Until(() => c.Text("btnEstablishComms") == "Connect"), "not disconnected");
					Assert.EndsWith(" - Closed", c.PortStatus);
				}
			});
		}

		[Fact]
		public void LivePreview_ShowsEachFrameInTheView()
		{
			RunSta(delegate
			{
				using (SimulatorLink sim = new SimulatorLink("--sample 2"))
				using (Controller c = new Controller())
				{
					c.Connect();
					// Finds the list recursively inside the view control. Indexing [0] throws if
					// no such control exists.
					ListView lvData = (ListView)c.Get<Control>("viewControl1").Controls.Find("lvData", true)[0];
					Assert.True(c.Until(() => lvData.Items.Count > 0), "no frame shown");
					ListViewItem row = lvData.Items[0];
					Assert.Equal(8, row.SubItems.Count);
					DateTime dtSample = DateTime.ParseExact(row.Text, "dd/MM/yyyy HH:mm:ss", null);
					// The first column is parsed as the sample time and must lie within 30 seconds
					// of now.
					Assert.True(Math.Abs((DateTime.Now - dtSample).TotalSeconds) < 30, "sample time " + row.Text);
					Assert.Equal("2", row.SubItems[1].Text);
					int nP1 = int.Parse(row.SubItems[2].Text), nP2 = int.Parse(row.SubItems[5].Text);
					// Worked example: the derived columns divide the raw counts by the 2 in column
					// 1, then the sensitivity. With nP1 = 100, column 3 is "50.00" and column 4 is
					// 50 / 0.853 = "58.617". With nP2 = 100, column 7 is 100 / 2 / 2 = "25.000".
					Assert.Equal((nP1 / 2.0).ToString("F2"), row.SubItems[3].Text);
					Assert.Equal((nP1 / 2.0 / 0.853).ToString("F3"), row.SubItems[4].Text);
					Assert.Equal((nP2 / 2.0 / 2.0).ToString("F3"), row.SubItems[7].Text);

					// With preview off, a 2.5 s pause must add no rows.
					c.Get<CheckBox>("cbPreviewData").Checked = false;
					int nRows = lvData.Items.Count;
					c.Until(() => false, 2500);
					Assert.Equal(nRows, lvData.Items.Count);
				}
			});
		}

		[Fact]
		public void Capture_StoresATrialWithItsConfiguration_AndStopCompletesIt()
		{
			RunSta(delegate
			{
				using (SimulatorLink sim = new SimulatorLink(""))
				using (Controller c = new Controller())
				{
					c.Connect();
					c.Call("btnStartCapture_Click");
					// The trial's name is read from the label that Start Capture fills.
					string strTrial = c.Text("lblDatabaseName");
					Assert.StartsWith("Ed3RealTimeTrialData_", strTrial);
					Assert.Equal("True", TrialInProgress(strTrial));
					Assert.True(c.Until(() => RealTimeDatabaseAccess.GetTrialRecordCount(strTrial) >= 2), "no rows");
					c.Call("btnStopCapture_Click");
					// The row count is read after the stop and compared below with SamplesTaken.
					int nRows = RealTimeDatabaseAccess.GetTrialRecordCount(strTrial);

					using (SqliteConnection cn = OpenManager())
					using (SqliteCommand cmd = new SqliteCommand("SELECT m.SerialNo, m.SamplesTaken, m.TrialInProgress, c.ConfigType, s.ConfigType, s.ConfigFileString " +
						"FROM RealTimeTrialManager m, RealTimeConfigFiles c, RealTimeConfigFiles s " +
						"WHERE m.DataFileRef = @f AND c.ConfigNo = m.CalFileRef AND s.ConfigNo = m.SetupFileRef", cn))
					{
						cmd.Parameters.AddWithValue("@f", strTrial);
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							Assert.True(rdr.Read(), "no trial row with its configuration");
							// 1234 is the serial the simulator gives when no --serial is passed;
							// the manual comms test sees it too.
							Assert.Equal(1234L, rdr.GetInt64(0));
							Assert.Equal(nRows, (int)rdr.GetInt64(1));
							Assert.Equal("False", rdr.GetString(2).Trim());
							Assert.Equal("CAL", rdr.GetString(3).Trim());
							Assert.Equal("SETUP", rdr.GetString(4).Trim());
							// Only the start of the setup string is checked.
							Assert.StartsWith("120", rdr.GetString(5));
						}
					}
				}
			});
		}

		[Fact]
		public void Capture_DoesNotStart_WhenTheTrialCannotBeStored()
		{
			RunSta(delegate
			{
				// An ED3 whose calibration has no serial number, then a store without its
				// configuration table: each is reported, and the capture stays off.
				foreach (string[] arrCase in new string[][] { new[] { "0000", "Database Logging" }, new[] { "1234", "ED3 Real Time Database Error" } })
				{
					using (SimulatorLink sim = new SimulatorLink("--serial " + arrCase[0]))
					using (Controller c = new Controller())
					{
						bool bBox = false;
						c.OnDialog(delegate(Form f)
						{
							if (IsMessageBox(f, arrCase[1]))
							{
								bBox = true;
								// The box is closed with Close and recorded, so the assert after
								// the start handler can see it appeared.
								f.Close();
							}
						});
						c.Connect();
						// The configuration table is dropped only in the second case, and only
						// after connecting, so only the capture start meets the missing table.
						if (arrCase[0] == "1234")
						{
							using (SqliteConnection cn = OpenManager())
							using (SqliteCommand cmd = new SqliteCommand("DROP TABLE RealTimeConfigFiles", cn))
							{
								cmd.ExecuteNonQuery();
							}
						}
						c.Call("btnStartCapture_Click");
						Assert.True(bBox, arrCase[0] + ": no " + arrCase[1]);
						Assert.Equal("Recording Off", c.Get<StatusBarPanel>("sbpRecordingStatus").Text);
						Assert.True(c.Get<Button>("btnStartCapture").Enabled);
						Assert.True(c.Get<CheckBox>("cbPreviewData").Enabled);
					}
				}
				// Checked after both cases, with the configuration table dropped in the second,
				// and must still report true.
				Assert.True(new RealTimeDataBaseCreation().CheckForEd2RealTimeDataBases());
			});
		}

		[Fact]
		public void ChangeSetup_WritesTheNewSetup_AndTheReconnectReadsItBack()
		{
			RunSta(delegate
			{
				// A locale that writes a decimal comma: the alarm levels keep their decimal point.
				System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				using (SimulatorLink sim = new SimulatorLink("--sample 1"))
				using (Controller c = new Controller())
				{
					c.Connect();
					// Registered after Connect, so the Yes answer applies only to the setup
					// change's confirmation box.
					c.OnDialog(delegate(Form f)
					{
						if (IsMessageBox(f, "Change ED3 setup"))
						{
							f.DialogResult = DialogResult.Yes;
						}
					});
					Control setup = c.Get<Control>("modifySetupControl");
					setup.Controls.Find("tbSampleTime", true)[0].Text = "3";
					setup.Controls.Find("tbTotalDoseAlarmLevel", true)[0].Text = "123.4";
					c.Call("btnSetNewSampleRate_Click");
					// The change triggers a reconnect. The test waits up to 10000 ms for both the
					// new rate and a fresh connection.
					Assert.True(c.Until(() => c.Text("tbSampleRate") == "3" && c.Connected, 10000), "no reconnect with the new setup");
					Assert.Equal("123.4", setup.Controls.Find("tbTotalDoseAlarmLevel", true)[0].Text);
					// The rate alarm was not touched and still reads back with a decimal point
					// under de-DE.
					Assert.Equal("100.0", setup.Controls.Find("tbTotalDoseRateAlarmLevel", true)[0].Text);
					ListView lvData = (ListView)c.Get<Control>("viewControl1").Controls.Find("lvData", true)[0];
					Assert.True(c.Until(() => lvData.Items.Count > 0), "no frame after the change");
					Assert.Equal("3", lvData.Items[0].SubItems[1].Text);
				}
			});
		}

		[Fact]
		public void ManualComms_PortFromTheSettingsDialog_Connects_AndExitSavesIt()
		{
			RunSta(delegate
			{
				WriteSettings(1, "115200,n,8,1");
				using (SimulatorLink sim = new SimulatorLink(""))
				using (Controller c = new Controller())
				{
					// Cleared after start-up. The dongle wrapper then reports no dongles, so the
					// port can only come from the settings dialog.
					Environment.SetEnvironmentVariable("ED3_DONGLES", null);
					c.Click("miManualComms");
					Assert.True(c.Get<MenuItem>("miManualComms").Checked);
					c.OnDialog(delegate(Form f)
					{
						if (f is SettingsDlg)
						{
							((SettingsDlg)f).PortNo = "COM" + sim.nPort;
							// The dialog takes "COM<n>", while the status bar shows "Com <n>".
							f.DialogResult = DialogResult.OK;
						}
					});
					c.Click("miCommSettings");
					Assert.Equal("Com " + sim.nPort + ", 115200,n,8,1 - Closed", c.PortStatus);
					c.Connect();
					Assert.Equal("1234", c.Text("tbSerialNo"));
					c.Call("btnEstablishComms_Click");
					Assert.True(c.Until(() => c.Text("btnEstablishComms") == "Connect"), "not disconnected");
					// Disconnecting leaves the saved port at 1. Only the Exit item writes the new
					// port, as the next check shows.
					Assert.Equal(1, SavedPort());

					c.Click("mnuExit");
					Assert.Equal(sim.nPort, SavedPort());
				}
			});
		}

		[Fact]
		public void PairEd3_PairsTheDongle_AndSavesItsPort()
		{
			RunSta(delegate
			{
				WriteSettings(1, "115200,n,8,1");
				using (SimulatorLink sim = new SimulatorLink("--dongle --address 00ED3000BEEF"))
				using (Controller c = new Controller())
				{
					bool bStarted = false;
					string strPaired = null;
					System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
					// The pairing form's button is clicked once, on the first tick it is visible.
					// If 30 s pass, the form is closed as a limit. The device list is answered
					// with OK, and the discovery box's text is kept before it is closed.
					c.OnDialog(delegate(Form f)
					{
						if (f is FormPairConnection && f.Visible)
						{
							if (!bStarted)
							{
								bStarted = true;
								Find<Button>(f, "btnPairEd3").PerformClick();
							}
							else if (sw.ElapsedMilliseconds > 30000)
							{
								f.Close();
							}
						}
						else if (f is FormDevices)
						{
							Find<Button>(f, "btnOK").PerformClick();
						}
						else if (IsMessageBox(f, "ED3 Discovery"))
						{
							strPaired = f.Text;
							f.Close();
						}
					});
					c.Click("miPairEd3");
					// Checked straight after Click, with no wait.
					Assert.NotNull(strPaired);
					Assert.Equal(sim.nPort, SavedPort());
					Assert.StartsWith("Com " + sim.nPort + ",", c.PortStatus);
				}
			});
		}

		[Fact]
		public void Diagnostics_AboutSwitchesThemOn_AndEachCommandGetsItsReply()
		{
			RunSta(delegate
			{
				using (SimulatorLink sim = new SimulatorLink("--sample 1"))
				using (Controller c = new Controller())
				{
					// Closes any "Communications Error" box so it cannot hold up the commands
					// below.
					c.OnDialog(delegate(Form f)
					{
						if (IsMessageBox(f, "Communications Error"))
						{
							f.Close();
						}
					});
					// The default answer switches diagnostics on in the box this item opens. That
					// is what puts the diagnostics tab and menu in place.
					c.Click("menuItem2");
					Assert.Contains(c.Get<TabPage>("tabPageDiagnostics"), c.Get<TabControl>("tabControl1").TabPages.Cast<TabPage>());
					Assert.True(c.Get<MenuItem>("menuDiags").Visible);
					c.Connect();

					c.Command("btnRtoOff_Click", "Stop Real Time Output: Response confirmed");
					c.Command("btnDiskLogOn_Click", "Start Disk Logging: Response confirmed");
					c.Command("btnDiskLogOff_Click", "Stop Disk Logging: Response confirmed");
					c.Command("btnGetCal_Click", "*03 Download Cal Data File Received - OK");
					c.Command("btnSetup_Click", "*04 Download Setup Data File Received - OK");
					// The new rate is set before the command that uploads it.
					c.Get<NumericUpDown>("nudNewSampleRate").Value = 3;
					c.Command("btnSetSampleRate_Click", "*06 Upload Setup Data File Received - OK");
					c.Command("btnSetTime_Click", "Set Time And Date: Response confirmed and validated");
					c.Command("btnGetEd2Time_Click", "Get Time And Date: Response confirmed");
					c.Command("btnDatabaseLoggingOn_Click", "Database Created, Logging Started");
					c.Command("btnDatabaseLoggingOff_Click", "Database Logging Stopped");
					// The first frame at the new rate comes after the old watchdog period (2.5 s).
					c.Command("btnRtoOn_Click", "Data Rx: SR: 3,");
					Assert.True(c.Connected, "the watchdog kept the old sample rate");

					// The item must flip the port's timeout flag, whichever way it started.
					bool bTimeout = c.Get<PortCtrl>("portCtrl1").TimeoutEnable;
					c.Click("miEnableComTimeout");
					Assert.NotEqual(bTimeout, c.Get<PortCtrl>("portCtrl1").TimeoutEnable);
					c.Click("miClosePort");
					Assert.EndsWith(" - Closed", c.PortStatus);
					c.Click("miOpenPort");
					Assert.EndsWith(" - Open", c.PortStatus);
					c.Click("miClosePort");

					c.Click("miDongleDiagnostics");
					c.Click("miAutoConnectDiagnostics");
					// Both tools are still open after their Click returned, so they are found
					// among the open forms and closed here. The count of 2 assumes no such form
					// was left open earlier.
					Form[] arrTools = Application.OpenForms.Cast<Form>().Where(f => f is FormTestSilLabsUsb || f is FormAutoConnect).ToArray();
					Assert.Equal(2, arrTools.Length);
					foreach (Form f in arrTools)
					{
						f.Close();
					}
				}
			});
		}

		[Fact]
		public void ConnectionLoss_StopsTheCapture_AndAStallTripsTheWatchdog()
		{
			RunSta(delegate
			{
				// Each fault must raise a "Communications Error" box, disconnect within 10 s and
				// leave the trial marked as not in progress.
				foreach (string strFault in new string[] { "--drop-after 3", "--stall-after 2" })
				{
					using (SimulatorLink sim = new SimulatorLink(strFault))
					using (Controller c = new Controller())
					{
						bool bBox = false;
						c.OnDialog(delegate(Form f)
						{
							if (IsMessageBox(f, "Communications Error"))
							{
								bBox = true;
								f.Close();
							}
						});
						c.Connect();
						c.Call("btnStartCapture_Click");
						string strTrial = c.Text("lblDatabaseName");
						Assert.True(c.Until(() => bBox && c.Text("btnEstablishComms") == "Connect", 10000), strFault + ": still connected");
						Assert.EndsWith(" - Closed", c.PortStatus);
						Assert.Equal("False", TrialInProgress(strTrial));
					}
				}
			});
		}

		[Fact]
		public void ConnectErrors_NoReplyRetriesUntilCancel_BadChecksumIsRejected_NoProbesDisconnects()
		{
			RunSta(delegate
			{
				using (SimulatorLink sim = new SimulatorLink("--silent"))
				using (Controller c = new Controller())
				{
					c.Call("btnEstablishComms_Click");
					ProgressBar pbProgress = c.CommsForm.Controls.OfType<ProgressBar>().First();
					// A progress value of 2 or more is taken as a retry after a timeout. The first
					// button on the connect form cancels it.
					Assert.True(c.Until(() => pbProgress.Value >= 2), "no retry after a timeout");
					Assert.True(c.CommsForm.Visible);
					c.CommsForm.Controls.OfType<Button>().First().PerformClick();
					Assert.False(c.CommsForm.Visible);
					Assert.Equal("Connect", c.Text("btnEstablishComms"));
					Assert.EndsWith(" - Closed", c.PortStatus);
				}
				using (SimulatorLink sim = new SimulatorLink("--bad-checksum"))
				using (Controller c = new Controller())
				{
					// Diagnostics are switched on so the checksum failure line appears in rtbCmd.
					c.Click("menuItem2");
					c.Call("btnEstablishComms_Click");
					Assert.True(c.Until(() => c.Text("rtbCmd").Contains("Invalid ChkSum: *11:")), "no checksum failure");
					// A 1 s pause, after which the ED3 must still be unconnected and the connect
					// form still shown.
					c.Until(() => false, 1000);
					Assert.False(c.Connected);
					Assert.True(c.CommsForm.Visible);
					c.CommsForm.Controls.OfType<Button>().First().PerformClick();
				}
				using (SimulatorLink sim = new SimulatorLink("--detectors 0"))
				using (Controller c = new Controller())
				{
					c.Call("btnEstablishComms_Click");
					// With no detectors the connect form reports "No probes connected", and the
					// port must end up closed.
					Assert.True(c.Until(() => c.CommsForm.Controls.OfType<Label>().Any(l => l.Text.Contains("No probes connected"))), "no probes not reported");
					Assert.True(c.Until(() => c.PortStatus.EndsWith(" - Closed")), "port left open");
					Assert.Equal("Connect", c.Text("btnEstablishComms"));
				}
			});
		}
	}
}
