/*
 * Shows a loss's alerts in a list and reports which one the user picks. Selecting or
 * double-clicking a list entry maps its AlertType to a module name and raises
 * AlertSelectionChanged with that name and the item's parent and item ids. After each selection
 * the list goes back to no selection, so the same alert can be picked again. Loaded is forwarded
 * to the inner ucAlert element, and AlertHeight and AlertWidth are dependency properties that
 * default to 200.
 */
using PredictADry.BizLogic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PADViewModel;

namespace PAD.Loss
{
    /// <summary>
   /// Interaction logic for ucLossAlert.xaml
    /// </summary>
    public partial class ucLossAlert : UserControl
    {
        #region Fields
        const string CON_TAB = "          ";
        #endregion

        #region Constructor
        public ucLossAlert()
        {
            InitializeComponent();
            ResourceDictionary rd = DataAccessors.Utils.GetStyleResource();
            if (rd != null)
                Resources.MergedDictionaries.Add(rd);
        }
        #endregion 

        #region "Properties"
        public PredictADry.BizLogic.Loss Loss { get; set; }
        public static readonly DependencyProperty AlertHeightProperty = DependencyProperty.Register("AlertHeight", typeof(Int32), typeof(ucLossAlert), new UIPropertyMetadata(200));

        public int AlertHeight
        {
            get { return (Int32)GetValue(AlertHeightProperty); }
            set { SetValue(AlertHeightProperty, value); }
        }

        public int AlertGroupHeight
        {
            // Derived on each read with no change notification; the default height of 200 gives
            // 150.
            get { return (this.AlertHeight - 50); }
        }

        public static readonly DependencyProperty AlertWidthProperty = DependencyProperty.Register("AlertWidth", typeof(Int32), typeof(ucLossAlert), new UIPropertyMetadata(200));

        public int AlertWidth
        {
            get { return (Int32)GetValue(AlertWidthProperty); }
            set { SetValue(AlertWidthProperty, value); }
        }
        #endregion

        #region Events Management
        public event RoutedEventHandler Loaded
        {
            // Subscriptions go to the inner ucAlert element's Loaded event rather than this
            // control's own.
            add { ((FrameworkElement)ucAlert).Loaded += value; }
            remove { ((FrameworkElement)ucAlert).Loaded -= value; }

        }
        private event RoutedEventHandler _selectedIndexChanged;
        public event RoutedEventHandler SelectedIndexChanged
        {
            add { _selectedIndexChanged += value; }
            remove { _selectedIndexChanged -= value; }
        }

        internal virtual void OnSelectedIndexChanged(RoutedEventArgs e)
        {
            if (_selectedIndexChanged != null)
            {
                // The alert list, not this control, is reported as the sender.
                _selectedIndexChanged(this.lstAlerts, e);
            }
        }

        private void item_Selected(object sender, RoutedEventArgs e)
        {

            OnSelectedIndexChanged(e);
        }


        public event EventHandler<AlertEventArgs> AlertSelectionChanged;

        internal virtual void OnAlertSelectionChanged(AlertEventArgs e)
        {
            if (AlertSelectionChanged != null)
                AlertSelectionChanged(this, e);
        }

        internal virtual void OnAlertSelectionChanged(AlertDataItem ditem)
        {
            string modulename = "My Loss";
            // MOISTUREMAP maps to "MOISTUREMAP" and READING to "READINGS"; every other type keeps
            // "My Loss".
            switch (ditem.Type)
            {
                case AlertType.MOISTUREMAP:
                    modulename = "MOISTUREMAP";
                    break;

                case AlertType.READING:
                    modulename = "READINGS";
                    break;

            }
            OnAlertSelectionChanged(new AlertEventArgs(modulename, ditem.ParentId, ditem.ItemId));
        }
        #endregion

        private void lstAlerts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AlertDataItem ditem = lstAlerts.SelectedItem as AlertDataItem;
            if (ditem != null)
                OnAlertSelectionChanged(ditem);
            // Clearing the selection fires SelectionChanged again with no selected item, which the
            // null check skips, and lets the same alert be chosen twice in a row.
            lstAlerts.SelectedIndex = -1;
        }

        private void ctlList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // check the hit element is part of the visual tree
            if (lstAlerts.InputHitTest(e.GetPosition(lstAlerts)) is Visual)
            {
                // Walks up the visual parents from the element under the mouse until reaching the
                // list; the first ListBoxItem found supplies the alert, and a click on empty list
                // space finds none.
                for (Visual v = (Visual)lstAlerts.InputHitTest(e.GetPosition(lstAlerts)); v != lstAlerts;
 v = (Visual)VisualTreeHelper.GetParent(v))
                {
                    if (v is ListBoxItem)
                    {
                        AlertDataItem ditem=(v as ListBoxItem).Content as AlertDataItem;
                        if (ditem!=null)
                            OnAlertSelectionChanged(ditem);
                        
                        break;
                    }
                }
            }
        }
    
        
       
    }
}
