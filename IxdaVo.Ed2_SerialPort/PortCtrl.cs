using System;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;
using Timers = System.Timers;

namespace IxdaVo.Ed2_SerialPort
{
    public delegate void PortEventHandler(object sender, PortEventArgs args);

    /// <summary>
    /// Kind of message passed to MessageReceived. None only marks a handler that found nothing to
    /// report and is never sent.
    /// </summary>
    public enum MsgType { Timeout, Rx, Tx, Err, Cmd, Ring, None };

    public class PortCtrl : System.Windows.Forms.UserControl
    {
        private string strCmdBuf;
        private PortEventHandler portMsgHandler;
        private Timers.Timer timerTimeout;
        private bool bEnableTimeout;
        private System.IO.Ports.SerialPort serialPort;
        private System.ComponentModel.IContainer components;
        private bool bReplaceLineFeedsWithCReturns;


        /// <summary>
        /// Delegate used to provide response strings back
        /// to the instantiating form.
        public event PortEventHandler MessageReceived
        {
            add
            {
                lock (this)
                {
                    portMsgHandler += value;
                }
            }

            remove
            {
                lock (this)
                {
                    portMsgHandler -= value;
                }
            }
        }

        /// <summary>
        /// Runs on whichever thread raised the event. Serial port events arrive on a worker thread,
        /// so handlers must marshal to the UI thread before touching controls.
        /// </summary>
        public virtual void OnPortMsg(PortEventArgs e)
		{
			// Read once: a handler removed on another thread cannot make it null after the test.
			PortEventHandler handler = portMsgHandler;
			if( handler != null)
				handler(this, e);
		}

        public void SendPortMsg(string strMsg, MsgType type)
		{
			PortEventArgs args;
            args = new PortEventArgs(strMsg, type);

			OnPortMsg(args);
		}

