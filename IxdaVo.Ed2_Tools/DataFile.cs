#region Using Directives
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections;
//-------------
using IO = System.IO;
//-----------------------------
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_Utilities;

#endregion
//================================================================
//
//	Class access to binary DATA.TXT.txt Data files
//- modified to support CF card, so a temporary file is created
//  before the main file is written to the device.  This is
//  required so that certain parameters can be calculated and poked
//  into the fixed header positions.
//
//================================================================

// This name space contains supporting classes for the overall data login application

namespace IxdaVo.Ed2_Tools
{
	//================================================================
	//
	//	Status class - encapsulates the 16 byte status message
	//
	//================================================================

	//-----	Status Constructor 

	public class DataStatus
	{
		/// <summary>
		/// Each flag is one character of the status message, in the order StatusString writes and
		/// DecodeDataStatusMsg reads them.
		/// </summary>
		private bool		bFirstRecordAfterStandby;
		private bool		bAccDoseReset;
		private bool		bDoseAlarmOccurred;
		private bool		bDoseRateAlarmOccurred;
		private bool		bDoseAlarmAccepted;
		private bool		bDoserateAlarmAccepted;
		private bool		bLowBatteryOccurred;
		private bool		bDoseOverloadOccurred;
		private bool		bDoserateOverloadOccurred;

		private int			nGenerationPosition;	//- into the file in bytes

		//  create the default values
		public DataStatus()
		{
			bFirstRecordAfterStandby	= false;
			bAccDoseReset				= false;
			bDoseAlarmOccurred			= false;
			bDoseRateAlarmOccurred		= false;
			bDoseAlarmAccepted			= false;
			bDoserateAlarmAccepted		= false;
			bLowBatteryOccurred			= false;
			bDoseOverloadOccurred		= false;
			bDoserateOverloadOccurred	= false;
			nGenerationPosition			= 0;
		}

		//-------------------------
		// Status - string accessors

