/*
 * Loads icons from embedded resources and tracks which one to show for a transmit/receive
 * indicator and for two red/green status lights. TxOn, TxOff, RxOn and RxOff move a four-state
 * machine, where each call flips one side and leaves the other alone. CurrentTxRxIcon exposes the
 * result. The recording and comms methods set their light and return the icon to display.
 */
using System.Drawing;

namespace IxdaVo.Ed2_RealTimeDataController
{
	public class TxRxLedIcon
	{
		/// <summary>
		/// The numbers act as Tx worth 2 and Rx worth 1, but the switches below match on names, not
		/// on these values.
		/// </summary>
		private enum TxRxLedState
		{
			TxOffRxOff = 0,
			TxOffRxOn = 1,
			TxOnRxOff = 2,
			TxOnRxOn = 3
		}

		private TxRxLedState currentState;
		private Icon currentTxRxIcon;
		private Icon iconTxOffRxOff;
		private Icon iconTxOffRxOn;
		private Icon iconTxOnRxOff;
		private Icon iconTxOnRxOn;
		private Icon iconGreen;
		private Icon iconRed;
		/// <summary>
		/// These two are only written and handed back by the methods that set them; no property
		/// exposes them.
		/// </summary>
		private Icon currentCommsStateIcon;
		private Icon currentRecordingStateIcon;

		public Icon CurrentTxRxIcon
		{
			get
			{
				return this.currentTxRxIcon;
			}
		}

		public TxRxLedIcon ()
		{
			// Icon(Type, string) looks up a manifest resource scoped to this type's namespace; a
			// missing resource throws here, in the constructor.
			this.iconTxOffRxOff=new Icon(GetType(),"TxOffRxOff.ico");
			this.iconTxOffRxOn=new Icon(GetType(),"TxOffRxOn.ico");
			this.iconTxOnRxOff=new Icon(GetType(),"TxOnRxOff.ico");
			this.iconTxOnRxOn=new Icon(GetType(),"TxOnRxOn.ico");
			this.iconGreen=new Icon(GetType(),"Ball-Go.ico");
			this.iconRed=new Icon(GetType(),"Ball-Stop.ico");

			// The icon and the state both start at all off, and every transition updates them
			// together so they stay in step.
			this.currentTxRxIcon=this.iconTxOffRxOff;
			this.currentState=TxRxLedState.TxOffRxOff;
			this.currentCommsStateIcon=this.iconRed;
			this.currentRecordingStateIcon=this.iconRed;
		}

		public Icon RecordingOn ()
		{
			this.currentRecordingStateIcon=this.iconGreen;
			return this.currentRecordingStateIcon;
		}

		public Icon RecordingOff ()
		{
			this.currentRecordingStateIcon=this.iconRed;
			return this.currentRecordingStateIcon;
		}

		public Icon CommsConnected ()
		{
			this.currentCommsStateIcon=this.iconGreen;
			return this.currentCommsStateIcon;
		}

		public Icon CommsDisconnected ()
		{
			this.currentCommsStateIcon=this.iconRed;
			return this.currentCommsStateIcon;
		}

		public void TxOn()
		{
			// Only the Tx-off states have cases, so TxOn when Tx is already on does nothing; for
			// example, TxOffRxOn becomes TxOnRxOn with Rx still lit.
			switch (currentState)
			{
				case TxRxLedState.TxOffRxOff:
					this.currentTxRxIcon=this.iconTxOnRxOff;
					this.currentState=TxRxLedState.TxOnRxOff;
					break;
				case TxRxLedState.TxOffRxOn:
					this.currentTxRxIcon=this.iconTxOnRxOn;
					this.currentState=TxRxLedState.TxOnRxOn;
					break;
			}
		}

		public void TxOff()
		{
			// Calling TxOff when Tx is already off matches no case and leaves the icon unchanged.
			switch (currentState)
			{
				case TxRxLedState.TxOnRxOff:
					this.currentTxRxIcon=this.iconTxOffRxOff;
					this.currentState=TxRxLedState.TxOffRxOff;
					break;
				case TxRxLedState.TxOnRxOn:
					this.currentTxRxIcon=this.iconTxOffRxOn;
					this.currentState=TxRxLedState.TxOffRxOn;
					break;
			}
		}

		public void RxOn ()
		{
			// Calling RxOn from either Rx-on state matches no case, so repeated calls are
			// harmless.
			switch (currentState)
			{
				case TxRxLedState.TxOffRxOff:
					this.currentTxRxIcon=this.iconTxOffRxOn;
					this.currentState=TxRxLedState.TxOffRxOn;
					break;
				case TxRxLedState.TxOnRxOff:
					this.currentTxRxIcon=this.iconTxOnRxOn;
					this.currentState=TxRxLedState.TxOnRxOn;
					break;
			}
		}


		public void RxOff ()
		{
			switch (currentState)
			{
				case TxRxLedState.TxOffRxOn:
					this.currentTxRxIcon=this.iconTxOffRxOff;
					this.currentState=TxRxLedState.TxOffRxOff;
					break;
				case TxRxLedState.TxOnRxOn:
					this.currentTxRxIcon=this.iconTxOnRxOff;
					this.currentState=TxRxLedState.TxOnRxOff;
					break;
			}
		}
	}
}
