/*
 * Builds and reads the fixed-width text records that carry a device's calibration values and setup
 * values, and collects the data records of one trial. CalibrationFile and SetupFile each keep
 * every field as a string and join the fields, in a set order and width, into a body. They frame
 * that body as a three-digit body length, a four-character checksum and then the body. Their
 * parsers check the framing first, then cut the fields back out at the same offsets. File dialogs
 * and disk access come from the ED2File base, so a path has to be chosen through a Select method
 * or FullPath before a Load or Create call. DataTrial keeps parsed data records alongside raw
 * calibration and setup strings and a summary.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.IO.Ports;

namespace IxdaVo.Ed2_Tools
{
	/// <summary>
	/// AllRows is set to 0, so a ReportRange left at its default value reads as AllRows;
	/// SelectedRows and DatedRows follow as 1 and 2.
	/// </summary>
	public enum ReportRange
	{
		AllRows = 0,
		SelectedRows,
		DatedRows,
	}

    /// <summary>
    /// CAL takes the implicit value 0 and SETUP takes 1, so a defaulted ConfigType reads as CAL.
    /// </summary>
    public enum ConfigType
    {
        CAL,
        SETUP,
    }

	/// <summary>
	/// WinErr is pinned to 0, so a SystemOS left at its default reads as WinErr; the rest count up
	/// from 1 in declared order, ending with Win32s at 7.
	/// </summary>
	public enum SystemOS
	{
		WinErr = 0, 
		Win95,
		Win98,
		WinME,
		WinNT,
		Win2K,
		WinXP,
		Win32s
	}

    public delegate void DataFileEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Holds one calibration record as strings and turns it into, or reads it from, a 95-character
	/// body behind the length-and-checksum header.
	/// </summary>
	public class CalibrationFile :ED2File
	{
        /// <summary>
        /// Each of these is written at a fixed width: serial 4, version 7, model 5, dead time 4,
        /// start-up message 16, detector count 3 and pin code 4. ParseCalFile reads them back from
        /// the same offsets.
        /// </summary>
        private string strSerialNo;
        private string strSoftwareVersion;
        private string strModelType;
        private string strDeadTime;
        private string strStartUpMsg;
        private string strNoOfDetectors;
        private string strPinCode;

        /// <summary>
        /// There are six detector slots, each a 2-character type followed by a 4-character ISCF.
        /// All six are always written in slot order, whatever NoOfDetectors holds.
        /// </summary>
        private string strDetector1Type;
        private string strDetector1ISCF;
        private string strDetector2Type;
        private string strDetector2ISCF;
        private string strDetector3Type;
        private string strDetector3ISCF;
        private string strDetector4Type;
        private string strDetector4ISCF;
        private string strDetector5Type;
        private string strDetector5ISCF;
        private string strDetector6Type;
        private string strDetector6ISCF;

        /// <summary>
        /// These two 8-character fields close the body.
        /// </summary>
        private string strCalDate;
        private string strReCalDate;

        /// <summary>
        /// Default file name. The Select methods put it in the dialog, and the FullPath setter
        /// appends it to a folder.
        /// </summary>
        private readonly string strFilePrefix = "CAL.TXT";
        /// <summary>
        /// Path used by LoadCalibrationFile and CreateCalibrationFile. It stays empty until a
        /// Select method or the FullPath setter fills it.
        /// </summary>
        private string strFilePathAndName = "";

		/// <summary>
		/// Every default already has exactly the width that WriteFileString asks for, so a fresh
		/// object gives a 95-character body.
		/// </summary>
		public CalibrationFile()
		{
            strSerialNo = "0000";
            strSoftwareVersion = "VER.1.1";
            strModelType = "ED3-X";
            strDeadTime = "0000";

            strStartUpMsg = " $Sv/h     $Sv  ";

            strNoOfDetectors = "001";

            strPinCode = "0000";

            strDetector1Type = "01";
            strDetector1ISCF = "3200";
            
            strDetector2Type = "01";
            strDetector2ISCF = "3200";

            strDetector3Type = "01";
            strDetector3ISCF = "3200";

            strDetector4Type = "01";
            strDetector4ISCF = "3200";

            strDetector5Type = "01";
            strDetector5ISCF = "3200";

            strDetector6Type = "01";
            strDetector6ISCF = "3200";

            strCalDate = "20000101";
            strReCalDate = "20010101";
		}

        /// <summary>
        /// CreateFile puts the length and checksum header in front of the body, so the file holds
        /// what WriteCalFileString returns. Any failure, including an exception, gives false.
        /// </summary>
        public bool CreateCalibrationFile()
        {
            bool bResult = false;

            try
            {
                string strFileContents = WriteFileString();
                // strFilePathAndName has to be set first, by SelectCalFileSave or the FullPath
                // setter; otherwise it is still the empty string from the field initialiser.
                if (CreateFile( strFilePathAndName,strFileContents))
                {
                    bResult = true;
                }
            }
            catch 
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Seeds the name with CAL.TXT, then lets SelectFileSave replace strFilePathAndName by
        /// reference; its result is passed straight back.
        /// </summary>
        public bool SelectCalFileSave()
        {
            strFilePathAndName = strFilePrefix;
            return(SelectFileSave(ref strFilePathAndName));
        }

        /// <summary>
        /// Before the dialog runs, any earlier path is overwritten with the bare CAL.TXT name,
        /// whatever SelectFileOpen then returns.
        /// </summary>
        public bool SelectCalFileOpen()
        {
            strFilePathAndName = strFilePrefix;
            return (SelectFileOpen(ref strFilePathAndName));
        }

        /// <summary>
        /// Frames the body as length, checksum and body. For example, the default body has 95
        /// characters, so strLen is "095" and the result is 3 + 4 + 95 = 102 characters, the exact
        /// length ParseCalFile accepts. The parser reads the checksum as four characters, so a
        /// round trip needs CalcCheckSumString to give four.
        /// </summary>
        public string WriteCalFileString()
        {
            string strResult;
            string strFileContents;
            string strLen;
            string strChkSum;

            strResult = "";

            strFileContents = WriteFileString();

            // PadLeft only widens the text. A body of 1000 or more characters would get a
            // four-digit length, and the parser reads only three digits.
            strLen = strFileContents.Length.ToString().PadLeft(3, '0');

            strChkSum = StringUtilities.CalcCheckSumString(strFileContents);

            strResult = strLen + strChkSum + strFileContents;
                                    
            return strResult;
        }

        /// <summary>
        /// Joins the fields with no separators. This order and these widths define every offset in
        /// ParseCalFile, so any change here must be mirrored there.
        /// </summary>
        private string WriteFileString()
        {
            StringBuilder sbResult = new StringBuilder();

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strSerialNo, 4));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strSoftwareVersion, 7));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strModelType, 5));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDeadTime, 4));

            // The start-up message is the only calibration field padded on the right, which keeps
            // its text left-aligned in 16 characters.
            sbResult.Append(StringUtilities.CheckStringFormatPadRight(strStartUpMsg,16));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strNoOfDetectors, 3));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strPinCode, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector1Type, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector1ISCF, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector2Type, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector2ISCF, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector3Type, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector3ISCF, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector4Type, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector4ISCF, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector5Type, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector5ISCF, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector6Type, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDetector6ISCF, 4));

            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strCalDate, 8));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strReCalDate, 8));
                        
            return sbResult.ToString();
        }

        /// <summary>
        /// Whatever LoadFile reads goes to ParseCalFile, so the file on disk must hold the full
        /// header as well as the body. A failed read leaves every field unchanged and returns
        /// false.
        /// </summary>
        public bool LoadCalibrationFile()
        {
            bool bResult = false;
            string strFileContents = "";
            
            if(LoadFile(strFilePathAndName,ref strFileContents))
            {
                bResult = ParseCalFile(strFileContents);                
            }

            return bResult;
        }

        /// <summary>
        /// Runs three frame checks before it assigns any field: the text is longer than the
        /// 7-character header, the stored length plus 7 equals the total length, and the stored
        /// checksum matches the body's checksum. If the frame passes but the body is shorter than
        /// 95 characters, a later Substring throws after earlier fields were already overwritten.
        /// The catch then returns false with those fields changed.
        /// </summary>
        public bool ParseCalFile(string strFileContents)
        {
            bool bResult = false;

            try
            {
                // At least one body character must follow the 3-digit length and the 4-character
                // checksum.
                if (strFileContents.Length > (3 + 4))
                {
                    int iLen = int.Parse(strFileContents.Substring(0, 3));
                    string strChkSum = strFileContents.Substring(3, 4);

                    // For example, a default file is "095", then the checksum, then 95 characters,
                    // so 95 + 7 = 102 matches its length.
                    if ((iLen + (3 + 4)) == strFileContents.Length)
                    {
                        if (strChkSum == StringUtilities.CalcCheckSumString(strFileContents.Substring(3 + 4, iLen)))
                        {

                            // Offsets count from 7, just past the header. Each offset is the
                            // previous offset plus the previous field's width; for example, the
                            // start-up message starts at 7 + 4 + 7 + 5 + 4 = 27.
                            strSerialNo = strFileContents.Substring(3 + 4, 4);
                            strSoftwareVersion = strFileContents.Substring(3 + 4 + 4, 7);
                            strModelType = strFileContents.Substring(3 + 4 + 4 + 7, 5);
                            strDeadTime = strFileContents.Substring(3 + 4 + 4 + 7 + 5, 4);

                            strStartUpMsg = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4, 16);

                            strNoOfDetectors = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16, 3);
                            strPinCode = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3, 4);

                            // The detector slots start at offset 50 and each takes 6 characters.
                            // Slot n's type sits at 50 + 6(n-1), and its ISCF starts two
                            // characters later; slot 2's type is therefore at 56.
                            strDetector1Type = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4, 2);
                            strDetector1ISCF = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2, 4);
                            
                            strDetector2Type = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4, 2);
                            strDetector2ISCF = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2, 4);

                            strDetector3Type = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4, 2);
                            strDetector3ISCF = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2, 4);

                            strDetector4Type = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4, 2);
                            strDetector4ISCF = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2, 4);

                            strDetector5Type = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4, 2);
                            strDetector5ISCF = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2, 4);

                            strDetector6Type = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4, 2);
                            strDetector6ISCF = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2, 4);

                            // After the six slots (50 + 36 = 86) come the two 8-character dates at
                            // 86 and 94, ending at 102, the full length of a default file.
                            strCalDate = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4, 8);
                            strReCalDate = strFileContents.Substring(3 + 4 + 4 + 7 + 5 + 4 + 16 + 3 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 2 + 4 + 8, 8);

                            bResult = true;
             
                        }
                    }
                }
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Returns true only when the stored pin equals the one derived from the stored serial
        /// number. A failed derivation yields "Err ", which matches only if the stored pin is that
        /// exact text.
        /// </summary>
        public bool CheckPinCode()
        {
            bool bResult;

            if (CalcEd2PinCode(strSerialNo) == strPinCode)
            {
                bResult = true;
            }
            else
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Parses the serial as a decimal number and writes it in hex, widened to six characters.
        /// It then moves the last two hex digits to the front, adds 1193046 with wrap-around at
        /// 2^24, and keeps the last four decimal digits. For example, hex "abcdef" rotates to
        /// "efabcd" = 15707085; plus 1193046 gives 16900131, minus 16777216 gives 122915, and the
        /// result is "2915".
        /// </summary>
        public string CalcEd2PinCode(string strSerialNo)
        {
            string strResult;
            string strTemp;
            int iTemp = 0;

            try
            {
                // The parameter hides the field of the same name, so this works on the argument
                // and never changes strSerialNo.
                strSerialNo = StringUtilities.CheckStringFormatPadLeft(strSerialNo, 4);

                // A non-numeric serial makes long.Parse throw, and the catch turns that into "Err
                // ". Convert.ToString with base 16 writes lowercase digits without leading zeros,
                // which Convert.ToInt32 below reads back.
                strResult = Convert.ToString(long.Parse(strSerialNo), 16);


                strResult = StringUtilities.CheckStringFormatPadLeft(strResult, 6);

                // Substring(4, 2) needs at least six characters, which the widening above is there
                // to supply. With more than six hex digits, only the first six are used.
                strTemp = strResult.Substring(4, 2) + strResult.Substring(0, 4);

                iTemp = Convert.ToInt32(strTemp, 16);

                // One subtraction is enough: the six-digit hex value and the constant are each
                // below 2^24, so their sum is below 2^25.
                iTemp = 1193046 + iTemp;
                if (iTemp >= 16777216)
                {
                    iTemp = iTemp - 16777216;
                }

                strResult = iTemp.ToString();

                // A sum with four digits or fewer (below 10000) counts as a failure and gives "Err
                // " instead of a zero-padded pin.
                if (strResult.Length > 4)
                {
                    strResult = strResult.Remove(0, (strResult.Length - 4));
                }
                else
                {
                    strResult = "Err ";
                }
            }
            catch
            {
                strResult = "Err ";
            }

            return strResult;
        }

        public bool ViewCalibrationFile(bool bShowFileSelection)
        {
            return (ViewFile(bShowFileSelection));
        }

        /// <summary>
        /// The getter reports the base class's FullFilePath, not strFilePathAndName. The setter
        /// takes a folder and appends CAL.TXT by plain concatenation, so the folder text needs its
        /// trailing separator.
        /// </summary>
        public string FullPath
        {
            get { return (FullFilePath); }
            set { strFilePathAndName = value + strFilePrefix; }
        }

        /// <summary>
        /// These setters store values exactly as given; widths are applied only when
        /// WriteFileString formats the body.
        /// </summary>
        public string SerialNo
        {
            get { return (strSerialNo); }
            set { strSerialNo = value; }
        }

        public string SoftwareVersion
        {
            get { return (strSoftwareVersion); }
            set { strSoftwareVersion = value; }
        }

        public string ModelType
        {
            get { return (strModelType); }
            set { strModelType = value; }
        }

        public string DeadTime
        {
            get { return (strDeadTime); }
            set { strDeadTime = value; }
        }

        public string StartUpMsg
        {
            get { return (strStartUpMsg); }
            set { strStartUpMsg = value; }
        }

        public string NoOfDetectors
        {
            get { return (strNoOfDetectors); }
            set { strNoOfDetectors = value; }
        }

        /// <summary>
        /// Setting PinCode or SerialNo does not check anything; CheckPinCode compares the two only
        /// when it is called.
        /// </summary>
        public string PinCode
        {
            get { return (strPinCode); }
            set { strPinCode = value; }
        }

        public string Detector1Type
        {
            get { return (strDetector1Type); }
            set { strDetector1Type = value; }
        }

        public string Detector1ISCF
        {
            get { return (strDetector1ISCF); }
            set { strDetector1ISCF = value; }
        }

        public string Detector2Type
        {
            get { return (strDetector2Type); }
            set { strDetector2Type = value; }
        }

        public string Detector2ISCF
        {
            get { return (strDetector2ISCF); }
            set { strDetector2ISCF = value; }
        }

        public string Detector3Type
        {
            get { return (strDetector3Type); }
            set { strDetector3Type = value; }
        }

        public string Detector3ISCF
        {
            get { return (strDetector3ISCF); }
            set { strDetector3ISCF = value; }
        }

        public string Detector4Type
        {
            get { return (strDetector4Type); }
            set { strDetector4Type = value; }
        }

        public string Detector4ISCF
        {
            get { return (strDetector4ISCF); }
            set { strDetector4ISCF = value; }
        }

        public string Detector5Type
        {
            get { return (strDetector5Type); }
            set { strDetector5Type = value; }
        }

        public string Detector5ISCF
        {
            get { return (strDetector5ISCF); }
            set { strDetector5ISCF = value; }
        }

        public string Detector6Type
        {
            get { return (strDetector6Type); }
            set { strDetector6Type = value; }
        }

        public string Detector6ISCF
        {
            get { return (strDetector6ISCF); }
            set { strDetector6ISCF = value; }
        }

        public string CalDate
        {
            get { return (strCalDate); }
            set { strCalDate = value; }
        }

        public string ReCalDate
        {
            get { return (strReCalDate); }
            set { strReCalDate = value; }
        }
    }

    /// <summary>
    /// Uses the same framing, dialog and load/save flow as CalibrationFile, over a 120-character
    /// body. The body holds a 64-character user text, numeric levels and times, and one-character
    /// flags, most of which are exposed as bool.
    /// </summary>
    public class SetupFile : ED2File
    {
        /// <summary>
        /// The written order differs from this declaration order; WriteFileString and
        /// ParseSetupFile, not this list, define the layout.
        /// </summary>
        private string strUserText;
        private string strSampleTime;
        private string strTotalDoseAlarmLevel;
        private string strTotalDoseRateAlarmLevel;
        private string strIndividualDoseAlarmLevel;
        private string strIndividualDoseRateAlarmLevel;
        private string strLCDBlankingTime;
        private string strBackLightBlankingTime;
        private string strDiskLoggingOn;
        private string strAllowChirp;
        private string strAllowBackLight;
        private string strAllowPushButtons;
        private string strBluetoothOn;
        private string strAllowStandby;
        private string strAllowPushButtonSetTime;
        private string strAllowLCDBlanking;
        private string strClearDose;
        private string strEnableAlarms;
        private string strAllowCalDisplay;
        private string strDisplaySv;
        private string strAlarmSoundLength;
        private string strResetDoseOnInsert;
        private string strButtonBeep;
        private string strDateTimeTimeout;
        private string strUkTimeFormat;

        /// <summary>
        /// Default file name, put in the dialogs and appended by the FullPath setter.
        /// </summary>
        private readonly string strFilePrefix = "SETUP.TXT";
        private string strFilePathAndName = "";
		
		/// <summary>
		/// UserText (16 of 64 characters), SampleTime (3 of 4), AlarmSoundLength and
		/// DateTimeTimeout (1 of 2 each) are shorter than their written widths and are left to the
		/// pad helpers to fit. The other defaults already match their widths.
		/// </summary>
		public SetupFile()
		{
            strUserText = "User Information";
            strSampleTime = "100";
            strTotalDoseAlarmLevel = "9999999";
            strTotalDoseRateAlarmLevel = "0999999";
            strIndividualDoseAlarmLevel = "9999999";
            strIndividualDoseRateAlarmLevel = "0999999";
            strLCDBlankingTime = "60";
            strBackLightBlankingTime = "30";
            strDiskLoggingOn = "00";
            strAllowChirp = "7";
            strAllowBackLight = "1";
            strAllowPushButtons = "1";
            strBluetoothOn = "1";
            strAllowStandby = "1";
            strAllowPushButtonSetTime = "0";
            strAllowLCDBlanking = "0";
            strClearDose = "0";
            strEnableAlarms = "1";
            strAllowCalDisplay = "1";
            strDisplaySv = "1";
            strAlarmSoundLength = "5";
            strButtonBeep = "1";
            strResetDoseOnInsert = "0";
            strDateTimeTimeout = "5";
            strUkTimeFormat = "1";
		}

        /// <summary>
        /// CreateFile puts the length and checksum header in front of the body, so the file holds
        /// what WriteSetupFileString returns. Any failure gives false.
        /// </summary>
        public bool CreateSetupFile()
        {
            bool bResult = false;

            try
            {
                // strFilePathAndName has to be set first, by SelectSetupFileSave or FullPath; it
                // starts empty.
                string strFileContents = WriteFileString();
                if (CreateFile( strFilePathAndName,strFileContents))
                {
                    bResult = true;
                }
            }
            catch 
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Any earlier path is overwritten with SETUP.TXT before the dialog, which may then replace
        /// it by reference.
        /// </summary>
        public bool SelectSetupFileOpen()
        {
            strFilePathAndName = strFilePrefix;
            return (SelectFileOpen(ref strFilePathAndName));
        }

        public bool SelectSetupFileSave()
        {
            strFilePathAndName = strFilePrefix;
            return (SelectFileSave(ref strFilePathAndName));
        }

        /// <summary>
        /// For example, the body is 120 characters, so the header is "120" plus the four-character
        /// checksum, making 127 characters in all.
        /// </summary>
        public string WriteSetupFileString()
        {
            string strResult;
            string strFileContents;
            string strLen;
            string strChkSum;

            strResult = "";

            strFileContents = WriteFileString();

            strLen = strFileContents.Length.ToString().PadLeft(3, '0');

            strChkSum = StringUtilities.CalcCheckSumString(strFileContents);

            strResult = strLen + strChkSum + strFileContents;
                                    
            return strResult;
        }

        /// <summary>
        /// This order is the file layout. AlarmSoundLength and DateTimeTimeout follow the
        /// disk-logging field, and the last four flags are ButtonBeep, UkTimeFormat,
        /// ResetDoseOnInsert and DisplaySv; ParseSetupFile reads them in the same order.
        /// </summary>
        private string WriteFileString()
        {
            StringBuilder sbResult = new StringBuilder();

            // UserText is padded on the right to 64 characters, the only setup field padded that
            // way.
            sbResult.Append(StringUtilities.CheckStringFormatPadRight(strUserText,64));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strSampleTime, 4));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strTotalDoseAlarmLevel, 7));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strTotalDoseRateAlarmLevel, 7));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strIndividualDoseAlarmLevel, 7));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strIndividualDoseRateAlarmLevel, 7));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strLCDBlankingTime, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strBackLightBlankingTime, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDiskLoggingOn, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAlarmSoundLength, 2));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDateTimeTimeout, 2));
            // AllowChirp gets one character like the flags, but it is kept as a plain string and
            // its default is "7".
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowChirp, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowBackLight, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowPushButtons, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strBluetoothOn, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowStandby, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowPushButtonSetTime, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowLCDBlanking, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strClearDose, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strEnableAlarms, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strAllowCalDisplay, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strButtonBeep, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strUkTimeFormat, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strResetDoseOnInsert, 1));
            sbResult.Append(StringUtilities.CheckStringFormatPadLeft(strDisplaySv, 1));
                        
            return sbResult.ToString();
        }

        public bool ViewSetupFile(bool bShowFileSelection)
        {
            return (ViewFile(bShowFileSelection));
        }

        public bool LoadSetupFile()
        {
            bool bResult = false;
            string strFileContents = "";
            
            // If LoadFile fails, nothing is parsed and every field keeps its value.
            if(LoadFile(strFilePathAndName,ref strFileContents))
            {
                bResult = ParseSetupFile(strFileContents);                
            }

            return bResult;
        }

        /// <summary>
        /// Applies the same three frame checks as ParseCalFile, then reads the fields at literal
        /// offsets from 7 to 126. A body that passes the checks but is shorter than 120 characters
        /// throws partway, after earlier fields are overwritten, and the catch returns false.
        /// </summary>
        public bool ParseSetupFile(string strFileContents)
        {
            bool bResult = false;

            try
            {
                if (strFileContents.Length > (3 + 4))
                {
                    int iLen = int.Parse(strFileContents.Substring(0, 3));
                    string strChkSum = strFileContents.Substring(3, 4);

                    if ((iLen + (3 + 4)) == strFileContents.Length)
                    {
                        if (strChkSum == StringUtilities.CalcCheckSumString(strFileContents.Substring(3 + 4, iLen)))
                        {
                            // For example, the user text ends at 7 + 64 = 71, where the
                            // 4-character sample time starts. The first alarm level therefore
                            // starts at 75, and each 7-wide level adds 7, up to 96.
                            strUserText = strFileContents.Substring(7, 64);
                            strSampleTime = strFileContents.Substring(71, 4);
                            strTotalDoseAlarmLevel = strFileContents.Substring(75, 7);
                            strTotalDoseRateAlarmLevel = strFileContents.Substring(82, 7);
                            strIndividualDoseAlarmLevel = strFileContents.Substring(89, 7);
                            strIndividualDoseRateAlarmLevel = strFileContents.Substring(96, 7);
                            // The two-character fields run from 103 to 111 in steps of 2; the
                            // fourteen one-character fields fill 113 to 126.
                            strLCDBlankingTime = strFileContents.Substring(103, 2);
                            strBackLightBlankingTime = strFileContents.Substring(105, 2);
                            strDiskLoggingOn = strFileContents.Substring(107, 2);
                            strAlarmSoundLength = strFileContents.Substring(109, 2);
                            strDateTimeTimeout = strFileContents.Substring(111, 2);
                            strAllowChirp = strFileContents.Substring(113, 1);
                            strAllowBackLight = strFileContents.Substring(114, 1);
                            strAllowPushButtons = strFileContents.Substring(115, 1);
                            strBluetoothOn = strFileContents.Substring(116, 1);
                            strAllowStandby = strFileContents.Substring(117, 1);
                            strAllowPushButtonSetTime = strFileContents.Substring(118, 1);
                            strAllowLCDBlanking = strFileContents.Substring(119, 1);
                            strClearDose = strFileContents.Substring(120, 1);
                            strEnableAlarms = strFileContents.Substring(121, 1);
                            strAllowCalDisplay = strFileContents.Substring(122, 1);
                            strButtonBeep = strFileContents.Substring(123, 1);
                            strUkTimeFormat = strFileContents.Substring(124, 1);
                            strResetDoseOnInsert = strFileContents.Substring(125, 1);
                            strDisplaySv = strFileContents.Substring(126, 1);

                            bResult = true;
                        }
                    }
                }
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        public string FullPath
        {
            // The getter reports the base class's FullFilePath. The setter appends SETUP.TXT to
            // the given folder text by plain concatenation.
            get { return (FullFilePath); }
            set { strFilePathAndName = value + strFilePrefix; }
        }

        public string UserText
        {
            get { return (strUserText); }
            set { strUserText = value ; }
        }

        public string SampleTime
        {
            get { return (strSampleTime); }
            set { strSampleTime = value ; }
        }

        public string TotalDoseAlarmLevel
        {
            get { return (strTotalDoseAlarmLevel); }
            set { strTotalDoseAlarmLevel = value ; }
        }

        public string TotalDoseRateAlarmLevel
        {
            get { return (strTotalDoseRateAlarmLevel); }
            set { strTotalDoseRateAlarmLevel = value; }
        }

        public string IndividualDoseAlarmLevel
        {
            get { return (strIndividualDoseAlarmLevel); }
            set { strIndividualDoseAlarmLevel = value ; }
        }

        public string IndividualDoseRateAlarmLevel
        {
            get { return (strIndividualDoseRateAlarmLevel); }
            set { strIndividualDoseRateAlarmLevel = value ; }
        }

        public string AlarmSoundLength
        {
            get { return (strAlarmSoundLength); }
            set { strAlarmSoundLength = value ; }
        }

        public string LCDBlankingTime
        {
            get { return (strLCDBlankingTime); }
            set { strLCDBlankingTime = value ; }
        }

        public string BackLightBlankingTime
        {
            get { return (strBackLightBlankingTime); }
            set { strBackLightBlankingTime = value; }
        }

        public string EnableDiskLogging
        {
            get { return (strDiskLoggingOn); }
            set { strDiskLoggingOn = value ; }
        }

        /// <summary>
        /// The getter returns true for any number above zero and false for zero, negatives or
        /// non-numeric text. The setter stores "88" or "00", so through EnableDiskLogging the raw
        /// text may hold other values that still read as true.
        /// </summary>
        public bool DiskLoggingOnStatus
        {
            get 
            {
                try
                {
                    if (int.Parse(strDiskLoggingOn) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return (false);
                    }
                }   
                catch
                {
                    return (false);
                }
            }

            set
            {
                if (value)
                {
                    strDiskLoggingOn = "88";
                }
                else
                {
                    strDiskLoggingOn = "00";
                }
            }
        }

        public string AllowChirp
        {
            get { return (strAllowChirp); }
            set { strAllowChirp = value; }
        }

        /// <summary>
        /// Each flag property converts between its one-character field and bool through
        /// StringUtilities, so the file holds whatever text ConvertBoolToFlag produces.
        /// </summary>
        public bool AllowBackLight
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strAllowBackLight)); }
            set { strAllowBackLight = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool AllowPushButtons
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strAllowPushButtons)); }
            set { strAllowPushButtons = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool BluetoothOn
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strBluetoothOn)); }
            set { strBluetoothOn = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool AllowStandby
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strAllowStandby)); }
            set { strAllowStandby = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool AllowPushButtonSetTime
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strAllowPushButtonSetTime)); }
            set { strAllowPushButtonSetTime = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool AllowLCDBlanking
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strAllowLCDBlanking)); }
            set { strAllowLCDBlanking = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool ClearDose
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strClearDose)); }
            set { strClearDose = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool EnableAlarms
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strEnableAlarms)); }
            set { strEnableAlarms = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool AllowCalDisplay
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strAllowCalDisplay)); }
            set { strAllowCalDisplay = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool DisplaySv
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strDisplaySv)); }
            set { strDisplaySv = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool ButtonBeep
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strButtonBeep)); }
            set { strButtonBeep = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool ResetDoseOnInsert
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strResetDoseOnInsert)); }
            set { strResetDoseOnInsert = StringUtilities.ConvertBoolToFlag(value); }
        }

        public bool UkTimeFormat
        {
            get { return (StringUtilities.ConvertFlagValueToBool(strUkTimeFormat)); }
            set { strUkTimeFormat = StringUtilities.ConvertBoolToFlag(value); }
        }

        public string DateTimeTimeout
        {
            get { return (strDateTimeTimeout); }
            set { strDateTimeTimeout = value; }
        }
    }

    /// <summary>
    /// Gathers one trial: parsed data records, calibration and setup strings stored exactly as
    /// received, and a summary set from outside. The lists are not checked against each other or
    /// against the summary.
    /// </summary>
    public class DataTrial
    {
        private ArrayList alDataRecords;
        private ArrayList alCalRecords;
        private ArrayList alSetupRecords;

        private TrialDataSummary tdSummary;

        /// <summary>
        /// The new ArrayLists hold the same elements as dt's lists, so adding to or clearing one
        /// trial's lists leaves the other's alone. The record objects themselves are shared, and
        /// the summary is assigned directly from dt.
        /// </summary>
        public DataTrial(DataTrial dt)
        {
            this.alDataRecords = new ArrayList(dt.DataRecords);
            this.alCalRecords = new ArrayList(dt.CalRecords);
            this.alSetupRecords = new ArrayList(dt.SetupRecords);
            this.tdSummary = dt.TrialDataSummary;
        }

        public DataTrial()
        {
            alDataRecords = new ArrayList();
            alCalRecords = new ArrayList();
            alSetupRecords = new ArrayList();

            tdSummary = new TrialDataSummary();            
        }

        /// <summary>
        /// The lists are emptied in place, so anyone holding a list from DataRecords sees it empty.
        /// The summary is replaced by a new object, not reset.
        /// </summary>
        public void Clear()
        {
            alDataRecords.Clear();
            alCalRecords.Clear();
            alSetupRecords.Clear();

            tdSummary = new TrialDataSummary();            
        }

        /// <summary>
        /// Built from the summary alone, so the counts shown are whatever TrialDataSummary holds,
        /// not the sizes of the lists here.
        /// </summary>
        public string DataSummaryString
        {
            get
            {
                string strResult;
                strResult = "Trial " + this.tdSummary.TrialNo + " ,Cal Records = " + this.tdSummary.NoOfCalRecords + " ,Setup Records = " + this.tdSummary.NoOfSetupRecords + " ,Data Records = " + this.tdSummary.NoOfDataRecords +
                            "\nSerial No: " + this.tdSummary.SerialNo +
                            "\nModel Type: " + this.tdSummary.ModelType +
                            "\nNo Of Detectors: " + this.tdSummary.NoOfDetectors +
                            "\nSample Rate: " + this.tdSummary.SampleRate +
                            "\nFirst Trial Record @: " + this.tdSummary.FirstRecordDateTime +
                            "\nLast Trial Record @: " + this.tdSummary.LastRecordDateTime +
                            "\nStarted Following Standby: " + this.tdSummary.FirstRecordFollowingStandby +
                            "\n\n";

                return strResult;
            }
        }
        
        public TrialDataSummary TrialDataSummary
        {
            get { return (this.tdSummary); }
            set { tdSummary = value; }
        }

        /// <summary>
        /// Returns the live list, so callers that add to or clear it change this trial.
        /// </summary>
        public ArrayList DataRecords
        {
            get { return (alDataRecords); }
        }

        /// <summary>
        /// A valid record is appended and true is returned. Otherwise strData is overwritten with
        /// the record's error message for the caller to show, and false is returned. Exceptions
        /// from ParseDataRecord are not caught here.
        /// </summary>
        public bool AddDataRecords(ref string strData)
        {
            bool bResult = false;
            
            DataRecord dl = ParseDataRecord(strData);
            
            if (dl.Valid)
            {
                alDataRecords.Add(dl);
            }
            else
            {
                strData = dl.ErrorMsg;
            }

            return bResult = dl.Valid;
        }

        /// <summary>
        /// These calibration strings are stored unparsed and unchecked.
        /// </summary>
        public void AddCalRecords(string strData)
        {
            alCalRecords.Add(strData);
        }

        /// <summary>
        /// These setup strings are also stored unparsed and unchecked.
        /// </summary>
        public void AddSetupRecords(string strData)
        {
            alSetupRecords.Add(strData);
        }

        public ArrayList CalRecords
        {
            get { return (alCalRecords); }
        }

        public ArrayList SetupRecords
        {
            get { return (alSetupRecords); }
        }

        /// <summary>
        /// Uses the same framing as the configuration files, followed by a 48-character body read
        /// at fixed offsets. The body holds a 4-digit sample rate at 7, a 14-character date-time at
        /// 11, a 16-character status at 25, and two 7-digit detector counts at 41 and 48, ending at
        /// 55.
        /// </summary>
        private DataRecord ParseDataRecord(string strUnFormatted)
        {
            DataRecord dlResult = new DataRecord();

            // Input of 7 characters or fewer skips every branch and comes back as constructed,
            // with Valid and ErrorMsg left at DataRecord's own defaults.
            if (strUnFormatted.Length > (3 + 4))
            {
                // There is no try block here, so a non-numeric length, or a body too short for the
                // offsets that still passes the checksum, throws to the caller.
                int iLen = int.Parse(strUnFormatted.Substring(0, 3));
                string strChkSum = strUnFormatted.Substring(3, 4);

                if ((iLen + (3 + 4)) == strUnFormatted.Length)
                {
                    if (strChkSum == StringUtilities.CalcCheckSumString(strUnFormatted.Substring(3 + 4, iLen)))
                    {
                        dlResult.ErrorMsg = "";
                        // The sample rate comes from the first four body characters, and the
                        // timestamp from the 14 characters after them.
                        dlResult.SampleDateTime = StringUtilities.ConvertDateTimeFromEd2Format(strUnFormatted.Substring(3 + 4 + 4, 14));
                        dlResult.SampleRate = int.Parse(strUnFormatted.Substring(3 + 4, 4));
                        dlResult.Status.DecodeDataStatusMsg(strUnFormatted.Substring(3 + 4 + 4 + 14, 8 + 8));
                        dlResult.Detector1Counts = int.Parse(strUnFormatted.Substring(3 + 4 + 4 + 14 + 8 + 8, 7));
                        dlResult.Detector2Counts = int.Parse(strUnFormatted.Substring(3 + 4 + 4 + 14 + 8 + 8 + 7, 7));

                        // On success ErrorMsg ends as "DataRecord ChkSum OK", replacing the empty
                        // string set above.
                        dlResult.Valid = true;
                        dlResult.ErrorMsg = "DataRecord ChkSum OK";
                    }
                    else
                    {
                        dlResult.Valid = false;
                        dlResult.ErrorMsg = "DataRecord ChkSum Failed";
                    }
                }
                else
                {
                    dlResult.Valid = false;
                    dlResult.ErrorMsg = "DataRecord Length Mismatch";
                }
            }
            
            return dlResult;
        }
    }
}
