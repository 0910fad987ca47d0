/*
 * Holds one record's sample rate, end time, two detector counts and status, and builds its
 * fixed-width text line in CreateDataRecordString. The constructor leaves an empty, invalid
 * record. Valid and ErrorMsg travel with the record but are not written into the string.
 */
namespace IxdaVo.Ed2_Tools
{
    using System;
    using System.Text;

    /// <summary>
    /// Holds the Data for a given record in an Ed3 File
    /// </summary>
    public class DataRecord
    {
        private int nRecordNo;
        private int nSampleRate;
        private DateTime dtSampleEndDateTime;
        private int nDetector1Counts;
        private int nDetector2Counts;
        private DataStatus dsStatus;

        private bool bValid;
        private string strErrorMsg;

        public DataRecord()
        {
            nRecordNo = 0;
            // Written as four zero-padded digits, so the default 10 becomes "0010".
            nSampleRate = 10;
            dtSampleEndDateTime = DateTime.MinValue;
            nDetector1Counts = 0;
            nDetector2Counts = 0;
            bValid = false;
            strErrorMsg = "Created";
            dsStatus = new DataStatus();
        }

        public int RecordNo
        {
            get { return nRecordNo; }
            set { nRecordNo = value; }
        }

        public int SampleRate
        {
            get { return nSampleRate; }
            set { nSampleRate = value; }
        }

        public DateTime SampleDateTime
        {
            get { return dtSampleEndDateTime; }
            set { dtSampleEndDateTime = value; }
        }

        public int Detector1Counts
        {
            get { return nDetector1Counts; }
            set { nDetector1Counts = value; }
        }

        public int Detector2Counts
        {
            get { return nDetector2Counts; }
            set { nDetector2Counts = value; }
        }

        public bool Valid
        {
            get { return bValid; }
            set { bValid = value; }
        }

        public string ErrorMsg
        {
            get { return strErrorMsg; }
            set { strErrorMsg = value; }
        }

        public string CreateDataRecordString(int nNoOfDetectors)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Pads with zeros on the left, or cuts from the right when too long, so 12345 at width
            // 4 gives "1234".
            strBuilder.Append(StringUtilities.CheckStringFormatPadLeft(nSampleRate.ToString(), 4));
            // Always 14 characters, YYYYMMDDHHMMSS; the width argument is ignored.
            strBuilder.Append(StringUtilities.CheckStringFormatDataRecordDateTime(dtSampleEndDateTime, 14));
            strBuilder.Append(dsStatus.StatusString());

            // One and two detectors both write both 7-digit count fields, so a one-detector record
            // still carries Detector2Counts. Any other count writes "Error" in place of the
            // counts.
            switch (nNoOfDetectors)
            {
                case 1:
                case 2:
                    strBuilder.Append(StringUtilities.CheckStringFormatPadLeft(nDetector1Counts.ToString(), 7));
                    strBuilder.Append(StringUtilities.CheckStringFormatPadLeft(nDetector2Counts.ToString(), 7));
                    break;
                default:
                    strBuilder.Append("Error");
                    break;
            }
            return strBuilder.ToString();
        }

        public DataStatus Status
        {
            get { return dsStatus; }
            set { dsStatus = value; }
        }

        public void SetDetectorStatus(string strStatusMsg)
        {
            // Decodes into the current DataStatus object, so any other holder of that same object
            // sees the change.
            dsStatus.DecodeDataStatusMsg(strStatusMsg);
        }
    }
}