        /// <summary>
        /// ReadTimeout is derived from the designer interval in milliseconds times 1000, so 1000 ms
        /// gives 1000000 ms. Changing Timeout later does not update it.
        /// </summary>
        public PortCtrl()
        {

            InitializeComponent();
            bEnableTimeout = true;
            serialPort.ReadTimeout = ((int)timerTimeout.Interval) * 1000;
            strCmdBuf = "";
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerTimeout = new System.Timers.Timer();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.timerTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // timerTimeout
            // 
            this.timerTimeout.Interval = 1000;
            this.timerTimeout.SynchronizingObject = this;
            this.timerTimeout.Elapsed += new System.Timers.ElapsedEventHandler(this.timerTimeout_Elapsed);
            this.components.Add(this.timerTimeout);
            // 
            // serialPort
            // 
            this.serialPort.BaudRate = 115200;
            this.serialPort.DtrEnable = true;
            this.serialPort.RtsEnable = true;
            this.serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.serialPort_DataReceived);
            this.serialPort.PinChanged += new System.IO.Ports.SerialPinChangedEventHandler(this.serialPort_PinChanged);
            this.serialPort.ErrorReceived += new System.IO.Ports.SerialErrorReceivedEventHandler(this.serialPort_ErrorReceived);
            // 
            // PortCtrl
            // 
            this.Name = "PortCtrl";
            ((System.ComponentModel.ISupportInitialize)(this.timerTimeout)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// ReadExisting takes everything buffered, which can be part of a command or several
        /// commands. The raw chunk is reported as Rx before any splitting.
        /// </summary>
        private void InputFromPort(out string strBuf)
        {
            if (serialPort.BytesToRead > 0)
            {
                strBuf = serialPort.ReadExisting(); 
                SendPortMsg(strBuf, MsgType.Rx);
            }
            else strBuf = "";
           
        }
        #endregion
        #region Process Command
        /// <summary>
        /// Called once per carriage-return-ended command, without the terminator. Empty commands
        /// never reach here.
        /// </summary>
        public void ProcessCmd(string strCmd)
        {
                   
            

            // Signal reception:
            SendPortMsg(strCmd, MsgType.Cmd);

           
        }
        #endregion
        #region Port Control
        /// <summary>
        /// ReplaceLineFeedsWithCReturns allows the PortCtrl object to process
        /// messages that have extra \n characters in them from a Unix machine.
        /// The \n character will cause the ProcessCmd to method to execute twice.
        /// This incorrectly causes it to treat one command as 2 separate ones.
        /// Setting this property to true will replace \n's with
        /// \r's in Serial Port data.  Any extra \r's will be removed.
        public bool ReplaceLineFeedsWithCReturns
        {
            get
            {
                return bReplaceLineFeedsWithCReturns;
            }

            set
            {
                bReplaceLineFeedsWithCReturns = value;
            }
        }

        /// <summary>
        /// Method to open the Serial Port, returns true if successful
        /// </summary>
        public bool OpenPort()
        {
            // True when the port ends up open, including when it was already open. Both buffers
            // are discarded either way, so stale bytes from before the call are lost.
            bool bRtn = false;
            
            try
            {
                if (serialPort.IsOpen == false)
                { 
                    serialPort.Open();
                    DataReceivedPump.Start(serialPort);
                    bRtn = true;
                }
                else bRtn = true;
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
            }
            catch
			{ 
				// Any failure shows a modal box and returns false. Port name, access and parameter
				// errors all look the same to the caller.
				MessageBox.Show("COM Port Error\nOpen Port:COM Port not present or busy", "Application Exception", MessageBoxButtons.OK, MessageBoxIcon.Error); 
				bRtn = false;
			}
            return bRtn;
        }

        /// <summary>
        /// Method to close the Serial Port
        /// </summary>
        public void ClosePort()
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    // Forms closing and port closing cause a lock up for some reason
                    // the only way to close is to start another thread to close :-(
                    Thread thread = new Thread(new ThreadStart(CloseSerialOnExit));
                    thread.Start();
                    
                }
            }
            catch
            {
            }
        }
      
        /// Thread delegate called by ClosePort
        private void CloseSerialOnExit()
        {
            try
            {
                serialPort.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Method used to write data to the serial port
        /// and start the tx to response interval timer.
        /// </summary>
        public void OutputToPort(string strOut)
        {
            // Opening here is not wrapped in a try, so a missing or busy port throws to the caller
            // instead of reaching the Err message below.
            if (serialPort.IsOpen == false)
                serialPort.Open();
            DataReceivedPump.Start(serialPort);
            if (serialPort.IsOpen)
            {
                // Signal transmission:
                SendPortMsg(strOut, MsgType.Tx);

                // The timer starts before the write, so the reply window includes the time spent
                // sending.
                if (bEnableTimeout)
                    timerTimeout.Start();
                serialPort.Write(strOut);
            }
            else
                SendPortMsg("Error:Data not sent Port Closed", MsgType.Err);
        }

		/// <summary>
		/// Rebuilds comList as "COM" plus the digits of each name, so leading zeros are dropped. A
		/// name with no digits makes Int16.Parse throw.
		/// </summary>
		public void GetAvailablePortNumbers(System.Collections.ArrayList comList)
		{
			string[] strPorts;
			strPorts = System.IO.Ports.SerialPort.GetPortNames();
			
			comList.Clear();
	
			short iPortNo;
			string str;
			foreach( string strPort in strPorts)
				{
				iPortNo = 0;
				str = string.Empty;
				foreach(char c in strPort)
					{
					if(Char.IsNumber(c)) 
						str += c;  // delete all chars but numbers.
					}
				iPortNo = Int16.Parse(str);
				comList.Add("COM" + iPortNo.ToString());
				}
		}
	
		private void timerTimeout_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // One-shot: the timer is stopped so only one Timeout message is sent per transmission
            // until the next send or partial receive restarts it.
            timerTimeout.Stop();
            // Signal timeout:
            SendPortMsg(string.Format("Timeout - no response to Tx in {0}mS", (int)timerTimeout.Interval), MsgType.Timeout);
        }

        /// <summary>
        /// Timeout property used to set and retrieve the delay
        /// time used for Tx with a response.
        public int Timeout
        {
            get
            {
                return (int)timerTimeout.Interval;
            }

            set
            {
                // Milliseconds. System.Timers.Timer rejects values of zero or less.
                timerTimeout.Interval = value;
            }
        }

        /// <summary>
        /// Timeout Enable property used to set and retrieve 
        /// whether a timer is used for Tx with a response.
        public bool TimeoutEnable
        {
            get
            {
                return bEnableTimeout;
            }

            set
            {
                bEnableTimeout = value;
            }
        }

        /// <summary>
        /// PortNo property used to get/set the Port no the control is attached to.
        /// </summary>
        public short PortNo
        {
            get
            {
                // Works only for names made of "COM" and a number. Any other name throws on parse.
                return Int16.Parse(serialPort.PortName.Replace("COM", ""));
            }

            set
            {
                serialPort.PortName = "COM" + value;
            }
        }

        /// <summary>
        /// BaudString property used to get/set the Communications parameters:
        /// baud,parity,databits,stopbits
        /// </summary>
        public string BaudString
        {
            get
            {
                String strRtn;
                string strParity;
                string strStop;

                switch (serialPort.Parity)
                {
                    case Parity.Even:
                        strParity = "e";
                        break;

                    case Parity.Odd:
                        strParity = "o";
                        break;

                    default:
                    case Parity.None: 
                        strParity = "n";
                        break;
                }
                switch (serialPort.StopBits)
                {
                    // StopBits.None is not accepted by SerialPort, so "0" is never read back from
                    // a working port.
                    case StopBits.None:
                        strStop = "0";
                        break;
                    case StopBits.Two:
                        strStop = "2";
                        break;
                    default:
                    case StopBits.One:
                        strStop = "1";
                        break;
                }
                    
                strRtn = serialPort.BaudRate.ToString() + "," + strParity + "," + serialPort.DataBits.ToString() + "," + strStop;

                return strRtn;
            }

            set
            {
                try
                {
                    string str = ",";
                    char[] chseparator = str.ToCharArray();
                    // Expects "baud,parity,databits,stopbits", for example "9600,n,8,1". Unknown
                    // parity letters fall back to none and unknown stop bits to one. Fewer than
                    // four fields or a bad number stops at that point, and every setting applied
                    // before it stays.
                    string[] strFields = value.Split(chseparator, 4);
                    serialPort.BaudRate = Int32.Parse(strFields[0]);
                    switch (strFields[1])
                    {

                        case "o": 
                            serialPort.Parity = Parity.Odd;
                            break;
                        case "e":
                            serialPort.Parity = Parity.Even;
                            break;
                        default:
                        case "n": 
                            serialPort.Parity = Parity.None;
                            break;
                    }

                    switch (strFields[3])
                    {
                        case "1":
                        default:
                            serialPort.StopBits = StopBits.One;
                            break;
                        case "0":
                            serialPort.StopBits = StopBits.None;
                            break;
                        case "2":
                            serialPort.StopBits = StopBits.Two;
                            break;
                    }

                    // Data bits are set last, after stop bits, so a rejected combination leaves
                    // baud, parity and stop bits already changed.
                    serialPort.DataBits = Int32.Parse(strFields[2]);
                }
                catch {}
            }
        }

        private void serialPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs ea)
        {
            string strBuf;
            int i = -1;
            string str = "";
            MsgType type = MsgType.None;

            try
            {
                switch (ea.EventType)
                {
                    case SerialData.Chars:
                        try
                        {
                            InputFromPort(out strBuf);
                            if (bReplaceLineFeedsWithCReturns)
                            {
                                // Each \n becomes \r and pairs collapse, so "\r\n" yields one
                                // terminator. Three or more in a row leave extras, which the
                                // empty-command branch skips.
                                strBuf = strBuf.Replace("\n", "\r");
                                strBuf = strBuf.Replace("\r\r", "\r");
                            }
                            else
                            {
                                // With replacement off, \n is dropped entirely, so only \r ends a
                                // command.
                                strBuf = strBuf.Replace("\n", "");
                            }
                            // Partial data is kept across events until a \r arrives.
                            strCmdBuf += strBuf;
                            do
                            {
                                i = strCmdBuf.IndexOf('\r');
                                if (i < 0) // no \r found
                                {
                                    // A partial line restarts the reply timer, when timeouts are
                                    // enabled.
                                    timerTimeout.Stop(); // reset timeout timer
                                    if (bEnableTimeout)
                                        timerTimeout.Start();
                                }
                                else  // got a \r
                                {
                                    string s2;
                                    s2 = "";
                                    if (i > 0) // got a string
                                    {
                                        s2 = strCmdBuf.Substring(0, i); // snip it
                                        strCmdBuf = strCmdBuf.Remove(0, s2.Length);
                                        ProcessCmd(s2);  // process the command
                                        // The timer stops only when a whole command arrives. Later
                                        // partial data restarts it.
                                        timerTimeout.Stop(); // reset timeout timer
                                    }
                                    else
                                    {
                                        // A leading \r, which is an empty command, is dropped
                                        // without calling ProcessCmd.
                                        strCmdBuf = strCmdBuf.Remove(0, 1);
                                    }
                                    i = strCmdBuf.IndexOf('\r'); // check again in case another full command present
                                }
                            }
                            while (i >= 0);
                        }
                        catch
                        {

                        }
                        break;

                    case SerialData.Eof:
                        type = MsgType.Err;
                        str = "Com Event:EOF received";
                        break;
                    default:
                        type = MsgType.Err;
                        str = "Com Event:Unknown";
                        break;
                }

                if (str.Length > 0) SendPortMsg(str, type);
            }// end try
            catch
            {
                // Rethrows on the serial port's worker thread, where nothing catches it.
                throw;
            }
        }


        /// <summary>
        /// Capture errors reported from the Serial Comms object. 
        /// </summary>
        private void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            string str = "";
            MsgType type = MsgType.None;

            switch (e.EventType)
            {
                    
                case SerialError.Frame:
                    type = MsgType.Err;
                    str = "Com Event:Framing Error - check baud & parity!";
                    break;

                case SerialError.Overrun:
                    type = MsgType.Err;
                    str = "Com Event:Overrun Run error - check baud & parity!";
                    break;

                case SerialError.RXOver:
                    type = MsgType.Err;
                    str = "Com Event:Rx Buffer Overflow!";
                    break;

                case SerialError.RXParity:
                    type = MsgType.Err;
                    str = "Com Event:Parity Error!";
                    break;

                case SerialError.TXFull:
                    type = MsgType.Err;
                    str = "Com Event:Tx Buffer Full Error !";
                    break;


                default:
                    type = MsgType.Err;
                    str = "Com Error Event:Unknown";
                    break;
            }

            if (str.Length > 0) SendPortMsg(str, type);
        }

        /// <summary>
        /// This method handles pin change events from the Serial port object
        /// </summary>
        private void serialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            string str = "";
            MsgType type = MsgType.None;

            switch (e.EventType)
            {
                case SerialPinChange.Break:
                    type = MsgType.Err;
                    str = "Com Event:Break Received!";
                    break;

                case SerialPinChange.Ring:
                    type = MsgType.Ring;
                    str = "Com Event:Ring changed";
                    break;

                // These pin changes produce no message, so str stays empty and nothing is sent.
                case SerialPinChange.CtsChanged:  // Would take too long to handle these events
                case SerialPinChange.DsrChanged:
                case SerialPinChange.CDChanged:
                    break;

                default:
                    type = MsgType.Err;
                    str = "Com Pin Event:Unknown";
                    break;
               
            }

            if (str.Length > 0) SendPortMsg(str, type);             
        }

        #endregion

    }
}
