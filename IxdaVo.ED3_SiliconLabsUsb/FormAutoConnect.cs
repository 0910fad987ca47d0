/*
 * Finds a CP210x USB dongle whose device product string starts with "ED3", opens its COM port, and
 * runs a text command exchange to learn whether an ED3 answers through it. The Connect button
 * calls EstablishEd3Connection, which searches for dongles, opens the port and starts a three-tick
 * discard wait; the last tick calls GoToNextState, which sends the first command through
 * RequestData and CreateAndSendMessage. Received bytes are split into CR-terminated lines on the
 * serial thread and handed to ProcessCmd on the UI thread. ProcessCmd reads each reply against
 * eLastMessageSent and eState, then lets GoToNextState send whatever command those fields now
 * name. Three timers drive the rest: a per-command reply timeout, a ten-second monitor and the
 * discard wait. Success or failure ends in a message box and a port close.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Microsoft.Win32;
using System.Text;
using System.Windows.Forms;
using System.Threading;

#region Automatic connection to ED3 mainframe
namespace IxdaVo.ED3_SiliconLabsUsb
{
    public partial class FormAutoConnect : Form
    {
        #region ED3 copnnection over SiLAbs USB

        /// <summary>
        /// Names the command whose reply ProcessCmd is waiting for, and GoToNextState re-sends
        /// whatever it names. Reply handlers also assign it directly, without sending, to pick the
        /// next command or a monitoring phase such as MonitorForConnectionSuccess, which
        /// GoToNextState never sends.
        /// </summary>
        SiLabsMessageType eLastMessageSent;
        /// <summary>
        /// Overall run mode. Off makes GoToNextState do nothing, and the Sequence states let it
        /// re-send and retry. The Timeout states exist only between timertimeout_Tick and
        /// GoToNextState, which maps them back.
        /// </summary>
        RunState eState;
        /// <summary>
        /// Holds received text that has not yet reached a CR. It is carried between DataReceived
        /// events so that a line split across two reads is joined.
        /// </summary>
        string strCmdBuf;
        /// <summary>
        /// Retry counter for Establish_Ed3_Presence and ResetKcDevice. GoToNextState sends again
        /// while it is below 3 and gives up when it reaches 3. Replies that move to a new command
        /// reset it to 0.
        /// </summary>
        int nEstablishCommandCount;
        /// <summary>
        /// Counts timerSequence ticks spent in MonitorForConnectionSuccess. At 3 ticks of 10000 ms,
        /// roughly 30 seconds, the connection attempt is abandoned.
        /// </summary>
        int nAtZvMonitorForSuccessCount;
        /// <summary>
        /// Counts "-&gt; ConnectFail" lines while monitoring, and the tenth ends the attempt. It is
        /// zeroed when a reset is acknowledged, when a discovery starts, at the tenth failure and
        /// on "-&gt; [EndAutoConnect]".
        /// </summary>
        int nAtZvMonitorForFailCount;
        /// <summary>
        /// Counts 1000 ms discard ticks after the port opens; three ticks end the wait.
        /// </summary>
        int nDiscardTimerCount;
        /// <summary>
        /// The number part of the port name, so 7 opens "COM7". It starts at 0, and
        /// EstablishEd3Connection runs the sequence only when it is not 0.
        /// </summary>
        int nComPort;
        /// <summary>
        /// Dongles found by the last search. FindEd3Dongle replaces the list on each search and
        /// hands it to the chooser dialog when there is more than one.
        /// </summary>
        List<SilLabsUsbInfo> Ed3Interfaces = new List <SilLabsUsbInfo>();
        /// <summary>
        /// True while incoming lines are treated as unsolicited output. CreateAndSendMessage clears
        /// it just before a command goes out, and ProcessCmd sets it again after decoding one line.
        /// As a result, only the first complete line after each send is decoded as the reply.
        /// </summary>
        bool bDiscardData = true;

        /// <summary>
        /// Signature shared by the log, status and command-processing methods, so that
        /// Control.Invoke can carry one string to the UI thread.
        /// </summary>
        private delegate void UpdateUiDelegate(string strMsg);

        /// <summary>
        /// Leaves the machine idle with an empty line buffer; nothing is sent until the Connect
        /// button is pressed.
        /// </summary>
        public FormAutoConnect()
        {
            InitializeComponent();
            strCmdBuf = "";
            eLastMessageSent = SiLabsMessageType.None;
            eState = RunState.Off;
        }
        
        /// <summary>
        /// Sets the status label from any thread. A call from the serial or closing thread is
        /// marshalled with Invoke, which waits until the UI thread has applied it.
        /// </summary>
        private void WriteToStatusMsg(string strMessage)
        {
            if (this.InvokeRequired)
            {
                UpdateUiDelegate uiDel = new UpdateUiDelegate(DisplayStatusMessage);
                this.Invoke(uiDel, new Object[] { strMessage });
            }
            else
            {
                DisplayStatusMessage(strMessage);
            }
        }

        /// <summary>
        /// Called only through WriteToStatusMsg, so it always runs on the UI thread.
        /// </summary>
        private void DisplayStatusMessage(string strMessage)
        {
            lblMsg.Text = strMessage;
        }
        /// <summary>
        /// Closes any open port, searches for ED3 dongles and logs each one it finds. It then sets
        /// nComPort, either from the single dongle found or from the user's choice when there are
        /// several. When nothing is found, or the chooser dialog is not accepted, nComPort is left
        /// as it was.
        /// </summary>
        private void FindEd3Dongle()
        {
            if (serialPort1.IsOpen)
            {
                serialPort1.Close();
            }
            lblMsg.Text = "";
            WriteToStatusMsg ("Searching for ED3 KC Dongle Interface...");
            WriteToLog("Searching for ED3 KC Dongle Interface...");
            
            Ed3Interfaces = GetDeviceData();
            if (Ed3Interfaces.Count == 0)
            {
                WriteToStatusMsg ("No ED3 Dongle Found");
                WriteToLog("No ED3 Dongle Found");
            }
            else 
            {
                if (Ed3Interfaces.Count == 1)
                {
                    WriteToStatusMsg("Single ED3 Dongle Found");
                    WriteToLog("Single ED3 Dongle Found");
                }
                else 
                {
                    WriteToStatusMsg("Multiple ED3 Dongles Found");
                    WriteToLog("Multiple ED3 Dongles Found");
                }
                string strBuf;
                foreach (SilLabsUsbInfo sl in Ed3Interfaces)
                {
                    strBuf = "";
                    // Each dongle is logged as a four-line block: product path, serial, VID_PID
                    // part and port number.
                    strBuf =    "\r\nProduct: " + sl.ProductString +
                                "\r\nSerial No: " + sl.SerialNoString +
                                "\r\nVID_PID: " + sl.Vid_Pid + 
                                "\r\nCOM Port: " + sl.PortNum.ToString() + "\r\n";
                    WriteToLog(strBuf);
                }
                if (Ed3Interfaces.Count > 1)
                {
                    // With several dongles the user picks one in FormConnections. Only an OK
                    // result changes nComPort, and the dialog is disposed either way.
                    FormConnections Dlg = new FormConnections();
                    Dlg.InterfaceList = Ed3Interfaces;
                    if (Dlg.ShowDialog() == DialogResult.OK)
                    {
                        WriteToStatusMsg("Using bluetooth COM Port: " + Dlg.ComPort().ToString());
                        nComPort = Dlg.ComPort();
                    }
                    Dlg.Dispose();
                }
                else 
                {
                    WriteToStatusMsg("Using bluetooth COM Port: " + Ed3Interfaces[0].PortNum.ToString());
                	nComPort = Ed3Interfaces[0].PortNum;
                }
            }
        }

        /// <summary>
        /// Return a list of the connected ED3 dongles
        /// </summary>
        /// <returns></returns>
        private List <SilLabsUsbInfo> GetDeviceData()
        {
            // Walks every CP210x device the wrapper reports. It keeps those whose device product
            // string starts with "ED3" and whose COM port can be read from the registry.
            // Exceptions are swallowed at two levels: a failure inside one device's open and query
            // skips just that device, while a failure in the outer loop ends the scan and returns
            // what was collected so far. The caller therefore gets an empty or partial list, never
            // an exception.
            int status = SilLabsUsbChipWrap.CP210x_DEVICE_NOT_FOUND;
            IntPtr deviceHandle = System.IntPtr.Zero;
            uint numDevs = 0;
            List<SilLabsUsbInfo> foundInterfaces = new List<SilLabsUsbInfo>();
            byte ptRetLength = 0;
            // The two builders are reused for every device index, sized by the wrapper's
            // CP210x_MAX_DEVICE_STRLEN and CP210x_MAX_SERIAL_STRLEN.
            StringBuilder Desc = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_DEVICE_STRLEN);
            StringBuilder Desc2 = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_SERIAL_STRLEN);

            try
            {
                status = SilLabsUsbChipWrap.getNumDevices(ref numDevs);
                if ((SilLabsUsbChipWrap.CP210x_SUCCESS == status) && (numDevs > 0))
                {
                    for (int i = 0; i < numDevs; i++)
                    {
                        SilLabsUsbInfo silLab = new SilLabsUsbInfo();

                        // Asks for the full-path form of the product string, which is then split
                        // on '#'.
                        status = SilLabsUsbChipWrap.getProductString((uint)i, Desc, SilLabsUsbChipWrap.CP210x_RETURN_FULL_PATH);
                        if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                        {
                            WriteToLog ("Product Id: " + Desc.ToString());
                            char[] separator = { '#' };
                            string[] subString = null;
                            // The second and third '#'-separated fields become Vid_Pid and
                            // SerialNoString, so a path "a#b#c#d" gives "b" and "c". A path with
                            // fewer than three fields throws here, and the outer catch then ends
                            // the whole scan.
                            subString = Desc.ToString().Split(separator);
                            silLab.SerialNoString = subString[2];
                            silLab.Vid_Pid = subString[1];
                            try
                            {
                                // The device is opened only to read its own product string. The
                                // finally below closes the handle whether the query succeeds or
                                // not.
                                status = SilLabsUsbChipWrap.open ((uint)i, ref deviceHandle);
                                if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                                {
                                    status = SilLabsUsbChipWrap.getDeviceProductString (deviceHandle,
                                                                              Desc2,
                                                                              ref ptRetLength,
                                                                              true);
                                    if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                                    {
                                        // Only devices whose own string starts with "ED3" are
                                        // kept, and only when GetEd3DongleComPort finds a port. A
                                        // -1 port drops the device, and so does a registry lookup
                                        // that throws, which the catch below absorbs.
                                        if (Desc2.ToString().StartsWith("ED3"))
                                        {
                                            int nComPort = -1;
                                            nComPort = GetEd3DongleComPort(silLab.Vid_Pid, silLab.SerialNoString);
                                            if (nComPort != - 1)
                                            {
                                                // ProductString keeps the full path from the first
                                                // query, not the "ED3" device string.
                                                silLab.ProductString = Desc.ToString();
                                                silLab.InterfaceStatus = status;
                                                silLab.PortNum = nComPort;
                                                foundInterfaces.Add(silLab);
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                SilLabsUsbChipWrap.close(deviceHandle);
                            }
                        }
                    }
                }
            }
            catch 
            { 
            }
            return foundInterfaces;
        }

        /// <summary>
        /// Reads the COM port number recorded for one USB device under HKLM
        /// System\CurrentControlSet\Enum\USB, using the VID_PID and serial fields taken from the
        /// device path. The PortName value loses its "COM" prefix and the rest is parsed, so "COM7"
        /// gives 7. A value that does not parse gives -1. A missing key or value throws to the
        /// caller, where GetDeviceData's catch drops the device.
        /// </summary>
        private int GetEd3DongleComPort(string vid_pid, string serial)
        {   
            int nComPort = -1;

            // The following registry scanning is based on a single USB device being enumerated as a Com port
            // Location of the COm port is at LOCAL_MACHINE/System/ControlSetxxx/Enum/Usb/VID_PID#/serial number/Device Parameters/Port Name
            RegistryKey hklm     = Registry.LocalMachine;
            RegistryKey curSet   = hklm.OpenSubKey("System");
            RegistryKey enumKey  = curSet.OpenSubKey(@"CurrentControlSet\Enum\USB\");
            
            string strPath = vid_pid + @"\\" + serial + @"\\Device Parameters\\";
            RegistryKey devKey  = enumKey.OpenSubKey(strPath);
            
            string strPortValue= (string)devKey.GetValue("PortName");
            devKey.Close();
            enumKey.Close();
            curSet.Close();
            // Only the literal "COM" is removed; any other text left over makes Int32.Parse throw,
            // and the method returns -1.
            strPortValue = strPortValue.Replace("COM", "");
            try
            {
                nComPort = Int32.Parse(strPortValue);
            }
            catch
            {
                nComPort = -1;   // Unable to convert PortName value to an Integer
            }
            
            return nComPort;
        }

        #endregion

        /// <summary>
        /// Empties the log box only; the connection state and timers are untouched.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            tbLog.Text = "";
        }

        /// <summary>
        /// Entry point for the Connect button. It resets to Off with discarding on, searches for a
        /// dongle, opens its port and arms the discard wait. Establish_Ed3_Presence is already
        /// recorded, so the first command after the wait is "#11:00BF". The state is set to
        /// SequenceEstablishConnection before the timer starts because timerDiscardData_Tick counts
        /// ticks only in a sequence state.
        /// </summary>
        private void EstablishEd3Connection()
        {
            eState = RunState.Off;
            bDiscardData = true; // When bDiscardData = true the KC dongle does not parse any data
            FindEd3Dongle();     // Goto scan COM ports to find correct connection
            if (nComPort != 0)
            {
                WriteToStatusMsg("Starting ED3 Establish Connection sequence....");
                WriteToLog("Starting ED3 Establish Connection sequence....");
                OpenSerialPort();
                // A port that did not open has been logged, and the sequence is not started.
                if (!serialPort1.IsOpen)
                    return;
                WriteToLog("Checking for no data comms (discarding data)");
                nDiscardTimerCount = 0;
                eState = RunState.SequenceEstablishConnection;
                eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;
                timerDiscardData.Start();
            }
        }

        /// <summary>
        /// Stops both command timers and sets Off before reopening, so no timeout or monitor tick
        /// fires against the old port. It then opens nComPort at 115200 baud, 8 data bits, no
        /// parity and one stop bit, and passes the open port to DataReceivedPump.Start. Any
        /// exception, such as a port already in use, is logged instead of thrown, and the port
        /// stays closed.
        /// </summary>
        private void OpenSerialPort()
        {
            try
            {
                timerSequence.Stop();   // stop bluetooth discovery/logon sequences
                timertimeout.Stop();
                eState = RunState.Off;
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                serialPort1.PortName = "COM" + nComPort.ToString();
                serialPort1.BaudRate = 115200;
                serialPort1.DataBits = 8;
                serialPort1.Parity = Parity.None;
                serialPort1.StopBits = StopBits.One;
                // The "opened" line is logged before Open runs, so a failed open shows it followed
                // by an "Error:" line.
                WriteToLog("Port " + serialPort1.PortName  + " opened");
                serialPort1.Open();                
                IxdaVo.Ed2_SerialPort.DataReceivedPump.Start(serialPort1);

            }
            catch (Exception exc)
            {
                WriteToLog("Error: " + exc.Message);
            }
        }

        /// <summary>
        /// Runs as a one-shot timer: it stops itself, counts, and restarts until three ticks of
        /// 1000 ms, about 3 seconds, have passed. The timer is disabled only inside this UI-thread
        /// handler, so ProcessCmd always finds it enabled during the wait and skips GoToNextState.
        /// Lines arriving meanwhile are therefore only logged.
        /// </summary>
        private void timerDiscardData_Tick(object sender, EventArgs e)
        {
            timerDiscardData.Stop();
 
            nDiscardTimerCount++;
            WriteToLog("Discarding data tick: " + nDiscardTimerCount.ToString());

            // Ticks in any other state, such as after ClosePort has set Off, just leave the timer
            // stopped, and the count stays where it is.
            if ((eState == RunState.SequenceEstablishConnection) || (eState == RunState.SequenceEstablishPairing))
            {
                if (nDiscardTimerCount >= 3)
                {
                    nDiscardTimerCount = 0;

                    WriteToLog("Discarding data complete, running");
                    // On the third tick the ten-second monitor starts and the retry count resets.
                    // GoToNextState then sends the first "#11:00BF", because eLastMessageSent was
                    // set to Establish_Ed3_Presence before the wait.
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
        /// Fires when no line has arrived within the 2000 ms set by CreateAndSendMessage, and runs
        /// only once per send. It turns the active state into its Timeout variant so that
        /// GoToNextState takes its retry-or-give-up path. Any other state becomes Off, and
        /// GoToNextState then returns at once.
        /// </summary>
        private void timertimeout_Tick(object sender, EventArgs e)
        {
            timertimeout.Stop();
            if (eState == RunState.Single)              // Single shot, time to move on 
                eState = RunState.SingleTimeout;
            else if (eState == RunState.SequenceEstablishConnection)
                eState = RunState.TimeoutEstablishConnection;
            else if (eState == RunState.SequenceEstablishPairing)
                eState = RunState.TimeoutEstablishPairing;
            else
                eState = RunState.Off;                  // Turn timer off
            GoToNextState();
        }

        #region Boiler plate logging/invoke

        /// <summary>
        /// Adds a line to the log from any thread. Calls from other threads use Invoke and wait
        /// until the UI thread has written the line.
        /// </summary>
        private void WriteToLog(string strMessage)
        {
            if (this.InvokeRequired)
            {
                UpdateUiDelegate uiDel = new UpdateUiDelegate(DisplayLogMessage);
                this.Invoke(uiDel, new Object[] { strMessage });
            }
            else
            {
                DisplayLogMessage(strMessage);
            }
        }

        private void DisplayLogMessage(string strMessage)
        {
            try
            {
                if (tbLog.Text.Length > 32000)
                {
                    // If more than 32000 chars in log, clean out the older half
                    int nCount = tbLog.Lines.Length;
                    int nLength = tbLog.Text.Length;
                    int nChars = tbLog.GetFirstCharIndexFromLine(nCount / 2);

                    int nCharsLeftToCopy = nLength - nChars;
                    tbLog.Text = tbLog.Text.Remove(nChars, nCharsLeftToCopy);
                    tbLog.Text = "Auto Cleared Log\r\n" + tbLog.Text;
                }
            }
            catch
            {
                tbLog.Text = "";
            }

            // Prepend the message to the log
            tbLog.Text = DateTime.Now.ToShortDateString() + "," + DateTime.Now.ToLongTimeString() + ":" + strMessage + 
                                    "\r\n" + tbLog.Text;
        }
        #endregion


        /// <summary>
        /// Decides what to send next from eState and eLastMessageSent. It is called after a reply,
        /// after a timeout and when the discard wait ends. On a timeout it first maps the Timeout
        /// state back to its sequence state, or SingleTimeout to Off, then retries or gives up per
        /// command. Otherwise Off does nothing, Single re-sends the recorded command, and a
        /// sequence state waits 75 ms and re-sends it. Monitor values send nothing, leaving
        /// progress to incoming lines and timerSequence.
        /// </summary>
        private void GoToNextState()
        {
            if ((eState == RunState.TimeoutEstablishConnection) ||      // Will go to next connection state
                (eState == RunState.TimeoutEstablishPairing) ||         // Will go to next connection state
                (eState == RunState.SingleTimeout))                     // Stops sequencing, no more connection state
            {
                if (eState == RunState.TimeoutEstablishConnection)
                    eState = RunState.SequenceEstablishConnection;
                else if (eState == RunState.TimeoutEstablishPairing)
                    eState = RunState.SequenceEstablishPairing;
                else
                    eState = RunState.Off;

                switch (eLastMessageSent)
                {
                case SiLabsMessageType.None:
                    if ((eState == RunState.SequenceEstablishConnection) || (eState == RunState.SequenceEstablishPairing))
                        RequestData(SiLabsMessageType.None);
                    break;
                // The presence command counts its attempts in nEstablishCommandCount. The first
                // send after the discard wait takes it to 1, and timeouts take it to 2 and then 3.
                // The timeout that finds it at 3 gives up, so "#11:00BF" goes out three times,
                // with 2000 ms waits, before the not-connected message.
                case SiLabsMessageType.Establish_Ed3_Presence:
                    WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
                    if (eState == RunState.SequenceEstablishConnection)
                    {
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

                // AT Reset gets the same three-attempt limit in either sequence state. Giving up
                // here only clears the recorded command: no message is shown and eState stays in
                // its sequence state.
                case SiLabsMessageType.ResetKcDevice:
                    WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent.ToString());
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

                // These single commands are not retried after a timeout; they log it and stop the
                // machine.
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

                // Any other recorded value, such as MonitorForConnectionSuccess, logs an unknown
                // timeout. In the connection sequence it also clears the recorded command.
                default:
                    WriteToLog("Timeout occurred waiting for response to Unknown");
                    if (eState == RunState.SequenceEstablishConnection)
                        RequestData(SiLabsMessageType.None);
                    break;
                }
            }
            else
            {
                if (eState == RunState.Off)
                {
                    return;
                }
                else if (eState == RunState.Single)
                {
                    // Single mode re-sends the recorded command as it stands, so a reply handler
                    // that leaves eLastMessageSent unchanged causes the same command again. The
                    // monitor values send nothing.
                    switch (eLastMessageSent)
                    {
                    case SiLabsMessageType.MonitorForConnectionSuccess:
                        break;
                    case SiLabsMessageType.MonitorForDiscoverySuccess:
                        break;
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
                    case SiLabsMessageType.None:
                    default:
                        eState = RunState.Off;  // Shut down monitoring hole
                        RequestData(SiLabsMessageType.None);
                        break;
                    }
                }
                else
                {
                    // Sequence states hold the UI thread for 75 ms before the next command is
                    // written.
                    System.Threading.Thread.Sleep(75);
                    switch (eLastMessageSent)
                    {
                    case SiLabsMessageType.None:
                        RequestData(SiLabsMessageType.None);
                        break;
                    // The reply path shares this counter with the timeout path. A reply that is
                    // not recognised and a timeout therefore each use up one of the three
                    // attempts.
                    case SiLabsMessageType.Establish_Ed3_Presence:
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
                    // In the connection sequence AT Reset is limited to three attempts. In pairing
                    // it is re-sent without a count, as happens after an AutoConnect-disabled
                    // reply.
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
                        else if (eState == RunState.SequenceEstablishPairing)
                        {
                            RequestData(SiLabsMessageType.ResetKcDevice);
                        }
                        break;
                    // The monitor values send nothing. After "-> [Reset]", the dongle's own lines
                    // and timerSequence decide what happens next.
                    case SiLabsMessageType.MonitorForConnectionSuccess:
                        break;
                    case SiLabsMessageType.MonitorForDiscoverySuccess:
                        break;
                    // Any other value in a sequence state, such as VerboseOn or BypassMode, clears
                    // the recorded command without sending.
                    default:
                        RequestData(SiLabsMessageType.None);
                        break;
                    }
                }
            }
        }

        /********************************************************************/
        // Request Data - Use to send a serial port command.
        /********************************************************************/
        private void RequestData(SiLabsMessageType eNewMsgType)    // Call with SiLabsMessageType.None to stop
        {
            // The command is recorded before it is written, so ProcessCmd decodes the reply
            // against it. None only clears the record and sends nothing.
            if (eNewMsgType != SiLabsMessageType.None)
            {   //  Normal call      
                eLastMessageSent = eNewMsgType;
                CreateAndSendMessage(eNewMsgType);
            }
            else
            {
                eLastMessageSent = SiLabsMessageType.None;
            }
        }

        /// <summary>
        /// Maps a message type to its text command and writes it if the port is open. Types with no
        /// text of their own fall back to "AT\r"; EnableAutoConnect is one of them. Before writing,
        /// it clears bDiscardData so the next complete line is decoded as the reply, and arms a
        /// 2000 ms timeout that ProcessCmd cancels on any line. A write failure is reported in a
        /// message box, not the log.
        /// </summary>
        private void CreateAndSendMessage(SiLabsMessageType eMsgType)
        {
            try
            {
                string strCmd = "AT\r";
                switch (eMsgType)
                {
                case SiLabsMessageType.Establish_Ed3_Presence:      // Check for good rx data, will respond AT in bluetooth mode
                    strCmd = "#11:00BF\r";
                    break;
                case SiLabsMessageType.ResetKcDevice:               // Send AT Reset will reset KC bluetooth if bluetooth is connected
                    strCmd = "AT Reset\r";
                    break;
                case SiLabsMessageType.ShowSettings:                // DBG-will report the bluetooth mode and bluetooth connection status 
                    strCmd = "AT ShowSettings\r";
                    break;
                case SiLabsMessageType.CmdMode:                     // Place the bluetooth into command mode
                    strCmd = "~~~~~1\r";
                    break;
                case SiLabsMessageType.BypassMode:                  // Place the bluetooth into bypass mode
                                                                    // AT bypass not allowed unless connected
                    strCmd = "AT Bypass\r";                         // will reset if is connected
                    break;
                case SiLabsMessageType.DisableAutoConnect:          // Disables the automatic connection to last connected device (ED3)
                    strCmd = "AT AutoConnect d\r";
                    break;
                case SiLabsMessageType.VerboseOn:                   // When sending data to EDILab, use verbose on
                    strCmd = "AT Verbose e\r";
                    break;
                case SiLabsMessageType.VerboseOff:                  // Turn verbose off
                    strCmd = "AT Verbose d\r";
                    break;
                case SiLabsMessageType.DiscoverDevices:             // Scan for AT devices, use when placing into command mode before connection
                    strCmd = "AT Discovery\r";
                    break;
                case SiLabsMessageType.EnableAutoConnect:           // Enables the automatic connection to last connected device (ED3) - usually part of ED3 connection sequence
                    break;
                case SiLabsMessageType.None:
                default:
                    break;                      // Should not get here
                }

                if (serialPort1.IsOpen)
                {
                    WriteToLog("Tx:" + strCmd);
                    bDiscardData = false;
                    // The interval is set on every send, replacing the designer's 500 ms.
                    timertimeout.Interval = 2000;
                    timertimeout.Start();
                    serialPort1.Write(strCmd);
                }
                else
                {
                    WriteToLog("Error:Data not sent Port Closed");
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error Sending Message: " + exc.Message);
            }
        }

        /// <summary>
        /// The ten-second monitor re-arms itself only while in the connection sequence. There it
        /// gives MonitorForConnectionSuccess three ticks, about 30 seconds, before the attempt is
        /// abandoned. In Off it logs, clears the recorded command and stays stopped; in any other
        /// state it simply stays stopped.
        /// </summary>
        private void timerSequence_Tick(object sender, EventArgs e)
        {
            timerSequence.Stop();
            if (eState == RunState.SequenceEstablishConnection)
            {
                WriteToLog("Monitor: Run = Establish Connection, last Msg " + eLastMessageSent.ToString());
                timerSequence.Start();

                // Have been unsucessful after a few goes, so display

                if (eLastMessageSent == SiLabsMessageType.MonitorForConnectionSuccess)
                {
                    nAtZvMonitorForSuccessCount++;
                    if (nAtZvMonitorForSuccessCount >= 3)
                    {
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                        WriteToLog("Connection to ED3 Not established.");
                        WriteToStatusMsg("Connection to ED3 Not established.  Check if ED3 is bluetooth connected on ED3");
                        DisplayNotConnected();
                    }
                }
            }
            else
            {
                if (eState == RunState.Off)
                {
                    WriteToLog("Monitor: Run = Off, last Msg " + eLastMessageSent.ToString());
                    eLastMessageSent = SiLabsMessageType.None;
                }
            }
        }

        /// <summary>
        /// Closing for any reason shuts the port and sets DialogResult to OK, whatever the outcome
        /// of the connection attempt.
        /// </summary>
        private void FormAutoConnect_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClosePort();
            DialogResult = DialogResult.OK;     // Return connection established ok for opening port
        }

        /// <summary>
        /// Called by the Close Port button, by the success and failure handlers and by form
        /// closing. It stops both command timers, clears the state and closes an open port on a new
        /// thread, so this method returns without waiting for the close. Exceptions are ignored.
        /// </summary>
        public void ClosePort()
        {
            try
            {
                timerSequence.Stop();   // stop bluetooth discovery/logon sequences
                timertimeout.Stop();
                eState = RunState.Off;
                eLastMessageSent = SiLabsMessageType.None;
                if (serialPort1.IsOpen)
                {
                    Thread threadClosePort = new Thread(CloseSerialOnExit);  // Start it off another thread
                    threadClosePort.Start();                                 // and thread now completes
                }
            }
            catch
            { ;  }
        }

        // Always called on a new thread, not the UI thread
        private void CloseSerialOnExit()
        {
            try
            {
                // The "Port Closed" log line from this thread goes through Invoke, so it appears
                // only once the UI thread handles it.
                serialPort1.Close();
                WriteToLog ("Port Closed");
            }
            catch
            {
                ; // May have already been closed
            }
        }
        
        /// <summary>
        /// Returns everything currently buffered as text, or an empty string when nothing is
        /// waiting.
        /// </summary>
        private void InputFromPort(out string strBuf)
        {
            if (serialPort1.BytesToRead > 0)
            {
                strBuf = serialPort1.ReadExisting();	// Read all 
            }
            else
            {
                strBuf = "";
            }
        }

        /// <summary>
        /// Runs on the serial port's event thread. It appends the new text, minus LF characters, to
        /// strCmdBuf and peels off each CR-terminated line. Empty lines are dropped, and a trailing
        /// fragment stays for the next event. For "AB\rCD" the line "AB" is processed and "CD"
        /// waits; for "\r\rX\r" both leading CRs are removed, then "X" is processed. Each line
        /// reaches ProcessCmd through Invoke, which waits until it has finished.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs ea)
        {
            string strBuf;
            int nChars = -1;
            string strMsg="";

            try 
            {
                switch (ea.EventType)
                { 
                    case SerialData.Chars:				// Byte(s) in queue
                        try
                        {
                            InputFromPort(out strBuf);	// Read it
                            strBuf = strBuf.Replace("\n", "");	// Remove all LFs - they will get in in  1k byte blocks (on some firmware)
                            strCmdBuf += strBuf;			// Add to buffer                        

                            do
                            {
                                nChars = strCmdBuf.IndexOf('\r');           // Check for legal modbus-ascii msg
                                if (nChars >= 0)                            // Is there a CR in the buffer
                                {
                                    string msg = "";                        
                                    if (nChars > 0)
                                    {
                                        msg = strCmdBuf.Substring (0, nChars);  // Extract message to <CR>
                                        // Only the message text is removed here, leaving its CR at
                                        // the front. The next pass of the loop finds that CR at
                                        // index 0 and removes it.
                                        strCmdBuf = strCmdBuf.Remove(0, msg.Length);    // Remove this message from the buffer

                                        InvokeCommandProcessing(msg); // A legal modbus-ascii msg, extracted, so process it
                                    }
                                    else
                                    {
                                        strCmdBuf = strCmdBuf.Remove(0, 1); // Remove <CR> from buffer
                                    }
                                    nChars = strCmdBuf.IndexOf('\r');           // Check for more than one CR in buffer which will break system, if two CR in buffer 
                                }                                               // data would not be read since first read would not decode (no SOM for mbus-ascii), and buffer still non-empty, returns immediately
                            } while (nChars >= 0);
                        }
                        catch
                        {

                        }
                        break;
                    // EOF and other event types are only logged.
                    case SerialData.Eof:   				// Eof character?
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
                throw;					// Generate error so form knows uart is invalid
            }
        }

        /// <summary>
        /// Hands one line to ProcessCmd on the UI thread, so the state fields and timers change on
        /// the same thread as the timer ticks.
        /// </summary>
        private void InvokeCommandProcessing(string strMsg)
        {
            if (this.InvokeRequired)
            {
                UpdateUiDelegate uiDel = new UpdateUiDelegate(ProcessCmd);
                this.Invoke(uiDel, new Object[] { strMsg });
            }
            else
            {
                ProcessCmd(strMsg);
            }
        }

        // Always called by UI thread better access than SerialProcess (new thread)
        private void ProcessCmd(string strCmd)
        {
            // Any line, decoded or not, cancels the pending reply timeout. When bDiscardData is
            // false, the line is the reply to eLastMessageSent and is decoded in an active state.
            // When it is true, the line is unsolicited output, acted on only while monitoring for
            // connection success or settings. The handlers below change eState and
            // eLastMessageSent but never send; the closing GoToNextState call does the sending.
            timertimeout.Stop();
            if (bDiscardData == false)
            {
                if ((eState == RunState.SequenceEstablishConnection) || 
                    (eState == RunState.SequenceEstablishPairing) || 
                    (eState == RunState.Single))
                {   // Active state, what is state waiting for
                    switch (eLastMessageSent)
                    {
                    case SiLabsMessageType.None:
                        WriteToLog("Data message type of " + eLastMessageSent.ToString() + " received - not decoded");
                        break;
                    case SiLabsMessageType.Establish_Ed3_Presence:      // Waiting for data or AT reset
                        // A reply starting "*11:" means the ED3 answered the presence command. The
                        // machine stops and the success box is shown, which also closes the port
                        // and the form.
                        if (strCmd.StartsWith("*11:"))
                        {
                            WriteToLog("Message Rx, starts with *11, ED3 is connected: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                            nEstablishCommandCount = 0;
                            WriteToStatusMsg("ED3 is connected");
                            DisplayConnectedOK();
                            // Display establish connection successful
                        }
                        else if (strCmd.StartsWith("-> ErrNoAtPrefix"))
                        {
                            WriteToLog("Message Rx, starts with '-> ErrNoAtPrefix', ED3 not connected, going to try AT Reset: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.ResetKcDevice;
                            // The count is zeroed so that the AT Reset attempts get their own
                            // limit of three.
                            nEstablishCommandCount = 0;
                        }
                        else
                        {
                            // An unrecognised reply leaves the record unchanged, so the closing
                            // GoToNextState retries the presence command and uses up one attempt.
                            WriteToLog("Error-Data is invalid - not decoded: " + strCmd);
                        }
                        break;
                    case SiLabsMessageType.ResetKcDevice:               // Waiting for Reset response
                        if (strCmd.StartsWith("-> [Reset]"))
                        {
                            WriteToLog("Message Rx, starts with '-> [Reset]', Reset Acknowledged: " + strCmd);
                            // After an acknowledged reset, both sequence states switch to
                            // MonitorForConnectionSuccess with all counters zeroed. Nothing more
                            // is sent, and the dongle's later lines are read by the monitor branch
                            // below.
                            if (eState == RunState.SequenceEstablishConnection)
                            {
                                eLastMessageSent = SiLabsMessageType.MonitorForConnectionSuccess;
                                nEstablishCommandCount = 0;
                                nAtZvMonitorForSuccessCount = 0;         // Start counting after being told to monitor for success
                                nAtZvMonitorForFailCount = 0;
                            }
                            else if (eState == RunState.SequenceEstablishPairing)
                            {
                                eLastMessageSent = SiLabsMessageType.MonitorForConnectionSuccess;
                                nEstablishCommandCount = 0;
                                nAtZvMonitorForSuccessCount = 0;         // Start counting after being told to monitor for success
                                nAtZvMonitorForFailCount = 0;
                            }
                            else 
                            {
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                        }
                        else if (strCmd.StartsWith("-> ErrUnknownCmd"))   // Probably in bypass mode, will need to go via cmd mode
                        {
                            WriteToLog("Message Rx, starts with '-> ErrUnknownCmd', AT Reset not accepted: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                        else                                            // Don't know Message type
                        {
                            WriteToLog("Error-unexpected response - not decoded: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                        break;
                    // Only the first settings line is decoded here. It leaves eLastMessageSent as
                    // ShowSettings, so later lines reach the settings branch of the monitor path
                    // until "-> [EndSettings]".
                    case SiLabsMessageType.ShowSettings:                // Waiting for settings response - not used UI, used for debug
                        if (strCmd.StartsWith("-> [Settings]"))
                        {
                            WriteToLog("Message Rx, starts with '-> [Settings]', Show Settings Acknowledged: " + strCmd);
                            eState = RunState.Off;
                        }
                        else if (strCmd.StartsWith("-> ErrUnknownCmd"))   // Probably in bypass mode, will need to go via cmd mode
                        {
                            WriteToLog("Message Rx, starts with '-> ErrUnknownCmd', Show Settings not accepted: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                        else                                            // Don't know Message type
                        {
                            WriteToLog("Error-unexpected response - not decoded: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                        break;
                    // A CmdMode reply that matches neither form changes nothing, so in a sequence
                    // state the closing GoToNextState sends "~~~~~1" again. In pairing, either
                    // recognised form moves on to disabling auto-connect.
                    case SiLabsMessageType.CmdMode:                    // Waiting for Cmd mode response, 
                        if (strCmd.StartsWith("-> ErrNoAtPrefix"))    
                        {
                            WriteToLog("Command Mode: Already in Command Mode");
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
                    case SiLabsMessageType.BypassMode:                  // Waiting for bypass mode response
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
                        // Every bypass reply ends the same way: the record is cleared and the
                        // machine stops.
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.VerboseOn:                   // Waiting for Verbose on Response
                        WriteToLog("Verbose On: " + strCmd);
                        eState = RunState.Off;
                        eLastMessageSent = SiLabsMessageType.None;
                        break;
                    // In pairing, the exact reply "-> AutoConnect Disabled" moves on to AT Reset.
                    // Any other text stops the machine.
                    case SiLabsMessageType.DisableAutoConnect:          // Waiting for auto connect disable response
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
                                eLastMessageSent = SiLabsMessageType.ResetKcDevice;     // Force reconnect after disable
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
                    case SiLabsMessageType.EnableAutoConnect:          // Waiting for auto connect enable response
                        if (strCmd.StartsWith("-> ErrUnknownCmd"))
                        {
                            WriteToLog("EnableAutoConnect : Failed - Unknown Command");
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                        }
                        else if (strCmd.StartsWith("-> AutoConnect"))
                        {
                            WriteToLog("EnableAutoConnect: Acknowledged " + strCmd);
                            if (eState == RunState.Single)  // Will need to reboot, enter idle countdown to start again
                            {
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            else
                            {
                                eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;    // Wait and see if enabled connect moves to command mode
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
                    case SiLabsMessageType.VerboseOff:                  // Waiting for Verbose off Response
                        WriteToLog("Verbose Off: " + strCmd);
                        eState = RunState.Off;
                        eLastMessageSent = SiLabsMessageType.None;
                        break;
                    // An acknowledged discovery moves to MonitorForDiscoverySuccess, for which
                    // GoToNextState sends nothing. The lines that follow fall to the catch-all
                    // discard branch below.
                    case SiLabsMessageType.DiscoverDevices:             // Waiting for responsed to discover devices command
                        if (strCmd.StartsWith("-> ErrUnknownCmd"))
                        {
                            WriteToLog("Discover Devices: Error command not recognised");
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                        }
                        else if (strCmd.StartsWith("-> [Discovery]"))
                        {
                            WriteToLog("Discovery Mode: Acknowledged: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.MonitorForDiscoverySuccess;    // Wait and see if enabled connect moves to command mode
                            nAtZvMonitorForSuccessCount = 0;         // Start counting after being told to monitor for success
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
                bDiscardData = true;        // Start discarding data again, since timer may not have completedd when reset sent, so data
            }                               // after reset sent, but before discard completed
            else // bDiscardData true
            {
                // Monitor
                if (eLastMessageSent == SiLabsMessageType.MonitorForConnectionSuccess)
                {
                    // Monitoring in the connection sequence reads the dongle's own reports after
                    // the reset. "-> [BypassMode]" sends the presence command again with a fresh
                    // count. The tenth "-> ConnectFail", or any "-> [EndAutoConnect]", ends the
                    // attempt with the failure box.
                    if (eState == RunState.SequenceEstablishConnection)
                    {
                        if (strCmd.StartsWith("-> [BypassMode]"))  // ED3 Connection should now be enabled, data passes unconditionally
                        {
                            WriteToLog("Reboot Complete, entered Bypass Mode: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;    // Wait and see if enabled connect moves to command mode
                            nEstablishCommandCount = 0;
                        }
                        else if (strCmd.StartsWith ("-> ConnectFail"))    // Connection last attempt failed, 
                        {
                            WriteToLog("Reboot Complete, Bypass Mode Failed: " + strCmd);
                            // Failures one to nine only update the status text. The tenth zeroes
                            // the count, stops the machine and shows the failure.
                            nAtZvMonitorForFailCount++;
                            if (nAtZvMonitorForFailCount >= 10)
                            {
                                nAtZvMonitorForFailCount = 0;
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                                WriteToLog("Connection to instrument has been unsucessful: " + strCmd);
                                WriteToLog("Please turn ED3 on/off and try again");
                                WriteToStatusMsg("Connection to instrument has been unsucessful. Please turn ED3 on/off and try again");

                                DisplayNotConnected();         // Display timeout Failed bluetooth connection            
                            }
                            else
                            {
                                WriteToLog("Discarding data (1)..." + strCmd);
                                WriteToStatusMsg("Auto Connect Failure, trying again...");
                                // Discard data, connect to ED3 may be in progress.
                            }
                        }
                        else if (strCmd.StartsWith("-> [EndAutoConnect]")) // connection unsucessful, 
                        {
                            // Discard data, connect to ED3 may be in progress.
                            nAtZvMonitorForFailCount = 0;
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                            WriteToLog("Connection failed.." + strCmd);
                            WriteToLog("Connection to instrument has been unsucessful");
                            WriteToLog("Please turn ED3 on/off and try again");
                            WriteToStatusMsg("Connection to ED3 has been unsucessful. Please turn ED3 on/off and try again");
                            DisplayNotConnected();         // Display timeout Failed bluetooth connection            
                        }
                        else                                                // Don't know Message type
                        {

                            WriteToLog("Discarding data (2)..." + strCmd);  
                            // Shows the last space-separated word of the line in the status bar,
                            // space included: "-> a b" gives " b". A line with no space is shown
                            // whole.
                            int nSpace = Math.Max(strCmd.LastIndexOf(' '), 0);
                            WriteToStatusMsg("Attemptting to Auto Connect to " + strCmd.Substring (nSpace, strCmd.Length - nSpace) + "...");
                            // Discard data, connect to ED3 may be in progress.
                        }
                    }
                    else if (eState == RunState.SequenceEstablishPairing)
                    {
                        // In pairing, "-> [CommandMode]" records DiscoverDevices. The closing
                        // GoToNextState then sends "AT Discovery\r" straight away.
                        if (strCmd.StartsWith("-> [CommandMode]"))
                        {
                            WriteToLog("Reboot Complete: " + strCmd);
                            eLastMessageSent = SiLabsMessageType.DiscoverDevices;    // Wait and see if discovery present
                        }

                        else                                                // Don't know Message type
                        {
                            WriteToLog("Discarding data (3)..." + strCmd);
                            // Discard data, paring cannot complete.
                        }
                    }
                }
                else if (eLastMessageSent == SiLabsMessageType.ShowSettings)
                {
                    // Every line is logged while settings are being monitored; "-> [EndSettings]"
                    // clears the record and stops the machine.
                    WriteToLog("Settings: " + strCmd);
                    if (strCmd.StartsWith("-> [EndSettings]"))
                    {
                        WriteToLog("Show Settings Complete");
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                    }
                }

                else                                    // Don't know Message type, and state does not matter
                {
                    WriteToLog("Discarding data (4)..." + strCmd);
                    // Discard data, connect to ED3 may be in progress.
                }
            }
            // Runs after every line, including discarded ones, except while the discard wait after
            // the port opens runs: its last tick starts the sequence. In a sequence state it pauses
            // and then re-sends whatever command eLastMessageSent now names. Setting that field in
            // the switch above is therefore how a reply picks the next command: ErrNoAtPrefix sets
            // ResetKcDevice, so "AT Reset" goes out next.
            if (!timerDiscardData.Enabled)
                GoToNextState();
        }


        // This function triggered by COM Port dropping - if unplugged
        private void serialPort1_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Each serial error type is logged with its own text; the connection state and the
            // port are left as they are.
            string strMsg = "";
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
                // Lost bluetooth connection
                WriteToLog(strMsg);
            }
        }

        /// <summary>
        /// Stops the sequence and closes the port while leaving the form open.
        /// </summary>
        private void btnClosePort_Click(object sender, EventArgs e)
        {
            ClosePort();
        }

        /// <summary>
        /// Clears the status label and starts a fresh search and connection sequence. Pressing it
        /// while a sequence runs starts over, since the search closes the port and OpenSerialPort
        /// stops the command timers.
        /// </summary>
        private void btnConnectEd3_Click(object sender, EventArgs e)
        {
            lblMsg.Text = "";
            EstablishEd3Connection();
        }

        /// <summary>
        /// Shows success on the UI thread, using Invoke when called from another thread. ProcessCmd
        /// already runs on the UI thread, so the direct call is the usual path.
        /// </summary>
        private void DisplayConnectedOK()
        {
            if (this.InvokeRequired)
            {
                MethodInvoker uiDel = new MethodInvoker(ShowConnectedOK);
                this.Invoke(uiDel);
            }
            else
            {
                ShowConnectedOK();
            }
        }

        /// <summary>
        /// After the box is dismissed, the port is closed and the form closes, which runs
        /// FormClosing and so ClosePort a second time.
        /// </summary>
        private void ShowConnectedOK()
        {
            lblMsg.Text = "ED3 Connected OK";
            MessageBox.Show(this, "ED3 Device Connected OK", "ED3 Connection", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            ClosePort();
            Close ();
        }

        private void DisplayNotConnected()
        {
            if (this.InvokeRequired)
            {
                MethodInvoker uiDel = new MethodInvoker(ShowNotConnected);
                this.Invoke(uiDel);
            }
            else
            {
                ShowNotConnected();
            }
        }
        /// <summary>
        /// Failure leaves the form open while the port closes, so the user can retry with the
        /// Connect button.
        /// </summary>
        private void ShowNotConnected()
        {
            WriteToStatusMsg("Failed to connect to ED3");
            ClosePort();
            MessageBox.Show(this, "Failed to connect to ED3", "ED3 Connection", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
}
    #endregion
}
