// Tests of the serial layer (IxdaVo.Ed2_SerialPort) and the USB dongle part (IxdaVo.ED3_SiliconLabsUsb) against the ED3 and dongle
// simulator (stubs/Ed3Simulator), reached through a pseudo-terminal that socat links as COM<n> in
// the current folder. tests/run.sh gives the runner the pty library (LD_PRELOAD).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IxdaVo.ED3_SiliconLabsUsb;
using IxdaVo.Ed2_SerialPort;
using Xunit;
using static Ed3Tests.TestSupport;

namespace Ed3Tests
{
	/// <summary>
	/// The simulator behind socat, linked as COM<n> in the current folder; stopped by Dispose.
	/// </summary>
	sealed class SimulatorLink : IDisposable
	{
		/// <summary>
		/// Each link increments this before use, giving ports 41, 42 and so on. Interlocked keeps
		/// two links from getting the same number.
		/// </summary>
		static int nNextPort = 40;
		public readonly int nPort;
		readonly Process proc;

		public SimulatorLink(string strOptions)
		{
			nPort = Interlocked.Increment(ref nNextPort);
			string strLink = "COM" + nPort;
			// The simulator executable is found two folders above the test binaries.
			string strExe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../bin/Ed3Simulator.exe"));
			// Removes any leftover link, so the wait below sees only the new one.
			File.Delete(strLink);
			// socat opens a raw pty without echo, links it as COM<n>, and runs the simulator under
			// mono with --hold and the link name. The options are appended after a space only when
			// they are given.
			proc = Process.Start(new ProcessStartInfo("socat",
				"pty,raw,echo=0,link=" + strLink + " \"EXEC:mono " + strExe + " --hold " + strLink + (strOptions == "" ? "" : " " + strOptions) + "\"")
				{ UseShellExecute = false });
			// Polls for up to 100 × 50 ms = 5 s.
			for (int i = 0; i < 100 && !File.Exists(strLink); i++)
			{
				Thread.Sleep(50);
			}
			Assert.True(File.Exists(strLink), "the simulator's link " + strLink + " did not appear");
			Thread.Sleep(300);
			// The dongle search reads ED3_DONGLES, so it reports this port until Dispose clears
			// the variable.
			Environment.SetEnvironmentVariable("ED3_DONGLES", nPort.ToString());
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("ED3_DONGLES", null);
			try
			{
				// Kill throws InvalidOperationException when the process has already exited. The
				// exception is caught so that the link is still deleted.
				proc.Kill();
				proc.WaitForExit(2000);
			}
			catch (InvalidOperationException)
			{
			}
			File.Delete("COM" + nPort);
		}
	}

	// ED3_DONGLES and the open forms are process-wide, so these run apart from the controller's tests.
	[Collection("Ed3 data folder")]
	public class SerialTests
	{
		/// <summary>
		/// Points Mono's registry at a folder named after this process id, so each run's registry
		/// writes go to their own folder.
		/// </summary>
		static SerialTests()
		{
			// Mono's registry of this run, where the dongle stand-in writes each dongle's PortName.
			string strReg = Path.Combine(Path.GetTempPath(), "ed3reg-" + Process.GetCurrentProcess().Id);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", strReg);
		}

		/// <summary>
		/// A WinForms timer that hands every open form to the answer callback, for the modal boxes.
		/// </summary>
		internal static System.Windows.Forms.Timer Answer(Action<Form> answer)
		{
			// The caller must dispose the timer. Ticks come every 100 ms, but only while the
			// creating thread pumps messages (ShowDialog or PumpUntil).
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// A snapshot is taken because the callback may close forms.
				foreach (Form frm in Application.OpenForms.Cast<Form>().ToList())
				{
					answer(frm);
				}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// Pumps messages every 20 ms until done or nMs; done() is evaluated once more at the end,
		/// so a condition met at the deadline still counts.
		/// </summary>
		internal static bool PumpUntil(Func<bool> done, int nMs)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!done() && sw.ElapsedMilliseconds < nMs)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}

