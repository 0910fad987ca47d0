/*
 * Runs the main window that drives a measuring device over a serial link with a text request/reply
 * protocol, shows its real-time records, and stores them in a trial database while a capture runs.
 * Each request goes out through SendRequest, which records in eState what is awaited and in
 * strExpectedResponse what the echo must be. Replies arrive as port events, are moved onto the UI
 * thread by port_msgReceived, and are decoded by ProcessCommand; failures and timeouts go to
 * ProcessErrorResponse. Both hand off to GotoNextEstablishCommsState, which chains the connect
 * steps: repeated stop-output probes, calibration read, setup read, clock set, output on. A
 * watchdog timer disconnects when records stop arriving, and Start/Stop Capture open and close a
 * trial in the database.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using IxdaVo.Ed2_RealTimeViewControls;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_Utilities;
using IxdaVo.Ed2_SerialPort;
using IxdaVo.ED2_RealTimeDataAccess;
using IxdaVo.ED3_SiliconLabsUsb;

namespace IxdaVo.Ed2_RealTimeDataController
{
	/// <summary>
	/// Main form for ED3 real time data capture.
	/// </summary>
	public class FormRealDataController : System.Windows.Forms.Form
	{
        /// <summary>
        /// Window message ID that SendEd3ManagerMessage sends to the trial-manager process. Both
        /// wParam and lParam are sent as zero, so the receiver learns of a new trial from the ID
        /// alone.
        /// </summary>
        private const int ED3_NEWTRIAL_MESSAGE = 0x4644;   //Windows messsage ID

		// Windows Form specific Variables
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem miCommSettings;
		private SearchingForm formPortSearch;
		private StatusBar statusBar1;
		private StatusBarPanel sbpLeft;
		private StatusBarPanel sbpComms;
		private RichTextBox rtbCmd;
		private Button btnCmdClear;
		private MenuItem menuItem5;
		private MenuItem miOpenPort;
		private MenuItem miClosePort;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private CheckBox cbRx;
		private CheckBox cbTx;
		private CheckBox cbCmd;
		private System.Windows.Forms.MenuItem miEnableComTimeout;



		//Private Types
		enum CommType{Tx,Rx,All}
		/// <summary>
		/// Names the request whose reply is awaited. The same value picks how a reply or a timeout
		/// is handled and which connect step GotoNextEstablishCommsState runs next. DataCollecting
		/// means real-time records are arriving; the finally block in ProcessCommand neither resets
		/// nor advances the state while it holds. Idle means nothing is outstanding.
		/// </summary>
		private enum State {ChangeTimeRequest, GetTimeRequest, 
							DiskLoggingOnRequest, DiskLoggingOffRequest, RealTimeOutputOff,
							RealTimeOutputOn, DataCollecting, 
							GetCalFile, GetSetupFile, 
							SetCalFile, SetSetupFile, Idle }


		// Form controls
        private NumericUpDown nudNewSampleRate;
        private Label label1;
		private CheckBox cbLoggingOn;
		private CheckBox cbRealTimeOutputOn;
		private Button btnSetTime;
		private GroupBox gbSetTime;
		private GroupBox groupBox1;
		private Button btnSetSampleRate;
        private Label label3;
		private TextBox tbCurrentSampleRate;
			
		// Serial port open state
        private bool bPortOpen;

		// These members store equipment models and sample rates
        private int nSampleRate;

		// Private Variables
		private DateTime dtReferenceTime;

		// Controls added manually
		private DateTimePicker dtpDate;
		private DateTimePicker dtpTime;
		/// <summary>
		/// Last record parsed by ProcessRealTimeOutput; each incoming real-time message overwrites
		/// it.
		/// </summary>
		private DataRecord dr;

		/// <summary>
		/// Current request state, set by SendRequest before each command is written and reset to
		/// Idle by the reply, error and disconnect paths.
		/// </summary>
		private State eState;
		/// <summary>
		/// Calibration data from the last valid *03 reply. Its serial number gates trial creation,
		/// and its detector fields drive the display setup.
		/// </summary>
		private CalibrationFile calFile;
        /// <summary>
        /// Setup data from the last valid *04 reply. btnSetSampleRate_Click also edits it in place
        /// and sends it back.
        /// </summary>
        private SetupFile setupFile;
        /// <summary>
        /// Persistent settings object, created by LoadSettings on the start-up tick; SaveSettings
        /// writes the port number and baud string back through it.
        /// </summary>
        private RealTimeDataControllerSettings realTimeDataControllerSettings;
		private System.Windows.Forms.Panel panelControls;
		private System.Windows.Forms.Panel panelRealTimeOff;
		private System.Windows.Forms.Button btnSetup;
		private System.Windows.Forms.Button btnGetCal;
		private System.Windows.Forms.Label lblEd2No;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnDiskLogOn;
		private System.Windows.Forms.Button btnDiskLogOff;
		private System.Windows.Forms.Button btnRtoOff;
		private System.Windows.Forms.Button btnRtoOn;
		private PortCtrl portCtrl1;
		private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageDiagnostics;
        private System.Windows.Forms.TabPage tabPageDataDisplay;
        private ViewControl viewControl1;
		private System.Windows.Forms.Button btnGetEd2Time;
		/// <summary>
		/// Progress window for the connect sequence. It is created on the start-up tick, so code
		/// that uses it depends on that tick having run.
		/// </summary>
		private EstablishCommsForm establishCommsForm;
		/// <summary>
		/// True while the connect sequence runs; read and written through the
		/// EstablishCommsSequence property, whose setter also changes the UI.
		/// </summary>
		private bool bEstablishCommsSequence;
		/// <summary>
		/// Set by ProcessCommand when the last reply was accepted and cleared at the start of each
		/// reply and by ProcessErrorResponse. GotoNextEstablishCommsState reads it to decide
		/// whether to go on or stop.
		/// </summary>
		private bool bValidCommsResponse;
		/// <summary>
		/// Count of valid stop-output probe replies in a row. The sequence goes on to the
		/// calibration read only on the third valid reply, and any invalid reply resets the count
		/// to 0.
		/// </summary>
		private int nCorrectEstablishCommsResponses;
		private System.Windows.Forms.Panel panelLog;
		private System.Windows.Forms.Panel panelDatabase;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblDatabasePath;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label lblDatabaseName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnDatabaseLoggingOn;
		private System.Windows.Forms.Button btnDatabaseLoggingOff;
		private System.Windows.Forms.CheckBox cbDatabaseLoggingOn;

		// Form controls added manually
		private bool bEd2Connected;
        private System.Windows.Forms.Button btnEstablishComms;
		private System.Windows.Forms.Panel panelMainControls;
		private System.Windows.Forms.Button btnStartCapture;
		private System.Windows.Forms.Button btnStopCapture;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label lblStartTime;
		private System.Windows.Forms.Label lblStopTime;
		private System.Windows.Forms.TextBox tbSampleRate;
		private System.Windows.Forms.TextBox tbP1Sensitivity;
		private System.Windows.Forms.TextBox tbP2Sensitivity;
		private System.Windows.Forms.TextBox tbCaptureStart;
		private System.Windows.Forms.TextBox tbCaptureStop;
		private System.Windows.Forms.StatusBarPanel sbpDisk;
		private System.Windows.Forms.Timer timerStartUp;
		/// <summary>
		/// Start of the current capture. ProcessRealTimeOutput stores only records stamped at or
		/// after this second.
		/// </summary>
		private DateTime dtCaptureStart;
		private System.Windows.Forms.MenuItem miEstablishComms;
		private System.Windows.Forms.MenuItem miCaptureStart;
		private System.Windows.Forms.MenuItem miCaptureStop;
		private System.Windows.Forms.MenuItem menuItem1;
		/// <summary>
		/// Diagnostics switch. WriteToLog writes nothing while it is false, and the diagnostics tab
		/// and menus follow it. Only the help form in AboutFunc changes it.
		/// </summary>
		private bool bEnableDiagnostics;
		/// <summary>
		/// True while a setup change is in flight: stop output, write the setup, then reconnect.
		/// Setting EstablishCommsSequence to either value clears it.
		/// </summary>
		private bool bChangeSetup;
		private System.Windows.Forms.MenuItem miOpenCloseSeparator;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Button btnSetNewSampleRate;
		private System.Windows.Forms.StatusBarPanel sbpTxRx;
		private System.Windows.Forms.StatusBarPanel sbpSpacer;
		private TxRxLedIcon txRxLedIcon;
		/// <summary>
		/// Timers that turn the Tx and Rx LEDs off 60 ms after the last message.
		/// SynchronizingObject is the form, so their Elapsed handlers run on the UI thread.
		/// </summary>
		private System.Timers.Timer timerRxLED;
		private System.Timers.Timer timerTxLED;
		/// <summary>
		/// Watchdog for a dropped link. ParseDataRecord restarts it on every record while connected
		/// with output on, so it fires only when records stop for a full interval.
		/// </summary>
		private System.Windows.Forms.Timer timerBluetoothMonitor;
		private System.Windows.Forms.CheckBox cbPreviewData;
		private System.Windows.Forms.StatusBarPanel sbpRecordingStatus;
		private System.Windows.Forms.StatusBarPanel sbpSpacer2;
		private System.Windows.Forms.StatusBarPanel sbpCommsIcon;
		private System.Windows.Forms.StatusBarPanel sbpRecordIcon;
		private System.Windows.Forms.TextBox tbNumOfDetrs;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox tbDetr1Type;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tbDetr2Type;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox tbUkFormat;
		private System.Windows.Forms.Label label10;
		/// <summary>
		/// Set when the connect sequence completes, so that the first real-time record received
		/// afterwards runs ConfigureDisplays once before it is processed.
		/// </summary>
		private bool bFirstRecord;
		private System.Windows.Forms.TabPage tabPageED3Setup;
		private System.Windows.Forms.Panel panelLeftControls;
		private System.Windows.Forms.Panel panelSensitivity;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panelEstabBtn;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox tbSerialNo;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.GroupBox groupBox5;
		private InitWizardInitialiseSetupFile modifySetupControl;
		private TrialDataSummary tdSummary;
		private System.Windows.Forms.MenuItem menuComms;
		private System.Windows.Forms.MenuItem miAutoComms;
		private System.Windows.Forms.MenuItem miManualComms;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem miPairEd3;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuDiags;
		private System.Windows.Forms.MenuItem miDongleDiagnostics;
		private System.Windows.Forms.MenuItem miAutoConnectDiagnostics;
		private System.Windows.Forms.MenuItem miComTimeOutSeparator;
		/// <summary>
		/// Setup taken from the setup-editing control by btnSetNewSampleRate_Click; SendEd2Setup
		/// writes it to the device during a setup change.
		/// </summary>
		private SetupFile setupFileModified;
		/// <summary>
		/// Win32 SendMessage is synchronous: the call waits until the target window has handled the
		/// message.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint Msg, IntPtr wParam, IntPtr lParam);

		// Data expected back from the ED3 for the current request
		private string strExpectedResponse = "";

		/// <summary>
		/// Windows Form Class Constructor
		/// </summary>
		public FormRealDataController()
		{
            // Set before InitializeComponent, because the settings and database helpers used later
            // work with relative paths.
            ApplicationSettings.SetWorkingDirectory(true);  

            // Initialise form and controls
            InitializeComponent();

			// The diagnostics tab starts hidden; AboutFunc adds it back when diagnostics are
			// switched on.
			tabControl1.Controls.Remove(tabPageDiagnostics);
			bEstablishCommsSequence = false;
			bValidCommsResponse = false;
			nCorrectEstablishCommsResponses = 0;
			bEd2Connected = false;
			miCommSettings.Enabled = true;
			miOpenPort.Enabled = true;
			miClosePort.Enabled = false;
			bPortOpen=false;
			// Goes through the SampleRate property, so both sample-rate boxes show their
			// placeholder text from the start.
			SampleRate = 0;
			dtReferenceTime = DateTime.Now;
			calFile = new CalibrationFile();
			setupFile = new SetupFile();

			//add manually added controls and initialise
			portCtrl1.TimeoutEnable = true;
			dtpDate.Value=DateTime.Now;
			dtpTime.Value=DateTime.Now;
			eState = State.Idle;
			// Device controls stay disabled until PortOpen succeeds.
			panelControls.Enabled = false;
			dtCaptureStart = DateTime.Now;
			bEnableDiagnostics = false;
			bChangeSetup = false;
			if (bEnableDiagnostics)
			{
				tabControl1.Controls.Add(tabPageDiagnostics);
			}

			// Status bar icons
			txRxLedIcon = new TxRxLedIcon();
			// The Tx/Rx icon shows the combined LED state held by txRxLedIcon; the comms and
			// recording icons start in their off states.
			sbpTxRx.Icon = txRxLedIcon.CurrentTxRxIcon;
			sbpRecordIcon.Icon = txRxLedIcon.RecordingOff();
			sbpCommsIcon.Icon = txRxLedIcon.CommsDisconnected();
			bFirstRecord = false;

			// Start up timer	
			timerStartUp.Start();

		}

		/// <summary>
		/// Sends the new-trial message to the main window of every running process with the
		/// trial-manager name. If none is running, nothing happens; the return value of each send
		/// is ignored.
		/// </summary>
		public void SendEd3ManagerMessage()
		{
			IntPtr RetPointer;
			Process[] processRay;
			processRay = Process.GetProcessesByName("Ed3_RealTimeTrialManager");
			if( processRay.Length >= 1 ) // process is already running
			{
				foreach( Process p in processRay )
				{
					RetPointer = SendMessage( p.MainWindowHandle, ED3_NEWTRIAL_MESSAGE, IntPtr.Zero, IntPtr.Zero );
				}

			}
		}

		/// <summary>
		/// One-shot deferred start-up, run 200 ms after construction on the UI thread. The timer is
		/// stopped first so the work runs only once. LoadSettings must come before the status text,
		/// because it sets the port number and baud string shown there.
		/// </summary>
		private void timerStartUp_Tick(object sender, System.EventArgs e)
		{
			//call once
			timerStartUp.Stop();

			LoadSettings();
			establishCommsForm = new EstablishCommsForm();
			// The visibility handler treats any hide of this form as the end of the connect
			// sequence, so it is attached here, once, for the life of the form.
			establishCommsForm.VisibleChanged += new EventHandler(establishCommsForm_VisibleChanged);
			establishCommsForm.Hide();

			//port searching form
			formPortSearch = new SearchingForm();

			// Initialise status bar in the main form
			sbpComms.Text = "Com " + portCtrl1.PortNo.ToString() + 
				", " + portCtrl1.BaudString + 
				" - Closed";

			//Database handling
			RealTimeDataBaseCreation r = new RealTimeDataBaseCreation();
			// Lets the database layer check for the real-time databases before anything is logged;
			// the helper object is disposed straight away.
			r.CheckForEd2RealTimeDataBases();
			r.Dispose();

			lblDatabasePath.Text = RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory();

		}

		// Loads the persistant settings from the appSettings XML file
		private void LoadSettings()
		{
			// Create settings object and load settings
            realTimeDataControllerSettings = new RealTimeDataControllerSettings();
            // Loads the saved settings file and copies the COM port and baud string into the port
            // control. Nothing is opened here; PortOpen uses these values later.
            realTimeDataControllerSettings.LoadSettings();
            portCtrl1.PortNo = realTimeDataControllerSettings.AppSettings.ComPort;
            portCtrl1.BaudString = realTimeDataControllerSettings.AppSettings.BaudString;
		}

		/// <summary>
		/// Parameterless callback used to marshal LED icon updates onto the UI thread.
		/// </summary>
		private delegate void FormLedEventHandler();

		// Form tx. port message event handler
		private void port_TxMsg()
		{
			// Lights the Tx LED for one burst. The off-timer is stopped before the LED goes on and
			// started after, so each message restarts the 60 ms lit period. Rapid traffic
			// therefore keeps the LED lit. Exceptions are swallowed so an LED refresh can never
			// interrupt message handling.
			try
			{
				//flash a Tx LED
				timerTxLED.Stop();
				txRxLedIcon.TxOn();
				if (this.InvokeRequired)
				{
					this.Invoke(new FormLedEventHandler(UpdateTxRxLedState));
				}
				else
				{
					UpdateTxRxLedState();
				}
				timerTxLED.Start();
			}
			catch
			{
				//Suppress Exception
			}
		}

		// Form rx. port message event handler
		private void port_RxMsg()
		{
			// Same pattern as the Tx handler for received traffic: stop the off-timer, set the Rx
			// state, refresh the icon on the UI thread, then restart the 60 ms countdown.
			try
			{
				//flash a RxLED
				timerRxLED.Stop();
				txRxLedIcon.RxOn();	
				
				//update form
				if (this.InvokeRequired)
				{
					this.Invoke(new FormLedEventHandler(UpdateTxRxLedState));
				}
				else
				{
					UpdateTxRxLedState();
				}
				timerRxLED.Start();
			}
			catch
			{
				//Suppress Exception
			}
		}

		/// <summary>
		/// Fires 60 ms after the last Tx message. It stops itself first, so the LED goes off once
		/// per burst rather than every interval.
		/// </summary>
		private void timerTxLED_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				//turn off the TxLED
				timerTxLED.Stop();
				txRxLedIcon.TxOff();
				
				//update form
				if (this.InvokeRequired)
				{
					this.Invoke(new FormLedEventHandler(UpdateTxRxLedState));
				}
				else
				{
					UpdateTxRxLedState();
				}

			}
			catch
			{
				//Suppress Exception
			}
		}
		
		/// <summary>
		/// Fires 60 ms after the last Rx message and turns the Rx LED off, stopping itself first.
		/// </summary>
		private void timerRxLED_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				//turn off the RxLED
				timerRxLED.Stop();
				txRxLedIcon.RxOff();
				
				//update form
				if (this.InvokeRequired)
				{
					this.Invoke(new FormLedEventHandler(UpdateTxRxLedState));
				}
				else
				{
					UpdateTxRxLedState();
				}
			}
			catch
			{
				//Suppress Exception
			}
		}

		// Update LED icon.
		private void UpdateTxRxLedState()
		{
			// Copies the current combined Tx/Rx icon into the status bar; it must run on the UI
			// thread.
			try
			{
				sbpTxRx.Icon = txRxLedIcon.CurrentTxRxIcon;
			}
			catch
			{
				//Suppress Exception
			}
		}

		// Store the real time data (to the database) and update the screen
		private void StoreRealTimeData(DataRecord dataRecord)
		{
			// The database checkbox takes precedence. With logging on, each record is shown and
			// inserted; with only preview on, it is shown; with neither, it is dropped. A failed
			// insert is logged, and capture carries on with the next record.
			if(cbDatabaseLoggingOn.Checked)
			{
				// Update screen
				viewControl1.UpdateDisplay(dataRecord);

				// Add the dta to the database
				if(!RealTimeDatabaseAccess.InsertIntoRealTimeTrialDataTable(dataRecord, false))
				{
					WriteToLog("Failed to insert real time data", CommType.All);
				}

			}
			else if(cbPreviewData.Checked)
			{
				// Update screen
				viewControl1.UpdateDisplay(dataRecord);
			}
			
		}

		// Create new database files when a start capture command is issued
		private bool StartNewTrialDatabase( DateTime dtStart)
		{
			// Opens a new trial in the database and returns whether every step succeeded. It
			// throws when the cached serial number is "0000", so a calibration file must have been
			// read first. Steps: insert the trial-manager entry, read back its key, find or store
			// the calibration and setup strings, create the per-trial data database, then link
			// them. Failures show a message box and return false. Unparsable numbers in the cal or
			// setup data throw to the caller.
			bool bOk = true;

			// Parameters for the trial
			if( calFile.SerialNo == "0000" )
			{
				bOk = false;
				throw new ApplicationException("The current ED3 calibration file has invalid ED3 serial number, download the cal file from the ED3 first");
			}

			int concatenatedDataTableReference = 0;
			tdSummary = new TrialDataSummary();
			// int.Parse throws on a non-numeric serial number, sample time or detector count; the
			// exception leaves this method and the trial is not started.
			tdSummary.SerialNo = int.Parse(calFile.SerialNo);
			tdSummary.ModelType = calFile.ModelType;
			tdSummary.FirstRecordDateTime = dtStart;
			tdSummary.LastRecordDateTime = dtStart;
			tdSummary.NoOfDataRecords = 0;
			tdSummary.SampleRate = int.Parse(setupFile.SampleTime);
            tdSummary.NoOfDetectors = int.Parse(calFile.NoOfDetectors);

			// The entry's key is not returned by the insert, so it is looked up again from the
			// same summary fields.
			if(RealTimeDatabaseAccess.InsertRealTimeTrialManagerEntry(tdSummary))
				{
					//Get the reference key for the entry just written
					concatenatedDataTableReference = RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(tdSummary);
				
					//insert the cal file data and get a reference
					string strCalFileToWrite = calFile.WriteCalFileString();
					// Config strings are matched by content, so an identical calibration already
					// stored is reused. A result of 0 means no stored match, which leads to an
					// insert and a second lookup.
					int calConfigRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strCalFileToWrite, ConfigType.CAL);
					if(calConfigRef == 0)
					{
						if(RealTimeDatabaseAccess.InsertIntoRealTimeConfigFiles(strCalFileToWrite, ConfigType.CAL))
						{
							calConfigRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strCalFileToWrite, ConfigType.CAL);
						}
						else
						{
							bOk = false;
						}
					}

					//insert the setup data and get a reference
					string strSetupFileToWrite = setupFile.WriteSetupFileString();
					// Same find-or-insert pattern for the setup string; a failed insert clears bOk
					// but the method still goes on to create the data database.
					int setupConfigRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strSetupFileToWrite, ConfigType.SETUP);
					if(setupConfigRef == 0)
					{
						if(RealTimeDatabaseAccess.InsertIntoRealTimeConfigFiles(strSetupFileToWrite, ConfigType.SETUP))
						{
							setupConfigRef = RealTimeDatabaseAccess.GetRealTimeConfigFileReference(strSetupFileToWrite, ConfigType.SETUP);
						}

						else
						{
							bOk = false;
						}
					}

					// Create the trial data database and add headings
					if(concatenatedDataTableReference!=0)
					{
						// The data database is named from the manager key padded to six digits, so
						// key 42 gives Ed3RealTimeTrialData_000042.
						string strDataFileName="Ed3RealTimeTrialData_"+concatenatedDataTableReference.ToString().PadLeft(6,'0');
						if(RealTimeDatabaseAccess.CreateRealTimeTrialDataDatabase(strDataFileName))
						{
							//Built OK
							tdSummary.DataFileRef=strDataFileName;
							// The references are linked only when both config steps succeeded;
							// otherwise the data database exists but false is returned.
							if(bOk)
							{
								RealTimeDatabaseAccess.UpdateRealTimeTrialManagerReferences(
									concatenatedDataTableReference,
									strDataFileName,
									setupConfigRef,
									calConfigRef,
									0);
							}
						}
						else
						{
							bOk = false;
							MessageBox.Show("Failed to create trial data database");
						}
					}
					else
					{
						bOk = false;
						MessageBox.Show("Failed to add trial data to the ED3 Database(trial manager reference not found)");
					}
				}
				else
				{
					bOk = false;
					MessageBox.Show("Failed to add trial summary to the ED3 Manager Database");
				}

			// Shows whatever trial name the access layer now reports, whether or not creation
			// succeeded.
			lblDatabaseName.Text = RealTimeDatabaseAccess.CurrentRealTimeTrialName;
			return bOk;
		}
		// update database after a stop capture
		private bool StopNewTrialDatabase(DateTime dtStopCapture)
		{
			// Marks the current trial complete with the stop time. It returns false without
			// touching the database when no trial summary exists. The manager key is looked up
			// again from the summary, as at start.
			bool bOk =false;

			//Stop time for summary
			if(tdSummary!=null)
			{
				tdSummary.LastRecordDateTime=dtStopCapture;
				int concatenatedDataTableReference = RealTimeDatabaseAccess.GetRealTimeTrialManagerReference(tdSummary);

				if(RealTimeDatabaseAccess.UpdateTrialAsCompleted(concatenatedDataTableReference,tdSummary))
				{
					//OK
					bOk=true;
				}
				else
				{
					bOk = false;
					MessageBox.Show("Failed to write trial summary completed information to the ED3 Manager Database");
				}
			}	
			return bOk;
		}

		/// <summary>
		/// Clean up all resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns the menu and the Forms timers.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		// Property to set the current setup sample rate of the ED2
		private int SampleRate
		{
			get
			{
                return nSampleRate;
			}
			set
			{
                nSampleRate = value;
                if(nSampleRate == 0)
                {
                    tbCurrentSampleRate.Text = "---";
                    tbSampleRate.Text = "Unknown";
                }
                else
                {
                    tbCurrentSampleRate.Text = nSampleRate.ToString();
                    tbSampleRate.Text = nSampleRate.ToString();
                }
			}
		}
		
		/// <summary>
		/// Starting or ending the connect sequence also updates the UI. True marks the device
		/// disconnected, stops the watchdog, locks the connect controls and shows the progress form
		/// centred on this window. False unlocks them, resets the probe count and shows the result
		/// from bEd2Connected. Both directions clear bChangeSetup.
		/// </summary>
		private bool EstablishCommsSequence
		{
			get
			{
				return bEstablishCommsSequence;
			}
			set
			{
				bEstablishCommsSequence = value;
				if(value)
					{
    					bEd2Connected = false;
						timerBluetoothMonitor.Stop();
    					btnEstablishComms.Enabled = false;
    					btnSetNewSampleRate.Enabled = false;
    					miEstablishComms.Enabled = false;
						establishCommsForm.MiddleLabel = "";
						establishCommsForm.TopLabel.Visible = true;
						establishCommsForm.ShowProgressValue();
						// Centres the progress form: a window at 100 with width 984 and a 300-wide
						// form gives 100 + 492 - 150 = 442.
						establishCommsForm.Left = this.Left + this.Width/2 - establishCommsForm.Width/2;
						establishCommsForm.Top = this.Top + this.Height/2 - establishCommsForm.Height/2;
						establishCommsForm.TopLabel.Visible = true;
						establishCommsForm.ButtonLabel = "Cancel";
						bChangeSetup = false;
						establishCommsForm.Show();
                        this.Text="ED3 Real Time Data Capture";
                        tbSampleRate.Text = "Unknown";
                        tbP1Sensitivity.Text = "Unknown";
                        tbP2Sensitivity.Text = "Unknown";
					}
				else
					{
                        btnEstablishComms.Enabled = true;
    					btnSetNewSampleRate.Enabled = true;
    					miEstablishComms.Enabled = true;	
						nCorrectEstablishCommsResponses = 0;
						establishCommsForm.TopLabel.Visible = false;
						establishCommsForm.HideProgressValue();
						establishCommsForm.ButtonLabel = "Close";
						bChangeSetup = false;
						
						// bEd2Connected must already be set by the caller: the success path sets
						// it before clearing the sequence flag.
						if(bEd2Connected)
						{
							sbpLeft.Text = "ED3 Communications Established";
							sbpCommsIcon.Icon = txRxLedIcon.CommsConnected();
							btnEstablishComms.Text="Disconnect";
							miEstablishComms.Text="Disconnect ED3";

						}
						else
						{
							btnEstablishComms.Text="Connect";
							miEstablishComms.Text="Connect ED3";
							sbpLeft.Text = "ED3 Communications Stopped";
							sbpCommsIcon.Icon = txRxLedIcon.CommsDisconnected();
							modifySetupControl.Enabled = false;
							btnSetNewSampleRate.Enabled = false;
							timerBluetoothMonitor.Stop();
							// When the link ends during a capture, this runs the Stop Capture
							// handler so the trial is closed through the usual path.
							if(btnStopCapture.Enabled)
							{
								btnStopCapture.PerformClick();
							}
						}
					}

			}
		}
		
		/// <summary>
		/// Changes only the checkbox and sends nothing. The error handlers use it to put back the
		/// state shown before a failed request. The box has AutoCheck off, so only code changes it.
		/// </summary>
		private bool SetDiskLoggingState
		{
			set
			{
				cbLoggingOn.Checked = value;
			}
		}
		
		/// <summary>
		/// The checkbox is updated before the device answers; ProcessErrorResponse reverts it if
		/// the request fails or times out.
		/// </summary>
		private bool DiskLogging
		{
			get
			{
				return cbLoggingOn.Checked;
			}
			set
			{
				SetDiskLoggingState = value;
				if(value)
				{
					WriteToLog("Start Disk Logging request sent", CommType.All);
    				SendRequest(State.DiskLoggingOnRequest, "");
				}
				else
				{
                    WriteToLog("Stop Disk Logging request sent", CommType.All);
                    SendRequest(State.DiskLoggingOffRequest, "");
				}	
			}
		}

        private void cbRealTimeOutputOn_CheckedChanged(object sender, System.EventArgs e)
        {
        
        }

		/// <summary>
		/// Checkbox-only setter, used to revert the shown output state after a failed start or stop
		/// request.
		/// </summary>
		private bool SetRealTimeOutputState
		{
			set
			{
				cbRealTimeOutputOn.Checked  = value;
			}
		}
		
		/// <summary>
		/// On the stop path the watchdog is stopped first, so the gap in records after output stops
		/// does not trigger a disconnect.
		/// </summary>
		private bool RealTimeOutput
		{
			get
			{
				return cbRealTimeOutputOn.Checked;
			}
			set
			{
				SetRealTimeOutputState = value;
				if(value)
				{
					WriteToLog("Start Real Time Output", CommType.All);
					SendRequest(State.RealTimeOutputOn, "");
				}
				else
				{
                    WriteToLog("Stop Real Time Output", CommType.All);
                    eState = State.Idle;
					timerBluetoothMonitor.Stop();
					SendRequest(State.RealTimeOutputOff, "");
				}
			}
		}


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRealDataController));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.miOpenPort = new System.Windows.Forms.MenuItem();
			this.miClosePort = new System.Windows.Forms.MenuItem();
			this.miOpenCloseSeparator = new System.Windows.Forms.MenuItem();
			this.miEstablishComms = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miCaptureStart = new System.Windows.Forms.MenuItem();
			this.miCaptureStop = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.menuComms = new System.Windows.Forms.MenuItem();
			this.miAutoComms = new System.Windows.Forms.MenuItem();
			this.miManualComms = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.miPairEd3 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miCommSettings = new System.Windows.Forms.MenuItem();
			this.miComTimeOutSeparator = new System.Windows.Forms.MenuItem();
			this.miEnableComTimeout = new System.Windows.Forms.MenuItem();
			this.menuDiags = new System.Windows.Forms.MenuItem();
			this.miDongleDiagnostics = new System.Windows.Forms.MenuItem();
			this.miAutoConnectDiagnostics = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbpCommsIcon = new System.Windows.Forms.StatusBarPanel();
			this.sbpLeft = new System.Windows.Forms.StatusBarPanel();
			this.sbpRecordIcon = new System.Windows.Forms.StatusBarPanel();
			this.sbpRecordingStatus = new System.Windows.Forms.StatusBarPanel();
			this.sbpSpacer2 = new System.Windows.Forms.StatusBarPanel();
			this.sbpDisk = new System.Windows.Forms.StatusBarPanel();
			this.sbpComms = new System.Windows.Forms.StatusBarPanel();
			this.sbpTxRx = new System.Windows.Forms.StatusBarPanel();
			this.sbpSpacer = new System.Windows.Forms.StatusBarPanel();
			this.rtbCmd = new System.Windows.Forms.RichTextBox();
			this.btnCmdClear = new System.Windows.Forms.Button();
			this.cbRx = new System.Windows.Forms.CheckBox();
			this.cbTx = new System.Windows.Forms.CheckBox();
			this.cbCmd = new System.Windows.Forms.CheckBox();
			this.nudNewSampleRate = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.cbLoggingOn = new System.Windows.Forms.CheckBox();
			this.cbRealTimeOutputOn = new System.Windows.Forms.CheckBox();
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.dtpTime = new System.Windows.Forms.DateTimePicker();
			this.btnSetTime = new System.Windows.Forms.Button();
			this.panelLog = new System.Windows.Forms.Panel();
			this.panelControls = new System.Windows.Forms.Panel();
			this.btnRtoOff = new System.Windows.Forms.Button();
			this.btnRtoOn = new System.Windows.Forms.Button();
			this.panelRealTimeOff = new System.Windows.Forms.Panel();
			this.button1 = new System.Windows.Forms.Button();
			this.btnDiskLogOff = new System.Windows.Forms.Button();
			this.btnDiskLogOn = new System.Windows.Forms.Button();
			this.lblEd2No = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.btnGetCal = new System.Windows.Forms.Button();
			this.btnSetup = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tbCurrentSampleRate = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnSetSampleRate = new System.Windows.Forms.Button();
			this.gbSetTime = new System.Windows.Forms.GroupBox();
			this.btnGetEd2Time = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPageDataDisplay = new System.Windows.Forms.TabPage();
			this.viewControl1 = new IxdaVo.Ed2_RealTimeViewControls.ViewControl();
			this.panelMainControls = new System.Windows.Forms.Panel();
			this.tbCaptureStop = new System.Windows.Forms.TextBox();
			this.tbCaptureStart = new System.Windows.Forms.TextBox();
			this.lblStopTime = new System.Windows.Forms.Label();
			this.lblStartTime = new System.Windows.Forms.Label();
			this.btnStopCapture = new System.Windows.Forms.Button();
			this.btnStartCapture = new System.Windows.Forms.Button();
			this.cbPreviewData = new System.Windows.Forms.CheckBox();
			this.tabPageED3Setup = new System.Windows.Forms.TabPage();
			this.modifySetupControl = new IxdaVo.Ed2_RealTimeDataController.InitWizardInitialiseSetupFile();
			this.btnSetNewSampleRate = new System.Windows.Forms.Button();
			this.tabPageDiagnostics = new System.Windows.Forms.TabPage();
			this.panelDatabase = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblDatabasePath = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblDatabaseName = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.btnDatabaseLoggingOn = new System.Windows.Forms.Button();
			this.btnDatabaseLoggingOff = new System.Windows.Forms.Button();
			this.cbDatabaseLoggingOn = new System.Windows.Forms.CheckBox();
			this.tbUkFormat = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.tbDetr2Type = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.tbDetr1Type = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.tbNumOfDetrs = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.tbP2Sensitivity = new System.Windows.Forms.TextBox();
			this.tbP1Sensitivity = new System.Windows.Forms.TextBox();
			this.btnEstablishComms = new System.Windows.Forms.Button();
			this.tbSampleRate = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.timerStartUp = new System.Windows.Forms.Timer(this.components);
			this.timerRxLED = new System.Timers.Timer();
			this.timerTxLED = new System.Timers.Timer();
			this.timerBluetoothMonitor = new System.Windows.Forms.Timer(this.components);
			this.panelLeftControls = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.tbSerialNo = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.panelEstabBtn = new System.Windows.Forms.Panel();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.panelSensitivity = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label11 = new System.Windows.Forms.Label();
			this.portCtrl1 = new IxdaVo.Ed2_SerialPort.PortCtrl();
			((System.ComponentModel.ISupportInitialize)(this.sbpCommsIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpRecordIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpRecordingStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpSpacer2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpDisk)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpComms)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpTxRx)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpSpacer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNewSampleRate)).BeginInit();
			this.panelLog.SuspendLayout();
			this.panelControls.SuspendLayout();
			this.panelRealTimeOff.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.gbSetTime.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPageDataDisplay.SuspendLayout();
			this.panelMainControls.SuspendLayout();
			this.tabPageED3Setup.SuspendLayout();
			this.tabPageDiagnostics.SuspendLayout();
			this.panelDatabase.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timerRxLED)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timerTxLED)).BeginInit();
			this.panelLeftControls.SuspendLayout();
			this.panel3.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.panelEstabBtn.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuComms,
																					  this.menuDiags,
																					  this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miOpenPort,
																					 this.miClosePort,
																					 this.miOpenCloseSeparator,
																					 this.miEstablishComms,
																					 this.menuItem1,
																					 this.miCaptureStart,
																					 this.miCaptureStop,
																					 this.menuItem5,
																					 this.mnuExit});
			this.menuFile.Text = "File";
			this.menuFile.Popup += new System.EventHandler(this.menuFile_Popup);
			// 
			// miOpenPort
			// 
			this.miOpenPort.Index = 0;
			this.miOpenPort.Text = "Open Port";
			this.miOpenPort.Click += new System.EventHandler(this.menuCommOpen_Click);
			// 
			// miClosePort
			// 
			this.miClosePort.Enabled = false;
			this.miClosePort.Index = 1;
			this.miClosePort.Text = "Close Port";
			this.miClosePort.Click += new System.EventHandler(this.menuCommClose_Click);
			// 
			// miOpenCloseSeparator
			// 
			this.miOpenCloseSeparator.Index = 2;
			this.miOpenCloseSeparator.Text = "-";
			// 
			// miEstablishComms
			// 
			this.miEstablishComms.Index = 3;
			this.miEstablishComms.Text = "Connect ED3";
			this.miEstablishComms.Click += new System.EventHandler(this.btnEstablishComms_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			// 
			// miCaptureStart
			// 
			this.miCaptureStart.Index = 5;
			this.miCaptureStart.Text = "Start Capture";
			this.miCaptureStart.Click += new System.EventHandler(this.btnStartCapture_Click);
			// 
			// miCaptureStop
			// 
			this.miCaptureStop.Enabled = false;
			this.miCaptureStop.Index = 6;
			this.miCaptureStop.Text = "Stop Capture";
			this.miCaptureStop.Click += new System.EventHandler(this.btnStopCapture_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 7;
			this.menuItem5.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 8;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuComms
			// 
			this.menuComms.Index = 1;
			this.menuComms.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miAutoComms,
																					  this.miManualComms,
																					  this.menuItem7,
																					  this.miPairEd3,
																					  this.menuItem3,
																					  this.miCommSettings,
																					  this.miComTimeOutSeparator,
																					  this.miEnableComTimeout});
			this.menuComms.RadioCheck = true;
			this.menuComms.Text = "Communications";
			this.menuComms.Popup += new System.EventHandler(this.menuComms_Popup);
			// 
			// miAutoComms
			// 
			this.miAutoComms.Checked = true;
			this.miAutoComms.Index = 0;
			this.miAutoComms.Text = "Auto ( Bluetooth KC4132 Dongle)";
			this.miAutoComms.Click += new System.EventHandler(this.miManualComms_Click);
			// 
			// miManualComms
			// 
			this.miManualComms.Index = 1;
			this.miManualComms.Text = "Manual";
			this.miManualComms.Click += new System.EventHandler(this.miManualComms_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 2;
			this.menuItem7.Text = "-";
			// 
			// miPairEd3
			// 
			this.miPairEd3.Index = 3;
			this.miPairEd3.Text = "Pair ED3";
			this.miPairEd3.Click += new System.EventHandler(this.miPairEd3_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 4;
			this.menuItem3.Text = "-";
			// 
			// miCommSettings
			// 
			this.miCommSettings.Index = 5;
			this.miCommSettings.Text = "Manual Com Settings";
			this.miCommSettings.Click += new System.EventHandler(this.miCommSettings_Click);
			// 
			// miComTimeOutSeparator
			// 
			this.miComTimeOutSeparator.DefaultItem = true;
			this.miComTimeOutSeparator.Index = 6;
			this.miComTimeOutSeparator.Text = "-";
			// 
			// miEnableComTimeout
			// 
			this.miEnableComTimeout.Checked = true;
			this.miEnableComTimeout.Index = 7;
			this.miEnableComTimeout.Text = "Enable Com Timeout";
			this.miEnableComTimeout.Click += new System.EventHandler(this.miEnableComTimeout_Click);
			// 
			// menuDiags
			// 
			this.menuDiags.Index = 2;
			this.menuDiags.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miDongleDiagnostics,
																					  this.miAutoConnectDiagnostics});
			this.menuDiags.Text = "Diagnostics";
			this.menuDiags.Visible = false;
			// 
			// miDongleDiagnostics
			// 
			this.miDongleDiagnostics.Index = 0;
			this.miDongleDiagnostics.Text = "USB Dongle Diagnostics";
			this.miDongleDiagnostics.Click += new System.EventHandler(this.miDongleDiagnostics_Click);
			// 
			// miAutoConnectDiagnostics
			// 
			this.miAutoConnectDiagnostics.Index = 1;
			this.miAutoConnectDiagnostics.Text = "Auto Connect Diagnostics";
			this.miAutoConnectDiagnostics.Click += new System.EventHandler(this.miAutoConnectDiagnostics_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 3;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItem2});
			this.menuHelp.Text = "Help";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "About";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 556);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.sbpCommsIcon,
																						  this.sbpLeft,
																						  this.sbpRecordIcon,
																						  this.sbpRecordingStatus,
																						  this.sbpSpacer2,
																						  this.sbpDisk,
																						  this.sbpComms,
																						  this.sbpTxRx,
																						  this.sbpSpacer});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(984, 22);
			this.statusBar1.TabIndex = 1;
			this.statusBar1.Text = "Ready";
			// 
			// sbpCommsIcon
			// 
			this.sbpCommsIcon.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbpCommsIcon.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpCommsIcon.MinWidth = 24;
			this.sbpCommsIcon.Name = "sbpCommsIcon";
			this.sbpCommsIcon.Width = 24;
			// 
			// sbpLeft
			// 
			this.sbpLeft.Name = "sbpLeft";
			this.sbpLeft.Text = "ED3 Communications Stopped";
			this.sbpLeft.Width = 170;
			// 
			// sbpRecordIcon
			// 
			this.sbpRecordIcon.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbpRecordIcon.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpRecordIcon.MinWidth = 24;
			this.sbpRecordIcon.Name = "sbpRecordIcon";
			this.sbpRecordIcon.Width = 24;
			// 
			// sbpRecordingStatus
			// 
			this.sbpRecordingStatus.Name = "sbpRecordingStatus";
			this.sbpRecordingStatus.Text = "Recording Off";
			this.sbpRecordingStatus.Width = 106;
			// 
			// sbpSpacer2
			// 
			this.sbpSpacer2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpSpacer2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpSpacer2.Name = "sbpSpacer2";
			this.sbpSpacer2.Width = 414;
			// 
			// sbpDisk
			// 
			this.sbpDisk.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbpDisk.MinWidth = 100;
			this.sbpDisk.Name = "sbpDisk";
			// 
			// sbpComms
			// 
			this.sbpComms.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbpComms.MinWidth = 100;
			this.sbpComms.Name = "sbpComms";
			// 
			// sbpTxRx
			// 
			this.sbpTxRx.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbpTxRx.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpTxRx.Name = "sbpTxRx";
			this.sbpTxRx.ToolTipText = "Tx\\Rx Activity";
			this.sbpTxRx.Width = 24;
			// 
			// sbpSpacer
			// 
			this.sbpSpacer.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sbpSpacer.MinWidth = 5;
			this.sbpSpacer.Name = "sbpSpacer";
			this.sbpSpacer.Width = 5;
			// 
			// rtbCmd
			// 
			this.rtbCmd.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rtbCmd.AutoSize = true;
			this.rtbCmd.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.rtbCmd.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rtbCmd.ForeColor = System.Drawing.SystemColors.WindowText;
			this.rtbCmd.Location = new System.Drawing.Point(7, 8);
			this.rtbCmd.Name = "rtbCmd";
			this.rtbCmd.ReadOnly = true;
			this.rtbCmd.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.rtbCmd.Size = new System.Drawing.Size(830, 235);
			this.rtbCmd.TabIndex = 8;
			this.rtbCmd.Text = "";
			// 
			// btnCmdClear
			// 
			this.btnCmdClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCmdClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCmdClear.Location = new System.Drawing.Point(782, 245);
			this.btnCmdClear.Name = "btnCmdClear";
			this.btnCmdClear.Size = new System.Drawing.Size(56, 23);
			this.btnCmdClear.TabIndex = 39;
			this.btnCmdClear.Text = "Clear";
			this.btnCmdClear.Click += new System.EventHandler(this.btnCmdClear_Click);
			// 
			// cbRx
			// 
			this.cbRx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbRx.Location = new System.Drawing.Point(8, 243);
			this.cbRx.Name = "cbRx";
			this.cbRx.Size = new System.Drawing.Size(48, 24);
			this.cbRx.TabIndex = 41;
			this.cbRx.Text = "Rx";
			// 
			// cbTx
			// 
			this.cbTx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbTx.Location = new System.Drawing.Point(56, 243);
			this.cbTx.Name = "cbTx";
			this.cbTx.Size = new System.Drawing.Size(48, 24);
			this.cbTx.TabIndex = 42;
			this.cbTx.Text = "Tx";
			// 
			// cbCmd
			// 
			this.cbCmd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbCmd.Location = new System.Drawing.Point(104, 243);
			this.cbCmd.Name = "cbCmd";
			this.cbCmd.Size = new System.Drawing.Size(48, 24);
			this.cbCmd.TabIndex = 40;
			this.cbCmd.Text = "Cmd";
			// 
			// nudNewSampleRate
			// 
			this.nudNewSampleRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.nudNewSampleRate.Location = new System.Drawing.Point(58, 45);
			this.nudNewSampleRate.Maximum = new System.Decimal(new int[] {
																			 1000,
																			 0,
																			 0,
																			 0});
			this.nudNewSampleRate.Minimum = new System.Decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			this.nudNewSampleRate.Name = "nudNewSampleRate";
			this.nudNewSampleRate.Size = new System.Drawing.Size(48, 20);
			this.nudNewSampleRate.TabIndex = 43;
            this.nudNewSampleRate.Value = new System.Decimal(new int[] {
																		   10,
																		   0,
																		   0,
																		   0});
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(16, 47);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(44, 16);
			this.label1.TabIndex = 44;
			this.label1.Text = "New";
			// 
			// cbLoggingOn
			// 
			this.cbLoggingOn.AutoCheck = false;
			this.cbLoggingOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbLoggingOn.Location = new System.Drawing.Point(368, 152);
			this.cbLoggingOn.Name = "cbLoggingOn";
			this.cbLoggingOn.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbLoggingOn.Size = new System.Drawing.Size(160, 24);
			this.cbLoggingOn.TabIndex = 45;
			this.cbLoggingOn.Text = "ED3 Disk Logging Enabled";
			// 
			// cbRealTimeOutputOn
			// 
			this.cbRealTimeOutputOn.AutoCheck = false;
			this.cbRealTimeOutputOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbRealTimeOutputOn.Location = new System.Drawing.Point(184, 152);
			this.cbRealTimeOutputOn.Name = "cbRealTimeOutputOn";
			this.cbRealTimeOutputOn.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbRealTimeOutputOn.Size = new System.Drawing.Size(169, 24);
			this.cbRealTimeOutputOn.TabIndex = 46;
			this.cbRealTimeOutputOn.Text = "Real Time Output Enabled";
			// 
			// dtpDate
			// 
			this.dtpDate.Location = new System.Drawing.Point(8, 21);
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.Size = new System.Drawing.Size(128, 20);
			this.dtpDate.TabIndex = 49;
			// 
			// dtpTime
			// 
			this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpTime.Location = new System.Drawing.Point(8, 45);
			this.dtpTime.Name = "dtpTime";
			this.dtpTime.ShowUpDown = true;
			this.dtpTime.Size = new System.Drawing.Size(128, 20);
			this.dtpTime.TabIndex = 50;
			// 
			// btnSetTime
			// 
			this.btnSetTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSetTime.Location = new System.Drawing.Point(28, 71);
			this.btnSetTime.Name = "btnSetTime";
			this.btnSetTime.Size = new System.Drawing.Size(88, 23);
			this.btnSetTime.TabIndex = 51;
			this.btnSetTime.Text = "Set";
			this.btnSetTime.Click += new System.EventHandler(this.btnSetTime_Click);
			// 
			// panelLog
			// 
			this.panelLog.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelLog.Controls.Add(this.btnCmdClear);
			this.panelLog.Controls.Add(this.cbTx);
			this.panelLog.Controls.Add(this.cbRx);
			this.panelLog.Controls.Add(this.cbCmd);
			this.panelLog.Controls.Add(this.rtbCmd);
			this.panelLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelLog.Location = new System.Drawing.Point(0, 280);
			this.panelLog.Name = "panelLog";
			this.panelLog.Size = new System.Drawing.Size(848, 271);
			this.panelLog.TabIndex = 52;
			// 
			// panelControls
			// 
			this.panelControls.Controls.Add(this.btnRtoOff);
			this.panelControls.Controls.Add(this.btnRtoOn);
			this.panelControls.Controls.Add(this.panelRealTimeOff);
			this.panelControls.Controls.Add(this.cbRealTimeOutputOn);
			this.panelControls.Controls.Add(this.cbLoggingOn);
			this.panelControls.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelControls.Location = new System.Drawing.Point(0, 0);
			this.panelControls.Name = "panelControls";
			this.panelControls.Size = new System.Drawing.Size(848, 184);
			this.panelControls.TabIndex = 53;
			// 
			// btnRtoOff
			// 
			this.btnRtoOff.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRtoOff.Location = new System.Drawing.Point(112, 152);
			this.btnRtoOff.Name = "btnRtoOff";
			this.btnRtoOff.Size = new System.Drawing.Size(88, 23);
			this.btnRtoOff.TabIndex = 64;
			this.btnRtoOff.Text = "RTO Off";
			this.btnRtoOff.Click += new System.EventHandler(this.btnRtoOff_Click);
			// 
			// btnRtoOn
			// 
			this.btnRtoOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRtoOn.Location = new System.Drawing.Point(16, 152);
			this.btnRtoOn.Name = "btnRtoOn";
			this.btnRtoOn.Size = new System.Drawing.Size(88, 23);
			this.btnRtoOn.TabIndex = 63;
			this.btnRtoOn.Text = "RTO On";
			this.btnRtoOn.Click += new System.EventHandler(this.btnRtoOn_Click);
			// 
			// panelRealTimeOff
			// 
			this.panelRealTimeOff.Controls.Add(this.button1);
			this.panelRealTimeOff.Controls.Add(this.portCtrl1);
			this.panelRealTimeOff.Controls.Add(this.btnDiskLogOff);
			this.panelRealTimeOff.Controls.Add(this.btnDiskLogOn);
			this.panelRealTimeOff.Controls.Add(this.lblEd2No);
			this.panelRealTimeOff.Controls.Add(this.label2);
			this.panelRealTimeOff.Controls.Add(this.btnGetCal);
			this.panelRealTimeOff.Controls.Add(this.btnSetup);
			this.panelRealTimeOff.Controls.Add(this.groupBox1);
			this.panelRealTimeOff.Controls.Add(this.gbSetTime);
			this.panelRealTimeOff.Controls.Add(this.btnGetEd2Time);
			this.panelRealTimeOff.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelRealTimeOff.Location = new System.Drawing.Point(0, 0);
			this.panelRealTimeOff.Name = "panelRealTimeOff";
			this.panelRealTimeOff.Size = new System.Drawing.Size(848, 144);
			this.panelRealTimeOff.TabIndex = 55;
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(560, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(88, 20);
			this.button1.TabIndex = 64;
			this.button1.Text = "Set Calibration";
			this.button1.Visible = false;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// btnDiskLogOff
			// 
			this.btnDiskLogOff.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDiskLogOff.Location = new System.Drawing.Point(112, 40);
			this.btnDiskLogOff.Name = "btnDiskLogOff";
			this.btnDiskLogOff.Size = new System.Drawing.Size(88, 23);
			this.btnDiskLogOff.TabIndex = 62;
			this.btnDiskLogOff.Text = "Disk Log Off";
			this.btnDiskLogOff.Click += new System.EventHandler(this.btnDiskLogOff_Click);
			// 
			// btnDiskLogOn
			// 
			this.btnDiskLogOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDiskLogOn.Location = new System.Drawing.Point(16, 40);
			this.btnDiskLogOn.Name = "btnDiskLogOn";
			this.btnDiskLogOn.Size = new System.Drawing.Size(88, 23);
			this.btnDiskLogOn.TabIndex = 61;
			this.btnDiskLogOn.Text = "Disk Log On";
			this.btnDiskLogOn.Click += new System.EventHandler(this.btnDiskLogOn_Click);
			// 
			// lblEd2No
			// 
			this.lblEd2No.Location = new System.Drawing.Point(160, 14);
			this.lblEd2No.Name = "lblEd2No";
			this.lblEd2No.Size = new System.Drawing.Size(48, 16);
			this.lblEd2No.TabIndex = 59;
			this.lblEd2No.Text = "---";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 14);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 23);
			this.label2.TabIndex = 60;
			this.label2.Text = "Connected to ED3 Serial No:";
			// 
			// btnGetCal
			// 
			this.btnGetCal.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGetCal.Location = new System.Drawing.Point(16, 72);
			this.btnGetCal.Name = "btnGetCal";
			this.btnGetCal.Size = new System.Drawing.Size(88, 23);
			this.btnGetCal.TabIndex = 58;
			this.btnGetCal.Text = "Get Cal";
			this.btnGetCal.Click += new System.EventHandler(this.btnGetCal_Click);
			// 
			// btnSetup
			// 
			this.btnSetup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSetup.Location = new System.Drawing.Point(112, 72);
			this.btnSetup.Name = "btnSetup";
			this.btnSetup.Size = new System.Drawing.Size(88, 23);
			this.btnSetup.TabIndex = 57;
			this.btnSetup.Text = "Get Setup";
			this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.nudNewSampleRate);
			this.groupBox1.Controls.Add(this.tbCurrentSampleRate);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.btnSetSampleRate);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(216, 32);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(120, 100);
			this.groupBox1.TabIndex = 54;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Set Sample Rate";
			// 
			// tbCurrentSampleRate
			// 
			this.tbCurrentSampleRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tbCurrentSampleRate.Location = new System.Drawing.Point(58, 21);
			this.tbCurrentSampleRate.Name = "tbCurrentSampleRate";
			this.tbCurrentSampleRate.ReadOnly = true;
			this.tbCurrentSampleRate.Size = new System.Drawing.Size(48, 20);
			this.tbCurrentSampleRate.TabIndex = 55;
			this.tbCurrentSampleRate.Text = "SRate";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label3.Location = new System.Drawing.Point(16, 23);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(44, 16);
			this.label3.TabIndex = 53;
			this.label3.Text = "Current";
			// 
			// btnSetSampleRate
			// 
			this.btnSetSampleRate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSetSampleRate.Location = new System.Drawing.Point(17, 71);
			this.btnSetSampleRate.Name = "btnSetSampleRate";
			this.btnSetSampleRate.Size = new System.Drawing.Size(88, 23);
			this.btnSetSampleRate.TabIndex = 52;
			this.btnSetSampleRate.Text = "Set";
			this.btnSetSampleRate.Click += new System.EventHandler(this.btnSetSampleRate_Click);
			// 
			// gbSetTime
			// 
			this.gbSetTime.Controls.Add(this.btnSetTime);
			this.gbSetTime.Controls.Add(this.dtpDate);
			this.gbSetTime.Controls.Add(this.dtpTime);
			this.gbSetTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbSetTime.Location = new System.Drawing.Point(352, 32);
			this.gbSetTime.Name = "gbSetTime";
			this.gbSetTime.Size = new System.Drawing.Size(144, 100);
			this.gbSetTime.TabIndex = 53;
			this.gbSetTime.TabStop = false;
			this.gbSetTime.Text = "Set ED3 Time";
			// 
			// btnGetEd2Time
			// 
			this.btnGetEd2Time.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnGetEd2Time.Location = new System.Drawing.Point(16, 104);
			this.btnGetEd2Time.Name = "btnGetEd2Time";
			this.btnGetEd2Time.Size = new System.Drawing.Size(88, 23);
			this.btnGetEd2Time.TabIndex = 56;
			this.btnGetEd2Time.Text = "Get ED3 Time";
			this.btnGetEd2Time.Click += new System.EventHandler(this.btnGetEd2Time_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPageDataDisplay);
			this.tabControl1.Controls.Add(this.tabPageED3Setup);
			this.tabControl1.Controls.Add(this.tabPageDiagnostics);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(128, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(856, 556);
			this.tabControl1.TabIndex = 65;
			// 
			// tabPageDataDisplay
			// 
			this.tabPageDataDisplay.Controls.Add(this.viewControl1);
			this.tabPageDataDisplay.Controls.Add(this.panelMainControls);
			this.tabPageDataDisplay.Location = new System.Drawing.Point(4, 22);
			this.tabPageDataDisplay.Name = "tabPageDataDisplay";
			this.tabPageDataDisplay.Size = new System.Drawing.Size(848, 530);
			this.tabPageDataDisplay.TabIndex = 1;
			this.tabPageDataDisplay.Text = "ED3 Real Time Data Display";
			// 
			// viewControl1
			// 
			this.viewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewControl1.EnableView = true;
			this.viewControl1.Location = new System.Drawing.Point(0, 64);
			this.viewControl1.Name = "viewControl1";
			this.viewControl1.Size = new System.Drawing.Size(848, 466);
			this.viewControl1.TabIndex = 1;
			// 
			// panelMainControls
			// 
			this.panelMainControls.Controls.Add(this.tbCaptureStop);
			this.panelMainControls.Controls.Add(this.tbCaptureStart);
			this.panelMainControls.Controls.Add(this.lblStopTime);
			this.panelMainControls.Controls.Add(this.lblStartTime);
			this.panelMainControls.Controls.Add(this.btnStopCapture);
			this.panelMainControls.Controls.Add(this.btnStartCapture);
			this.panelMainControls.Controls.Add(this.cbPreviewData);
			this.panelMainControls.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelMainControls.Location = new System.Drawing.Point(0, 0);
			this.panelMainControls.Name = "panelMainControls";
			this.panelMainControls.Size = new System.Drawing.Size(848, 64);
			this.panelMainControls.TabIndex = 2;
			this.panelMainControls.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMainControls_Paint);
			// 
			// tbCaptureStop
			// 
			this.tbCaptureStop.Location = new System.Drawing.Point(372, 35);
			this.tbCaptureStop.Name = "tbCaptureStop";
			this.tbCaptureStop.ReadOnly = true;
			this.tbCaptureStop.Size = new System.Drawing.Size(96, 20);
			this.tbCaptureStop.TabIndex = 13;
			// 
			// tbCaptureStart
			// 
			this.tbCaptureStart.Location = new System.Drawing.Point(372, 9);
			this.tbCaptureStart.Name = "tbCaptureStart";
			this.tbCaptureStart.ReadOnly = true;
			this.tbCaptureStart.Size = new System.Drawing.Size(96, 20);
			this.tbCaptureStart.TabIndex = 12;
			// 
			// lblStopTime
			// 
			this.lblStopTime.Location = new System.Drawing.Point(272, 37);
			this.lblStopTime.Name = "lblStopTime";
			this.lblStopTime.Size = new System.Drawing.Size(120, 16);
			this.lblStopTime.TabIndex = 5;
			this.lblStopTime.Text = "Capture Stop Time";
			this.lblStopTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblStartTime
			// 
			this.lblStartTime.Location = new System.Drawing.Point(272, 10);
			this.lblStartTime.Name = "lblStartTime";
			this.lblStartTime.Size = new System.Drawing.Size(120, 18);
			this.lblStartTime.TabIndex = 4;
			this.lblStartTime.Text = "Capture Start Time";
			this.lblStartTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnStopCapture
			// 
			this.btnStopCapture.Enabled = false;
			this.btnStopCapture.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStopCapture.Location = new System.Drawing.Point(160, 34);
			this.btnStopCapture.Name = "btnStopCapture";
			this.btnStopCapture.Size = new System.Drawing.Size(96, 22);
			this.btnStopCapture.TabIndex = 3;
			this.btnStopCapture.Text = "Stop Capture";
			this.btnStopCapture.Click += new System.EventHandler(this.btnStopCapture_Click);
			// 
			// btnStartCapture
			// 
			this.btnStartCapture.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStartCapture.Location = new System.Drawing.Point(160, 8);
			this.btnStartCapture.Name = "btnStartCapture";
			this.btnStartCapture.Size = new System.Drawing.Size(96, 22);
			this.btnStartCapture.TabIndex = 2;
			this.btnStartCapture.Text = "Start Capture";
			this.btnStartCapture.Click += new System.EventHandler(this.btnStartCapture_Click);
			// 
			// cbPreviewData
			// 
			this.cbPreviewData.Checked = true;
			this.cbPreviewData.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbPreviewData.Location = new System.Drawing.Point(16, 8);
			this.cbPreviewData.Name = "cbPreviewData";
			this.cbPreviewData.Size = new System.Drawing.Size(128, 48);
			this.cbPreviewData.TabIndex = 53;
			this.cbPreviewData.Text = "Preview ED3 data";
			this.cbPreviewData.CheckStateChanged += new System.EventHandler(this.cbPreviewData_CheckStateChanged);
			// 
			// tabPageED3Setup
			// 
			this.tabPageED3Setup.Controls.Add(this.modifySetupControl);
			this.tabPageED3Setup.Controls.Add(this.btnSetNewSampleRate);
			this.tabPageED3Setup.Location = new System.Drawing.Point(4, 22);
			this.tabPageED3Setup.Name = "tabPageED3Setup";
			this.tabPageED3Setup.Size = new System.Drawing.Size(848, 551);
			this.tabPageED3Setup.TabIndex = 2;
			this.tabPageED3Setup.Text = "ED3 Setup";
			// 
			// modifySetupControl
			// 
			this.modifySetupControl.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.modifySetupControl.Enabled = false;
			this.modifySetupControl.Location = new System.Drawing.Point(116, 8);
			this.modifySetupControl.Name = "modifySetupControl";
			this.modifySetupControl.Size = new System.Drawing.Size(640, 472);
			this.modifySetupControl.TabIndex = 0;
			// 
			// btnSetNewSampleRate
			// 
			this.btnSetNewSampleRate.Enabled = false;
			this.btnSetNewSampleRate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSetNewSampleRate.Location = new System.Drawing.Point(16, 14);
			this.btnSetNewSampleRate.Name = "btnSetNewSampleRate";
			this.btnSetNewSampleRate.Size = new System.Drawing.Size(89, 40);
			this.btnSetNewSampleRate.TabIndex = 51;
			this.btnSetNewSampleRate.Text = "Change Setup";
			this.btnSetNewSampleRate.Click += new System.EventHandler(this.btnSetNewSampleRate_Click);
			// 
			// tabPageDiagnostics
			// 
			this.tabPageDiagnostics.Controls.Add(this.panelLog);
			this.tabPageDiagnostics.Controls.Add(this.panelDatabase);
			this.tabPageDiagnostics.Controls.Add(this.panelControls);
			this.tabPageDiagnostics.Location = new System.Drawing.Point(4, 22);
			this.tabPageDiagnostics.Name = "tabPageDiagnostics";
			this.tabPageDiagnostics.Size = new System.Drawing.Size(848, 551);
			this.tabPageDiagnostics.TabIndex = 0;
			this.tabPageDiagnostics.Text = "Diagnostics";
			// 
			// panelDatabase
			// 
			this.panelDatabase.Controls.Add(this.groupBox2);
			this.panelDatabase.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelDatabase.Location = new System.Drawing.Point(0, 184);
			this.panelDatabase.Name = "panelDatabase";
			this.panelDatabase.Size = new System.Drawing.Size(848, 96);
			this.panelDatabase.TabIndex = 54;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lblDatabasePath);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.lblDatabaseName);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.btnDatabaseLoggingOn);
			this.groupBox2.Controls.Add(this.btnDatabaseLoggingOff);
			this.groupBox2.Controls.Add(this.cbDatabaseLoggingOn);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Location = new System.Drawing.Point(0, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(848, 96);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Database Logging";
			// 
			// lblDatabasePath
			// 
			this.lblDatabasePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblDatabasePath.Location = new System.Drawing.Point(128, 70);
			this.lblDatabasePath.Name = "lblDatabasePath";
			this.lblDatabasePath.Size = new System.Drawing.Size(710, 20);
			this.lblDatabasePath.TabIndex = 6;
			this.lblDatabasePath.Text = "----";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 70);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(104, 20);
			this.label6.TabIndex = 5;
			this.label6.Text = "Database Path:";
			// 
			// lblDatabaseName
			// 
			this.lblDatabaseName.Location = new System.Drawing.Point(128, 49);
			this.lblDatabaseName.Name = "lblDatabaseName";
			this.lblDatabaseName.Size = new System.Drawing.Size(352, 16);
			this.lblDatabaseName.TabIndex = 4;
			this.lblDatabaseName.Text = "----";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 49);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "Current Database:";
			// 
			// btnDatabaseLoggingOn
			// 
			this.btnDatabaseLoggingOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDatabaseLoggingOn.Location = new System.Drawing.Point(16, 24);
			this.btnDatabaseLoggingOn.Name = "btnDatabaseLoggingOn";
			this.btnDatabaseLoggingOn.Size = new System.Drawing.Size(88, 23);
			this.btnDatabaseLoggingOn.TabIndex = 0;
			this.btnDatabaseLoggingOn.Text = "Logging On";
			this.btnDatabaseLoggingOn.Click += new System.EventHandler(this.btnDatabaseLoggingOn_Click);
			// 
			// btnDatabaseLoggingOff
			// 
			this.btnDatabaseLoggingOff.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDatabaseLoggingOff.Location = new System.Drawing.Point(112, 24);
			this.btnDatabaseLoggingOff.Name = "btnDatabaseLoggingOff";
			this.btnDatabaseLoggingOff.Size = new System.Drawing.Size(88, 23);
			this.btnDatabaseLoggingOff.TabIndex = 2;
			this.btnDatabaseLoggingOff.Text = "Logging Off";
			this.btnDatabaseLoggingOff.Click += new System.EventHandler(this.btnDatabaseLoggingOff_Click);
			// 
			// cbDatabaseLoggingOn
			// 
			this.cbDatabaseLoggingOn.AutoCheck = false;
			this.cbDatabaseLoggingOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDatabaseLoggingOn.Location = new System.Drawing.Point(216, 22);
			this.cbDatabaseLoggingOn.Name = "cbDatabaseLoggingOn";
			this.cbDatabaseLoggingOn.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.cbDatabaseLoggingOn.Size = new System.Drawing.Size(136, 24);
			this.cbDatabaseLoggingOn.TabIndex = 1;
			this.cbDatabaseLoggingOn.Text = "Logging To Database";
			// 
			// tbUkFormat
			// 
			this.tbUkFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbUkFormat.Location = new System.Drawing.Point(12, 244);
			this.tbUkFormat.Name = "tbUkFormat";
			this.tbUkFormat.ReadOnly = true;
			this.tbUkFormat.Size = new System.Drawing.Size(88, 20);
			this.tbUkFormat.TabIndex = 61;
			this.tbUkFormat.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label10
			// 
			this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label10.Location = new System.Drawing.Point(12, 228);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(80, 18);
			this.label10.TabIndex = 60;
			this.label10.Text = "UK/US Format";
			// 
			// tbDetr2Type
			// 
			this.tbDetr2Type.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbDetr2Type.Location = new System.Drawing.Point(12, 162);
			this.tbDetr2Type.Name = "tbDetr2Type";
			this.tbDetr2Type.ReadOnly = true;
			this.tbDetr2Type.Size = new System.Drawing.Size(88, 20);
			this.tbDetr2Type.TabIndex = 59;
			this.tbDetr2Type.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label9
			// 
			this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label9.Location = new System.Drawing.Point(12, 146);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(80, 18);
			this.label9.TabIndex = 58;
			this.label9.Text = "Detector 2 Type";
			// 
			// tbDetr1Type
			// 
			this.tbDetr1Type.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbDetr1Type.Location = new System.Drawing.Point(12, 122);
			this.tbDetr1Type.Name = "tbDetr1Type";
			this.tbDetr1Type.ReadOnly = true;
			this.tbDetr1Type.Size = new System.Drawing.Size(88, 20);
			this.tbDetr1Type.TabIndex = 57;
			this.tbDetr1Type.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label8
			// 
			this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Location = new System.Drawing.Point(12, 106);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(80, 18);
			this.label8.TabIndex = 56;
			this.label8.Text = "Detector 1 Type";
			// 
			// tbNumOfDetrs
			// 
			this.tbNumOfDetrs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbNumOfDetrs.Location = new System.Drawing.Point(12, 82);
			this.tbNumOfDetrs.Name = "tbNumOfDetrs";
			this.tbNumOfDetrs.ReadOnly = true;
			this.tbNumOfDetrs.Size = new System.Drawing.Size(88, 20);
			this.tbNumOfDetrs.TabIndex = 55;
			this.tbNumOfDetrs.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(12, 66);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(80, 18);
			this.label5.TabIndex = 54;
			this.label5.Text = "No Of Detectors";
			// 
			// label16
			// 
			this.label16.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label16.Location = new System.Drawing.Point(13, 21);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(64, 16);
			this.label16.TabIndex = 48;
			this.label16.Text = "Probe 1";
			// 
			// tbP2Sensitivity
			// 
			this.tbP2Sensitivity.Location = new System.Drawing.Point(10, 77);
			this.tbP2Sensitivity.Name = "tbP2Sensitivity";
			this.tbP2Sensitivity.ReadOnly = true;
			this.tbP2Sensitivity.Size = new System.Drawing.Size(88, 20);
			this.tbP2Sensitivity.TabIndex = 11;
			this.tbP2Sensitivity.Text = "Unknown";
			// 
			// tbP1Sensitivity
			// 
			this.tbP1Sensitivity.Location = new System.Drawing.Point(10, 37);
			this.tbP1Sensitivity.Name = "tbP1Sensitivity";
			this.tbP1Sensitivity.ReadOnly = true;
			this.tbP1Sensitivity.Size = new System.Drawing.Size(88, 20);
			this.tbP1Sensitivity.TabIndex = 10;
			this.tbP1Sensitivity.Text = "Unknown";
			// 
			// btnEstablishComms
			// 
			this.btnEstablishComms.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEstablishComms.Location = new System.Drawing.Point(12, 20);
			this.btnEstablishComms.Name = "btnEstablishComms";
			this.btnEstablishComms.Size = new System.Drawing.Size(89, 40);
			this.btnEstablishComms.TabIndex = 1;
			this.btnEstablishComms.Text = "Connect";
			this.btnEstablishComms.Click += new System.EventHandler(this.btnEstablishComms_Click);
			// 
			// tbSampleRate
			// 
			this.tbSampleRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbSampleRate.Location = new System.Drawing.Point(12, 202);
			this.tbSampleRate.Name = "tbSampleRate";
			this.tbSampleRate.ReadOnly = true;
			this.tbSampleRate.Size = new System.Drawing.Size(88, 20);
			this.tbSampleRate.TabIndex = 9;
			this.tbSampleRate.Text = "Unknown";
			this.tbSampleRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label17
			// 
			this.label17.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label17.Location = new System.Drawing.Point(12, 186);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(79, 16);
			this.label17.TabIndex = 49;
			this.label17.Text = "Sample Rate";
			// 
			// timerStartUp
			// 
			this.timerStartUp.Interval = 200;
			this.timerStartUp.Tick += new System.EventHandler(this.timerStartUp_Tick);
			// 
			// timerRxLED
			// 
			this.timerRxLED.Enabled = true;
			this.timerRxLED.Interval = 60;
			this.timerRxLED.SynchronizingObject = this;
			this.timerRxLED.Elapsed += new System.Timers.ElapsedEventHandler(this.timerRxLED_Elapsed);
			// 
			// timerTxLED
			// 
			this.timerTxLED.Enabled = true;
			this.timerTxLED.Interval = 60;
			this.timerTxLED.SynchronizingObject = this;
			this.timerTxLED.Elapsed += new System.Timers.ElapsedEventHandler(this.timerTxLED_Elapsed);
			// 
			// timerBluetoothMonitor
			// 
			this.timerBluetoothMonitor.Interval = 10000;
			this.timerBluetoothMonitor.Tick += new System.EventHandler(this.timerBluetoothMonitor_Tick);
			// 
			// panelLeftControls
			// 
			this.panelLeftControls.Controls.Add(this.panel3);
			this.panelLeftControls.Controls.Add(this.panelEstabBtn);
			this.panelLeftControls.Controls.Add(this.panelSensitivity);
			this.panelLeftControls.Controls.Add(this.panel2);
			this.panelLeftControls.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeftControls.Location = new System.Drawing.Point(0, 0);
			this.panelLeftControls.Name = "panelLeftControls";
			this.panelLeftControls.Size = new System.Drawing.Size(128, 556);
			this.panelLeftControls.TabIndex = 68;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.groupBox3);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 96);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(128, 296);
			this.panel3.TabIndex = 51;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.tbSerialNo);
			this.groupBox3.Controls.Add(this.label12);
			this.groupBox3.Controls.Add(this.tbUkFormat);
			this.groupBox3.Controls.Add(this.label10);
			this.groupBox3.Controls.Add(this.tbDetr2Type);
			this.groupBox3.Controls.Add(this.label9);
			this.groupBox3.Controls.Add(this.tbDetr1Type);
			this.groupBox3.Controls.Add(this.label8);
			this.groupBox3.Controls.Add(this.tbNumOfDetrs);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.tbSampleRate);
			this.groupBox3.Controls.Add(this.label17);
			this.groupBox3.Location = new System.Drawing.Point(8, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(112, 280);
			this.groupBox3.TabIndex = 54;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Summary";
			// 
			// tbSerialNo
			// 
			this.tbSerialNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.tbSerialNo.Location = new System.Drawing.Point(12, 42);
			this.tbSerialNo.Name = "tbSerialNo";
			this.tbSerialNo.ReadOnly = true;
			this.tbSerialNo.Size = new System.Drawing.Size(88, 20);
			this.tbSerialNo.TabIndex = 63;
			this.tbSerialNo.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label12
			// 
			this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label12.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label12.Location = new System.Drawing.Point(16, 26);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(80, 18);
			this.label12.TabIndex = 62;
			this.label12.Text = "Serial No";
			// 
			// panelEstabBtn
			// 
			this.panelEstabBtn.Controls.Add(this.groupBox4);
			this.panelEstabBtn.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelEstabBtn.Location = new System.Drawing.Point(0, 0);
			this.panelEstabBtn.Name = "panelEstabBtn";
			this.panelEstabBtn.Size = new System.Drawing.Size(128, 96);
			this.panelEstabBtn.TabIndex = 53;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.btnEstablishComms);
			this.groupBox4.Location = new System.Drawing.Point(8, 16);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(112, 72);
			this.groupBox4.TabIndex = 55;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Start/Stop";
			// 
			// panelSensitivity
			// 
			this.panelSensitivity.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelSensitivity.Location = new System.Drawing.Point(0, 308);
			this.panelSensitivity.Name = "panelSensitivity";
			this.panelSensitivity.Size = new System.Drawing.Size(128, 112);
			this.panelSensitivity.TabIndex = 49;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.groupBox5);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 420);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(128, 136);
			this.panel2.TabIndex = 50;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.tbP2Sensitivity);
			this.groupBox5.Controls.Add(this.label11);
			this.groupBox5.Controls.Add(this.tbP1Sensitivity);
			this.groupBox5.Controls.Add(this.label16);
			this.groupBox5.Location = new System.Drawing.Point(8, 8);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(112, 112);
			this.groupBox5.TabIndex = 56;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Sensitivity";
			// 
			// label11
			// 
			this.label11.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label11.Location = new System.Drawing.Point(12, 61);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(64, 16);
			this.label11.TabIndex = 49;
			this.label11.Text = "Probe 2";
			// 
			// portCtrl1
			// 
			this.portCtrl1.BackColor = System.Drawing.SystemColors.Highlight;
			this.portCtrl1.BaudString = "19200,n,8,1";
			this.portCtrl1.Location = new System.Drawing.Point(536, 8);
			this.portCtrl1.Name = "portCtrl1";
			this.portCtrl1.PortNo = ((System.Int16)(1));
			this.portCtrl1.ReplaceLineFeedsWithCReturns = false;
			this.portCtrl1.Size = new System.Drawing.Size(16, 16);
			this.portCtrl1.TabIndex = 63;
			this.portCtrl1.Timeout = 2500;
			this.portCtrl1.TimeoutEnable = true;
			this.portCtrl1.Visible = false;
			// 
			// FormRealDataController
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(984, 578);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panelLeftControls);
			this.Controls.Add(this.statusBar1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "FormRealDataController";
			this.Text = "ED3 Real Time Data Capture";
			this.Load += new System.EventHandler(this.FormRealDataController_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormRealDataController_Closing);
			this.Resize += new System.EventHandler(this.FormRealDataController_Resize);
			((System.ComponentModel.ISupportInitialize)(this.sbpCommsIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpRecordIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpRecordingStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpSpacer2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpDisk)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpComms)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpTxRx)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpSpacer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNewSampleRate)).EndInit();
			this.panelLog.ResumeLayout(false);
			this.panelLog.PerformLayout();
			this.panelControls.ResumeLayout(false);
			this.panelRealTimeOff.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.gbSetTime.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPageDataDisplay.ResumeLayout(false);
			this.panelMainControls.ResumeLayout(false);
			this.panelMainControls.PerformLayout();
			this.tabPageED3Setup.ResumeLayout(false);
			this.tabPageDiagnostics.ResumeLayout(false);
			this.panelDatabase.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.timerRxLED)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timerTxLED)).EndInit();
			this.panelLeftControls.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.panelEstabBtn.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.ResumeLayout(false);
		}
        #endregion

		/// <summary>
		/// Shows the searching form and pumps messages once so it is drawn before the blocking port
		/// scan. The dialog works with names like "COM7", and on OK the prefix is stripped and the
		/// rest parsed as Int16, giving 7. The status text is refreshed even on cancel.
		/// </summary>
		private void miCommSettings_Click(object sender, System.EventArgs e)
		{
			// obtain a list of possible port numbers that could be used 
			ArrayList tempArray = new ArrayList();

			// Show the Searching form
			formPortSearch.Left = this.Left + this.Width/2 - formPortSearch.Width/2;
			formPortSearch.Top = this.Top + this.Height/2 - formPortSearch.Height/2;
			formPortSearch.Show();
			Application.DoEvents();
			
			// Get the list of possible port numbers - slow
			portCtrl1.GetAvailablePortNumbers(tempArray);
			formPortSearch.Hide();

			// Create the settings dialog box with the data obtained above
			SettingsDlg dlg = new SettingsDlg( tempArray);

			// Show the current serial port settings
			dlg.PortNo = "COM" + portCtrl1.PortNo;
			dlg.Settings = portCtrl1.BaudString;
			if ( dlg.ShowDialog() == DialogResult.OK )
			{
				portCtrl1.PortNo = Int16.Parse(dlg.PortNo.Replace("COM",""));
				portCtrl1.BaudString = dlg.Settings;
			}
			sbpComms.Text = "Com " + portCtrl1.PortNo + 
				", " + portCtrl1.BaudString + 
				" - Closed";
		}
        
		private void btnCmdClear_Click(object sender, System.EventArgs e)
		{
			rtbCmd.Clear();
		}

		// This function invokes onto the form
		private delegate void SerialMessageEventHandler(string strMsg, CommType eType);
		
		/// <summary>
		/// Marshals a log line onto the UI thread when called from another thread; any failure is
		/// reported in a message box rather than thrown.
		/// </summary>
		private void WriteToLogInvoker(string strMsg, CommType eType)
		{
			try
			{
				if(InvokeRequired)
				{
					SerialMessageEventHandler d = new SerialMessageEventHandler(WriteToLog);
					this.Invoke(d, new object[]{ strMsg, eType });
				}
				else
				{
					WriteToLog(strMsg, eType);
				}
			}
			catch(Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Unexpected error occurred whilst processing  in StringToRTBCmd\r\n" + e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Writes only while diagnostics are on, and must run on the UI thread. Lines are
		/// prepended, newest first. Past 20000 characters the text from offset 10000 onward is cut,
		/// dropping the oldest entries: 25000 characters leave 10000. CR and LF become "CR" and
		/// "LF" so each entry stays on one line.
		/// </summary>
		private void WriteToLog(string strMsg, CommType eType)
		{
			try
			{
				if(bEnableDiagnostics)
				{
					if(rtbCmd.Text.Length > 20000)
					{
						// The old part is removed while the box is writable, without touching the
						// clipboard.
						rtbCmd.ReadOnly = false;
						rtbCmd.Select(10000, rtbCmd.Text.Length - 10000);
						rtbCmd.SelectedText = "";
						rtbCmd.ReadOnly = true;
					}
					string strFormat = DateTime.Now.ToLongTimeString() + ": ";
					if(eType != CommType.All)
					{
						strFormat += eType.ToString() + ":";
					}
					strMsg = strMsg.Replace("\n", "LF");
					strMsg = strMsg.Replace("\r", "CR");
					rtbCmd.Text = strFormat + strMsg + "\n" + rtbCmd.Text;
				}
			}
			catch(Exception e)
			{
				MessageBox.Show("Rich Text Box Write Exception (Cmd Window): \r\n" + e.Message);
			}
		}

		private void menuCommClose_Click(object sender, System.EventArgs e)
		{
			PortClose();
		}
		
		/// <summary>
		/// Errors from closing are ignored so the UI is always reset. The event handler is removed
		/// so a later PortOpen does not add a second subscription. Clearing EstablishCommsSequence
		/// here also runs its UI updates, including stopping a capture when disconnected.
		/// </summary>
		private void PortClose()
		{
			try
			{
				bPortOpen = false;
				portCtrl1.ClosePort();
			}
			catch
			{
			}
			
			portCtrl1.MessageReceived -= new PortEventHandler(port_msgReceived);
			EstablishCommsSequence = false;
			panelRealTimeOff.Enabled = true;
			panelControls.Enabled = false;
			WriteToLog("Port Closed", CommType.All);
			miCommSettings.Enabled = true;
			miOpenPort.Enabled = true;
			miClosePort.Enabled = false;
			sbpComms.Text = "Com " + portCtrl1.PortNo + ", " + portCtrl1.BaudString + " - Closed";
		}

		// This function invokes onto the form
		private delegate void PortMessageEventHandler(PortEventArgs ePortArgs );		

		// When a message is received on the serial port this event handler is invoked
		private void port_msgReceived(object sender, PortEventArgs eArgs)
		{
			// Required for communication in to form 
			try
			{
				// Port events may arrive on a worker thread; Invoke blocks that thread until
				// ProcessPortMessage has run on the UI thread.
				if(InvokeRequired)
				{
					PortMessageEventHandler d = new PortMessageEventHandler(ProcessPortMessage);
					this.Invoke(d, new object[]{ eArgs });
				}
				else
				{
					ProcessPortMessage(eArgs);
				}

			}
			catch(Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Unexpected error occurred whilst processing  in port_msgReceived\r\n" + e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		
		// Process in comign messages on the serial port
		// Invokes onto form
		private void ProcessPortMessage( PortEventArgs ePortArgs)
		{
			// Err and Timeout both go to ProcessErrorResponse, told apart by its flag. Ring is
			// treated as the device switching off. Rx and Tx only flash LEDs and log raw text when
			// their boxes are ticked. Cmd carries a full reply for ProcessCommand.
			switch( ePortArgs.msgType )
				{
					case MsgType.Err	:
						ProcessErrorResponse(false, ePortArgs.strResponse);
						break;
					case MsgType.Ring :
						ProcessRingInvoker();
						break;
					case MsgType.Timeout :
						ProcessErrorResponse(true, ePortArgs.strResponse); 
						break;
					case MsgType.Rx :
						port_RxMsg();
						// Pump message to Cmd window
						if(cbRx.Checked )
						{
							WriteToLogInvoker( ePortArgs.strResponse, CommType.Rx );
						}
						break;
					case MsgType.Tx :
						port_TxMsg();
						// Pump message to Cmd window
						if (cbTx.Checked)
						{
							WriteToLogInvoker(ePortArgs.strResponse, CommType.Tx );
						}
						break;
					case MsgType.Cmd :
						// Pump response to Cmd window
						if (cbCmd.Checked )
						{
							WriteToLogInvoker(ePortArgs.strResponse, CommType.All );
						}

						ProcessCommand(ePortArgs.strResponse);
						break;
					default :
						break;
				}
		}

		
		// Invokes onto form
		private void ProcessRingInvoker()
		{
			// Required for communication with form 
			try
			{
				if(InvokeRequired)
				{
					Invoke(new MethodInvoker(Ed3PoweredOff));
				}
				else
				{
					Ed3PoweredOff();
				}
			}
			catch(Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Unexpected error occurred whilst processing  in ProcessRingInvoker\r\n" + e.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Does nothing unless connected. The port is closed first, then the state is reset before
		/// the message box, so no further replies are handled while it shows.
		/// </summary>
		private void Ed3PoweredOff()
		{
			if(bEd2Connected)
			{
				PortClose();
				eState = State.Idle;
				bEd2Connected = false;
				tbSerialNo.Text = "Unknown";
				modifySetupControl.Enabled = false;
				btnSetNewSampleRate.Enabled = false;
				EstablishCommsSequence = false;
				System.Windows.Forms.MessageBox.Show("The ED3 has been turned off, application disconnected", "ED3 Off", 
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Runs after each reply, error or timeout while connecting or changing setup. eState still
		/// names the request that just finished, and bValidCommsResponse says if it succeeded. The
		/// chain is stop-output probes, cal read, setup read, clock set, output on; the *10 reply
		/// completes it. In setup changes SetSetupFile sends the new setup. Failure at any step
		/// ends the sequence with a message on the progress form.
		/// </summary>
		private void GotoNextEstablishCommsState()
		{
			switch(eState)
			{
				// Idle here means a reply arrived during the sequence with no request outstanding,
				// which counts as a failure.
				case State.Idle :
					{
						// failed sttate
						establishCommsForm.MiddleLabel = "Invalid response from ED3 during initialisation sequence, " +
							"please try again";
						EstablishCommsSequence = false;
						break;
					}
				case State.RealTimeOutputOff :
					{
						eState = State.Idle;
						establishCommsForm.MiddleLabel = "Looking for ED3...";

						// Reset the timeout time on the comm port
						portCtrl1.Timeout = 2500;
						if(bValidCommsResponse)
						{
							// Need to ensure that 3 consecutive valid responses are received before continueing 
							if(nCorrectEstablishCommsResponses >= 2)
							{
								establishCommsForm.MiddleLabel =
									"ED3 found, disabling ED3 disk logging...";
								GetCalFile();
							}
							else
							{
								// OKay - do it again
								Thread.Sleep(50);
								nCorrectEstablishCommsResponses++;
								establishCommsForm.IncrementProgressValue();
								RealTimeOutput = false;
							}
							
						}
						else
						{
							// Not found - try again
							Thread.Sleep(50);
							nCorrectEstablishCommsResponses = 0;
							establishCommsForm.IncrementProgressValue();
							RealTimeOutput = false;
						}
                        break;
					}
				case State.GetCalFile :
					{
						eState = State.Idle;
						if(bValidCommsResponse)
						{
							establishCommsForm.MiddleLabel =
								"Getting ED3 setup settings...";
							GetSetupFile();
						}
						else
						{
							// failed sttate
							establishCommsForm.MiddleLabel = "Failed ED3 initialisation sequence, " +
								"please try again";
							EstablishCommsSequence = false;
						}
						break;
					}
				case State.GetSetupFile :
					{
						eState = State.Idle;
						if(bValidCommsResponse)
						{
							establishCommsForm.MiddleLabel =
								"Setting ED3 time to PC time...";
							// Sets the device clock to the PC's current time; the *08 echo is
							// checked against the exact string sent.
							ChangeEd2Time(System.DateTime.Now);
						}
						else
						{
							// failed sttate
							establishCommsForm.MiddleLabel = "Failed ED3 initialisation sequence, " +
								"please try again";
							EstablishCommsSequence = false;
						}
						break;
					}
				case State.SetSetupFile :
					{
						eState = State.Idle;
						if(bValidCommsResponse)
						{
							establishCommsForm.MiddleLabel =
								"Setting ED3 setup configuration";
							SendEd2Setup();
						}
						else
						{
							establishCommsForm.MiddleLabel =
								"Failed to change ED3 Setup, Invalid response";
							EstablishCommsSequence = false;
						}

						break;
					}
				case State.ChangeTimeRequest :
					{
						eState = State.Idle;
						if(bValidCommsResponse)
						{
							// Last stage - restart real time data collection
							establishCommsForm.MiddleLabel =
								"Enabling ED3 realtime output";
							// Sends the output-on request; the *10 reply is handled in
							// ProcessCommand, which finishes the sequence.
							RealTimeOutput = true;
						}
						else
						{
							// failed state
							establishCommsForm.MiddleLabel = "Failed ED3 initialisation sequence, " +
								"please try again";
							EstablishCommsSequence = false;
						}
						break;
					}

				case State.GetTimeRequest :
					{
						// failed state
						establishCommsForm.MiddleLabel = "Invalid response from ED3 during initialisation sequence (GetTimeRequest), " +
							"please try again";
						EstablishCommsSequence = false;
						break;
					}


				case State.RealTimeOutputOn :
					{
						// not required - happens later on
						break;
					}
				default :
					{
						establishCommsForm.MiddleLabel = "Invalid response from ED3 during initialisation sequence (Unknown), " +
							"please try again";
						EstablishCommsSequence = false;
						break;
					}
			}
		}
		
		
		// Send a message to the ED2 - it adds the framing characters and checksum 
		private void SendCommand(string strMessage)
		{
			// Frames a request as the text, its four-character checksum, then CR. The checksum
			// covers the whole text including the trailing colon, which is the span
			// ValidateCheckSum checks on replies.
			portCtrl1.OutputToPort(strMessage + StringUtilities.CalcCheckSumString(strMessage) + "\r");
            
		}

		// Helper function to validate a packets checksum
		private bool ValidateCheckSum(string strMsg)
		{
			// The checksum is the four characters after the last colon, compared in upper case. It
			// is computed over everything up to and including that colon. Without a colon the
			// start position is 0 and the reply is rejected, as it is when fewer than four
			// characters follow. Characters after the four are ignored.
			bool bValid = false;
			int nChkSumStart = 0;
			string strCmdChkSum = "";
			string strCalcChkSum = "";

			// Find the start position
			nChkSumStart = strMsg.LastIndexOf(':') + 1;
			
			// Validate the position and length
			if(nChkSumStart>0 && nChkSumStart + 4 <= strMsg.Length)
			{
				// OK!
				strCmdChkSum = strMsg.Substring(nChkSumStart, 4).ToUpper();
				strCalcChkSum = StringUtilities.CalcCheckSumString(strMsg.Substring(0, nChkSumStart));
					
				if(strCalcChkSum == strCmdChkSum)
				{
					bValid = true;
				}
			}
			return bValid;
					
		}

		// Decode a received message
		private void ProcessCommand(string strCmd)
		{
			try
			{
				bValidCommsResponse = false;
				string strCommand = "";

				// Super quick option:  Check for ned2 connection down message from bluetooth dongle here and return if found
				if(strCmd.Contains("ConnectionDown"))
				{
					WriteToLog("ED3 Bluetooth connection dropped - disconnecting PC", CommType.All);
					timerBluetoothMonitor.Stop();
					bEd2Connected = false;
					EstablishCommsSequence = false;
					DisconnectEd3();
					MessageBox.Show(this, "ED3 Bluetooth connection lost. Communications with ED3 stopped",
						"Communications Error");
					return;
				}

				if(ValidateCheckSum(strCmd))
				{
					if(strCmd.Length > 3)
					{
						strCommand = strCmd.Substring(0, 3);
					}
					else
					{
						strCommand = "";
						WriteToLog("ProcessCmd: Rx Cmd String not minimum length", CommType.All);
					}
                
					switch( strCommand )
					{
						case "*01" : // '* MID Document Data Request Return'
							{
								bValidCommsResponse = true;
								WriteToLog("Stop Disk Logging: Response confirmed", CommType.All);
								break;
							}
						case "*02" : // '* MID Document Data File Received'
							{
								bValidCommsResponse = true;
								WriteToLog("*02 Download Data File Command - Not Implemented", CommType.All);
								break;
							}
						case "*03" : // '* MID Document Data File Received'
							{
								// A calibration reply needs 111 characters: the four-character
								// "*03," prefix, a 102-character block, the colon and a
								// four-character checksum.
								if(strCmd.Length < 111)
								{
									// Should not happen
									break;
								}
								// Decode Calibration File
								string strCalFileBlock;
								string strSerNo;
								Double dP1Sen=0;
								Double dP2Sen=0;
                            
								strCalFileBlock = strCmd.Substring(4, 102);
								              
								if( calFile.ParseCalFile(strCalFileBlock) )
								{
									int nNoOfDetrs = 0;
									
									WriteToLog("*03 Download Cal Data File Received - OK", CommType.All);
									try
									{
										bValidCommsResponse = true;
										strSerNo = calFile.SerialNo;
										lblEd2No.Text = strSerNo;
										this.Text="ED3 Real Time Data Capture - Serial No:" + strSerNo;
                                    	
										// Look up the sensitivity
										dP1Sen = 256/double.Parse(calFile.Detector1ISCF);
										dP2Sen = 256/double.Parse(calFile.Detector2ISCF);
										dP1Sen = double.Parse(dP1Sen.ToString("F3"));
										dP2Sen = double.Parse(dP2Sen.ToString("F3"));
										tbP1Sensitivity.Text = dP1Sen.ToString("F3");
										tbP2Sensitivity.Text = dP2Sen.ToString("F3");

										// make sure that vertical cursor function is disabled until we have display added (sets up correct format)
										viewControl1.SetSensitivityCorrectionFactors(dP1Sen, dP2Sen);

										// Set the real time display to the correct numbers of detectors
										try
										{
											// A detector count that does not parse is taken as 1,
											// so the display still gets a usable configuration.
											nNoOfDetrs = int.Parse(calFile.NoOfDetectors);
										}
										catch
										{
											nNoOfDetrs = 1;
										}
										viewControl1.SetDetectorConfiguration(int.Parse(calFile.Detector1Type), int.Parse(calFile.Detector2Type), nNoOfDetrs);
										
										// update the summary screen
											tbNumOfDetrs.Text = nNoOfDetrs.ToString();
											tbDetr1Type.Text = GetDetectorTypeString(calFile.Detector1Type);
											tbDetr2Type.Text = GetDetectorTypeString(calFile.Detector2Type);
											tbSerialNo.Text=calFile.SerialNo;

									}
									catch
									{
										// Should have already been checked in the parse function above.
										WriteToLog("Serial No from ED3 is invalid", CommType.All);
										lblEd2No.Text = "---";
										tbP1Sensitivity.Text = "Unknown";
										tbP2Sensitivity.Text = "Unknown";

										// cursor display not valid without sensitivity
										viewControl1.SetSensitivityCorrectionFactors(1, 1);
									}

									// No probes connected - stop communications
									if(nNoOfDetrs == 0)
									{
										establishCommsForm.TopLabel.Visible = false;
										establishCommsForm.MiddleLabel = "ED3 - No probes connected.  Please reboot ED3 with probes attached";
										eState = State.Idle;
										EstablishCommsSequence = false;
										bEd2Connected = false;
										DisconnectEd3();
									}
								}
					
								else
								{
									WriteToLog("Download Setup Data File Received - Setup is Invalid", CommType.All);
								}
								break;
							}
						case "*04" : // '* MID Document Setup Request Return'
							{
								// A setup reply needs 136 characters: "*04," plus a 127-character
								// block, the colon and a four-character checksum.
								if(strCmd.Length < 136)
								{
									// Should not happen
									break;
								}
								string strSetupFileBlock;

								strSetupFileBlock = strCmd.Substring(4, 127);
                            
								// Save data somewhere
								if(setupFile.ParseSetupFile(strSetupFileBlock))
								{
									WriteToLog("*04 Download Setup Data File Received - OK", CommType.All);
									try
									{
										// Look up the sensitivity
										SampleRate = int.Parse(setupFile.SampleTime);

										if(setupFile.UkTimeFormat)
										{
											tbUkFormat.Text = "UK";
										}
										else
										{
											tbUkFormat.Text = "USA";
										}
										viewControl1.SetDetectorFormat(setupFile.UkTimeFormat);
										modifySetupControl.EnableControl(setupFile, calFile.SerialNo);
										// The reply counts as valid only after the sample rate
										// parsed and the setup control accepted the data.
										bValidCommsResponse = true;
									}
									catch
									{
										WriteToLog("Sample Rate from ED3 is invalid", CommType.All);
										SampleRate = 0;
									}
								}
								else
								{
									SampleRate = 0;
									WriteToLog("Download Setup Data File Received - Setup is Invalid", CommType.All);
								}
								break;
							}

						case "*05" : // '* MID Document Setup Write Return'
							{
								bValidCommsResponse = true;
								WriteToLog("*05 Upload Cal Data File Received - Not Implemented as Calibration would be invalidated", CommType.All);
								break;
							}
						
						case "*06" : // '* MID Document Setup Write Return'
							{
								if(strCmd.Length >= 136)
								{
									string strRxSetupFileBlock;

									strRxSetupFileBlock = strCmd.Substring(4, 127);
                            
									// Check the setup returned matches that sent
									if(strExpectedResponse == strRxSetupFileBlock)
									{
										WriteToLog("*06 Upload Setup Data File Received - OK", CommType.All);
										try
										{
											// Look up the sensitivity
											SampleRate = int.Parse(setupFile.SampleTime);
											bValidCommsResponse = true;
										}
										catch
										{
											WriteToLog("Sample Rate from ED3 is invalid", CommType.All);
											SampleRate = 0;
										}
									}
									else
									{
										WriteToLog("Upload Setup Data File Received - Setup does not match that sent", CommType.All);
										SampleRate = 0;
									}
								}

								// Setup change finished - re-establish communications
								if(bChangeSetup)
								{
									bChangeSetup = false;
									eState = State.RealTimeOutputOff;
									EstablishCommsSequence = true;
								}
								break;
							}

						case "*07" : // '* MID Document Get Time Request Return'
							{
								// Save the data for checking
								string strDateTime;
								// The device time is the 14 characters after "*07,", in year,
								// month, day, hour, minute, second order, the format ChangeEd2Time
								// sends.
								if(strCmd.Length > 18)
								{
									strDateTime = strCmd.Substring(4, 14);
									try
									{
										WriteToLog(
											"Get Time And Date: Response confirmed, ED3 Time: " + StringUtilities.ConvertDateTimeFromEd2Format(strDateTime).ToString("dd/MM/yyyy HH:mm:ss"), CommType.All);
										bValidCommsResponse = true;
									}
									catch
									{
										WriteToLog("Get Time And Date: Date format from ED3 is invalid: " + 
											strDateTime, CommType.All);
									}                                
								}
								else
								{
									WriteToLog("Get Time And Date: Response from ED3 is invalid: " + strCmd, CommType.All);
								}
								break;
							}
						case "*08" : // '* MID Document Set Time Request Return'
							{
								// Save the data for checking
								string strDateTime;
								if(strCmd.Length > 18)
								{
									strDateTime = strCmd.Substring(4, 14);
									// Accepted only when the echoed time equals the 14-character
									// string stored when the request was sent.
									if(strDateTime==strExpectedResponse)
									{
										bValidCommsResponse = true;
										WriteToLog(
											"Set Time And Date: Response confirmed and validated", CommType.All);
									}
									else
									{
										WriteToLog(
											"Set Time And Date: Response from ED3 not the same as time sent", CommType.All);
									}
								}
								else
								{
									strCommand = "";
									WriteToLog("Set Time And Date: Response string not minimum length", CommType.All);
								}                                
								break;
							}

						case "*10" : //'* MID Document Real Time Output Request Return'
							{
								// The first *10 after a request switches to DataCollecting and
								// locks the real-time-off panel; later *10 messages are records.
								if ( eState != State.DataCollecting )
								{
									eState = State.DataCollecting;
									bValidCommsResponse = true;
									panelRealTimeOff.Enabled = false;
									WriteToLog(
										"Start Real Time Output: Response confirmed", CommType.All);
								}

								// During connection the *10 reply only completes the sequence and
								// is not parsed as data. bEd2Connected is set before the sequence
								// flag is cleared, so the setter shows the connected state. The
								// progress form then closes itself.
								if ( EstablishCommsSequence )
								{
									establishCommsForm.TopLabel.Visible=false;
									// Now try to connect to the ED2                
									establishCommsForm.MiddleLabel = "ED3 Communications Established";
									bEd2Connected = true;
									ConfigureDisplays();
									StartBluetoothMonitor();
									EstablishCommsSequence = false;
									bFirstRecord = true;
									establishCommsForm.AutoCloseWithTimer();
								}
								else
								{
									// The first record after connecting configures the displays
									// once before it is processed.
									if(bFirstRecord)
									{
										bFirstRecord = false;
										ConfigureDisplays();
									}
									// Something else!!!
									ProcessRealTimeOutput(strCmd);
								}
								break;
							}
						case "*11" : //'* MID Document Real Time Output Stop Request Return'
							{
								bValidCommsResponse = true;
								WriteToLog(
									"Stop Real Time Output: Response confirmed", CommType.All);
								panelRealTimeOff.Enabled = true;

								// During a setup change the state becomes SetSetupFile, so the
								// finally block's call into the connect chain writes the new
								// setup.
								if(bChangeSetup)
								{
									eState = State.SetSetupFile;
								}
								break;
							}
						case "*12" : //'* MID Document Disk Logging Request Return'
							{
								bValidCommsResponse = true;
								WriteToLog(
									"Start Disk Logging: Response confirmed", CommType.All);
								break;
							}

						case "#13" : // 'Document Backup data Request'
							{
								bValidCommsResponse = true;
								WriteToLog("#13 Output Backup Data - Not Implemented", CommType.All);
								break;
							}
						default :
							{
								WriteToLog("**********Unknown Command:" + strCmd, CommType.All);
								break;
							}
					}
				}
				else
				{
					WriteToLog("Invalid ChkSum: " + strCmd, CommType.All);
				}
			}
			catch(Exception e)
			{
				WriteToLog("Exception: " + e.Message, CommType.All);
				System.Windows.Forms.MessageBox.Show("Exception: " + e.Message, 
					"Process Command Response Exception", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Process new commands and tidy up
				if ( eState != State.DataCollecting )
				{
					if(EstablishCommsSequence || bChangeSetup)
					{
						GotoNextEstablishCommsState();
					}
					else
					{
						eState = State.Idle;
					}
				}
				panelControls.Enabled = true;
			}
		}
		
		/// <summary>
		/// Maps a numeric detector type to its label: 1 gives "Compensated" and 2 gives "Low
		/// Energy". 0, other numbers and text that does not parse all give "None".
		/// </summary>
		private string GetDetectorTypeString(string strDetrType)
		{
			string strDetectorType="None";
			
			try
			{
				int nDetrType=0;

				// Look up the detector type
				nDetrType = int.Parse(strDetrType);

				switch(nDetrType)
				{
					case 0:
						strDetectorType="None";
						break;
					case 1:
						strDetectorType="Compensated";
						break;
					case 2:
						strDetectorType="Low Energy";
						break;
					default:
						break;
				}
			}
			catch
			{
			}
			return strDetectorType;
		}


		// This function configures the class names and display mode on the Ed3 display form
		private void ConfigureDisplays()
		{
            viewControl1.ConfigureDisplay();
        }
        
		private void menuCommOpen_Click(object sender, System.EventArgs e)
		{
			PortOpen();
		}

		/// <summary>
		/// Open errors are swallowed; bPortOpen then keeps the value it had before, which is false
		/// after PortClose. The message handler is attached only on success, and PortClose detaches
		/// it.
		/// </summary>
		private void PortOpen()
		{
			// Attempt to open the Serial Port with current or default settings
			try
			{
    			eState = State.Idle;
    			bPortOpen = portCtrl1.OpenPort();
            }
            catch
            {}

			// Change the buttons to indicate that the port is now open
			if(bPortOpen)
			{
                portCtrl1.MessageReceived += new PortEventHandler(port_msgReceived);
				miOpenPort.Enabled = false;
				miClosePort.Enabled = true;
				miCommSettings.Enabled = false;
				panelRealTimeOff.Enabled = true;
				panelControls.Enabled = true;
				sbpComms.Text = "Com " + portCtrl1.PortNo + 
					", " + portCtrl1.BaudString + " - Open";
				WriteToLog("Port Open", CommType.All);
			}
			else
			{
				sbpComms.Text = "Com " + portCtrl1.PortNo + ", " + portCtrl1.BaudString + " - Closed";
				WriteToLog("Port failed to open or busy", CommType.All);
				panelRealTimeOff.Enabled = true;
				panelControls.Enabled = false;
			}
		}

		// Extract thee data from a data record message from the ED2
		// Also updates the diagnostic window
		private void ProcessRealTimeOutput( string strMsg )
		{
			// Parses one real-time message and stores it when it is valid and not older than the
			// capture start; invalid records are only logged.
			long nRecordTicks;
			long nStartTicks;
			
			dr = ParseDataRecord(strMsg);
			
			if ( dr.Valid )
			{
				// Write data record to log window
				WriteToLog("Data Rx: SR: " + dr.SampleRate + 
					",Time: " + dr.SampleDateTime.ToString("dd/MM/yyyy HH:mm:ss")+
					",P1 Counts: " + dr.Detector1Counts + ",P2 Counts: " + dr.Detector2Counts, CommType.All);    
				// Time arithmetic done like this because ED3 doesn't keep up with msecs
				nStartTicks = this.dtCaptureStart.Ticks / TimeSpan.TicksPerSecond;
				nRecordTicks = dr.SampleDateTime.Ticks / TimeSpan.TicksPerSecond;
				if(nRecordTicks >= nStartTicks)
				{
					StoreRealTimeData(dr);
				}
				
			}
			else
			{
				// Write the error to the log window
				WriteToLog("Invalid Data Record: " + dr.ErrorMsg, CommType.All);

			}
			
		}
		
        private void menuItem6_Click(object sender, System.EventArgs e)
        {
        	// Closing the form raises Closing, which saves the settings.
        	Close();
        }
		
		private void miEnableComTimeout_Click(object sender, System.EventArgs e)
		{
			// Toggles the menu check and copies it to the port control's timeout switch.
			miEnableComTimeout.Checked = !miEnableComTimeout.Checked;	
			portCtrl1.TimeoutEnable = miEnableComTimeout.Checked;
		}
		
		// Change the sample rate
		private void btnSetSampleRate_Click(object sender, System.EventArgs e)
		{
            // Needs the setup to have been read, shown by a non-zero rate. The cached setup is
            // edited in place and sent whole; SendRequest stores the string as the echo the *06
            // reply must match.
            if(SampleRate != 0)
                {
			        // Just change this so that the its written back with the new setup
					setupFile.SampleTime = ((int)nudNewSampleRate.Value).ToString();
				    SendRequest(State.SetSetupFile, setupFile.WriteSetupFileString());
                }
            else
                {
    			    WriteToLog("Cannot change Sample Rate until the ED3 Setup file has been retrieved", CommType.All);
                }
		}
		
		// Start a change of the ED3 setup
		private void ChangeEd2Setup()
		{
			// Begins a setup change by stopping output; the *11 reply then leads to the setup
			// write and a reconnect.
			bChangeSetup = true;
			RealTimeOutput = false;
		}

		// Send the modified setup to the ED3
		private void SendEd2Setup()
		{
			// The watchdog is stopped so the pause in records does not cause a disconnect. The
			// longer 5000 ms timeout covers the setup write and is put back to 2500 ms on
			// reconnect.
			timerBluetoothMonitor.Stop();
			portCtrl1.Timeout = 5000;
			SendRequest(State.SetSetupFile, setupFileModified.WriteSetupFileString());
		}

		private void btnSetTime_Click(object sender, System.EventArgs e)
		{
			// Date parts come from the date picker and time parts from the time picker, to whole
			// seconds.
			System.DateTime dtTemp;
			System.DateTime tempHack;
			tempHack = dtpDate.Value;
			dtTemp = new System.DateTime(tempHack.Year, dtpDate.Value.Month, dtpDate.Value.Day, 
				dtpTime.Value.Hour, dtpTime.Value.Minute, dtpTime.Value.Second);
			ChangeEd2Time(dtTemp);
		}

		private void ChangeEd2Time(System.DateTime dtTemp)
		{
			WriteToLog("Time Set to : " + dtTemp.ToString("dd/MM/yyyy HH:mm:ss"), CommType.All);
			// The same 14-character string is sent and stored for checking the *08 echo.
			SendRequest(State.ChangeTimeRequest, dtTemp.ToString("yyyyMMddHHmmss"));
		}

		/// <summary>
		/// Sets eState before writing, so the reply or timeout is matched to this request. Device
		/// controls stay disabled until the reply, error or timeout handler re-enables them.
		/// Requests are written as "#NN:" or, with data, "#NN,data:", and the data is kept as the
		/// expected echo. An unsupported state is logged and leaves the state Idle.
		/// </summary>
		private void SendRequest(State eNewState, string strMsgData)
		{
			try
			{
				eState = eNewState;
				strExpectedResponse = "";
				panelControls.Enabled = false;
				switch( eNewState)
				{
					case State.ChangeTimeRequest :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#08," + strMsgData + ":");
							break;
						}
					case State.GetTimeRequest :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#07:");
							break;
						}
					case State.DiskLoggingOffRequest :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#01:");
							break;
						}
					case State.DiskLoggingOnRequest :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#12:");  // Change added 23/04/07 to V1.1 protocol (#10 does not start real time output any more)
							break;
						}
					case State.RealTimeOutputOn :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#10:");

							break;
						}
					case State.RealTimeOutputOff :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#11:");
							break;
						}
					case State.GetCalFile :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#03:");
							break;
						}
					case State.GetSetupFile :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#04:");
							break;
						}
					case State.SetCalFile :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#05," + strMsgData + ":");
							break;
						}
					case State.SetSetupFile :
						{
							strExpectedResponse = strMsgData;
							SendCommand("#06," + strMsgData + ":");
							break;
						}
					default :
						{
							eState = State.Idle;
							throw new ApplicationException("Request Command not implemented or unknown: " +
								eNewState.ToString());
						}
				}                
			}
			catch(Exception e)
			{
				WriteToLog("Send Command Exception: " + e.Message, CommType.All);
			}            
		}
		
		/// <summary>
		/// Called when the form closes itself. Free any resources and save
		/// the settings the user last used
		/// </summary>
		private void FormRealDataController_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Free resources
			SaveSettings();
		}

		// Saves the appSettings
		private void SaveSettings()
		{
			// The port control's current number and baud string are saved; the save directory is
			// always stored empty.
			realTimeDataControllerSettings.AppSettings.ComPort = portCtrl1.PortNo;
			realTimeDataControllerSettings.AppSettings.BaudString = portCtrl1.BaudString;
			realTimeDataControllerSettings.AppSettings.SaveDirectory = "";
			realTimeDataControllerSettings.SaveSettings();
		}

		// Process an error or timeout response from the serial port
		private void ProcessErrorResponse(bool bTimeoutOccurred, string strErrorMsg)
		{
			// Handles a failed or missing reply for the request named in eState. Show-only
			// checkbox setters put back the state shown before disk logging or output requests.
			// During the connect sequence the chain is advanced with an invalid response, which
			// retries probes or ends the sequence; otherwise the state goes to Idle. The default
			// branch also covers DataCollecting, so a timeout while records stream returns to
			// Idle.
			bValidCommsResponse = false;
			if(bTimeoutOccurred)
			{
				switch( eState)
				{
					case State.ChangeTimeRequest:
					{
						WriteToLogInvoker(
							"Timeout:  No response to Change Time Request", CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.GetTimeRequest:
					{
						WriteToLogInvoker(
							"Timeout:  No response to Get Time Request", CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.DiskLoggingOffRequest:
					{
						SetDiskLoggingState = true;
						WriteToLogInvoker(
							"Timeout:  No response to Stop Disk Logging Off", CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.DiskLoggingOnRequest:
					{
						SetDiskLoggingState = false;
						WriteToLogInvoker(
							"Timeout:  No response to Start Disk LoggingRequest", CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.RealTimeOutputOn:
					{
						SetRealTimeOutputState = false;
						WriteToLogInvoker(
							"Timeout:  No response to Start Real Time Output Request", CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.RealTimeOutputOff:
					{
						SetRealTimeOutputState = true;
						WriteToLogInvoker(
							"Timeout:  No response to Stop Real Time Output Request", CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.GetCalFile:
					{
						WriteToLogInvoker(
							"Timeout:  No response to Get Cal File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.GetSetupFile:
					{
						WriteToLogInvoker(
							"Timeout:  No response to Get Setup File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.SetCalFile:
					{
						WriteToLogInvoker(
							"Timeout:  No response to Set Cal File Request: " + strErrorMsg, CommType.All);
						// A timed-out calibration write also ends any setup change in flight.
						bChangeSetup = false;
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.SetSetupFile:
					{
						WriteToLogInvoker(
							"Timeout:  No response to Set Setup File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}

					default :
						{
							WriteToLogInvoker(
								"Timeout: Request state not implemented or unknown: " + eState.ToString() +
								": " + strErrorMsg, CommType.All);
							eState = State.Idle;
							break;
						}

				}
			}
			else
			{
				// Processes Ring and Error Messges
				switch( eState)
				{
					case State.ChangeTimeRequest:
					{
						WriteToLogInvoker(
							"Error:  Change Time Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.GetTimeRequest:
					{
						WriteToLogInvoker(
							"Error:  Get Time Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.DiskLoggingOffRequest:
					{
						SetDiskLoggingState = true;
						WriteToLogInvoker(
							"Error:  Stop Disk Logging Off: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.DiskLoggingOnRequest:
					{
						SetDiskLoggingState = false;
						WriteToLogInvoker(
							"Error:  Start Disk LoggingRequest: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.RealTimeOutputOn:
					{
						SetRealTimeOutputState = false;
						WriteToLogInvoker(
							"Error:  Start Real Time Output Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.RealTimeOutputOff:
					{
						SetRealTimeOutputState = true;
						WriteToLogInvoker(
							"Error:  Stop Real Time Output Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.GetCalFile:
					{
						WriteToLogInvoker(
							"Error:  Get Cal File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.GetSetupFile:
					{
						WriteToLogInvoker(
							"Error:  Get Setup File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.SetCalFile:
					{
						WriteToLogInvoker(
							"Error:  Set Cal File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					case State.SetSetupFile:
					{
						WriteToLogInvoker(
							"Error:  Set Setup File Request: " + strErrorMsg, CommType.All);
						if(EstablishCommsSequence)
						{
							GotoNextEstablishCommsState();
						}
						else
						{
							eState = State.Idle;
						}
						break;
					}
					default :
					{
						WriteToLogInvoker(
							"Error: Request state not implemented or unknown: " + eState.ToString() + ": " + strErrorMsg, CommType.All);
						eState = State.Idle;
						break;
					}
				}
								
			}
			
			// Process new commands and allow user to hit buttons
			panelControls.Enabled = true;
			panelRealTimeOff.Enabled = true;
		}
		
		private void btnGetEd2Time_Click(object sender, System.EventArgs e)
		{
			// Get the ED2 time
			SendRequest(State.GetTimeRequest, "");
		}		

		// Decode a real time data record message from the ED3
		private DataRecord ParseDataRecord(string strUnFormatted)
		{
			// Returns a record with Valid set only when prefix, length and payload checksum all
			// agree. After "*10," come a three-digit payload length, a four-character checksum,
			// the payload, then five more characters. A payload of 48 therefore needs 60
			// characters. Payload offsets are fixed: rate at 7, timestamp at 11, status at 25,
			// detector 1 at 41, detector 2 at 48. Parse errors throw to ProcessCommand.
			DataRecord dataRecord = new DataRecord();
			if(strUnFormatted.Length > 11)
			{
				// Data received - restart the connection monitor
				timerBluetoothMonitor.Stop();
				if(bEd2Connected && RealTimeOutput)
				{
					timerBluetoothMonitor.Start();
				}

				if(strUnFormatted.StartsWith("*10,"))
				{
					strUnFormatted = strUnFormatted.Remove(0, 4);
					int nDataLength = int.Parse(strUnFormatted.Substring(0, 3));
					string strChkSum = strUnFormatted.Substring(3, 4);
					if(nDataLength + 7 + 5 == strUnFormatted.Length)
					{
						if(strChkSum == StringUtilities.CalcCheckSumString(strUnFormatted.Substring(7, nDataLength)))
						{
							dataRecord.ErrorMsg = "";
							dataRecord.Detector2Counts = int.Parse(strUnFormatted.Substring(48, 7));
							dataRecord.Detector1Counts = int.Parse(strUnFormatted.Substring(41, 7));
							dataRecord.Status.DecodeDataStatusMsg(strUnFormatted.Substring(25, 16));
							dataRecord.SampleDateTime = StringUtilities.ConvertDateTimeFromEd2Format(strUnFormatted.Substring(11, 14));
							dataRecord.SampleRate = int.Parse(strUnFormatted.Substring(7, 4));
							dataRecord.Valid = true;
							dataRecord.ErrorMsg = "DataRecord ChkSum OK";
						}
						else
						{
							dataRecord.Valid = false;
							dataRecord.ErrorMsg = "DataRecord ChkSum Failed";
						}
					}
					else
					{
						dataRecord.Valid = false;
						dataRecord.ErrorMsg = "DataRecord Length Mismatch";
					}
				}
				else
				{
					dataRecord.Valid = false;
					dataRecord.ErrorMsg = "DataRecord Format Error(*10)";
				}
			}
			return dataRecord;
		}

		private void btnGetCal_Click(object sender, System.EventArgs e)
        {
            GetCalFile();
        }

        /// <summary>
        /// Clears the serial label before asking for the calibration file, so a failed read does
        /// not leave the old number shown.
        /// </summary>
        private void GetCalFile()
        {
            // Clear the data
            lblEd2No.Text = "---";
            SendRequest(State.GetCalFile, "");
        }

		private void btnSetup_Click(object sender, System.EventArgs e)
		{
            GetSetupFile();
        }

        /// <summary>
        /// The rate is cleared first, so it reads as unknown until a valid *04 reply arrives.
        /// </summary>
        private void GetSetupFile()
        {
            // Clear the data
            SampleRate = 0;
            SendRequest(State.GetSetupFile, "");
        }
		
		private void btnRtoOn_Click(object sender, System.EventArgs e)
		{
			// Starts the watchdog straight away; ParseDataRecord restarts it only once
			// bEd2Connected is true.
			RealTimeOutput = true;
			StartBluetoothMonitor();
		}
		private void btnRtoOff_Click(object sender, System.EventArgs e)
		{
			RealTimeOutput = false;
		}
		private void btnDiskLogOn_Click(object sender, System.EventArgs e)
		{
			DiskLogging = true;
		}
		private void btnDiskLogOff_Click(object sender, System.EventArgs e)
		{
			DiskLogging = false;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{

			int nVal;
            //  Get the current value and increment by one
			nVal = int.Parse(calFile.SerialNo);
			nVal++;

            calFile.SerialNo = nVal.ToString();
            SendRequest(State.SetCalFile, calFile.WriteCalFileString());
		}
		private void btnDatabaseLoggingOn_Click(object sender, System.EventArgs e)
		{
			DatabaseLogging = true;
        }

        private void btnDatabaseLoggingOff_Click(object sender, System.EventArgs e)
        {
            DatabaseLogging = false;
            lblDatabaseName.Text = "---";
        }

		// Identify the correct communications port and start communications with the ED2
        private void btnEstablishComms_Click(object sender, System.EventArgs e)
        {
			// open immediately this button is pressed
			DialogResult dResult = DialogResult.OK;

			// Attempt to detect and connect to the ED2 using the bluetooth dongle
			try
			{
                // In auto mode, the port found by dongle discovery replaces the current one and is
                // saved. Discovery errors are swallowed, so connecting goes on with the existing
                // port, and a result of 0 leaves it unchanged.
                if (miAutoComms.Checked && !bEd2Connected)
				{
					int nPortNo = 0;
					KC4132_Dongle dongleObj = new KC4132_Dongle();

					//Find the Ed3 Dongle and return the port No of the BT port
					nPortNo = dongleObj.FindEd3Dongle();

					if( nPortNo != 0 ) 
					{
						portCtrl1.PortNo = (short)nPortNo;
						sbpComms.Text = "Com " + portCtrl1.PortNo + 
							", " + portCtrl1.BaudString +
							" - Closed";
						SaveSettings();
					}

				}
			}
			catch
			{
			}

            // If comms already established allow the user to disconect
            try
            {
                // While connected, the same button disconnects.
                if (!bEd2Connected)
                {
                    // Pop up dialog to ensure that the ED2 is turned on
                    dResult = System.Windows.Forms.MessageBox.Show(
                        "Please ensure that the ED3 is turned on and has bluetooth enabled before continuing",
                        "ED3 Connect", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

                    if (dResult == DialogResult.OK)
                    {
                        sbpLeft.Text = "Establishing Communications....";
                        viewControl1.ClearData();
						tbSerialNo.Text="Unknown";
						modifySetupControl.Enabled = false;
                        // Open the serial port if necessary
                        establishCommsForm.MiddleLabel =
                            "Opening Port COM" + portCtrl1.PortNo.ToString() + "...";

						// An open port is closed and reopened so each attempt starts with a fresh
						// port and handler.
						if (!bPortOpen)
						{
							PortOpen();
						}
						else
						{
							PortClose();
							PortOpen();
						}

						// Look for the ED2
						portCtrl1.TimeoutEnable = true;
						EstablishCommsSequence = true;
						// The sequence starts in the probe state; GotoNextEstablishCommsState
						// sends the first stop-output request.
						if (bPortOpen)
						{
							eState = State.RealTimeOutputOff;
							GotoNextEstablishCommsState();
						}
						else
						{
							sbpLeft.Text = "ED3 Communications Failed";
							throw new ApplicationException("Failed to open port, either busy or not present");
						}
					}
				}
				else
				{
					// Terminate realtime output
					DisconnectEd3();
				}
			}
			catch(Exception except)
			{
				// On failure the port is closed and the state reset. ProcessErrorResponse then
				// runs with Idle, taking its default branch, which logs and re-enables the panels.
				PortClose();
				eState = State.Idle;
				EstablishCommsSequence = false;				
				WriteToLog("Establish ED3 Comms Exception: " + except.Message, CommType.All);
				ProcessErrorResponse(false,"Establish ED3 Comms Exception: " + except.Message);
			}
		}

		// Trap the close button on the Establish comms form so that the sequence stops
		private void establishCommsForm_VisibleChanged(object sender, EventArgs e)
		{
			// Any hide of the progress form, by its button or its auto-close, ends the sequence.
			// The port is closed only if the connection did not complete, so a successful connect
			// survives the auto-close.
			if(!establishCommsForm.Visible)
			{
				EstablishCommsSequence = false;
				if(bEd2Connected == false)
				{
					PortClose();
				}
			}
		}

		// Disconnect from the ED3
		private void DisconnectEd3()
		{

			// Stops the watchdog and turns off port timeouts before sending the stop-output
			// request. The port is then closed at once, without waiting for the reply, and all
			// connected-state UI is reset.
			try
			{
				eState = State.Idle;
				timerBluetoothMonitor.Stop();
				portCtrl1.TimeoutEnable = false;
				SendRequest(State.RealTimeOutputOff, "");
				PortClose();
				bEd2Connected = false;
				tbSerialNo.Text="Unknown";
				modifySetupControl.Enabled = false;
				btnSetNewSampleRate.Enabled = false;
				EstablishCommsSequence = false;
			}
			catch(Exception e)
			{
				WriteToLog("Establish ED3 Comms Exception: " + e.Message, CommType.All);
				ProcessErrorResponse(false,"Establish ED3 Comms Exception: " + e.Message);
			}
		}

		// Property to get/set the state of the ED2 database logging state
		private bool DatabaseLogging
		{
			get
			{
				return cbDatabaseLoggingOn.Checked;
			}
			// Turning on records the start time used to filter records and opens a trial. The
			// checkbox ends up true only if the trial was created. An exception, such as a "0000"
			// serial number, shows a message and leaves the checkbox unchanged, which
			// btnStartCapture_Click reads back. Turning off records the stop time, closes the
			// trial and hides the view.
			set
			{
			    try
			    {
					bool bOK = value;
					if(bOK == true)
					{
						WriteToLog("Starting Database Logging", CommType.All);
						dtCaptureStart = DateTime.Now;
						tbCaptureStart.Text = dtCaptureStart.ToLongTimeString();
						tbCaptureStop.Text = "";
						if(StartNewTrialDatabase(dtCaptureStart))
						{
							WriteToLog("Database Created, Logging Started", CommType.All);
							viewControl1.EnableView = true;
						}
						else
						{
							WriteToLog("Database Creation Failed, Logging NOT Started", CommType.All);
							bOK = false;
						}
					}
					else
					{
						WriteToLog("Database Logging Stopped", CommType.All);
						DateTime dtStopCapture = DateTime.Now;
						tbCaptureStop.Text = dtStopCapture.ToLongTimeString();
						// Update the trial page and close the database
						StopNewTrialDatabase(dtStopCapture);
						viewControl1.EnableView = false;
					}					

					// Check for invalid operation
					cbDatabaseLoggingOn.Checked = bOK;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message, "Database Logging");
				}
			}
		}

		private void btnStartCapture_Click(object sender, System.EventArgs e)
		{
			try
			{
                if (!bEd2Connected)
                {
                    MessageBox.Show("Please connect with the ED3 before starting a capture", "ED3 Connectivity");
                }
                else
                {
                    // Preview is switched off so records reach the screen only through the logging
                    // path during a capture.
                    cbPreviewData.Enabled = false;
                    cbPreviewData.Checked = false;
                    DatabaseLogging = true;
                    // The getter reads the checkbox, which is true only when a trial was created.
                    if (!DatabaseLogging)
                    {
                        // No trial database to store into, so the capture does not start.
                        cbPreviewData.Enabled = true;
                        return;
                    }
                    // While recording, the connect and setup controls are locked so the link
                    // cannot be changed under the capture.
                    btnStartCapture.Enabled = false;
                    btnEstablishComms.Enabled = false;
                    btnSetNewSampleRate.Enabled = false;
                    miEstablishComms.Enabled = false;
                    btnStopCapture.Enabled = true;
                    miCaptureStart.Enabled = false;
                    miCaptureStop.Enabled = true;
                    sbpRecordingStatus.Text = "Recording On";
                    sbpRecordIcon.Icon = txRxLedIcon.RecordingOn();

                    // Tell ED3 manager that we have started a new trial (if its running)
                    SendEd3ManagerMessage();
                }
			}
			catch(Exception except)
			{
				DatabaseLogging = false;
				MessageBox.Show(except.Message, "Start Capture");
			}
		}

		private void btnStopCapture_Click(object sender, System.EventArgs e)
		{
			try
			{
                // Puts back the controls locked by Start Capture; unchecking preview also hides
                // the view through its change handler.
                btnStartCapture.Enabled = true;
				btnStopCapture.Enabled = false;
                cbPreviewData.Checked = false;
                cbPreviewData.Enabled = true;
				miCaptureStart.Enabled = true;
				miCaptureStop.Enabled = false;
				btnEstablishComms.Enabled = true;
                btnSetNewSampleRate.Enabled = true;
				miEstablishComms.Enabled = true;
                tbCaptureStop.Text = DateTime.Now.ToLongTimeString();
				// Closes the trial with the current time as its end.
				DatabaseLogging = false;
				lblDatabaseName.Text = "---";
				sbpRecordingStatus.Text = "Recording Off";
				sbpRecordIcon.Icon = txRxLedIcon.RecordingOff();
			}
			catch(Exception except)
			{
				MessageBox.Show(except.Message, "Stop Capture");
			}
		}

		private void FormRealDataController_Resize(object sender, System.EventArgs e)
		{
		}

        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            AboutFunc();
        }

        private void AboutFunc()
        {
            // The help form can switch diagnostics; on return, the diagnostics menu and tab are
            // made to match its state.
            HelpForm myHelpForm = new HelpForm(System.Threading.Thread.GetDomain().BaseDirectory,
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe",
                RealTimeDataBaseConnection.GetRealTimeDatabaseDirectory());
            myHelpForm.DiagnosticState = bEnableDiagnostics;
            myHelpForm.ShowDialog();
            bEnableDiagnostics = myHelpForm.DiagnosticState;
            menuDiags.Visible = bEnableDiagnostics;
            if(bEnableDiagnostics)
            {
                if(!tabControl1.Controls.Contains(this.tabPageDiagnostics))
                {
                    tabControl1.Controls.Add(tabPageDiagnostics);
                }
            }
            else
            {
                if(tabControl1.Controls.Contains(this.tabPageDiagnostics))
                {
                    tabControl1.Controls.Remove(tabPageDiagnostics);
                }
            }
            myHelpForm.Dispose();
        }

		private void menuFile_Popup(object sender, System.EventArgs e)
		{
			// The manual open and close items are shown only while diagnostics are on.
			miOpenPort.Visible = bEnableDiagnostics;
			miClosePort.Visible = bEnableDiagnostics;
			miOpenCloseSeparator.Visible = bEnableDiagnostics;
		}

		private void btnSetNewSampleRate_Click(object sender, System.EventArgs e)
		{
			// Asks first, with No as the default button. Nothing is sent unless the control's data
			// checks out; the copy taken here is what SendEd2Setup writes.
			if(MessageBox.Show("Changing the setup configuration will cause the ED3 to be re-started\r\n\r\nDo you want to continue", "Change ED3 setup", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				if(modifySetupControl.VerifyAndGetData())
				{
					 setupFileModified = modifySetupControl.GetSetupFile();
					 ChangeEd2Setup();
				}

			}	
	
		}

		// Starts the watchdog with a period from the current sample rate: 2500 ms per unit of
		// sample rate, so 4 gives 10000 ms. A rate of 0 means the setup was not read, and the
		// period falls back to 10000 ms.
		private void StartBluetoothMonitor()
		{
			timerBluetoothMonitor.Interval = (nSampleRate != 0) ? nSampleRate * 2500 : 10000;
			// The Forms timer ticks on the UI thread; the value is in milliseconds.
			timerBluetoothMonitor.Start();
		}

		private void timerBluetoothMonitor_Tick(object sender, EventArgs e)
		{
			// Stopped before the modal message box, which pumps messages and would otherwise let
			// the timer tick again while it is open.
			timerBluetoothMonitor.Stop();
			MessageBox.Show(this, "No data received from the ED3 for more than 2 sample periods\r\n\r\nCommunications with ED3 Stopped",
				"Communications Error");

			bEd2Connected = false;
			EstablishCommsSequence = false;
			DisconnectEd3();
			
		}

		private void cbPreviewData_CheckStateChanged(object sender, EventArgs e)
		{
			// The view's enabled state follows the preview checkbox.
			if(cbPreviewData.Checked)
			{
				viewControl1.EnableView = true;
			}
			else
			{
				viewControl1.EnableView = false;
			}
		}

		private void panel1_Paint(object sender, PaintEventArgs e)
		{
		
		}

		private void panelMainControls_Paint(object sender, PaintEventArgs e)
		{
		
		}

		private void menuComms_Popup(object sender, System.EventArgs e)
		{
			// While connected, no communications setting can change. Otherwise pairing is offered
			// only in auto mode, and manual settings only in manual mode with the port closed.
			if(!bEd2Connected)
			{
				miManualComms.Enabled = true;
				miAutoComms.Enabled = true;
				miPairEd3.Enabled = miAutoComms.Checked;
				if(miManualComms.Checked)
				{
					if(bPortOpen)
					{
						miCommSettings.Enabled = false;
					}
					else
					{
						miCommSettings.Enabled = true;
					}
				}
				else
				{
					miCommSettings.Enabled = false;
				}
			}
			else
			{
				miManualComms.Enabled = false;
				miAutoComms.Enabled = false;
				miCommSettings.Enabled = false;
				miPairEd3.Enabled = false;
			}
			// The timeout toggle and its separator are shown only while diagnostics are on.
			miEnableComTimeout.Visible = bEnableDiagnostics;
			miComTimeOutSeparator.Visible =  bEnableDiagnostics;
		}

		private void miManualComms_Click(object sender, System.EventArgs e)
		{
			// Both mode items share this handler; the sender decides which is checked, so exactly
			// one is checked after a click.
			if(sender == miManualComms)
			{
				miAutoComms.Checked = false;
				miManualComms.Checked = true;
			}
			else
			{
				miAutoComms.Checked = true;
				miManualComms.Checked = false;
			}
		}

		private void miPairEd3_Click(object sender, System.EventArgs e)
		{
			FormPairConnection formPairConnection = new FormPairConnection();
			// A paired port is used and saved only when the dialog returns OK with a non-zero
			// port.
			if(formPairConnection.ShowDialog() == DialogResult.OK)
			{
				int nPort = formPairConnection.BluetoothComPort();
				if(nPort != 0)
				{
					portCtrl1.PortNo = (short)nPort;
					sbpComms.Text = "Com " + portCtrl1.PortNo + 
						", " + portCtrl1.BaudString +
						" - Closed";
					SaveSettings();
				}

			}
		}

		private void miDongleDiagnostics_Click(object sender, System.EventArgs e)
		{
			// Opens the USB test window modelessly, so the main window stays usable.
			FormTestSilLabsUsb formTestSilLabsUsb = new FormTestSilLabsUsb();
			formTestSilLabsUsb.Show();
		}

		private void miAutoConnectDiagnostics_Click(object sender, System.EventArgs e)
		{
			// Opens the auto-connect test window modelessly.
			FormAutoConnect formConnect = new FormAutoConnect();
			formConnect.Show();
		}

		private void FormRealDataController_Load(object sender, System.EventArgs e)
		{
		
		}
    }
}
