using System;
using System.Windows.Controls;
using PredictADry.BizLogic.Services;

namespace PAD.Mitigation
{
    /// <summary>
    /// The forms a loss requires (the WORKAUTHORIZATION step): its work authorizations, filled in and signed on the
    /// work-authorization screen that it holds, which gets the loss, the host's licence check and raises the messages.
    /// </summary>
    public partial class ucMandatoryForms : UserControl, ILoss
    {
        public ucMandatoryForms()
        {
            InitializeComponent();
            ucForms.InvokeMessage += (message, sensitivity) => { if (InvokeMessage != null) InvokeMessage(message, sensitivity); };
        }

        public PredictADry.BizLogic.Loss Loss
        {
            get { return ucForms.Loss; }
            set { ucForms.Loss = value; }
        }

        public event InvokeMessageDelegate InvokeMessage;

        public Action<LicenceOptions, bool> LicenceException
        {
            get { return ucForms.LicenceException; }
            set { ucForms.LicenceException = value; }
        }
    }
}