		public string StatusString()
		{
			// Nine flags padded with '0' to 16 characters. With only the first and last flags set,
			// the result is "1000000010000000" if ConvertBoolToFlag gives "1" and "0".
			string strStatus = "";
			strStatus += StringUtilities.ConvertBoolToFlag(this.bFirstRecordAfterStandby);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bAccDoseReset);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bDoseAlarmOccurred);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bDoseRateAlarmOccurred);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bDoseAlarmAccepted);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bDoserateAlarmAccepted);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bDoseOverloadOccurred);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bDoserateOverloadOccurred);
			strStatus += StringUtilities.ConvertBoolToFlag(this.bLowBatteryOccurred);
			return strStatus.PadRight(16, '0');
		}

		/// <summary>
		/// Tab-separated Yes/No columns, in the same order as StatusString.
		/// </summary>
		public string FormattedStatusString()
		{
			System.Text.StringBuilder strStatus = new StringBuilder();

			strStatus.Append((this.bFirstRecordAfterStandby) ?	"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bAccDoseReset) ?				"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bDoseAlarmOccurred) ?			"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bDoseRateAlarmOccurred) ?		"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bDoseAlarmAccepted) ?			"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bDoserateAlarmAccepted) ?		"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bDoseOverloadOccurred) ?		"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bDoserateOverloadOccurred) ?	"Yes" : "No");
			strStatus.Append("\t");
			strStatus.Append((this.bLowBatteryOccurred) ?			"Yes" : "No");

			return strStatus.ToString();
		}

		//-------------------------
		// Method to parse data into datastatus
		//-------------------------
		public void DecodeDataStatusMsg(string strStatusMsg)
		{
			// Characters past index 8 are ignored. A shorter message leaves the remaining flags as
			// they were. A null message throws inside the try, so no flag changes.
			try
			{
				int			nCount = 0;
				char		cStatus;

				char[]		cArray = strStatusMsg.ToCharArray();

				foreach (char c in cArray)
				{
					cStatus = c;

					switch (nCount++)
					{
						case 0:
							this.bFirstRecordAfterStandby	= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 1:
							this.bAccDoseReset				= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 2:
							this.bDoseAlarmOccurred			= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 3:
							this.bDoseRateAlarmOccurred		= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 4:
							this.bDoseAlarmAccepted			= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 5:
							this.bDoserateAlarmAccepted		= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 6:
							this.bDoseOverloadOccurred		= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 7:
							this.bDoserateOverloadOccurred	= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
						case 8:
							this.bLowBatteryOccurred		= StringUtilities.ConvertFlagValueToBool(cStatus.ToString());
							break;
					}
				}
			}
			catch
			{
			}
		}

		//-------------------------
		// Status - property accessors

		public bool DoseAlarmOccurred
		{
			set {this.bDoseAlarmOccurred		= value;}
			get	{return this.bDoseAlarmOccurred;}
		}

		public bool DoseRateAlarmOccurred
		{
			set {this.bDoseRateAlarmOccurred	= value;}
			get	{return this.bDoseRateAlarmOccurred;}
		}

		public bool DoseAlarmAccepted
		{
			set {this.bDoseAlarmAccepted		= value;}
			get	{return this.bDoseAlarmAccepted;}
		}

		public bool DoserateAlarmAccepted
		{
			set {this.bDoserateAlarmAccepted	= value;}
			get	{return this.bDoserateAlarmAccepted;}
		}

		public bool FirstRecordAfterStandby
		{
			set {this.bFirstRecordAfterStandby	= value;}
			get	{return this.bFirstRecordAfterStandby;}
		}

		public bool AccDoseReset
		{
			set {this.bAccDoseReset				= value;}
			get	{return this.bAccDoseReset;}
		}

		public bool LowBatteryOccurred
		{
			set {this.bLowBatteryOccurred		= value;}
			get	{return this.bLowBatteryOccurred;}
		}

		public bool DoseOverloadOccurred
		{
			set {this.bDoseOverloadOccurred		= value;}
			get	{return this.bDoseOverloadOccurred;}
		}

		public bool DoserateOverloadOccurred
		{
			set {this.bDoserateOverloadOccurred = value;}
			get	{return this.bDoserateOverloadOccurred;}
		}

		public int GenerationPosition
		{
			get	{return this.nGenerationPosition;}
			set	{this.nGenerationPosition = value;}
		}

		//-------------------------
		//	Method to dump status string for debug
		//-------------------------
		public override string ToString()
		{
			// Debug text only, for example "1000000000000000 at record 512".
			return this.StatusString() + " at record " + this.nGenerationPosition.ToString();
		}
	}

	//================================================================
	//
	//	TrialDataSummary class - encapsulates the trial data summary info
	//              for generic object display
	//	
	//	Constructor and methods
	//================================================================

	public class TrialDataSummary
	{
		//--------------------------------------------
		//  Define member variables
		//---------------------
		private int			nTrialNo;
		private	int			nSerialNo;
		private	DateTime	dtFirstRecordDateTime;
		private	DateTime	dtLastRecordDateTime;
		private int			nNoOfDataRecords;
		private int			nSampleRate;
		private int			nNoOfDetectors;
		private	string		strModelType;
		private int			nNoOfSetupRecords;
		private int			nNoOfCalRecords;
		private	bool		bFirstRecordFollowingStandby;
		private int			nCalFileRef;
		private int			nSetupFileRef;
		private	int			nVideoFileRef;
		private	string		strDataFileRef;
		private	DateTime	dtEntryDate;
		private	string		strTrialName;
		private	string		strTrialNotes;
		private CalibrationFile calibrationFile;
		private SetupFile		setupFile;
		private	double			dP1Sensitivity;
		private	double			dP2Sensitivity;
		private int			nDisabledRows;

		//  Constructor with default values
		public TrialDataSummary()
		{
			// MinValue dates and the "Unknown", "Undefined" and "None" strings mark fields that no
			// record has filled in yet.
			nTrialNo					= 0;
			nSerialNo					= 0;
			dtFirstRecordDateTime		= DateTime.MinValue;
			dtLastRecordDateTime		= DateTime.MinValue;
			nNoOfDataRecords			= 0;
			nSampleRate					= 0;
			nNoOfDetectors				= 0;
			nNoOfSetupRecords			= 0;
			nNoOfCalRecords				= 0;
			nCalFileRef					= 0;
			nSetupFileRef				= 0;
			nVideoFileRef				= 0;
			strDataFileRef				= "Unknown";

			strModelType				= "Unknown";
			dtEntryDate					= DateTime.MinValue;
			strTrialName				= "Undefined";
			strTrialNotes				= "None";

			// Unity sensitivity leaves readings unscaled until a calibration value is applied.
			dP1Sensitivity				= 1.0;	// default to unity
			dP2Sensitivity				= 1.0;	// default to unity
			bFirstRecordFollowingStandby = false;
			
			nDisabledRows				= 0;
			calibrationFile				= new CalibrationFile();
			setupFile					= new SetupFile();
		}

		//-------------------------
		// Object encapsulations
		//-------------------------

		public SetupFile SetupInfo
		{
			get	{ return this.setupFile;}
			set	{ this.setupFile = value;}
		}

		public CalibrationFile CalFileInfo
		{
			get	{ return this.calibrationFile; }
			set	{ this.calibrationFile = value; }
		}

		//-------------------------
		// TrialDataSummary - property encapsulations
		//-------------------------

		public int DisabledRows
		{
			get	{ return this.nDisabledRows; }
			set	{ this.nDisabledRows = value; }
		}

		public int TrialNo
		{
			set	{ this.nTrialNo = value; }
			get	{ return this.nTrialNo; }
		}


		//--------------------
		//  Member Properties
		public int NoOfSetupRecords
		{
			set	{ this.nNoOfSetupRecords = value; }
			get	{ return this.nNoOfSetupRecords; }
		}
		
		public int NoOfCalRecords
		{
			set	{ this.nNoOfCalRecords = value; }
			get	{ return this.nNoOfCalRecords; }
		}
		
		public int NoOfDetectors
		{
			set	{ this.nNoOfDetectors = value; }
			get	{ return this.nNoOfDetectors; }
		}
		
		public int NoOfDataRecords
		{
			set	{ this.nNoOfDataRecords = value; }
			get	{ return this.nNoOfDataRecords; }
		}

		public string ModelType
		{
			set	{ this.strModelType = value; }
			get	{ return this.strModelType; }
		}
		
		public int SerialNo
		{
			set	{ this.nSerialNo = value; }
			get	{ return this.nSerialNo; }
		}
		
		public int SampleRate
		{
			set	{ this.nSampleRate = value; }
			get	{ return this.nSampleRate; }
		}
		
		public DateTime FirstRecordDateTime
		{
			set	{ this.dtFirstRecordDateTime = value; }
			get	{ return this.dtFirstRecordDateTime; }
		}

		public DateTime LastRecordDateTime
		{
			set	{ this.dtLastRecordDateTime = value; }
			get	{ return this.dtLastRecordDateTime; }
		}

		public int CalFileRef
		{
			set	{ this.nCalFileRef = value; }
			get	{ return this.nCalFileRef; }
		}
		
		public int SetupFileRef
		{
			set	{ this.nSetupFileRef = value; }
			get	{ return this.nSetupFileRef; }
		}
		
		public int VideoFileRef
		{
			set	{ this.nVideoFileRef = value; }
			get	{ return this.nVideoFileRef; }
		}
		
		public DateTime ManagerEntryDate
		{
			set	{ this.dtEntryDate = value; }
			get	{ return this.dtEntryDate; }
		}

		public string DataFileRef
		{
			set	{ this.strDataFileRef = value; }
			get	{ return this.strDataFileRef; }
		}

		public string TrialNotes
		{
			set	{ this.strTrialNotes = value; }
			get	{ return this.strTrialNotes; }
		}

		public string TrialName
		{
			set	{ this.strTrialName = value; }
			get	{ return this.strTrialName; }
		}

		public double P1Sensitivity
		{
			set	{ this.dP1Sensitivity = value; }
			get	{ return this.dP1Sensitivity; }
		}

		public double P2Sensitivity
		{
			set	{ this.dP2Sensitivity = value; }
			get	{ return this.dP2Sensitivity; }
		}

		public bool FirstRecordFollowingStandby
		{
			set	{this.bFirstRecordFollowingStandby = value; }
			get	{ return this.bFirstRecordFollowingStandby; }
		}
		
	}

	//================================================================
	//
	//	DataFile Class access to binary DATA.TXT.txt Data files
	//- modified to support CF card, so a temporary file is created
	//  before the main file is written to the device.  This is
	//  required so that certain parameters can be calculated and poked
	//  into the fixed header positions.
	//
	//================================================================
	public class DataFile : ED2File
	{
		//-------------------------
		// Data File - Events
		//-------------------------

		//-------------------------
		// File created event handler
		public event DataFileEventHandler	eventFileCreated		= null;
		/// <summary>
		/// The sender argument carries the bool result, not this object, so handlers must cast it
		/// to bool.
		/// </summary>
		private void SendFileCreatedEvent(bool bResult)
		{
			// Send file created event
			if (eventFileCreated != null)
			{
				eventFileCreated(bResult, EventArgs.Empty);
			}
		}

		//-------------------------
		// File progress event handler
		public event DataFileEventHandler	eventFileProgress		= null;

		//-------------------------
		// File copying event handler
		public event DataFileEventHandler	eventFileCopying		= null;
		private void SendFileCopyingEvent()
		{
			// Send file Copying event
			if (eventFileCopying != null)
			{
				eventFileCopying(this, EventArgs.Empty);
			}
		}

		//-------------------------
		// Data processing action event handler
		public event DataFileEventHandler	eventActionMsg			= null;

		//-------------------------
		// end of DataFile Events
		//-------------------------

		//-------------------------
		// Define constants
		private readonly string strFilePrefix			= "DATA.TXT";
		private readonly string strTempFilePrefix		= "TEMP.TXT";

		//-------------------------
		// Data File - Variables
		//-------------------------
		private	string			strFilePathAndName		= "";
		private	string			strLastDataRecord		= "";


		//Data Dimensions
		private			double	dFileByteSize;

		// Data Storage
		private			ArrayList alContentFilesList;		// Store trial files list
		private			ArrayList alTrialsData;				// Store selected trials
		private			DataTrial dataTrial				= new DataTrial();
		private			int		nBlankRecordsCounted	= 0;	// blank records flag for processing end of data
		private			int		nDataTrialCounter		= 0;		// Data Trial Counter
		private			int		nTotalDataRecordCounter	= 0;	// Total Data Records Counter
		private			int		nTrialDataRecordCounter	= 0;	// Trial Data Records Counter
		private			bool	bStoreData				= false;// used to continue search through first records of all trials
		private			double	dFileMbSize				= 0;// used to store file size in MB
		private			bool	bOverWriteSource		= false;

		//-------------------------
		// Create class 
		public DataFile()
		{
			FileMbSize		= 1; // default file size = 1Mb
			alContentFilesList = new ArrayList();
			alTrialsData	= new ArrayList();
		}

		//-------------------------
		// Create class public methods
		//-------------------------

		//-------------------------
		// Create DataFile

		public void CreateDataFile()
		{
			// Steps run in order: main file, then temp file, then contents. A failure or exception
			// at any step skips the rest. The created event is raised in every case.
			bool bSaveResult = false;
			try
			{
				// Get the file to write a new data file

				if (CreateFile(this.strFilePathAndName,""))
				{
					// Create a temporary file to compile the data file in.
					if (CreateTempFile(strTempFilePrefix))
					{
						if (GenerateDataFileContents())
						{
							bSaveResult = true;
						}
					}
				}
			}
			catch
			{
				bSaveResult = false;
			}

			// Send file created event
			SendFileCreatedEvent(bSaveResult);
		}

		//-------------------------
		// Get user file path and names

		public bool SelectDataFileOpen()
		{
			// The default name seeds the dialog. It is passed by ref, so the user's choice
			// replaces it.
			strFilePathAndName = strFilePrefix;
			return SelectFileOpen(ref strFilePathAndName);
		}

		public bool SelectDataFileSave()
		{
			strFilePathAndName = strFilePrefix;
			return SelectFileSave(ref strFilePathAndName);
		}

		//-------------------------
		// Write file contents

		private bool GenerateDataFileContents()
		{
			bool	bResult = false;
			int		nTotalBytesWritten = 0;
			// Forwards progress raised by the base class through eventFileProgress, attached
			// once however often the file is created.
			eventBaseFileProgress -= new DataFileEventHandler(dataFile_eventFileProgress);
			eventBaseFileProgress += new DataFileEventHandler(dataFile_eventFileProgress);


			try
			{
				// Step through the file list
				foreach (string strFilePath in alContentFilesList)
				{
					string strfile = "";

					// Check whether it's the Trial separator line or there's a data file
					if (strFilePath == "Trial Separator")
					{
						// The literal "Trial Separator" entry becomes a single space between
						// trials. strfile stays empty, so this entry adds nothing to
						// nTotalBytesWritten.
						WriteFileAndCheckSum(" ", false);	// Don't append CheckSum
					}
					else
					{
						System.IO.StreamReader sr = new System.IO.StreamReader(strFilePath);
						strfile = sr.ReadToEnd();
						sr.Close();

						// Write the Data line
						WriteFileAndCheckSum(strfile, false);	// Don't append CheckSum
					}

					// Update the bytes counters
					nTotalBytesWritten += strfile.Length;

					// Send event if required
					SendProgressEvent(nTotalBytesWritten);
				}

				// Update the Byte size variable with bytes left to write to the last block
				this.FileByteSize = (dFileByteSize - nTotalBytesWritten);  

				bResult = WriteFileFillerBytes();
				if (bResult)
				{
					// Send file copying event
					SendFileCopyingEvent();

					//  Copy the file from the temporary to the main location.
					try
					{
						// The main file is replaced from the temp file only after the filler bytes
						// succeed. An existing target is overwritten.
						System.IO.File.Copy(FullTempFilePath, FullFilePath, true);
					}
					catch
					{
						bResult = false;
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
				bResult = false;
			}
			return bResult;
		}

		//-------------------------
		// Send progress event to parent class
		private void dataFile_eventFileProgress (object obj, EventArgs e)
		{
			// The base class must raise this with a boxed int byte count, or the cast throws.
			SendProgressEvent((int) obj);
		}

		//-------------------------
		// Send progress event to parent class
		private void SendProgressEvent(int nBytesWritten)
		{
			// Send progress event only when the nBytesWritten is equal to 1% of the file size
			if (nBytesWritten % SendMsgSize == 0)
			{
				if (eventFileProgress != null)
				{
					// The byte count travels in the sender argument.
					eventFileProgress(nBytesWritten, EventArgs.Empty);
				}
			}
		}

		//-------------------------
		// Send action event to Status Window
		private void SendActionEvent(string strMsg)
		{
			// Send the message
			if (eventActionMsg != null)
			{
				// The message text travels in the sender argument.
				eventActionMsg(strMsg, EventArgs.Empty);
			}
		}

		//-------------------------
		// End of Create DataFile
		//-------------------------

		//-------------------------
		// Check if the selected file is empty
		public bool IsDataFileEmpty(string strPath)
		{
			// The file counts as empty only when its first three characters are spaces. A failed
			// open or any exception reports it as not empty.
			bool	bResult = false;	// access to file data
			bool	bEof = false;		// end of the file bool
			bool	bFileEmpty = false;	// indicates that there is no data in the file
			char[]	cData	= new char[RecordSize];	// Data Buffer

			try
			{
				if(this.OpenFileForReading(strPath + strFilePrefix))
				{
					// Open the File and Load first 512 bytes in the cData array
					bResult = this.LoadFileBytes(cData, ref bEof);

					if (bResult && (new string(cData,0,3) == "   "))
					{
						bFileEmpty = true;
					}
				}
			}
			catch
			{
				bFileEmpty = false;
			}
			finally
			{
				// Runs even when the open failed.
				this.CloseFileForReading();
			}

			return bFileEmpty;
		}

		//-------------------------
		// Check the size of the now base file and returns value in MB

		public long BaseFileSize (string strPath)
		{
			// -1 means missing or unreadable. Integer division truncates, so 3,000,000 bytes gives
			// 2 and anything under 1,048,576 gives 0.
			long	lFileSizeMB = -1; // size in MB

			try
			{
				if (System.IO.File.Exists(strPath + strFilePrefix))
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(strPath + strFilePrefix);
					// Get file size in MB
					lFileSizeMB = (fileInfo.Length / 1024 / 1024);
				}
			}
			catch
			{
				lFileSizeMB = -1;
			}
			return lFileSizeMB;
		}

		//-------------------------
		// Load the whole file in the DataStructure

		public void LoadDataFile()
		{
			bool	bResult = false;	// access to file data
			bool	bEof = false;		// end of the file bool
			bool	bBlankRecord = false;	// blank record flag
			char[]	cData	= new char[RecordSize];

			try
			{
				// Initialise variables

				alTrialsData.Clear();
				// A trial left unfinished by an earlier load (stopped at an unrecognised record)
				// must not run into this load's first trial.
				dataTrial.Clear();
				strLastDataRecord = "";

				// The counter is incremented before each trial is stored, so the first trial is
				// numbered 1.
				nDataTrialCounter		= 0;	// Start with 0 so if #1 0 is expected in the 1st incremented record.
				nTotalDataRecordCounter	= 0;
				nTrialDataRecordCounter	= 0;

				if(this.OpenFileForReading(strFilePathAndName))
				{
					do
					{
						// Open the File and load file bytes
						bResult = this.LoadFileBytes(cData, ref bEof);

						if (!bResult)
						{
							// A failed read ends loading with a false result.
							break;
						}

						// Each record is taken as the first 130 characters of the 512-character
						// buffer.
						if (!this.ParseDataFile(new string(cData,0,0+130), ref bBlankRecord))
						{
							bResult = false;
							break;
						}

						// At end of file a blank record is parsed with bDataEnd already true. This
						// sets the blank count past 3, so the trial still being built is stored
						// before the loop ends.
						if (bEof)
						{
							// in case the buffer is loaded
							bBlankRecord = bEof;
							bResult = this.ParseDataFile("     ", ref bBlankRecord);
						}

						if (!bResult)
						{
							break;
						}

					}while (!bBlankRecord);

				}
				else
				{
					bResult = false;
				}
			}
			catch
			{
				bResult = false;
			}
			finally
			{
				this.CloseFileForReading();
			}

			// Send file loading event
			if (this.eventFileCreated != null)
			{
				// Raised whether loading succeeded or not, with the result as sender.
				this.eventFileCreated (bResult, EventArgs.Empty);
			}
		}

		//-------------------------
		// Parse file contents and store them into the Data Structure
		// function return the read result (true = sucess, false = error)
		private bool ParseDataFile(string strFileContents, ref bool bDataEnd)
		{
			bool	bResult        = false;		// Return value of this functions

			try
			{
				// Setting the count to 4 makes the next blank record exceed the threshold of 3 at
				// once.
				if (bDataEnd)
				{
					nBlankRecordsCounted = 4;	// within 3 of end of some old data formats
				}

				// Strings of 3 characters or fewer are skipped but still count as a successful
				// parse.
				if (strFileContents.Length > 3)
				{
					string	strRecordIdentifier = strFileContents.Substring(0, 3); // Get the first field - record type (3 chars only)
					string	strMessage		= "";	

					switch (strRecordIdentifier)
					{
						case "095":	// Calibration Record
							strMessage				= "Calibration record read:";
							this.nBlankRecordsCounted = 0;

							// The fields read here reach index 46, so only records longer than 50
							// characters are read. Anything that fails to parse falls back to 0 or
							// "Unknown".
							if (strFileContents.Length > 50)
							{
								// Get the first line of the file
								try
								{
									dataTrial.TrialDataSummary.SerialNo = int.Parse(strFileContents.Substring(7, 4));
								}
								catch
								{
									dataTrial.TrialDataSummary.SerialNo = 0;
								}
								try
								{
									dataTrial.TrialDataSummary.NoOfDetectors = int.Parse(strFileContents.Substring(43, 3)); 
								}
								catch
								{
									dataTrial.TrialDataSummary.NoOfDetectors = 0;
								}
								try
								{
									dataTrial.TrialDataSummary.ModelType = strFileContents.Substring(18, 5);
								}
								catch
								{
									dataTrial.TrialDataSummary.ModelType = "Unknown";
								}
							}
							// Get the calibration record
							dataTrial.AddCalRecords(strFileContents.TrimEnd(' '));
							break;

						case "120":	// Setup Record
							strMessage				= "Setup record read:";
							// Any calibration, setup or data record resets the blank run. Only
							// consecutive blanks can end the data.
							this.nBlankRecordsCounted = 0;

							// Get the setup record
							dataTrial.AddSetupRecords(strFileContents.TrimEnd(' '));
							break;

						case "048":	// Data Record
							nTotalDataRecordCounter++;
							nTrialDataRecordCounter++;
							this.nBlankRecordsCounted = 0;

							// Only the first data record of each trial supplies the sample rate,
							// the start time and the standby flag. A sample rate that fails to
							// parse defaults to 10.
							if (nTrialDataRecordCounter == 1 && strFileContents.Length > 30)
							{
								// Get the first record of the Trial - used for informing the trial header				
								// Store the GetFirstRecordInfo info in the data structure
								try
								{
									dataTrial.TrialDataSummary.SampleRate = int.Parse(strFileContents.Substring(7, 4));
								}
								catch
								{
									dataTrial.TrialDataSummary.SampleRate = 10;
								}

								dataTrial.TrialDataSummary.FirstRecordDateTime = StringUtilities.ConvertDateTimeFromEd2Format(strFileContents.Substring(11, 14));
								dataTrial.TrialDataSummary.FirstRecordFollowingStandby = StringUtilities.ConvertFlagValueToBool(strFileContents.Substring(25, 1));
							}

							// Process actual record if required.
							strLastDataRecord = strFileContents.TrimEnd(' ');

							// set parameters from the records
							if (bStoreData)
							{
								// A rejected record aborts parsing. The exception is caught below,
								// so ParseDataFile returns false and LoadDataFile stops.
								if(!dataTrial.AddDataRecords(ref strLastDataRecord))
								{
									throw new ApplicationException(strLastDataRecord);
								}
							}

							// Display data every 1000 records
							if ((nTotalDataRecordCounter % 1000) == 0)
							{	
								strMessage = "Data records read:" + nTotalDataRecordCounter.ToString();
							}
							break;

						case "   ":	// Empty flag
							strMessage				= "Format or inter trial spacer record read:";
							this.nBlankRecordsCounted++;

							// Four consecutive blank records end the data. Fewer are treated as
							// spacers between trials.
							if (nBlankRecordsCounted > 3)	// should be 2 chars only, but for some data 3 chars seen
							{
								bDataEnd = true;
								strMessage += " - End Of valid data records";
							}

							// If you've found some records in the trials then output a trial record
							if (dataTrial.SetupRecords.Count > 0)
							{
								// Fill the data summary object with the necessary parameters
								nDataTrialCounter++;
								dataTrial.TrialDataSummary.TrialNo = nDataTrialCounter;
								dataTrial.TrialDataSummary.NoOfCalRecords = dataTrial.CalRecords.Count;
								dataTrial.TrialDataSummary.NoOfSetupRecords = dataTrial.SetupRecords.Count;
								dataTrial.TrialDataSummary.NoOfDataRecords = nTrialDataRecordCounter;

								// reset counter to zero
								nTrialDataRecordCounter = 0;

								// Store last record info
								if (strLastDataRecord.Length > 30)	// for older EC200's - has A in the second record
								{
									dataTrial.TrialDataSummary.LastRecordDateTime = StringUtilities.ConvertDateTimeFromEd2Format(strLastDataRecord.Substring(11, 14));
								}

								// Cleared so the next trial cannot take this trial's end time.
								strLastDataRecord = "";

								// clone the dataTrial without the reference
								alTrialsData.Add(new DataTrial(dataTrial));

								// Clear data for next trial
								dataTrial.Clear();
							}
							break;

						default:
							// An unknown record type ends loading, but the parse still returns
							// true.
							bDataEnd = true;
							strMessage = "Unrecognised record: " + strFileContents.Substring(0, 100).Replace("\\",
								"").Replace("\r", " ").Replace("\n", " ") + "\n- Stopped Processing\n";
							break;
					}

					if (strMessage != "")
					{
						// Send trial action event
						SendActionEvent(strMessage);
					}
				}
				
				bResult = true;
			}
			catch (Exception e)
			{
				// Send trial action event
				SendActionEvent(e.Message);
				bResult = false;
			}
			return bResult;
		}

		//-------------------------
		// Select Data file.
		//
		//  (True = Display file dialog, false = Don't)

		public bool ViewDataFile(bool bShowFileSelection)
		{
			return base.ViewFile(bShowFileSelection);
		}

		//-------------------------
		// Data File class Encapsulation
		//-------------------------

		public string FullPath
		{
			// The getter returns the base class path, so it need not echo the directory given to
			// the setter.
			get { return base.FullFilePath; }
			// The value is a directory. The fixed file name is appended to it.
			set { this.strFilePathAndName = value + strFilePrefix; }
		}

		public ArrayList	FileList
		{
			// Each entry is a file path to copy in, or the literal "Trial Separator".
			set { this.alContentFilesList = value; }
		}

		public ArrayList TrialsData
		{
			get { return this.alTrialsData; }
		}

		public double	FileMbSize
		{
			set 
			{
				dFileMbSize = value;
				// One MB is 1,048,576 bytes, so 2.5 gives 2,621,440.
				dFileByteSize = (dFileMbSize * 1024 * 1024); // size in Bytes
			}
		}

		public bool StoreData
		{
			// When false, loading builds only the trial summaries and data records are not added.
			set {bStoreData = value; }
		}

		/// <summary>
		/// Set by the toolkit before CreateDataFile. The source files are only read, never written.
		/// </summary>
		public bool OverWriteSource
		{
			set { bOverWriteSource = value; }
		}
	}
}
