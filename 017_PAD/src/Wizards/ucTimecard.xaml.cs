/*
 * A WPF user control that runs a timecard wizard for one loss. On Loaded it builds a
 * WorkOrderModel from the Loss property, binds it to grdTC and keeps it as Model. Selecting an
 * item in lstSubFlow shows only the step grid and buttons named by that item's Tag, and
 * InvokeNextStep moves between steps by Model.SearchStatus while asking the model to load jobs or
 * work orders. Toggle and radio buttons open panels by clearing every toggle and then checking
 * one, and they also set the model's IsTimeCardOpen and IsRemoveWOOpen flags. Model is assigned
 * only in UserControl_Loaded, so the handlers that use it rely on Loaded having run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PredictADry.BizLogic.Services;
using PADViewModel;
using PAD.Mitigation;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucTimecard.xaml
    /// </summary>
    public partial class ucTimecard : UserControl, ILoss
    {
        /// <summary>
        /// Instantiate the ucTimecard and the class constructor.
        /// Calls the InitializeComponents
        /// Grabs a copy of the style resource for the subflow section
        /// Sets the resource as style for the datagrids and other controls
        /// </summary>
        public ucTimecard()
        {
            InitializeComponent();

            // Merges the shared style dictionary only when one is returned; on null the control
            // keeps only the resources declared in its XAML.
            ResourceDictionary resources = DataAccessors.Utils.GetStyleResource();
            if (resources != null)
                this.Resources.MergedDictionaries.Add(resources);
        }

        #region Property
        /// <summary>
        /// Must be set before Loaded fires, because the model and the search start (rbtn_Click) are
        /// both built from it.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }
        /// <summary>
        /// Event handler for passing the event through other event handlers
        /// </summary>
        public event InvokeMessageDelegate InvokeMessage;

        /// <summary>
        /// Invokes the event InvokeMessage it the event exist
        /// </summary>
        /// <param name="message">string, Message to show</param>
        /// <param name="sensitivity">MessageSensitivity, Message sensitivity</param>
        public virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // With no subscriber the message is dropped without error.
            if (InvokeMessage != null)
                InvokeMessage(message, sensitivity);

        }
        /// <summary>
        /// Called on load with the TimeClock option and whether the timecard is installed; when
        /// unset, the null-conditional call skips the check.
        /// </summary>
        public Action<LicenceOptions,bool> LicenceException { get; set; }
        #endregion

        #region Model


        /// <summary>
        /// Model for the Timecard
        /// </summary>
        private WorkOrderModel Model { get; set; }
        #endregion

        /// <summary>
        /// Event handler for Loaded event
        /// </summary>
        /// <param name="sender">object, Who sent the event</param>
        /// <param name="e">RoutedEventArgs, Event argument</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            System.LogExtensions.LogThis("ucTimecard loaded called");
            LicenceException?.Invoke(LicenceOptions.TimeClock, DataAccessors.Utils.IsTimecardInstalled);
            // A new model is built on each Loaded event, so DataContext and Model always point at
            // the latest one.
            WorkOrderModel wom = new WorkOrderModel(Loss, DataAccessors.PADDataManager.DataUtil);

            // Lets Notes changes in the model be pushed into txtNote.
            wom.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(model_PropertyChanged);
            wom.UIDispatcher = this.Dispatcher;
            // Routes the model's messages through this control's InvokeMessage event to its
            // subscribers.
            wom.InvokeMessage = OnInvokeMessage;
            grdTC.DataContext = wom;

            VisibilityIndex = 0;
            // Reads back the same instance just bound, so Model and grdTC.DataContext stay
            // identical.
            Model = grdTC.DataContext as WorkOrderModel;
            // Selecting the Jobs item raises lstSubFlow_SelectionChanged, which shows grdJobs and
            // btnNext.
            lstSubFlow_Jobs.IsSelected = true;

        }

        /// <summary>
        /// Handles property changes of the model and refreshes the note box
        /// </summary>
        /// <param name="sender">object, sender of the event</param>
        /// <param name="e">PropertyChangedEventArgs, property changed event agument</param>
        private void model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Notes change updates the UI; every other property name is ignored.
            if (e.PropertyName.Equals("Notes"))
            {
                WorkOrderModel wo = sender as WorkOrderModel;
                txtNote.SetText(wo.Notes);
            }
        }

        public int VisibilityIndex
        {
            get;
            set;
        }


        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Moving to the Losses step shows grdLosses and btnNext through
            // lstSubFlow_SelectionChanged.
            lstSubFlow_Losses.IsSelected = true;
        }

        private void lstLossList_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void lstSelectedJobs_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void lstSelectedWorkOrders_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            InvokeNextStep();
        }

        /// <summary>
        /// Selects the next step in the sub flow
        /// </summary>
        private void InvokeNextStep()
        {
            
            try
            {
                // SearchStatus picks the step: 1 selects Jobs and loads jobs for
                // SelectedLoss.LossId, 2 selects WorkOrder and loads work orders for
                // SelectedJob.Key, any other value just selects Jobs. Example: rbtn_Click sets
                // SearchStatus to 1 and calls here, so the Jobs step opens and AddJob receives the
                // current loss id.
                switch (Model.SearchStatus)
                {
                    case 1:
                        lstSubFlow_Jobs.IsSelected = true;
                        Model.AddJob(Model.SelectedLoss.LossId);
                        break;
                    case 2:
                        lstSubFlow_Workorder.IsSelected = true;
                        
                        // Selecting the WorkOrder item has already collapsed every button and
                        // shown btnAdd; these two lines set the same state again explicitly.
                        btnAdd.Visibility = Visibility.Visible;
                        btnNext.Visibility = Visibility.Collapsed;
                        Model.AddWorkorder(Model.SelectedJob.Key);

                        break;
                    default:
                        lstSubFlow_Jobs.IsSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors here, such as a null SelectedLoss or SelectedJob, are logged and
                // swallowed; the step selected before the failing call stays selected.
                ex.LogThis();
            }
        }

        /// <summary>
        /// Shows the given grid
        /// </summary>
        /// <param name="theGrid">Grid, the grid to be show</param>
        private void ShowGrid(Grid theGrid)
        {
        }

        private void SelectStep(ListBoxItem li)
        {
            li.IsSelected = true;
        }
         
        /// <summary>
        /// Changes the active/visible status of the sub flow grids
        /// </summary>
        /// <param name="visibility">Visibility, the state to be changed to</param>
        private void ChangeVisibility(Visibility visibility)
        {
            lstSubFlow_Search.IsSelected = false;
            lstSubFlow_Losses.IsSelected = false;
            lstSubFlow_Jobs.IsSelected = false;
            lstSubFlow_Workorder.IsSelected = false;
        }

        /// <summary>
        /// Event handler for note changed event
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Text changed args currently unused</param>
        private void txtNote_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Expects the note box's Tag to hold the WorkOrderModel; if it doesn't, the null
                // dereference is caught below and the edit never reaches the model.
                var ctrl = sender as ucDescriptionBox;
                var wo = ctrl.Tag as WorkOrderModel;
                wo.Notes = ctrl.GetText();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            
        }

        /// <summary>
        /// Handles the subflow list selection changed event
        /// </summary>
        /// <param name="sender">object, the sender of the event</param>
        /// <param name="e">SelectionChangedEventArgs, the argument unused at the moment</param>
        private void lstSubFlow_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                
                // Everything is collapsed first so that exactly one step grid and its own button
                // end up visible after the switch.
                grdSearch.Visibility = System.Windows.Visibility.Collapsed;
                grdLosses.Visibility = System.Windows.Visibility.Collapsed;
                grdJobs.Visibility = System.Windows.Visibility.Collapsed;
                grdWorkOrder.Visibility = System.Windows.Visibility.Collapsed;
                btnSearch.Visibility = System.Windows.Visibility.Collapsed;
                btnNext.Visibility = System.Windows.Visibility.Collapsed;
                btnAdd.Visibility = System.Windows.Visibility.Collapsed;
                var item = lstSubFlow.SelectedItem as ListBoxItem;
                // The item's Tag string chooses the step, and an unmatched Tag falls through to
                // WorkOrder. Example: Tag "Job" shows grdJobs, enables lstSubFlow_Jobs and shows
                // btnNext. With no selected item the cast yields null, the exception is logged and
                // all grids stay collapsed.
                switch (item.Tag.ToString())
                {
                    case "Search":
                        grdSearch.Visibility = System.Windows.Visibility.Visible;
                        lstSubFlow_Search.IsEnabled = true;
                        btnSearch.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "Loss":
                        grdLosses.Visibility = System.Windows.Visibility.Visible;
                        lstSubFlow_Losses.IsEnabled = true;
                        btnNext.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "Job":
                        grdJobs.Visibility = System.Windows.Visibility.Visible;
                        lstSubFlow_Jobs.IsEnabled = true;
                        btnNext.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case "WorkOrder":
                    default:
                        grdWorkOrder.Visibility = System.Windows.Visibility.Visible;
                        lstSubFlow_Workorder.IsEnabled = true;
                        btnAdd.Visibility = System.Windows.Visibility.Visible;
                        break;
                }

                
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

        }

        /// <summary>
        /// Clears every panel toggle and then checks only the clicked one; ToggleButton_Checked
        /// then disables it until it is unchecked.
        /// </summary>
        private void tbtn_Click(object sender, RoutedEventArgs e)
        {
            System.LogExtensions.LogThis("Add crew called");
            System.Windows.Controls.Primitives.ToggleButton tbtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            CollapseAllGridVisibility();
            tbtn.IsChecked = true;
        }

        private void CollapseAllGridVisibility()
        {
            // Resets the panel toggles and closes the timecard and remove-work-order modules in
            // the model.
            tbtnAddWO.IsChecked = false;
            tbtnSearchWO.IsChecked = false;
            Model.IsRemoveWOOpen = false;
            tbtnAddCrew.IsChecked = false;
            Model.IsTimeCardOpen = false;
            tbtnOthers.IsChecked = false;
        }

        private void CollapseCurrentGrid(System.Windows.Controls.Primitives.ToggleButton currtbtn)
        {
            // Unchecking re-enables the toggle through ToggleButton_Unchecked, and the timecard
            // module is reopened in its place.
            currtbtn.IsChecked = false;
            Model.IsTimeCardOpen = true;
        }

        private void btnAddWO_Click(object sender, RoutedEventArgs e)
        {
            CollapseCurrentGrid(tbtnAddWO);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The Add button closes the search panel.
            CollapseCurrentGrid(tbtnSearchWO);
        }

        private void btnAddCrew_Click(object sender, RoutedEventArgs e)
        {
            System.LogExtensions.LogThis("Adding crew called");
            CollapseCurrentGrid(tbtnAddCrew);
        }

        private void btnSwitchCrew_Click(object sender, RoutedEventArgs e)
        {
            System.LogExtensions.LogThis("Switching crew called");
            CollapseCurrentGrid(tbtnSwitchCrew);
        }

        private void btnRemoveWO_Click(object sender, RoutedEventArgs e)
        {

        }

        private void rbtn_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            CollapseAllGridVisibility();
            // The radio button's name picks the module: tbtnTimecard opens the timecard,
            // tbtnRemoveWO opens removal, and any other name starts a work order search for this
            // control's Loss.
            if (btn.Name.Equals(nameof(tbtnTimecard)))
            {
                Model.IsTimeCardOpen = true;
                Model.IsRemoveWOOpen = false;
            }
            else if (btn.Name.Equals(nameof(tbtnRemoveWO)))
            {
                Model.IsRemoveWOOpen = true;
                tbInstruction.Text = "Use this module for removing work order(s)";
            }
            else
            {
                // SelectedLoss and SearchStatus must be set before InvokeNextStep so that it takes
                // case 1 and loads jobs for this loss.
                Model.SelectedLoss = new ClaimItem(Loss);
                Model.SearchStatus = 1;
                InvokeNextStep();
                btn.IsChecked = true;
                tbInstruction.Text = "Use this module for searching work order(s)";
            }
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var tgl = sender as System.Windows.Controls.Primitives.ToggleButton;
            // A checked toggle is disabled so it can't be clicked again while its panel is open.
            tgl.IsEnabled = false;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var tgl = sender as System.Windows.Controls.Primitives.ToggleButton;
            tgl.IsEnabled = true;
        }

        private void grdWOInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press on the info grid closes the work order info toggle.
            tbtnWOInfo.IsChecked = false;
        }

    }
}
