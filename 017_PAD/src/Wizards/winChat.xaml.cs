/*
 * A window that, in "CHAT" mode, loads a local page in its WebView2 control and hands it the
 * user's name, e-mail, phone and the configured service address. Any other mode leaves the control
 * empty.
 */
using System.ComponentModel;
using System.Windows;

namespace PAD.Wizards
{
  public partial class winChat : Window
  {
    string _mode = "";
    public winChat()
    {
      this.InitializeComponent();
    }

    public winChat(string mode)
    {
      this.InitializeComponent();
      this.Mode = mode;
    }

    public string Mode { get { return _mode; } set { _mode = value; } }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      switch (Mode)
      {
        case "CHAT":
          OnChatClick();
          break;
      }
    }

    /// <summary>
    /// Because this is async void, Window_Loaded returns before the page is ready.
    /// </summary>
    private async void OnChatClick()
    {
      await wbChat.EnsureCoreWebView2Async();

      var username = PredictADry.GlobalShare.UserData.Username;
      var usermail = PredictADry.GlobalShare.UserData.Email;
      var phone = PredictADry.GlobalShare.UserData.PhoneNumber;
      string serviceurl = PredictADry.BizLogic.CommonDataUtils.GetConfigValue("ServiceUrl", "SU");
      
      // The host object is registered before navigation so the page's script can reach it once
      // loaded.
      wbChat.CoreWebView2.AddHostObjectToScript("showLoading", new object[] { true, username, usermail, phone, serviceurl });
      wbChat.CoreWebView2.Navigate(@"file:///C:\MCDB\CommonPage.htm");
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      try
      {
        // Any error while disposing is ignored, so the window always closes.
        wbChat.Dispose();
      }
      catch { }
    }
  }
}
