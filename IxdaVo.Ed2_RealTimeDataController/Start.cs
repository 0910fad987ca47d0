/*
 * Entry point: runs the main form only when Ed2_Utilities.SingleInstance reports no other
 * instance, and shows any exception that escapes as a message box instead of crashing.
 */
using System;
using System.Windows.Forms;

namespace IxdaVo.Ed2_RealTimeDataController
{
	public class Start
	{
		[STAThread]
		private static void Main () 
		{
			try
			{
				if (!IxdaVo.Ed2_Utilities.SingleInstance.IsSingleInstance())
				{
					return;
				}
				Application.Run (new FormRealDataController());
			}
			catch (Exception ex)
			{
				MessageBox.Show("An unhandled exception occurred in the ED3 Real Time Data Capture Application\n\nReason:" + ex.Message,
					"Session Manager Application Exception",
					MessageBoxButtons.OK,MessageBoxIcon.Hand);
			}
		}
	}
}
