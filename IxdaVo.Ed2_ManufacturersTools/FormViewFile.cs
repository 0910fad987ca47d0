using System;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace IxdaVo.Ed2_ManufacturersTools
{
	/// <summary>
	/// Read-only text window for one ED3 file, opened as an MDI child by FormAnalyseED2Disk. Tag
	/// holds the file's path, which the analyser compares to find a window already open.
	/// </summary>
	public class FormViewFile : Form
	{
		private TextBox tbContents;

		protected FormViewFile(string strTitle, string strFile, string strContents)
		{
			tbContents = new TextBox();
			tbContents.Dock = DockStyle.Fill;
			tbContents.Multiline = true;
			tbContents.ReadOnly = true;
			tbContents.ScrollBars = ScrollBars.Both;
			tbContents.WordWrap = false;
			tbContents.Font = new Font(FontFamily.GenericMonospace, 9);
			tbContents.Name = "tbContents";
			tbContents.Text = strContents.Replace("\r\n", "\n").Replace("\n", "\r\n");
			Controls.Add(tbContents);
			ClientSize = new Size(520, 400);
			Text = strTitle + " - " + strFile;
			Tag = strFile;
		}

		/// <summary>
		/// One "Name = value" line for each public property of the given file object.
		/// </summary>
		protected static string ListProperties(object obj)
		{
			StringBuilder sbResult = new StringBuilder();
			foreach (PropertyInfo pi in obj.GetType().GetProperties())
			{
				if (pi.CanRead)
				{
					sbResult.Append(pi.Name + " = " + pi.GetValue(obj, null) + "\n");
				}
			}
			return sbResult.ToString();
		}
	}

	public class FormViewCalFile : FormViewFile
	{
		public FormViewCalFile(IxdaVo.Ed2_Tools.CalibrationFile calFile)
			: base("Calibration File", calFile.FullPath, ListProperties(calFile) + "PIN Code valid = " + calFile.CheckPinCode())
		{
		}
	}

	public class FormViewSetupFile : FormViewFile
	{
		public FormViewSetupFile(IxdaVo.Ed2_Tools.SetupFile setupFile)
			: base("Setup File", setupFile.FullPath, ListProperties(setupFile))
		{
		}
	}
}