		internal static T Find<T>(Form frm, string strName) where T : Control
		{
			// Searches nested controls; when nothing matches, indexing the empty array throws
			// IndexOutOfRangeException.
			return (T)frm.Controls.Find(strName, true)[0];
		}

		internal static bool IsMessageBox(Form frm, string strCaption)
		{
			// The message box form is matched by its type name and title.
			return frm.GetType().Name == "MessageBoxForm" && frm.Text == strCaption;
		}

		/// <summary>
		/// Subscribes before the port opens so no event is missed; the handler locks the list
		/// because it may run on another thread than WaitFor.
		/// </summary>
		static List<PortEventArgs> Collect(PortCtrl port)
		{
			List<PortEventArgs> lst = new List<PortEventArgs>();
			port.MessageReceived += delegate(object sender, PortEventArgs args)
			{
				lock (lst)
				{
					lst.Add(args);
				}
			};
			return lst;
		}

		/// <summary>
		/// Polls the list every 20 ms under the same lock as the handler.
		/// </summary>
		static bool WaitFor(List<PortEventArgs> lst, Func<PortEventArgs, bool> match, int nMs)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (sw.ElapsedMilliseconds < nMs)
			{
				lock (lst)
				{
					if (lst.Any(match))
					{
						return true;
					}
				}
				Thread.Sleep(20);
			}
			return false;
		}

		[Fact]
		public void PortCtrl_FramesReplies_AndWorksAgainAfterReopen()
		{
			using (SimulatorLink sim = new SimulatorLink(""))
			using (PortCtrl port = new PortCtrl())
			{
				List<PortEventArgs> lst = Collect(port);
				port.PortNo = (short)sim.nPort;
				port.BaudString = "115200,n,8,1";
				port.Timeout = 2500;
				Assert.True(port.OpenPort());
				port.OutputToPort("#03:00C0\r");
				// Waits up to 3 s for a reply of type Cmd, then checks its prefix and that it is
				// 111 characters long.
				Assert.True(WaitFor(lst, a => a.msgType == MsgType.Cmd, 3000), "no framed reply");
				PortEventArgs cmd = lst.First(a => a.msgType == MsgType.Cmd);
				Assert.StartsWith("*03,0951", cmd.strResponse);
				Assert.Equal(111, cmd.strResponse.Length);

				// Closes, waits, and clears the list under the lock, so that only events after
				// reopening are checked.
				port.ClosePort();
				Thread.Sleep(300);
				lock (lst)
				{
					lst.Clear();
				}
				Assert.True(port.OpenPort());
				port.OutputToPort("#11:00BF\r");
				Assert.True(WaitFor(lst, a => a.msgType == MsgType.Cmd, 3000), "no reply after reopening");
				Assert.Equal("*11:00C6", lst.First(a => a.msgType == MsgType.Cmd).strResponse);
				// No Timeout event may arrive after reopening, only the exact reply.
				Assert.DoesNotContain(lst, a => a.msgType == MsgType.Timeout);
				port.ClosePort();
			}
		}

		[Fact]
		public void PortCtrl_TimesOut_WhenTheDeviceIsSilent()
		{
			// With --silent the simulator answers nothing, so the 1000 ms port timeout must raise
			// a Timeout event within 3 s and no Cmd event.
			using (SimulatorLink sim = new SimulatorLink("--silent"))
			using (PortCtrl port = new PortCtrl())
			{
				List<PortEventArgs> lst = Collect(port);
				port.PortNo = (short)sim.nPort;
				port.Timeout = 1000;
				Assert.True(port.OpenPort());
				port.OutputToPort("#11:00BF\r");
				Assert.True(WaitFor(lst, a => a.msgType == MsgType.Timeout, 3000), "no Timeout");
				Assert.DoesNotContain(lst, a => a.msgType == MsgType.Cmd);
				port.ClosePort();
			}
		}

		[Fact]
		public void DongleSearch_FindsTheDongleAndReadsItsComPort()
		{
			// With a single number in ED3_DONGLES, the search returns that number without a
			// simulator.
			Environment.SetEnvironmentVariable("ED3_DONGLES", "23");
			try
			{
				Assert.Equal(23, new KC4132_Dongle().FindEd3Dongle());
			}
			finally
			{
				Environment.SetEnvironmentVariable("ED3_DONGLES", null);
			}
		}

		[Fact]
		public void DongleSearch_NoDongleGivesZero_SeveralLetTheUserChoose()
		{
			RunSta(delegate
			{
				string strCaption = null;
				int nOffered = 0;
				// Closes the "ED3 Bluetooth Dongle" box and, in the FormConnections chooser, picks
				// index 1 and clicks OK.
				System.Windows.Forms.Timer timer = Answer(delegate(Form frm)
				{
					if (IsMessageBox(frm, "ED3 Bluetooth Dongle"))
					{
						strCaption = frm.Text;
						frm.Close();
					}
					else if (frm is FormConnections)
					{
						ComboBox combo = Find<ComboBox>(frm, "comboChoice");
						nOffered = combo.Items.Count;
						combo.SelectedIndex = 1;
						Find<Button>(frm, "btnOK").PerformClick();
					}
				});
				try
				{
					Environment.SetEnvironmentVariable("ED3_DONGLES", null);
					// With no dongles the search gives 0 and shows the box.
					Assert.Equal(0, new KC4132_Dongle().FindEd3Dongle());
					Assert.Equal("ED3 Bluetooth Dongle", strCaption);

					// With two dongles the chooser offers both, and index 1 selects 32.
					Environment.SetEnvironmentVariable("ED3_DONGLES", "31,32");
					Assert.Equal(32, new KC4132_Dongle().FindEd3Dongle());
					Assert.Equal(2, nOffered);
				}
				finally
				{
					timer.Dispose();
					Environment.SetEnvironmentVariable("ED3_DONGLES", null);
				}
			});
		}

		[Fact]
		public void FormAutoConnect_ResetsTheDongleIntoBypass_AndReportsTheEd3Connected()
		{
			RunSta(delegate
			{
				// --dongle --paired makes the simulator act as a dongle with an ED3 already
				// paired.
				using (SimulatorLink sim = new SimulatorLink("--dongle --paired"))
				{
					FormAutoConnect frmAuto = new FormAutoConnect();
					string strLog = null;
					System.Windows.Forms.Timer timer = Answer(delegate(Form frm)
					{
						if (IsMessageBox(frm, "ED3 Connection"))
						{
							// Reads the log when the result box appears, before closing it,
							// because that box ends the connection attempt.
							strLog = Find<TextBox>(frmAuto, "tbLog").Text;
							frm.Close();
						}
					});
					TestSupport.ShowActivated(frmAuto);
					Find<Button>(frmAuto, "btnConnectEd3").PerformClick();
					// Waits up to 15 s for the result box.
					bool bDone = PumpUntil(() => strLog != null, 15000);
					timer.Dispose();
					frmAuto.Dispose();
					Assert.True(bDone, "no result box");
					Assert.Contains("ErrNoAtPrefix", strLog);
					Assert.Contains("entered Bypass Mode", strLog);
					Assert.Contains("ED3 is connected", strLog);
				}
			});
		}

		[Fact]
		public void FormPairConnection_DiscoversTheEd3_PairsWithTheChosenOne_AndGivesThePort()
		{
			RunSta(delegate
			{
				// --address sets the ED3 address, which must appear both in the device chooser and
				// in the log.
				using (SimulatorLink sim = new SimulatorLink("--dongle --address 00ED3000ABCD"))
				{
					FormPairConnection frmPair = new FormPairConnection();
					string strLog = null;
					string strOffered = null;
					bool bStarted = false;
					System.Windows.Forms.Timer timer = Answer(delegate(Form frm)
					{
						// ShowDialog blocks the test thread, so the pairing click comes from the
						// timer once the dialog is visible; bStarted makes the click happen only
						// once.
						if (frm == frmPair && !bStarted && frm.Visible)
						{
							bStarted = true;
							Find<Button>(frm, "btnPairEd3").PerformClick();
						}
						else if (frm is FormDevices)
						{
							strOffered = Find<ComboBox>(frm, "comboChoice").Text;
							Find<Button>(frm, "btnOK").PerformClick();
						}
						else if (IsMessageBox(frm, "ED3 Discovery"))
						{
							strLog = Find<TextBox>(frmPair, "tbLog").Text;
							frm.Close();
						}
					});
					// Closes the dialog after 30 s so ShowDialog cannot block forever; the result
					// is then not OK.
					System.Windows.Forms.Timer timerLimit = new System.Windows.Forms.Timer();
					timerLimit.Interval = 30000;
					timerLimit.Tick += delegate { frmPair.Close(); };
					timerLimit.Start();
					DialogResult result = frmPair.ShowDialog();
					timerLimit.Dispose();
					timer.Dispose();
					Assert.NotNull(strLog);
					Assert.Equal(DialogResult.OK, result);
					Assert.Contains("00ED3000ABCD", strOffered);
					Assert.Contains("AutoConnect Enabled 00ED3000ABCD", strLog);
					Assert.Contains("ED3 is connected", strLog);
					// The port given back is the simulator's port.
					Assert.Equal(sim.nPort, frmPair.BluetoothComPort());
					frmPair.Dispose();
				}
			});
		}

		[Fact]
		public void FormPairConnection_DropsWhatAStreamingEd3Sends_UntilTheDiscardWaitEnds()
		{
			RunSta(delegate
			{
				// --paired without --dongle: the port is an ED3 through its paired dongle.
				using (SimulatorLink sim = new SimulatorLink("--paired"))
				using (PortCtrl port = new PortCtrl())
				{
					// The ED3 is left streaming through its paired dongle.
					List<PortEventArgs> lst = Collect(port);
					port.PortNo = (short)sim.nPort;
					Assert.True(port.OpenPort());
					// Starts the ED3 sending, waits for one data frame and closes the port,
					// leaving it streaming.
					port.OutputToPort("#10:00BE\r");
					Assert.True(WaitFor(lst, a => a.msgType == MsgType.Cmd && a.strResponse.StartsWith("*10,"), 3000), "no data frame");
					port.ClosePort();
					Thread.Sleep(300);

					FormPairConnection frmPair = new FormPairConnection();
					TextBox tbLog = Find<TextBox>(frmPair, "tbLog");
					TestSupport.ShowActivated(frmPair);
					Find<Button>(frmPair, "btnPairEd3").PerformClick();
					// Waits up to 8 s for the first "Tx:" in the log.
					bool bSent = PumpUntil(() => tbLog.Text.Contains("Tx:"), 8000);
					string strLog = tbLog.Text;
					frmPair.Close();
					frmPair.Dispose();
					Assert.True(bSent, "nothing sent");
					// The streamed frames must be reported as discarded.
					Assert.Contains("Discarding data (4)...*10,", strLog);
					// Newest first: the first command comes after the end of the wait.
					Assert.InRange(strLog.LastIndexOf("Tx:"), 0, strLog.IndexOf("Discarding data complete"));
				}
			});
		}

		[Fact]
		public void FormPairConnection_ReportsAnEd3ThatNeverAnswers_AndCanPairAgain()
		{
			RunSta(delegate
			{
				// --dongle --silent: the dongle discovers a device but the ED3 never answers.
				using (SimulatorLink sim = new SimulatorLink("--dongle --silent"))
				{
					FormPairConnection frmPair = new FormPairConnection();
					Button btnPair = Find<Button>(frmPair, "btnPairEd3");
					string strLog = null;
					System.Windows.Forms.Timer timer = Answer(delegate(Form frm)
					{
						if (frm is FormDevices)
						{
							// Accepts the chooser's default entry.
							Find<Button>(frm, "btnOK").PerformClick();
						}
						else if (IsMessageBox(frm, "ED3 Discovery"))
						{
							strLog = Find<TextBox>(frmPair, "tbLog").Text;
							frm.Close();
						}
					});
					TestSupport.ShowActivated(frmPair);
					btnPair.PerformClick();
					bool bDone = PumpUntil(() => strLog != null, 30000);
					timer.Dispose();
					frmPair.Dispose();
					Assert.True(bDone, "no result box");
					Assert.Contains("AutoConnect Enabled 00ED30001234", strLog);
					Assert.Contains("No response from ED3 dongle", strLog);
					// After the failure the Pair button is enabled again.
					Assert.True(btnPair.Enabled, "Pair ED3 stays disabled");
				}
			});
		}

		[Fact]
		public void FormPairConnection_WithNoDongleOrNoPort_StartsNothing_AndCanBeTriedAgain()
		{
			RunSta(delegate
			{
				FormPairConnection frmPair = new FormPairConnection();
				Button btnPair = Find<Button>(frmPair, "btnPairEd3");
				TextBox tbLog = Find<TextBox>(frmPair, "tbLog");
				TestSupport.ShowActivated(frmPair);
				try
				{
					Environment.SetEnvironmentVariable("ED3_DONGLES", null);
					btnPair.PerformClick();
					// With no dongle nothing starts, and the button stays enabled.
					Assert.True(btnPair.Enabled, "no dongle: Pair ED3 stays disabled");

					// A dongle whose port cannot be opened: there is no COM39 link.
					Environment.SetEnvironmentVariable("ED3_DONGLES", "39");
					btnPair.PerformClick();
					PumpUntil(() => tbLog.Text.Contains("Data not sent"), 4000);
					Assert.True(btnPair.Enabled);
					// The failed open is reported in lblMsg.
					Assert.StartsWith("Error: ", Find<Label>(frmPair, "lblMsg").Text);
					Assert.DoesNotContain("Data not sent", tbLog.Text);
				}
				finally
				{
					Environment.SetEnvironmentVariable("ED3_DONGLES", null);
					frmPair.Dispose();
				}
			});
		}

		[Fact]
		public void FormTestSilLabsUsb_FindsTheDongle_AndShowsItsReplies()
		{
			RunSta(delegate
			{
				using (SimulatorLink sim = new SimulatorLink("--dongle --paired"))
				{
					FormTestSilLabsUsb frmTest = new FormTestSilLabsUsb();
					TestSupport.ShowActivated(frmTest);
					TextBox tbLog = Find<TextBox>(frmTest, "tbLog");
					// This button finds the dongle and writes its COM port into nudComPort.
					Find<Button>(frmTest, "button1").PerformClick();
					Assert.Equal(sim.nPort, (int)Find<NumericUpDown>(frmTest, "nudComPort").Value);
					Assert.Contains("COM Port: " + sim.nPort, tbLog.Text);

					Find<Button>(frmTest, "btnOpenPort").PerformClick();
					Find<Button>(frmTest, "btnShowSettings").PerformClick();
					Assert.True(PumpUntil(() => tbLog.Text.Contains("Show Settings Complete"), 5000), "no settings");
					// The settings show the AutoConnect line with the simulator's paired address.
					Assert.Contains("-> AutoConnect e 00ED30001234 1000 5", tbLog.Text);

					Find<Button>(frmTest, "btnDiscoverDevices").PerformClick();
					ComboBox combo = Find<ComboBox>(frmTest, "comboEd3Addresses");
					Assert.True(PumpUntil(() => combo.Items.Count > 0, 5000), "nothing discovered");
					// Discovery fills the combo box with Ed3DeviceInfo items.
					Assert.Equal("00ED30001234", ((Ed3DeviceInfo)combo.Items[0]).Address);
					Find<Button>(frmTest, "btnClosePort").PerformClick();
					frmTest.Dispose();
				}
			});
		}
	}
}
