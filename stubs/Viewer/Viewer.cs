// Stand-in for Windows' notepad.exe and explorer.exe (host programs, not rebuilt here), built under
// both names. Given a file ("notepad.exe <path>", the View File buttons) it shows the file's text,
// read-only; given a folder ("explorer.exe <card folder>\", the View Disk buttons) it lists the
// folder, one entry a line with its size. A Windows path's backslashes are read as separators.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

public class Viewer
{
	[STAThread]
	public static void Main(string[] args)
	{
		string strPath = String.Join(" ", args).Replace('\\', '/');
		TextBox tbText = new TextBox();
		tbText.Multiline = true;
		tbText.ReadOnly = true;
		tbText.ScrollBars = ScrollBars.Both;
		tbText.Dock = DockStyle.Fill;
		tbText.Font = new Font(FontFamily.GenericMonospace, 9);
		Form form = new Form();
		try
		{
			if (Directory.Exists(strPath))
			{
				form.Text = strPath + " - Explorer";
				foreach (string strDir in Directory.GetDirectories(strPath))
				{
					tbText.AppendText(Path.GetFileName(strDir) + "  <folder>\r\n");
				}
				foreach (string strFile in Directory.GetFiles(strPath))
				{
					tbText.AppendText(Path.GetFileName(strFile) + "  " + new FileInfo(strFile).Length + " bytes\r\n");
				}
			}
			else
			{
				form.Text = strPath + " - Notepad";
				tbText.Text = File.ReadAllText(strPath);
			}
		}
		catch (Exception ex)
		{
			tbText.Text = ex.Message;
		}
		form.ClientSize = new Size(640, 400);
		form.Controls.Add(tbText);
		Application.Run(form);
	}
}
