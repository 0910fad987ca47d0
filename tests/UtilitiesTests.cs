/*
 * Starts the program's own assembly and a configuration executable under mono as separate
 * processes, each given a fresh folder through ED3_WORKING_DIR, and checks their exit codes, the
 * lock file and the folders they leave behind; one test calls
 * ApplicationSettings.CreateDirWithAcls in-process instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using IxdaVo.Ed2_Utilities;
using Xunit;

namespace Ed3Tests
{
	public class UtilitiesTests
	{
		private static Process StartMono(string strExe, string strArgs, string strWorkingDir)
		{
			// The executable path is quoted so a folder with spaces stays one argument to mono;
			// UseShellExecute must be false for the redirection and environment variables below to
			// apply.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + strExe + "\" " + strArgs);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardInput = true;
			psi.EnvironmentVariables["ED3_WORKING_DIR"] = strWorkingDir;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(psi);
		}

		[Fact]
		public void SingleInstanceRefusesASecondProcessAndAllowsOneAfterTheFirstEnds()
		{
			string strDir = TestSupport.NewFolder();
			string strExe = typeof(Program).Assembly.Location;

			Process first = StartMono(strExe, "4000", strDir);
			string strLock = Path.Combine(strDir, "Ed3Tests.lock");
			// Polls up to 100 × 50 ms = 5 s for the lock, so the second process starts only while
			// the first holds it.
			for (int i = 0; (i < 100) && !File.Exists(strLock); i++)
				System.Threading.Thread.Sleep(50);

			Process second = StartMono(strExe, "", strDir);
			second.WaitForExit();
			Assert.Equal(1, second.ExitCode);

			first.WaitForExit();
			Assert.Equal(0, first.ExitCode);
			Assert.False(File.Exists(strLock));

			Process third = StartMono(strExe, "", strDir);
			third.WaitForExit();
			Assert.Equal(0, third.ExitCode);
		}

		[Fact]
		public void CreateDirWithAclsMakesNestedFoldersWhereThePlatformHasNoAcls()
		{
			string strDir = TestSupport.NewFolder();

			// Built with backslash separators while the check uses the platform's, so this passes
			// only if both nested levels are really created.
			Assert.True(ApplicationSettings.CreateDirWithAcls(strDir + "dBase\\Nested\\", "Everyone"));
			Assert.True(Directory.Exists(Path.Combine(strDir, "dBase", "Nested")));
		}

		[Fact]
		public void UserConfigurationCreatesItsThreeFoldersAndReportsEach()
		{
			string strDir = TestSupport.NewFolder() + "ED3/";
			string strExe = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "Ed3UserConfiguration.exe");

			Process config = StartMono(strExe, "", strDir);
			// Output is read to the end before WaitForExit, so a full redirected pipe cannot stall
			// the child.
			string strOutput = config.StandardOutput.ReadToEnd();
			config.WaitForExit();

			Assert.Contains("Performing ED3 Directory Configuration...", strOutput);
			foreach (string strSub in new string[] { "", "dBaseRealTime", "Temp" })
			{
				Assert.True(Directory.Exists(Path.Combine(strDir, strSub)), strSub);
			}
			// One line per folder: ACLs are not supported on this platform.
			Assert.Equal(3, strOutput.Split(new string[] { "Error: Creating User Directory" }, StringSplitOptions.None).Length - 1);
		}
	}
}
