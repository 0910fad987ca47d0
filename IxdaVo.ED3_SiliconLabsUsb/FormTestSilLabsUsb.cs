/*
 * Runs a Windows Forms test panel that finds ED3 dongles through SilLabsUsbChipWrap and the
 * registry, then exchanges '\r'-ended text commands with the chosen COM port. Buttons either send
 * one command in the Single state or start a connect or pairing sequence. Every command is sent by
 * GoToNextState through RequestData, which reads eState and eLastMessageSent to choose it.
 * serialPort1_DataReceived splits incoming text into lines and hands each to ProcessCmd on the UI
 * thread; ProcessCmd matches the line against the last command, updates the same two fields and
 * calls GoToNextState again. Three timers drive the rest: timerDiscardData drops lines for about 3
 * s after the port opens, timertimeout turns a missing reply into a Timeout state after 2 s, and
 * timerSequence checks every 10 s whether a waiting step has run too long.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace IxdaVo.ED3_SiliconLabsUsb
{
    /// <summary>
    /// The state fields below are read and written on the UI thread, apart from strCmdBuf, which
    /// only serialPort1_DataReceived touches. The serial handlers reach the log and ProcessCmd
    /// through Invoke whenever InvokeRequired is true. eLastMessageSent doubles as the next step to
    /// send. A handler that sets it and leaves eState in a sequence therefore causes that command
    /// to go out on the next GoToNextState.
    /// </summary>
    public class FormTestSilLabsUsb : Form
    {
        #region Local Data
        /// <summary>
        /// Filled by GetDeviceData in button1_Click. It keeps only dongles whose device product
        /// string starts with 'ED3' and whose COM port could be read from the registry. It is
        /// passed to FormConnections when more than one is found.
        /// </summary>
        List<SilLabsUsbInfo> Ed3Interfaces = new List<SilLabsUsbInfo>();
        /// <summary>
        /// Holds the last command sent, but handlers also set it to the step to send next, since
        /// GoToNextState switches on it. The Monitor values mean nothing is sent and unsolicited
        /// lines are awaited. None means no reply or step is pending.
        /// </summary>
        SiLabsMessageType eLastMessageSent;
        /// <summary>
        /// Holds Off, Single, the two sequence states, or one of the three Timeout states.
        /// timertimeout_Tick sets a Timeout state, and GoToNextState at once turns it back into the
        /// matching running state, or into Off for Single.
        /// </summary>
        RunState eState;
        /// <summary>
        /// False only between a send in CreateAndSendMessage and the next complete line, which
        /// ProcessCmd then decodes as the reply. While true, lines are only examined by the monitor
        /// branches keyed on eLastMessageSent. It starts true, so data arriving before any send is
        /// never taken as a reply.
        /// </summary>
        bool bDiscardData = true;
        /// <summary>
        /// Address inserted into the 'AT AutoConnect e' command. It is set from the combo box, from
        /// FormDevices after discovery, or to a fixed value by btnEnableInvalidAutoConnect_Click.
        /// </summary>
        string strEd3Address = "";
        /// <summary>
        /// Received text, with '\n' removed, that has not yet reached a '\r'. A partial line stays
        /// here until a later DataReceived event completes it.
        /// </summary>
        string strCmdBuf;
        /// <summary>
        /// Retry counter for Establish_Ed3_Presence and, in the connect sequence, ResetKcDevice. It
        /// is raised before each send; once it reaches 3 it is reset to 0 and that step is dropped.
        /// </summary>
        int nEstablishCommandCount;
        /// <summary>
        /// Counts timerSequence ticks spent in a Monitor step. Three ticks end the connect wait and
        /// five end the discovery wait. It is reset to 0 whenever a Reset or Discovery is
        /// acknowledged.
        /// </summary>
        int nAtZvMonitorForSuccessCount;
        /// <summary>
        /// Counts '-&gt; ConnectFail' lines while the connect sequence waits after a reset; the
        /// tenth one stops the sequence.
        /// </summary>
        int nAtZvMonitorForFailCount;
        /// <summary>
        /// Device count parsed from the '-&gt; Found' line during discovery; it is 0 when that line
        /// cannot be parsed.
        /// </summary>
        int nNumOfDiscoveredDevices;
        /// <summary>
        /// Counts '-&gt; Device' lines seen during discovery. It is reset when a '-&gt; Found' line
        /// arrives or when discovery is started from its button.
        /// </summary>
        int nDevicesDecoded;
        /// <summary>
        /// Ticks of timerDiscardData since a sequence opened the port; the third tick ends the
        /// discard wait.
        /// </summary>
        int nDiscardTimerCount;
        #endregion

        /// <summary>
        /// Signature shared by DisplayLogMessage and ProcessCmd, so WriteToLog and
        /// InvokeCommandProcessing can marshal either one to the UI thread with Invoke.
        /// </summary>
        private delegate void UpdateUiDelegate(string strMsg);

        #region Constructor
        /// <summary>
        /// InitializeComponent must run first, because it creates serialPort1, the timers and every
        /// control the other members use. The line buffer then starts empty, with no command
        /// pending and the state Off.
        /// </summary>
        public FormTestSilLabsUsb()
        {
            InitializeComponent();

            strCmdBuf = "";
            eLastMessageSent = SiLabsMessageType.None;
            eState = RunState.Off;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Closes any open port, logs each dongle GetDeviceData returns and copies a COM port
        /// number into nudComPort, which OpenSerialPort reads on the next open. With more than one
        /// dongle the user picks one in FormConnections, and cancelling leaves nudComPort
        /// unchanged. nudComPort accepts only 1 to 1000, so a port number outside that range throws
        /// from the Value setter.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // close the port
            if (serialPort1.IsOpen == true)
            {
                serialPort1.Close();
            }

            // find the address of the ED3 interface connected (if one exists)
            WriteToLog("Searching for ED3 KC Dongle Interface...");
            Ed3Interfaces = GetDeviceData();
            if (Ed3Interfaces.Count == 0)
            {
                WriteToLog("No ED3 Dongle Found");
                return;
            }
            if (Ed3Interfaces.Count == 1)
            {
                WriteToLog("Single ED3 Dongle Found");
            }
            else
            {
                WriteToLog("Multiple ED3 Dongles Found");
            }

            string strlog;
            foreach (SilLabsUsbInfo silusbinfo in Ed3Interfaces)
            {
                strlog = "";
                strlog += "\r\nProduct: " + silusbinfo.ProductString + "\r\n";
                strlog += "Serial No: " + silusbinfo.SerialNoString + "\r\n";
                strlog += "VID_PID: " + silusbinfo.Vid_Pid + "\r\n";
                strlog += "COM Port: " + silusbinfo.PortNum + "\r\n";
                WriteToLog(strlog);
            }
            if (Ed3Interfaces.Count > 1)
            {
                FormConnections frm = new FormConnections();
                frm.InterfaceList = Ed3Interfaces;
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    nudComPort.Value = frm.ComPort();
                }
                frm.Dispose();
            }
            else
            {
                nudComPort.Value = Ed3Interfaces[0].PortNum;
            }
        }
        /// <summary>
        /// Asks SilLabsUsbChipWrap how many devices are attached, then reads each index's full-path
        /// product string and its device product string. A device is kept only if the calls return
        /// CP210x_SUCCESS, its device product string starts with 'ED3' and GetEd3DongleComPort
        /// returns a port other than -1. An exception outside the inner try ends the scan and
        /// returns the list built so far, which may be empty.
        /// </summary>
        private List<SilLabsUsbInfo> GetDeviceData()
        {
            int nStatus = SilLabsUsbChipWrap.CP210x_DEVICE_NOT_FOUND;
            IntPtr hDevice = IntPtr.Zero;
            uint nNumDevices = 0;
            List<SilLabsUsbInfo> devices = new List<SilLabsUsbInfo>();
            byte nLength = 0;
            StringBuilder sbProduct = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_DEVICE_STRLEN);
            StringBuilder sbDeviceProduct = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_SERIAL_STRLEN);
            try
            {
                nStatus = SilLabsUsbChipWrap.getNumDevices(ref nNumDevices);
                if (nStatus == SilLabsUsbChipWrap.CP210x_SUCCESS && nNumDevices > 0)
                {
                    for (int ndevice = 0; ndevice < nNumDevices; ndevice++)
                    {
                        SilLabsUsbInfo silusbinfo = new SilLabsUsbInfo();
                        // With CP210x_RETURN_FULL_PATH the returned text is split on '#'. The
                        // second part becomes Vid_Pid and the third the serial number, and
                        // GetEd3DongleComPort uses both as registry key names.
                        nStatus = SilLabsUsbChipWrap.getProductString((uint)ndevice, sbProduct, SilLabsUsbChipWrap.CP210x_RETURN_FULL_PATH);
                        if (nStatus == SilLabsUsbChipWrap.CP210x_SUCCESS)
                        {
                            WriteToLog("Product Id: " + sbProduct.ToString());
                            // the full path holds the vid/pid and serial number separated by '#'
                            string[] strParts = sbProduct.ToString().Split(new char[] { '#' });
                            // A path with fewer than three '#' parts throws here. This line lies
                            // outside the inner try, so the outer catch ends the whole scan and
                            // returns only the devices already added.
                            silusbinfo.SerialNoString = strParts[2];
                            silusbinfo.Vid_Pid = strParts[1];
                            try
                            {
                                // The device is opened only to read its own product string.
                                // Whatever happens inside, finally calls close on hDevice before
                                // the next index is tried.
                                nStatus = SilLabsUsbChipWrap.open((uint)ndevice, ref hDevice);
                                if (nStatus == SilLabsUsbChipWrap.CP210x_SUCCESS)
                                {
                                    nStatus = SilLabsUsbChipWrap.getDeviceProductString(hDevice, sbDeviceProduct, ref nLength, true);
                                    if (nStatus == SilLabsUsbChipWrap.CP210x_SUCCESS && sbDeviceProduct.ToString().StartsWith("ED3"))
                                    {
                                        // An exception from the registry lookup, such as a missing
                                        // key, is swallowed by the empty catch below. That device
                                        // is left out, and the loop moves on to the next index.
                                        int nPort = GetEd3DongleComPort(silusbinfo.Vid_Pid, silusbinfo.SerialNoString);
                                        if (nPort != -1)
                                        {
                                            silusbinfo.ProductString = sbProduct.ToString();
                                            // InterfaceStatus can only hold CP210x_SUCCESS here,
                                            // because no other status reaches this line.
                                            silusbinfo.InterfaceStatus = nStatus;
                                            silusbinfo.PortNum = nPort;
                                            devices.Add(silusbinfo);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                            finally
                            {
                                SilLabsUsbChipWrap.close(hDevice);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return devices;
        }
        /// <summary>
        /// Reads the PortName value under the local machine's System\CurrentControlSet\Enum\USB key
        /// for this vid_pid and serial, and returns it as a number: 'COM12' becomes 12. A value
        /// that does not parse once 'COM' is removed gives -1. OpenSubKey and GetValue return null
        /// for a missing key or value, so either case throws NullReferenceException out of this
        /// method instead of returning -1, and GetDeviceData catches it.
        /// </summary>
        private int GetEd3DongleComPort(string vid_pid, string serial)
        {
            int nPort = -1;
            // the COM port of the dongle is held in the registry under the USB enumeration
            RegistryKey keyLocalMachine = Registry.LocalMachine;
            RegistryKey keySystem = keyLocalMachine.OpenSubKey("System");
            RegistryKey keyUsb = keySystem.OpenSubKey("CurrentControlSet\\Enum\\USB\\");
            string strPath = vid_pid + "\\\\" + serial + "\\\\Device Parameters\\\\";
            RegistryKey keyDevice = keyUsb.OpenSubKey(strPath);
            string strPortName = (string)keyDevice.GetValue("PortName");
            keyDevice.Close();
            keyUsb.Close();
            keySystem.Close();
            // Replace removes every 'COM' in the value, leaving the digits for int.Parse, which
            // also accepts leading or trailing spaces.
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
        private void btnClear_Click(object sender, EventArgs e)
        {
            tbLog.Text = "";
        }
        /// <summary>
        /// The timer is stopped on each tick and restarted only while a sequence is still running,
        /// so the wait lasts three 1000 ms intervals, about 3 s. If the run was stopped or replaced
        /// by a single command in the meantime, the timer stays off. Lines received during the wait
        /// reach ProcessCmd, which logs them as discarded and skips GoToNextState while this timer
        /// is enabled.
        /// </summary>
        private void timerDiscardData_Tick(object sender, EventArgs e)
        {
            timerDiscardData.Stop();
            nDiscardTimerCount += 1;
            WriteToLog("Discarding data tick: " + nDiscardTimerCount);
            if (eState == RunState.SequenceEstablishConnection || eState == RunState.SequenceEstablishPairing)
            {
                if (nDiscardTimerCount >= 3)
                {
                    // time to discard data has expired, start the sequence
                    nDiscardTimerCount = 0;
                    WriteToLog("Discarding data complete, running");
                    // This starts the 10 s watchdog, and the retry count is cleared so the first
                    // send counts as attempt 1. GoToNextState then sends whatever eLastMessageSent
                    // was set to when the run began: Establish_Ed3_Presence for connect, CmdMode
                    // for pairing.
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
        /// Returns to Off with nothing pending. timertimeout and timerDiscardData are left running,
        /// but any later tick of either finds Off. The timeout handler's GoToNextState then returns
        /// at once, and the discard timer is not restarted.
        /// </summary>
        private void btnStopSequence_Click(object sender, EventArgs e)
        {
            WriteToLog("Sequence stopped");
            eState = RunState.Off;
            eLastMessageSent = SiLabsMessageType.None;
            timerSequence.Stop();
            bDiscardData = true;
        }
        /// <summary>
        /// Fires when no complete line arrived within the 2000 ms set by CreateAndSendMessage,
        /// because ProcessCmd stops this timer on any line. Each running state is mapped to its
        /// Timeout partner, so GoToNextState takes its retry-or-stop branch. Any other state
        /// becomes Off, which GoToNextState ignores.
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
        /// Invoke blocks the calling thread until DisplayLogMessage has run on the UI thread, so
        /// lines logged from one serial thread appear in the order they were written.
        /// </summary>
        private void WriteToLog(string strMessage)
        {
            if (InvokeRequired)
            {
                // this is a worker thread so delegate the task
                this.Invoke(new UpdateUiDelegate(DisplayLogMessage), strMessage);
            }
            else
            {
                // this is the UI thread so perform the task
                DisplayLogMessage(strMessage);
            }
        }
        private void DisplayLogMessage(string strMessage)
        {
            int nhalf, nstart, nsize;
            // this is the UI thread so perform the task
            try
            {
                if (tbLog.Text.Length > 32000)
                {
                    // auto log clear
                    // use delete from half to end, this is faster than adding to the text
                    nhalf = tbLog.Lines.Length / 2;
                    nstart = tbLog.GetFirstCharIndexFromLine(nhalf);
                    nsize = tbLog.Text.Length - nstart;
                    tbLog.Text = tbLog.Text.Remove(nstart, nsize);
                    //insert a 'Auto Cleared Log' text
                    tbLog.Text = "Auto Cleared Log" + "\r\n" + tbLog.Text;
                }
            }
            catch
            {
                tbLog.Text = "";
            }

            tbLog.Text =
                DateTime.Now.ToShortDateString() + "," +
                DateTime.Now.ToLongTimeString() + ":" +
                strMessage + "\r\n" +
                tbLog.Text;
        }
        /// <summary>
        /// Called after every processed line except during the discard wait, at the end of that
        /// wait, on timeout and by SendSingleCommand. It sends at most one command through
        /// RequestData. The Monitor types and Off send nothing and leave the next step to incoming
        /// lines or timerSequence. The three branches are: Timeout states (retry or stop), Single
        /// (send the stored command), and the running sequences (send the step ProcessCmd just
        /// chose).
        /// </summary>
        private void GoToNextState()
        {
            // this defines the sequencing of commands to send and responses to expect
            if (eState == RunState.TimeoutEstablishConnection || eState == RunState.TimeoutEstablishPairing || eState == RunState.SingleTimeout)
            {
                // The Timeout state is first turned back into its running state, so the retries
                // below stay in the same sequence and their replies are decoded as sequence
                // replies. SingleTimeout becomes Off, so a timed-out single command is never
                // resent.
                if (eState == RunState.TimeoutEstablishConnection)
                {
                    // run sequence and timerSequence are still fine
                    eState = RunState.SequenceEstablishConnection;
                }
                else if (eState == RunState.TimeoutEstablishPairing)
                {
                    // run sequence and timerSequence are still fine
                    eState = RunState.SequenceEstablishPairing;
                }
                else
                {
                    eState = RunState.Off;
                }
                switch (eLastMessageSent)
                {
                    // send a message and wait for it to timeout or pass/fail
                    case SiLabsMessageType.None:
                        // RequestData(None) sends nothing; it only clears eLastMessageSent.
                        if (eState == RunState.SequenceEstablishConnection || eState == RunState.SequenceEstablishPairing)
                        {
                            RequestData(SiLabsMessageType.None);
                        }
                        break;
                    case SiLabsMessageType.Establish_Ed3_Presence:
                        // Each timeout in the connect sequence resends the presence request while
                        // the count is below 3. The count is 1 after the first send, so two more
                        // tries follow before the sequence turns Off. In the pairing sequence or
                        // after a single send, the timeout is only logged.
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            // only timeout 3 times
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount+=1;
                                RequestData(SiLabsMessageType.Establish_Ed3_Presence);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                WriteToLog("No response from ED3 dongle, please ensure Dongle is connected.");
                                RequestData(SiLabsMessageType.None);
                                eState = RunState.Off;
                            }
                        }
                        break;
                    case SiLabsMessageType.ResetKcDevice:
                        // Resets in either sequence are retried under the same count. When the
                        // count runs out, eLastMessageSent is cleared but eState stays in the
                        // sequence, so timerSequence keeps ticking. A single reset that times out
                        // is only logged, since eState is already Off.
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            // only timeout 3 times waiting for reset to be processed
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount+=1;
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
                            // only timeout 3 times waiting for reset to be processed
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount+=1;
                                RequestData(SiLabsMessageType.ResetKcDevice);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                RequestData(SiLabsMessageType.None);
                            }
                        }
                        break;
                    case SiLabsMessageType.ShowSettings:
                        // Any of these command types that times out ends the current run, whether
                        // sequence or single, by setting eState to Off.
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.CmdMode:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.BypassMode:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.DisableAutoConnect:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.EnableAutoConnect:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.VerboseOn:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.VerboseOff:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.DiscoverDevices:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    case SiLabsMessageType.MonitorForDiscoverySuccess:
                        WriteToLog("Timeout occurred waiting for response to Get " + eLastMessageSent);
                        eState = RunState.Off;
                        break;
                    default:
                        // Types with no case here, such as MonitorForConnectionSuccess, are logged
                        // as Unknown; only in the connect sequence is eLastMessageSent then
                        // cleared.
                        WriteToLog("Timeout occurred waiting for response to Unknown");
                        if (eState == RunState.SequenceEstablishConnection)
                        {
                            RequestData(SiLabsMessageType.None);
                        }
                        break;
                }
            }
            else
            {
                if (eState == RunState.Off)
                {
                    // stop the sequence
                    return;
                }
                else if (eState == RunState.Single)
                {
                    // The type that SendSingleCommand stored is sent here. A decoded reply that
                    // leaves eState at Single and eLastMessageSent unchanged therefore sends the
                    // same command again. MonitorForDiscoverySuccess is reached once ProcessCmd
                    // has moved a single discovery into its listening phase, and then nothing is
                    // sent.
                    switch (eLastMessageSent)
                    {
                        // send a single message and wait for it to timeout or pass/fail
                        case SiLabsMessageType.MonitorForConnectionSuccess:
                            // wait
                            break;
                        case SiLabsMessageType.MonitorForDiscoverySuccess:
                            // wait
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
                            // None, and types with no case such as Establish_Ed3_Presence, end the
                            // single run without sending.
                            eState = RunState.Off;
                            RequestData(SiLabsMessageType.None);
                            break;

                    }
                }
                else
                {
                    // introduced a delay to stop this happening, giving more opportunity to decode data and always better to have data sending working
                    // This sleep runs on the UI thread, so the UI and any serial thread waiting on
                    // Invoke are held for 75 ms before each send.
                    Thread.Sleep(75);
                    // we have received a response
                    switch (eLastMessageSent)
                    {
                        // Nothing is sent and the sequence state stays set. timerSequence then
                        // only logs every 10 s until the run is stopped.
                        case SiLabsMessageType.None:
                            RequestData(SiLabsMessageType.None);
                            break;
                        case SiLabsMessageType.Establish_Ed3_Presence:
                            // Reached at the start of the connect sequence, after
                            // EnableAutoConnect or a '-> [BypassMode]' line makes it the next
                            // step, or after a reply ProcessCmd could not match. With the count at
                            // 0 this sends attempt 1. An unmatched reply sends again until the
                            // count reaches 3, and then the step is dropped.
                            if (nEstablishCommandCount < 3)
                            {
                                nEstablishCommandCount+=1;
                                RequestData(SiLabsMessageType.Establish_Ed3_Presence);
                            }
                            else
                            {
                                nEstablishCommandCount = 0;
                                RequestData(SiLabsMessageType.None);
                            }
                            break;
                        // CmdMode is sent at the start of pairing. It is sent again whenever its
                        // reply matches neither '-> ErrNoAtPrefix' nor '-> [CommandMode]', because
                        // ProcessCmd then changes nothing, and no count limits these resends.
                        case SiLabsMessageType.CmdMode:
                            RequestData(SiLabsMessageType.CmdMode);
                            break;
                        // DisableAutoConnect, DiscoverDevices and EnableAutoConnect are each sent
                        // when ProcessCmd sets them as the next pairing step.
                        case SiLabsMessageType.DisableAutoConnect:
                            RequestData(SiLabsMessageType.DisableAutoConnect);
                            break;
                        case SiLabsMessageType.DiscoverDevices:
                            RequestData(SiLabsMessageType.DiscoverDevices);
                            break;
                        case SiLabsMessageType.EnableAutoConnect:
                            RequestData(SiLabsMessageType.EnableAutoConnect);
                            break;
                        case SiLabsMessageType.ResetKcDevice:
                            // In the connect sequence, ProcessCmd sets this step after '->
                            // ErrNoAtPrefix' with the count at 0, so it goes out as attempt 1. In
                            // pairing it follows '-> AutoConnect Disabled' and is sent without a
                            // count.
                            if (eState == RunState.SequenceEstablishConnection)
                            {
                                // only do reset 3 times whilst waiting for process to complete
                                if (nEstablishCommandCount < 3)
                                {
                                    nEstablishCommandCount+=1;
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
                                // only do reset 3 times whilst waiting for process to complete
                                RequestData(SiLabsMessageType.ResetKcDevice);
                            }
                            break;
                        // While a Monitor type is set nothing is sent; the next step comes from
                        // lines handled in ProcessCmd or from the timerSequence tick limit.
                        case SiLabsMessageType.MonitorForConnectionSuccess:
                            // wait for response to be processed
                            break;
                        case SiLabsMessageType.MonitorForDiscoverySuccess:
                            // wait for response to be processed
                            break;
                        // Types with no case here clear eLastMessageSent and send nothing.
                        default:
                            RequestData(SiLabsMessageType.None);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Every command sent is stored in eLastMessageSent first, so ProcessCmd decodes its reply
        /// against the right type. Asking for None sends nothing and only marks that no reply is
        /// awaited.
        /// </summary>
        private void RequestData(SiLabsMessageType eNewMsgType)
        {
            if (eNewMsgType != SiLabsMessageType.None)
            {
                // remember what we have just sent as it governs what the ED3 Kc Device returns
                eLastMessageSent = eNewMsgType;
                CreateAndSendMessage(eNewMsgType);
            }
            else
            {
                eLastMessageSent = SiLabsMessageType.None;
            }
        }
        /// <summary>
        /// Maps the type to its command text, each ending in '\r', then logs it and writes it to
        /// serialPort1. bDiscardData is cleared and timertimeout is armed for 2000 ms, replacing
        /// the designer's 500, before Write. If Write throws, the message box appears and the
        /// timeout path still runs 2 s later. A closed port is logged and the method returns with
        /// neither step done, so no timeout follows.
        /// </summary>
        private void CreateAndSendMessage(SiLabsMessageType eMsgType)
        {
            try
            {
                // create message from type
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
                    case SiLabsMessageType.EnableAutoConnect://"AT AutoConnect e ED30478E5965 3 10"
                        // The second assignment replaces the first, so the text sent is 'AT
                        // AutoConnect e ' plus strEd3Address plus ' 1000 5'.
                        strMessage = "AT AutoConnect e " + strEd3Address + " 3 10\r";
                        strMessage = "AT AutoConnect e " + strEd3Address + " 1000 5\r";
                        break;
                    case SiLabsMessageType.VerboseOn:
                        strMessage = "AT Verbose e\r";
                        break;
                    case SiLabsMessageType.VerboseOff:
                        strMessage = "AT Verbose d\r";
                        break;
                    case SiLabsMessageType.DiscoverDevices:
                        strMessage = "AT Discovery\r";
                        break;
                    case SiLabsMessageType.None:
                        break;
                }
                // check port open
                if (serialPort1.IsOpen == false)
                {
                    WriteToLog("Error:Data not sent Port Closed");
                    return;
                }
                // send message
                WriteToLog("Tx:" + strMessage);
                bDiscardData = false;
                timertimeout.Interval = 2000;
                timertimeout.Start();
                serialPort1.Write(strMessage);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Sending Message: " + ex.Message);
            }
        }
        /// <summary>
        /// Watchdog that ticks every 10000 ms while a sequence runs. It restarts only in the two
        /// sequence states, so it stops once it ticks in Off (clearing eLastMessageSent) or in
        /// Single. A tick counts toward a limit only while a Monitor step waits. The count is reset
        /// on the acknowledgement, so the connect wait ends 20 to 30 s later and the discovery wait
        /// 40 to 50 s later.
        /// </summary>
        private void timerSequence_Tick(object sender, EventArgs e)
        {
            // sequence sends requests to ED3 unit and processes the feedback received
            timerSequence.Stop();
            // send message and wait for return
            if (eState == RunState.SequenceEstablishConnection)
            {
                // this establishes that a connection to the instrument has failed
                WriteToLog("Monitor: Run = Establish Connection, last Msg " + eLastMessageSent);
                // The timer restarts before the checks, so it keeps running even when this tick
                // sets eState to Off; the next tick then takes the Off branch and stops it.
                timerSequence.Start();
                if (eLastMessageSent == SiLabsMessageType.MonitorForConnectionSuccess)
                {
                    // we don't know this state, so don't know what is happening, fail
                    nAtZvMonitorForSuccessCount+=1;
                    if (nAtZvMonitorForSuccessCount >= 3)
                    {
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                        WriteToLog("Connection to ED3 Not established.");
                    }
                }
            }
            else if (eState == RunState.SequenceEstablishPairing)
            {
                // this establishes that a connection to the instrument has failed
                WriteToLog("Monitor: Run = Establish Discovery, last Msg " + eLastMessageSent);
                timerSequence.Start();
                // In pairing only the discovery wait is limited; the wait for '-> [CommandMode]'
                // after the reset is not counted.
                if (eLastMessageSent == SiLabsMessageType.MonitorForDiscoverySuccess)
                {
                    // we don't know this state, so don't know what is happening, fail
                    nAtZvMonitorForSuccessCount+=1;
                    if (nAtZvMonitorForSuccessCount >= 5)
                    {
                        WriteToLog("ED3 Discovery failed.");
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                    }
                }
            }
            else if (eState == RunState.Off)
            {
                // does not run, stop and log
                WriteToLog("Monitor: Run = Off, last Msg " + eLastMessageSent);
                eLastMessageSent = SiLabsMessageType.None;
            }
        }
        /// <summary>
        /// Stops the timers and closes the port through CloseSerialPort before the form goes away.
        /// </summary>
        private void FormTestSilLabsUsb_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseSerialPort();
        }
        #endregion

        #region Serial Port Methods
        /// <summary>
        /// Returns everything already buffered as text, or an empty string when nothing is waiting;
        /// any exception reaches the caller unchanged.
        /// </summary>
        void InputFromPort(out string strBuf)
        {
            try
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
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Appends incoming text to strCmdBuf and passes each complete line, without its '\r' or
        /// any '\n', to ProcessCmd through InvokeCommandProcessing. For example, with strCmdBuf
        /// holding '-&gt; [Reset]\r\r-&gt; [Com', the loop processes '-&gt; [Reset]', drops the two
        /// '\r' one per pass, and keeps '-&gt; [Com' for the next event. Empty lines are never
        /// processed.
        /// </summary>
        private void serialPort1_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs ea)
        {
            try
            {
                string strBuf, log;
                int index;
                strBuf = "";
                log = "";
                switch (ea.EventType)
                {
                    case SerialData.Chars:
                        // get chars to strlog
                        try
                        {
                            // Any exception from reading or from line processing, including one
                            // that Invoke brings back from ProcessCmd, is swallowed by the catch
                            // below; what is left in strCmdBuf is kept for the next event.
                            InputFromPort(out strBuf);
                            // With '\n' stripped before buffering, '\r\n' and '\n\r' endings both
                            // split on the '\r' alone. Text ended only by '\n' never forms a line.
                            strBuf = strBuf.Replace("\n", "");
                            strCmdBuf = strCmdBuf + strBuf;
                            do
                            {
                                index = strCmdBuf.IndexOf('\r');
                                if (index >= 0)
                                {
                                    // process all commands before \r stripping sup command
                                    string strCmd = "";
                                    if (index > 0)
                                    {
                                        strCmd = strCmdBuf.Substring(0, index);
                                        strCmdBuf = strCmdBuf.Remove(0, strCmd.Length);
                                        // Invoke waits for ProcessCmd to finish, so lines are
                                        // decoded one at a time in arrival order. Any command
                                        // ProcessCmd sends goes out before the next line is
                                        // examined.
                                        InvokeCommandProcessing(strCmd);
                                    }
                                    else
                                    {
                                        strCmdBuf = strCmdBuf.Remove(0, 1);
                                    }
                                    index = strCmdBuf.IndexOf('\r');
                                }
                            }
                            while (index >= 0);
                        }
                        catch
                        {
                        }
                        break;
                    // Eof and other event types only log; no data is read for them.
                    case SerialData.Eof:
                        log = "Com Event:EOF received";
                        break;
                    default:
                        log = "Com Event:Unknown";
                        break;
                }
                if (log.Length > 0)
                {
                    WriteToLog(log);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same marshalling as WriteToLog, used for each complete received line.
        /// </summary>
        private void InvokeCommandProcessing(string strMsg)
        {
            if (InvokeRequired)
            {
                // this is a worker thread so delegate the task
                this.Invoke(new UpdateUiDelegate(ProcessCmd), strMsg);
            }
            else
            {
                // this is the UI thread so perform the task
                ProcessCmd(strMsg);
            }
        }

        /// <summary>
        /// Runs on the UI thread for every complete line. timertimeout is stopped for any line,
        /// even an unsolicited one. While bDiscardData is false, the line is the first reply to the
        /// last send and is matched against eLastMessageSent; bDiscardData is then set back to
        /// true. Later lines go to the monitor branches below. Every path ends in GoToNextState,
        /// which may send the next command, except during the discard wait after the port opens.
        /// </summary>
        private void ProcessCmd(string strCmd)
        {
            timertimeout.Stop();
            // primary process data from instrument.
            if (!bDiscardData)
            {
                // A reply that arrives while eState is Off, after a stop or a finished run, is not
                // decoded, but the wait still ends when bDiscardData is set below.
                if (eState == RunState.SequenceEstablishConnection || eState == RunState.SequenceEstablishPairing || eState == RunState.Single)
                {
                    switch (eLastMessageSent)
                    {
                        case SiLabsMessageType.None:// based on last tx message sent
                            WriteToLog("Data message type of " + eLastMessageSent + " received - not decoded");
                            break;
                        case SiLabsMessageType.Establish_Ed3_Presence:
                            // '*11:' ends the connect check with success, and '-> ErrNoAtPrefix'
                            // makes ResetKcDevice the next step for GoToNextState. Any other line
                            // leaves Establish_Ed3_Presence set, so it is sent again under
                            // nEstablishCommandCount.
                            if (strCmd.StartsWith("*11:")) // this occurs when responding to #11:00BF\r message
                            {
                                WriteToLog("Message Rx, starts with *11, ED3 is connected: " + strCmd);
                                // data discarded
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                                nEstablishCommandCount = 0;
                            }
                            else if(strCmd.StartsWith("-> ErrNoAtPrefix"))
                            {
                                // kc device not responding to this so (as per kc device manual) try an AT Reset
                                WriteToLog("Message Rx, starts with '-> ErrNoAtPrefix', ED3 not connected, going to try AT Reset: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.ResetKcDevice;
                                nEstablishCommandCount = 0;
                            }
                            else
                            {
                                WriteToLog("Error-Data is invalid - not decoded: " + strCmd);
                                // data discarded
                            }
                            break;
                        case SiLabsMessageType.ResetKcDevice:
                            // After '-> [Reset]' both sequences switch to
                            // MonitorForConnectionSuccess with fresh counters, and the monitor
                            // branch below handles the lines that follow. A single Reset simply
                            // ends the run.
                            if (strCmd.StartsWith("-> [Reset]")) 
                            {
                                WriteToLog("Message Rx, starts with '-> [Reset]', Reset Acknowledged: " + strCmd);
                                if (eState == RunState.SequenceEstablishConnection)
                                {
                                    // if AT Reset accepted retry Establish Ed3 Presence connection request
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
                                    // stop
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                            }
                            else if (strCmd.StartsWith("-> ErrUnknownCmd"))//"-> ErrUnknownCmd\rLine 2 Column 1: Unmatched input:  \"*11:A083E798179D\""
                            {
                                // kc device not understanding AT Reset, must be very old or something is wrong so stop
                                WriteToLog("Message Rx, starts with '-> ErrUnknownCmd', AT Reset not accepted: " + strCmd);
                                // stop sequence
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            else
                            {
                                WriteToLog("Error-unexpected response - not decoded: " + strCmd);
                                // stop sequence
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            break;
                        case SiLabsMessageType.ShowSettings:
                            // '-> [Settings]' sets eState to Off but leaves ShowSettings set. The
                            // following lines are therefore logged by the ShowSettings branch
                            // below until '-> [EndSettings]'.
                            if (strCmd.StartsWith("-> [Settings]")) 
                            {
                                WriteToLog("Message Rx, starts with '-> [Settings]', Show Settings Acknowledged: " + strCmd);
                                { eState = RunState.Off;}
                            }
                            else if (strCmd.StartsWith("-> ErrUnknownCmd"))//"-> ErrUnknownCmd\rLine 2 Column 1: Unmatched input:  \"*11:A083E798179D\""
                            {
                                WriteToLog("Message Rx, starts with '-> ErrUnknownCmd', Show Settings not accepted: " + strCmd);
                                // stop sequence
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            else
                            {
                                WriteToLog("Error-unexpected response - not decoded: " + strCmd);
                                // stop sequence
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            break;
                        case SiLabsMessageType.CmdMode:
                            // Both answers mean the device is in command mode, and only pairing
                            // goes on, to DisableAutoConnect. A line matching neither changes
                            // nothing, so GoToNextState sends the command again, in a single run
                            // too.
                            if (strCmd.StartsWith("-> ErrNoAtPrefix"))
                            {
                                WriteToLog("Command Mode: Already in Command Mode");
                                // this box is then in command mode
                                if (eState == RunState.SequenceEstablishPairing)
                                {
                                    eLastMessageSent = SiLabsMessageType.DisableAutoConnect;
                                }
                                else
                                {
                                    // stop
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
                                    // stop
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                            }
                            break;
                        case SiLabsMessageType.BypassMode:
                            // Whatever the reply, the bypass request ends the run here; the
                            // branches differ only in what they log.
                            WriteToLog("Bypass Mode: " + strCmd);
                            // the response to this means that the timout will occur
                            if (strCmd.StartsWith("-> ErrNotConnected"))
                            {
                                WriteToLog("Bypass Mode: Failed - Device Not Connected (In Command Mode)");
                            }
                            else if (strCmd == "-> [BypassMode]")
                            {
                                // all is well
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            else
                            {
                                WriteToLog("Bypass Mode: " + strCmd);
                            }
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                            break;
                        // The first line after 'AT Verbose e' ends the run without its text being
                        // checked; VerboseOff below works the same way.
                        case SiLabsMessageType.VerboseOn:
                            // this doesn't respond expectedly hence code it
                            WriteToLog("Verbose On: " + strCmd);
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                            break;
                        case SiLabsMessageType.DisableAutoConnect:
                            // Only the exact line '-> AutoConnect Disabled' moves pairing on, to a
                            // reset of the device; every other reply ends the run.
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
                                    // stop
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
                            // Any line starting '-> AutoConnect' counts as an acknowledgement.
                            // Outside Single, the run becomes the connect sequence with
                            // Establish_Ed3_Presence as the next step, which GoToNextState sends
                            // at once.
                            if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("EnableAutoConnect : Failed - Unknown Command");
                                eState = RunState.Off;
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            else if (strCmd.StartsWith("-> AutoConnect"))// "-> AutoConnect ED30AA3DBDF5 Device Not Yet Discovered\r-> AutoConnect Enabled\r"
                            {
                                WriteToLog("EnableAutoConnect: Acknowledged " + strCmd);
                                if (eState == RunState.Single)
                                {
                                    // stop
                                    eLastMessageSent = SiLabsMessageType.None;
                                    eState = RunState.Off;
                                }
                                else
                                {
                                    // init the run sequence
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
                            // this doesn't respond expectedly hence code it
                            WriteToLog("Verbose Off: " + strCmd);
                            eState = RunState.Off;
                            eLastMessageSent = SiLabsMessageType.None;
                            break;
                        case SiLabsMessageType.DiscoverDevices:
                            // '-> [Discovery]' switches to MonitorForDiscoverySuccess with fresh
                            // counters. The device list then arrives as separate lines handled by
                            // the discovery branch below.
                            if (strCmd.StartsWith("-> ErrUnknownCmd"))
                            {
                                WriteToLog("Discover Devices: Error command not recognised");
                                eState = RunState.Off;
                                eLastMessageSent = SiLabsMessageType.None;
                            }
                            else if (strCmd.StartsWith("-> [Discovery]"))
                            {
                                WriteToLog("Discovery Mode: Acknowledged: " + strCmd);
                                eLastMessageSent = SiLabsMessageType.MonitorForDiscoverySuccess;
                                nAtZvMonitorForSuccessCount = 0;
                                nAtZvMonitorForFailCount = 0;
                            }
                            else
                            {
                                WriteToLog("Discovery Mode: " + strCmd);//"-> Discovery Mode Requires '~~' Prefix"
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
                bDiscardData = true;
            }
            // process messages here
            else if (eLastMessageSent == SiLabsMessageType.MonitorForConnectionSuccess)
            {
                // In the connect sequence after a reset, '-> [BypassMode]' restarts the presence
                // check from a count of 0. '-> ConnectFail' is counted up to 10 before giving up,
                // and '-> [EndAutoConnect]' stops at once. Any other line is only logged.
                if (eState == RunState.SequenceEstablishConnection)
                {
                    if (strCmd.StartsWith("-> [BypassMode]"))
                    {
                        WriteToLog("Reboot Complete, entered Bypass Mode: " + strCmd);
                        eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;
                        nEstablishCommandCount = 0;
                    }
                    else if (strCmd.StartsWith("-> ConnectFail"))
                    {
                        WriteToLog("Reboot Complete, Bypass Mode Failed: " + strCmd);
                        nAtZvMonitorForFailCount+=1;
                        if (nAtZvMonitorForFailCount >= 10)
                        {
                            nAtZvMonitorForFailCount = 0;
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                            WriteToLog("Connection to instrument has been unsucessful: " + strCmd);
                            WriteToLog("Please turn ED3 on/off and try again");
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
                    }
                    else
                    {
                        WriteToLog("Discarding data (2)..." + strCmd);
                    }
                }
                else if (eState == RunState.SequenceEstablishPairing)
                {
                    // kc device has rebooted
                    if (strCmd.StartsWith("-> [CommandMode]"))
                    {
                        // Only '-> [CommandMode]' moves pairing on, making DiscoverDevices the
                        // next step that GoToNextState sends.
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
                // Every line after the '-> [Settings]' reply is logged as a setting. '->
                // [EndSettings]' clears ShowSettings, so later lines are discarded.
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
                WriteToLog("Discover Devices: " + strCmd);//Devices:	3   -> ED3 86DB63BDF 40A2DB6DA327 (-50dBm on channel 1)	
                // The tests run in order: '-> [EndDiscovery]', then '-> Found 0 Devices' before
                // the broader '-> Found', then '-> Device'. Any other line is only logged.
                if (strCmd.StartsWith("-> [EndDiscovery]"))
                {
                    //  stop process and list the devices for selection of which device to pair to
                    WriteToLog("End of Discovery");
                    // A single discovery ends here with the combo box filled. In a sequence, the
                    // user picks one of the decoded entries in FormDevices, and the watchdog is
                    // stopped while the modal dialog is open. The dialog runs inside ProcessCmd,
                    // so the serial handler waiting in Invoke is held until it closes.
                    if (eState == RunState.Single)
                    {
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                    }
                    else
                    {
                        if (comboEd3Addresses.Items.Count>0)
                        {
                            // show devices to pair to
                            FormDevices frmdev = new FormDevices();
                            foreach (object ed3dev in comboEd3Addresses.Items)
                            {
                                // Only Ed3DeviceInfo items are copied into the dialog's list
                                // before PopulateCombo fills its drop-down.
                                if (ed3dev is Ed3DeviceInfo)
                                {
                                    frmdev.InterfaceList.Add((Ed3DeviceInfo)ed3dev);
                                }
                            }
                            frmdev.PopulateCombo();
                            timerSequence.Stop();
                            if (frmdev.ShowDialog() == DialogResult.OK) 
                            {
                                // OK stores the chosen address and restarts the watchdog.
                                // EnableAutoConnect becomes the next step, which GoToNextState
                                // sends with that address once this branch ends.
                                strEd3Address = frmdev.Address();
                                timerSequence.Start();
                                // pair to the ED3 device in the ED3 instrument itself then attempt to connect to it
                                eLastMessageSent = SiLabsMessageType.EnableAutoConnect;
                            }
                            else
                            {
                                MessageBox.Show("No ED3 address selected.\r\nPairing cancelled");
                                eLastMessageSent = SiLabsMessageType.None;
                                eState = RunState.Off;
                            }
                            frmdev.Dispose();
                        }
                        else
                        {
                            MessageBox.Show("No ED3 address to connect too.\r\nPlease ensure ED3 is switched On, if already on switch off/on and try again");
                            eLastMessageSent = SiLabsMessageType.None;
                            eState = RunState.Off;
                        }
                    }
                }
                else if (strCmd.StartsWith("-> Found 0 Devices"))
                {
                    // The list and counter are cleared, and discovery keeps listening for '->
                    // [EndDiscovery]'.
                    nDevicesDecoded = 0;
                    comboEd3Addresses.Items.Clear();
                }
                else if (strCmd.StartsWith("-> Found"))
                {
                    // decode the address info then stop listening for returns
                    try
                    {
                        nDevicesDecoded = 0;
                        comboEd3Addresses.Items.Clear();
                        // For example, '-> Found 3 Devices, Reading Info' becomes '3 Devices,
                        // Reading Info'. The singular replace finds nothing, the plural one leaves
                        // '3 ', and int.Parse accepts the trailing space, giving 3. Text that
                        // still does not parse ends the run in the catch below.
                        string str=strCmd.Replace("-> Found ", "").Replace("Device, Reading Info", "").Replace("Devices, Reading Info", "");
                        nNumOfDiscoveredDevices = (int.Parse(str));
                    }
                    catch
                    {
                        nNumOfDiscoveredDevices = 0;
                        comboEd3Addresses.Items.Clear();
                        eLastMessageSent = SiLabsMessageType.None;
                        eState = RunState.Off;
                    }
                }
                else if (strCmd.StartsWith("-> Device"))//-> Device, Reading Info, TimeFlags 1, LocalRx ED30A6E804FC (ED3 TS x), HMAC xxxx, Descriptor: -> JO0016000002000306 3C XX, Polling Time 3COOB
                {
                    // decode the address and add it to the combo box for selection of connect to which device when sending "enable auto connect"
                    nDevicesDecoded+=1;
                    // process cmd here decoding it
                    DecodeDeviceStrings(strCmd.Replace("-> Device", ""));
                }
            }
            else
            {
                // not expecting this data
                WriteToLog("Discarding data (4)..." + strCmd);
            }
            // The discard wait after the port opens only drops lines; its last tick starts the
            // sequence.
            if (!timerDiscardData.Enabled)
            {
                GoToNextState();
            }
        }
        /// <summary>
        /// Ed3DeviceInfo.DecodeDeviceString does the parsing. Only an entry whose Address comes
        /// back non-empty is added to comboEd3Addresses, and index 0 is selected again after each
        /// add, so the first entry stays selected.
        /// </summary>
        private void DecodeDeviceStrings(string strCmd)
        {
            Ed3DeviceInfo ed3dev = new Ed3DeviceInfo();
            ed3dev.DecodeDeviceString(strCmd);
            if (ed3dev.Address != "")
            {
                comboEd3Addresses.Items.Add(ed3dev);
                if (comboEd3Addresses.Items.Count>0)
                {
                    // highlight the first one
                    comboEd3Addresses.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Only logs the serial error type; state and timers are untouched, so a lost reply still
        /// ends through timertimeout.
        /// </summary>
        private void serialPort1_ErrorReceived(object sender, System.IO.Ports.SerialErrorReceivedEventArgs ea)
        {
            string error;
            error = "";
            switch (ea.EventType)
            {
                case SerialError.Frame:
                    error = "Com Event:Framing Error - check baud & parity!";
                    break;
                case SerialError.Overrun:
                    error = "Com Event:Overrun Run error - check baud & parity!";
                    break;
                case SerialError.RXOver:
                    error = "Com Event:Rx Buffer Overflow!";
                    break;
                case SerialError.RXParity:
                    error = "Com Event:Parity Error!";
                    break;
                case SerialError.TXFull:
                    error = "Com Event:Tx Buffer Full Error !";
                    break;
                default:
                    error = "Com Error Event:Unknown";
                    break;
            }
            if (error.Length > 0)
            {
                WriteToLog(error);
            }
        }
        /// <summary>
        /// Opening here also stops both sequence timers and sets eState to Off, so any run in
        /// progress is abandoned.
        /// </summary>
        private void btnOpenPort_Click(object sender, EventArgs e)
        {
            OpenSerialPort();
        }
        private void btnClosePort_Click(object sender, EventArgs e)
        {
            CloseSerialPort();
        }
        /// <summary>
        /// These buttons each run one command through SendSingleCommand, and ProcessCmd decodes the
        /// reply in the Single state.
        /// </summary>
        private void btnShowSettings_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.ShowSettings);
        }
        private void btnCommandMode_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.CmdMode);
        }
        private void btnBypassMode_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.BypassMode);
        }
        private void btnVerboseOn_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.VerboseOn);
        }
        private void btnVerboseOff_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.VerboseOff);
        }
        /// <summary>
        /// Counters and the combo box are cleared before sending, so the list shows only devices
        /// from this discovery.
        /// </summary>
        private void btnDiscoverDevices_Click(object sender, EventArgs e)
        {
            nNumOfDiscoveredDevices= 0;
            nDevicesDecoded = 0;
            comboEd3Addresses.Items.Clear();
            SendSingleCommand(SiLabsMessageType.DiscoverDevices);
        }
        private void btnResetDongle_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.ResetKcDevice);
        }
        private void btnDisableAutoConnect_Click(object sender, EventArgs e)
        {
            SendSingleCommand(SiLabsMessageType.DisableAutoConnect);
        }
        /// <summary>
        /// SelectedItem is null when nothing is chosen. The cast then gives null, and reading
        /// Address throws, which the catch turns into the message box.
        /// </summary>
        private void btnEnableAutoConnect_Click(object sender, EventArgs e)
        {
            try
            {
                Ed3DeviceInfo ed3dev = ((Ed3DeviceInfo)comboEd3Addresses.SelectedItem);
                strEd3Address = ed3dev.Address;
                if (strEd3Address != "")
                {
                    SendSingleCommand(SiLabsMessageType.EnableAutoConnect);
                }
                else
                {
                    MessageBox.Show("Please select ED3 address to connect too, from the drop down list");
                }
            }
            catch
            {
                MessageBox.Show("No ED3 address to connect too");
            }
        }
        private void btnConnectEd3_Click(object sender, EventArgs e)
        {
            EstablishEd3Connection();
        }
        private void btnPairEd3_Click(object sender, EventArgs e)
        {
            EstablishEd3Pairing();
        }
        /// <summary>
        /// Sends the AutoConnect command with a fixed address instead of a discovered one; its
        /// reply is decoded like any single EnableAutoConnect.
        /// </summary>
        private void btnEnableInvalidAutoConnect_Click(object sender, EventArgs e)
        {
            try
            {
                strEd3Address = "012345678901";
                SendSingleCommand(SiLabsMessageType.EnableAutoConnect);
            }
            catch
            {
                // it errors as it can't find a ED3 with this address, this is as required
            }
        }
        /// <summary>
        /// Sets state Off and bDiscardData true before reopening the port from nudComPort, so
        /// nothing already arriving is decoded as a reply.
        /// </summary>
        private void EstablishEd3Connection()
        {
            eState = RunState.Off;
            bDiscardData = true;
            WriteToLog("Starting ED3 Establish Connection sequence....");
            OpenSerialPort();
            // A port that did not open has been logged, and the sequence is not started.
            if (serialPort1.IsOpen == false)
            {
                return;
            }
            WriteToLog("Checking for no data comms (discarding data)");
            // establish bi-directional comms by discarding incoming data
            nDiscardTimerCount = 0;
            // until a message has been sent and response is valid, still discarding data
            eState = RunState.SequenceEstablishConnection;
            // Setting eLastMessageSent here sends nothing; it only chooses what GoToNextState
            // sends when timerDiscardData_Tick ends the wait.
            eLastMessageSent = SiLabsMessageType.Establish_Ed3_Presence;
            timerDiscardData.Start();
        }
        /// <summary>
        /// Starts like the connect sequence, but queues CmdMode as the first command after the
        /// discard wait. The chain then runs DisableAutoConnect, ResetKcDevice, DiscoverDevices,
        /// the user's choice and EnableAutoConnect, and finally hands over to the connect sequence.
        /// </summary>
        private void EstablishEd3Pairing()
        {
            eState = RunState.Off;
            bDiscardData = true;
            WriteToLog("Starting ED3 Pairing sequence....");
            OpenSerialPort();
            // A port that did not open has been logged, and the sequence is not started.
            if (serialPort1.IsOpen == false)
            {
                return;
            }
            WriteToLog("Checking for no data comms (discarding data)");
            // establish bi-directional comms by discarding incoming data
            nDiscardTimerCount = 0;
            // until a message has been sent and response is valid, still discarding data
            eState = RunState.SequenceEstablishPairing;
            eLastMessageSent = SiLabsMessageType.CmdMode;
            timerDiscardData.Start();
        }
        /// <summary>
        /// Always closes and reopens the port, so it stops timerSequence and timertimeout and sets
        /// eState to Off first. The port name comes from nudComPort (12 gives 'COM12'), with 115200
        /// baud, 8 data bits, no parity and one stop bit. 'opened' is logged before Open, so a
        /// failure logs it followed by the error, and the port stays closed.
        /// </summary>
        private void OpenSerialPort()
        {
            try
            {
                timerSequence.Stop();
                timertimeout.Stop();
                eState = RunState.Off;
                // close the port
                if (serialPort1.IsOpen == true)
                {
                    serialPort1.Close();
                }
                // set the new port
                serialPort1.PortName = "COM" + nudComPort.Value.ToString();
                serialPort1.BaudRate = 115200;
                serialPort1.DataBits = 8;
                serialPort1.Parity = Parity.None;
                serialPort1.StopBits = StopBits.One;
                WriteToLog("Port " + serialPort1.PortName + " opened");
                // open it
                serialPort1.Open();
                // Reached only when Open succeeded; the open port is then passed to
                // DataReceivedPump.Start.
                IxdaVo.Ed2_SerialPort.DataReceivedPump.Start(serialPort1);
            }
            catch (Exception ex)
            {
                WriteToLog("Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Timers are stopped whether or not the port is open; state and pending command are reset
        /// only when it was open.
        /// </summary>
        private void CloseSerialPort()
        {
            timerSequence.Stop();
            timertimeout.Stop();
            if (serialPort1.IsOpen == true)
            {
                WriteToLog("Port Closed");
                eState = RunState.Off;
                eLastMessageSent = SiLabsMessageType.None;
                // Closed on another thread: a DataReceived handler blocked in Invoke waits on the
                // UI thread, so Close on the UI thread could wait on that handler for ever.
                new Thread(delegate()
                {
                    try
                    {
                        serialPort1.Close();
                    }
                    catch
                    {
                    }
                }).Start();
            }
        }
        /// <summary>
        /// Switches to Single and lets GoToNextState send the command. A closed port is opened
        /// first; if that fails, CreateAndSendMessage logs 'Port Closed' and nothing is sent. With
        /// the port already open, only a running connect sequence has its timers stopped. A pairing
        /// run is overwritten by Single, and its watchdog stops on its next tick.
        /// </summary>
        private void SendSingleCommand(SiLabsMessageType eSingleMsgType)
        {
            // send a single command and wait for a return
            if (serialPort1.IsOpen == false)
            {
                OpenSerialPort();
            }
            else
            {
                if (eState == RunState.SequenceEstablishConnection)
                {
                    WriteToLog("Sequence stopped");
                    timerSequence.Stop();
                    timertimeout.Stop();
                }
            }
            // send message and wait for return
            eState = RunState.Single;
            eLastMessageSent = eSingleMsgType;
            GoToNextState();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Container that owns serialPort1 and the three timers, so Dispose releases them with the
        /// form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.Button btnClear;
        /// <summary>
        /// DtrEnable and RtsEnable are set in InitializeComponent; the port name and framing are
        /// set on each open by OpenSerialPort.
        /// </summary>
        private System.IO.Ports.SerialPort serialPort1;
        /// <summary>
        /// Reply timeout. Its designer interval of 500 ms is replaced by 2000 ms on every send.
        /// </summary>
        private System.Windows.Forms.Timer timertimeout;
        /// <summary>
        /// Sequence watchdog, ticking every 10000 ms.
        /// </summary>
        private System.Windows.Forms.Timer timerSequence;
        private System.Windows.Forms.Button btnOpenPort;
        private System.Windows.Forms.Button btnClosePort;
        /// <summary>
        /// Discard wait of 1000 ms per tick, stopped after the third tick.
        /// </summary>
        private System.Windows.Forms.Timer timerDiscardData;
        /// <summary>
        /// COM port number from 1 to 1000, starting at 12. OpenSerialPort reads it and
        /// button1_Click sets it.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudComPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowSettings;
        private System.Windows.Forms.Button btnBypassMode;
        private System.Windows.Forms.Button btnCommandMode;
        private System.Windows.Forms.Button btnVerboseOn;
        private System.Windows.Forms.Button btnDiscoverDevices;
        private System.Windows.Forms.Button btnVerboseOff;
        private System.Windows.Forms.Button btnEnableAutoConnect;
        /// <summary>
        /// Drop-down list of Ed3DeviceInfo entries from discovery; its selected entry supplies the
        /// address for btnEnableAutoConnect_Click.
        /// </summary>
        private System.Windows.Forms.ComboBox comboEd3Addresses;
        private System.Windows.Forms.Button btnResetDongle;
        private System.Windows.Forms.Button btnDisableAutoConnect;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnConnectEd3;
        private System.Windows.Forms.Button btnPairEd3;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Button btnStopSequence;
        private System.Windows.Forms.Button btnEnableInvalidAutoConnect;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires every button, both serial events, the three timer Tick
        /// events and FormClosing to the handlers above. It also sets the timer intervals and
        /// serial settings the rest of the code relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button1 = new System.Windows.Forms.Button();
            this.tbLog = new System.Windows.Forms.TextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.serialPort1 = new System.IO.Ports.SerialPort(this.components);
            this.timertimeout = new System.Windows.Forms.Timer(this.components);
            this.timerSequence = new System.Windows.Forms.Timer(this.components);
            this.btnOpenPort = new System.Windows.Forms.Button();
            this.btnClosePort = new System.Windows.Forms.Button();
            this.timerDiscardData = new System.Windows.Forms.Timer(this.components);
            this.nudComPort = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowSettings = new System.Windows.Forms.Button();
            this.btnBypassMode = new System.Windows.Forms.Button();
            this.btnCommandMode = new System.Windows.Forms.Button();
            this.btnVerboseOn = new System.Windows.Forms.Button();
            this.btnDiscoverDevices = new System.Windows.Forms.Button();
            this.btnVerboseOff = new System.Windows.Forms.Button();
            this.btnEnableAutoConnect = new System.Windows.Forms.Button();
            this.comboEd3Addresses = new System.Windows.Forms.ComboBox();
            this.btnResetDongle = new System.Windows.Forms.Button();
            this.btnDisableAutoConnect = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnStopSequence = new System.Windows.Forms.Button();
            this.btnConnectEd3 = new System.Windows.Forms.Button();
            this.btnPairEd3 = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.btnEnableInvalidAutoConnect = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudComPort)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(19, 14);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(125, 54);
            this.button1.TabIndex = 0;
            this.button1.Text = "Find Ed3 Dongles";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tbLog
            // 
            this.tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbLog.BackColor = System.Drawing.Color.White;
            this.tbLog.Location = new System.Drawing.Point(13, 185);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbLog.Size = new System.Drawing.Size(910, 320);
            this.tbLog.TabIndex = 1;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.Location = new System.Drawing.Point(864, 514);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(59, 23);
            this.btnClear.TabIndex = 2;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // serialPort1
            // 
            this.serialPort1.BaudRate = 115200;
            this.serialPort1.DtrEnable = true;
            this.serialPort1.RtsEnable = true;
            this.serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort1_DataReceived);
            this.serialPort1.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.serialPort1_ErrorReceived);
            // 
            // timertimeout
            // 
            this.timertimeout.Interval = 500;
            this.timertimeout.Tick += new System.EventHandler(this.timertimeout_Tick);
            // 
            // timerSequence
            // 
            this.timerSequence.Interval = 10000;
            this.timerSequence.Tick += new System.EventHandler(this.timerSequence_Tick);
            // 
            // btnOpenPort
            // 
            this.btnOpenPort.Location = new System.Drawing.Point(6, 19);
            this.btnOpenPort.Name = "btnOpenPort";
            this.btnOpenPort.Size = new System.Drawing.Size(101, 23);
            this.btnOpenPort.TabIndex = 3;
            this.btnOpenPort.Text = "Open Port";
            this.btnOpenPort.UseVisualStyleBackColor = true;
            this.btnOpenPort.Click += new System.EventHandler(this.btnOpenPort_Click);
            // 
            // btnClosePort
            // 
            this.btnClosePort.Location = new System.Drawing.Point(6, 48);
            this.btnClosePort.Name = "btnClosePort";
            this.btnClosePort.Size = new System.Drawing.Size(101, 23);
            this.btnClosePort.TabIndex = 4;
            this.btnClosePort.Text = "Close Port";
            this.btnClosePort.UseVisualStyleBackColor = true;
            this.btnClosePort.Click += new System.EventHandler(this.btnClosePort_Click);
            // 
            // timerDiscardData
            // 
            this.timerDiscardData.Interval = 1000;
            this.timerDiscardData.Tick += new System.EventHandler(this.timerDiscardData_Tick);
            // 
            // nudComPort
            // 
            this.nudComPort.Location = new System.Drawing.Point(220, 33);
            this.nudComPort.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudComPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudComPort.Name = "nudComPort";
            this.nudComPort.Size = new System.Drawing.Size(48, 20);
            this.nudComPort.TabIndex = 7;
            this.nudComPort.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(168, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Com Port";
            // 
            // btnShowSettings
            // 
            this.btnShowSettings.Location = new System.Drawing.Point(136, 48);
            this.btnShowSettings.Name = "btnShowSettings";
            this.btnShowSettings.Size = new System.Drawing.Size(101, 23);
            this.btnShowSettings.TabIndex = 9;
            this.btnShowSettings.Text = "Show Settings";
            this.btnShowSettings.UseVisualStyleBackColor = true;
            this.btnShowSettings.Click += new System.EventHandler(this.btnShowSettings_Click);
            // 
            // btnBypassMode
            // 
            this.btnBypassMode.Location = new System.Drawing.Point(243, 48);
            this.btnBypassMode.Name = "btnBypassMode";
            this.btnBypassMode.Size = new System.Drawing.Size(101, 23);
            this.btnBypassMode.TabIndex = 12;
            this.btnBypassMode.Text = "Bypass Mode";
            this.btnBypassMode.UseVisualStyleBackColor = true;
            this.btnBypassMode.Click += new System.EventHandler(this.btnBypassMode_Click);
            // 
            // btnCommandMode
            // 
            this.btnCommandMode.Location = new System.Drawing.Point(243, 19);
            this.btnCommandMode.Name = "btnCommandMode";
            this.btnCommandMode.Size = new System.Drawing.Size(101, 23);
            this.btnCommandMode.TabIndex = 11;
            this.btnCommandMode.Text = "Command Mode";
            this.btnCommandMode.UseVisualStyleBackColor = true;
            this.btnCommandMode.Click += new System.EventHandler(this.btnCommandMode_Click);
            // 
            // btnVerboseOn
            // 
            this.btnVerboseOn.Location = new System.Drawing.Point(350, 19);
            this.btnVerboseOn.Name = "btnVerboseOn";
            this.btnVerboseOn.Size = new System.Drawing.Size(101, 23);
            this.btnVerboseOn.TabIndex = 14;
            this.btnVerboseOn.Text = "Verbose On";
            this.btnVerboseOn.UseVisualStyleBackColor = true;
            this.btnVerboseOn.Click += new System.EventHandler(this.btnVerboseOn_Click);
            // 
            // btnDiscoverDevices
            // 
            this.btnDiscoverDevices.Location = new System.Drawing.Point(457, 19);
            this.btnDiscoverDevices.Name = "btnDiscoverDevices";
            this.btnDiscoverDevices.Size = new System.Drawing.Size(127, 23);
            this.btnDiscoverDevices.TabIndex = 13;
            this.btnDiscoverDevices.Text = "Discover Devices";
            this.btnDiscoverDevices.UseVisualStyleBackColor = true;
            this.btnDiscoverDevices.Click += new System.EventHandler(this.btnDiscoverDevices_Click);
            // 
            // btnVerboseOff
            // 
            this.btnVerboseOff.Location = new System.Drawing.Point(350, 48);
            this.btnVerboseOff.Name = "btnVerboseOff";
            this.btnVerboseOff.Size = new System.Drawing.Size(101, 23);
            this.btnVerboseOff.TabIndex = 15;
            this.btnVerboseOff.Text = "Verbose Off";
            this.btnVerboseOff.UseVisualStyleBackColor = true;
            this.btnVerboseOff.Click += new System.EventHandler(this.btnVerboseOff_Click);
            // 
            // btnEnableAutoConnect
            // 
            this.btnEnableAutoConnect.Location = new System.Drawing.Point(590, 19);
            this.btnEnableAutoConnect.Name = "btnEnableAutoConnect";
            this.btnEnableAutoConnect.Size = new System.Drawing.Size(155, 23);
            this.btnEnableAutoConnect.TabIndex = 16;
            this.btnEnableAutoConnect.Text = "Enable AutoConnect to ID";
            this.btnEnableAutoConnect.UseVisualStyleBackColor = true;
            this.btnEnableAutoConnect.Click += new System.EventHandler(this.btnEnableAutoConnect_Click);
            // 
            // comboEd3Addresses
            // 
            this.comboEd3Addresses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboEd3Addresses.FormattingEnabled = true;
            this.comboEd3Addresses.Location = new System.Drawing.Point(751, 21);
            this.comboEd3Addresses.Name = "comboEd3Addresses";
            this.comboEd3Addresses.Size = new System.Drawing.Size(146, 21);
            this.comboEd3Addresses.TabIndex = 18;
            // 
            // btnResetDongle
            // 
            this.btnResetDongle.Location = new System.Drawing.Point(136, 19);
            this.btnResetDongle.Name = "btnResetDongle";
            this.btnResetDongle.Size = new System.Drawing.Size(101, 23);
            this.btnResetDongle.TabIndex = 19;
            this.btnResetDongle.Text = "Reset Dongle";
            this.btnResetDongle.UseVisualStyleBackColor = true;
            this.btnResetDongle.Click += new System.EventHandler(this.btnResetDongle_Click);
            // 
            // btnDisableAutoConnect
            // 
            this.btnDisableAutoConnect.Location = new System.Drawing.Point(458, 48);
            this.btnDisableAutoConnect.Name = "btnDisableAutoConnect";
            this.btnDisableAutoConnect.Size = new System.Drawing.Size(126, 23);
            this.btnDisableAutoConnect.TabIndex = 20;
            this.btnDisableAutoConnect.Text = "Disable AutoConnect";
            this.btnDisableAutoConnect.UseVisualStyleBackColor = true;
            this.btnDisableAutoConnect.Click += new System.EventHandler(this.btnDisableAutoConnect_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.btnEnableInvalidAutoConnect);
            this.groupBox1.Controls.Add(this.btnResetDongle);
            this.groupBox1.Controls.Add(this.comboEd3Addresses);
            this.groupBox1.Controls.Add(this.btnDisableAutoConnect);
            this.groupBox1.Controls.Add(this.btnShowSettings);
            this.groupBox1.Controls.Add(this.btnEnableAutoConnect);
            this.groupBox1.Controls.Add(this.btnClosePort);
            this.groupBox1.Controls.Add(this.btnStopSequence);
            this.groupBox1.Controls.Add(this.btnOpenPort);
            this.groupBox1.Controls.Add(this.btnCommandMode);
            this.groupBox1.Controls.Add(this.btnDiscoverDevices);
            this.groupBox1.Controls.Add(this.btnVerboseOff);
            this.groupBox1.Controls.Add(this.btnBypassMode);
            this.groupBox1.Controls.Add(this.btnVerboseOn);
            this.groupBox1.Location = new System.Drawing.Point(13, 99);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(910, 80);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Diagnostic Commands";
            // 
            // btnStopSequence
            // 
            this.btnStopSequence.Location = new System.Drawing.Point(751, 48);
            this.btnStopSequence.Name = "btnStopSequence";
            this.btnStopSequence.Size = new System.Drawing.Size(146, 23);
            this.btnStopSequence.TabIndex = 6;
            this.btnStopSequence.Text = "Stop Sequence";
            this.btnStopSequence.UseVisualStyleBackColor = true;
            this.btnStopSequence.Click += new System.EventHandler(this.btnStopSequence_Click);
            // 
            // btnConnectEd3
            // 
            this.btnConnectEd3.Location = new System.Drawing.Point(303, 14);
            this.btnConnectEd3.Name = "btnConnectEd3";
            this.btnConnectEd3.Size = new System.Drawing.Size(125, 52);
            this.btnConnectEd3.TabIndex = 22;
            this.btnConnectEd3.Text = "Connect ED3";
            this.btnConnectEd3.UseVisualStyleBackColor = true;
            this.btnConnectEd3.Click += new System.EventHandler(this.btnConnectEd3_Click);
            // 
            // btnPairEd3
            // 
            this.btnPairEd3.Location = new System.Drawing.Point(452, 14);
            this.btnPairEd3.Name = "btnPairEd3";
            this.btnPairEd3.Size = new System.Drawing.Size(125, 52);
            this.btnPairEd3.TabIndex = 23;
            this.btnPairEd3.Text = "Pair ED3";
            this.btnPairEd3.UseVisualStyleBackColor = true;
            this.btnPairEd3.Click += new System.EventHandler(this.btnPairEd3_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 540);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(935, 22);
            this.statusStrip1.TabIndex = 24;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // btnEnableInvalidAutoConnect
            // 
            this.btnEnableInvalidAutoConnect.Location = new System.Drawing.Point(590, 47);
            this.btnEnableInvalidAutoConnect.Name = "btnEnableInvalidAutoConnect";
            this.btnEnableInvalidAutoConnect.Size = new System.Drawing.Size(156, 23);
            this.btnEnableInvalidAutoConnect.TabIndex = 21;
            this.btnEnableInvalidAutoConnect.Text = "Enable Invalid AutoConnect";
            this.btnEnableInvalidAutoConnect.UseVisualStyleBackColor = true;
            this.btnEnableInvalidAutoConnect.Click += new System.EventHandler(this.btnEnableInvalidAutoConnect_Click);
            // 
            // FormTestSilLabsUsb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(935, 562);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btnPairEd3);
            this.Controls.Add(this.btnConnectEd3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nudComPort);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.tbLog);
            this.Controls.Add(this.button1);
            this.Name = "FormTestSilLabsUsb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ED3 Dongle Information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormTestSilLabsUsb_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.nudComPort)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
