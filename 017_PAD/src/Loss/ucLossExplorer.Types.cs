/*
 * Declares the loss explorer's shared delegate types, its scroll-button enum and its page size,
 * all nested in the control.
 */
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.FloorPlanner.DataUtil;
using PredictADry.BizLogic;
using PADViewModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucLossExplorer.xaml
    /// </summary>
    public partial class ucLossExplorer : UserControl
    {
        internal delegate void SelectedLossDelegate(string selectedSection, SelectedLossEventArgs e);
        internal enum ScrollBarButtons { Up, Down };
        /// <summary>
        /// Number of losses shown per page; it is static and writable, so a change affects every
        /// explorer instance.
        /// </summary>
        public static int LossPerPage = 5;
        public delegate void StepSelectionDelegate(UIElement sender, string SelectedButton);
    }
}
