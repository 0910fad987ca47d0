using System;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;
using IxdaVo.Ed2_DataAccess;
using IxdaVo.Ed2_Wizard;

namespace IxdaVo.Ed2_Wizard
{
    #region Event Handlers
    /// <summary>
    /// The first argument is a WizardEvent, not the sender.
    /// </summary>
    public delegate void WizFrameCtrlEventHandler(WizardEvent wizEvent, EventArgs e);
    public delegate void ReportWizEventHandler(object sender, ReportWizEventArgs eTM);
    #endregion Event Handlers

    /// <summary>
    /// The arguments of a ReportWizEventHandler; it carries nothing of its own.
    /// </summary>
    public class ReportWizEventArgs : EventArgs
    {
    }
}
