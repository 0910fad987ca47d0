namespace IxdaVo.Ed2_Tools
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Create a txt file containing Ed3 records (DataRecord.cs holds these records)
    /// </summary>
    public class DataRecordsFile : ED2File
    {
        /// <summary>
        /// Used only as the default name shown in the save dialog.
        /// </summary>
        private readonly string strFilePrefix = "DATARECORDS.TXT";
        private readonly string strTempFilePrefix = "TEMPDR.TXT";
        private string strFilePathAndName = "";
        private int nSampleTime;
        private DateTime dtSampleEndDateTimeStart;
        private int nDetector1StartCounts;
        private int nDetector2StartCounts;
        private ArrayList alStatusMsgs;
        private int nNumOfRecords;
        private int nIncrementCountBy;
        private int nNumOfDetectors;

        public event DataFileEventHandler eventFileCreated;
        public event DataFileEventHandler eventFileProgress;
        public event DataFileEventHandler eventFileCopying;
        
        public DataRecordsFile()
        {
            nSampleTime = 10;
            // The first record's timestamp defaults to construction time unless SampleEndDateTime
            // is set.
            dtSampleEndDateTimeStart = DateTime.Now;
            nDetector1StartCounts = 0;
            nDetector2StartCounts = 0;
            nNumOfRecords = 1;
            nIncrementCountBy = 0;
            nNumOfDetectors = 2;
            alStatusMsgs = new ArrayList();
        }


        /// <summary>
        /// Creates an ED3 txt file containing data records formmated according to the variables
        /// supplied in order to generate the correct number of records, increment each record by a
        /// certain amount and create the third detector file if required
        /// </summary>
        public void CreateDataRecordsFile()
        {
            bool bStatus = false;

            try
            {
                // Create Data Records File for later copy
                if (CreateFile(strFilePathAndName, "") &&
                    CreateTempFile(strTempFilePrefix) &&
                    GenerateDataRecords())
                {
                    bStatus = true;
                }
            }
            catch
            {
                bStatus = false;
            }

            // Send Notification that File is Created
            if (eventFileCreated != null)
                eventFileCreated(bStatus, EventArgs.Empty);
        }

        /// <summary>
        /// Generates the simulated data records into the temporary file and copies it to the
        /// data records file
        /// </summary>
        /// <returns>True if successful</returns>
        private bool GenerateDataRecords()
        {
            bool bStatus = false;
            int nCountIncrement = 0;
            int nDateIncrement = 0;
            try
            {
                DataRecord drRecord = new DataRecord();
                drRecord.SampleRate = nSampleTime;
                drRecord.Valid = true;
                drRecord.ErrorMsg = "Sim Generated";
                // Starts with a default status. Once a status message matches, that status stays
                // on every later record until another one matches.
                drRecord.Status = new DataStatus();

                // Generate Sim Data and write to file
                for (int i = 0; i < nNumOfRecords; i++)
                {
                    nCountIncrement = i * nIncrementCountBy;
                    // Seconds offset: with a 10-second sample time, record 3 is 30 s after the
                    // start.
                    nDateIncrement = i * SampleTime;
                    drRecord.SampleDateTime = dtSampleEndDateTimeStart.AddSeconds(nDateIncrement);  // Increment by the sample time from start

                    // Check the Status Messages for an Insert Position
                    foreach (DataStatus ds in alStatusMsgs)
                    {
                        // When several messages share a position, the last one in the list wins.
                        if (ds.GenerationPosition == i)
                            drRecord.Status = ds;
                    }

                    // Any value other than 1 or 2 leaves the counts at zero. In case 1,
                    // Detector2Counts keeps its default of zero.
                    switch (nNumOfDetectors)
                    {
                    case 1:
                        drRecord.Detector1Counts = nDetector1StartCounts + nCountIncrement;
                        break;

                    case 2:
                        drRecord.Detector1Counts = nDetector1StartCounts + nCountIncrement;
                        drRecord.Detector2Counts = nDetector2StartCounts + nCountIncrement;
                        break;
                    }

                    // The return value is ignored, so a failed write does not stop generation; a
                    // message box is shown for each failure instead.
                    this.WriteFileAndCheckSum(drRecord.CreateDataRecordString(NumOfDetectors), true);

                    // Progress is sent as a record index every 100 records (0, 100, 200, …), not
                    // as a byte count. The 20 ms sleep slows generation by 20 ms per 100 records.
                    if ((i % 100) == 0)
                    {
                        this.SendProgressEvent(i);
                        Thread.Sleep(20);
                    }
                }

                // Send Completion Event::Done generating records (wiring record data to record file)
                if (eventFileCopying != null)
                    eventFileCopying(this, EventArgs.Empty);

                try
                {
                    // Copy File to Final Path
                    File.Copy(this.FullTempFilePath, this.FullFilePath, true);
                    bStatus = true;
                }
                catch
                {
                    bStatus = false;
                }
            }
            catch
            {
                bStatus = false;
            }
            return bStatus;
        }

        private void SendProgressEvent(int nRecordsWritten)
        {
            if (eventFileProgress != null)
                eventFileProgress((double)nRecordsWritten, EventArgs.Empty);
        }


        /// <summary>
        /// Displays the .txt file containing the file path and name set by user using 
        /// SelectDataRecordsFile()
        /// </summary>
        /// <returns>True if successful</returns>
        public bool ViewDataRecordsFile(bool bShowFileSelection)
        {
            return ViewFile(bShowFileSelection);
        }


        /// <summary>
        /// This opens an interactive window to allow the user to select the path and name of the
        /// .txt file to store the ED3 Data Records in.
        ///  This method MUST BE CALLED before calling CreateDataRecordsFile
        /// </summary>
        /// <returns>True if File Selected Succesfully, False otherwise</returns>
        public bool SelectDataRecordsFile()
        {
            // Resets the path before the dialog, so a cancel leaves it as the bare default name
            // rather than empty.
            strFilePathAndName = strFilePrefix;
            return SelectFileSave( ref strFilePathAndName);
        }

        /// <summary>
        /// This gets or sets the list of Status Messages to be inserted when GenerateDataRecords
        /// is called
        /// </summary>
        public ArrayList StatusMsgList
        {
            get { return alStatusMsgs; }
            set { alStatusMsgs = value; }
        }

        /// <summary>
        /// Returns the full path and file name of the ED3 Data Records File
        /// </summary>
        public string FullFileName
        {
            get { return base.FullFilePath; }
        }


        /// <summary>
        /// Number of Records to have in the ED3 Data Records File
        /// (Default: 1)
        /// This method is used as a parameter to CreateDataRecordsFile, and does not specifically
        /// need to be called prior to that method.
        /// </summary>
        public int NumOfRecords
        {
            get { return nNumOfRecords; }
            set { nNumOfRecords = value; }
        }

        /// <summary>
        /// IncrementCountBy:
        /// Amount to increment the count by each record
        /// (Default: 0)
        /// </summary>
        public int IncrementCountBy
        {
            get { return nIncrementCountBy; }
            set { nIncrementCountBy = value; }
        }


        /// <summary>
        /// NumOfDetectors:
        /// Number of Detectors to generate data for (either 1 or 2)
        /// (Default: 2)
        /// </summary>
        public int NumOfDetectors
        {
            get { return nNumOfDetectors; }
            set { nNumOfDetectors = value; }
        }

        /// <summary>
        /// Sample Time -- Needs to be defined before calling CreateDataRecordsFile
        /// </summary>
        public int SampleTime
        {
            get { return nSampleTime; }
            set { nSampleTime = value; }
        }

        /// <summary>
        /// Sample End Date Time of the first record -- Needs to be defined before calling CreateDataRecordsFile
        /// </summary>
        public DateTime SampleEndDateTime
        {
            get { return dtSampleEndDateTimeStart; }
            set { dtSampleEndDateTimeStart = value; }
        }

        /// <summary>
        /// Detector 1 Counts -- Needs to be defined before calling CreateDataRecordsFile
        /// This is the starting count for the detector 1 field.
        /// NOTE: THIS DOESN'T HAVE TO BE NORMALIZED
        /// </summary>
        public string Detector1Counts
        {
            get 
            { 
                // Pads to 7 digits, or keeps only the first 7 characters of a longer number:
                // 12345678 reads back as "1234567".
                return StringUtilities.CheckStringFormatPadLeft(nDetector1StartCounts.ToString(), 7); 
            }
            set 
            { 
                try
                {
                    // Text that does not parse, including null, resets the start count to zero.
                    this.nDetector1StartCounts = int.Parse(value);
                }
                catch
                {
                    this.nDetector1StartCounts = 0;
                }
                
            }
        }

        /// <summary>
        /// Detector 2 Counts -- Needs to be defined before calling CreateDataRecordsFile
        /// This is the starting count for the detector 2 field.
        /// NOTE: THIS DOESN'T HAVE TO BE NORMALIZED
        /// </summary>
        public string Detector2Counts
        {
            get 
            { 
                return StringUtilities.CheckStringFormatPadLeft(nDetector2StartCounts.ToString(), 7); 
            }
            set 
            { 
                try
                {
                    this.nDetector2StartCounts = int.Parse(value);
                }
                catch
                {
                    this.nDetector2StartCounts = 0;
                }
            }
        }
    }
}
