/*
 * Lets the user browse note categories for the current loss, list the notes in a category, and
 * add, edit, delete or export them. On load it fetches the categories, removes the one matching
 * the loss's claim source and puts a summed "ALL" row first. Picking a category runs ShowNotes,
 * which reloads the notes and swaps the visible panels. The Add, Edit and Delete buttons share
 * btnNotes_Click, and saveData sends the editor contents through PadNotesUtils. The addnotesStatus
 * flag marks a new note versus an existing one, and IsNoteChanged controls the Save button. Export
 * runs on a RunThread worker, and its callback returns to the UI thread through the Dispatcher.
 */
using System;
using System.Data;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PAD.DataAccessors;
using Utils = PAD.DataAccessors.Utils;
using DataTable = System.Data.DataTable;
using System.Collections.ObjectModel;
using DataRow = System.Data.DataRow;
using WPFWindow;
using ZenveTo.Common;
using BF = ZenveTo.BaseClasses;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using PredictADry.BizLogic;
using PAD.Mitigation;
using PADViewModel;
using DataView = System.Data.DataView;
using static System.LogExtensions;

namespace PAD.Wizards
{
    public partial class ucNotesWiz : UserControl, ILoss, IUpdateStatus, IUpdateAlert
    {
        /// <summary>
        /// Backing list for NotesData, created on first read.
        /// </summary>
        private ObservableCollection<DataRow> _notesdata;
        /// <summary>
        /// Set to 27 in ucNotes_Loaded and passed to GetLossInformation to fetch the note
        /// categories.
        /// </summary>
        public long PickListItemId { get; set; }
        /// <summary>
        /// Description of the last selected category, shown above the editor.
        /// </summary>
        private string notecategory;
        /// <summary>
        /// Code of the last selected category, used to load its notes; the value "ALL" disables the
        /// Add button.
        /// </summary>
        private string notecategorycode;
        protected string UserName
        {
            get { return UserData.FullName; }
        }
        /// <summary>
        /// The settings and pick lists of the program, as the screen reads them.
        /// </summary>
        private CommonDataUtils CommonDataUtils { get { return PADDataManager.DataUtil.CommonDataUtils; } }
        /// <summary>
        /// Backs IsNoteChanged; the property setter also turns the Save button on or off.
        /// </summary>
        private bool isnotechanged = false;
        /// <summary>
        /// True only while the editor holds a new note opened by tag "A". saveData then sends an
        /// empty note id, and Cancel clears the text instead of restoring it.
        /// </summary>
        private bool addnotesStatus = false;

        public ucNotesWiz()
        {
            InitializeComponent();
            // The shared style dictionary is merged only when one is returned.
            ResourceDictionary rs = Utils.GetStyleResource();
            if (rs != null) this.Resources.MergedDictionaries.Add(rs);
        }

        public ObservableCollection<DataRow> NotesData
        {
            get
            {
                // Recreated when empty or set to null, so the getter never returns null.
                _notesdata = _notesdata ?? new ObservableCollection<DataRow>();
                return _notesdata;
            }
            set { _notesdata = value; }
        }

        public DataRowView CurrentRow { get; set; }

        public string NoteCategory
        {
            get { return notecategory; }
            set { notecategory = value; }
        }

        public string NoteCategoryCode
        {
            get { return notecategorycode; }
            set { notecategorycode = value; }
        }

        public bool IsNoteChanged
        {
            get { return isnotechanged; }
            // Every assignment also sets btnSaveNotes.IsEnabled, so the Save button always mirrors
            // this flag.
            set { isnotechanged = value; btnSaveNotes.IsEnabled = value; }
        }

        /// <summary>
        /// Called in ucNotes_Loaded with the documentexplorer option and whether mitigation is
        /// installed.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }
        public PredictADry.BizLogic.Loss Loss { get; set; }

        /// <summary>
        /// Held privately behind explicit add/remove accessors, so only this control can raise it.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // Raised only when something has subscribed.
            if (_invokeMessage != null) _invokeMessage(message, sensitivity);
        }

