/*
 * Holds a trial name with a start and end number, set through plain properties. A new page has an
 * empty name and the range 0 to 100, and the properties do no checks on the values.
 */
using System.Windows.Forms;

namespace IxdaVo.Ed2_RealTimeTrialManager
{
    public class RunDataPage
    {
        public RunDataPage()
        {
            strTrialName = "";
            nStartNum = 0;
            nEndNum = 100;
        }

        public string TrialName
        {
            get { return strTrialName; }
            set { strTrialName = value; }
        }

        public int StartNum
        {
            get { return nStartNum; }
            set { nStartNum = value; }
        }

        public int EndNum
        {
            get { return nEndNum; }
            set { nEndNum = value; }
        }

        private string strTrialName;
        private int nStartNum;
        private int nEndNum;
    }
}
