using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Ed3UserConfiguration
{
    class Program
    {
        private static List<string> listDirectories;
        private static DirectoryEntry AD;
        private static string strWorkingDir;

        static void Main(string[] args)
        {
            try
            {                
                strWorkingDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\RENRAVEL\\ED3\\";
                listDirectories = new List<string>();
                AD = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");

                Console.WriteLine("Performing ED3 Directory Configuration...");
                Console.WriteLine("");
                Console.WriteLine("Building Directory Access List...");
                BuildDirectoryList();

                CreateDirectories();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error - Reason: " + ex.Message);
                Console.WriteLine("");
                Console.WriteLine("Error - Press Return to close the installer window");
                Console.ReadLine();
            }
        }

        private static void BuildDirectoryList()
        {
            listDirectories.Clear();
            listDirectories.Add(strWorkingDir);
            listDirectories.Add(strWorkingDir + "dBaseRealTime\\");            
            listDirectories.Add(strWorkingDir + "Temp\\");
        }
       
        private static void CreateDirectories()
        {
            foreach (string strDirectory in listDirectories)
            {                
                CreateDirWithAcls(strDirectory, "Everyone");
            }
        }

        public static void CreateDirWithAcls(string strSitePath, string strUserName)
        {
            try
            {
                System.IO.Directory.CreateDirectory(strSitePath);

                System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(strSitePath);
                System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();

                string strAddUser = strUserName;

                dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(strAddUser, System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit,
                    System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

                dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(strAddUser, System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

                dInfo.SetAccessControl(dSecurity);


                Console.WriteLine("User Directory " + strSitePath + " created with full user rights for " + strUserName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: Creating User Directory " + strSitePath + ",Reason: " + ex.Message);
            }
        }

    }
}
