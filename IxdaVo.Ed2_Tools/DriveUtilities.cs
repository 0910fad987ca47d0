namespace IxdaVo.Ed2_Tools
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Collections;

    /// <summary>
    /// Required Utilities to Format Drives under Ed3.
    /// </summary>
    public class DriveUtilities
    {

        [DllImport("shell32.dll")]
        private static extern uint SHFormatDrive ( IntPtr hwnd , uint drive , uint fmtID , uint options );

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern uint GetDriveType ( string lpRootPathName);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern uint GetLogicalDrives();
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetVolumeInformation ( string vol, StringBuilder name, uint name_size, out uint serial, out uint max_fn_length, out uint flags, StringBuilder fs, uint fs_size );

        [DllImport ( "kernel32.dll" , CharSet = CharSet.Auto )]
        private static extern int GetDiskFreeSpaceEx ( string vol , out ulong available , out ulong total , out ulong free );

        // Constants for Format Function: replicated from shlobj.h
        private const UInt32 SHFMT_ID_DEFAULT = 0xFFFF;

        private const UInt32 SHFMT_OPT_QUICKFORMAT = 0x0000;
        private const UInt32 SHFMT_OPT_FULLFORMAT  = 0x0001;
        private const UInt32 SHFMT_OPT_SYSONLY     = 0x0002;

        private const UInt32 SHFMT_ERROR   = 0xFFFFFFFF;
        private const UInt32 SHFMT_CANCEL  = 0xFFFFFFFE;
        private const UInt32 SHFMT_NOFORMAT= 0xFFFFFFFD;

        // Constants for Drive Types replicated from WinBase.h
        private const int UNKNOWN =		0;
        private const int NOROOT =		1;
        private const int REMOVABLE =	2;
        private const int LOCALDISK =	3;
        private const int NETWORK =		4;
        private const int CD =			5;
        private const int RAMDRIVE =	6;


        /// <summary>
        /// Returns Drive in Megabytes free. Returns zero if drive does not exist or has no space.
        /// </summary>
        /// <param name="strDrive">Drive Letter</param>
        /// <param name="nMbFreeSpace">MB of Free Space or Zero</param>
        /// <param name="nMbTotalSpace">MB of Total Space or Zero</param>
        static public void FreeDiskMbSpace(string strDrive, out int nMbFreeSpace, out int nMbTotalSpace)
        {
            ulong available, total, free;
            nMbFreeSpace = nMbTotalSpace = 0;

            try
            {
                // The return value is not checked. On failure the out values are whatever the call
                // left, so the zero defaults are not guaranteed.
                GetDiskFreeSpaceEx ( strDrive+":\\" , out available , out total , out free );
                // ulong bytes to int MB, truncated; 8 GB gives 8192.
                nMbTotalSpace = (int)(total / 1048576);
                nMbFreeSpace = (int)(free / 1048576);
            }
            catch
            {
            // Return what we have
            }
        }

        /// <summary>
        /// Formats the selected Drive. Function skips drives with DriveType = Fixed Media
        /// </summary>
        /// <param name="cDrive">Drive to Format</param>
        /// <param name="hwnd">Handle of Main Window</param>
        /// <returns>Returns true if successful</returns>
        static public bool FormatDrive ( char cDrive , IntPtr hwnd )
        {
            uint driveIndex;
            uint driveType;
            uint dwRet;
            bool bRet = false;

            try
            {
                dwRet = 0x0037;
                // The zero-based drive index SHFormatDrive expects: 'A' is 0, 'E' is 4. This
                // assumes an upper-case letter.
                driveIndex = (uint)( cDrive - 'A' );
                driveType = GetDriveType ( cDrive + ":\\" );
                // Every type except local fixed disk is formatted, including network, CD and
                // unknown types.
                if ( driveType != DriveUtilities.LOCALDISK )
                {
                    // A full format, not a quick format, using the default format ID.
                    dwRet = SHFormatDrive ( hwnd , driveIndex , SHFMT_ID_DEFAULT , SHFMT_OPT_FULLFORMAT);
                    // The three error codes are the top values of uint, so one comparison at or
                    // above NOFORMAT catches error, cancel and no-format.
                    if ( dwRet >= SHFMT_NOFORMAT )
                    {
                        // Formatting failed or was cancelled
                        bRet = false;
                    }
                    else
                        bRet = true;
                }
            }
            catch
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// This funtions gets a list of the removable drives and returns their drive letter and
        /// volume name.
        /// </summary>
        /// <returns>List of DriveInfo for each removable drive</returns>
        static public ArrayList GetRemovableDrives()
        {
            ArrayList alDriveInfo = new ArrayList();
            // Off Windows there are no drive letters: the card folders named by the setting
            // ED3_CARD_FOLDERS stand in for the removable drives.
            if (System.IO.Path.DirectorySeparatorChar != '\\')
            {
                return GetCardFolders();
            }
            uint hd = GetLogicalDrives();
            // Checks one bit per letter from A upward by shifting the mask right. Bit 0 is A, and
            // drive letters 0–30 are checked.
            for ( int i = 0 ; i < 31 ; hd >>=1,i++ )
            {
                if ((hd & 1) == 1)
                {
                    // 65 is 'A'.
                    char drv = (char)(i + 65);
                    StringBuilder sbFileSystemName	= new StringBuilder ( 256 );
                    uint serialNo				= 0;
                    uint maxFnLen				= 0;
                    uint flags					= 0;
                    uint type					= GetDriveType ( drv + ":\\" );
                    ulong available,total,free;
                    StringBuilder sbVolumeName	= new StringBuilder(256);
                    bool fntype_ret				= false;
                    DriveInfo driveInfo;

                    switch ( type )
                    {
                        case UNKNOWN:
                        case NOROOT:
                        case LOCALDISK:
                        case NETWORK:
                        case CD:
                        case RAMDRIVE:
                            continue;
                        case REMOVABLE:
                            available = total = free = 0;
                            sbVolumeName = new StringBuilder(256);
                            fntype_ret = GetVolumeInformation ( drv + ":\\" , sbVolumeName , (uint)sbVolumeName.Capacity-1 , out serialNo , out maxFnLen , out flags , sbFileSystemName , (uint)(sbFileSystemName.Capacity-1) );
                            if ( fntype_ret )
                            {
                                // Size is read only when volume information succeeds, so an empty
                                // removable slot gives total 0 and shows as "No Disk".
                                GetDiskFreeSpaceEx ( drv + ":\\" , out available , out total , out free );
                            }
                            driveInfo = new DriveInfo ( drv , sbVolumeName.ToString() , total );
                            alDriveInfo.Add ( driveInfo );
                            break;
                    }
                }
            }		
            return alDriveInfo;
        }

        /// <summary>
        /// Lists each existing folder of ED3_CARD_FOLDERS (separated by the path separator, ':' on
        /// Linux) as a removable disk named after the folder. Its size is ED3_CARD_SIZE_MB when
        /// that is set, else the size of the disk holding the folder.
        /// </summary>
        static private ArrayList GetCardFolders()
        {
            ArrayList alDriveInfo = new ArrayList();
            string strFolders = Environment.GetEnvironmentVariable("ED3_CARD_FOLDERS");
            string strSize = Environment.GetEnvironmentVariable("ED3_CARD_SIZE_MB");
            if (strFolders == null)
                return alDriveInfo;
            foreach (string strEntry in strFolders.Split(System.IO.Path.PathSeparator))
            {
                string strFolder = strEntry.TrimEnd('/');
                if (strFolder.Length == 0 || !System.IO.Directory.Exists(strFolder))
                    continue;
                double total;
                if (strSize != null && strSize.Length > 0)
                    total = double.Parse(strSize, System.Globalization.CultureInfo.InvariantCulture) * 1048576;
                else
                    total = new System.IO.DriveInfo(strFolder).TotalSize;
                alDriveInfo.Add(new DriveInfo(strFolder, System.IO.Path.GetFileName(strFolder), total));
            }
            return alDriveInfo;
        }
    }
}
