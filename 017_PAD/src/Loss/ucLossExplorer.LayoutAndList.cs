/*
 * Builds the loss explorer in code and runs its list of the device's losses. The constructor
 * creates the named elements and places them with small helpers (Add, Row, Stack, Popup, Caption,
 * Filter). It then merges the style resource and starts a one-second timer. Losses are read lazily
 * into MyLosses through the chosen filter, and the list shows one page of them at a time from
 * StartLossNum to EndLossNum. Setting MyLosses to null, or NeedContentLoading to true, makes the
 * next reload read them again. Selecting a loss sets _currentloss and LossId and drops the cached
 * contact and action models, so they are rebuilt for that loss when next used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using PAD.DataAccessors;
using PAD.Mitigation;
using PADViewModel;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using WPFWindow;

namespace PAD.Loss
{
    using Loss = PredictADry.BizLogic.Loss;

    /// <summary>
    /// The loss explorer's construction and layout, the list of losses (filter, paging, selection, delete), and the
    /// handlers of its popups that the other pieces wire (ucLossExplorer.NamedElements).
    /// </summary>
    public partial class ucLossExplorer : UserControl
    {
        #region Fields
        /// <summary>
        /// Shows the alerts of the selected loss. It is made in code and registered by name so that
        /// lookups by name find it.
        /// </summary>
        internal ucLossAlert lossAlert;
        internal Button tbtnMold;
        private Button btnEditLoss;
        private Button btnSummary;
        internal Button btnRequired;
        private Button btnContacts;
        private Button btnDirections;
        private Button btnActions;
        /// <summary>
        /// Cache of the filtered losses; null means they are read again on the next access.
        /// </summary>
        private IEnumerable<Loss> _myLosses;
        /// <summary>
        /// The last list passed to LoadContent. Prev and Next page through it, so they stay within
        /// it, for example a search result, instead of the whole list.
        /// </summary>
        private IEnumerable<Loss> _pageSource;
        /// <summary>
        /// Built on first use for the selected loss, and set to null when the selection changes.
        /// </summary>
        private ContactModel _conModel;
        private ActionModel _actionModel;
        #endregion

        #region Constructor
        public ucLossExplorer()
        {
            // The elements must exist before LayoutNamedElements places them and wires their
            // events.
            InitializeNamedElements();
            LayoutNamedElements();
            ResourceDictionary rd = Utils.GetStyleResource();
            if (rd != null)
                Resources.MergedDictionaries.Add(rd);

            // The list starts on its first page. NeedContentLoading makes the first Loaded event,
            // or the list becoming visible, read the losses.
            StartLossNum = 1;
            EndLossNum = LossPerPage;
            NeedContentLoading = true;
            // The poll for server updates counts minutes up to the synchronisation period (stored in minutes).
            addedtimeulimitinms = (int)(PADDataManager.DataUtil.CommonDataUtils.GetSynchDataDbFreqency() / 1000);
            // Passing the control's Dispatcher makes every Tick run on the UI thread, so
            // timer_Tick can touch controls directly.
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = TimeSpan.FromMilliseconds(1000) };
            timer.Tick += timer_Tick;
            timer.Start();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The losses of the list, as filtered (FilterTag); set to null to read them again.
        /// </summary>
        public IEnumerable<Loss> MyLosses
        {
            // The filter is applied once, when the list is first read, so a change of FilterTag
            // takes effect only after MyLosses is set to null.
            get { return _myLosses ?? (_myLosses = Filter(GetLosses()).ToList()); }
            set { _myLosses = value; }
        }

        /// <summary>
        /// The contacts of the selected loss.
        /// </summary>
        internal ContactModel ConModel
        {
            // With no cached model, one is made for _currentloss at first use. btnContacts_Click
            // replaces it each time the contacts popup opens.
            get { return _conModel ?? (_conModel = new ContactModel(_currentloss, PADDataManager.DataUtil)); }
            set { _conModel = value; }
        }

        /// <summary>
        /// The action items of the selected loss, or of every loss.
        /// </summary>
        internal ActionModel ActionModel
        {
            // There is no setter; the model is reset through _actionModel when the selected loss
            // changes.
            get { return _actionModel ?? (_actionModel = new ActionModel(_currentloss, PADDataManager.DataUtil)); }
        }
        #endregion

        #region Layout
        /// <summary>
        /// Puts the elements of ucLossExplorer.NamedElements in their places: the list of losses on the left, the selected loss and
        /// the buttons on the right, the popups over them.
        /// </summary>
        private void LayoutNamedElements()
        {
            // The control gets its own name scope so that RegisterName works for an element
            // created in code.
            NameScope.SetNameScope(this, new NameScope());
            lossAlert = new ucLossAlert();
            lossAlert.AlertSelectionChanged += lossAlert_AlertSelectionChanged;
            RegisterName("lossAlert", lossAlert);
            tbtnMold = new Button { Content = "Mold" };
            // Mold, Summary and the other loss buttons need a selected loss, so their handlers
            // check _currentloss before running.
            tbtnMold.Click += (s, e) => { if (_currentloss != null) tbtnMold_Click(s, e); };
            btnEditLoss = new Button { Content = "Edit" };
            btnEditLoss.Click += (s, e) => OnLossEdited();
            btnSummary = new Button { Content = "Summary" };
            btnSummary.Click += (s, e) => { if (_currentloss != null) LoadSummary(); };
            btnRequired = new Button { Content = "Required forms" };
            btnContacts = new Button { Content = "Contacts" };
            btnContacts.Click += btnContacts_Click;
            btnDirections = new Button { Content = "Directions" };
            btnDirections.Click += (s, e) => OnDirectionLoadClick();
            btnActions = new Button { Content = "Action Items" };
            btnActions.Click += btnActions_Click;
            wbGmap.LoadCompleted += wbGmap_LoadCompleted;

            // grdMain becomes the content. In dpMain the left stack is docked left and the right
            // panel, added last, fills the rest.
            Content = grdMain;
            grdMain.Children.Add(dpMain);
            DockPanel.SetDock(stpLeftDock, Dock.Left);
            dpMain.Children.Add(stpLeftDock);
            dpMain.Children.Add(spRightPanel);
            stpLeftDock.Children.Add(spLeftPanel);

            Caption(btnShowloss, "Search"); Caption(btnFilterLoss, "Filter"); Caption(btnPrev, "<"); Caption(btnNext, ">");
            Caption(btnDeleteAll1, "Delete"); Caption(tbtnDelete1, "..."); Caption(tbtnChat, "Help"); Caption(tbtnFrgtPwd, "Access code");
            // Children appear in the order given, from top to bottom.
            Add(spLeftPanel, tbSearchLoss, txtSearchLoss, btnShowloss, btnFilterLoss, pupFilterLoss, grdLoss, Row(btnPrev, tbLossPage, btnNext), tbLossCount,
                spDelMain, tbLossLimit);
            grdLoss.Children.Add(lstMyLosses);
            grdLoss.Children.Add(tbNoLocalLoss);
            tbNoLocalLoss.Text = "There are no losses on this device.";
            // Each row of the list has a check box bound to the loss's IsChecked, which
            // GetCheckedLosses reads.
            lstMyLosses.ItemTemplate = CheckedItem("LossName");
            Add(spDelMain, btnDeleteAll1, tbtnDelete1, tbtnChat, tbtnFrgtPwd);
            spDelMain.Orientation = Orientation.Horizontal;

            // Filters: the tags are the numbers rball_Checked and Filter read.
            pupFilterLoss.Child = new Border { Child = grdfilter, Background = System.Windows.Media.Brushes.White };
            pupFilterLoss.PlacementTarget = btnFilterLoss;
            btnFilterLoss.Checked += (s, e) => pupFilterLoss.IsOpen = true;
            // Each tag is the number Filter switches on. Tags with no case there (0, 5, 7, 13) let
            // every loss through. All these buttons share one group, so only one of them can be
            // checked.
            Filter(rball, 0, "All"); Filter(rbthismm, 1, "This month"); Filter(rbthiswk, 2, "This week"); Filter(rbprevwk, 3, "Previous week");
            // An empty caption leaves Content unset. These buttons get their text from the
            // TextBlock placed beside them in a Row.
            Filter(rbold, 4, "Older"); Filter(rbassign, 7, "Assigned"); Filter(rbexpfailed, 5, string.Empty); Filter(rbserverupdates, 6, string.Empty);
            Filter(rbincimage, 13, string.Empty); Filter(rbsame, 14, string.Empty); Filter(rbdiff, 15, string.Empty); Filter(rbnotexported, 16, string.Empty);
            tbexpfailed.Text = "Export failed"; tbserverupdates.Text = "Server updates"; tbIEF.Text = "Img export failed"; tbSAS.Text = "Same as server";
            tbDC.Text = "Device changes"; tbNYE.Text = "Not yet exported"; Caption(btnFilterClose, "Close");
            // The export-failed and server-updates rows sit inside their own grids, so a click
            // anywhere on the row reaches the grid's PreviewMouseDown handler.
            brdexpfailed.Child = Row(rbexpfailed, tbexpfailed);
            grdexpfailed.Children.Add(brdexpfailed);
            brdserverupdates.Child = Row(rbserverupdates, tbserverupdates, tbCount);
            grdserverupdates.Children.Add(brdserverupdates);
            Add(grdfilter, rball, rbthismm, rbthiswk, rbprevwk, rbold, rbassign, grdexpfailed, grdserverupdates, Row(rbincimage, tbIEF), Row(rbsame, tbSAS),
                Row(rbdiff, tbDC), Row(rbnotexported, tbNYE), btnFilterClose);

            // The selected loss, its alerts and the commands.
            Caption(btnGlobalAI, "All action items"); Caption(btnAsset, "Assets"); Caption(btnTimecard, "Timecard"); Caption(btnDeleteAll, "Delete");
            Caption(tbtnDelete, "..."); Caption(btnDownloadSelected, "Download selected"); Caption(btnDownloadAll, "Download all");
            Caption(btnDownloadAssignedLoss, "Get assigned losses"); Caption(btnReport, "Report");
            Add(spRightPanel, Row(rctDivider, ArrowLeft, ArrowRight), tbUserInfo, tbUserInfoWc, tbPrimaryAccount, tbFranId, tbTime, spWorkFlow,
                Row(btnGlobalAI, imgGlobalAI), btnAsset, btnTimecard, Row(btnDeleteAll, tbtnDelete), btnDownloadSelected, btnDownloadAll, btnDownloadAssignedLoss,
                cnvNoLossMsg, cpb);
            Add(spWorkFlow, lossAlert, Row(btnEditLoss, btnSummary, btnRequired, tbtnMold, btnContacts, btnDirections, btnActions, btnReport), lossdirtystatus1, lossdirtystatus2, lossdirtystatus3,
                lossimageexportstatus1, lossexportstatus1, lossupdatestatus1);
            // The loss buttons stay hidden until a loss is selected.
            spWorkFlow.Visibility = Visibility.Collapsed;
            StackPanel noLoss = new StackPanel();
            // This panel is shown instead of the list when the device has no losses
            // (ShowNoLossMsg).
            Add(noLoss, tbSearchLoss1, txtSearchLoss1, btnShowloss1, tbNewLoss, tbSearch, tbDownloadAll, tbFrgtPwd1);
            cnvNoLossMsg.Children.Add(noLoss);
            Caption(btnShowloss1, "Search");
            tbNewLoss.Text = "New loss"; tbSearch.Text = "Get loss from server"; tbDownloadAll.Text = "Get assigned losses"; tbFrgtPwd1.Text = "Enter access code";

            // The popups.
            Caption(btnCustomDelete, "Delete"); Caption(btnDeleteClose, "Close");
            // lvDelete_SelectionChanged reads the number of days from the digits in these texts,
            // and "Custom" has none. Any new entry must keep its day count as its only digits.
            lvDelete.ItemsSource = new[] { "Exported, older than 30 days", "Exported, older than 60 days", "Exported, older than 90 days", "Custom" };
            lstMatchingLosses.DisplayMemberPath = "LossName";
            Add(spCustomDelete, new TextBlock { Text = "Days" }, txtCustomDayDelete);
            Popup(pupDelete, grdDelete, lvDelete, spCustomDelete, lstMatchingLosses, Row(btnCustomDelete, btnDeleteClose));

            Caption(tbtnContactAdd, "Add"); Caption(tbtnContactEdit, "Edit"); Caption(tbtnContactDel, "Delete"); Caption(btnpupContactClose, "Close");
            Caption(btnContactSave, "Save"); Caption(btnContactCancel, "Cancel"); Caption(tbtnAddressAdd, "Add address"); Caption(tbtnAddressEdit, "Edit address");
            Caption(tbtnContactAddressDel, "Delete address"); Caption(btnAddressSave, "Save"); Caption(btnAddressCancel, "Cancel");
            Caption(tbtnPhoneAdd, "Add phone"); Caption(tbtnPhoneEdit, "Edit phone"); Caption(tbtnContactPhoneDel, "Delete phone");
            Caption(btnPhoneSave, "Save"); Caption(btnPhoneCancel, "Cancel");
            lvContacts.DisplayMemberPath = "ContactName";
            lvContactAddress.DisplayMemberPath = "AddrText";
            lvContactPhones.DisplayMemberPath = "PhoneNo";
            Popup(pupContacts, grdContacts, Row(imgContact, tbtnContactAdd, tbtnContactEdit, tbtnContactDel), lvContacts,
                Row(imgContactAddress, tbtnAddressAdd, tbtnAddressEdit, tbtnContactAddressDel), Row(tbheadingState, tbheadingZip), lvContactAddress,
                Row(imgContactPhone, tbtnPhoneAdd, tbtnPhoneEdit, tbtnContactPhoneDel), lvContactPhones, btnpupContactClose);
            // The contact, address and phone forms get ConModel as their DataContext when the
            // contacts popup opens, so their bindings resolve only then.
            Popup(pupContact, new StackPanel(), cmbContactType, tbContactType, txtContactName, cmbContactName, txtContactEmail, Row(btnContactSave, btnContactCancel));
            Popup(pupAddress, new StackPanel(), cmbAddrType, tbAddrType, txtAddr, txtAddrCity, tbAddrState, cmbAddrState, tbAddrdZip, txtAddrZip,
                Row(btnAddressSave, btnAddressCancel));
            Popup(pupPhone, new StackPanel(), cmbPhoneType, tbPhoneType, txtPhone, txtPhoneExt, Row(btnPhoneSave, btnPhoneCancel));
            BindContactForms();

            Caption(btnSendMail, "Send"); Caption(btnHelpClose, "Close");
            Popup(pupHelp, new StackPanel(), txtTo, txtCC, txtBCC, txtSubject, tbPreBody, txtBody, Row(btnSendMail, btnHelpClose));

            Caption(btnDownloadAI, "Download"); Caption(btnAINoteNew, "New note"); Caption(btnAINoteSave, "Save note"); Caption(btnAINoteDelete, "Delete note");
            Caption(btnAINoteClose, "Close"); Caption(btnActionAdd, "Add"); Caption(btnActionAck, "Acknowledge"); Caption(btnActionDone, "Done");
            Caption(btnActionIgnore, "Ignore"); Caption(btnActionDelete, "Delete"); Caption(btnActionItemClose, "Close");
            rbActionPublic.Content = "Public"; rbActionPrivate.Content = "Private"; chkExcludeIgnored.Content = "Exclude ignored";
            lstOptions.ItemsSource = new[] { "This loss", "All losses" };
            lvActionItems.ItemTemplate = lvAllActionItems.ItemTemplate = CheckedItem("ActionName");
            Add(spOption, lstOptions);
            Add(spAll, cmbFilterType, btnDownloadAI, chkExcludeIgnored);
            Add(spDevice, rbActionPublic, rbActionPrivate, duedate, duetime, txtActionName, btnActionAdd);
            Add(spStatus, btnActionAck, btnActionDone, btnActionIgnore, btnActionDelete);
            Popup(pupActionItems, new StackPanel(), spOption, spAll, lvActionItems, lvAllActionItems, spDevice, spStatus, btnActionItemClose);
            Popup(pupActionItemNotes, new StackPanel(), lvActionItemNotes, txtAINote, Row(btnAINoteNew, btnAINoteSave, btnAINoteDelete, btnAINoteClose));

            Caption(btnMolNote, "Save"); Caption(btnMoldCancel, "Cancel"); chkMoldYes.Content = "Mold present";
            Popup(pupMold, new StackPanel(), chkMoldYes, lstMoldInstructions, txtMoldNote, Row(btnMolNote, btnMoldCancel));

            Caption(btnDownloadOk, "OK"); Caption(btnDownloadCancel, "Cancel");
            chkKeepData.Content = "Keep the changes made on this device"; chkOverwriteData.Content = "Overwrite the changes made on this device";
            chkDeleteDownloadData.Content = "Delete the loss on this device, then download";
            // The safe choice, keeping the device's changes, starts checked; pupDownload_Opened
            // checks it again each time.
            chkKeepData.IsChecked = true;
            bg_Grid1.Children.Add(Stack(chkKeepData, chkOverwriteData, chkDeleteDownloadData, Row(btnDownloadOk, btnDownloadCancel)));
            Popup(pupDownload, new StackPanel(), bg_Grid1);

            StackPanel modes = new StackPanel { Orientation = Orientation.Horizontal };
            string[] modeNames = { "Driving", "Walking", "Transit" };
            // Collects the radio buttons among pupMap's logical children into one row. Their
            // captions are set by position, repeating every three, so a fourth button would read
            // "Driving".
            foreach (RadioButton mode in LogicalTreeHelper.GetChildren(pupMap).OfType<RadioButton>())
                modes.Children.Add(mode);
            for (int i = 0; i < modes.Children.Count; i++)
                ((RadioButton)modes.Children[i]).Content = modeNames[i % modeNames.Length];
            wbGmap.Width = 600; wbGmap.Height = 400;
            Popup(pupMap, new StackPanel(), Row(txtObj, btnDropdown), modes, wbGmap);

            Caption(btnGetloss, "Get loss"); Caption(btnGetlossCopy, "Copy from another account"); Caption(btnCancelSearch, "Cancel");
            // The server-search popup uses the same captions as the download popup's choices.
            chkKeep.Content = chkKeepData.Content; chkOverwrite.Content = chkOverwriteData.Content; chkDeleteDownload.Content = chkDeleteDownloadData.Content;
            lstLossList.DisplayMemberPath = "LOSS_NM";
            Popup(pupSearch, new StackPanel(), tbSearchLossHeading, lstLossList, chkKeep, chkOverwrite, chkDeleteDownload, Row(btnGetloss, btnGetlossCopy, btnCancelSearch));

            Caption(btnConnect, "Connect"); Caption(btnCancel, "Cancel");
            grdFrgtPwd.Children.Add(Stack(new TextBlock { Text = "Access code" }, txtAccessCode, Row(btnConnect, btnCancel)));
            Popup(pupFrgtPwd, new StackPanel(), grdFrgtPwd);

            Caption(btnLossCopyDownload, "Download"); Caption(btnLossCopyCancel, "Cancel");
            grdLossCopy.Children.Add(Stack(txtOldPriAcctLossCopy, txtOldFranIdLossCopy, txtNewPriAcctLossCopy, txtNewFranIdLossCopy, Row(btnLossCopyDownload, btnLossCopyCancel)));
            Popup(pupLossCopy, new StackPanel(), grdLossCopy);

            Caption(btnServiceCallAssignmentTypeSave, "Save"); Caption(btnServiceCallAssignmentTypeClose, "Close");
            // The chosen text is stored as the loss's ASSIGNMENTTYPE exactly as written here.
            lstAssignType.ItemsSource = new[] { "SERVICE_CALL_NO_DRYING_CONDUCTED", "DRYING_CONDUCTED" };
            Popup(pupServiceCallAssignmentType, new StackPanel(), lstAssignType, Row(btnServiceCallAssignmentTypeSave, btnServiceCallAssignmentTypeClose));

            // The report is not a popup. It is a panel over the main grid that stays collapsed
            // until wbReport_LoadCompleted shows it.
            wbReport.Width = 800; wbReport.Height = 600;
            pupReport.Children.Add(wbReport);
            grdMain.Children.Add(pupReport);
            pupReport.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Binds the contact, address and phone forms to the chosen contact of ConModel.
        /// </summary>
        private void BindContactForms()
        {
            // Every path is relative to the DataContext, which btnContacts_Click sets to ConModel.
            // Until then these bindings show nothing.
            lvContacts.SetBinding(ItemsControl.ItemsSourceProperty, "ContactList");
            lvContacts.SetBinding(Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedItem") { Mode = System.Windows.Data.BindingMode.TwoWay });
            lvContactAddress.SetBinding(ItemsControl.ItemsSourceProperty, "SelectedItem.AddressList");
            lvContactAddress.SetBinding(Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedItem.SelectedAddressItem") { Mode = System.Windows.Data.BindingMode.TwoWay });
            lvContactPhones.SetBinding(ItemsControl.ItemsSourceProperty, "SelectedItem.PhoneList");
            lvContactPhones.SetBinding(Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedItem.SelectedPhoneItem") { Mode = System.Windows.Data.BindingMode.TwoWay });
            cmbContactType.SetBinding(ItemsControl.ItemsSourceProperty, "ContactTypes");
            cmbAddrType.SetBinding(ItemsControl.ItemsSourceProperty, "AddrTypes");
            cmbPhoneType.SetBinding(ItemsControl.ItemsSourceProperty, "PhoneTypes");
            TwoWay(cmbContactType, ComboBox.TextProperty, "SelectedItem.ContactType");
            TwoWay(tbContactType, TextBlock.TextProperty, "SelectedItem.ContactType");
            TwoWay(txtContactName, TextBox.TextProperty, "SelectedItem.ContactName");
            TwoWay(cmbContactName, ComboBox.TextProperty, "SelectedItem.ContactName");
            TwoWay(txtContactEmail, TextBox.TextProperty, "SelectedItem.ContactEMail");
            TwoWay(cmbAddrType, ComboBox.TextProperty, "SelectedItem.SelectedAddressItem.AddrType");
            TwoWay(tbAddrType, TextBlock.TextProperty, "SelectedItem.SelectedAddressItem.AddrType");
            TwoWay(txtAddr, TextBox.TextProperty, "SelectedItem.SelectedAddressItem.AddrText");
            TwoWay(txtAddrCity, TextBox.TextProperty, "SelectedItem.SelectedAddressItem.AddrCity");
            TwoWay(cmbAddrState, ComboBox.TextProperty, "SelectedItem.SelectedAddressItem.AddrState");
            TwoWay(txtAddrZip, TextBox.TextProperty, "SelectedItem.SelectedAddressItem.AddrZip");
            TwoWay(cmbPhoneType, ComboBox.TextProperty, "SelectedItem.SelectedPhoneItem.PhoneType");
            TwoWay(tbPhoneType, TextBlock.TextProperty, "SelectedItem.SelectedPhoneItem.PhoneType");
            TwoWay(txtPhone, TextBox.TextProperty, "SelectedItem.SelectedPhoneItem.PhoneNo");
            TwoWay(txtPhoneExt, TextBox.TextProperty, "SelectedItem.SelectedPhoneItem.PhoneExt");
            // The combos are editable so that a typed value passes through their Text binding into
            // the model.
            cmbContactType.IsEditable = cmbContactName.IsEditable = cmbAddrType.IsEditable = cmbAddrState.IsEditable = cmbPhoneType.IsEditable = true;
        }

        private static void TwoWay(FrameworkElement element, DependencyProperty property, string path)
        {
            // PropertyChanged sends each keystroke to the model at once, so a save reads the
            // latest text without the field losing focus.
            element.SetBinding(property, new System.Windows.Data.Binding(path) { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
        }

        /// <summary>
        /// An item of a list that is checked to act on: a check box bound to the item's IsChecked beside its name.
        /// </summary>
        private static DataTemplate CheckedItem(string namePath)
        {
            // The template is built in code. Each item shows a check box bound two-way to its
            // IsChecked, followed by the value at namePath, for example "LossName".
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsChecked") { Mode = System.Windows.Data.BindingMode.TwoWay });
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(namePath));
            row.AppendChild(check);
            row.AppendChild(name);
            return new DataTemplate { VisualTree = row };
        }

        /// <summary>
        /// Gives the button its tag and the shared group, and sets its caption only when the
        /// caption is not empty.
        /// </summary>
        private void Filter(RadioButton filter, int tag, string caption)
        {
            filter.Tag = tag;
            filter.GroupName = "LossFilter";
            if (caption.Length > 0)
                filter.Content = caption;
        }

        private static void Caption(ContentControl control, string caption)
        {
            control.Content = caption;
        }

        private static void Add(Panel panel, params UIElement[] children)
        {
            foreach (UIElement child in children)
                panel.Children.Add(child);
        }

        private static StackPanel Row(params UIElement[] children)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            Add(row, children);
            return row;
        }

        private static StackPanel Stack(params UIElement[] children)
        {
            StackPanel stack = new StackPanel();
            Add(stack, children);
            return stack;
        }

        /// <summary>
        /// Every popup is centred over the explorer. StaysOpen keeps it open when the user clicks
        /// elsewhere, so only its own buttons close it.
        /// </summary>
        private void Popup(Popup popup, Panel panel, params UIElement[] children)
        {
            Add(panel, children);
            popup.Child = new Border { Child = panel, Background = System.Windows.Media.Brushes.White, BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1) };
            popup.PlacementTarget = this;
            popup.Placement = PlacementMode.Center;
            popup.StaysOpen = true;
        }
        #endregion

        #region List
        /// <summary>
        /// The losses that the chosen filter (FilterTag) lets through: by loss date (this month, this week, the previous
        /// week, older), with server updates, same as the server, changed on the device, or not yet on the server.
        /// </summary>
        private IEnumerable<Loss> Filter(IEnumerable<Loss> losses)
        {
            // Weeks start on Sunday: today minus DayOfWeek. On a Wednesday, for example, DayOfWeek
            // is 3, so the week began three days back.
            DateTime today = DateTime.Today;
            DateTime weekStart = today.AddDays(-(int)today.DayOfWeek);
            Func<Loss, DateTime> date = loss =>
            {
                DateTime value;
                // A LossDate that does not parse counts as DateTime.MinValue. Such a loss fails
                // the month and week filters but passes "older".
                return DateTime.TryParse(loss.LossDate, out value) ? value : DateTime.MinValue;
            };
            switch (FilterTag)
            {
                case 1: return losses.Where(l => date(l).Year == today.Year && date(l).Month == today.Month);
                case 2: return losses.Where(l => date(l) >= weekStart);
                case 3: return losses.Where(l => date(l) >= weekStart.AddDays(-7) && date(l) < weekStart);
                // "Older" means dated more than one month before today, not before the previous
                // week.
                case 4: return losses.Where(l => date(l) < today.AddMonths(-1));
                case 6: return losses.Where(l => l.ISSERVERUPDATEAVAILABLE);
                // VERSION_ID_NB above zero marks a loss the server already has. Zero (tag 16)
                // means it has never been sent.
                case 14: return losses.Where(l => !l.Dirty && l.VERSION_ID_NB > 0);
                case 15: return losses.Where(l => l.Dirty);
                case 16: return losses.Where(l => l.VERSION_ID_NB == 0);
                default: return losses;
            }
        }

        /// <summary>
        /// Shows the page of the list's losses.
        /// </summary>
        public void LoadContent()
        {
            LoadContent(MyLosses);
        }

        /// <summary>
        /// Shows the page (StartLossNum to EndLossNum) of these losses and selects the loss of LossId when it is on it.
        /// </summary>
        public void LoadContent(IEnumerable<Loss> losses)
        {
            // The list is copied once, so counting and paging work on one snapshot even if the
            // source is lazy.
            _pageSource = losses.ToList();
            int count = _pageSource.Count();
            // A start past the end jumps to the last full page. With 25 losses at 10 per page and
            // a start of 31, the start becomes max(1, 16) = 16, and the page shows 16 to 25. With
            // no losses the start is 1 and EndLossNum is 0.
            if (StartLossNum > count)
                StartLossNum = Math.Max(1, count - LossPerPage + 1);
            EndLossNum = Math.Min(StartLossNum + LossPerPage - 1, count);
            // Skip uses StartLossNum - 1 because the page numbers start at 1.
            List<Loss> page = _pageSource.Skip(StartLossNum - 1).Take(LossPerPage).ToList();
            lstMyLosses.ItemsSource = page;
            tbLossCount.Text = string.Format("Total Loss Count : {0}", count);
            tbLossPage.Text = LossRange;
            btnPrev.IsEnabled = StartLossNum > 1;
            btnNext.IsEnabled = EndLossNum < count;
            NeedContentLoading = false;
            // The remembered loss is selected only when it falls on this page. Selecting it raises
            // lstMyLosses_SelectionChanged.
            Loss selected = page.FirstOrDefault(l => l.GlobalId == LossId);
            if (selected != null)
                lstMyLosses.SelectedItem = selected;
        }

        /// <summary>
        /// Reads the losses again when they are to be, and shows the first page.
        /// </summary>
        public void ReloadContent()
        {
            // The losses are read again only when a reload was asked for. Otherwise the cached
            // list is paged again from its start.
            if (NeedContentLoading)
                MyLosses = null;
            ResetPage();
            LoadContent();
            ShowNoLossMsg();
        }

        /// <summary>
        /// Shows what to do when the device has no loss.
        /// </summary>
        private void ShowNoLossMsg()
        {
            // Uses the filtered list, so a filter that matches nothing also shows the no-loss
            // panel.
            bool none = !MyLosses.Any();
            cnvNoLossMsg.Visibility = none ? Visibility.Visible : Visibility.Collapsed;
            tbNoLocalLoss.Visibility = none ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Selects the loss (none for null) in the list, on its page.
        /// </summary>
        public void SelectLoss(Loss loss)
        {
            if (loss == null)
            {
                // Clearing the selection also hides the loss buttons. lstMyLosses_SelectionChanged
                // ignores a null item, so this is where _currentloss is cleared.
                lstMyLosses.SelectedIndex = -1;
                _currentloss = null;
                spWorkFlow.Visibility = Visibility.Collapsed;
                return;
            }
            LossId = loss.GlobalId;
            // Finds the page holding the loss. At index 23 with 10 per page, the start is 23 / 10
            // * 10 + 1 = 21. A loss not in the filtered list leaves the page as it was.
            int index = MyLosses.ToList().FindIndex(l => l.GlobalId == loss.GlobalId);
            if (index >= 0)
                StartLossNum = index / LossPerPage * LossPerPage + 1;
            LoadContent();
        }

        /// <summary>
        /// Shows the selected loss's block again (its mold state, its alerts).
        /// </summary>
        private void RefreshLossBlock()
        {
            // Redraws the rows so that changed fields of the losses show without reading them
            // again.
            lstMyLosses.Items.Refresh();
            SetIsMoldPresentDisplay();
        }

        private void SetIsMoldPresentDisplay()
        {
            if (_currentloss != null)
                tbtnMold.Content = _currentloss.IsMoldPresent ? "Mold: yes" : "Mold: no";
        }

        /// <summary>
        /// Marks the action-items button while an item of any loss waits for the user.
        /// </summary>
        private void HighlightGlobalActionItemPending()
        {
            // Uses ActionModel, which may be built here for the selected loss if it is not cached.
            imgGlobalAI.Visibility = ActionModel.IsAnyPending ? Visibility.Visible : Visibility.Collapsed;
        }

        private IEnumerable<Loss> GetCheckedLosses()
        {
            // Covers the checked losses on every page of the filtered list, not only the page
            // shown.
            return MyLosses.Where(l => l.IsChecked).ToList();
        }

        /// <summary>
        /// Deletes the selected loss from this device without asking.
        /// </summary>
        private void DeleteSelectedLossNoMsg()
        {
            if (_currentloss == null)
                return;
            // Deletes without asking, then forgets the loss and reads the list again so it no
            // longer appears.
            PADDataManager.DataUtil.LossExplorer.DeleteLoss(_currentloss.GlobalId);
            _currentloss = null;
            LossId = null;
            MyLosses = null;
            LoadContent();
        }

        private void DeleteLosses(IEnumerable<Loss> losses)
        {
            List<Loss> doomed = losses.ToList();
            // Returns when nothing is chosen or the answer is anything but yes (false or null).
            if (doomed.Count == 0 || wndMessageBox.Instance.ShowConfirm(string.Format("Do you want to delete {0} loss(es) from this device?", doomed.Count)) != true)
                return;
            foreach (Loss loss in doomed)
                PADDataManager.DataUtil.LossExplorer.DeleteLoss(loss.GlobalId);
            // The list is re-read after the deletes so the removed losses disappear and the pages
            // are counted again.
            MyLosses = null;
            ReloadContent();
            OnInvokeMessage("Losses deleted.", MessageSensitivity.UserInfo);
        }

        /// <summary>
        /// The losses already on the server and unchanged here, dated more than the days ago.
        /// </summary>
        private void ShowMatchingLosses(int days)
        {
            lstMatchingLosses.ItemsSource = MyLosses.Where(l =>
            {
                DateTime date;
                // Uses the same test as the "same as server" filter, plus a parseable date older
                // than today minus the days. For 30 days, a loss dated 31 days ago matches and one
                // dated 30 days ago does not. A loss whose date does not parse never matches.
                return !l.Dirty && l.VERSION_ID_NB > 0 && DateTime.TryParse(l.LossDate, out date) && date < DateTime.Today.AddDays(-days);
            }).ToList();
        }
        #endregion

        #region Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows who is signed in each time the control loads, and reads the losses only when a
            // reload is pending.
            tbUserInfo.Text = UserData.Username;
            tbFranId.Text = UserData.FranId;
            tbPrimaryAccount.Text = UserData.PrimaryAccount;
            if (NeedContentLoading)
                ReloadContent();
            ShowDeleteHint();
        }

        private void lstMyLosses_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Tests the control's own visibility, so a reload asked for while it was hidden
            // happens when it appears.
            if (IsVisible && NeedContentLoading)
                ReloadContent();
        }

        private void lstMyLosses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Loss loss = lstMyLosses.SelectedItem as Loss;
            // A null selection, for example while a page is replaced, keeps the last selected
            // loss.
            if (loss == null)
                return;
            _currentloss = loss;
            LossId = loss.GlobalId;
            PADDataManager.CurrentLossId = loss.GlobalId;
            // The cached models belong to the previous loss. Dropping them makes their next use
            // build them for this one.
            _conModel = null;
            _actionModel = null;
            Alerts = new AlertModel(loss, PADDataManager.DataUtil);
            lossAlert.Loss = loss;
            lossAlert.DataContext = Alerts;
            // The alert model gets the dispatcher so its work can reach the UI thread.
            Alerts.DispatchPopulateException(Dispatcher);
            spWorkFlow.Visibility = Visibility.Visible;
            SetIsMoldPresentDisplay();
            // Tells the listeners which loss is selected, with the equipment module.
            OnSelectedLoss("LOSS", new SelectedLossEventArgs(loss, MitigationModule.EQUIPMENT));
        }

        private void btnShowloss_Click(object sender, RoutedEventArgs e)
        {
            ResetPage();
            // The page is reset first so the search results are shown from their first page. The
            // text is lowercased before the search.
            SearchLoss(txtSearchLoss.Text.ToLower());
        }

        private void btnShowloss1_Click(object sender, RoutedEventArgs e)
        {
            ResetPage();
            SearchLoss(txtSearchLoss1.Text.ToLower());
        }

        private void txtSearchLoss_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter in a search box does the same as its Search button.
            if (e.Key == Key.Enter)
                btnShowloss_Click(sender, e);
        }

        private void txtSearchLoss1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                btnShowloss1_Click(sender, e);
        }

        private void btnFilterClose_Click(object sender, RoutedEventArgs e)
        {
            pupFilterLoss.IsOpen = false;
            btnFilterLoss.IsChecked = false;
        }

        private void grdexpfailed_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            rbexpfailed.IsChecked = true;
            // The handler is called directly because setting IsChecked on a button that is already
            // checked raises no Checked event.
            rball_Checked(rbexpfailed, e);
        }

        private void grdserverupdates_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            rbserverupdates.IsChecked = true;
            rball_Checked(rbserverupdates, e);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Prev stops at the first page.
            StartLossNum = Math.Max(1, StartLossNum - LossPerPage);
            LoadContent(_pageSource ?? MyLosses);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next has no upper limit here. LoadContent pulls a start past the end back to the
            // last full page.
            StartLossNum += LossPerPage;
            LoadContent(_pageSource ?? MyLosses);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteLosses(GetCheckedLosses());
        }

        private void tbtnDelete_Click(object sender, RoutedEventArgs e)
        {
            pupDelete.IsOpen = true;
        }

        private void lvDelete_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int days;
            string choice = lvDelete.SelectedItem as string ?? string.Empty;
            spCustomDelete.Visibility = choice == "Custom" ? Visibility.Visible : Visibility.Collapsed;
            // Only the digits of the chosen text are parsed: "Exported, older than 60 days" gives
            // 60. "Custom" has no digits, so the matching list keeps its contents and the days box
            // is shown.
            if (int.TryParse(new string(choice.Where(char.IsDigit).ToArray()), out days))
                ShowMatchingLosses(days);
        }

        private void txtCustomDayDelete_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Strips every character that is not a digit. Writing the text back raises TextChanged
            // again, and that second pass finds nothing to change.
            string digits = new string(txtCustomDayDelete.Text.Where(char.IsDigit).ToArray());
            if (digits != txtCustomDayDelete.Text)
                txtCustomDayDelete.Text = digits;
        }

        private void txtCustomDayDelete_LostFocus(object sender, RoutedEventArgs e)
        {
            int days;
            // Text that does not parse, such as an empty box or a number too large for an int,
            // leaves the matching list as it was.
            if (int.TryParse(txtCustomDayDelete.Text, out days))
                ShowMatchingLosses(days);
        }

        private void btnCustomDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes exactly the losses the matching list shows, after DeleteLosses asks for a
            // yes.
            DeleteLosses(lstMatchingLosses.Items.Cast<Loss>());
            pupDelete.IsOpen = false;
        }

        private void btnDeleteClose_Click(object sender, RoutedEventArgs e)
        {
            pupDelete.IsOpen = false;
        }

        private void rctDivider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the left panel, showing the arrow that points the way the divider will move
            // it next.
            bool show = stpLeftDock.Visibility != Visibility.Visible;
            stpLeftDock.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            ArrowLeft.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            ArrowRight.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        private void tbtnChat_Click(object sender, RoutedEventArgs e)
        {
            // The subject names the selected loss, or ends after "loss" when none is selected.
            txtSubject.Text = "Help with loss " + (_currentloss == null ? string.Empty : _currentloss.LossName);
            pupHelp.IsOpen = true;
        }

        /// <summary>
        /// Hands the help request to the user's mail program.
        /// </summary>
        private void btnSendMail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Subject and body are percent-escaped for the mailto URI. The address fields are
                // inserted as typed.
                string mail = string.Format("mailto:{0}?cc={1}&bcc={2}&subject={3}&body={4}", txtTo.Text, txtCC.Text, txtBCC.Text,
                    Uri.EscapeDataString(txtSubject.Text), Uri.EscapeDataString(tbPreBody.Text + Environment.NewLine + txtBody.Text));
                // Process.Start hands the mailto URI to the system's default mail handler.
                Process.Start(mail);
                pupHelp.IsOpen = false;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnInvokeMessage("The mail program could not be opened.", MessageSensitivity.Error);
            }
        }

        private void btnHelpClose_Click(object sender, RoutedEventArgs e)
        {
            pupHelp.IsOpen = false;
        }

        private void tbtnFrgtPwd_Click(object sender, RoutedEventArgs e)
        {
            pupFrgtPwd.IsOpen = true;
        }

        private void tbFrgtPwd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            pupFrgtPwd.IsOpen = true;
        }

        /// <summary>
        /// Signs in again with the stored user and licence (the access code given by the office updates the profile).
        /// </summary>
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            pupFrgtPwd.IsOpen = false;
            // The popup is closed before signing in again.
            DoLogin();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pupFrgtPwd.IsOpen = false;
        }

        private void tbNewLoss_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Asks the home window that contains the explorer to open a new loss.
            Utils.TryFindParent<wndHome>(this).ShowNewLoss(ModeEnum.New);
        }

        private void tbSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Utils.TryFindParent<wndHome>(this).OpenSearchLossModule();
        }

        private void tbDownloadAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            btnDownloadAssignedLoss_Click(sender, e);
        }

        private void pupDownload_Opened(object sender, EventArgs e)
        {
            // Every opening starts from the choice that keeps the device's changes.
            chkKeepData.IsChecked = true;
        }

        private void pupSearch_Opened(object sender, EventArgs e)
        {
            chkKeep.IsChecked = true;
            // Searches the server by the main search text only. A failed search clears the list
            // instead of showing its message.
            ReturnMessage<System.Data.DataTable> found = PADDataManager.DataUtil.LossExplorer.SearchServerLosses(txtSearchLoss.Text, string.Empty, string.Empty, string.Empty);
            lstLossList.ItemsSource = found.Status ? found.ReturnValue.DefaultView : null;
        }

        /// <summary>
        /// Downloads the loss chosen in the server's list.
        /// </summary>
        private void btnGetloss_Click(object sender, RoutedEventArgs e)
        {
            System.Data.DataRowView row = lstLossList.SelectedItem as System.Data.DataRowView;
            if (row == null)
                return;
            // The static flag is set before the download so GetLoss sees it. Overwrite and
            // delete-then-download both set it; keep clears it.
            CommonDataUtils.OverwriteLocalChanges = chkOverwrite.IsChecked == true || chkDeleteDownload.IsChecked == true;
            ReturnMessage<string> result = PADDataManager.DataUtil.LossExplorer.GetLoss(UserData.FranId, row["LOSS_NM"].ToString(), UserData.PrimaryAccount);
            pupSearch.IsOpen = false;
            OnInvokeMessage(result.Status ? "The loss has been downloaded." : result.TextMessage, result.Status ? MessageSensitivity.UserInfo : MessageSensitivity.Alert);
            if (result.Status)
            {
                // The downloaded loss's id becomes LossId, so the reload selects it when it is on
                // the page shown.
                LossId = result.ReturnValue;
                NeedContentLoading = true;
                ReloadContent();
            }
        }

        private void btnGetlossCopy_Click(object sender, RoutedEventArgs e)
        {
            pupSearch.IsOpen = false;
            // The copy form starts with the current franchise and account as the source. The user
            // types the other account's values into the new-account boxes.
            txtOldFranIdLossCopy.Text = UserData.FranId;
            txtOldPriAcctLossCopy.Text = UserData.PrimaryAccount;
            pupLossCopy.IsOpen = true;
        }

        private void btnCancelSearch_Click(object sender, RoutedEventArgs e)
        {
            pupSearch.IsOpen = false;
        }

        /// <summary>
        /// Downloads the loss chosen in the server's list from another franchise and primary account.
        /// </summary>
        private void btnLossCopyDownload_Click(object sender, RoutedEventArgs e)
        {
            System.Data.DataRowView row = lstLossList.SelectedItem as System.Data.DataRowView;
            if (row == null)
                return;
            // Uses the franchise and account typed in the copy form, trimmed. The list is reloaded
            // whether or not the download worked.
            ReturnMessage<string> result = PADDataManager.DataUtil.LossExplorer.GetLoss(txtNewFranIdLossCopy.Text.Trim(), row["LOSS_NM"].ToString(), txtNewPriAcctLossCopy.Text.Trim());
            pupLossCopy.IsOpen = false;
            OnInvokeMessage(result.Status ? "The loss has been downloaded." : result.TextMessage, result.Status ? MessageSensitivity.UserInfo : MessageSensitivity.Alert);
            NeedContentLoading = true;
            ReloadContent();
        }

        private void btnLossCopyCancel_Click(object sender, RoutedEventArgs e)
        {
            pupLossCopy.IsOpen = false;
        }

        /// <summary>
        /// Stores the assignment type of the selected loss (a service call with or without drying).
        /// </summary>
        private void btnServiceCallAssignmentTypeSave_Click(object sender, RoutedEventArgs e)
        {
            if (_currentloss != null && lstAssignType.SelectedItem != null)
            {
                // The loss is read fresh from the store, changed and saved. The value is then
                // copied into the in-memory loss so the list shows it without being read again.
                Loss loss = PADDataManager.DataUtil.LossExplorer.GetLoss(_currentloss.GlobalId);
                loss.Row.ASSIGNMENTTYPE = lstAssignType.SelectedItem.ToString();
                loss.Save();
                _currentloss.Row.ASSIGNMENTTYPE = loss.Row.ASSIGNMENTTYPE;
            }
            pupServiceCallAssignmentType.IsOpen = false;
        }

        private void btnServiceCallAssignmentTypeClose_Click(object sender, RoutedEventArgs e)
        {
            pupServiceCallAssignmentType.IsOpen = false;
        }

        private void btnReport_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no loss is selected.
            if (_currentloss != null)
                ReportFromServer();
        }

        private void wbReport_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The progress bar is hidden and the report shown only once the page has loaded.
            cpb.Visibility = Visibility.Collapsed;
            pupReport.Visibility = Visibility.Visible;
        }

        private void chkMoldYes_Checked(object sender, RoutedEventArgs e)
        {
            // Runs when the user ticks the box, and also when SetMoldStatus sets it from the
            // stored value.
            SaveLossMoldValue(true);
        }

        private void chkMoldYes_Unchecked(object sender, RoutedEventArgs e)
        {
            SaveLossMoldValue(false);
        }

        private void btnContacts_Click(object sender, RoutedEventArgs e)
        {
            if (_currentloss == null)
                return;
            // The loss is stored as currently selected so the regional captions and the zip check
            // use its country.
            PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss = _currentloss;
            // A fresh model for the current loss, given to the list grid and to each form popup as
            // their DataContext.
            ConModel = new ContactModel(_currentloss, PADDataManager.DataUtil);
            grdContacts.DataContext = ConModel;
            ((FrameworkElement)pupContact.Child).DataContext = ConModel;
            ((FrameworkElement)pupAddress.Child).DataContext = ConModel;
            ((FrameworkElement)pupPhone.Child).DataContext = ConModel;
            SetRegionalCaptions();
            pupContacts.IsOpen = true;
        }
        #endregion

        #region Action items
        private void OpenActionItems(bool isGlobal)
        {
            // The scope must be set before Load so that the items of the right losses are read.
            ActionModel.IsGlobalAction = isGlobal;
            ActionModel.Load();
            // Both lists share one source, and only the one for the chosen scope is visible.
            // Adding items is hidden for all losses.
            lvActionItems.ItemsSource = lvAllActionItems.ItemsSource = ActionModel.ActionItemList;
            lvActionItems.Visibility = isGlobal ? Visibility.Collapsed : Visibility.Visible;
            lvAllActionItems.Visibility = isGlobal ? Visibility.Visible : Visibility.Collapsed;
            spDevice.Visibility = isGlobal ? Visibility.Collapsed : Visibility.Visible;
            pupActionItems.IsOpen = true;
        }

        private void btnActions_Click(object sender, RoutedEventArgs e)
        {
            if (_currentloss != null)
                OpenActionItems(false);
        }

        private void btnGlobalAI_Click(object sender, RoutedEventArgs e)
        {
            OpenActionItems(true);
        }

        private void lstOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // "All losses" is index 1. With no loss selected the global scope is used whatever the
            // choice.
            OpenActionItems(lstOptions.SelectedIndex == 1 || _currentloss == null);
        }

        private void btnDownloadAI_Click(object sender, RoutedEventArgs e)
        {
            // The global scope sends the ids of the filtered list as one comma-separated string;
            // otherwise only the selected loss's id is sent.
            string lossIds = string.Join(",", ActionModel.IsGlobalAction ? MyLosses.Select(l => l.GlobalId) : new[] { _currentloss.GlobalId });
            ReturnMessage<bool> result = PADDataManager.DataUtil.DownLoadDataUtil.DownloadActionItems(lossIds);
            if (!result.Status)
                OnInvokeMessage(result.TextMessage, MessageSensitivity.Alert);
            // The items are loaded again even when the download failed, so the list matches the
            // store.
            ActionModel.Load();
            HighlightGlobalActionItemPending();
        }

        /// <summary>
        /// Adds an action item of the user to the selected loss, public or private, with its due date and time.
        /// </summary>
        private void btnActionAdd_Click(object sender, RoutedEventArgs e)
        {
            // An empty or all-space name adds nothing.
            if (_currentloss == null || string.IsNullOrEmpty(txtActionName.Text.Trim()))
                return;
            // A new GUID gives the item its id. The item is marked active, created on the device,
            // and private only when the private button is checked.
            ActionItem item = new ActionItem(Guid.NewGuid().ToString(), PADDataManager.DataUtil.DBFactory);
            item.Row.PROJECT_ID = _currentloss.GlobalId;
            item.Row.ACT_NM = txtActionName.Text.Trim();
            item.Row.ACTIVE = true;
            item.Row.IS_DEVICE = true;
            item.Row.IS_PRIVATE = rbActionPrivate.IsChecked == true;
            item.Row.CREATED_BY = UserData.Username;
            item.Row.CREATION_DT = DateTime.Now;
            // DUE_DT is set only when a date is picked.
            if (duedate.SelectedDate.HasValue)
                item.Row.DUE_DT = duedate.SelectedDate.Value;
            item.Save();
            txtActionName.Text = string.Empty;
            // The text is cleared and the items are loaded again so the new item appears in the
            // list.
            ActionModel.Load();
        }

        private void btnActionIgnore_Click(object sender, RoutedEventArgs e)
        {
            // Stores status "I" for the checked items, updates the pending mark, then clears the
            // checks.
            ActionModel.SaveActionItemsStatus("I");
            HighlightGlobalActionItemPending();
            ActionModel.ClearCheckStatus();
        }

        private void btnActionDelete_Click(object sender, RoutedEventArgs e)
        {
            if (wndMessageBox.Instance.ShowConfirm("Do you want to delete the checked action items?") == true)
                ActionModel.DeleteCheckedItems();
        }

        private void btnActionItemClose_Click(object sender, RoutedEventArgs e)
        {
            pupActionItems.IsOpen = false;
        }

        private void pupActionItems_Closed(object sender, EventArgs e)
        {
            // The checks are cleared however the popup is closed.
            ActionModel.ClearCheckStatus();
        }

        /// <summary>
        /// The note of the action item chosen in the list (a comment of type ACTIONNOTE).
        /// </summary>
        private Comment CurrentActionNote
        {
            get
            {
                // The chosen item comes from whichever list matches the current scope.
                ActionItemData item = (ActionModel.IsGlobalAction ? lvAllActionItems.SelectedItem : lvActionItems.SelectedItem) as ActionItemData;
                // Each read builds a new Comment keyed by the action id and type ACTIONNOTE, so
                // each action item has at most one note and it is always read fresh.
                return item == null ? null : new Comment(item.ActionID, "ACTIONNOTE", PADDataManager.DataUtil.DBFactory);
            }
        }

        private void btnAINoteNew_Click(object sender, RoutedEventArgs e)
        {
            Comment note = CurrentActionNote;
            txtAINote.Text = note == null ? string.Empty : note.CommentText;
            // A note still new (NewRow) has nothing stored yet, so the list is left empty.
            lvActionItemNotes.ItemsSource = note == null || note.NewRow ? null : new[] { note.CommentText };
            // The notes popup opens only when an action item is chosen.
            pupActionItemNotes.IsOpen = note != null;
        }

        private void btnAINoteSave_Click(object sender, RoutedEventArgs e)
        {
            Comment note = CurrentActionNote;
            if (note == null)
                return;
            // The trimmed text replaces the note's text and gets the current time.
            note.CommentText = txtAINote.Text.Trim();
            note.Timestamp = DateTime.Now;
            note.Save();
            lvActionItemNotes.ItemsSource = new[] { note.CommentText };
        }

        private void lvActionItemNotes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking the note in the list puts its text back into the edit box.
            if (lvActionItemNotes.SelectedItem != null)
                txtAINote.Text = lvActionItemNotes.SelectedItem.ToString();
        }

        private void btnAINoteDelete_Click(object sender, RoutedEventArgs e)
        {
            Comment note = CurrentActionNote;
            // Only a note that already exists is removed. The box and the list are cleared in any
            // case.
            if (note != null && note.IsExists)
                note.Remove();
            txtAINote.Text = string.Empty;
            lvActionItemNotes.ItemsSource = null;
        }

        private void btnAINoteClose_Click(object sender, RoutedEventArgs e)
        {
            pupActionItemNotes.IsOpen = false;
        }
        #endregion
    }
}
