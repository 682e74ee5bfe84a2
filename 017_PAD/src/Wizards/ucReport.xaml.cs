/*
 * Shows a report for the current loss in the embedded browser wbReport. On load it first checks
 * the loss's version number: zero shows the tbNoExport notice instead of the report. Otherwise it
 * either builds a device-login URL on the service host, when the current module is the report
 * module, or asks the service for a loss-specific module URL and opens that. The progress
 * indicator cpb is shown before each navigation and hidden by wbReport_LoadCompleted. The host
 * supplies Loss before loading and receives messages and workflow updates through the event and
 * delegate properties.
 */
namespace PAD.Wizards
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    using ZenveTo.Common.Utils;
    using ZenveTo.ServiceUtils;

    using PAD.DataAccessors;
    using PAD.Mitigation;
    using PredictADry.BizLogic;

    using PredictADry.BizLogic.Services;
    using PredictADry.GlobalShare;

    /// <summary>
    /// Interaction logic for ucReport.xaml
    /// </summary>
    public partial class ucReport : UserControl, ILoss, IUpdateStatus
    {
        private string _serverurl;

        public ucReport()
        {
            InitializeComponent();
            // The shared style dictionary is merged only when one is returned, so a null result
            // leaves the XAML's own resources unchanged.
            ResourceDictionary styleResource = Utils.GetStyleResource();
            if (styleResource != null)
            {
                this.Resources.MergedDictionaries.Add(styleResource);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from this lookup is swallowed, and loading goes on to the report
                // branches below as if the loss had a version.
                Loss objLoss = new Loss(this.Loss.GlobalId, PADDataManager.DataUtil.DBFactory);
                // A version of zero is treated as nothing exported: the notice replaces the report
                // border and no navigation happens.
                if (objLoss.VERSION_ID_NB == 0)
                {
                    tbNoExport.Visibility = Visibility.Visible;
                    brdReport.Visibility = Visibility.Collapsed;
                    return;
                }
            }
            catch
            {

            }
          
            
              if (PADDataManager.DataUtil.CommonDataUtils.IsCurrModuleReport)
              {
                  ReportFromServer();
              }
            else
            {
                ReturnMessage<bool> rm = new ReturnMessage<bool>();
                try
                {
                    // The call's bool result becomes rm.Status, and the service handler's Message
                    // is reused as the URL to open.
                    if (PADDataManager.DataUtil.ServiceHandler.GetLossSpecificModuleURL(this.Loss.GlobalId, PADDataManager.DataUtil.CommonDataUtils.CurrLossSpecificModuleName))
                    {
                        rm.TextMessage = PADDataManager.DataUtil.DownLoadDataUtil.ServiceHandler.Message;
                        rm.Status = true;
                    }
                    else
                    {
                        rm.TextMessage = PADDataManager.DataUtil.DownLoadDataUtil.ServiceHandler.Message;
                        rm.Status = false;
                    }

                    if (rm.Status)
                    {
                        CallLossSpecificModuleFromServer(rm.TextMessage);
                    }
                }
                catch
                {
                }
            }
        }

        string ServerUri
        {
            get
            {
                // The service URL is read once and cached in _serverurl.
                if (string.IsNullOrEmpty(_serverurl))
                    _serverurl = PADDataManager.DataUtil.ServiceHandler.Url;
                return _serverurl.Substring(0, _serverurl.LastIndexOf("/") + 1);
            }
        }


        /// <summary>
        /// Gets assembly version (*i.e.* 1.2.3.4) of the executing assembly
        /// </summary>
        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }


        private void CallLossSpecificModuleFromServer(string urlfromserver)
        {
            // An empty or null URL leaves the path empty, so the Uri constructor throws. The
            // try/catch in UserControl_Loaded then swallows that exception and the browser is not
            // navigated.
            var serverReportPath = string.Empty;
            if (!string.IsNullOrEmpty(urlfromserver))
            {
                serverReportPath = urlfromserver;
            }

            cpb.Visibility = Visibility.Visible;
            wbReport.Navigate(new Uri(serverReportPath, UriKind.Absolute));
        }

       

        private void ReportFromServer()
        {
            var serverReportPath = "";
            // Strings.HttpToHttps is applied to the trimmed service base before the login path is
            // appended.
            string myServerLocation = Strings.HttpToHttps(ServerUri);
            // The parameters form a JSON-like text: user name, the decoded UserData.UserChabikathi
            // value as PWD, a fixed page id, source tag, assembly version, loss id, UTC timestamp
            // and access token. That text is then Base64-encoded into the params query value.
            var jsonEnc = @"{ UN : """ + UserData.Username + @""", PWD : """ + Encodings.DecodeFrom64(UserData.UserChabikathi) + @""", TP : ""MitigationReportHome_M""" +
                    @",  SRC : ""TABPC"", VN : """ + AssemblyVersion + @""", LS : """ + this.Loss.GlobalId + @"""" +
                    @", TS : """ + DateTime.UtcNow.ToString() + @""", AT : """ + PredictADry.GlobalShare.UserData.AccessToken + @""" }";

            serverReportPath = myServerLocation + @"/devicelogin.event?params= " + Encodings.EncodeToBase64Only(jsonEnc);

            cpb.Visibility = Visibility.Visible;
            wbReport.Navigate(new Uri(serverReportPath, UriKind.Absolute));

        }

        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public Loss Loss { get; set; }

        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        private bool _downloadSource;
        private bool DownloadSource
        {
            get { return _downloadSource; }
            set { _downloadSource = value; }
        }


        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // Raising the event with no subscribers does nothing.
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        protected void OnInvokeMessage(Exception ex, MessageSensitivity sensitivity)
        {
            // "Unknown" is kept when the exception has no TargetSite, giving for example
            // "Exception : Timeout, Target: Unknown".
            var targetName = "Unknown";
            if (ex.TargetSite != null)
                targetName = ex.TargetSite.Name;

            var message = string.Format("Exception : {0}, Target: {1}", ex.Message, targetName);
            OnInvokeMessage(message, sensitivity);
        }

        public Action UpdateWorkflowStatus { get; set; }

        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }

        public Action<string> LoadContentMethod { get; set; }

        private void OnLoadContentMethod(string contentName)
        {
            if (LoadContentMethod != null)
                LoadContentMethod(contentName);

        }

        private void wbReport_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Hides the progress indicator that both navigation paths show before calling
            // Navigate.
            cpb.Visibility = Visibility.Collapsed;
        }
    }
}
