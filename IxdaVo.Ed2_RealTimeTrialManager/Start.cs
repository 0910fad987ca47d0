using System;
using System.Windows.Forms;
using System.Security.Principal;
using IxdaVo.Ed2_Utilities;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
	public class Start 
	{
		[ STAThread ]
        static void Main(string[] args)
        {           
            // Program entry point: returns at once if IsSingleInstance is false, otherwise runs
            // the trial manager form until it closes. Any exception that escapes is shown in a
            // message box.
            try
            {
                if (!SingleInstance.IsSingleInstance())
                    return;

                bool bAllowNoRecords = true;

                try
                {
                    if ((args.Length > 0) && (args[0].Length > 0))
                    {
                        // Boolean.Parse accepts only "true" or "false" in any case. Any other text
                        // throws, and the empty catch leaves the default of true.
                        bAllowNoRecords = Boolean.Parse(args[0]);
                    }
                }
                catch
                {
                }
                
				Application.Run(new TrialManagerForm(bAllowNoRecords));
			}
			catch (Exception e)
			{
                MessageBox.Show("An unhandled exception occurred\n" + "\n" + "Reason:" + e.Message, "Session Manager Application Exception", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

            return;
		}	
    }
}
