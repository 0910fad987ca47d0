namespace IxdaVo.Ed2_Tools
{
    using System;

    /// <summary>
    /// Contains the Drive Letter, Volume Name, and Volume Size for a given Drive.
    /// </summary>
    public class DriveInfo
    {
        private string strDriveLetter;
        private string strVolumeName;
        private int nVolumeSize;

        /// <summary>
        /// Holds the Drive Information for the specified Drive.
        /// </summary>
        /// <param name="driveLetter">Drive Letter of the Drive</param>
        /// <param name="strVolume">The Volume Name of the Drive</param>
        /// <param name="space">The Size of the Drive in Bytes</param>
        public DriveInfo ( char driveLetter , string strVolume , double space )
        {
            // The letter is stored with a trailing colon, so "E" becomes "E:"; Clear and the empty
            // constructor reset it to an empty string.
            strDriveLetter = driveLetter.ToString()+":";
            try
            {
                // When space is below one byte the volume name stays null and the size stays zero,
                // so ToString reports "No Disk" for a drive with no media.
                if (space >= 1)
                {
                    strVolumeName = strVolume;
                    // Integer MB by truncation: 2,000,000,000 bytes / 1048576 = 1907 MB. Sizes
                    // above about 2 PB overflow the int cast.
                    nVolumeSize = (int)(space / 1048576); // Bytes to MB (/1048576)
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Holds a card folder (off Windows) as a drive: the folder itself stands where the
        /// drive letter would, so callers' DriveLetter + "\\" + name reaches the card's files.
        /// </summary>
        /// <param name="strFolder">The card folder, without a trailing separator</param>
        /// <param name="strVolume">The Volume Name of the card</param>
        /// <param name="space">The Size of the card in Bytes</param>
        public DriveInfo ( string strFolder , string strVolume , double space )
        {
            strDriveLetter = strFolder;
            if (space >= 1)
            {
                strVolumeName = strVolume;
                nVolumeSize = (int)(space / 1048576); // Bytes to MB (/1048576)
            }
        }

        /// <summary>
        /// Creates an Empty Drive Info Object
        /// </summary>
        public DriveInfo()
        {
            strDriveLetter = "";
            strVolumeName = "";
            nVolumeSize = 0;
        }

        /// <summary>
        /// String Representation of the Drive Information
        /// </summary>
        /// <returns>String Representing the Drive Information</returns>
        public override string ToString()
        {
            string strSizeText;

            // Zero means no media was found, so the text reads "No Disk" instead of "0MB".
            if ( nVolumeSize > 0 )
                strSizeText = nVolumeSize.ToString("F0")+"MB";
            else
                strSizeText = "No Disk";
            return "Removable Disk ("+strDriveLetter+") "+strVolumeName+" "+strSizeText;
        }

        /// <summary>
        /// Drive Letter for the Drive Info
        /// </summary>
        public string DriveLetter
        {
            get { return strDriveLetter; }
        }

        /// <summary>
        /// Volume Size of the Drive Info
        /// </summary>
        public int VolumeSize
        {
            get { return nVolumeSize; }
        }

        /// <summary>
        /// Clears the Drive Info so it will be empty drive info
        /// </summary>
        public void Clear()
        {
            strDriveLetter = "";
            strVolumeName = "";
            nVolumeSize = 0;
        }
    }
}
