using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace IxdaVo.Ed2_SerialPort
{
    /// <summary>
    /// Mono never raises SerialPort.DataReceived. Start, called after each Open, polls the open port
    /// on a background thread and raises the port's own DataReceived whenever bytes wait, so the
    /// existing handlers get the data unchanged. It ends when the port closes; one pump per port.
    /// Where the runtime raises the event itself, Start does nothing.
    /// </summary>
    public static class DataReceivedPump
    {
        private static readonly List<SerialPort> lstPumped = new List<SerialPort>();
        private static readonly MethodInfo miRaise = typeof(SerialPort).GetMethod("OnDataReceived",
            BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(SerialDataReceivedEventArgs) }, null);

        public static void Start(SerialPort port)
        {
            if (Type.GetType("Mono.Runtime") == null || miRaise == null)
                return;
            lock (lstPumped)
            {
                if (lstPumped.Contains(port))
                    return;
                lstPumped.Add(port);
            }
            Thread thread = new Thread(delegate() { Pump(port); });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Pump(SerialPort port)
        {
            object args = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
            while (true)
            {
                int nWaiting = 0;
                lock (lstPumped)
                {
                    try
                    {
                        if (port.IsOpen)
                            nWaiting = port.BytesToRead;
                    }
                    catch
                    {
                    }
                    if (!port.IsOpen)
                    {
                        lstPumped.Remove(port);
                        return;
                    }
                }
                if (nWaiting > 0)
                {
                    try
                    {
                        miRaise.Invoke(port, new object[] { args });
                    }
                    catch
                    {
                    }
                }
                Thread.Sleep(15);
            }
        }
    }
}
