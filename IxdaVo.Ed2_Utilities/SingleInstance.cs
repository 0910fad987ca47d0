using System;
using System.Diagnostics;
using System.IO;

namespace IxdaVo.Ed2_Utilities
{
	/// <summary>
	/// One running copy of a program: a lock file in the data folder holds the running copy's
	/// process id (a named mutex is per process under Mono).
	/// </summary>
	public class SingleInstance
	{
		private static string strLockFile;

		/// <summary>
		/// False when another copy of the same program already runs.
		/// </summary>
		public static bool IsSingleInstance()
		{
			Process current = Process.GetCurrentProcess();
			ApplicationSettings.SetWorkingDirectory(true);
			strLockFile = Path.Combine(ApplicationSettings.GetWorkingDirectory(), current.ProcessName + ".lock");
			try
			{
				int nPid = int.Parse(File.ReadAllText(strLockFile).Trim());
				Process other = Process.GetProcessById(nPid);
				if ((nPid != current.Id) && !other.HasExited)
				{
					return false;
				}
			}
			catch
			{
				// No lock file, or its process is gone.
			}
			File.WriteAllText(strLockFile, current.Id.ToString());
			AppDomain.CurrentDomain.ProcessExit += new EventHandler(ReleaseLock);
			return true;
		}

		private static void ReleaseLock(object sender, EventArgs e)
		{
			try
			{
				File.Delete(strLockFile);
			}
			catch
			{
			}
		}
	}
}
