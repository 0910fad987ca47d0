using System;
using System.IO;

namespace IxdaVo.Ed2_Utilities
{
	/// <summary>
	/// The program's data folder, shared by every ED3 program.
	/// </summary>
	public class ApplicationSettings
	{
		/// <summary>
		/// The data folder, ending in a separator: the folder that Ed3UserConfiguration creates,
		/// or the folder that the ED3_WORKING_DIR setting names.
		/// </summary>
		public static string GetWorkingDirectory()
		{
			string strDir = Environment.GetEnvironmentVariable("ED3_WORKING_DIR");
			if ((strDir == null) || (strDir.Length == 0))
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\RENRAVEL\\ED3\\";
			}
			if (!strDir.EndsWith("\\") && !strDir.EndsWith("/"))
			{
				strDir += Path.DirectorySeparatorChar;
			}
			return strDir;
		}

		/// <summary>
		/// Makes the data folder when it is missing.
		/// </summary>
		public static void SetWorkingDirectory(bool bCreate)
		{
			if (bCreate && !Directory.Exists(GetWorkingDirectory()))
			{
				Directory.CreateDirectory(GetWorkingDirectory());
			}
		}

		/// <summary>
		/// Creates the folder and grants the user full control, inherited. True when the folder is
		/// there: where the platform has no ACLs the folder alone counts.
		/// </summary>
		public static bool CreateDirWithAcls(string strSitePath, string strUserName)
		{
			try
			{
				System.IO.Directory.CreateDirectory(strSitePath);

				System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(strSitePath);
				System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();

				dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(strUserName, System.Security.AccessControl.FileSystemRights.FullControl,
					System.Security.AccessControl.InheritanceFlags.ContainerInherit,
					System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

				dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(strUserName, System.Security.AccessControl.FileSystemRights.FullControl,
					System.Security.AccessControl.InheritanceFlags.ObjectInherit,
					System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

				dInfo.SetAccessControl(dSecurity);


				Console.WriteLine("User Directory " + strSitePath + " created with full user rights for " + strUserName);
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error: Creating User Directory " + strSitePath + ",Reason: " + ex.Message);
				return (ex is PlatformNotSupportedException) && Directory.Exists(strSitePath);
			}
		}
	}
}