        private void lstNoteCatogories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection becomes null when SetRadBtnstyle clears it, so nothing loads in that
            // case.
            System.Data.DataRowView selected = lstNoteCatogories.SelectedItem as System.Data.DataRowView;
            if (selected != null)
            {
                NoteCategory = selected["PLST_DS_TX"].ToString();
                NoteCategoryCode = selected["PLST_CD_TX"].ToString();
                ShowNotes();
            }

        }
        /// <summary>
        /// Visibility pick list (pick list 75). It is created the first time ShowNotes runs and
        /// reused afterwards. The edit branch of btnNotes_Click walks this view, so ShowNotes must
        /// run before it.
        /// </summary>
        private DataView DtPickVisibility { get; set; }

        private void ShowNotes()
        {
        
            // Notes are fetched again on every call, for the loss GlobalId and the current
            // category code.
            DataTable dtItems = PadNotesUtils.GetAllPadInformations(Loss.GlobalId, NoteCategoryCode);
            lstNotes.DataContext = dtItems;
            lstNoteCatogories.Visibility = Visibility.Collapsed;
            grdNoteItems.Visibility = Visibility.Visible;
            lstNotes.Visibility = Visibility.Visible;
            DtPickVisibility = DtPickVisibility ?? new DataView(CommonDataUtils.GetPickListItems(75));
            cmbNoteVisibility.DataContext = DtPickVisibility;
            // If the index actually changes, this raises cmbNoteVisibility_SelectionChanged, which
            // marks the note as changed.
            cmbNoteVisibility.SelectedIndex = 0;
            // Adding is blocked while the "ALL" row built in ucNotes_Loaded is selected.
            btnAddNotes.IsEnabled = !NoteCategoryCode.Equals("ALL");
        }

        private void lstNotes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edit and Delete are enabled only when a note is selected.
            bool isSelected = lstNotes.SelectedItems.Count > 0;
            btnEditNotes.IsEnabled = isSelected;
            btnDeleteNotes.IsEnabled = isSelected;
        }

        private void btnNotes_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Null when no note is selected. Only the edit and delete branches read it.
            CurrentRow = lstNotes.SelectedItem as System.Data.DataRowView;
            string notevisiblity;
            string tag = btn.Tag as string;
            // The button Tag picks the action: "A" adds, "E" edits, and "D" or "C" deletes.
            switch (tag)
            {
                case "A":
                    "Notes added called".LogThis();
                    tbNotes.SetText("");
                    tbInstruction.Text = Application.Current.Resources["rKeynoteaddmsg"] as string;
                    addnotesStatus = true;
                    chkSendToXact.IsChecked = false;
                    cmbNoteVisibility.SelectedIndex = 0;
                    break;
                case "E":
                    "Notes edit called".LogThis();
                    tbNotes.SetText(CurrentRow["DESC_TX"].ToString());
                    // GetData returns an empty string if the row has no VISIBILITY_CD column. In
                    // that case no combo entry matches below.
                    notevisiblity = GetData(CurrentRow.Row, "VISIBILITY_CD");
                    // A null or unparsable SENDTOXACT value leaves the check box unticked.
                    try { chkSendToXact.IsChecked = Convert.ToBoolean(CurrentRow.Row["SENDTOXACT"]); }
                    catch { chkSendToXact.IsChecked = false; }

                    tbInstruction.Text = Application.Current.Resources["rKeynoteeditmsg"] as string;
                    addnotesStatus = false;
                    DataRowView selectedItem = null;
                    // Finds the visibility entry whose ListCode matches the note. If none matches,
                    // selectedItem stays null and the combo shows nothing selected.
                    foreach (DataRowView dr in DtPickVisibility)
                        if (dr.Row["ListCode"].Equals(notevisiblity)) { selectedItem = dr; break; }
                    cmbNoteVisibility.SelectedItem = selectedItem;
                    break;
                case "D":
                case "C":
                    "Notes delete called".LogThis();
                    // ShowDialog returns a nullable bool, and a null answer counts as No.
                    bool result = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeynotedeletemsg"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question) ?? false;
                    if (result)
                    {
                        // Order after a confirmed delete: remove the note, notify the workflow,
                        // reload the list, then lower the category COUNTER by one.
                        PadNotesUtils.DeletePadInformation(CurrentRow["GUID_TX"].ToString());
                        OnUpdateWorkflowStatus();
                        ShowNotes();
                        ResetNotes(-1);
                    }
                    else
                        ShowNotes();
                    addnotesStatus = false;
                    IsStatusDirty = true;
                    // Delete returns here so the editor below is never opened for it.
                    return;
            }
            // Shared tail for add and edit: hide the list and show the editor.
            lstNotes.Visibility = Visibility.Collapsed;
            grdNoteItems.Visibility = Visibility.Collapsed;
            grdEditor.Visibility = Visibility.Visible;
            NoteCategorySelectedEdit.Text = NoteCategory;
            // Filling the editor above can raise change handlers that set the flag. Clearing it
            // here makes the editor open with Save disabled.
            IsNoteChanged = false;
            tbNotes.SetFocus();

        }

        /// <summary>
        /// Returns an empty string instead of throwing when the column is missing. A DBNull value
        /// also becomes an empty string.
        /// </summary>
        public string GetData(DataRow dr, string columnName)
        {
            try { return dr[columnName].ToString(); }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Adjusts the COUNTER of the selected category row in place. It is +1 after a new note and
        /// -1 after a delete. Example: COUNTER 4 with incr -1 becomes 3. A non-numeric counter is
        /// logged and treated as 0, so it becomes -1.
        /// </summary>
        private void ResetNotes(int incr)
        {
            System.Data.DataRowView selected = lstNoteCatogories.SelectedItem as System.Data.DataRowView;
            if (selected != null)
            {
                var count = 0;
                try { count = Convert.ToInt32(selected["COUNTER"]); } catch (Exception ex) { ex.LogThis(); }
                selected["COUNTER"] = count + incr;
            }
        }

        private void radFlow1_Checked(object sender, RoutedEventArgs e)
        {
            // Offers to save an open, changed edit before switching views.
            SaveDirtyData();
            SetRadBtnstyle(sender);
        }

        public void SetRadBtnstyle(object btn)
        {
            RadioButton sender = btn as RadioButton;

            // radFlow1 returns to the category list. Clearing the selection lets a click on the
            // same category raise SelectionChanged again.
            if (sender == radFlow1)
            {
                tbInstruction.Text = Application.Current.Resources["rKeynotetypesmsg"] as string;
                radFlow1.IsEnabled = false;
                radFlow2.IsEnabled = false;
                grdEditor.Visibility = Visibility.Collapsed;
                lstNoteCatogories.SelectedIndex = -1;
            }

            else if (sender == radFlow2)
            {
                // radFlow2 is the notes view for the current category. Both radios are enabled
                // again so the user can go back.
                tbInstruction.Text = Application.Current.Resources["rKeynoteviewmsg"] as string;
                NoteCategorySelected.Text = NoteCategory;
                radFlow1.IsEnabled = true;
                radFlow2.IsEnabled = true;
                grdEditor.Visibility = Visibility.Collapsed;
            }
        }

        private void radFlow2_Click(object sender, RoutedEventArgs e)
        {
            grdEditor.Visibility = Visibility.Collapsed;
            ShowNotes();
        }
        /// <summary>
        /// Depth-first search that checks each child before its subtree and returns the first
        /// descendant of the given type. Returns null if there is none.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem) return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);

                if (childOfChild != null) return childOfChild;
            }
            return null;
        }

        private bool saveData()
        {
            string notecategory = "";
            string notecode = "";
            // Default visibility code, kept if no combo entry is selected.
            string notevisibilitycode = "PB";
            // Category text and code are read from the TextBlock named "Notecategory" in the
            // generated list item template. If no container exists for the item, both stay empty.
            ListBoxItem myListBoxItem = (ListBoxItem)(lstNoteCatogories.ItemContainerGenerator.ContainerFromItem(lstNoteCatogories.SelectedItem));

            if (myListBoxItem != null)
            {
                ContentPresenter myContentPresenter = FindVisualChild<ContentPresenter>(myListBoxItem);
                TextBlock Paragraph = (TextBlock)myListBoxItem.ContentTemplate.
                    FindName("Notecategory", myContentPresenter);
                notecategory = Paragraph.Text.ToString();
                notecode = Paragraph.Tag.ToString();
            }

            ListBoxItem notesItem = (ListBoxItem)(lstNotes.ItemContainerGenerator.ContainerFromItem(lstNotes.SelectedItem));
            string noteid = string.Empty;
            // The note id is read only when editing. For a new note it stays empty, which also
            // decides below whether the category counter rises.
            if (notesItem != null && !addnotesStatus)
            {
                ContentPresenter notespresenter = FindVisualChild<ContentPresenter>(notesItem);
                TextBlock noteID = (TextBlock)notesItem.ContentTemplate.FindName("CtblNoteid", notespresenter);
                TextBlock notedesc = (TextBlock)notesItem.ContentTemplate.FindName("TbContent", notespresenter);
                noteid = noteID.Text;
            }

            DataRowView selectedvisibility = cmbNoteVisibility.SelectedItem as System.Data.DataRowView;
            // With no selected visibility the lookup throws. The error is logged and "PB" is kept.
            try { notevisibilitycode = selectedvisibility.Row["ListCode"].ToString(); } catch (Exception ex) { ex.LogThis(); }

            ReturnMessage<bool> result = PadNotesUtils.SavePadInformation(noteid, Loss.GlobalId, notecategory, tbNotes.GetText(), notecode, notevisibilitycode,chkSendToXact.IsChecked.Value);
            if (result.Status)
            {
                IsNoteChanged = false;
                // An empty id means a new note was stored, so the category count goes up by one.
                if (string.IsNullOrEmpty(noteid))
                    ResetNotes(1);
                OnUpdateWorkflowStatus();
                IsStatusDirty = true;
                OnInvokeMessage("Note saved successfully", MessageSensitivity.CallwithMessage);
            }
            else
                wndMessageBox.Instance.ShowError(this, result.TextMessage);
            return result.Status;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Save does nothing unless the note has changed.
            if (IsNoteChanged)
            {
                // A failed save keeps the editor and the current view.
                if (!saveData())
                    return;
                ShowNotes();
                grdEditor.Visibility = Visibility.Collapsed;
                addnotesStatus = false;
                IsNoteChanged = false;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
         // Cancel restores the selected note's text from the TbContent TextBlock in its template
         // when editing. When adding, or when no item container exists, it empties the editor.
         ListBoxItem notesItem = (ListBoxItem)(lstNotes.ItemContainerGenerator.ContainerFromItem(lstNotes.SelectedItem));
            if (notesItem != null)
            {
                ContentPresenter notespresenter = FindVisualChild<ContentPresenter>(notesItem);
                TextBlock noteID = (TextBlock)notesItem.ContentTemplate.FindName("CtblNoteid", notespresenter);
                TextBlock notedesc = (TextBlock)notesItem.ContentTemplate.FindName("TbContent", notespresenter);
                if (!addnotesStatus)
                {
                    tbNotes.SetText(notedesc.Text);
                }
                else tbNotes.SetText("");
            }
            else tbNotes.SetText("");

        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Switches the radio to the notes view, then hides the editor and reloads the list.
            radFlow2.IsChecked = true;
            grdEditor.Visibility = Visibility.Collapsed;
            ShowNotes();
        }

        private void SaveDirtyData()
        {
            // Asks only when there are unsaved changes and the editor is visible.
            if (IsNoteChanged && grdEditor.Visibility == Visibility.Visible)
            {
                bool result = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeynotesavelasteditmsg"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question) ?? false;
                if (result)
                    saveData();
                else IsNoteChanged = false;
            }
        }

        private void tbNotes_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The note counts as changed only while the text is not empty, so clearing all text
            // disables Save.
            IsNoteChanged = (tbNotes.GetText().Length > 0);
        }

        /// <summary>
        /// Rebuilds the context menu each time it opens. spellingcorrection is the next insert
        /// position. Example: two suggestions go at 0 and 1, "Ignore All" at 2, and Cut, Copy,
        /// Paste, Delete and Select All at 3 to 7. With no suggestions, a disabled "No Suggestions"
        /// item takes position 0 instead.
        /// </summary>
        private void tbNotes_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            TextBox tb = sender as TextBox;
            int spellingcorrection = 0;
            // Cleared first so items do not build up over repeated openings.
            tb.ContextMenu.Items.Clear();
            // Looks up the spelling error under the caret, not under the mouse.
            SpellingError spellingerr = tb.GetSpellingError(tb.CaretIndex);
            if (spellingerr != null && spellingerr.Suggestions.Count() >= 1)
            {
                foreach (var suggest in spellingerr.Suggestions)
                {
                    MenuItem menuspellingcorrection = new MenuItem();
                    menuspellingcorrection.Tag = true;
                    menuspellingcorrection.Header = suggest;
                    menuspellingcorrection.FontWeight = FontWeights.Bold;
                    // The command replaces the misspelled word with the suggestion given as the
                    // parameter.
                    menuspellingcorrection.Command = EditingCommands.CorrectSpellingError;
                    menuspellingcorrection.CommandParameter = suggest;
                    menuspellingcorrection.CommandTarget = tb;
                    tb.ContextMenu.Items.Insert(spellingcorrection, menuspellingcorrection);
                    spellingcorrection++;
                }
                MenuItem menuignoreall = new MenuItem();
                menuignoreall.Header = "Ignore All";
                menuignoreall.Command = EditingCommands.IgnoreSpellingError;
                menuignoreall.CommandTarget = tb;
                tb.ContextMenu.Items.Insert(spellingcorrection, menuignoreall);
                spellingcorrection++;
            }
            else
            {
                MenuItem menuspellingcorrection = new MenuItem();
                menuspellingcorrection.Header = "No Suggestions";
                menuspellingcorrection.IsEnabled = false;
                tb.ContextMenu.Items.Insert(spellingcorrection, menuspellingcorrection);
                spellingcorrection++;
            }
            //Second Menu
            MenuItem menucut = new MenuItem();
            // No Header is set, so the MenuItem shows the text of the routed UI command.
            menucut.Command = ApplicationCommands.Cut;
            tb.ContextMenu.Items.Insert(spellingcorrection, menucut);
            spellingcorrection++;
            //Third Menu
            MenuItem menucopy = new MenuItem();
            menucopy.Command = ApplicationCommands.Copy;
            tb.ContextMenu.Items.Insert(spellingcorrection, menucopy);
            spellingcorrection++;
            //Fourth Menu
            MenuItem menupaste = new MenuItem();
            menupaste.Command = ApplicationCommands.Paste;
            tb.ContextMenu.Items.Insert(spellingcorrection, menupaste);
            spellingcorrection++;
            //Fifth Menu
            MenuItem menudelete = new MenuItem();
            menudelete.Command = ApplicationCommands.Delete;
            tb.ContextMenu.Items.Insert(spellingcorrection, menudelete);
            spellingcorrection++;
            //Sixth Menu
            MenuItem menuselectall = new MenuItem();
            menuselectall.Command = ApplicationCommands.SelectAll;
            tb.ContextMenu.Items.Insert(spellingcorrection, menuselectall);
            spellingcorrection++;
        }

        private void ucNotes_Loaded(object sender, RoutedEventArgs e)
        {
            "ucNotesWiz loaded called".LogThis();
            // Only when a licence callback is set, the main grid is disabled unless mitigation is
            // installed.
            if(LicenceException !=null)
            {
                this.grdMain.IsEnabled = Utils.IsMitigationInstalled;
                LicenceException(LicenceOptions.documentexplorer, Utils.IsMitigationInstalled);
            }
            PickListItemId = 27;

            // Note categories for the loss, taken from pick list 27.
            DataTable dtItems = PadNotesUtils.GetLossInformation(PickListItemId, Loss.GlobalId);
            // Must run before the "ALL" total, so the removed category is not counted.
            RemoveOtherClaimSourceNoteTypes(dtItems);
            try
            {
                // Builds the "ALL" row by column position. Its code "ALL" matches what ShowNotes
                // tests for. Column 5 holds the sum of the other rows' column 5 values: for
                // example, 2 and 3 give 5. Any failure skips the row and leaves the table as
                // fetched.
                DataRow dr = dtItems.NewRow();
                dr[0] = "27";
                dr[1] = "ALL";
                dr[2] = "All Notes";
                dr[3] = "0";
                dr[4] = 1;
                int count = 0;
                foreach (DataRow drow in dtItems.Rows)
                { count = count + Convert.ToInt32(drow[5].ToString()); }
                dr[5] = count;
                // Inserted at index 0 so "All Notes" is listed first.
                dtItems.Rows.InsertAt(dr, 0);
            }
            catch { }
            lstNoteCatogories.DataContext = dtItems;
            lstNoteCatogories.Visibility = Visibility.Visible;
            // The time-zone label is set only when the loss has one.
            if (!string.IsNullOrEmpty(Loss.TimeZone))
            {
               tbTimeZone.Text = "Date timezone: "+Loss.TimeZone;
            }
        }

        private void RemoveOtherClaimSourceNoteTypes(DataTable dtItems)
        {
            try
            {
                string claimsourcemarker = string.Empty;
                // Only the two listed claim sources set a marker. For any other source the marker
                // stays empty, and only categories with an empty code are removed.
                switch (Loss.ClaimSource)
                {
                    case ClaimSource.Xactanalysis: claimsourcemarker = "XN"; break;
                    case ClaimSource.Symbility: claimsourcemarker = "SYMBILITY"; break;
                }

                // Walks backwards so rows removed at once by Delete do not shift the indexes still
                // to visit. AcceptChanges then removes the rows marked as deleted.
                for (int i = dtItems.Rows.Count - 1; i >= 0; i--)
                {
                    DataRow dr = dtItems.Rows[i];
                    if (dr["PLST_CD_TX"].ToString() == claimsourcemarker)
                        dr.Delete();
                }
                dtItems.AcceptChanges();
            }
            catch { }
        }

        #region Implements Iupdatestatus
        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// Runs the workflow callback only if one is set.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        #endregion

        #region ILossmethods
        public PAD.Loss.ucLossExplorer LossModule { get; set; }
        public Action<string> LoadContentMethod { get; set; }

        /// <summary>
        /// Runs on the worker thread, and both outcomes are reported through
        /// RunThread.OnInvokeCallBack. With no connection nothing is uploaded and only a message is
        /// returned.
        /// </summary>
        private void CallNotesExport(string globalId)
        {
            if (!Utils.IsConnectedToInternet)
            {
                RunThread.OnInvokeCallBack(new ReturnMessage<bool> { TextMessage = ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected") });
            }
            else
            {
                ReturnMessage<bool> result = DownLoadDataUtil.UploadNotes(Loss.GlobalId);
                RunThread.OnInvokeCallBack(result);
            }
        }

        private void btnExportNotes_Click(object sender, RoutedEventArgs e)
        {
            "Export Notes called".LogThis();    
            // Wait cursor and progress bar stay until the callback restores them.
            this.Cursor = Cursors.Wait;
            OnInvokeMessage(Application.Current.Resources["rKeylossexportwaitmsg"] as string, MessageSensitivity.CallwithMessage);
            cpb.Visibility = Visibility.Visible;
            // Subscribed before the thread starts so the result is not missed. The callback
            // removes this subscription.
            RunThread.CallBackSubmitted1Arg += new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
            RunThread.Start<string>(new ParameterizedThreadStart<string>(CallNotesExport), Loss.GlobalId);
        }

        /// <summary>
        /// Call back after export data into Xn claim processor
        /// </summary>
        /// <param name="Argument"></param>
        private void RunThread_CallBackSubmitted1Arg(ReturnMessage<bool> Argument)
        {
            // The callback can arrive on the export thread, so UI changes go through
            // Dispatcher.Invoke onto the control's thread.
            if (Argument.Status)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (System.Windows.Forms.MethodInvoker)delegate()
                    {
                        try
                        {
                            // After a successful export the current loss's VERSION_ID_NB is raised
                            // by one and saved. Any error here is ignored so the UI is still
                            // reset.
                            string version = CommonDataUtils.CurrentlySelectedLoss.VERSION_ID_NB.ToString();
                            if (!string.IsNullOrEmpty(version))
                            {
                                CommonDataUtils.CurrentlySelectedLoss.VERSION_ID_NB = CommonDataUtils.CurrentlySelectedLoss.VERSION_ID_NB + 1;
                                CommonDataUtils.CurrentlySelectedLoss.Save();
                            }
                        }
                        catch { }
                        cpb.Visibility = Visibility.Hidden;
                        this.Cursor = Cursors.Arrow;
                        OnInvokeMessage(Application.Current.Resources["rKeylossexportsuccessfulmsg"] as string, MessageSensitivity.CallwithMessage);
                    });
                
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (System.Windows.Forms.MethodInvoker)delegate()
                    {
                        cpb.Visibility = Visibility.Hidden;
                        this.Cursor = Cursors.Arrow;
                        wndMessageBox.Instance.ShowError(this, Argument.TextMessage);
                    });
            }
            // Removing a new delegate for the same method and target removes the earlier
            // subscription, since delegates compare by method and target.
            RunThread.CallBackSubmitted1Arg -= new RunThread.CallBackDelegate<ReturnMessage<bool>>(RunThread_CallBackSubmitted1Arg);
        }

        #endregion

        private void ucNotes_Unloaded(object sender, RoutedEventArgs e)
        {
            // Same prompt as SaveDirtyData. Here a No answer leaves the flag unchanged.
            if (IsNoteChanged && grdEditor.Visibility == Visibility.Visible)
            {
                bool result = wndMessageBox.Instance.ShowDialog(this, Application.Current.Resources["rKeynotesavelasteditmsg"] as string, WindowPopupBoxButton.YesNo, MessageBoxImage.Question) ?? false;
                if (result)
                    saveData();
            }
        }

        private void cmbNoteVisibility_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any visibility change marks the note as changed. The franchise id comes from the
            // loss, or from the user if reading the loss fails.
            IsNoteChanged = true; string franid = UserData.FranId;
            try { franid = Loss.FranId; }
            catch (Exception ex) { ex.LogThis(); }
            var hasAccess = UserManagement.DoesTokenExists("TORRERIO_XACTIMATE_EXPORT", UserData.Username, franid);
            var canExport = cmbNoteVisibility.SelectedIndex == 0 && hasAccess;
            // The send check box shows only for an Xactimate loss when the first visibility entry
            // is selected and the user holds the export token.
            chkSendToXact.Visibility = Loss.IsExactimateLoss && canExport ? Visibility.Visible : Visibility.Hidden;
        }

        private void chkSendToXact_Checked(object sender, RoutedEventArgs e)
        {
            // Ticking the send option counts as an edit, so Save is enabled.
            IsNoteChanged = true;
        }

        #region Iupdatestaus
        /// <summary>
        /// Set to true after a delete or a successful save.
        /// </summary>
        public bool IsStatusDirty { get; set; }
        #endregion

        #region IupdateAlert
        public UpdateType Type
        {
            // This control always reports the Notes update type.
            get { return UpdateType.Notes; }
        }
        #endregion IupdateAlert
    }
}
