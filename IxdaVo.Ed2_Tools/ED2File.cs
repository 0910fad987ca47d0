namespace IxdaVo.Ed2_Tools
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Windows.Forms;
    using IxdaVo.Ed2_Utilities;

    /// <summary>
    /// Base for record text files. It tracks a final path and a temp path, writes fixed
    /// 512-character records to the temp file, and reports progress through eventBaseFileProgress.
    /// </summary>
    public abstract class ED2File
    {

        /// <summary>
        /// File Record Size - Using 512 byte blocks
        /// </summary>
        private readonly int RECORDSIZE = 512;

        /// <summary>
        /// Actual Size of the Send Message - 100K
        /// </summary>
        private readonly int SENDMSGSIZE = (100*1024);

        private string strFullFilePath;
        private string strTempFilePath;
        private double dFileByteSize;

        private StreamReader srReadFile;

        /// <summary>
        /// Event trigger when data transfer status has been updated
        /// </summary>
        protected event DataFileEventHandler eventBaseFileProgress;

        protected ED2File()
        {
            strFullFilePath = "";
            strTempFilePath = "";
        }

        /// <summary>
        /// General Record Size that all ED2 Txt Files are written with
        /// </summary>
        protected int RecordSize
        {
            get { return RECORDSIZE; }
        }

        /// <summary>
        /// Size of the Progress Notification messages - not nessessary record size (wasted computing)
        /// </summary>
        protected int SendMsgSize
        {
            get { return SENDMSGSIZE; }
        }

        /// <summary>
        /// Save File Dialog that appears to select the file path and name of save file.  The given
        /// file name is shown in the dialog.
        /// </summary>
        /// <param name="strFile">File Name or blank string shown in dialog box</param>
        /// <returns>True if a file was selected</returns>
        protected bool SelectFileSave(ref string strFile)
        {
            bool bStatus = false;
            SaveFileDialog sfd = null;

            try
            {
                sfd = new SaveFileDialog();
                sfd.Filter = "txt files (*.txt)|*.txt";
                sfd.RestoreDirectory = false;
                sfd.AddExtension = true;
                sfd.FileName = strFile;
                if (sfd.ShowDialog() != DialogResult.Cancel)
                {
                    strFile = sfd.FileName;
                    bStatus = true;
                }
            }
            catch
            {
                // If the SaveFileDialog constructor throws, sfd is still null here and in the
                // finally block, so this handler would itself throw.
                MessageBox.Show(String.Format("Failed to Open/Create/Write the ED3 File {0} \nEither user does not have permission to create file \nor file is already open by another program",sfd.FileName), "ED3 File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                bStatus = false;
            }
            finally
            {
                // Runs after the catch as well, so a null sfd fails here too.
                sfd.Dispose();
            }
            return bStatus;
        }

        /// <summary>
        /// Open File Dialog that appears to select the file path and name of the file to open.  The given
        /// file name is shown in the dialog.
        /// </summary>
        /// <param name="strFile">File Name or blank string shown in dialog box</param>
        /// <returns>True if a file was selected</returns>
        protected bool SelectFileOpen(ref string strFile)
        {
            bool bStatus = false;
            OpenFileDialog ofd = null;

            try
            {
                ofd = new OpenFileDialog();
                ofd.Filter = "txt files (*.txt)|*.txt";
                ofd.RestoreDirectory = false;
                ofd.AddExtension = true;
                ofd.FileName = strFile;
                if (ofd.ShowDialog() != DialogResult.Cancel)
                {
                    strFile = ofd.FileName;
                    bStatus = true;
                }
            }
            catch
            {
                // Same null case as SelectFileSave when the OpenFileDialog constructor throws.
                MessageBox.Show(String.Format("Failed to Open/Create/Write the ED3 File {0} \nEither user does not have permission to create file \nor file is already open by another program", ofd.FileName), "ED3 File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                bStatus = false;
            }
            finally
            {
                ofd.Dispose();
            }
            return bStatus;
        }

        /// <summary>
        /// Creates a subclass ED2 File with the specified file name and file contents.  
        /// </summary>
        /// <param name="strFileName">File Name and Path of File to view or empty string ('')
        /// to skip record creation</param>
        /// <param name="strFileContents">File Contents to store in file name</param>
        /// <returns>True if file was successfully wrote</returns>
        protected bool CreateFile(string strFileName, string strFileContents)
        {
            bool bStatus = false;
            StreamWriter swFile = null;

            try
            {
                // default to a false status
                bStatus = false;

                // write the File Data Record with CRC and File Specific Properties
                if (strFileName != "")
                {
                    // The second argument false truncates any existing file. The path is recorded
                    // even when no content follows, and GenerateDataRecords later copies the temp
                    // file onto this path.
                    swFile = new StreamWriter(strFileName, false);
                    strFullFilePath = strFileName;
                    if (swFile != null)
                    {
                        // Empty contents leave the file created but empty, which is how
                        // CreateDataRecordsFile reserves the target file.
                        if (strFileContents != "")
                        {
                            swFile.AutoFlush = true;
                            string strTextMsg = "";
                            // The length header is at least 3 digits; a length of 7 gives "007".
                            // Lengths of 1000 or more give 4 or more digits, so the header width
                            // is not fixed.
                            string strTextMsgLen = strFileContents.Length.ToString().PadLeft(3, '0');
                            strTextMsg = StringUtilities.CalcCheckSumString(strFileContents);
                            // Layout is length digits, then a 4-hex-digit checksum, then the data.
                            // There is no record padding here, unlike WriteFileAndCheckSum.
                            swFile.Write(strTextMsgLen + strTextMsg + strFileContents);
                        }

                        bStatus = true;
                    }
                }
                else
                {
                    bStatus = false;
                }
            }
            catch
            {
                MessageBox.Show(String.Format("Failed to Open/Create/Write the ED3 File {0} \nEither user does not have permission to create file \nor file is already open by another program", strFileName), "ED3 File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                bStatus = false;
            }
            finally
            {
                if (swFile != null)
                    swFile.Close();
            }
            return bStatus;
        }

        /// <summary>
        /// Creates a temporary ED2 File with the specified file name.  This file is then deleted by
        /// the subclass after all data has been written to the temporary file.
        /// </summary>
        /// <param name="strFile">File Name to be Created</param>
        /// <returns>True if sucessfull, False if file could not be created</returns>
        protected bool CreateTempFile(string strFile)
        {
            bool bStatus = false;
            // The folder is "Temp" under the working directory. If it cannot be created, the file
            // goes straight into the working directory.
            String strPath = "Temp"; 

            try
            {
                // make certain our working directory path is setup
                strPath = ApplicationSettings.GetWorkingDirectory() + strPath;

                // setup write directory, Default to working directory if fail
                if ( ! Directory.Exists(strPath) )
                {
                    try 
                    { 
                        Directory.CreateDirectory(strPath); 
                    }
                    catch 
                    {
                        // Did not create, use working directory
                        strPath = ApplicationSettings.GetWorkingDirectory();
                    }
                }

                // Setup File Name Path
                strTempFilePath = strPath + "\\" + strFile;

                // Create file, close, and exit
                try
                {
                    // Opening with append false creates or truncates the temp file, so later
                    // appends start from an empty file.
                    StreamWriter sw = new StreamWriter( strTempFilePath , false );
                    sw.Close();
                    bStatus = true;
                }
                catch
                {
                    bStatus = false;
                }
            }
            catch
            {
                MessageBox.Show(String.Format("Failed to Create the ED3 Temporary File {0} \nEither user does not have permission to create file\nor file is already open by another program", strTempFilePath), 
                    "ED3 File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Writes a Data String with CRC wrapper to the Temporary File.
        /// </summary>
        /// <param name="strFileDataRecord">String to write to file</param>
        /// <param name="bAddCheckSum">Append the CheckSum to the front of the data</param>
        /// <returns>True if successfull, false if failure writing</returns>
        protected bool WriteFileAndCheckSum(string strFileDataRecord, bool bAddCheckSum)
        {
            bool bStatus = false;
            StreamWriter swFile = null;

            try
            {
                // Opened in append mode and closed on every call, so the records build up in the
                // order of the calls. This costs one open and close per record.
                swFile = new System.IO.StreamWriter(strTempFilePath, true);
                if (swFile != null)
                {
                    swFile.AutoFlush = true;
                    if (bAddCheckSum)
                    {
                        string strTextMsg;
                        string strTextMsgLen = strFileDataRecord.Length.ToString().PadLeft(3, '0');
                        strTextMsg = StringUtilities.CalcCheckSumString(strFileDataRecord);
                        // Pads to 512 characters but never truncates. A header plus data longer
                        // than 512 produces a longer, unaligned record.
                        swFile.Write((strTextMsgLen + strTextMsg + strFileDataRecord).PadRight(RECORDSIZE, ' '));
                        bStatus = true;
                    }
                    else
                    {
                        swFile.Write(strFileDataRecord.PadRight(RECORDSIZE, ' '));
                        bStatus = true;
                    }
                }
            }
            catch ( Exception ex)
            {
                bStatus = false;
                MessageBox.Show(String.Format("Failed to Open/Write to the ED3 File {0} \nEither user does not have permission to create file\nor file is already open by another program", strTempFilePath + "\n\nReason: " + ex.Message), 
                    "ED3 File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if ( swFile != null )
                    swFile.Close();
            }
            return bStatus;
        }

        /// <summary>
        /// Writes the bytes to the file regardless of the record size.
        /// </summary>
        /// <returns>True if succesfull, false if failure</returns>
        protected bool WriteFileFillerBytes()
        {
            bool bStatus = false;
            int nBytesWritten = 0;
            double dFileByteLen = dFileByteSize;
            string strTextMsg = "";
            StreamWriter swFile = null;

            // Create data to write - this allows us to make large block writes
            // to speed up the file writes
            strTextMsg = strTextMsg.PadRight(4096, ' ');

            try
            {
                try
                {
                    // Open the File and Loop Writing the Data to the File
                    swFile = new StreamWriter(strTempFilePath, true);
                    if (swFile != null)
                    {
                        // Autoflush is off so the blocks are buffered; the explicit Flush below
                        // writes them out.
                        swFile.AutoFlush = false;

                        // Write out the file in 4K Blocks
                        while (nBytesWritten < dFileByteLen)
                        {
                            swFile.Write(strTextMsg);
                            // This is an int counter, so a target size above int.MaxValue would
                            // overflow it before the loop ends.
                            nBytesWritten += 4096;

                            // Notify Via Delegate of Progress
                            SendProgressEvent(nBytesWritten);
                        }

                        // Make certain data is flushed to file and mark success
                        swFile.Flush();
                        bStatus = true;
                    }
                }
                catch
                {
                    bStatus = false;
                }
                finally
                {
                    if (swFile != null)
                        swFile.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format("Failed to Open/Write to the ED3 File {0} \nEither user does not have permission to create file\nor file is already open by another program", strFullFilePath + "\n\nReason: " + ex.Message),
                    "ED3 File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Send the Progress Event if correct byte size increment has been laoded
        /// </summary>
        private void SendProgressEvent(int nBytesWritten)
        {
            // Fires only on exact multiples of 102400. With 4096-byte steps that happens every 25
            // blocks, since 25 × 4096 = 102400.
            if ((nBytesWritten % SENDMSGSIZE) == 0 )
            if (eventBaseFileProgress != null)
                eventBaseFileProgress(nBytesWritten, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the full path and filename of the Data Records File
        /// </summary>
        protected string FullFilePath
        {
            get { return strFullFilePath; }
            set { strFullFilePath = value; }
        }

        /// <summary>
        /// Returns the full path and filename of the Temporary Data Records File
        /// </summary>
        protected string FullTempFilePath
        {
            get { return strTempFilePath; }
            set { strTempFilePath = value; }
        }

        /// <summary>
        ///  Sets the File Byte Size for Filler Byte generation
        /// </summary>
        protected double FileByteSize
        {
            set { dFileByteSize = value; }
        }

        /// <summary>
        /// Displays the ED3 or ED2 Trial Data Records File
        /// </summary>
        /// <param name="bShowFileSelection">Determines if Open Dialog should appear</param>
        /// <returns>True if succesfull, False if unsuccessfull</returns>
        /// <throws>No Exception Thrown</throws>
        protected bool ViewFile(bool bShowFileSelection)
        {
            bool bStatus = true;

            try
            {
                // Without a selection dialog, this opens the last path recorded by CreateFile,
                // LoadFile or OpenFileForReading.
                string strFullPathFileName = strFullFilePath;

                // See if user should select new file or use default data records file
                if (bShowFileSelection)
                {
                    // Cancelling the dialog still returns true, because only an exception sets
                    // false.
                    if (SelectFileOpen(ref strFullPathFileName))
                        StartNotepadProcess(strFullPathFileName);
                }
                else
                {
                    StartNotepadProcess(strFullPathFileName);
                }
            }
            catch
            {
                bStatus = false;
            }


            return bStatus;
        }

        /// <summary>
        /// Private Helper Method to Start a Notepad process
        /// </summary>
        private void StartNotepadProcess(string strFileName)
        {
            Process ps = new Process();
            ps.StartInfo.FileName = @"notepad.exe";
            // The path is passed unquoted, so notepad receives it as a raw argument string; a path
            // containing spaces relies on notepad taking the whole string.
            ps.StartInfo.Arguments = @strFileName;
            ps.Start();
        }

        protected bool LoadFile(string strDefaultFileName, ref string strFileContents)
        {
            bool bStatus = false;
            StreamReader sr = null;

            try
            {
                sr = new StreamReader(strDefaultFileName);
                if (sr != null)
                {
                    // The path is recorded only when the open succeeds. On an exception the reader
                    // is not closed.
                    strFullFilePath = strDefaultFileName;
                    strFileContents = sr.ReadToEnd();
                    sr.Close();
                    bStatus = true;
                }
            }
            catch
            {
                bStatus = false;
            }
            return bStatus;

        }

        protected bool OpenFileForReading(string strFileName)
        {
            bool bStatus = false;

            try
            {
                // The reader stays open across LoadFileBytes calls until CloseFileForReading.
                // Calling this again replaces the field without closing the earlier reader.
                srReadFile = new StreamReader(strFileName);
                strFullFilePath = strFileName;
                bStatus = true;
            }
            catch
            {
                bStatus = false;
            }
            return bStatus;
        }

        protected bool CloseFileForReading()
        {
            bool bStatus = false;

            try
            {
                if (srReadFile != null)
                    srReadFile.Close();
                bStatus = true;
            }
            catch
            {
                bStatus = false;
            }
            return bStatus;
        }

        protected bool LoadFileBytes(char[] charBuffer, ref bool bEof)
        {
            bool bStatus = false;

            try
            {
                if (srReadFile != null)
                {
                    int nLoaded = srReadFile.Read(charBuffer, 0, charBuffer.Length);
                    // StreamReader.Read returns 0 at end of stream. The buffer may be only partly
                    // filled before that; the part not read is set to spaces, so it reads as a
                    // blank record and not as the previous block's data.
                    if (nLoaded == -1 || nLoaded == 0)
                        bEof = true;
                    for (int i = nLoaded; i < charBuffer.Length; i++)
                        charBuffer[i] = ' ';

                    bStatus = true;
                }
            }
            catch
            {
                bStatus = false;
            }
            return bStatus;
        }
    }
}
