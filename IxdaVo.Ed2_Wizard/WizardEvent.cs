/*
 * Event codes carried by WizFrameCtrlEventHandler: close, or enable or disable the buttons, fixed
 * at 0 to 2.
 */
using System.Windows.Forms;
using IxdaVo.Ed2_Tools ;
using IxdaVo.Ed2_DataAccess;

namespace IxdaVo.Ed2_Wizard
{
    #region Wizard Event Handler

    public enum WizardEvent
    {
        Close               = 0,
        EnableButtons       = 1,
        DisableButtons      = 2
    }

    #endregion Wizard Event Handler
}
