/*
 * Shows a checklist of reference-data categories and downloads each checked category from the
 * server on a worker started through RunThread. Two handlers keep each row's checkbox and the list
 * selection in step, so either gesture marks an item for download. Button_Click checks the
 * connection and the selection, then passes the checked items to CallServer. CallServer calls
 * DownloadAll once per item and reports progress and the final result as strings through RunThread
 * callbacks. RunThread_CallBackSubmitted4Arg moves to the UI thread and updates the progress ring,
 * the home window's status line and the shared IsDownloadOn flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ZenveTo.Common;
using ZenveTo.Common.Utils;
using Microsoft.Win32;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;

namespace PAD.Options
{
    /// <summary>
    /// Event data naming which SettingsType changed; the constructor leaves CurrentDictionary null,
    /// so the raiser must assign it if a handler needs it.
    /// </summary>
    public class NotifySettingsEventArgs : EventArgs
    {
        public SettingsType Type { get; set; }
        public ResourceDictionary CurrentDictionary { get; set; }

        public NotifySettingsEventArgs(SettingsType type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// Interaction logic for ucdownloads.xaml
    /// </summary>
    public partial class ucDownloads : UserControl
    {
        /// <summary>
        /// Backing delegate for InvokeMessage; the public accessors add and remove handlers here so
        /// OnInvokeMessage can raise it directly.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add
            {
                _invokeMessage += value;
            }
            remove
            {
                _invokeMessage -= value;
            }
        }

        /// <summary>
        /// Passes user-facing text to the subscriber, typically the hosting window; with no
        /// subscriber the message is dropped silently.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Shortcut to the shared static data manager; every download call in this control goes
        /// through it, so all instances share its state.
        /// </summary>
        protected PredictADry.BizLogic.DataManager DataUtil
        {
            get
            {
                return PADDataManager.DataUtil;
            }
        }

        /// <summary>
        /// Created on first load and refilled on each later load; every item's PropertyChanged is
        /// wired to item_PropertyChanged.
        /// </summary>
        ObservableCollection<DownloadItem> downloadItems = null;
        /// <summary>
        /// These display names double as keys: DownloadAll picks a server call by comparing an
        /// item's name with these fields, so the names given in PopulateList must equal them
        /// exactly. Most are read from the application resources when the control is constructed,
        /// so they follow the active language.
        /// </summary>
        string UPDATE_PROFILE = "Update Profile";
        string WORK_AUTHRIZATION = Application.Current.Resources["rKeyworkauthorization"] as string;
        string WORKSHEET = "Worksheet";
        string WALL_MATERIALS = "Wall Materials";
        string PRICE_LIST = Application.Current.Resources["rKeyPricelist"] as string;
        string EQUIPMENTS = Application.Current.Resources["rKeyequips"] as string;
        string NOTE_MACRO = Application.Current.Resources["rKeynotemacro"] as string;
        string LOSS_ADJUSTMENTS = Application.Current.Resources["rKeylossadjustments"] as string;
        string FRANCHISE = Application.Current.Resources["rKeyfranchise"] as string;
        string ASSIGNEDLOSS = Application.Current.Resources["rKeyassignedloss"] as string;
        string SYNCHSERVER = "Patches";
        string INSURANCECOMP = Application.Current.Resources["rKeyinsurancecompanies"] as string;
        string MACRO = Application.Current.Resources["rKeymacroitems"] as string;
        string DOWNLOADFORMS = Application.Current.Resources["rKeysmartForms"] as string;
        string DOWNLOADASSIGNTYPE = Application.Current.Resources["rKeyClaimAssignType"] as string;
        string DOWNLOADROLODEX = Application.Current.Resources["rKeyRolodex"] as string;
        string DOWNLOADUTILITIES = Application.Current.Resources["rKeyUtilities"] as string;
        string DOWNLOADASSETLIST = Application.Current.Resources["rKeyAssetList"] as string;
        string DOWNLOADRULESTATUSES = Application.Current.Resources["rKeyRuleStatuses"] as string;
        string DOWNLOADCUSTOMPRICE = "Custom Price";
        string THIRDPARTYEQPDOWNLOAD = "Third Party Equipment";
        /// <summary>
        /// Hosting home window, found on load; its tbTimeZone text block serves as the download
        /// status line.
        /// </summary>
        wndHome home = null;
        /// <summary>
        /// Merges the shared style dictionary when one is available; when it is null the control
        /// keeps only its own resources.
        /// </summary>
        public ucDownloads()
        {
            InitializeComponent();
            ResourceDictionary resources = Utils.GetStyleResource();
            if (resources != null)
                this.Resources.MergedDictionaries.Add(resources);
        }
        protected PredictADry.BizLogic.DownLoadDataUtil DownloadUtil
        {
            get
            {
                return DataUtil.DownLoadDataUtil;
            }
        }
        /// <summary>
        /// Resets the panel after a successful run by clearing every item's check, the Select All
        /// box and the list selection, so the next download starts with nothing chosen.
        /// </summary>
        private void UncheckDownloadedItems()
        {
            foreach (DownloadItem di in downloadItems)
                di.IsChecked = false;
            chkSelectAll.IsChecked = false;
            lst_DownloadItems.SelectedItems.Clear();
        }
        /// <summary>
        /// Builds the fixed list of twenty categories in display order and binds it to the list
        /// box. Clearing the existing collection instead of creating a new one keeps the same
        /// instance bound when the control loads again.
        /// </summary>
        private void PopulateList()
        {
            downloadItems = downloadItems ?? new ObservableCollection<DownloadItem>();
            downloadItems.Clear();
            downloadItems.Add(GetDownloadItem(UPDATE_PROFILE, new BitmapImage(new Uri("pack://application:,,,/Images/user1.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyworkauthorization"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-workauthorization.png"))));
            downloadItems.Add(GetDownloadItem(WALL_MATERIALS, new BitmapImage(new Uri("pack://application:,,,/Images/downloadwallmaterial.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyPricelist"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-losspricing.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyequips"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-dryingchamber.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeymacroitems"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/macroitems.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeynotemacro"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-notes.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeylossadjustments"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/cg_imex_export.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyfranchise"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/user1.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyassignedloss"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-assignedloss.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyinsurancecompanies"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-insurancecomp.png"))));
            downloadItems.Add(GetDownloadItem(WORKSHEET, new BitmapImage(new Uri("pack://application:,,,/Images/tools.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeysmartForms"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon-sform.png"))));
            downloadItems.Add(GetDownloadItem(SYNCHSERVER, new BitmapImage(new Uri("pack://application:,,,/Images/downloadpatches.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyClaimAssignType"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/picklist.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyRolodex"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/rolodex.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyUtilities"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/icon_mac_sel.png"))));
            downloadItems.Add(GetDownloadItem(Application.Current.Resources["rKeyRuleStatuses"] as string, new BitmapImage(new Uri("pack://application:,,,/Images/rulesStatus.png"))));
            downloadItems.Add(GetDownloadItem(DOWNLOADCUSTOMPRICE, new BitmapImage(new Uri("pack://application:,,,/Images/custom.png"))));
            downloadItems.Add(GetDownloadItem(THIRDPARTYEQPDOWNLOAD, new BitmapImage(new Uri("pack://application:,,,/Images/reading.png"))));
            lst_DownloadItems.DataContext = downloadItems;
        }

        /// <summary>
        /// Wraps a name and icon in a DownloadItem and subscribes item_PropertyChanged, so ticking
        /// its checkbox also selects its row.
        /// </summary>
        private DownloadItem GetDownloadItem(string itemName, BitmapImage image)
        {
            DownloadItem downloadItem = new DownloadItem
            {
                ItemName = itemName,
                DownloadImage = image
            };
            downloadItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
            return downloadItem;
        }

        /// <summary>
        /// Mirrors a checkbox change onto the list box selection. Only IsChecked matters here, so
        /// renaming an item changes nothing. Together with lst_DownloadItems_SelectionChanged this
        /// keeps checks and selection equal in both directions.
        /// </summary>
        private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsChecked"))
            {
                DownloadItem downloadItem = sender as DownloadItem;
                if (downloadItem.IsChecked)
                    lst_DownloadItems.SelectedItems.Add(downloadItem);
                else
                    lst_DownloadItems.SelectedItems.Remove(downloadItem);
            }
        }

        /// <summary>
        /// Populates the list before looking up the home window; if the control is not inside a
        /// wndHome, home stays null.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            PopulateList();
            home = Utils.TryFindParent<wndHome>(this);
        }

        /// <summary>
        /// Validates before starting. With no internet connection, or with no checked item, it
        /// shows a high-sensitivity message and returns without starting the worker.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!Utils.IsConnectedToInternet)
            {
                OnInvokeMessage(PADResources.GetItem("rKeynotConnected"), MessageSensitivity.High);
                return;
            }
            // The checked items are copied here, so the worker downloads those checked when
            // Download is pressed, whatever the list does meanwhile.
            IEnumerable<DownloadItem> selectedDownloadItems = downloadItems.Where(item => item.IsChecked).ToList();
            if (selectedDownloadItems.Count() <= 0)
            {
                OnInvokeMessage(Application.Current.Resources["rKeydownloadselectone"] as string, MessageSensitivity.High);
                return;
            }
            // Only a Select All run disables the button here; a partial selection leaves it
            // enabled during the download.
            if (chkSelectAll.IsChecked.GetValueOrDefault())
            {
                btnDownload.IsEnabled = false;
            }
            OnInvokeMessage(Application.Current.Resources["rKeydownloadwait"] as string, MessageSensitivity.Medium);
            // Bolds the home status line while a download runs; both result branches of the
            // callback set it back to thin.
            home.tbTimeZone.FontWeight = System.Windows.FontWeights.SemiBold;
            // CallServer receives the selected items; its progress and result strings arrive in
            // RunThread_CallBackSubmitted4Arg.
            RunThread.CallBackSubmitted4Arg -= RunThread_CallBackSubmitted4Arg;
            RunThread.CallBackSubmitted4Arg += new RunThread.CallBackDelegate<string>(RunThread_CallBackSubmitted4Arg);
            RunThread.Start<IEnumerable<DownloadItem>>(CallServer, selectedDownloadItems);
        }

        /// <summary>
        /// Handles every string CallServer reports. The exact success resource text means every
        /// item succeeded, and text shaped like "Downloading X..." is progress. Anything else,
        /// including a server failure message, takes the error branch. Each branch goes through
        /// Dispatcher.Invoke because the string arrives off the UI thread and the code touches
        /// controls.
        /// </summary>
        void RunThread_CallBackSubmitted4Arg(string arg)
        {
            if (arg == Application.Current.Resources["rKeydownloadsuccess"] as string)
            {
                // Success hides the ring, clears all checks and asks the home window to refresh
                // its profile-dependent views. It then clears IsDownloadOn so other code sees that
                // no download is running.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        OnInvokeMessage(Application.Current.Resources["rKeydownloadsuccessall"] as string, MessageSensitivity.Medium);
                        UncheckDownloadedItems();
                        if (home != null)
                        {
                            home.leCurrent_ProfileUpdated(home, EventArgs.Empty);
                            home.tbTimeZone.Text = "Download is complete.";
                            home.tbTimeZone.FontWeight = System.Windows.FontWeights.Thin;
                        }
                        PADDataManager.DataUtil.DownLoadDataUtil.IsDownloadOn = false;
                    }
                ));
            }
            else if (arg.StartsWith("Downloading ") && arg.EndsWith("..."))
            {
                // Progress only rewrites the status line; IsDownloadOn stays set and the ring
                // stays visible.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        home.tbTimeZone.Text = arg;
                    }
                ));
            }
            else
            {
                // The error branch hides the ring, restores the cursor, shows a low-sensitivity
                // error, disables the button and clears IsDownloadOn. Unlike the success branch it
                // leaves the checks as they were. The button is enabled again only after a check
                // or selection change.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
                    () =>
                    {
                        cpb.Visibility = Visibility.Collapsed;
                        this.Cursor = Cursors.Arrow;
                        OnInvokeMessage(Application.Current.Resources["rKeydownloaderror"] as string, MessageSensitivity.Low);
                        home.tbTimeZone.Text = arg;
                        btnDownload.IsEnabled = false;
                        PADDataManager.DataUtil.DownLoadDataUtil.IsDownloadOn = false;
                        home.tbTimeZone.FontWeight = System.Windows.FontWeights.Thin;
                    }
                ));
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked on Select All. It copies the box's state to every
        /// item, which updates the list selection through item_PropertyChanged, then enables
        /// Download only if something is checked.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkBox = sender as CheckBox;
            foreach (DownloadItem item in downloadItems)
                item.IsChecked = chkBox.IsChecked.Value;
            btnDownload.IsEnabled = downloadItems.Any(item => item.IsChecked);
        }

        /// <summary>
        /// Calls the callback with the name when one is given; a null callback is skipped.
        /// </summary>
        private void InvokeCallback(Action<string> callback, string name)
        {
            if (callback != null)
                callback(name);
        }

        /// <summary>
        /// Runs on the worker. It sets IsDownloadOn first, then for each item reports a
        /// "Downloading &lt;name&gt;..." progress string and downloads that item. The final callback
        /// carries the last failing item's result, or the success text when none failed: if A fails
        /// and then B succeeds, the panel reports A's failure. With an empty sequence the final
        /// string is empty, which the callback treats as an error.
        /// </summary>
        void CallServer(IEnumerable<DownloadItem> itemnames)
        {
            string downloadResult = "";
            PADDataManager.DataUtil.DownLoadDataUtil.IsDownloadOn = true;
            foreach (DownloadItem item in itemnames)
            {
                RunThread.OnInvokeCallBack("Downloading " + item.ItemName + "...");
                string itemResult = DownloadAll(item);
                if (downloadResult == "" || itemResult != Application.Current.Resources["rKeydownloadsuccess"] as string)
                    downloadResult = itemResult;
            }
            RunThread.OnInvokeCallBack(downloadResult);
        }

        /// <summary>
        /// Maps one item to its server calls by comparing its name with the key fields. It returns
        /// the success resource text, the ReturnMessage's TextMessage (else its ExceptionMessage) on failure, or the
        /// unsuccessful resource text when reading the result throws.
        /// </summary>
        protected string DownloadAll(DownloadItem type)
        {
            LogExtensions.LogThis("**" + type.ItemName + "-> ");
            //-> Download process is started.
            string status = Application.Current.Resources["rKeydownloadunsuccessfull"] as string;
            ReturnMessage<bool> downloadResult = null;
            // Profile update is a separate if, so for this item the else-if chain below matches
            // nothing and the result of DoLogin is kept.
            if (type.ItemName.Equals(UPDATE_PROFILE))
                downloadResult = DoLogin();
            if (type.ItemName.Equals(WORK_AUTHRIZATION))
                downloadResult = DownloadUtil.DownloadWorkAuthDetail();
            else if (type.ItemName.Equals(WALL_MATERIALS))
            {
                // Both tables are fetched; the first failure decides the reported status.
                downloadResult = DownloadUtil.DownloadDryMoistureContent();
                ReturnMessage<bool> meterResult = DownloadUtil.DownloadMoistureMeter();
                if (downloadResult.Status)
                    downloadResult = meterResult;
            }
            else if (type.ItemName.Equals(PRICE_LIST))
                downloadResult = DownloadUtil.DownloadPriceList("");
            else if (type.ItemName.Equals(EQUIPMENTS))
            {
                // Runs up to three calls, and the first failure decides the status; the
                // detail list is fetched only when Utils.IsAssetInstalled is true.
                downloadResult = DownloadUtil.DownloadAllEquipments();
                ReturnMessage<bool> meterResult = DownloadUtil.DownloadMoistureMeter();
                if (downloadResult.Status)
                    downloadResult = meterResult;
                if (Utils.IsAssetInstalled)
                {
                    ReturnMessage<bool> detailResult = DownloadUtil.DownloadEquipmentDetailsList();
                    if (downloadResult.Status)
                        downloadResult = detailResult;
                }
            }
            else if (type.ItemName.Equals(THIRDPARTYEQPDOWNLOAD))
            {
                downloadResult = DownloadUtil.DownloadThirdPartyEquipments();
            }
            else if (type.ItemName.Equals(NOTE_MACRO))
            {
                downloadResult = DownloadUtil.DownloadNoteMacro();
            }
            else if (type.ItemName.Equals(MACRO))
                downloadResult = DownloadUtil.DownloadRuleDetail("SYSTEMCODE");
            else if (type.ItemName.Equals(LOSS_ADJUSTMENTS))
                downloadResult = DownloadUtil.DownloadAdjustmentList();
            else if (type.ItemName.Equals(FRANCHISE))
                downloadResult = DownloadUtil.DownloadFranchiseInfo();
            else if (type.ItemName.Equals(INSURANCECOMP))
                downloadResult = DownloadUtil.DownloadInsuranceCompany();
            else if (type.ItemName.Equals(WORKSHEET))
                downloadResult = DownloadUtil.DownloadWorksheets(UserData.FranId, UserData.PrimaryAccount);
            else if (type.ItemName.Equals(ASSIGNEDLOSS))
            {
                // DownloadAssignedLoss returns a string-typed ReturnMessage, so its Status and
                // ExceptionMessage are copied into a new bool-typed one. TextMessage is not
                // copied.
                downloadResult = downloadResult ?? new ReturnMessage<bool>();
                ReturnMessage<string> assignedloss = DownloadUtil.DownloadAssignedLoss();
                downloadResult.Status = assignedloss.Status;
                downloadResult.ExceptionMessage = assignedloss.ExceptionMessage;
            }
            else if (type.ItemName.Equals(SYNCHSERVER))
            {
                // After patches are synched the user logs in again; the result of that login is
                // not part of the reported status.
                downloadResult = DownloadUtil.SynchItems();
                DoLogin();
            }
            else if (type.ItemName.Equals(DOWNLOADFORMS))
                downloadResult = DownloadUtil.DownloadDynamicForms();
            else if (type.ItemName.Equals(DOWNLOADASSIGNTYPE))
                downloadResult = DownloadUtil.DownloadMasterLists();

            else if (type.ItemName.Equals(DOWNLOADROLODEX))
            {
                // The timecard bridge reports errors as text. A null or empty string means
                // success; any other text becomes both ExceptionMessage and TextMessage, with
                // Status false.
                downloadResult = downloadResult ?? new ReturnMessage<bool>();
                string msg = DataUtil.TimecardBridge.DownloadRolodex();
                if (!string.IsNullOrEmpty(msg))
                {
                    downloadResult.ExceptionMessage = downloadResult.TextMessage = msg;
                    downloadResult.Status = false;
                }
                else
                    downloadResult.Status = true;
            }
            else if (type.ItemName.Equals(DOWNLOADUTILITIES))
            {
                // Uses the same text-to-status rule as the rolodex branch.
                downloadResult = downloadResult ?? new ReturnMessage<bool>();
                string msg = DataUtil.TimecardBridge.DownloadWorkorderTypes();
                if (!string.IsNullOrEmpty(msg))
                {
                    downloadResult.ExceptionMessage = downloadResult.TextMessage = msg;
                    downloadResult.Status = false;
                }
                else
                    downloadResult.Status = true;
            }
            else if (type.ItemName.Equals(DOWNLOADASSETLIST))
                downloadResult = DownloadUtil.DownloadAssetTypes();
            else if (type.ItemName.Equals(DOWNLOADRULESTATUSES))
                downloadResult = DownloadUtil.DownloadStatusRules(UserData.FranId);
            else if (type.ItemName.Equals(DOWNLOADCUSTOMPRICE))
                downloadResult = DownloadUtil.DownloadCustomPriceList(UserData.FranId);
            //-> After download, check whether the process was successful.
            try
            {
                // If no branch matched, downloadResult is still null and reading Status throws.
                // The exception is logged and the unsuccessful text set at the start is returned.
                if (downloadResult.Status)
                    status = Application.Current.Resources["rKeydownloadsuccess"] as string;
                else
                    status = downloadResult.TextMessage ?? downloadResult.ExceptionMessage;
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            return status;

        }
        //-> Used to login again after patches are downloaded.
        private ReturnMessage<bool> DoLogin()
        {
            ReturnMessage<bool> returnMessage = new ReturnMessage<bool>();

            try
            {
                PADDataManager.DataUtil.UserManagement.IsUserValidated = false;
                string strBuildVersion = CommonDataUtils.GetLicence(PADDataManager.DataUtil.DBFactory);
                string strDecodedPassword = UserData.UserChabikathi .DecodeFrom64();
                if (PADDataManager.DataUtil.UserManagement.AuthenticateUserInfo(UserData.Username, strDecodedPassword, strBuildVersion, true))
                {
                    PADDataManager.DataUtil.UserManagement.IsUserValidated = true;
                    PADDataManager.DataUtil.CommonDataUtils.SaveLicence(UserData.LicenceNumber);
                    Utils.CurrentLicence = null;
                    returnMessage.Status = true;
                }

                else
                {
                    // Casts to ServiceHandler to read its last message. A handler of another type
                    // would throw here, and the catch below would then record the cast exception's
                    // text instead.
                    returnMessage.ExceptionMessage = PADDataManager.DataUtil.ServiceHandler.Message;
                    returnMessage.Status = false;
                }
            }
            catch (Exception e)
            {
                returnMessage.ExceptionMessage = e.Message;
                returnMessage.Status = false;
            }
            return returnMessage;
        }

        /// <summary>
        /// Works in the reverse direction of item_PropertyChanged: rows the user selects or
        /// deselects set the matching checks. Download stays enabled only while at least one item
        /// is checked.
        /// </summary>
        private void lst_DownloadItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (DownloadItem item in e.AddedItems)
                item.IsChecked = true;
            foreach (DownloadItem item in e.RemovedItems)
                item.IsChecked = false;
            btnDownload.IsEnabled = downloadItems.Any(item => item.IsChecked);
        }
    }
    /// <summary>
    /// Bindable row model for the list, with IsChecked bound two-way to the row's checkbox. Both
    /// setters raise changing and changed notifications on every assignment, even when the value is
    /// the same.
    /// </summary>
    public class DownloadItem : PropertyChangeBase
    {
        private bool _isChecked = false;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                OnPropertyChanging("IsChecked");
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        private string _itemname;
        public string ItemName
        {
            get
            {
                return _itemname;
            }
            set
            {
                OnPropertyChanging("ItemName");
                _itemname = value;
                OnPropertyChanged("ItemName");
            }
        }
        /// <summary>
        /// Plain property with no change notification, so the icon must be set before the item is
        /// bound, as GetDownloadItem does.
        /// </summary>
        public BitmapImage DownloadImage { get; set; }
    }
}
