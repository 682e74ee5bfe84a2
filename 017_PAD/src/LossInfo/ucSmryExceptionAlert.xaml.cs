/*
 * Lists export-rule failures and, when the user picks one, opens the screen where it can be fixed.
 * The selection handler maps the chosen status's TextCode either to a content key for the wndHome
 * window or to reopening the loss in edit mode. Any code not listed leaves the screen unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using PAD.Loss;
using PredictADry.BizLogic;

namespace PAD.LossInfo
{
    public partial class ucSmryExceptionAlert : UserControl
    {
        public ucSmryExceptionAlert()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives outside code access to the lossAlert element declared in the XAML.
        /// </summary>
        public ucLossAlert LossAlert
        {
            get { return lossAlert; }
        }

        private void lstStatuses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectModule(e);
        }

        private void SelectModule(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            // Only the first newly selected status is used.
            ExportRuleStatus status = e.AddedItems[0] as ExportRuleStatus;

            wndHome wh = DataAccessors.Utils.TryFindParent<wndHome>(this);
            switch (status.TextCode)
            {
                case "NTMG":
                    wh.LoadContent("NOTES");
                    break;
                case "CTCL":
                    wh.LoadContent("DAMAGEINFO");
                    break;
                case "LBPI":
                case "MIPI":
                    wh.LoadContent("PICTURE");
                    break;
                case "MMPS":
                    wh.LoadContent("MOISTUREMAP");
                    break;
                case "NOAT":
                    wh.LoadContent("READINGS");
                    break;
                // These codes concern the loss's own setup, so they reopen the loss in edit mode
                // instead of loading a content screen.
                case "INSM":
                case "ICDM":
                case "SVDT":
                    wh.ShowNewLoss(ModeEnum.Edit);
                    break;
            }
        }
    }
}
