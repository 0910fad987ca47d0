/*
 * Sets up an installer's folders by reading the working directory, listing it with two subfolders,
 * then passing each to ApplicationSettings.CreateDirWithAcls with the group name "Everyone". Any
 * exception ends the run, prints its message and waits for Return so the console window stays
 * open.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using IxdaVo.Ed2_Utilities;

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
                // The list built below depends on this value, so it must be set before
                // BuildDirectoryList runs.
                strWorkingDir = ApplicationSettings.GetWorkingDirectory();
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
            // Clearing first means a repeated call does not add each path twice.
            listDirectories.Clear();
            // The working directory comes first, so it is handled before its subfolders. The
            // subfolder paths are plain concatenations and assume the directory ends with a
            // backslash.
            listDirectories.Add(strWorkingDir);
            listDirectories.Add(strWorkingDir + "dBaseRealTime\\");            
            listDirectories.Add(strWorkingDir + "Temp\\");
        }
       
        private static void CreateDirectories()
        {
            foreach (string strDirectory in listDirectories)
            {                
                // Paths are handled in list order. A failure on one ends the loop and goes to the
                // handler in Main.
                ApplicationSettings.CreateDirWithAcls(strDirectory, "Everyone");
            }
        }

    }
}
