/*
 * Declares a named field for each element of the loss explorer control, and
 * InitializeNamedElements builds every one of them with its parameterless constructor and
 * subscribes its event handlers. Each field stays null until that method assigns it, so the method
 * has to run before any code reads these fields. It should also run only once: a second call would
 * replace every field with a fresh element and add a second subscription to the control's own
 * Loaded and IsVisibleChanged events. Elements are created in groups, each following the Popup or
 * Canvas field it sits near. Many elements share one handler, so that handler can tell them apart
 * only by its sender argument. Nothing here sets layout, content, text or a parent for any
 * element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using WPFWindow;


namespace PAD.Loss
{
    // Interaction logic for LossExplorer.xaml

    public partial class ucLossExplorer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// These four Rectangle shapes and the two Images after them get no event handler in
        /// InitializeNamedElements, so they react to nothing by themselves; any change to them
        /// comes from code that sets their properties.
        /// </summary>
        internal Rectangle lossdirtystatus1;
        internal Rectangle lossdirtystatus2;
        internal Rectangle lossdirtystatus3;
        internal Rectangle lossimageexportstatus1;
        internal Image lossexportstatus1;
        internal Image lossupdatestatus1;
        internal Grid grdMain;
        internal DockPanel dpMain;
        internal StackPanel stpLeftDock;
        internal StackPanel spLeftPanel;
        internal TextBlock tbSearchLoss;
        internal TextBox txtSearchLoss;
        internal Button btnShowloss;
        /// <summary>
        /// The toggle button and the filter popup are created next to each other, but nothing in
        /// InitializeNamedElements links them: the toggle has no Click handler and the popup has no
        /// Opened or Closed handler.
        /// </summary>
        internal ToggleButton btnFilterLoss;
        internal Popup pupFilterLoss;
        internal StackPanel grdfilter;
        /// <summary>
        /// Ten filter radio buttons share the rball_Checked handler: the six here plus rbincimage,
        /// rbsame, rbdiff and rbnotexported. rbexpfailed and rbserverupdates are not among them;
        /// their clicks are handled through the grids that hold them.
        /// </summary>
        internal RadioButton rball;
        internal RadioButton rbthismm;
        internal RadioButton rbthiswk;
        internal RadioButton rbprevwk;
        internal RadioButton rbold;
        internal RadioButton rbassign;
        internal Grid grdexpfailed;
        internal Border brdexpfailed;
        internal RadioButton rbexpfailed;
        internal TextBlock tbexpfailed;
        internal Grid grdserverupdates;
        internal Border brdserverupdates;
        /// <summary>
        /// tbCount sits in the server-updates group but gets no handler; it only shows whatever
        /// text is assigned to it.
        /// </summary>
        internal TextBlock tbCount;
        internal RadioButton rbserverupdates;
        internal TextBlock tbserverupdates;
        internal RadioButton rbincimage;
        internal TextBlock tbIEF;
        internal RadioButton rbsame;
        internal TextBlock tbSAS;
        internal RadioButton rbdiff;
        internal TextBlock tbDC;
        internal RadioButton rbnotexported;
        internal TextBlock tbNYE;
        internal Button btnFilterClose;
        internal Grid grdLoss;
        internal TextBlock tbNoLocalLoss;
        /// <summary>
        /// lstMyLosses is the only list in the main area with a SelectionChanged handler; btnPrev
        /// and btnNext below page through it with separate Click handlers.
        /// </summary>
        internal ListBox lstMyLosses;
        internal Button btnPrev;
        internal TextBlock tbLossPage;
        internal Button btnNext;
        internal TextBlock tbLossCount;
        internal StackPanel spDelMain;
        /// <summary>
        /// These two controls repeat btnDeleteAll and tbtnDelete further down and share their
        /// handlers, so both copies do the same thing when clicked.
        /// </summary>
        internal Button btnDeleteAll1;
        internal ToggleButton tbtnDelete1;
        internal ToggleButton tbtnChat;
        internal ToggleButton tbtnFrgtPwd;
        internal TextBlock tbLossLimit;
        internal StackPanel spRightPanel;
        /// <summary>
        /// The two divider rectangles and both arrow polygons share one PreviewMouseDown handler,
        /// so clicking any of the four runs the same code.
        /// </summary>
        internal Rectangle rctDivider;
        internal Rectangle rctDividerSpool;
        internal Polygon ArrowRight;
        internal Polygon ArrowLeft;
        internal TextBlock tbUserInfo;
        internal TextBlock tbUserInfoWc;
        internal TextBlock tbPrimaryAccount;
        internal TextBlock tbFranId;
        internal TextBlock tbTime;
        internal Button btnGlobalAI;
        internal Image imgGlobalAI;
        internal Button btnAsset;
        internal Button btnTimecard;
        internal Button btnDeleteAll;
        internal ToggleButton tbtnDelete;
        internal Button btnDownloadSelected;
        internal Button btnDownloadAll;
        internal Button btnDownloadAssignedLoss;
        internal StackPanel spWorkFlow;
        /// <summary>
        /// The delete popup holds the period list, the matching-loss list and the custom-days input
        /// with its own delete button.
        /// </summary>
        internal Popup pupDelete;
        internal StackPanel grdDelete;
        internal ListBox lvDelete;
        internal ListBox lstMatchingLosses;
        internal StackPanel spCustomDelete;
        internal TextBox txtCustomDayDelete;
        internal Button btnCustomDelete;
        internal Button btnDeleteClose;
        internal Popup pupContacts;
        internal StackPanel grdContacts;
        internal Image imgContact;
        internal ToggleButton tbtnContactAdd;
        internal ToggleButton tbtnContactEdit;
        internal ToggleButton tbtnContactDel;
        internal ListBox lvContacts;
        internal Popup pupContact;
        /// <summary>
        /// Each of the three type combo boxes in the contact, address and phone forms reacts to
        /// DropDownClosed rather than SelectionChanged.
        /// </summary>
        internal ComboBox cmbContactType;
        internal TextBlock tbContactType;
        internal TextBox txtContactName;
        /// <summary>
        /// The name has both a TextBox and a ComboBox; neither gets a handler, so which one is used
        /// depends on the code that reads them.
        /// </summary>
        internal ComboBox cmbContactName;
        internal TextBox txtContactEmail;
        internal Button btnContactSave;
        internal Button btnContactCancel;
        internal Image imgContactAddress;
        internal ToggleButton tbtnAddressAdd;
        internal ToggleButton tbtnAddressEdit;
        internal ToggleButton tbtnContactAddressDel;
        internal TextBlock tbheadingState;
        internal TextBlock tbheadingZip;
        internal ListBox lvContactAddress;
        internal Popup pupAddress;
        internal ComboBox cmbAddrType;
        internal TextBlock tbAddrType;
        internal TextBox txtAddr;
        internal TextBox txtAddrCity;
        internal TextBlock tbAddrState;
        internal ComboBox cmbAddrState;
        internal TextBlock tbAddrdZip;
        internal TextBox txtAddrZip;
        internal Button btnAddressSave;
        internal Button btnAddressCancel;
        internal Image imgContactPhone;
        internal ToggleButton tbtnPhoneAdd;
        internal ToggleButton tbtnPhoneEdit;
        internal ToggleButton tbtnContactPhoneDel;
        internal ListBox lvContactPhones;
        internal Popup pupPhone;
        internal ComboBox cmbPhoneType;
        internal TextBlock tbPhoneType;
        internal TextBox txtPhoneExt;
        internal TextBox txtPhone;
        internal Button btnPhoneSave;
        internal Button btnPhoneCancel;
        internal Button btnpupContactClose;
        internal Popup pupHelp;
        internal TextBox txtTo;
        internal TextBox txtCC;
        internal TextBox txtBCC;
        /// <summary>
        /// The subject and the text before the body are TextBlocks, so the user cannot edit them;
        /// only the To, CC, BCC and body boxes accept input.
        /// </summary>
        internal TextBlock txtSubject;
        internal TextBlock tbPreBody;
        internal TextBox txtBody;
        internal Button btnSendMail;
        internal Button btnHelpClose;
        /// <summary>
        /// The action-item popup holds the options list, the filter and download controls, the item
        /// list, the notes popup, the add form with its due date and time, and the status buttons.
        /// </summary>
        internal Popup pupActionItems;
        internal StackPanel spOption;
        internal ListBox lstOptions;
        internal StackPanel spAll;
        internal ComboBox cmbFilterType;
        internal Button btnDownloadAI;
        internal CheckBox chkExcludeIgnored;
        internal ListBox lvActionItems;
        internal Popup pupActionItemNotes;
        internal TextBox txtAINote;
        internal Button btnAINoteNew;
        internal Button btnAINoteSave;
        internal ListBox lvActionItemNotes;
        internal Button btnAINoteDelete;
        internal Button btnAINoteClose;
        internal StackPanel spDevice;
        internal RadioButton rbActionPublic;
        internal RadioButton rbActionPrivate;
        /// <summary>
        /// This DatePicker comes from the Microsoft.Windows.Controls namespace, which is a
        /// different type from the DatePicker in System.Windows.Controls.
        /// </summary>
        internal Microsoft.Windows.Controls.DatePicker duedate;
        internal WPFWindow.ucTimePicker duetime;
        internal TextBox txtActionName;
        internal Button btnActionAdd;
        internal ListBox lvAllActionItems;
        internal StackPanel spStatus;
        internal Button btnActionAck;
        internal Button btnActionDone;
        internal Button btnActionIgnore;
        internal Button btnActionDelete;
        internal Button btnActionItemClose;
        internal Popup pupMold;
        internal CheckBox chkMoldYes;
        internal ListBox lstMoldInstructions;
        internal TextBox txtMoldNote;
        internal Button btnMolNote;
        internal Button btnMoldCancel;
        /// <summary>
        /// Despite the chk prefix, the three download choices are RadioButtons with no handlers, so
        /// the choice made is seen only by reading their IsChecked values.
        /// </summary>
        internal Popup pupDownload;
        internal Grid bg_Grid1;
        internal RadioButton chkKeepData;
        internal RadioButton chkOverwriteData;
        internal RadioButton chkDeleteDownloadData;
        internal Button btnDownloadOk;
        internal Button btnDownloadCancel;
        internal Popup pupMap;
        internal TextBox txtObj;
        internal ToggleButton btnDropdown;
        /// <summary>
        /// wbGmap and wbReport are the WPF WebBrowser control, not a WebView2 control.
        /// </summary>
        internal WebBrowser wbGmap;
        internal Popup pupSearch;
        internal TextBlock tbSearchLossHeading;
        /// <summary>
        /// These are the same kind of keep, overwrite and delete choice as in the download popup,
        /// but they are separate RadioButtons with no handlers.
        /// </summary>
        internal RadioButton chkKeep;
        internal RadioButton chkOverwrite;
        internal RadioButton chkDeleteDownload;
        internal ListBox lstLossList;
        internal Button btnGetloss;
        internal Button btnGetlossCopy;
        internal Button btnCancelSearch;
        internal Popup pupFrgtPwd;
        internal StackPanel grdFrgtPwd;
        internal TextBox txtAccessCode;
        internal Button btnConnect;
        internal Button btnCancel;
        internal Popup pupLossCopy;
        internal StackPanel grdLossCopy;
        internal TextBox txtOldPriAcctLossCopy;
        internal TextBox txtNewPriAcctLossCopy;
        internal TextBox txtOldFranIdLossCopy;
        internal TextBox txtNewFranIdLossCopy;
        internal Button btnLossCopyDownload;
        internal Button btnLossCopyCancel;
        internal Popup pupServiceCallAssignmentType;
        internal ListBox lstAssignType;
        internal Button btnServiceCallAssignmentTypeSave;
        internal Button btnServiceCallAssignmentTypeClose;
        /// <summary>
        /// pupReport is a Canvas, not a Popup, so it has no IsOpen, Opened or Closed; it shows or
        /// hides only through properties such as Visibility.
        /// </summary>
        internal Canvas pupReport;
        internal Button btnReport;
        internal WebBrowser wbReport;
        /// <summary>
        /// The no-loss canvas repeats the search box and search button, and adds four clickable
        /// TextBlocks used as links.
        /// </summary>
        internal Canvas cnvNoLossMsg;
        internal TextBlock tbSearchLoss1;
        internal TextBox txtSearchLoss1;
        internal Button btnShowloss1;
        internal TextBlock tbNewLoss;
        internal TextBlock tbSearch;
        internal TextBlock tbDownloadAll;
        internal TextBlock tbFrgtPwd1;
        /// <summary>
        /// The progress indicator is created last and gets no handler.
        /// </summary>
        internal CircularProgressBar cpb;

        /// <summary>
        /// Creates each element and wires its events in one pass. The order matters only for the
        /// control's own events, which are subscribed before any element exists. Neither can fire
        /// while this method runs, so their handlers still find every field assigned.
        /// </summary>
        private void InitializeNamedElements()
        {
            // This subscribes to the visibility change of the whole control, not of lstMyLosses,
            // despite the handler's name. IsVisible also turns false when an ancestor is hidden or
            // the control leaves the visual tree, so the handler runs in those cases too.
            IsVisibleChanged += lstMyLosses_IsVisibleChanged;
            // Loaded can fire again each time the control is taken out of the visual tree and put
            // back in, so its handler can run more than once.
            Loaded += UserControl_Loaded;

            // The status shapes and images are created without handlers.
            lossdirtystatus1 = new Rectangle();
            lossdirtystatus2 = new Rectangle();
            lossdirtystatus3 = new Rectangle();
            lossimageexportstatus1 = new Rectangle();
            lossexportstatus1 = new Image();
            lossupdatestatus1 = new Image();
            grdMain = new Grid();
            dpMain = new DockPanel();
            stpLeftDock = new StackPanel();
            spLeftPanel = new StackPanel();
            tbSearchLoss = new TextBlock();

            txtSearchLoss = new TextBox();
            // Focus handlers and KeyUp are shared with txtSearchLoss1, but each box has its own
            // PreviewKeyDown. PreviewKeyDown runs before the TextBox handles the key, so it sees
            // keys such as Enter before the text changes; KeyUp runs after the key is released and
            // the text has been updated.
            txtSearchLoss.GotFocus += txtSearchLoss_GotFocus;
            txtSearchLoss.LostFocus += txtSearchLoss_LostFocus;
            txtSearchLoss.KeyUp += TextBox_KeyUp;
            txtSearchLoss.PreviewKeyDown += txtSearchLoss_PreviewKeyDown;

            btnShowloss = new Button();
            // Button Click fires when the mouse button is released over the button, or from the
            // keyboard when the button has focus.
            btnShowloss.Click += btnShowloss_Click;

            // The filter toggle and its popup get no handlers here.
            btnFilterLoss = new ToggleButton();
            pupFilterLoss = new Popup();
            grdfilter = new StackPanel();

            rball = new RadioButton();
            // Checked fires only when a button becomes checked, not when it is unchecked, so the
            // shared handler sees only the newly chosen option.
            rball.Checked += rball_Checked;
            rbthismm = new RadioButton();
            rbthismm.Checked += rball_Checked;
            rbthiswk = new RadioButton();
            rbthiswk.Checked += rball_Checked;
            rbprevwk = new RadioButton();
            rbprevwk.Checked += rball_Checked;
            rbold = new RadioButton();
            rbold.Checked += rball_Checked;
            rbassign = new RadioButton();
            rbassign.Checked += rball_Checked;

            grdexpfailed = new Grid();
            // The handler is on the grid's tunnelling PreviewMouseDown, so it runs before the
            // radio button inside the grid sees the press. rbexpfailed itself gets no Checked
            // handler.
            grdexpfailed.PreviewMouseDown += grdexpfailed_PreviewMouseDown;
            brdexpfailed = new Border();
            rbexpfailed = new RadioButton();
            tbexpfailed = new TextBlock();

            grdserverupdates = new Grid();
            // Handled the same way as the export-failed group: a press anywhere in this grid
            // reaches grdserverupdates_PreviewMouseDown first, and rbserverupdates has no handler
            // of its own.
            grdserverupdates.PreviewMouseDown += grdserverupdates_PreviewMouseDown;
            brdserverupdates = new Border();
            tbCount = new TextBlock();
            rbserverupdates = new RadioButton();
            tbserverupdates = new TextBlock();

            rbincimage = new RadioButton();
            // These four options join the same shared rball_Checked handler as the date and
            // assignment filters above.
            rbincimage.Checked += rball_Checked;
            tbIEF = new TextBlock();
            rbsame = new RadioButton();
            rbsame.Checked += rball_Checked;
            tbSAS = new TextBlock();
            rbdiff = new RadioButton();
            rbdiff.Checked += rball_Checked;
            tbDC = new TextBlock();
            rbnotexported = new RadioButton();
            rbnotexported.Checked += rball_Checked;
            tbNYE = new TextBlock();

            btnFilterClose = new Button();
            // The close button is the only control in the filter group with a Click handler.
            btnFilterClose.Click += btnFilterClose_Click;

            grdLoss = new Grid();
            tbNoLocalLoss = new TextBlock();
            lstMyLosses = new ListBox();
            // SelectionChanged fires for both added and removed items, including when the
            // selection is cleared.
            lstMyLosses.SelectionChanged += lstMyLosses_SelectionChanged;

            btnPrev = new Button();
            // Previous and next paging each have their own handler; tbLossPage and tbLossCount get
            // none and only show text.
            btnPrev.Click += btnPrev_Click;
            tbLossPage = new TextBlock();
            btnNext = new Button();
            btnNext.Click += btnNext_Click;
            tbLossCount = new TextBlock();

            spDelMain = new StackPanel();
            btnDeleteAll1 = new Button();
            // btnDeleteAll1 and btnDeleteAll both call btnDelete_Click, and both delete toggles
            // call tbtnDelete_Click.
            btnDeleteAll1.Click += btnDelete_Click;
            tbtnDelete1 = new ToggleButton();
            tbtnDelete1.Click += tbtnDelete_Click;
            tbtnChat = new ToggleButton();
            // The chat toggle and the access-code toggle each have their own Click handler;
            // tbFrgtPwd1 later uses a different handler, tbFrgtPwd_MouseDown.
            tbtnChat.Click += tbtnChat_Click;
            tbtnFrgtPwd = new ToggleButton();
            tbtnFrgtPwd.Click += tbtnFrgtPwd_Click;
            tbLossLimit = new TextBlock();

            spRightPanel = new StackPanel();
            rctDivider = new Rectangle();
            // A shape receives mouse input only where it has a non-null Fill or Stroke.
            // InitializeNamedElements sets neither, so these handlers fire only once a fill or
            // stroke is assigned.
            rctDivider.PreviewMouseDown += rctDivider_PreviewMouseDown;
            rctDividerSpool = new Rectangle();
            rctDividerSpool.PreviewMouseDown += rctDivider_PreviewMouseDown;
            ArrowRight = new Polygon();
            ArrowRight.PreviewMouseDown += rctDivider_PreviewMouseDown;
            ArrowLeft = new Polygon();
            ArrowLeft.PreviewMouseDown += rctDivider_PreviewMouseDown;

            tbUserInfo = new TextBlock();
            tbUserInfoWc = new TextBlock();
            tbPrimaryAccount = new TextBlock();
            tbFranId = new TextBlock();
            tbTime = new TextBlock();

            btnGlobalAI = new Button();
            // The global action-item, asset and timecard buttons each call their own handler;
            // imgGlobalAI gets none.
            btnGlobalAI.Click += btnGlobalAI_Click;
            imgGlobalAI = new Image();
            btnAsset = new Button();
            btnAsset.Click += btnAsset_Click;
            btnTimecard = new Button();
            btnTimecard.Click += btnTimecard_Click;
            btnDeleteAll = new Button();
            btnDeleteAll.Click += btnDelete_Click;
            // These repeat the pair created for the left panel and share the same two handlers.
            tbtnDelete = new ToggleButton();
            tbtnDelete.Click += tbtnDelete_Click;
            btnDownloadSelected = new Button();
            // Selected, all and assigned downloads are three separate handlers.
            btnDownloadSelected.Click += btnDownloadSelected_Click;
            btnDownloadAll = new Button();
            btnDownloadAll.Click += btnDownloadAll_Click;
            btnDownloadAssignedLoss = new Button();
            btnDownloadAssignedLoss.Click += btnDownloadAssignedLoss_Click;
            spWorkFlow = new StackPanel();

            pupDelete = new Popup();
            grdDelete = new StackPanel();
            lvDelete = new ListBox();
            // Only the period list has a selection handler; lstMatchingLosses has none, so
            // selecting in it runs nothing.
            lvDelete.SelectionChanged += lvDelete_SelectionChanged;
            lstMatchingLosses = new ListBox();
            spCustomDelete = new StackPanel();
            txtCustomDayDelete = new TextBox();
            // TextChanged fires on every edit of the custom-day box, while LostFocus fires once
            // when focus leaves it.
            txtCustomDayDelete.LostFocus += txtCustomDayDelete_LostFocus;
            txtCustomDayDelete.TextChanged += txtCustomDayDelete_TextChanged;
            btnCustomDelete = new Button();
            // Custom delete and closing the delete popup are separate handlers.
            btnCustomDelete.Click += btnCustomDelete_Click;
            btnDeleteClose = new Button();
            btnDeleteClose.Click += btnDeleteClose_Click;

            pupContacts = new Popup();
            grdContacts = new StackPanel();
            imgContact = new Image();
            tbtnContactAdd = new ToggleButton();
            // Add, edit and delete for contacts are toggle buttons with Click handlers. lvContacts
            // gets no SelectionChanged handler, unlike the address and phone lists below.
            tbtnContactAdd.Click += tbtnContactAdd_Click;
            tbtnContactEdit = new ToggleButton();
            tbtnContactEdit.Click += tbtnContactEdit_Click;
            tbtnContactDel = new ToggleButton();
            tbtnContactDel.Click += tbtnContactDel_Click;
            lvContacts = new ListBox();

            pupContact = new Popup();
            cmbContactType = new ComboBox();
            // DropDownClosed fires each time the list closes, whether or not the choice changed. A
            // selection changed with the arrow keys while the list stays closed does not raise it.
            cmbContactType.DropDownClosed += cmbContactType_DropDownClosed;
            tbContactType = new TextBlock();
            txtContactName = new TextBox();
            cmbContactName = new ComboBox();
            txtContactEmail = new TextBox();
            btnContactSave = new Button();
            // Save and cancel for the contact form each have a handler.
            btnContactSave.Click += btnContactSave_Click;
            btnContactCancel = new Button();
            btnContactCancel.Click += btnContactCancel_Click;

            imgContactAddress = new Image();
            tbtnAddressAdd = new ToggleButton();
            // Address add, edit and delete follow the same toggle pattern as contacts.
            tbtnAddressAdd.Click += tbtnAddressAdd_Click;
            tbtnAddressEdit = new ToggleButton();
            tbtnAddressEdit.Click += tbtnAddressEdit_Click;
            tbtnContactAddressDel = new ToggleButton();
            tbtnContactAddressDel.Click += tbtnContactAddressDel_Click;
            tbheadingState = new TextBlock();
            tbheadingZip = new TextBlock();
            lvContactAddress = new ListBox();
            // Selecting an address runs lvContactAddress_SelectionChanged.
            lvContactAddress.SelectionChanged += lvContactAddress_SelectionChanged;

            pupAddress = new Popup();
            cmbAddrType = new ComboBox();
            // Same DropDownClosed pattern as the contact type; the state combo box gets no handler
            // at all.
            cmbAddrType.DropDownClosed += cmbAddrType_DropDownClosed;
            tbAddrType = new TextBlock();
            txtAddr = new TextBox();
            txtAddrCity = new TextBox();
            tbAddrState = new TextBlock();
            cmbAddrState = new ComboBox();
            tbAddrdZip = new TextBlock();
            txtAddrZip = new TextBox();
            btnAddressSave = new Button();
            // Address save and cancel each have a handler.
            btnAddressSave.Click += btnAddressSave_Click;
            btnAddressCancel = new Button();
            btnAddressCancel.Click += btnAddressCancel_Click;

            imgContactPhone = new Image();
            tbtnPhoneAdd = new ToggleButton();
            // Phone add, edit and delete follow the same toggle pattern.
            tbtnPhoneAdd.Click += tbtnPhoneAdd_Click;
            tbtnPhoneEdit = new ToggleButton();
            tbtnPhoneEdit.Click += tbtnPhoneEdit_Click;
            tbtnContactPhoneDel = new ToggleButton();
            tbtnContactPhoneDel.Click += tbtnContactPhoneDel_Click;
            lvContactPhones = new ListBox();
            // Selecting a phone runs lvContactPhones_SelectionChanged.
            lvContactPhones.SelectionChanged += lvContactPhones_SelectionChanged;

            pupPhone = new Popup();
            cmbPhoneType = new ComboBox();
            // Same DropDownClosed pattern for the phone type.
            cmbPhoneType.DropDownClosed += cmbPhoneType_DropDownClosed;
            tbPhoneType = new TextBlock();
            txtPhoneExt = new TextBox();
            txtPhone = new TextBox();
            btnPhoneSave = new Button();
            btnPhoneSave.Click += btnPhoneSave_Click;
            btnPhoneCancel = new Button();
            btnPhoneCancel.Click += btnPhoneCancel_Click;
            btnpupContactClose = new Button();
            // The phone form's buttons are followed by the single close button for the whole
            // contacts popup.
            btnpupContactClose.Click += btnpupContactClose_Click;

            pupHelp = new Popup();
            txtTo = new TextBox();
            txtCC = new TextBox();
            txtBCC = new TextBox();
            txtSubject = new TextBlock();
            tbPreBody = new TextBlock();
            txtBody = new TextBox();
            btnSendMail = new Button();
            // Sending mail and closing the help popup are the only handlers in the mail group.
            btnSendMail.Click += btnSendMail_Click;
            btnHelpClose = new Button();
            btnHelpClose.Click += btnHelpClose_Click;

            pupActionItems = new Popup();
            // Closed fires every time the popup closes, including when it closes because focus or
            // a click moved outside it.
            pupActionItems.Closed += pupActionItems_Closed;
            spOption = new StackPanel();
            lstOptions = new ListBox();
            // Choosing an option runs lstOptions_SelectionChanged.
            lstOptions.SelectionChanged += lstOptions_SelectionChanged;
            spAll = new StackPanel();
            cmbFilterType = new ComboBox();
            btnDownloadAI = new Button();
            // cmbFilterType and chkExcludeIgnored have no handlers, so changing either triggers
            // nothing until some code reads their values.
            btnDownloadAI.Click += btnDownloadAI_Click;
            chkExcludeIgnored = new CheckBox();
            lvActionItems = new ListBox();

            pupActionItemNotes = new Popup();
            txtAINote = new TextBox();
            btnAINoteNew = new Button();
            btnAINoteNew.Click += btnAINoteNew_Click;
            btnAINoteSave = new Button();
            btnAINoteSave.Click += btnAINoteSave_Click;
            lvActionItemNotes = new ListBox();
            // Selecting a note runs its own handler; new, save, delete and close each have
            // separate Click handlers.
            lvActionItemNotes.SelectionChanged += lvActionItemNotes_SelectionChanged;
            btnAINoteDelete = new Button();
            btnAINoteDelete.Click += btnAINoteDelete_Click;
            btnAINoteClose = new Button();
            btnAINoteClose.Click += btnAINoteClose_Click;

            spDevice = new StackPanel();
            // The public and private choice, due date, due time and name box get no handlers, so
            // only the add button acts on them.
            rbActionPublic = new RadioButton();
            rbActionPrivate = new RadioButton();
            duedate = new Microsoft.Windows.Controls.DatePicker();
            duetime = new WPFWindow.ucTimePicker();
            txtActionName = new TextBox();
            btnActionAdd = new Button();
            btnActionAdd.Click += btnActionAdd_Click;
            lvAllActionItems = new ListBox();
            spStatus = new StackPanel();
            btnActionAck = new Button();
            // Acknowledge, done, ignore and delete are four separate status handlers, followed by
            // the close button for the action-item popup.
            btnActionAck.Click += btnActionAck_Click;
            btnActionDone = new Button();
            btnActionDone.Click += btnActionDone_Click;
            btnActionIgnore = new Button();
            btnActionIgnore.Click += btnActionIgnore_Click;
            btnActionDelete = new Button();
            btnActionDelete.Click += btnActionDelete_Click;
            btnActionItemClose = new Button();
            btnActionItemClose.Click += btnActionItemClose_Click;

            pupMold = new Popup();
            chkMoldYes = new CheckBox();
            // Separate Checked and Unchecked handlers run for the mold box; no handler covers the
            // indeterminate state.
            chkMoldYes.Checked += chkMoldYes_Checked;
            chkMoldYes.Unchecked += chkMoldYes_Unchecked;
            lstMoldInstructions = new ListBox();
            txtMoldNote = new TextBox();
            btnMolNote = new Button();
            // Saving the mold note and cancelling each have a handler; the instruction list and
            // note box get none.
            btnMolNote.Click += btnMolNote_Click;
            btnMoldCancel = new Button();
            btnMoldCancel.Click += btnMoldCancel_Click;

            pupDownload = new Popup();
            // Opened fires each time the download popup's IsOpen becomes true, so its handler runs
            // on every opening.
            pupDownload.Opened += pupDownload_Opened;
            bg_Grid1 = new Grid();
            chkKeepData = new RadioButton();
            chkOverwriteData = new RadioButton();
            chkDeleteDownloadData = new RadioButton();
            btnDownloadOk = new Button();
            btnDownloadOk.Click += btnDownloadOk_Click;
            btnDownloadCancel = new Button();
            btnDownloadCancel.Click += btnDownloadCancel_Click;

            pupMap = new Popup();
            txtObj = new TextBox();
            // The three map options are local variables, not fields. Once InitializeNamedElements
            // returns, they can be reached only through the sender passed to the shared
            // RadioButton_Checked handler.
            RadioButton mapOption1 = new RadioButton();
            mapOption1.Checked += RadioButton_Checked;
            RadioButton mapOption2 = new RadioButton();
            mapOption2.Checked += RadioButton_Checked;
            RadioButton mapOption3 = new RadioButton();
            mapOption3.Checked += RadioButton_Checked;
            btnDropdown = new ToggleButton();
            // The map browser and the dropdown toggle get no handlers here.
            wbGmap = new WebBrowser();

            pupSearch = new Popup();
            // Like the download popup, the search popup runs its handler on every opening.
            pupSearch.Opened += pupSearch_Opened;
            tbSearchLossHeading = new TextBlock();
            chkKeep = new RadioButton();
            chkOverwrite = new RadioButton();
            chkDeleteDownload = new RadioButton();
            lstLossList = new ListBox();
            btnGetloss = new Button();
            // The normal get, the loss-copy get and cancel are separate handlers.
            btnGetloss.Click += btnGetloss_Click;
            btnGetlossCopy = new Button();
            btnGetlossCopy.Click += btnGetlossCopy_Click;
            btnCancelSearch = new Button();
            btnCancelSearch.Click += btnCancelSearch_Click;

            pupFrgtPwd = new Popup();
            grdFrgtPwd = new StackPanel();
            txtAccessCode = new TextBox();
            btnConnect = new Button();
            // Connect and cancel for the access-code popup each have a handler; txtAccessCode gets
            // none.
            btnConnect.Click += btnConnect_Click;
            btnCancel = new Button();
            btnCancel.Click += btnCancel_Click;

            pupLossCopy = new Popup();
            grdLossCopy = new StackPanel();
            txtOldPriAcctLossCopy = new TextBox();
            txtNewPriAcctLossCopy = new TextBox();
            txtOldFranIdLossCopy = new TextBox();
            txtNewFranIdLossCopy = new TextBox();
            btnLossCopyDownload = new Button();
            // Only the loss-copy buttons have handlers; the four account and id boxes are read
            // when needed.
            btnLossCopyDownload.Click += btnLossCopyDownload_Click;
            btnLossCopyCancel = new Button();
            btnLossCopyCancel.Click += btnLossCopyCancel_Click;

            pupServiceCallAssignmentType = new Popup();
            lstAssignType = new ListBox();
            btnServiceCallAssignmentTypeSave = new Button();
            // Save and close for the assignment-type popup each have a handler; lstAssignType gets
            // none.
            btnServiceCallAssignmentTypeSave.Click += btnServiceCallAssignmentTypeSave_Click;
            btnServiceCallAssignmentTypeClose = new Button();
            btnServiceCallAssignmentTypeClose.Click += btnServiceCallAssignmentTypeClose_Click;

            pupReport = new Canvas();
            btnReport = new Button();
            btnReport.Click += btnReport_Click;
            wbReport = new WebBrowser();
            // LoadCompleted fires after each navigation of the report browser finishes loading its
            // document.
            wbReport.LoadCompleted += wbReport_LoadCompleted;

            cnvNoLossMsg = new Canvas();
            tbSearchLoss1 = new TextBlock();
            txtSearchLoss1 = new TextBox();
            // The second search box shares focus and KeyUp handlers with the first but has its own
            // PreviewKeyDown handler and its own show button.
            txtSearchLoss1.GotFocus += txtSearchLoss_GotFocus;
            txtSearchLoss1.LostFocus += txtSearchLoss_LostFocus;
            txtSearchLoss1.KeyUp += TextBox_KeyUp;
            txtSearchLoss1.PreviewKeyDown += txtSearchLoss1_PreviewKeyDown;
            btnShowloss1 = new Button();
            btnShowloss1.Click += btnShowloss1_Click;
            tbNewLoss = new TextBlock();
            // TextBlocks have no Click event, so these links use MouseDown. It bubbles and fires
            // for any mouse button, including the right one.
            tbNewLoss.MouseDown += tbNewLoss_MouseDown;
            tbSearch = new TextBlock();
            tbSearch.MouseDown += tbSearch_MouseDown;
            tbDownloadAll = new TextBlock();
            tbDownloadAll.MouseDown += tbDownloadAll_MouseDown;
            tbFrgtPwd1 = new TextBlock();
            tbFrgtPwd1.MouseDown += tbFrgtPwd_MouseDown;

            // The progress indicator is the last element created; nothing after it depends on it.
            cpb = new CircularProgressBar();
        }
    }
}
