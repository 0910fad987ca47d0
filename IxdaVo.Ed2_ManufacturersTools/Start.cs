using System;
using System.Windows.Forms;

namespace IxdaVo.Ed2_ManufacturersTools
{
	public class Start
	{
		[STAThread]
		private static void Main()
		{
			try
			{
				// A second launch returns quietly; the first copy stays the only toolkit.
				if (!IxdaVo.Ed2_Utilities.SingleInstance.IsSingleInstance())
				{
					return;
				}
				Application.Run(new FormMain());
			}
			catch (Exception ex)
			{
				MessageBox.Show("An unhandled exception occurred in the ED3 Manufacturers Toolkit\n\nReason:" + ex.Message,
					"ED3 Manufacturers Toolkit Exception",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}
}
