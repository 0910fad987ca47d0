using System;
using System.IO;
using System.Threading;
using Xunit;

// The tests share process-wide settings (ED3_WORKING_DIR) and WinForms: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ed3Tests
{
	public static class TestSupport
	{
		/// <summary>
		/// A new empty folder, ending in a separator.
		/// </summary>
		public static string NewFolder()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "ed3test-" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(strDir);
			return strDir;
		}

		/// <summary>
		/// A folder of this run set as the data folder, unless one is set already: the card and
		/// real-time stores keep the folder they first used for the whole process.
		/// </summary>
		public static void UseDataFolder(string strName)
		{
			string strDir = Path.Combine(Path.GetTempPath(), strName + "-" + System.Diagnostics.Process.GetCurrentProcess().Id) + "/";
			Directory.CreateDirectory(strDir);
			if (Environment.GetEnvironmentVariable("ED3_WORKING_DIR") == null)
				Environment.SetEnvironmentVariable("ED3_WORKING_DIR", strDir);
		}

		/// <summary>
		/// Shows the form and activates it, as Application.Run does: under Mono, timers started
		/// before this thread had a window (the form's own, the tests' answers) join its queue
		/// only when a form is activated.
		/// </summary>
		public static void ShowActivated(System.Windows.Forms.Form form)
		{
			form.Show();
			form.Activate();
		}

		/// <summary>
		/// Runs the body on an STA thread, as a WinForms program does, and rethrows what it throws.
		/// </summary>
		public static void RunSta(Action body)
		{
			Exception failure = null;
			Thread thread = new Thread(() =>
			{
				try { body(); }
				catch (Exception ex) { failure = ex; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (failure != null)
				throw new Exception("STA body failed", failure);
		}
	}

	/// <summary>
	/// The test assembly's entry: a program that holds the single-instance lock for the given
	/// milliseconds, exiting 1 when another copy already runs.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (!IxdaVo.Ed2_Utilities.SingleInstance.IsSingleInstance())
				return 1;
			if (args.Length > 0)
				Thread.Sleep(int.Parse(args[0]));
			return 0;
		}
	}
}
