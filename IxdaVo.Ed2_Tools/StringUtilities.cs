namespace IxdaVo.Ed2_Tools
{
    using System;

    /// <summary>
    /// Holds the methods and methods that are utilities for general string processing
    /// </summary>
    public class StringUtilities
    {
        // Constants for Drive Types replicated from WinBase.h
        private const int UNKNOWN = 0;
        private const int NOROOT = 1;
        private const int REMOVABLE = 2;
        private const int LOCALDISK = 3;
        private const int NETWORK = 4;
        private const int CD = 5;
        private const int RAMDRIVE = 6;

        #region Utilities

        /// <summary>
        /// Method used to ensure a string is the correct length or trimmed
        /// </summary>
        /// <param name="strMsg">String to check</param>
        /// <param name="nMaxLength">From Right - Pad or Truncate to this length</param>
        /// <returns>String of the requested length</returns>
        static public string CheckStringFormatPadRight(string strMsg, int nMaxLength )
        {
            string strOutput = "";

            // Pads on the right with spaces or truncates from the end, so the result is always
            // exactly nMaxLength characters. A null string throws.
            if (strMsg.Length < nMaxLength )
            {
                strOutput = strMsg.PadRight(nMaxLength, ' ');
            }
            else if (strMsg.Length > nMaxLength )
            {
                strOutput = strMsg.Substring(0, nMaxLength);
            }
            else
            {
                strOutput = strMsg;
            }
            return strOutput;

        }

        /// <summary>
        /// Method used to ensure a string is the correct length or trimmed
        /// </summary>
        /// <param name="strMsg">String to check</param>
        /// <param name="nMaxLength">From Left - Pad with zeros or Truncate to this length</param>
        /// <returns>String of the requested length</returns>
        static public string CheckStringFormatPadLeft(string strMsg, int nMaxLength)
        {
            string strOutput = "";

            if (strMsg.Length < nMaxLength )
            {
                // Zero padding on the left, but truncation keeps the leftmost characters, which
                // loses the low-order digits of a number. A negative value pads as "00-5".
                strOutput = strMsg.PadLeft(nMaxLength, '0');
            }
            else if (strMsg.Length > nMaxLength)
            {
                strOutput = strMsg.Substring(0, nMaxLength);
            }
            else
            {
                strOutput = strMsg;
            }
            return strOutput;

        }

        /// <summary>
        /// Converts Date to Data Record Date Format YYYYMMDDHHMMSS
        /// </summary>
        /// <param name="dt">Date to Convert</param>
        /// <param name="nMaxLength">Not used</param>
        /// <returns>Date in YYYYMMDDHHMMSS format</returns>
        static public string CheckStringFormatDataRecordDateTime(DateTime dt, int nMaxLength)
        {
            string strOutput = "";
            // The year is padded to 4 digits, so the result is always 14 characters for any valid
            // DateTime; nMaxLength does not change it.
            strOutput = dt.Year.ToString().PadLeft(4, '0') +
                dt.Month.ToString().PadLeft(2, '0') +
                dt.Day.ToString().PadLeft(2, '0') +
                dt.Hour.ToString().PadLeft(2, '0') +
                dt.Minute.ToString().PadLeft(2, '0') +
                dt.Second.ToString().PadLeft(2, '0');

            return strOutput;
        }

        /// <summary>
        /// Calculates the check sum of a string passed as a parameter by summing the 
        /// ASCII values of each character in the string.  The characters ASCII string is
        /// then converted to hex
        /// </summary>
        /// <param name="strText">Text to Calculate Check Sum</param>
        /// <returns>String Representing Hex Value of Check Sum</returns>
        static public string CalcCheckSumString(string strText)
        {
            // This value is overwritten below and never used.
            string strCheckSum = strText.Length.ToString();
            short nCheckSum = 0;

            // Sum the Characters
            foreach (char c in strText)
            {
                // Characters are summed as UTF-16 code units with wraparound in a short. "AB"
                // gives 65 + 66 = 131, which is "0083".
                nCheckSum = (short)(nCheckSum + c);
            }

            // Calc' CheckSum in Hex: lower 16 bits, padded to 4 digits
            strCheckSum = Convert.ToString(nCheckSum, 16).ToUpper().PadLeft(4, '0'); 

            return strCheckSum;

        }

        /// <summary>
        /// Returns the date in string format YYYYMMDD
        /// </summary>
        /// <param name="dtDate">Date to Convert</param>
        /// <returns>Returns date in YYYYMMDD format</returns>
        static public string ConvertDateToCalFormat(DateTime dtDate)
        {
            string strOutput = "";

            int nYear = dtDate.Year;
            strOutput = nYear.ToString().PadLeft(4, '0') +
                (dtDate.Month).ToString().PadLeft(2, '0') +
                (dtDate.Day).ToString().PadLeft(2, '0');

            return strOutput;
        }

        /// <summary>
        /// Returns the date extracted from a string in the format YYYYMMDD
        /// </summary>
        /// <param name="strCalDate">Date Format YYYYMMDD</param>
        /// <returns>The date, or DateTime.MinValue if it could not be read</returns>
        static public DateTime ConvertDateFromCalFormat(string strCalDate)
        {
            DateTime dtCalDate = DateTime.MinValue;
            try
            {
                // Any length other than 8, any non-numeric part, or an invalid date returns
                // MinValue. A null string also returns MinValue, because the exception is caught.
                if (strCalDate.Length == 8)
                {
                    int nYear = int.Parse(strCalDate.Substring(0, 4));
                    int nMonth = int.Parse(strCalDate.Substring(4, 2));
                    int nDay = int.Parse(strCalDate.Substring(6, 2));
                    dtCalDate = new DateTime(nYear, nMonth, nDay);
                }
            }
            catch
            {
            }
            return dtCalDate;
        }

        /// <summary>
        /// Returns the date time extracted from a string in the format YYYYMMDDHHMMSS
        /// </summary>
        /// <param name="strDateTime">Date Time Format YYYYMMDDHHMMSS</param>
        /// <returns>The date time, or DateTime.MinValue if the length is wrong</returns>
        static public DateTime ConvertDateTimeFromEd2Format(string strDateTime)
        {
            DateTime dateTime = DateTime.MinValue;
            try
            {
                // A wrong length returns MinValue, but a bad number or an invalid date rethrows,
                // unlike ConvertDateFromCalFormat.
                if (strDateTime.Length == 14)
                {
                    int nYear = int.Parse(strDateTime.Substring(0, 4));
                    int nMonth = int.Parse(strDateTime.Substring(4, 2));
                    int nDay = int.Parse(strDateTime.Substring(6, 2));
                    int nHour = int.Parse(strDateTime.Substring(8, 2));
                    int nMinute = int.Parse(strDateTime.Substring(10, 2));
                    int nSecond = int.Parse(strDateTime.Substring(12, 2));
                    dateTime = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);
                }
            }
            catch
            {
                throw;
            }
            return dateTime;
        }

        /// <summary>
        /// Converts the bool flag from a string back to a bool state
        /// </summary>
        /// <param name="strFlagValue">Text that represents a bool value</param>
        /// <returns>True if "1", otherwise False</returns>
        static public bool ConvertFlagValueToBool(string strFlagValue)
        {
            bool bState = false;
            // Only the exact string "1" is true; "true", " 1" and null are all false.
            if (strFlagValue == "1")
                bState = true;
            return bState;
        }

        /// <summary>
        /// Converts a bool value to string representation
        /// </summary>
        /// <param name="bState">bool state</param>
        /// <returns>String representing the bool state</returns>
        static public string ConvertBoolToFlag(bool bState)
        {
            string strValue = "0";
            if (bState)
                strValue = "1";
            return strValue;
        }
        #endregion



    }
}
