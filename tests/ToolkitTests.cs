/*
 * Works the manufacturer's toolkit windows by clicking their buttons and menu items on the test
 * thread. A queue of prepared answers is taken, one per window, by a WinForms timer that fills in
 * and clicks through each modal window (file dialogs, message boxes, the login) as it appears.
 * Each test gets its own temporary folder as ED3_WORKING_DIR and a supervisor password in the
 * environment; Dispose stops the timer and restores the previous folder. Files written by the
 * tools are read back with CalibrationFile, SetupFile, DataFile and DataTrial, and viewer
 * processes started from the stubs folder are found through /proc and killed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxdaVo.Ed2_ManufacturersTools;
using IxdaVo.Ed2_Tools;
using Xunit;

namespace Ed3Tests
{
	/// <summary>
	/// The manufacturer's toolkit, through its windows' own buttons and menus. File dialogs,
	/// message boxes and the login box are answered from a WinForms timer.
	/// </summary>
	public class ToolkitTests : IDisposable
	{
		private readonly string strDir;
		/// <summary>
		/// Field initialisers run before the constructor body, so this holds the folder from before
		/// this test; Dispose puts it back.
		/// </summary>
		private readonly string strOldWorkingDir = Environment.GetEnvironmentVariable("ED3_WORKING_DIR");
		/// <summary>
		/// Each entry is a button caption and a text or null, taken in order, one per modal window.
		/// </summary>
		private readonly Queue<string[]> answers = new Queue<string[]>();
		/// <summary>
		/// Titles of the answered windows in order; tests compare them with expected sequences.
		/// </summary>
		private readonly List<string> answered = new List<string>();
		// The captions in each answered window, in the same order.
		private readonly List<string> answeredCaptions = new List<string>();
		/// <summary>
		/// The window answered last is skipped, so a window still closing does not take the next
		/// answer too.
		/// </summary>
		private Form lastAnswered;
		/// <summary>
		/// Created by the first Answer call and disposed in Dispose.
		/// </summary>
		private Timer timer;

		public ToolkitTests()
		{
			strDir = Path.Combine(Path.GetTempPath(), "ed3toolkit" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			Environment.SetEnvironmentVariable("ED3_WORKING_DIR", strDir);
			// StartToolkit answers the login box with this password or a wrong one.
			Environment.SetEnvironmentVariable("ED3_SUPERVISOR_PASSWORD", "sesame");
			string strRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
			Environment.SetEnvironmentVariable("PATH", Path.Combine(strRoot, "stubs", "Viewer") + ":" + Environment.GetEnvironmentVariable("PATH"));
		}

		public void Dispose()
		{
			if (timer != null)
			{
				timer.Dispose();
			}
			Environment.SetEnvironmentVariable("ED3_CARD_FOLDERS", null);
			// The other classes keep the data folder they set for the whole run.
			Environment.SetEnvironmentVariable("ED3_WORKING_DIR", strOldWorkingDir);
			// Removes the test folder and everything the tools wrote into it.
			Directory.Delete(strDir, true);
		}

		/// <summary>
		/// Queues the answer to the next modal window of this thread: strText (when given) goes into
		/// its file name box or text box, then the button captioned strButton is clicked. The
		/// window's title is kept in answered.
		/// </summary>
		private void Answer(string strButton, string strText)
		{
			answers.Enqueue(new string[] { strButton, strText });
			// A dialog object shown again (a reused file dialog) counts as a new window.
			lastAnswered = null;
			if (timer == null)
			{
				timer = new Timer();
				timer.Interval = 100;
				timer.Tick += new EventHandler(timer_Tick);
			}
			// Every call makes sure the timer is running, even after a pause.
			timer.Start();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// A copy is taken because clicking a button may close forms during the loop.
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				// Only a visible modal window of this thread that was not just answered, and only
				// while answers remain.
				if (form.Modal && form.Visible && !form.InvokeRequired && form != lastAnswered && answers.Count > 0)
				{
					string[] answer = answers.Dequeue();
					lastAnswered = form;
					answered.Add(form.Text);
					// All control texts of the window, joined by newlines, for checks such as the
					// About box's version.
					answeredCaptions.Add(string.Join("\n", All(form).Select(c => c.Text)));
					foreach (Control control in All(form))
					{
						// The text goes into every TextBox and every editable ComboBox, which
						// covers a file dialog's name box.
						if (answer[1] != null && (control is TextBox || (control is ComboBox && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)))
						{
							control.Text = answer[1];
						}
					}
					foreach (Control control in All(form))
					{
						// "&" is removed so that "&Save" matches "Save"; only the first matching
						// button is clicked.
						if (control is Button && control.Text.Replace("&", "") == answer[0])
						{
							((Button)control).PerformClick();
							break;
						}
					}
					// At most one window is answered per tick.
					return;
				}
			}
		}

		/// <summary>
		/// Walks the controls depth first, each parent before its children.
		/// </summary>
		private static IEnumerable<Control> All(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				yield return control;
				foreach (Control child in All(control))
				{
					yield return child;
				}
			}
		}

		private static T Find<T>(Form form, string strName) where T : Control
		{
			return (T)form.Controls.Find(strName, true)[0];
		}

		private static void Click(Form form, string strName)
		{
			Find<Button>(form, strName).PerformClick();
		}

		/// <summary>
		/// Kills the stand-in viewers started with strArgument; true when one was running.
		/// </summary>
		private static bool KillViewer(string strArgument)
		{
			// Up to 50 tries 100 ms apart (about 5 s). A process matches when its /proc folder
			// name is a number and its command line has both "Viewer.exe" and the argument.
			bool bFound = false;
			for (int nTry = 0; nTry < 50 && !bFound; nTry++)
			{
				System.Threading.Thread.Sleep(100);
				foreach (string strProc in Directory.GetDirectories("/proc"))
				{
					int nPid;
					string strCmd = "";
					try
					{
						// The command line's NUL separators become spaces. When it cannot be read,
						// the text stays empty and the process does not match.
						strCmd = File.ReadAllText(Path.Combine(strProc, "cmdline")).Replace('\0', ' ');
					}
					catch
					{
					}
					if (int.TryParse(Path.GetFileName(strProc), out nPid) && strCmd.Contains("Viewer.exe") && strCmd.Contains(strArgument))
					{
						Process.GetProcessById(nPid).Kill();
						bFound = true;
					}
				}
			}
			return bFound;
		}

		/// <summary>
		/// Waits up to nMaxMs (10 s by default) and reports nothing; callers assert afterwards.
		/// </summary>
		private static void Pump(Func<bool> done, int nMaxMs = 10000)
		{
			DateTime dtEnd = DateTime.Now.AddMilliseconds(nMaxMs);
			while (!done() && DateTime.Now < dtEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		private static T OpenForm<T>() where T : Form
		{
			// Returns the first open form of type T on this thread, or null.
			foreach (Form form in Application.OpenForms)
			{
				if (form is T && !form.InvokeRequired)
				{
					return (T)form;
				}
			}
			return null;
		}

		private static MenuItem MenuItem(Form form, string strText)
		{
			// Searches only the items one level below the top menus; when nothing matches, the
			// caller's PerformClick on null throws.
			foreach (MenuItem menu in form.Menu.MenuItems)
			{
				foreach (MenuItem item in menu.MenuItems)
				{
					if (item.Text == strText)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The toolkit as Start runs it, with the login answered; the start-up tick has run.
		/// </summary>
		private FormMain StartToolkit(string strPassword)
		{
			// The login answer is queued before FormMain exists, so it is ready when the login box
			// opens.
			Answer("OK", strPassword);
			FormMain form = new FormMain();
			TestSupport.ShowActivated(form);
			// Returns once the login box has been answered and hidden.
			Pump(() => answered.Contains("Supervisor Login") && !lastAnswered.Visible);
			return form;
		}

		/// <summary>
		/// Writes CAL.TXT (serial 2345), SETUP.TXT and a 1 MB data file built from them plus a
		/// trial separator. Returns the folder with a trailing "/", which FullPath needs.
		/// </summary>
		private string WriteCardFiles(string strFolder)
		{
			Directory.CreateDirectory(strFolder);
			string strRoot = strFolder + "/";
			CalibrationFile calFile = new CalibrationFile();
			calFile.SerialNo = "2345";
			calFile.FullPath = strRoot;
			SetupFile setupFile = new SetupFile();
			setupFile.FullPath = strRoot;
			Assert.True(calFile.CreateCalibrationFile() && setupFile.CreateSetupFile());
			DataFile dataFile = new DataFile();
			dataFile.FullPath = strRoot;
			dataFile.FileMbSize = 1;
			dataFile.FileList = new ArrayList(new string[] { strRoot + "CAL.TXT", strRoot + "SETUP.TXT", "Trial Separator" });
			dataFile.CreateDataFile();
			return strRoot;
		}

		[Fact]
		public void GenerateCalibrationFile_WritesEveryFieldAndAValidPin()
		{
			FormGenCalFile form = new FormGenCalFile();
			form.Show();
			// Pairs of control name and value.
			string[] strFields = { "tbSerialNo", "1234", "tbSoftwareVersion", "VER.2.3", "tbModelType", "ED3-A", "tbDeadTime", "0042",
				"tbStartUpMsg", " uSv/h     uSv  ", "tbDetector2Type", "02", "tbDetector6ISCF", "3456" };
			for (int i = 0; i < strFields.Length; i += 2)
			{
				Find<TextBox>(form, strFields[i]).Text = strFields[i + 1];
			}
			Find<NumericUpDown>(form, "nudNoOfDetectors").Value = 2;
			Find<DateTimePicker>(form, "dtpCalDate").Value = new DateTime(2024, 3, 5);
			Find<DateTimePicker>(form, "dtpReCalDate").Value = new DateTime(2025, 3, 5);
			Find<CheckBox>(form, "cbCalcPinCode").Checked = true;
			string strFile = Path.Combine(strDir, "CAL.TXT");
			// Save opens its dialog modally inside the click, so the answer must be queued first.
			Answer("Save", strFile);
			Click(form, "btnSave");

			CalibrationFile calFile = new CalibrationFile();
			calFile.FullPath = strDir + "/";
			Assert.True(calFile.LoadCalibrationFile());
			// Every field reads back as written, with the dates as eight-digit strings and the PIN
			// code computed on save.
			Assert.Equal(new string[] { "1234", "VER.2.3", "ED3-A", "0042", " uSv/h     uSv  ", "002", "02", "3456", "20240305", "20250305", "5610" },
				new string[] { calFile.SerialNo, calFile.SoftwareVersion, calFile.ModelType, calFile.DeadTime, calFile.StartUpMsg, calFile.NoOfDetectors,
					calFile.Detector2Type, calFile.Detector6ISCF, calFile.CalDate, calFile.ReCalDate, calFile.PinCode });
			Assert.True(calFile.CheckPinCode());

			// Open reads the file back into the fields.
			Find<TextBox>(form, "tbSerialNo").Text = "9";
			// Clearing the checkbox and changing the serial first shows that Open really reloads
			// both.
			Find<CheckBox>(form, "cbCalcPinCode").Checked = false;
			Answer("Open", strFile);
			Click(form, "btnOpen");
			Assert.Equal("1234", Find<TextBox>(form, "tbSerialNo").Text);
			Assert.True(Find<CheckBox>(form, "cbCalcPinCode").Checked);

			// View File: the notepad stand-in shows the file just written.
			Click(form, "btnView");
			Assert.True(KillViewer(strFile));
			form.Dispose();
		}

		[Fact]
		public void GenerateDataRecordsFile_RecordsReadBackWithTimesCountsAndStatuses()
		{
			FormDataRecordsFile form = new FormDataRecordsFile();
			form.Show();
			DateTime dtFirst = new DateTime(2024, 1, 2, 3, 4, 5);
			// Five records, counts rising by 3, samples 10 s apart.
			Find<NumericUpDown>(form, "nudNumOfRecords").Value = 5;
			Find<NumericUpDown>(form, "nudIncrementCountBy").Value = 3;
			Find<NumericUpDown>(form, "nudSampleTime").Value = 10;
			Find<DateTimePicker>(form, "dtpFirstRecord").Value = dtFirst;
			Find<TextBox>(form, "tbDetector1Counts").Text = "100";
			Find<TextBox>(form, "tbDetector2Counts").Text = "200";
			Find<CheckedListBox>(form, "clbStatusFlags").SetItemChecked(2, true);
			Find<NumericUpDown>(form, "nudStatusPosition").Value = 2;
			Click(form, "btnAddStatus");
			string strFile = Path.Combine(strDir, "DATARECORDS.TXT");
			Answer("Save", strFile);
			Click(form, "btnSave");

			string strText = File.ReadAllText(strFile);
			// Each record is 512 characters: 5 × 512 = 2560.
			Assert.Equal(5 * 512, strText.Length);
			DataTrial trial = new DataTrial();
			for (int i = 0; i < 5; i++)
			{
				// The padding is trimmed before parsing; AddDataRecords takes the text by ref.
				string strRecord = strText.Substring(i * 512, 512).TrimEnd();
				Assert.True(trial.AddDataRecords(ref strRecord), strRecord);
				DataRecord record = (DataRecord)trial.DataRecords[i];
				// Record i is at first + 10·i s with counts +3·i; record 4 is at 40 s with 112 and
				// 212.
				Assert.Equal(dtFirst.AddSeconds(i * 10), record.SampleDateTime);
				Assert.Equal(100 + (i * 3), record.Detector1Counts);
				Assert.Equal(200 + (i * 3), record.Detector2Counts);
				Assert.Equal(i >= 2, record.Status.DoseAlarmOccurred);
			}
			form.Dispose();
		}

		[Fact]
		public void GenerateDataFile_HasTheSizeAskedForAndLoadsItsTrial()
		{
			string strRoot = WriteCardFiles(Path.Combine(strDir, "src"));
			FormDataRecordsFile formRecords = new FormDataRecordsFile();
			formRecords.Show();
			// Seven records are written beside the card files, so the data file's trial has seven.
			Find<NumericUpDown>(formRecords, "nudNumOfRecords").Value = 7;
			Answer("Save", strRoot + "DATARECORDS.TXT");
			Click(formRecords, "btnSave");
			formRecords.Dispose();

			FormGenDataFile form = new FormGenDataFile();
			form.Show();
			// Each Add button opens a file dialog, so its answer is queued first; the separator
			// button opens none.
			Answer("Open", strRoot + "CAL.TXT");
			Click(form, "btnAddCalFile");
			Answer("Open", strRoot + "SETUP.TXT");
			Click(form, "btnAddSetupFile");
			Answer("Open", strRoot + "DATARECORDS.TXT");
			Click(form, "AddDataRecordsFile");
			Click(form, "btnAddTrialSeparator");
			Find<NumericUpDown>(form, "nudFileSizeMinimum").Value = 0.2m;
			// Create File is off while the busy window shows, and on again after.
			List<bool> createEnabled = new List<bool>();
			// Samples every 10 ms while the busy window is open. At least one sample must be
			// taken, and all must be false.
			Timer watch = new Timer();
			watch.Interval = 10;
			watch.Tick += delegate
			{
				if (OpenForm<FormCreatingDataFile>() != null)
				{
					createEnabled.Add(Find<Button>(form, "btnCreateED2DataFile").Enabled);
				}
			};
			watch.Start();
			Answer("Save", strDir + "/DATA.TXT");
			Click(form, "btnCreateED2DataFile");
			watch.Dispose();
			Assert.NotEmpty(createEnabled);
			Assert.DoesNotContain(true, createEnabled);
			Assert.True(Find<Button>(form, "btnCreateED2DataFile").Enabled);

			long nSize = new FileInfo(strDir + "/DATA.TXT").Length;
			// 0.2 × 1048576 = 209715 bytes at least, and at most 209715 + 4096 + 4 × 512 = 215859.
			Assert.InRange(nSize, (long)(0.2 * 1048576), (long)(0.2 * 1048576) + 4096 + (4 * 512));
			DataFile dataFile = new DataFile();
			dataFile.FullPath = strDir + "/";
			// StoreData keeps the loaded records, so that they can be counted.
			dataFile.StoreData = true;
			dataFile.LoadDataFile();
			Assert.Single(dataFile.TrialsData);
			DataTrial trial = (DataTrial)dataFile.TrialsData[0];
			Assert.Equal(7, trial.DataRecords.Count);
			// The serial comes from the CAL.TXT that WriteCardFiles wrote.
			Assert.Equal(2345, trial.TrialDataSummary.SerialNo);
			form.Dispose();
		}
	
		[Fact]
		public void GenerateSetupFile_WritesTheEditorsFieldsAndRefusesAnInvalidOne()
		{
			FormGenSetupFile form = new FormGenSetupFile();
			form.Show();
			// Waits until the form has filled its fields after showing.
			Pump(() => Find<TextBox>(form, "tbSampleTime").Text.Length > 0);
			Find<TextBox>(form, "tbSerialNo").Text = "1234";
			Find<TextBox>(form, "tbUserText").Text = "Site 7";
			// A sample time of 0 fails validation. The box is answered OK and no file is written.
			Find<TextBox>(form, "tbSampleTime").Text = "0";
			string strFile = Path.Combine(strDir, "SETUP.TXT");
			Answer("OK", null);
			Click(form, "btnSave");
			Assert.Equal(new string[] { "Setup File Validation Errors" }, answered.ToArray());
			Assert.False(File.Exists(strFile));

			Find<TextBox>(form, "tbSampleTime").Text = "30";
			Find<CheckBox>(form, "cbAllowStandby").Checked = false;
			Answer("Save", strFile);
			Click(form, "btnSave");
			SetupFile setupFile = new SetupFile();
			setupFile.FullPath = strDir + "/";
			Assert.True(setupFile.LoadSetupFile());
			Assert.Equal("Site 7", setupFile.UserText.TrimEnd());
			// "30" is stored as "0030".
			Assert.Equal("0030", setupFile.SampleTime);
			Assert.False(setupFile.AllowStandby);
			// AllowBackLight was not touched and stays set.
			Assert.True(setupFile.AllowBackLight);
			form.Dispose();
		}

		[Fact]
		public void Toolkit_ListsTheCardFoldersAndAnalysesACard()
		{
			string strCard = Path.Combine(strDir, "card");
			WriteCardFiles(strCard);
			// A single card folder, listed as one drive whose DriveLetter is the folder path.
			Environment.SetEnvironmentVariable("ED3_CARD_FOLDERS", strCard);
			FormMain formMain = StartToolkit("sesame");
			Click(formMain, "btnAnalyseFiles");
			FormAnalyseED2Disk form = OpenForm<FormAnalyseED2Disk>();
			ComboBox cbDrives = Find<ComboBox>(form, "cbRemovableDrives");
			Assert.Single(cbDrives.Items);
			Assert.Equal(strCard, ((IxdaVo.Ed2_Tools.DriveInfo)cbDrives.Items[0]).DriveLetter);

			// The analysis buttons are off while the data file loads.
			List<bool> analyseEnabled = new List<bool>();
			RichTextBox rtbLog = Find<RichTextBox>(form, "rtbLog");
			// Samples both analysis buttons whenever a log line ends in "record read:"; they must
			// never be enabled while records load.
			rtbLog.TextChanged += delegate
			{
				if (rtbLog.Text.EndsWith("record read:\n"))
				{
					analyseEnabled.Add(Find<Button>(form, "btnAnalyseDisk").Enabled || Find<Button>(form, "btnAnalyseDataFile").Enabled);
				}
			};
			Click(form, "btnAnalyseDisk");
			Assert.NotEmpty(analyseEnabled);
			Assert.DoesNotContain(true, analyseEnabled);
			// The analysis opens three MDI child windows.
			Assert.Equal(3, form.MdiChildren.Length);
			string strLog = Find<RichTextBox>(form, "rtbLog").Text;
			Assert.Contains("Data file analysis complete...SUCCESS", strLog);
			Assert.DoesNotContain("not found", strLog);

			// A missing data file is reported in the log; the open windows are reused.
			File.Delete(Path.Combine(strCard, "DATA.TXT"));
			// Analysing again without DATA.TXT logs the missing file and reuses the three windows.
			Click(form, "btnAnalyseDisk");
			Assert.Contains("Data File not found", Find<RichTextBox>(form, "rtbLog").Text);
			Assert.Equal(3, form.MdiChildren.Length);

			// View Disk: the explorer stand-in lists the card folder.
			Click(form, "btnViewDisk");
			Assert.True(KillViewer(strCard + "/"));

			// Refresh lists a card folder named in the setting since.
			Directory.CreateDirectory(strCard + "2");
			// ED3_CARD_FOLDERS takes a ":"-separated list, which Refresh reads again.
			Environment.SetEnvironmentVariable("ED3_CARD_FOLDERS", strCard + ":" + strCard + "2");
			Click(form, "btnRefreshDriveList");
			Assert.Equal(2, cbDrives.Items.Count);
			form.Dispose();
			formMain.Dispose();
		}

		[Fact]
		public void Toolkit_MenusAboutAndExitPrompt()
		{
			FormMain form = StartToolkit("sesame");
			MenuItem(form, "Generate Data File").PerformClick();
			Assert.True(OpenForm<FormGenDataFile>().Visible);
			MenuItem(form, "Generate ED3 Data Records").PerformClick();
			Assert.True(OpenForm<FormDataRecordsFile>().Visible);

			// About is answered OK; the first Exit prompt is answered No and leaves the form open,
			// and the second is answered Yes and disposes it.
			Answer("OK", null);
			MenuItem(form, "About").PerformClick();
			Answer("No", null);
			MenuItem(form, "Exit").PerformClick();
			Assert.False(form.IsDisposed);
			Answer("Yes", null);
			MenuItem(form, "Exit").PerformClick();
			Assert.True(form.IsDisposed);
			Assert.Equal(new string[] { "Supervisor Login", "About", "Exit Warning", "Exit Warning" }, answered.ToArray());
			// answeredCaptions[1] belongs to the About box and must show the assembly's file
			// version.
			Assert.Contains("Version: " + FileVersionInfo.GetVersionInfo(typeof(FormMain).Assembly.Location).FileVersion, answeredCaptions[1]);
		}

		[Fact]
		public void Toolkit_WrongPasswordClosesWithoutThePrompt()
		{
			// With a wrong password, the main form is already disposed when StartToolkit returns,
			// and only the login box was answered.
			FormMain form = StartToolkit("guess");
			bool bClosed = form.IsDisposed;
			form.Dispose();
			Assert.True(bClosed);
			Assert.Equal(new string[] { "Supervisor Login" }, answered.ToArray());
		}
	}
}
