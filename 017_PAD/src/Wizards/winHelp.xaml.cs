/*
 * Shows help in an embedded browser and picks what to load from Mode once the window has loaded.
 * By default it loads a bundled page, then calls that page's showLoading script with video markup
 * built from Path. In CHAT mode it loads another bundled page and passes the signed-in user's
 * contact details and a configured service address to the same script. In FRGTPWD mode it opens
 * the online forgotten-password page. Load handlers are attached in the constructors, before
 * Window_Loaded starts any navigation.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for winHelp.xaml
    /// </summary>
    public partial class winHelp : Window
    {
        /// <summary>
        /// Holds the video address by default, or the address segment in FRGTPWD mode.
        /// </summary>
        string _path = "";
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        /// <summary>
        /// Empty unless set, which Window_Loaded treats as the video case.
        /// </summary>
        string _mode = "";
        public string Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public winHelp()
        {
            InitializeComponent();
            this.wbGmap.LoadCompleted += wbGmap_LoadCompleted;
        }

        public winHelp(string path) 
        {
            InitializeComponent();
            this.Path = path;
            this.wbGmap.LoadCompleted += wbGmap_LoadCompleted;
        }

        /// <summary>
        /// CHAT and the default video case get a load handler here; FRGTPWD navigates straight to a web page and needs
        /// no script call.
        /// </summary>
        public winHelp(string path, string mode) 
        {
            InitializeComponent();
            this.Path = path;
            this.Mode = mode;
            switch (Mode)
            {
                case "CHAT":
                    this.wbGmap.LoadCompleted += InvokeChatScript;
                    break;
                case "FRGTPWD":
                    break;
                default:
                    this.wbGmap.LoadCompleted += wbGmap_LoadCompleted;
                    break;
            }
            
        }

        /// <summary>
        /// Navigation starts here rather than in the constructor, so the page's LoadCompleted
        /// handler fires only after the window is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) 
        {
            switch (Mode)
            {
                case "CHAT" :
                    OnChatClick();
                    break;
                case "FRGTPWD":
                    OnFRGTPWDClick();
                    break;
                default:
                    OnDirectionLoadClick();
                    break;
            }

        }


        private void OnDirectionLoadClick() 
        {
            var manifestResourceStream = Application.GetResourceStream(new Uri("StaticFile/HTMLPage1.htm", UriKind.Relative));
            // If the resource is not found, nothing loads and no LoadCompleted handler runs.
            if (manifestResourceStream != null)
            {
                this.wbGmap.NavigateToStream(manifestResourceStream.Stream);
            }
        }

        /// <summary>
        /// Runs after each completed navigation, so the bundled page's showLoading function exists
        /// when it is invoked.
        /// </summary>
        void wbGmap_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            string _url = this.Path;
            
            string _video = "<object type=\"video/mp4\" width=\"800\" height=\"600\">" +
                            "<param name=\"src\" value=\"" + _url + "\" />" +
                            "<param name=\"autoplay\" value=\"true\" />" +
                            "</object>";

            // Arguments are a flag, the markup and this window, in the order the page script takes
            // them.
            this.wbGmap.InvokeScript("showLoading", new object[] { true, _video, this });
        }

        private void OnChatClick()
        {
            var manifestResourceStream = Application.GetResourceStream(new Uri("StaticFile/CommonPage.htm", UriKind.Relative));
            if (manifestResourceStream != null)
            {
                this.wbGmap.NavigateToStream(manifestResourceStream.Stream);
            }
        }

        void InvokeChatScript(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            string _Name = UserData.Username;
            string _email = UserData.Email;
            string _phoneNumber = UserData.PhoneNumber;
            // Reads the config entry named ServiceUrl and passes it to the page with the user's
            // details.
            string _ServiceUrl = CommonDataUtils.GetConfigValue("ServiceUrl", "SU", "", DataManager.DbFactory);
            this.wbGmap.InvokeScript("showLoading", new object[] { true, _Name, _email, _phoneNumber, _ServiceUrl });
        }

        void OnFRGTPWDClick()
        {
            // Path is put into the address as a segment here, not used as a video.
            this.wbGmap.Navigate(string.Format("http://portal.example/{0}/ForgotPassword.event", Path));
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Any exception from disposing the browser is swallowed so the window still
                // closes.
                wbGmap.Dispose();
            }
            catch {  }
        }
    }
}
