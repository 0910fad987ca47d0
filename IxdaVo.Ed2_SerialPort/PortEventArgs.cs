/*
 * Immutable event data pairing a message string with its MsgType, passed to PortCtrl's
 * MessageReceived handlers.
 */
using System;
namespace IxdaVo.Ed2_SerialPort
{
    public class PortEventArgs : System.EventArgs
    {
        /// <summary>
        /// Text depends on msgType: port data, a sent string, a completed line, or a status
        /// message.
        /// </summary>
        public readonly string strResponse;
        public readonly MsgType msgType;

        public PortEventArgs(string strResponse, MsgType msgType)
        {
            this.msgType = msgType;
            this.strResponse = strResponse;
        }
    }
}
