/*
 * Holds the results of checking a card's setup, calibration and data files: five flags, a model
 * type, a serial number, a detector count and a base data file size. The constructor and Clear
 * share one reset path, so a new object and a cleared one start in the same state. Every property
 * reads or writes its backing field with no checks, so callers fill in each result themselves.
 */
namespace IxdaVo.Ed2_Tools
{
    public class CardAnalysis
    {
        bool bSetupFileValid;
        bool bCalFileValid;
        bool bDataFileValid;
        /// <summary>
        /// This is the only flag that Clear sets to true, so an object reports an empty data file
        /// until a caller sets it to false.
        /// </summary>
        bool bDataFileEmpty;
        bool bCalPinValid;
        string strSerialNo;
        string strModelType;
        /// <summary>
        /// Clear sets this to 1 rather than 0. The setter accepts any int, including zero or
        /// negative values.
        /// </summary>
        int nNumberOfDetectors;
        long nBaseDataFileSize;

        public CardAnalysis()
        {
            Clear();
        }

        /// <summary>
        /// The constructor calls this, so a reused object can be reset to exactly the state of a
        /// new one.
        /// </summary>
        public void Clear()
        {
            bSetupFileValid = false;
            bCalFileValid = false;
            bDataFileValid = false;
            bCalPinValid = false;
            bDataFileEmpty = true;
            // These start as "Unknown" rather than null. The setters can still assign null.
            strModelType = "Unknown";
            strSerialNo = "Unknown";
            nBaseDataFileSize = 0;
            nNumberOfDetectors = 1;
        }

        #region Public Variables
        public bool SetupFileValid
        {
            get
            {
                return bSetupFileValid;
            }
            set
            {
                bSetupFileValid = value;
            }
        }
        public bool CalFileValid
        {
            get
            {
                return bCalFileValid;
            }
            set
            {
                bCalFileValid = value;
            }
        }
        public bool DataFileValid
        {
            get
            {
                return bDataFileValid;
            }
            set
            {
                bDataFileValid = value;
            }
        }
        public bool DataFileEmpty
        {
            get
            {
                return bDataFileEmpty;
            }
            set
            {
                bDataFileEmpty = value;
            }
        }
        public bool CalPinValid
        {
            get
            {
                return bCalPinValid;
            }
            set
            {
                bCalPinValid = value;
            }
        }
        public string ModelType
        {
            get
            {
                return strModelType;
            }
            set
            {
                strModelType = value;
            }
        }
        public string SerialNo
        {
            get
            {
                return strSerialNo;
            }
            set
            {
                strSerialNo = value;
            }
        }
        public int NumberOfDetectors
        {
            get
            {
                return nNumberOfDetectors;
            }
            set
            {
                nNumberOfDetectors = value;
            }
        }
        /// <summary>
        /// Stored as a long so that sizes above the int range fit. Clear resets it to 0.
        /// </summary>
        public long BaseDataFileSize
        {
            get
            {
                return nBaseDataFileSize;
            }
            set
            {
                nBaseDataFileSize = value;
            }
        }
        #endregion
    }
}
