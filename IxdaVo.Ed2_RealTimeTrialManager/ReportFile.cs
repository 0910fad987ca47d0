/*
 * Writes a plain-text report, overwriting any existing file at the given path, through one
 * StreamWriter. The constructor stores the path. CreateReportFile must be called first: it opens
 * the file, writes a three-line header and marks the file valid. WriteReportFile then appends
 * lines and counts them, and CloseReportFile closes the writer. If opening fails, a message box is
 * shown and later writes and the close do nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
    public class ReportFile
    {
        public int LinesWritten
        {
            get
            {
                return nLinesWritten;
            }
        }

        public string FileNameAndPath
        {
            get
            {
                return strFileAndPathName;
            }
        }

        public string FileName
        {
            get
            {
                return strFriendlyName;
            }
        }

        private StreamWriter swFile;
        /// <summary>
        /// Set before the file is opened, so Created is true after any call to CreateReportFile,
        /// even one that failed.
        /// </summary>
        bool bCreated;
        int nLinesWritten;
        string strFileAndPathName;
        string strFriendlyName;
        bool bfilevalid = true;

        public ReportFile(string fileName)
        { 
            bCreated = false;
            strFileAndPathName = fileName;
            // Takes the text after the last backslash, e.g. "C:\Reports\Run.10of20.csv" gives
            // "Run.10of20.csv"; with no backslash LastIndexOf is -1 and the whole string is kept.
            strFriendlyName = strFileAndPathName.Substring(strFileAndPathName.LastIndexOf('\\')+1, strFileAndPathName.Length-(strFileAndPathName.LastIndexOf('\\')+1));
        }

        public void CreateReportFile()
        {           
            try
            {
                string strReportSettings;
                try
                {
                    // Takes the text between the first and last dot and spaces out "of", e.g.
                    // "Run.10of20.csv" gives "10 of 20"; with fewer than two dots the length is
                    // negative, Substring throws and the settings text is empty.
                    strReportSettings = strFileAndPathName.Substring(strFileAndPathName.IndexOf('.', 0) + 1,
                        strFileAndPathName.LastIndexOf('.') - (strFileAndPathName.IndexOf('.', 0) + 1)).Replace("of", " of ");
                }
                catch
                {
                    strReportSettings = "";
                }

                // Uses the culture's list separator so the header splits into columns when the
                // file is read as delimited text in that culture.
                string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                bCreated = true;
                swFile = new StreamWriter(strFileAndPathName, false);
                // Flushes after every write, so lines reach the file even if the writer is never
                // closed.
                swFile.AutoFlush = true;
                swFile.WriteLine("ED3 Generated Report File " + strReportSettings);
                DateTime dtLocalTime = DateTime.Now.ToLocalTime();
                swFile.WriteLine("Report Generated" + separator + separator + ":" + dtLocalTime.ToString("F"));
               
                swFile.WriteLine("");
                bfilevalid = true;
                // Counts the three header lines just written.
                nLinesWritten = 3;
            }
            catch
            {
                MessageBox.Show(string.Format("Failed to Open/Create Report File {0} \n\nEither user does not have permission to create file \nor file is already open by another program",
                    strFileAndPathName), "Log File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);     
                bfilevalid = false;
            }
        }

        public void CloseReportFile()
        {
            if (bfilevalid)
            {               
                if (swFile != null)
                    swFile.Close();

                // Clearing the flag makes a second close do nothing and stops later writes.
                bfilevalid = false;
            }
        }

        public void WriteReportFile(string strData)
        {
            if (bfilevalid)
            {
                swFile.WriteLine(strData);
                nLinesWritten++;
            }
        }

        public bool Created
        {
            get { return bCreated; }
        }
    }
}
