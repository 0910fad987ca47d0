using System;
using System.Windows.Forms;
using IxdaVo.Ed2_Wizard;

namespace IxdaVo.Ed2_WizardExample
{
	/// <summary>
	/// Example host of the card wizard (IxdaVo.Ed2_Wizard): opens Ed2WizForm as a dialog and prints
	/// UploadTmReference when it closes. The argument "bluetooth" shows the Bluetooth options.
	/// </summary>
	public class Start
	{
		[STAThread]
		static void Main(string[] args)
		{
			bool bShowBluetooth = (args.Length > 0 && args[0] == "bluetooth");
			using (Ed2WizForm wizForm = new Ed2WizForm(bShowBluetooth))
			{
				wizForm.ShowDialog();
				Console.WriteLine("UploadTmReference: " + wizForm.UploadTmReference);
			}
		}
	}
}
