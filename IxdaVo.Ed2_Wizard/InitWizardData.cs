/*
 * Holds the state that the wizard pages pass between them and gives plain get and set access to
 * it. The constructor makes the drive and card-analysis objects once, then calls
 * ClearAllButDriveInfo to set everything else to its start values. RecommendedAction picks what
 * InitWizardCreateFiles writes: InitDataFile writes only the data file; InitSetupAndCal, Calibrate
 * and Resetdose write the setup and calibration files; InitCard erases the card's .txt files and
 * then writes all three. Any other action takes that page's error branch.
 */
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_Wizard
{
    public enum LabelPos
    {
        Exit        = 0,
        Top         = 1,
        Middle      = 2,
        Bottom      = 3
    }

    // **** recommended actions ******************************
    public enum RecommendedAction
    {
        InitCard        = 0,
        AnalyseCard     = 1,
        InitDataFile    = 2,
        InitSetupAndCal = 3,
        Calibrate       = 4,
        Resetdose       = 5,
        CancelInit      = 6,
        None            = 7
    }

    /// <summary>
    /// The state the wizard pages share: the card chosen, what its analysis found, the action
    /// chosen, the setup and calibration to write, and the outcome.
    /// </summary>
    public class InitWizardData
    {
        private IxdaVo.Ed2_Tools.DriveInfo  selectedDrive;
        private CardAnalysis                cardAnalysisData;
        private RecommendedAction            eActionRecommended;
        private SetupFile                   fileSetup;
        private CalibrationFile             fileCalibration;
        /// <summary>
        /// ClearAllButDriveInfo does not reset this flag, so it keeps its value across clears.
        /// </summary>
        private bool                        bShowDiagnostics;
        private bool                        bInitialisationSuccess;
        private bool                        bUploadSuccess;
        private int                         nLastUploadTmRef;
        private double                      dNewDataFileSize;

        public InitWizardData()
        {
            selectedDrive = new IxdaVo.Ed2_Tools.DriveInfo();
            // This is created only here and is later cleared in place, so every reader shares this
            // one instance.
            cardAnalysisData = new CardAnalysis();
            // Without this call eActionRecommended would hold the enum's zero value, InitCard,
            // rather than None.
            ClearAllButDriveInfo();
        }

        /// <summary>
        /// Puts everything back to its start but the selected drive.
        /// </summary>
        public void ClearAllButDriveInfo()
        {
            cardAnalysisData.Clear();
            eActionRecommended = RecommendedAction.None;
            // Fresh objects replace the old ones, so any reference to the old setup or calibration
            // held elsewhere no longer reaches this data.
            fileSetup = new SetupFile();
            fileCalibration = new CalibrationFile();
            bInitialisationSuccess = false;
            bUploadSuccess = false;
            nLastUploadTmRef = 0;
            dNewDataFileSize = 0;
        }

        public IxdaVo.Ed2_Tools.DriveInfo SelectedDrive
        {
            get { return selectedDrive; }
            set { selectedDrive = value; }
        }

        public CardAnalysis CardAnalysisData
        {
            // There is no setter, so this always returns the object made in the constructor.
            get { return cardAnalysisData; }
        }

        public RecommendedAction ActionRecommended
        {
            get { return eActionRecommended; }
            set { eActionRecommended = value; }
        }

        public SetupFile FileSetup
        {
            get { return fileSetup; }
            set { fileSetup = value; }
        }

        public CalibrationFile FileCalibration
        {
            get { return fileCalibration; }
            set { fileCalibration = value; }
        }

        public bool ShowDiagnostics
        {
            get { return bShowDiagnostics; }
            set { bShowDiagnostics = value; }
        }

        public bool InitialisationSuccess
        {
            get { return bInitialisationSuccess; }
            set { bInitialisationSuccess = value; }
        }

        public bool UploadSuccess
        {
            get { return bUploadSuccess; }
            set { bUploadSuccess = value; }
        }

        public int LastUploadTmRef
        {
            get { return nLastUploadTmRef; }
            set { nLastUploadTmRef = value; }
        }

        /// <summary>
        /// Size in MB of the data file that a new card or a new data file gets.
        /// </summary>
        public double NewDataFileSize
        {
            get { return dNewDataFileSize; }
            set { dNewDataFileSize = value; }
        }
    }
}
