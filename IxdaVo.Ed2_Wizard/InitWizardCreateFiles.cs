/*
 * Runs the file-creation step of a wizard. Based on the recommended action held in the shared
 * wizard data, it writes setup and calibration files, erases text files in the chosen drive's
 * root, and builds a data file on a worker thread. RetrieveAndDisplay drives the work and stores
 * the overall result back in that shared data. Progress, copy and completion events from the data
 * file are marshalled to the UI thread to update labels and an action log. A timer keeps the
 * progress bar moving while the UI thread pumps messages, and VerifyAndStoreData stops it and
 * detaches the handlers.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_Wizard
{
    public class InitWizardCreateFiles : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label      label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Timers.Timer      timerStartup;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label      lblBytesWritten;
        private System.Windows.Forms.Label      lblMsg;
        private InitWizardData                  wizardData;
        /// <summary>
        /// One instance is reused on every call; its handlers are attached in GenerateDataFile and
        /// detached in DataFileCreationComplete or VerifyAndStoreData.
        /// </summary>
        private DataFile                        dataFile = new DataFile();
        private System.Windows.Forms.TextBox    tbActions;
        private System.Windows.Forms.Label      label2;
        private Thread                          thrdCreateDataFile;
        private bool                            bNoDataFile;
        /// <summary>
        /// Set by DataFileCreationComplete; GenerateDataFile returns it once the worker thread has
        /// ended.
        /// </summary>
        private bool                            bDataFileCreated;

        public InitWizardCreateFiles(InitWizardData wizData)
        {
            InitializeComponent();
            wizardData = wizData;
        }

        /// <summary>
        /// Stops the progress timer and detaches the data-file handlers; removing a handler that is
        /// not attached has no effect. Always returns true.
        /// </summary>
        public bool VerifyAndStoreData()
        {
            bool bRet = false;
            timerStartup.Stop();
            dataFile.eventFileCreated   -= new DataFileEventHandler(dataFile_eventFileCreated);
            dataFile.eventFileProgress  -= new DataFileEventHandler(dataFile_eventFileProgress);
            dataFile.eventFileCopying   -= new DataFileEventHandler(dataFile_eventFileCopying);
            bRet = true;
            return bRet;
        }

        /// <summary>
        /// Resets the display and the shared success flag, then chooses the work by
        /// ActionRecommended. With &amp;= every later file is still attempted after a failure: a
        /// failed setup file still lets the calibration file be written, but bRet ends false.
        /// </summary>
        public bool RetrieveAndDisplay()
        {
            bool bRet = false;
            lblBytesWritten.Visible = false;
            lblMsg.Visible          = false;
            tbActions.Clear();
            wizardData.InitialisationSuccess = false; 
            progressBar1.Value = 0;
            // Lets the cleared controls repaint before the blocking file work starts.
            Application.DoEvents();
            if(wizardData.ActionRecommended == RecommendedAction.InitDataFile)
            {
                timerStartup.Start();
                bRet = GenerateDataFile();
            }
            else if(wizardData.ActionRecommended == RecommendedAction.InitSetupAndCal ||
            wizardData.ActionRecommended == RecommendedAction.Calibrate || wizardData.ActionRecommended == RecommendedAction.Resetdose)
            {
                bRet = GenerateSetupFile();
                bRet &= GenerateCalibrationFile();
                // Reuses the completion routine to stop the timer and log the result; bNoDataFile
                // suppresses the data-file line, since no data file is made here.
                bNoDataFile = true;
                DataFileCreationComplete(bRet);
                bNoDataFile = false;
            }
            else if(wizardData.ActionRecommended == RecommendedAction.InitCard)
            {
                // Existing .txt files are erased first; if that fails, no file is generated and
                // bRet stays false.
                if(EraseDiskFiles())
                {
                    timerStartup.Start();
                    bRet = GenerateSetupFile();
                    bRet &= GenerateCalibrationFile();
                    bRet &= GenerateDataFile();
                }
                else
                {
                    bRet = false;
                    lblMsg.Text = "Card format failed or user cancelled (check write protection).";
                }
            
            }
            else
            {
                lblMsg.Text = "Error in gathered data, creation of ED3 files aborted. ";
                tbActions.Text += "Error in gathered data, creation of ED3 files aborted.";
                bRet = false;
            }
            // Whatever branch ran, the bar is left full and the message is shown; on failure
            // lblMsg keeps whatever text it already had.
            timerStartup.Stop();
            progressBar1.Value = progressBar1.Maximum;
            lblMsg.Visible = true;
            if(bRet)
            {
                lblMsg.Text = "ED3 Data Generation Complete - Click Next to Finish";
                tbActions.Text += "\r\nED3 Data Generation Complete.";
            }
            // A setup, calibration or data file that failed has made bRet false.
            wizardData.InitialisationSuccess = bRet;
            return bRet;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// SynchronizingObject makes the timer's Elapsed run on the UI thread, so it fires only
        /// while that thread pumps messages, here in the DoEvents calls.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1       = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timerStartup = new System.Timers.Timer();
            this.lblBytesWritten = new System.Windows.Forms.Label();
            this.lblMsg = new System.Windows.Forms.Label();
            this.tbActions = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.timerStartup)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(40, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(424, 24);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please wait while generating ED3 initialisation files";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(40, 88);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 16);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 2;
            // 
            // timerStartup
            // 
            this.timerStartup.Interval = 250;
            this.timerStartup.SynchronizingObject = this;
            this.timerStartup.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
            // 
            // lblBytesWritten
            // 
            this.lblBytesWritten.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblBytesWritten.Location = new System.Drawing.Point(168, 280);
            this.lblBytesWritten.Name = "lblBytesWritten";
            this.lblBytesWritten.Size = new System.Drawing.Size(168, 16);
            this.lblBytesWritten.TabIndex = 4;
            this.lblBytesWritten.Text = "Bytes Written = ";
            this.lblBytesWritten.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblBytesWritten.Visible = false;
            // 
            // lblMsg
            // 
            this.lblMsg.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMsg.Location = new System.Drawing.Point(16, 296);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(472, 23);
            this.lblMsg.TabIndex = 3;
            this.lblMsg.Text = "Message....";
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblMsg.Visible = false;
            // 
            // tbActions
            // 
            this.tbActions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tbActions.Location = new System.Drawing.Point(40, 144);
            this.tbActions.Multiline = true;
            this.tbActions.Name = "tbActions";
            this.tbActions.ReadOnly = true;
            this.tbActions.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbActions.Size = new System.Drawing.Size(424, 128);
            this.tbActions.TabIndex = 5;
            this.tbActions.Text = "";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(40, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(272, 23);
            this.label2.TabIndex = 6;
            this.label2.Text = "Current Action";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // InitWizardCreateFiles
            // 
            this.Controls.Add(this.tbActions);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblBytesWritten);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Name = "InitWizardCreateFiles";
            this.Size = new System.Drawing.Size(504, 344);
            ((System.ComponentModel.ISupportInitialize)(this.timerStartup)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Advances the bar one step (Step is 1) every 250 ms and wraps it. With the default
        /// Maximum of 100, a value of 100 goes back to 1, so a full sweep takes about 25 seconds.
        /// Stopping during the update keeps ticks from piling up.
        /// </summary>
        private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick queued before the file work stopped the timer must not start it again.
            if(!timerStartup.Enabled)
                return;
            timerStartup.Stop();
            if(progressBar1.Value >= progressBar1.Maximum)
            {
                progressBar1.Value = 1;
            }
            else
            {
                progressBar1.PerformStep();
            }
            timerStartup.Start();
        }

        /// <summary>
        /// The file is built on a worker thread, but this method waits for it. Pumping messages
        /// every 25 ms lets the worker's Invoke calls and the timer ticks run; without it, Invoke
        /// would block for good. Returns the result that the created event reported.
        /// </summary>
        private bool GenerateDataFile()
        {
            tbActions.Text += "Generating empty data file....\r\n";
            lblBytesWritten.Visible = false;
            dataFile.FileMbSize = wizardData.NewDataFileSize;
            dataFile.FullPath = wizardData.SelectedDrive.DriveLetter + @"\";
            dataFile.eventFileCreated   += new DataFileEventHandler(dataFile_eventFileCreated);
            dataFile.eventFileProgress  += new DataFileEventHandler(dataFile_eventFileProgress);
            dataFile.eventFileCopying   += new DataFileEventHandler(dataFile_eventFileCopying);
            thrdCreateDataFile = new Thread(new ThreadStart(dataFile.CreateDataFile));
            thrdCreateDataFile.Start();

            while(thrdCreateDataFile.IsAlive)
            {
                Thread.Sleep(25);
                Application.DoEvents();
            }
            return bDataFileCreated;
        }

        /// <summary>
        /// The created event passes its result as a boxed bool in obj. Invoke blocks the worker
        /// until the UI thread, pumped by GenerateDataFile's loop, has run the completion.
        /// </summary>
        private void dataFile_eventFileCreated(object obj, System.EventArgs e)
        {
            bool bSuccess = (bool)obj;
            if( this.InvokeRequired )
            {
                this.Invoke( new UpdateUiCompleteDelegate( DataFileCreationComplete ), new object[] { bSuccess } );
            }
            else{DataFileCreationComplete(bSuccess);}
        }

        public delegate void UpdateUiCompleteDelegate(bool bSuccess);
        
        /// <summary>
        /// Records the result for GenerateDataFile, logs it, and tears down the timer and handlers.
        /// RetrieveAndDisplay also calls it directly for the setup-and-calibration branch.
        /// </summary>
        private void DataFileCreationComplete(bool bSuccess)
        {
            bDataFileCreated = bSuccess;
            lblBytesWritten.Visible = false;
            lblMsg.Visible = true;
            if(!bNoDataFile){
                tbActions.Text  += "Data file generation complete...";        }
            timerStartup.Stop();
            dataFile.eventFileCreated   -= new DataFileEventHandler(dataFile_eventFileCreated);
            dataFile.eventFileProgress  -= new DataFileEventHandler(dataFile_eventFileProgress);
            dataFile.eventFileCopying   -= new DataFileEventHandler(dataFile_eventFileCopying);
            if(bSuccess)
            {
                tbActions.Text += "SUCCESS\r\n";
            }
            else
            {
                tbActions.Text += "FAILED\r\n";
            }
        }

        private void dataFile_eventFileCopying(object obj, System.EventArgs e)
        {
            if( this.InvokeRequired )
            {
                this.Invoke( new MethodInvoker( DataFileCopying) );
            }
            else { DataFileCopying(); }
        }

        private void DataFileCopying()
        {
            lblBytesWritten.Visible = false;
            lblMsg.Visible = true;
            lblMsg.Text = "Please wait while copying data file to destination...(this may take a few minutes)";
            tbActions.Text += "Copying data file to destination....\r\n";
        }

        private void dataFile_eventFileProgress(object obj, System.EventArgs e)
        {
            // obj carries a byte count as a boxed int; for example, 5242880 bytes gives 5.0, shown
            // as "MBytes Written = 5.0". Any other type in obj throws on this cast.
            double nMBytes = ((int)obj)/(1024.0 * 1024.0);
            if( this.InvokeRequired )
                this.Invoke( new UpdateUiProgressDelegate( DataFileProgress ), new object[] { nMBytes } );
            else{DataFileProgress(nMBytes);}
        }

        public delegate void UpdateUiProgressDelegate(double nMBytesComplete);

        private void DataFileProgress(double nMBytesComplete)
        {
            lblBytesWritten.Visible = true;
            lblBytesWritten.Text = "MBytes Written = " + nMBytesComplete.ToString("F1");
        }

        /// <summary>
        /// Writes to the drive root; the result is logged and returned.
        /// </summary>
        private bool GenerateSetupFile()
        {
            tbActions.Text += "Generating setup file...";
            wizardData.FileSetup.FullPath = wizardData.SelectedDrive.DriveLetter + @"\";
            bool bRet = wizardData.FileSetup.CreateSetupFile();
            if(bRet)
            {
                tbActions.Text += "SUCCESS\r\n";
            }
            else
            {
                tbActions.Text += "FAILED\r\n";
            }
            return bRet;
        }

        /// <summary>
        /// Works like GenerateSetupFile, but for the calibration file held in the wizard data.
        /// </summary>
        private bool GenerateCalibrationFile()
        {
            tbActions.Text += "Generating calibration file...";
            wizardData.FileCalibration.FullPath = wizardData.SelectedDrive.DriveLetter + @"\";
            bool bRet = wizardData.FileCalibration.CreateCalibrationFile();
            if(bRet)
            {
                tbActions.Text += "SUCCESS\r\n";
            }
            else
            {
                tbActions.Text += "FAILED\r\n";
            }
            return bRet;
        }


        /// <summary>
        /// Looks only at files directly in the drive root, not in subfolders. Any exception shows a
        /// message box and returns false; files deleted before it stay deleted.
        /// </summary>
        private bool EraseDiskFiles()
        {
            bool bRet = false;
            try
            {
                string strDir = wizardData.SelectedDrive.DriveLetter + @"\";
                tbActions.Text += "Erasing current files on the instrument...\r\n";
                Application.DoEvents();
                // The extension is matched here without regard to case, as Windows matches
                // "*.txt"; the pattern itself would match case where the file system does.
                string [] aStrFiles = System.IO.Directory.GetFiles(strDir);
                foreach(string strFile in aStrFiles)
                {
                    // For example, "LOG.TXT" is deleted and "DATA.BIN" is not. Because this is a
                    // prefix test, an extension such as ".txt2" is deleted too.
                    if(System.IO.Path.GetExtension(strFile).StartsWith(".txt", StringComparison.OrdinalIgnoreCase))
                        System.IO.File.Delete(strFile);
                }
                bRet = true;
            }
            catch(Exception e)
            {
                bRet = false;
                MessageBox.Show("Erase Data Files Exception: " + e.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Passes the drive letter's first character and this control's window handle to
        /// DriveUtilities.FormatDrive, logs the result, and turns any exception into a message box
        /// and false.
        /// </summary>
        private bool FormatDisk()
        {
            bool bRet = false;
            try
            {
                tbActions.Text += "Formatting card...";
                if(DriveUtilities.FormatDrive(wizardData.SelectedDrive.DriveLetter[0], this.Handle))
                {
                    tbActions.Text += "SUCCESS\r\n";
                    bRet = true;
                }
                else
                {
                    tbActions.Text += "FAILED\r\n";
                    bRet = false;
                }
            }
            catch(Exception e)
            {
                bRet = false;
                MessageBox.Show("Format Exception: " + e.Message);
            }
            return bRet;
        }

    }
}
