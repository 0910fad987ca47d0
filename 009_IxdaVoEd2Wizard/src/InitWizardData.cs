using IxdaVo.Ed2_Data;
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
    public enum RecomendedAction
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
}
