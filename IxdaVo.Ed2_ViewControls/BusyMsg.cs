namespace IxdaVo.Ed2_ViewControls
{
	using System;
	
	/// <summary>
	/// Provides data for the BusyMessageEvent event.
	/// </summary>
	public class BusyMsgEventArgs : EventArgs
	{
		/// <summary>
		/// Contains a string that reports on the busy message.
		/// </summary>
		public readonly string strMsg;
		/// <summary>
		/// Contains the position number.
		/// </summary>
		public readonly LabelPosition lblPos;

		/// <summary>
		/// Initializes the class with the parameters specified.
		/// </summary>
		/// <param name="labelPos">Specifies if the information is from the D1 or D2 inputs.</param>
		/// <param name="strMessage">Specifies the test to output to on the label displays.</param>
		public BusyMsgEventArgs(LabelPosition labelPos, string strMessage) 		
		{
			strMsg = strMessage;
			lblPos = labelPos;
		}
	}

	/// <summary>
	/// Represents a class that manages the BusyMsgEventHandler.
	/// </summary>
	public class BusyMsg
	{
		/// <summary>
		/// Represents the method that will handle the <see cref="BusyMsg.BusyMessageEvent"/> event.
		/// </summary>
		public event BusyMsgEventHandler BusyMessageEvent;

		/// <summary>
		/// Initializes the BusyMsg
		/// </summary>
		public BusyMsg()
		{
		}

		/// <summary>
		/// Raises the BusyMsgEventHandler.
		/// </summary>
		/// <param name="eTM">A <see cref="BusyMsgEventArgs"/> that contains the event data.</param>
		public virtual void OnBusyMsg( BusyMsgEventArgs eTM )
		{
			// if there are delegates in the multicast delegate
			// pointed to by BusyMessageEvent, execute method
			if ( BusyMessageEvent != null ) 
			{
				// Handlers run synchronously on the calling thread, with this BusyMsg as the
				// sender.
				BusyMessageEvent( this, eTM );
			}
		}

		/// <summary>
		/// Sends the x,y position and message to the busy message head.
		/// </summary>
		/// <param name="labelPos">
		/// The position of the busy message as defined in <see cref="LabelPosition"/>.
		/// </param>
		/// <param name="strMessage">The message to send to the busy message.</param>
		public void SendMsg(LabelPosition labelPos, string strMessage)
		{
			BusyMsgEventArgs eTM = new BusyMsgEventArgs(labelPos, strMessage);
			OnBusyMsg(eTM);
			// Pumps the message queue so a label changed by a handler can repaint before the
			// caller goes back to its work. Other queued input can also run here, re-entrantly.
			System.Windows.Forms.Application.DoEvents();
		}
	}
}
