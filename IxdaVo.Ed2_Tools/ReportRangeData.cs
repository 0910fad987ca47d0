using System;

namespace IxdaVo.Ed2_Tools
{
    /// <summary>
    /// Holds the data for a report and information related to the range of data
    /// </summary>
    public class ReportRangeData
    {
        public ReportRange eRowRange;
        public DateTime dtFirstRecord;
        public DateTime dtLastRecord;

        public int nFirstSelectedRow;
        public int nLastSelectedRow;

        // Holds the report options
        public ReportOptions reportOptions;

        public ReportRangeData()
        {
            // MinValue dates and zero rows mean that no range has been picked yet.
            eRowRange = ReportRange.AllRows;
            dtFirstRecord = DateTime.MinValue;
            dtLastRecord = DateTime.MinValue;
            nFirstSelectedRow = 0;
            nLastSelectedRow = 0;
            reportOptions = new ReportOptions();
        }
    }

    /// <summary>
    /// Report Specific Options for Use with the ReportRangeData class
    /// </summary>
    public class ReportOptions
    {
        public bool bDetailedData;
        public bool bMaxDoseAndDoserate;
        public bool bDoserateGraph;
        public bool bDoseGraph;
        public bool bSetupInfo;
        public bool bCalibrationInfo;
        public bool bTrialSummarySection;

        public ReportOptions()
        {
            // Only the detailed data section is on by default.
            bDetailedData = true;
            bMaxDoseAndDoserate = false;
            bDoserateGraph = false;
            bDoseGraph = false;
            bSetupInfo = false;
            bCalibrationInfo = false;
            bTrialSummarySection = false;
        }
    }
}
