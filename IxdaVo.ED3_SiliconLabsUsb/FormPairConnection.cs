/*
 * Runs a serial conversation with a USB dongle to discover Bluetooth ED3 devices, let the user
 * pick one, set the dongle to auto-connect to it and confirm the link. The dongle's COM port is
 * found through the SilLabsUsbChipWrap calls and the registry. Incoming text is split into lines
 * ending in a carriage return, and each line goes to ProcessCmd on the UI thread. ProcessCmd and
 * timertimeout_Tick update the shared pair eState and eLastMessageSent, and GoToNextState then
 * sends the command that pair names, so each reply picks the next command. After the port opens, a
 * one-second discard timer must tick three times before the first command goes out, each command
 * has a two-second reply timeout, and a two-second sequence timer limits the connection and
 * discovery waits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Text;
using Microsoft.Win32;


namespace IxdaVo.ED3_SiliconLabsUsb
{
    public partial class FormPairConnection : Form
    {
        /// <summary>
        /// Holds the command last sent, or the one chosen to go out next. ProcessCmd decodes a
        /// reply against it, and GoToNextState sends the command it names. GoToNextState sends
        /// nothing while MonitorForConnectionSuccess or MonitorForDiscoverySuccess is recorded;
        /// those values only mark a wait for unsolicited lines from the dongle.
        /// </summary>
        SiLabsMessageType eLastMessageSent;
        /// <summary>
        /// Phase of the run. SequenceEstablishPairing covers command mode through discovery and the
        /// auto-connect setting, SequenceEstablishConnection covers the presence probe after that,
        /// and Off makes GoToNextState return without sending. The Timeout values exist only
        /// between timertimeout_Tick and the start of GoToNextState, which maps them back to their
        /// running states.
        /// </summary>
        RunState eState;
        /// <summary>
        /// Dongles found by GetDeviceData. Each FindEd3Dongle call replaces the list.
        /// </summary>
        List<SilLabsUsbInfo> Ed3Interfaces = new List<SilLabsUsbInfo>();
        /// <summary>
        /// Bluetooth devices reported during discovery. A "-&gt; Found" line clears the list and
        /// the "-&gt; Device" lines that follow fill it. FormDevices shows it when discovery ends.
        /// </summary>
        List<Ed3DeviceInfo> Ed3BluetoothDevices = new List<Ed3DeviceInfo>();
        /// <summary>
        /// Signature used to marshal string-taking UI updates onto the UI thread through Invoke.
        /// </summary>
        private delegate void UpdateUiDelegate(string strMsg);
        /// <summary>
        /// Holds received text that has not yet reached a carriage return, so a line split across
        /// two DataReceived events is rebuilt before it is processed.
        /// </summary>
        string strCmdBuf;
        /// <summary>
        /// When false, the next complete line is decoded as the reply to eLastMessageSent.
        /// CreateAndSendMessage clears it on each send and ProcessCmd sets it again after that one
        /// line, so later lines go to the monitor branches.
        /// </summary>
        bool bDiscardData = true;
        /// <summary>
        /// Send counter shared by the presence probe and the reset command. It is set to 0 when the
        /// discard wait ends and whenever one of those replies moves the run on.
        /// </summary>
        int nEstablishCommandCount;
        /// <summary>
        /// Counts timerSequence ticks (2000 ms each) while a Monitor value is recorded. 15 ticks
        /// end connection monitoring, about 30 seconds, and 25 ticks end discovery monitoring,
        /// about 50 seconds.
        /// </summary>
        int nAtZvMonitorForSuccessCount;
        /// <summary>
        /// Counts "-&gt; ConnectFail" lines while waiting for the connection after a reset. The
        /// tenth such line ends the run.
        /// </summary>
        int nAtZvMonitorForFailCount;
        /// <summary>
        /// Device count parsed from the "-&gt; Found" line.
        /// </summary>
        int nNumOfDiscoveredDevices;
        /// <summary>
        /// Counts "-&gt; Device" lines handled since the last "-&gt; Found" line.
        /// </summary>
        int nDevicesDecoded;
        /// <summary>
        /// Ticks of timerDiscardData since the port opened. The third tick starts the sequence.
        /// </summary>
        int nDiscardTimerCount;
        /// <summary>
        /// COM port number of the chosen dongle. 0 means none was found or chosen, which both
        /// EstablishEd3Pairing and btnPairEd3_Click test.
        /// </summary>
        int nComPort;
        /// <summary>
        /// Address picked in FormDevices. CreateAndSendMessage puts it into the auto-connect
        /// command.
        /// </summary>
        string strEd3Address="";

        /// <summary>
        /// Builds the controls, then starts with an empty line buffer, nothing recorded as sent and
        /// the run Off.
        /// </summary>
        public FormPairConnection()
        {
            InitializeComponent();
            strCmdBuf = "";
            eLastMessageSent = SiLabsMessageType.None;
            eState = RunState.Off;
        }


        /// <summary>
        /// Sets the status label from any thread. Invoke is synchronous, so a caller on the serial
        /// thread waits until the UI thread has shown the message.
        /// </summary>
        private void WriteToStatusMsg(string strMessage)
        {
            if (this.InvokeRequired)
            {
                UpdateUiDelegate UpdateUi = new UpdateUiDelegate(DisplayStatusMessage);
                this.Invoke(UpdateUi, new object[] { strMessage });
            }
            else
            {
                DisplayStatusMessage(strMessage);
            }
        }

        /// <summary>
        /// Touches the label directly, so it must run on the UI thread; WriteToStatusMsg gets it
        /// there.
        /// </summary>
        private void DisplayStatusMessage(string strMessage)
        {
            lblMsg.Text = strMessage;
        }

       
        /// <summary>
        /// Picks the dongle's COM port and leaves it in nComPort. Any open port is closed first.
        /// nComPort stays 0 when no dongle is found or when the user cancels the choice among
        /// several, and callers read 0 as a signal to stop.
        /// </summary>
        private void FindEd3Dongle()
        {
            if (serialPort1.IsOpen == true)
            {
                serialPort1.Close();
            }
            // Reset before the search so that a search that finds nothing reports 0, not the port
            // from an earlier run.
            nComPort = 0;
            lblMsg.Text = "";

            WriteToLog("Searching for ED3 KC Dongle Interface...");
            WriteToStatusMsg("Searching for ED3 KC Dongle Interface...");
            // Each call enumerates again; the previous list is dropped.
            Ed3Interfaces = GetDeviceData();
            
            if (Ed3Interfaces.Count == 0)
            {
                nComPort = 0;
                WriteToLog("No ED3 Dongle Found");
                WriteToStatusMsg("No ED3 Dongle Found");
                return;
            }

            if (Ed3Interfaces.Count == 1)
            {
                WriteToLog("Single ED3 Dongle Found");
                WriteToStatusMsg("Single ED3 Dongle Found");
            }
            else
            {
                WriteToLog("Multiple ED3 Dongles Found");
                WriteToStatusMsg("Multiple ED3 Dongles Found");
               
            }
        
            string strLog;
            foreach (SilLabsUsbInfo usbInfo in Ed3Interfaces)
            {
                // Each dongle's product path, serial, VID_PID and port go to the verbose log, so
                // the port used can be matched to a device.
                strLog = ""; strLog += "\r\nProduct: " + usbInfo.ProductString + "\r\nSerial No: " + usbInfo.SerialNoString 
                    + "\r\nVID_PID: " + usbInfo.Vid_Pid + "\r\nCOM Port: " + usbInfo.PortNum.ToString() + "\r\n";
                WriteToLog(strLog);
            }
            // With several dongles the user picks one in FormConnections. A result other than OK
            // leaves nComPort at 0, and the run does not start.
            if (Ed3Interfaces.Count > 1)
            {
                FormConnections frmConnections = new FormConnections();
                frmConnections.InterfaceList = Ed3Interfaces;
                if (frmConnections.ShowDialog() == DialogResult.OK)
                {
                    WriteToStatusMsg("Using bluetooth COM Port: " + frmConnections.ComPort().ToString());
                    nComPort = frmConnections.ComPort();
                }
                frmConnections.Dispose();
            }
            else
            {
                // A single dongle is used without asking.
                WriteToStatusMsg("Using bluetooth COM Port: " + Ed3Interfaces[0].PortNum.ToString());
                nComPort = Ed3Interfaces[0].PortNum;
            }
        }

        /// <summary>
        /// Enumerates CP210x devices and returns those whose USB product string starts with "ED3"
        /// and whose COM port can be read from the registry. A failed device count gives an empty
        /// list. A device that fails to open or to look up is skipped. An exception outside the
        /// per-device block ends the enumeration and returns the devices gathered so far.
        /// </summary>
        private List<SilLabsUsbInfo> GetDeviceData()
        {
            int status = SilLabsUsbChipWrap.CP210x_DEVICE_NOT_FOUND;
            IntPtr pDevice = IntPtr.Zero;
            UInt32 numDevices = 0;
            List<SilLabsUsbInfo> Devices = new List<SilLabsUsbInfo>();
            Byte returnLength = 0;
            // Buffers sized by the wrapper's limits: buf receives the full device path and
            // deviceString the product string read from the open device.
            StringBuilder buf = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_DEVICE_STRLEN);
            StringBuilder deviceString = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_SERIAL_STRLEN);

            try
            {
                // Get the number of attached devices
                status = SilLabsUsbChipWrap.getNumDevices(ref numDevices);
                if ((status == SilLabsUsbChipWrap.CP210x_SUCCESS) && (numDevices > 0))
                {
                    // Device indices run from 0 to numDevices-1; with 2 devices the loop asks for
                    // indices 0 and 1.
                    for (int i = 0; i < numDevices; i++)
                    {
                        SilLabsUsbInfo devInfo = new SilLabsUsbInfo();
                        // Get device info
                        status = SilLabsUsbChipWrap.getProductString((UInt32)i, buf, SilLabsUsbChipWrap.CP210x_RETURN_FULL_PATH);
                        if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                        {
                            WriteToLog("Product Id: " + buf.ToString());
                            char[] delimiterChars = { '#' };
                            // The path is split on '#'. The second field is stored as VID_PID and
                            // the third as the serial, and both build the registry path. A path
                            // with fewer than three fields throws here, outside the inner try, so
                            // the outer catch ends the enumeration.
                            string[] words = buf.ToString().Split(delimiterChars);
                            
                            devInfo.SerialNoString = words[2];
                            devInfo.Vid_Pid = words[1];
                            try
                            {
                                //  open the device first
                                status = SilLabsUsbChipWrap.open((UInt32)i, ref pDevice);
                                if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                                {
                                    status = SilLabsUsbChipWrap.getDeviceProductString(pDevice, deviceString, ref returnLength, true);
                                    // Only devices whose product string begins with "ED3" are
                                    // kept. Every other device is opened, checked and closed.
                                    if ((status == SilLabsUsbChipWrap.CP210x_SUCCESS) && deviceString.ToString().StartsWith("ED3"))
                                    {
                                        int nPort = -1;
                                        
                                    
                                        // GetEd3DongleComPort returns -1 when PortName is not a
                                        // number. A missing registry key throws instead, and the
                                        // inner catch turns that into skipping this device.
                                        nPort = GetEd3DongleComPort(devInfo.Vid_Pid, devInfo.SerialNoString);
                                        if (nPort != -1)
                                        {
                                            // ProductString keeps the full device path from buf,
                                            // not the product name read from the open device.
                                            devInfo.ProductString = buf.ToString();
                                            devInfo.InterfaceStatus = status;
                                            devInfo.PortNum = nPort;
                                            Devices.Add(devInfo);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                // close the interface
                                SilLabsUsbChipWrap.close(pDevice);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return Devices;
        }



        /// <summary>
        /// Reads a dongle's COM port under HKLM System\CurrentControlSet\Enum\USB, below the
        /// VID_PID and serial subkeys, and turns the PortName value into a number. Example: "COM7"
        /// becomes "7" and then 7. A value that is not a number after "COM" is removed gives -1. A
        /// missing key or value throws before the parse, and this method does not catch it.
        /// </summary>
        private int GetEd3DongleComPort(string vid_pid, string serial)
        {
            int nPort = -1;
            RegistryKey Lm = Registry.LocalMachine;
            RegistryKey sys = Lm.OpenSubKey("System");
            RegistryKey enums = sys.OpenSubKey(@"CurrentControlSet\Enum\USB\");
            // Built from the two fields that GetDeviceData split from the device path.
            string strPath = vid_pid + @"\\" + serial + @"\\Device Parameters\\";
            RegistryKey comPortKey = enums.OpenSubKey(strPath);
            string strPortName = (string)comPortKey.GetValue("PortName");
            comPortKey.Close();
            enums.Close();
            sys.Close();
            strPortName = strPortName.Replace("COM", "");
            try
            {
                nPort = int.Parse(strPortName);
            }
            catch
            {
                nPort = -1;
            }
            return nPort;
        }


        /// <summary>
        /// Clears only the verbose log; the status label keeps its text.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            tbLog.Text = "";
        }

        /// <summary>
        /// Starts a pairing run. After the port opens, the run waits in SequenceEstablishPairing
        /// with CmdMode recorded while timerDiscardData ticks. Nothing is sent until the third tick
        /// calls GoToNextState, so CmdMode is the first command on the wire.
        /// </summary>
        private void EstablishEd3Pairing()
        {
            eState = RunState.Off;
            bDiscardData = true;
            FindEd3Dongle();
            // 0 means no dongle is in use. btnPairEd3_Click enables the button again in that case.
            if (nComPort != 0)
            {
                WriteToLog("Starting ED3 Pairing sequence....");
                WriteToStatusMsg("Starting ED3 Pairing sequence....");
                IncrementProgressBar();
               
                OpenSerialPort();
                // A port that did not open has been reported, and the sequence is not started.
                if (serialPort1.IsOpen == false)
                {
                    return;
                }
                // bDiscardData is true here, so lines that arrive during the wait go to
                // ProcessCmd's discard branch. Because the discard timer is running, they do not
                // advance the sequence.
                WriteToLog("Checking for no data comms (discarding data)");
                nDiscardTimerCount = 0;
                eState = RunState.SequenceEstablishPairing;
                eLastMessageSent = SiLabsMessageType.CmdMode;
                timerDiscardData.Start();
            }
           
        }

        /// <summary>
        /// Stops both sequence timers and sets the run Off before reopening, so a tick left from an
        /// earlier run cannot act on the new port. The port opens at 115200 baud, 8 data bits, no
        /// parity and one stop bit. On failure the error is logged and shown, the pair button is
        /// enabled again and the port stays closed, which EstablishEd3Pairing checks.
        /// </summary>
        private void OpenSerialPort()
        {
            try
            {
                timerSequence.Stop();
                timertimeout.Stop();
                eState = RunState.Off;
                if (serialPort1.IsOpen == true)
                {
                    serialPort1.Close();
                }

                serialPort1.PortName = "COM" + nComPort.ToString();
                serialPort1.BaudRate = 115200;
                serialPort1.DataBits = 8;
                serialPort1.Parity = Parity.None;
                serialPort1.StopBits = StopBits.One;
                // The "opened" line is logged before Open runs, so it also appears when Open then
                // throws.
                WriteToLog("Port " + serialPort1.PortName + " opened");
                serialPort1.Open();
                // Runs only after Open returns, and gets the same port object that
                // serialPort1_DataReceived reads from.
                IxdaVo.Ed2_SerialPort.DataReceivedPump.Start(serialPort1);
            }
            catch (Exception ex)
            {
                WriteToLog("Error: " + ex.Message);
                WriteToStatusMsg("Error: " + ex.Message);
                btnPairEd3.Enabled = true;
            }
        }

        /// <summary>
        /// Ticks once a second (Interval 1000) after the port opens. The timer stops itself and
        /// restarts after the first two ticks. The third tick, about three seconds in, starts the
        /// two-second sequence timer, clears the send counter and sends the recorded command
        /// through GoToNextState. If the run has left both sequence states, the timer stays
        /// stopped.
        /// </summary>
        private void timerDiscardData_Tick(object sender, EventArgs e)
        {
            timerDiscardData.Stop();
            nDiscardTimerCount++;
            WriteToLog("Discarding data tick: " + nDiscardTimerCount.ToString());
            if (eState == RunState.SequenceEstablishConnection || eState== RunState.SequenceEstablishPairing)
            {
                if (nDiscardTimerCount >= 3)
                {
                    nDiscardTimerCount = 0;
                    WriteToLog("Discarding data complete, running");
                    timerSequence.Start();
                    nEstablishCommandCount = 0;
                    GoToNextState();
                }
                else
                {
                    timerDiscardData.Start();
                }
            }
        }


        /// <summary>
        /// Fires when a sent command got no line back in time; CreateAndSendMessage sets the
        /// interval to 2000 ms before each send. The state becomes its Timeout form so that
        /// GoToNextState takes its timeout branch. Any other state becomes Off.
        /// </summary>
        private void timertimeout_Tick(object sender, EventArgs e)
        {
            timertimeout.Stop();
            if (eState == RunState.Single)
            {
                eState = RunState.SingleTimeout;
            }
            else if (eState == RunState.SequenceEstablishConnection)
            {
                eState = RunState.TimeoutEstablishConnection;
            }
            else if (eState == RunState.SequenceEstablishPairing)
            {
                eState = RunState.TimeoutEstablishPairing;
            }
            else
            {
                eState = RunState.Off;
            }
            GoToNextState();
        }

        /// <summary>
        /// Adds a line to the verbose log from any thread. Like WriteToStatusMsg, it blocks the
        /// calling thread until the UI thread has done the update.
        /// </summary>
        private void WriteToLog(string strMessage)
        {
            if (this.InvokeRequired)
            {
                UpdateUiDelegate UpdateUi = new UpdateUiDelegate(DisplayLogMessage);
                this.Invoke(UpdateUi, new object[] { strMessage });
            }
            else
            {
                DisplayLogMessage(strMessage);
            }
        }

        private void DisplayLogMessage(string strMessage)
        {
            int nHalf, nStart, nSize;
            try
            {
                if (tbLog.Text.Length > 32000)
                {
                    nHalf = tbLog.Lines.Length / 2;
                    nStart = tbLog.GetFirstCharIndexFromLine(nHalf);
                    nSize = tbLog.Text.Length - nStart;
                    tbLog.Text = tbLog.Text.Remove(nStart, nSize);
                    tbLog.Text = "Auto Cleared Log\r\n" + tbLog.Text;
                }
            }
            catch
            {
                tbLog.Text = "";
            }

            // Runs after the trim, so the message being added is never cut by it.
            tbLog.Text = DateTime.Now.ToShortDateString() + "," + DateTime.Now.ToLongTimeString() + ":" + strMessage + "\r\n" + tbLog.Text;
        }


        /// <summary>
        /// Chooses the next command from eState and eLastMessageSent and sends it. Callers are
        /// ProcessCmd after each line (unless the discard wait is running), timertimeout_Tick after
        /// a timeout, and timerDiscardData_Tick at the end of the discard wait. There are three
        /// paths: a timeout branch, a Single branch that resends the recorded command, and a
        /// sequence branch that sends whatever ProcessCmd has just recorded.
        /// </summary>
        private void GoToNextState()
        {
            // Timeout branch: the state first goes back to its running form, and SingleTimeout
            // becomes Off. The switch then retries or stops, depending on which command timed out.
            if (eState == RunState.TimeoutEstablishConnection || eState== RunState.TimeoutEstablishPairing||eState== RunState.SingleTimeout)
            {
                if (eState == RunState.TimeoutEstablishConnection)
                {
                    eState = RunState.SequenceEstablishConnection;
                }
                else if (eState == RunState.TimeoutEstablishPairing)
                {
                    eState = RunState.SequenceEstablishPairing;
                }
                else
                {
                    eState = RunState.Off;
                }
                switch (eLastMessageSent)
                {
                    // Nothing was waiting for a reply. In a sequence, None is only recorded again,
                    // so nothing is sent.
                    case SiLabsMessageType.None:
                        if (eState == RunState.SequenceEstablishConnection || eState== RunState.SequenceEstablishPairing)
                        {
                            RequestData(SiLabsMessageType.None);
                        }
                        break;

                    case SiLabsMessageType.Establish_Ed3_Presence:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        // In the pairing phase a timed-out probe is only logged; the state and the
                        // recorded probe stay as they are.
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            // The same three-send limit applies when the reply times out. After
                            // the limit the run ends and the failure is shown.
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount++;
                                RequestData(SiLabsMessageType.Establish_Ed3_Presence);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                WriteToLog("No response from ED3 dongle, please ensure Dongle is connected.");
                                RequestData(SiLabsMessageType.None);
                                DisplayNotConnected();
                            }
                        }
                        break;

                    case SiLabsMessageType.ResetKcDevice:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        // A missed reply to the reset is retried up to three times in either
                        // phase. After that None is recorded and nothing more is sent, and no
                        // message box is shown.
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount++;
                                RequestData(SiLabsMessageType.ResetKcDevice);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                RequestData(SiLabsMessageType.None);
                            }
                        }
                        else if (eState == RunState.SequenceEstablishPairing)
                        {
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount++;
                                RequestData(SiLabsMessageType.ResetKcDevice);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                RequestData(SiLabsMessageType.None);
                            }
                        }
                        break;

                    // For this command and the ones below, a timeout ends the run: the state
                    // becomes Off and the recorded command stays as it was.
                    case SiLabsMessageType.ShowSettings:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.CmdMode:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.BypassMode:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.DisableAutoConnect:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;


                    case SiLabsMessageType.EnableAutoConnect:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.VerboseOn:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.VerboseOff:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.DiscoverDevices:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;

                    case SiLabsMessageType.MonitorForDiscoverySuccess:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                        eState = RunState.Off;
                        break;



                    // Any other recorded value, including MonitorForConnectionSuccess, is logged
                    // as unknown. In the connection phase None is then recorded, so nothing more
                    // is sent.
                    default:
                        WriteToLog("Timeout occurred waiting for response to Unknown");
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            RequestData(SiLabsMessageType.None);
                        }
                        break;
                }
            }
            // process request received or timed out - go to next state
            else if (eState==RunState.Off)
            {
                // nothing to do all finished states
                return;
            }
            else if (eState == RunState.Single)
            {
                // Single branch: the recorded command is sent again. A Monitor value sends nothing
                // and waits. Any other value records None and turns the run Off.
                switch (eLastMessageSent)
                {
                    case SiLabsMessageType.ShowSettings:
                        RequestData(SiLabsMessageType.ShowSettings);
                        break;

                    case SiLabsMessageType.CmdMode:
                        RequestData(SiLabsMessageType.CmdMode);
                        break;

                    case SiLabsMessageType.BypassMode:
                        RequestData(SiLabsMessageType.BypassMode);
                        break;


                    case SiLabsMessageType.DisableAutoConnect:
                        RequestData(SiLabsMessageType.DisableAutoConnect);
                        break;

                    case SiLabsMessageType.EnableAutoConnect:
                        RequestData(SiLabsMessageType.EnableAutoConnect);
                        break;

                    case SiLabsMessageType.VerboseOn:
                        RequestData(SiLabsMessageType.VerboseOn);
                        break;

                    case SiLabsMessageType.VerboseOff:
                        RequestData(SiLabsMessageType.VerboseOff);
                        break;
                    case SiLabsMessageType.DiscoverDevices:
                        RequestData(SiLabsMessageType.DiscoverDevices);
                        break;
                    case SiLabsMessageType.ResetKcDevice:
                        RequestData(SiLabsMessageType.ResetKcDevice);
                        break;
                    case SiLabsMessageType.MonitorForConnectionSuccess:
                        break;
                    case SiLabsMessageType.MonitorForDiscoverySuccess:
                        break;

                    default:
                        eState = RunState.Off;
                        RequestData(SiLabsMessageType.None);
                        break;
                }
            }
            else
            {
                // Sequence branch: after a 75 ms pause on the calling thread, which is the UI
                // thread for every caller here, the recorded command is sent. ProcessCmd usually
                // has just replaced the record with the next step, so this is where each next
                // command of the sequence goes out.
                System.Threading.Thread.Sleep(75);
                switch (eLastMessageSent)
                {
                    case SiLabsMessageType.None:
                        RequestData(SiLabsMessageType.None);
                        break;

                    case SiLabsMessageType.Establish_Ed3_Presence:
                        // nEstablishCommandCount counts the sends. Starting from 0 it allows three
                        // sends (counts 1, 2, 3), and the call after that resets it to 0 and stops
                        // sending.
                        if (nEstablishCommandCount < 3)
                        {
                            nEstablishCommandCount++;
                            RequestData(SiLabsMessageType.Establish_Ed3_Presence);
                        }
                        else
                        {
                            nEstablishCommandCount = 0;
                            RequestData(SiLabsMessageType.None);
                        }
                        break;
                    case SiLabsMessageType.CmdMode:
                        RequestData(SiLabsMessageType.CmdMode);
                        break;

                    case SiLabsMessageType.DisableAutoConnect:
                        RequestData(SiLabsMessageType.DisableAutoConnect);
                        break;
                    case SiLabsMessageType.DiscoverDevices:
                        RequestData(SiLabsMessageType.DiscoverDevices);
                        break;


                    case SiLabsMessageType.EnableAutoConnect:
                        RequestData(SiLabsMessageType.EnableAutoConnect);
                        break;

                    // In the connection phase the reset counts against the three-send limit. In
                    // the pairing phase it is sent without counting, and a missing reply there
                    // falls under the timeout branch's own limit.
                    case SiLabsMessageType.ResetKcDevice:
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount++;
                                RequestData(SiLabsMessageType.ResetKcDevice);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                RequestData(SiLabsMessageType.None);
                            }
                        }
                        else if (eState == RunState.SequenceEstablishPairing )
                        {
                            RequestData(SiLabsMessageType.ResetKcDevice);
                        }
                        break;

                    // Nothing is sent while a Monitor value is recorded. Unsolicited lines from
                    // the dongle move the run on through ProcessCmd's discard branch, and
                    // timerSequence_Tick limits the connection and discovery waits.
                    case SiLabsMessageType.MonitorForConnectionSuccess:
                        break;



                    case SiLabsMessageType.MonitorForDiscoverySuccess:
                        break;

                    // Recorded values without a case here, such as ShowSettings or BypassMode,
                    // record None, and the sequence sends nothing further.
                    default:
                        RequestData(SiLabsMessageType.None);
                        break;
                }
            }
        }
                        

        /// <summary>
        /// Records the command as sent and transmits it. None only clears the record and sends
        /// nothing, which stops sending while the run keeps its phase.
        /// </summary>
        private void RequestData(SiLabsMessageType eNewMsgType)
        {
            // capture the request type
            if (eNewMsgType != SiLabsMessageType.None)
            {
                eLastMessageSent = eNewMsgType;
                CreateAndSendMessage(eNewMsgType);
            }
            else
            {
                eLastMessageSent = SiLabsMessageType.None;
            }
        }

        /// <summary>
        /// Maps a command to its text line, each ending in a carriage return, and writes it if the
        /// port is open. Each send clears bDiscardData and starts a 2000 ms timeout, so the first
        /// line back is decoded as the reply and silence ends in timertimeout_Tick. Types without a
        /// case keep the default "AT\r". A write that throws is reported in a message box, with the
        /// timeout already started.
        /// </summary>
        private void CreateAndSendMessage(SiLabsMessageType eMsgType)
        {
            try
            {
                string strMessage = "AT\r";
                switch (eMsgType)
                {
                    case SiLabsMessageType.Establish_Ed3_Presence:
                        strMessage = "#11:00BF\r";
                        break;

                    case SiLabsMessageType.ResetKcDevice:
                        strMessage = "AT Reset\r";
                        break;

                    case SiLabsMessageType.ShowSettings:
                        strMessage = "AT ShowSettings\r";
                        break;

                    case SiLabsMessageType.CmdMode:
                        strMessage = "~~~~~1\r";
                        break;

                    case SiLabsMessageType.BypassMode:
                        strMessage = "AT Bypass\r";
                        break;

                    case SiLabsMessageType.DisableAutoConnect:
                        strMessage = "AT AutoConnect d\r";
                        break;

                    case SiLabsMessageType.EnableAutoConnect:
                        // strEd3Address is set from the FormDevices choice just before this
                        // command is recorded in the pairing run.
                        strMessage = "AT AutoConnect e " + strEd3Address + " 1000 5\r";
                        break;

                    case SiLabsMessageType.VerboseOn:
                        strMessage = "AT Verbose e\r";
                        break;

                    case SiLabsMessageType.VerboseOff:
                        strMessage = "AT Verbose d\r";
                        break;

                    case SiLabsMessageType.DiscoverDevices:
                        strMessage = "AT Discovery\r"; ;
                        break;

                    case SiLabsMessageType.None:
                        break;

                }
                if (serialPort1.IsOpen == true)
                {
                    
                    WriteToLog("Tx:" + strMessage);
                    bDiscardData = false; // wait for a response
                    // Replaces the designer's 500 ms, so every wait for a reply lasts 2000 ms.
                    timertimeout.Interval = 2000;  // timeout in 2 seconds
                    timertimeout.Start();
                    serialPort1.Write(strMessage);
                }
                else
                {
                    WriteToLog("Error:Data not sent Port Closed");
                }
            }
            catch (Exception eRef)
            {
                MessageBox.Show("Error Sending Message: " + eRef.Message);
            }
        }


        /// <summary>
        /// Fires every 2000 ms during a sequence; it stops itself and restarts, so each interval
        /// counts from the end of the previous tick. In each sequence phase it updates the status,
        /// and while the matching Monitor value is recorded it counts the tick toward the limit of
        /// 15 or 25. Reaching that limit ends the run with the failure box. In Off it records None
        /// and does not restart.
        /// </summary>
        private void timerSequence_Tick(object sender, EventArgs e)
        {
            timerSequence.Stop();
            if (eState == RunState.SequenceEstablishConnection)
            {
                WriteToLog("Monitor: Run = Establish Connection");
                WriteToStatusMsg("Establishing Connection...");
                timerSequence.Start();
                if (eLastMessageSent == SiLabsMessageType.MonitorForConnectionSuccess)
                {
                    nAtZvMonitorForSuccessCount++;
                    if (nAtZvMonitorForSuccessCount >= 15)
                    {
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                        WriteToLog("Connection to ED3 Not established.");
                        WriteToStatusMsg("Connection to ED3 Not established.  Check if ED3 is bluetooth connected on ED3");
                        DisplayNotConnected();
                        
                       
                    }
                }
            }
            else if (eState == RunState.SequenceEstablishPairing)
            {
                WriteToLog("Monitor: Running Establish Discovery...");
                WriteToStatusMsg("Searching for ED3 devices, please wait...");
                // Each pairing tick moves the bar one step of 5 on its 0 to 90 range, wrapping
                // back to 0 as ProgressStep does.
                IncrementProgressBar();
                timerSequence.Start();
                if (eLastMessageSent == SiLabsMessageType.MonitorForDiscoverySuccess)
                {
                    nAtZvMonitorForSuccessCount++;
                    if (nAtZvMonitorForSuccessCount >= 25)
                    {
                        WriteToLog("ED3 Discovery failed.");
                        WriteToStatusMsg("ED3 Discovery Failed");
                        DisplayNotConnected();
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                    }
                }
            }
            else if (eState == RunState.Off)
            {
                WriteToLog("Monitor: Runstate = Stop");
                eLastMessageSent = SiLabsMessageType.None;
            }
        }

        /// <summary>
        /// Runs on every close, including the one started by ShowConnectedOK, so the timers stop
        /// and the port is released before the form goes away. DialogResult is OK whichever way the
        /// form was closed.
        /// </summary>
        private void FormPairConnection_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClosePort();
            this.DialogResult = DialogResult.OK;  // inform owner form that customer wants to proceed with pairing
        }
           

        /// <summary>
        /// Stops the sequence and timeout timers, turns the run Off and clears the record, so a
        /// late tick or line finds nothing to send. The port is closed on a new thread, and this
        /// method returns without waiting for that close. Exceptions are swallowed.
        /// </summary>
        public void ClosePort()
        {
            try
            {
                timerSequence.Stop();
                timertimeout.Stop();
                eState = RunState.Off;
                eLastMessageSent = SiLabsMessageType.None;
                if (serialPort1.IsOpen == true)
                {
                    Thread closePortThread = new Thread(CloseSerialOnExit);
                    closePortThread.Start();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Runs on the thread started by ClosePort. WriteToLog marshals the log line back to the UI
        /// thread. Any exception from the close or from logging is swallowed.
        /// </summary>
        private void CloseSerialOnExit()
        {
            try
            {
                serialPort1.Close();
                WriteToLog("Port Closed");
            }
            catch
            {
            }
        }

    
        /// <summary>
        /// Reads everything already buffered without blocking. When nothing is waiting it gives an
        /// empty string, so that event adds nothing to strCmdBuf.
        /// </summary>
        private void InputFromPort(out string strBuf)
        {
            if (serialPort1.BytesToRead > 0)
            {
                strBuf = serialPort1.ReadExisting();
            }
            else
            {
                strBuf = "";
            }
        }



        /// <summary>
        /// Runs on the thread that SerialPort raises DataReceived on, not on the UI thread. Line
        /// feeds are dropped, the text is appended to strCmdBuf, and each line ending in a carriage
        /// return goes to ProcessCmd through InvokeCommandProcessing. Text after the last carriage
        /// return stays in strCmdBuf for the next event.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs ea)
        {
            string strBuf, strMsg;
            int ninPos = -1;
            strMsg = "";
            try
            {
                switch (ea.EventType)
                {
                    // Only Chars events carry text. Eof and other event types are only logged.
                    case SerialData.Chars:
                        {
                            try
                            {
                                InputFromPort(out strBuf);
                                strBuf = strBuf.Replace("\n", "");
                                strCmdBuf += strBuf;
                                // Example: with "-> [Re" left from before and "set]\r\n\r"
                                // arriving, the line feed is dropped and the buffer is "->
                                // [Reset]\r\r". The first pass hands on "-> [Reset]" and leaves
                                // "\r\r". The next two passes each drop one bare carriage return,
                                // and the loop ends with an empty buffer.
                                do
                                {
                                    ninPos = strCmdBuf.IndexOf('\r');
                                    if (ninPos >= 0)
                                    {
                                        string strCmd = ""; ;
                                        // Only non-empty lines reach ProcessCmd; a bare carriage
                                        // return is removed and not processed.
                                        if (ninPos > 0)
                                        {
                                            strCmd = strCmdBuf.Substring(0, ninPos);
                                            strCmdBuf = strCmdBuf.Remove(0, strCmd.Length);
                                            InvokeCommandProcessing(strCmd);
                                        }
                                        else
                                        {
                                            strCmdBuf = strCmdBuf.Remove(0, 1);
                                        }
                                        ninPos = strCmdBuf.IndexOf('\r');
                                    }
                                }
                                while (ninPos >= 0);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case SerialData.Eof:
                        strMsg = "Com Event:EOF received";
                        break;
                    default:
                        strMsg = "Com Event:Unknown";
                        break;
                }
                if (strMsg.Length > 0)
                {
                    WriteToLog(strMsg);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Passes a line to ProcessCmd on the UI thread. Invoke blocks the serial thread until the
        /// line has been handled, so lines are handled in the order they were split off.
        /// </summary>
        private void InvokeCommandProcessing(string strMsg)
        {
            if (this.InvokeRequired)
            {
                UpdateUiDelegate UpdateUi = new UpdateUiDelegate(ProcessCmd);
                this.Invoke(UpdateUi, new object[] { strMsg });
            }
            else
            {
                ProcessCmd(strMsg);
            }
        }


        
        /// <summary>
        /// This runs on the UI thread. A reply to the last send is decoded against
        /// eLastMessageSent, and any other line goes to the monitor and discard branch. Either then
        /// advances the sequence.
        /// </summary>
        private void ProcessCmd(string strCmd)
        {
           
            // Any line stops the reply timeout, including one that ends up in the discard branch.
            timertimeout.Stop();
            if (bDiscardData == false)
            {
                // A reply that arrives while the run is Off is not decoded, but bDiscardData is
                // still set true below.
                if (eState == RunState.SequenceEstablishConnection || eState == RunState.SequenceEstablishPairing || eState == RunState.Single)
                {
                    switch (eLastMessageSent)
                    {
                        case SiLabsMessageType.None:   // expecting nothing but have recieved some data
                            WriteToLog("Data message type of " + eLastMessageSent.ToString() + " received - not decoded");
                            break;
                        case SiLabsMessageType.Establish_Ed3_Presence:
                            // Accept only message starting with *11, escape character for message from
                            // KC to say ED3 is connected
                            if (strCmd.StartsWith("*11:"))
                            {
                                WriteToLog("Message Rx, starts with *11, ED3 is connected: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                                nEstablishCommandCount = 0;
                                WriteToStatusMsg("ED3 Connected");
                                DisplayConnectedOK();
                            }
                            else if(strCmd.StartsWith("-> ErrNoAtPrefix"))
                            {
                                WriteToLog("Message Rx, starts with '-> ErrNoAtPrefix', ED3 not connected, going to try AT Reset: " + strCmd);
                                // eState is left unchanged, so in the connection phase the reset
                                // goes out next with a fresh retry count.
                                eLastMessageSent = SiLabsMessageType.ResetKcDevice;
                                nEstablishCommandCount = 0;
                            }
                            else
                            {
                                WriteToLog("Error-Data is invalid - not decoded: " + strCmd);
                            }
                            break;
                        case SiLabsMessageType.ResetKcDevice:
                            // In both sequence phases an acknowledged reset records
                            // MonitorForConnectionSuccess and zeroes the counters. The next step
                            // then depends on which line the rebooted dongle prints, and the
                            // discard branch checks for it.
                            if (strCmd.StartsWith("-> [Reset]"))
                            {
                                WriteToLog("Message Rx, starts with '-> [Reset]', Reset Acknowledged: " + strCmd);
                                if (eState == RunState.SequenceEstablishConnection)
                                {
                                    eLastMessageSent = SiLabsMessageType.MonitorForConnectionSuccess;
                                    nEstablishCommandCount = 0;
                                    nAtZvMonitorForSuccessCount = 0;
                                    nAtZvMonitorForFailCount = 0;
                                }
                                else if (eState == RunState.SequenceEstablishPairing)
                                {
                                    eLastMessageSent = SiLabsMessageType.MonitorForConnectionSuccess;
                                    nEstablishCommandCount = 0;
                                    nAtZvMonitorForSuccessCount = 0;
                                    nAtZvMonitorForFailCount = 0;
                                }
                                else
                                {
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                            }
                            else if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("Message Rx, starts with '-> ErrUnknownCmd', AT Reset not accepted: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            else
                            {
                                WriteToLog("Error-unexpected response - not decoded: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            break;
                        case SiLabsMessageType.ShowSettings:
                            // "[Settings]" turns the run Off but keeps ShowSettings recorded. The
                            // settings lines that follow are logged by the discard branch until
                            // "-> [EndSettings]".
                            if (strCmd.StartsWith("-> [Settings]"))
                            {
                                WriteToLog("Message Rx, starts with '-> [Settings]', Show Settings Acknowledged: " + strCmd);
                                eState = RunState.Off;// continue displaying settings
                            }
                            else if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("Message Rx, starts with '-> ErrUnknownCmd', Show Settings not accepted: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            else
                            {
                                WriteToLog("Error-unexpected response - not decoded: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            break;
                        case SiLabsMessageType.CmdMode:
                            if (strCmd.StartsWith("-> ErrNoAtPrefix"))
                            {
                                WriteToLog("Command Mode: Already in Command Mode");
                                if (eState == RunState.SequenceEstablishPairing)
                                {
                                    // "ErrNoAtPrefix" and "[CommandMode]" both mean the dongle is
                                    // taking AT commands, so either one moves pairing on to
                                    // disabling auto-connect. Any other reply leaves CmdMode
                                    // recorded, so it is sent again.
                                    eLastMessageSent = SiLabsMessageType.DisableAutoConnect;
                                }
                                else
                                {
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                            }
                            else if (strCmd.StartsWith("-> [CommandMode]"))
                            {
                                WriteToLog("Command Mode: " + strCmd);
                                if (eState == RunState.SequenceEstablishPairing)
                                {
                                    eLastMessageSent = SiLabsMessageType.DisableAutoConnect;
                                }
                                else
                                {
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                            }
                            break;
                        case SiLabsMessageType.BypassMode:
                            // The reply is logged, and whatever it says, the run ends with None
                            // recorded.
                            WriteToLog("Bypass Mode: " + strCmd);
                            if (strCmd.StartsWith("-> ErrNotConnected"))
                            {
                                WriteToLog("Bypass Mode: Failed - Device Not Connected (In Command Mode)");
                            }
                            else if (strCmd == "-> [BypassMode]")
                            {
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            else
                            {
                                WriteToLog("Bypass Mode: " + strCmd);
                            }
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                            break;


                        case SiLabsMessageType.VerboseOn:
                            WriteToLog("Verbose On: " + strCmd);
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                            break;

                        case SiLabsMessageType.DisableAutoConnect:
                            // Only the exact line "-> AutoConnect Disabled" counts as success. In
                            // pairing it makes the reset the next command.
                            if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("DisableAutoConnect : Failed - Unknown Command");
                                eState = RunState.Off;
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            else if (strCmd == "-> AutoConnect Disabled")
                            {
                                WriteToLog("DisableAutoConnect: Disconnected");
                                if (eState == RunState.SequenceEstablishPairing)
                                {
                                    eLastMessageSent = SiLabsMessageType.ResetKcDevice;
                                }
                                else
                                {
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                            }
                            else
                            {
                                WriteToLog("DisableAutoConnect: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            break;
                        case SiLabsMessageType.EnableAutoConnect:
                            // Checked before the general "-> AutoConnect" prefix. Any other line
                            // starting with "-> AutoConnect" counts as the acknowledgement.
                            if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("EnableAutoConnect : Failed - Unknown Command");
                                eState = RunState.Off;
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            else if (strCmd.StartsWith("-> AutoConnect"))
                            {
                                WriteToLog("EnableAutoConnect: Acknowledged " + strCmd);
                                WriteToStatusMsg("Auto Connect Configured");
                                if (eState == RunState.Single)
                                {
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                                else
                                {
                                    // The acknowledgement moves the run from the pairing phase to
                                    // the connection phase. The GoToNextState call below sends
                                    // the presence probe.
                                    eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;
                                    eState = RunState.SequenceEstablishConnection;
                                }
                            }
                            else
                            {
                                WriteToLog("EnableAutoConnect: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            break;

                        case SiLabsMessageType.VerboseOff:
                            WriteToLog("Verbose Off: " + strCmd);
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                            break;

                        case SiLabsMessageType.DiscoverDevices:
                            // "[Discovery]" records MonitorForDiscoverySuccess and zeroes the tick
                            // counter, so timerSequence_Tick counts toward its limit of 25 from
                            // here.
                            if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("Discover Devices: Error command not recognised");
                                WriteToStatusMsg("Discovery Mode Error");
                                DisplayNotConnected();
                                eState = RunState.Off;
                                eLastMessageSent = SiLabsMessageType.None;
                            }

                            else if (strCmd.StartsWith("-> [Discovery]"))
                            {
                                WriteToLog("Discovery Mode: Acknowledged: " + strCmd);
                                WriteToStatusMsg("Entering Discovery Mode...");
                                eLastMessageSent = SiLabsMessageType.MonitorForDiscoverySuccess;
                                nAtZvMonitorForSuccessCount = 0;
                                nAtZvMonitorForFailCount = 0;
                            }
                            else
                            {
                                WriteToLog("Discovery Mode: " + strCmd);
                                eState = RunState.Off;
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            break;

                        default:
                            WriteToLog("Unkown data message type - not decoded: " + strCmd);
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                            break;
                    }
                }
                // Only the first line after a send is decoded as its reply. After that, lines go
                // to the discard branch until the next send.
                bDiscardData = true; // discard data received outside of required state
            }
            else
            {
                // Discard branch: a line that is not a reply is examined only while a Monitor
                // value or ShowSettings is recorded. Anything else is logged and dropped.
                if (eLastMessageSent == SiLabsMessageType.MonitorForConnectionSuccess)
                {
                    if (eState == RunState.SequenceEstablishConnection)
                    {
                        // After a reset in the connection phase, "[BypassMode]" records the
                        // presence probe with a fresh count. Up to nine "ConnectFail" lines are
                        // tolerated and the tenth ends the run. "[EndAutoConnect]" ends the run at
                        // once. Neither ending shows a message box.
                        if (strCmd.StartsWith("-> [BypassMode]"))
                        {
                            WriteToLog("Reboot Complete, entered Bypass Mode: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;
                            nEstablishCommandCount = 0;
                        }
                        else if (strCmd.StartsWith("-> ConnectFail"))
                        {
                            WriteToLog("Reboot Complete, Bypass Mode Failed: " + strCmd);
                            nAtZvMonitorForFailCount++;
                            if (nAtZvMonitorForFailCount >= 10)
                            {
                                nAtZvMonitorForFailCount = 0;
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                                WriteToLog("Connection to instrument has been unsucessful: " + strCmd);
                                WriteToLog("Please turn ED3 on/off and try again");
                                WriteToStatusMsg("Connection to ED3 has been unsucessful. Please turn ED3 on/off and try again");
                            }
                            else
                            {
                                WriteToLog("Discarding data (1)..." + strCmd);
                            }
                        }
                        else if (strCmd.StartsWith("-> [EndAutoConnect]"))
                        {
                            nAtZvMonitorForFailCount = 0;
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                            WriteToLog("Connection failed.." + strCmd);
                            WriteToLog("Connection to instrument has been unsucessful");
                            WriteToLog("Please turn ED3 on/off and try again");
                            WriteToStatusMsg("Connection to ED3 has been unsucessful. Please turn ED3 on/off and try again");
                        }
                        else
                        {
                            WriteToLog("Discarding data (2)..." + strCmd);
                        }
                    }
                    else if (eState == RunState.SequenceEstablishPairing)
                    {
                        // In the pairing phase the reboot is over when the dongle prints
                        // "[CommandMode]", and discovery becomes the next command.
                        if (strCmd.StartsWith("-> [CommandMode]"))
                        {
                            WriteToLog("Reboot Complete: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.DiscoverDevices;
                        }
                        else
                        {
                            WriteToLog("Discarding data (3)..." + strCmd);
                        }
                    }
                }
                else if (eLastMessageSent == SiLabsMessageType.ShowSettings)
                {
                    WriteToLog("Settings: " + strCmd);
                    if (strCmd.StartsWith("-> [EndSettings]"))
                    {
                        WriteToLog("Show Settings Complete");
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                    }
                }
                else if (eLastMessageSent == SiLabsMessageType.MonitorForDiscoverySuccess)
                {
                    // During discovery each line is shown in the status label and in the log. A
                    // "Found" line resets the device list, "Device" lines add to it, and
                    // "[EndDiscovery]" finishes the step.
                    WriteToLog("Discover Devices: " + strCmd);
                    WriteToStatusMsg("Discover Devices: " + strCmd);
                    if (strCmd.StartsWith("-> [EndDiscovery]"))
                    {
                        WriteToLog("End of Discovery");
                        WriteToStatusMsg("ED3 Discovery Complete");
                        SetProgressToMaximum();
                        if (eState == RunState.Single)
                        {
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                        else
                        {
                            // check we have some devices to show in form
                            if (Ed3BluetoothDevices.Count != 0)
                            {
                                FormDevices myFormDevices = new FormDevices();
                                myFormDevices.InterfaceList = Ed3BluetoothDevices;
                                myFormDevices.PopulateCombo();
                                // The sequence timer is paused while the modal device list is
                                // open, so no ticks count during the user's choice. It restarts
                                // only when a device is chosen.
                                timerSequence.Stop();
                                if (myFormDevices.ShowDialog() == DialogResult.OK)
                                {
                                    strEd3Address = myFormDevices.Address();
                                    timerSequence.Start();
                                    // The GoToNextState call at the end of this method sends the
                                    // auto-connect command with the chosen address.
                                    eLastMessageSent = SiLabsMessageType.EnableAutoConnect;
                                }
                                else
                                {
                                    DisplayUserCancelPairing();
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                                myFormDevices.Dispose();
                            }
                            else
                            {
                                WriteToStatusMsg("");
                                DisplayNoDevicesFound();
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                        }
                    }
                    else if (strCmd.StartsWith("-> Found 0 Devices"))
                    {
                        nDevicesDecoded = 0;
                        Ed3BluetoothDevices.Clear();
                    }
                    else if (strCmd.StartsWith("-> Found"))
                    {
                        try
                        {
                            nDevicesDecoded = 0;
                            Ed3BluetoothDevices.Clear();
                            // Example: "-> Found 3 Devices, Reading Info" becomes "3 " after the
                            // replaces, and int.Parse accepts the trailing space, giving 3. "->
                            // Found 1 Device, Reading Info" gives 1. Any other wording fails to
                            // parse, and the catch ends the run without a message box.
                            string strNum = strCmd.Replace("-> Found ", "").Replace("Device, Reading Info", "").Replace("Devices, Reading Info", "");
                            nNumOfDiscoveredDevices = int.Parse(strNum);
                        }
                        catch
                        {
                            nNumOfDiscoveredDevices = 0;
                            Ed3BluetoothDevices.Clear();
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                    }
                    else if (strCmd.StartsWith("-> Device"))
                    {
                        // The "-> Device" prefix is stripped and Ed3DeviceInfo decodes the rest.
                        // The count goes up even when the decoded entry is dropped.
                        nDevicesDecoded++;
                        DecodeDeviceStrings(strCmd.Replace("-> Device", ""));
                    }


                }
                else
                {
                    WriteToLog("Discarding data (4)..." + strCmd);
                }
            }
            // Every line, a decoded reply or one only logged as discarded, ends in GoToNextState,
            // which sends the command now recorded. While the discard wait after the port opens
            // runs, lines are only dropped, and its last tick starts the sequence.
            if (timerDiscardData.Enabled == false)
            {
                GoToNextState();
            }
        }

        /// <summary>
        /// Adds the decoded device to Ed3BluetoothDevices only when decoding gave it a non-empty
        /// address.
        /// </summary>
        private void DecodeDeviceStrings(string strCmd)
        {
            Ed3DeviceInfo DevInfo = new Ed3DeviceInfo();
            DevInfo.DecodeDeviceString(strCmd);
            if (DevInfo.Address != "")
            {
                Ed3BluetoothDevices.Add(DevInfo);
            }
        }



        /// <summary>
        /// Only logs the error; the run goes on, and a lost reply is left to the reply timeout. It
        /// runs on the port's event thread, so WriteToLog marshals the message.
        /// </summary>
        private void serialPort1_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            String strMsg = "";
            switch (e.EventType)
            {
                case SerialError.Frame:
                    strMsg = "Com Event:Framing Error - check baud & parity!";
                    break;
                case SerialError.Overrun:
                    strMsg = "Com Event:Overrun Run error - check baud & parity!";
                    break;
                case SerialError.RXOver:
                    strMsg = "Com Event:Rx Buffer Overflow!";
                    break;
                case SerialError.RXParity:
                    strMsg = "Com Event:Parity Error!";
                    break;
                case SerialError.TXFull:
                    strMsg = "Com Event:Tx Buffer Full Error !";
                    break;
                default:
                    strMsg = "Com Error Event:Unknown";
                    break;
            }
            if (strMsg.Length > 0)
            {
                WriteToLog(strMsg);
            }
        }


        private void btnClosePort_Click(object sender, EventArgs e)
        {
            ClosePort();
        }

        /// <summary>
        /// The button stays disabled while a run is active. The Show methods enable it again when a
        /// run ends with a message box, and OpenSerialPort does so when the port fails to open.
        /// </summary>
        private void btnPairEd3_Click(object sender, EventArgs e)
        {
            lblMsg.Text = "";
            btnPairEd3.Enabled = false;
            SetProgressToMinimum();
            EstablishEd3Pairing();
            // Without a chosen dongle nothing was started, so pairing can be tried again.
            if (nComPort == 0)
            {
                btnPairEd3.Enabled = true;
            }
        }


        //
        //   Update Progress Bar
        //   GUI update must happen on GUI thread
        private void SetProgressToMinimum()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ProgressToMinimum));
            }
            else
            {
                ProgressToMinimum();
            }
        }
        /// <summary>
        /// Empties the bar at the start of a pairing run.
        /// </summary>
        private void ProgressToMinimum()
        {
            progressBar1.Value = progressBar1.Minimum;
        }
        /// <summary>
        /// Fills the bar when discovery ends, from any thread.
        /// </summary>
        private void SetProgressToMaximum()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ProgressToMaximum));
            }
            else
            {
                ProgressToMaximum();
            }
        }
        private void ProgressToMaximum()
        {
            progressBar1.Value = progressBar1.Maximum;
        }

        //
        //   Update Progress Bar
        //   GUI update must happen on GUI thread
        private void IncrementProgressBar()
        {
           
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ProgressStep));
            }
            else
            {
                ProgressStep();
            }
        }

        /// <summary>
        /// With the designer's Maximum 90 and Step 5, a value below 85 steps up by 5 and 85 or more
        /// wraps to 0. Example: 80 becomes 85, and the next step resets 85 to 0, so the bar cycles
        /// instead of stopping at full.
        /// </summary>
        private void ProgressStep()
        {
            if (progressBar1.Value < (progressBar1.Maximum - progressBar1.Step))
            {
                progressBar1.PerformStep();
            }
            else
            {
                progressBar1.Value = progressBar1.Minimum;
            }
        }


        /// <summary>
        /// On success the box is shown, then the port and the form are closed; closing runs
        /// FormPairConnection_FormClosing.
        /// </summary>
        private void DisplayConnectedOK()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ShowConnectedOK));
            }
            else
            {
                ShowConnectedOK();
            }
        }


        private void ShowConnectedOK()
        {
            btnPairEd3.Enabled = true;
            lblMsg.Text = "ED3 Paired OK";
            MessageBox.Show(this, "ED3 Device Paired OK", "ED3 Discovery", MessageBoxButtons.OK, MessageBoxIcon.Information);
            ClosePort();
            this.Close();
        }

        private void DisplayNotConnected()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ShowNotConnected));
            }
            else
            {
                ShowNotConnected();
            }
        }


        /// <summary>
        /// ClosePort stops the timers and the run before the box appears, so no tick or line moves
        /// the run on while the user reads it.
        /// </summary>
        private void ShowNotConnected()
        {
            btnPairEd3.Enabled = true;
            WriteToStatusMsg("Failed to discover any ED3 devices");
            ClosePort();
            MessageBox.Show(this, "Failed to discover any ED3 devices", "ED3 Discovery", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        private void DisplayNoDevicesFound()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ShowNoDevicesFound));
            }
            else
            {
                ShowNoDevicesFound();
            }
        }


        /// <summary>
        /// Ends a run whose discovery found no devices. Like the other endings it closes the port
        /// and leaves the form open for another try.
        /// </summary>
        private void ShowNoDevicesFound()
        {
           
            WriteToStatusMsg("ED3 Pairing Cancelled. No Devices Found");
            btnPairEd3.Enabled = true;
            ClosePort();
            MessageBox.Show(this, "No ED3 Devices Found. Pairing Cancelled\r\nPlease ensure ED3 is switched On, or reboot ED3 and try again", "ED3 Discovery", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void DisplayUserCancelPairing()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ShowUserCancelPairing));
            }
            else
            {
                ShowUserCancelPairing();
            }
        }


        /// <summary>
        /// Runs when the device list is closed without a choice; the form stays open and the button
        /// is enabled for another try.
        /// </summary>
        private void ShowUserCancelPairing()
        {

            btnPairEd3.Enabled = true;
            WriteToStatusMsg("ED3 Pairing Cancelled By User");
            ClosePort();
            MessageBox.Show(this, "No ED3 Device Selected.\r\n\r\nPairing Cancelled By User", "ED3 Discovery", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }



        /// <summary>
        /// Toggles the verbose panel by the form's outer height. Exactly 185 means collapsed, so
        /// the form grows to 600 and panel1 is shown. Any other height hides the panel and sets the
        /// height to 185.
        /// </summary>
        private void btnVerboseView_Click(object sender, EventArgs e)
        {
            Size sFormSize = Size;
            if (sFormSize.Height ==185)
            {
                // expand the form
                Size = new Size(Size.Width, 600);
                panel1.Show();
            }
            else
            {
                panel1.Hide();
                // return form to normal size
                Size = new Size(Size.Width, 185);
            }
        }

        
        /// <summary>
        /// Port chosen by the last search, or 0 when none was chosen. It stays readable after the
        /// form has closed.
        /// </summary>
        public int BluetoothComPort()
        {
            return nComPort;
        }
    }
}
