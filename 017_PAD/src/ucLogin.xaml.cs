/*
 * Runs the login panel, which offers two sign-in paths. A debounced lookup on the typed user name
 * decides which path is used. The manual path checks credentials on a thread-pool thread through
 * Func.BeginInvoke, then continues on the dispatcher in OnLoginSuccessCallback. From there it
 * either finishes or opens an MFA page in WebView2, whose responses WebResourceResponseReceived
 * scans for a trusted-device token. The SSO path looks up a federated identity provider, signs in
 * through the authentication service, fetches the linked user, saves it locally and then runs the
 * local SSO authentication. Both paths share state on PADDataManager.DataUtil (IsUserValidated,
 * MFAToken, the service URL) and report their outcome through MessageReceived, with progress text
 * sent through InvokeMessage.
 */
using Microsoft.Identity.Client;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PAD.DataAccessors;
using PAD.Mitigation;
using PAD.SSO;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using ResourceBase;
using SampleSsoMobileApp.Features.LogOn;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static PAD.DataAccessors.Utils;

namespace PAD
{
    /// <summary>
    /// Interaction logic for ucLogin.xaml
    /// </summary>
    public partial class ucLogin : UserControl
    {
        [DllImport("wininet.dll", EntryPoint = "InternetSetCookie", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        [DllImport("wininet.dll", EntryPoint = "InternetGetCookie", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetGetCookie(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize);

        /// <summary>
        /// The three cache functions bind the ANSI exports by name, so ClearIECache reads their URL
        /// strings with PtrToStringAnsi. SetLastError=true is what lets it read the Win32 error
        /// code after a failed call.
        /// </summary>
        [DllImport("wininet", EntryPoint = "FindFirstUrlCacheEntryA", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr FindFirstUrlCacheEntry([MarshalAs(UnmanagedType.LPTStr)] string lpszUrlSearchPattern, IntPtr lpFirstCacheEntryInfo, ref int lpdwFirstCacheEntryInfoBufferSize);

        [DllImport("wininet", EntryPoint = "FindNextUrlCacheEntryA", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool FindNextUrlCacheEntry(IntPtr hFind, IntPtr lpNextCacheEntryInfo, ref int lpdwNextCacheEntryInfoBufferSize);

        [DllImport("wininet", EntryPoint = "DeleteUrlCacheEntryA", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DeleteUrlCacheEntry(IntPtr lpszUrlName);

        /// <summary>
        /// Mirrors the ANSI cache-entry record with a fixed 80-byte size. Each pointer takes 4
        /// bytes in these offsets, which is the layout for 32-bit pointers. The last two fields
        /// share offset 76, as a union does.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 80)]
        public struct INTERNET_CACHE_ENTRY_INFOA
        {
            [FieldOffset(0)]
            public uint dwStructSize;
            [FieldOffset(4)]
            public IntPtr lpszSourceUrlName;
            [FieldOffset(8)]
            public IntPtr lpszLocalFileName;
            [FieldOffset(12)]
            public uint CacheEntryType;
            [FieldOffset(16)]
            public uint dwUseCount;
            [FieldOffset(20)]
            public uint dwHitRate;
            [FieldOffset(24)]
            public uint dwSizeLow;
            [FieldOffset(28)]
            public uint dwSizeHigh;
            [FieldOffset(32)]
            public System.Runtime.InteropServices.ComTypes.FILETIME LastModifiedTime;
            [FieldOffset(40)]
            public System.Runtime.InteropServices.ComTypes.FILETIME ExpireTime;
            [FieldOffset(48)]
            public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
            [FieldOffset(56)]
            public System.Runtime.InteropServices.ComTypes.FILETIME LastSyncTime;
            [FieldOffset(64)]
            public IntPtr lpHeaderInfo;
            [FieldOffset(68)]
            public uint dwHeaderInfoSize;
            [FieldOffset(72)]
            public IntPtr lpszFileExtension;
            [FieldOffset(76)]
            public uint dwReserved;
            [FieldOffset(76)]
            public uint dwExemptDelta;
        }

        /// <summary>
        /// Carries the final login outcome: the text to show and whether sign-in succeeded. It is
        /// raised through OnMessageReceived by the manual, SSO and MFA completions.
        /// </summary>
        public delegate void MessageDelegate(string Message, bool IsSuccess);
        public event MessageDelegate MessageReceived;

        /// <summary>
        /// Raised only through CloseWindow, which the close button calls after starting the SSO
        /// sign-out.
        /// </summary>
        public event EventHandler WindowClosed;

        public virtual void OnCloseWindow()
        {
            if (WindowClosed != null)
            {
                this.WindowClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Built with a 700 ms window on this control's dispatcher. SSOLogin hands its linkage
        /// lookup to it on every key-up and every focus loss of the user-name box.
        /// </summary>
        private Debouncer _debouncer;

        public virtual void OnMessageReceived(string Message, bool IsSuccess)
        {
            if (MessageReceived != null)
            {
                this.MessageReceived(Message, IsSuccess);
            }
        }


        public ucLogin()
        {
            InitializeComponent();
            // The style dictionary is merged only when one is returned, so the control still loads
            // with its own XAML styles when none is found.
            ResourceDictionary dict = Utils.GetStyleResource();
            if (dict != null)
            {
                base.Resources.MergedDictionaries.Add(dict);
            }
            _authService = new B2CAuthenticationService();
            _loginStateStore = new LoginStateStore();
            _debouncer = new Debouncer(TimeSpan.FromMilliseconds(700), this.Dispatcher);
            // The base URL comes from the app setting of the same key; SSOSignIn builds its own
            // API clients from the same setting.
            _api = new TORRERIO.IdentityServices.ClientSdk.Api.AuthenticationApi(ConfigurationManager.AppSettings["TORRERIOIdentityServiceBaseUrl"]);
        }

        private TORRERIO.IdentityServices.ClientSdk.Api.AuthenticationApi _api;
        /// <summary>
        /// Holds the raw MFA response body first, then only the token extracted from it.
        /// </summary>
        private string responseJSON = string.Empty;

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // SSOSignOut is async void and is not awaited, so CloseWindow runs while account
            // removal may still be in progress.
            SSOSignOut();
            CloseWindow();
        }

        private readonly IAuthenticationService _authService;
        private readonly ILoginStateStore _loginStateStore;

        /// <summary>
        /// Asks the token-exchange service which federated provider serves this email address and
        /// returns its domain hint.
        /// </summary>
        private async Task<string> GetIdentityProviderDomainHint(string loginEmailAddress)
        {
            try
            {

                var client = new VelviTro.Dash.B2C.TokenExchange.ClientSdk.IdentityProviderClient(new VelviTro.NSwag.NSwagClientContext(TokenExchangeServiceConstants.ServiceUrl));

                var idp = await client.GetFederatedIdentityProviderAsync(loginEmailAddress);

                // Returns null when the service finds no provider; only a thrown exception yields
                // the fixed fallback hint.
                return idp?.AzureB2CDomainHint;
            }
            catch (Exception ex)
            {
                //domainhint is necessary for opening the correct login form (instead of choose account/create/other options)
                return "vendor.example";
            }
        }

        /// <summary>
        /// Toggles the buttons between the signed-in and signed-out sets; signing out also clears
        /// both result text blocks.
        /// </summary>
        private void UpdateSignInState(bool signedIn)
        {
            if (signedIn)
            {
                CallApiButton.Visibility = Visibility.Visible;
                EditProfileButton.Visibility = Visibility.Visible;
                SignOutButton.Visibility = Visibility.Visible;
                SignInButton.Visibility = Visibility.Hidden;
            }
            else
            {
                ResultText.Text = "";
                TokenInfoText.Text = "";

                CallApiButton.Visibility = Visibility.Hidden;
                EditProfileButton.Visibility = Visibility.Hidden;
                SignOutButton.Visibility = Visibility.Hidden;
                SignInButton.Visibility = Visibility.Visible;
            }
        }

        private void DisplayUserInfo(AuthenticationResult authResult)
        {
            if (authResult != null)
            {
                // The name and oid claims are read from the ID-token payload; a missing claim
                // gives a null JToken, which concatenates as empty text.
                JObject user = ParseIdToken(authResult.IdToken);
                TokenInfoText.Text = "";
                TokenInfoText.Text += "Name: " + user["name"] + Environment.NewLine;
                TokenInfoText.Text += "User Identifier: " + user["oid"] + Environment.NewLine;
                TokenInfoText.Text += "Expires On :" + authResult.ExpiresOn.ToString() + Environment.NewLine;
                TokenInfoText.Text += "Access Token :" + authResult.AccessToken + Environment.NewLine;
                
            }
            // The message box is shown even when authResult is null, with TokenInfoText unchanged
            // from before.
            WPFWindow.wndMessageBox.Instance.ShowMessage(TokenInfoText.Text);
        }

        /// <summary>
        /// Copies the string into a SecureString character by character; a null argument throws at
        /// ToCharArray.
        /// </summary>
        private SecureString SecureStringConverter(string pass)
        {
            SecureString secureStr = new SecureString();
            foreach (char c in pass.ToCharArray())
            {
                secureStr.AppendChar(c);
            }
            return secureStr;
        }

        private async Task<IAccount> GetAccount(IPublicClientApplication _publicClientApp)
        {
            IEnumerable<IAccount> accounts = await _publicClientApp.GetAccountsAsync();
            // Returns the first cached account that matches either the local or the federated
            // sign-up/sign-in policy, or null when none matches.
            return GetAccountForPolicies(accounts, B2CConstants.LocalB2CAccountSignUpSignInPolicy, B2CConstants.FederatedAccountSignUpSignInPolicy);
        }

        private static IAccount GetAccountForPolicies(IEnumerable<IAccount> accounts, params string[] policies)
        {
            //  Given a set of policies, find the account corresponding to the latest authentication.
            //  This is useful for finding the correct account with the correct authority environment.
            //  For example: b2clogin.com versus login.microsoftonline.com
            foreach (IAccount account in accounts)
            {
                // Returns the first match in enumeration order; an empty account list falls
                // through to null.
                if (policies.Any(policy => IsAccountForPolicy(account, policy)))
                {
                    return account;
                }
            }

            return null;
        }

        private static bool IsAccountForPolicy(IAccount account, string policy)
        {
            // Takes the part of the object id before the first dot. For example,
            // "u1-policyA.tenant" gives "u1-policyA", which matches policy "policyA" regardless of
            // case.
            string userIdentifier = account.HomeAccountId.ObjectId.Split('.')[0];
            return userIdentifier.EndsWith(policy, StringComparison.InvariantCultureIgnoreCase);
        }

        public async Task<Boolean> SignOutAsync()
        {
            // The shared client application is null until an SSO sign-in has created it.
            IPublicClientApplication _publicClientApp = DataAccessors.PADDataManager.PublicClientApp;
            if (_publicClientApp == null) // no SSO sign-in was started: no account is stored
                return true;
            //clear cache
            IEnumerable<IAccount> accounts = await _publicClientApp.GetAccountsAsync();
            // The account list is fetched again after each removal rather than walking one
            // snapshot, so the loop ends only when the cache reports no accounts.
            while (accounts.Any())
            {
                await _publicClientApp.RemoveAsync(accounts.FirstOrDefault());
                accounts = await _publicClientApp.GetAccountsAsync();
            }

            return true;
        }
        /// <summary>
        /// Walks every WinINet URL-cache entry and deletes those whose URL contains "cookie". The
        /// first FindFirstUrlCacheEntry call passes no buffer, only to learn the size it needs. Any
        /// exception is swallowed, so the method never fails to its caller.
        /// </summary>
        public static void ClearIECache()
        {
            try
            {
                INTERNET_CACHE_ENTRY_INFOA internetCacheEntry;
                IntPtr urlCacheHandle = IntPtr.Zero;
                int bufferSize = 0;
                int allocatedSize = 0;
                IntPtr buffer = IntPtr.Zero;
                bool next = false;

                //Determine the size of the first entry
                urlCacheHandle = FindFirstUrlCacheEntry(null, IntPtr.Zero, ref bufferSize);

                //If the handle is null and the last error was 259 (no more entries) Exit
                if (urlCacheHandle == IntPtr.Zero &&
                    259 == Marshal.GetLastWin32Error())
                {
                    return;
                }
                else
                {
                    //Allocate the buffer with the size the first entry needs
                    allocatedSize = bufferSize;
                    // The second FindFirstUrlCacheEntry call fills this buffer with the first
                    // entry and returns the enumeration handle used by FindNextUrlCacheEntry.
                    buffer = Marshal.AllocHGlobal(allocatedSize);
                    urlCacheHandle = FindFirstUrlCacheEntry(null, buffer, ref bufferSize);
                    do
                    {
                        //by reading the file we get the needed info
                        internetCacheEntry =
                                (INTERNET_CACHE_ENTRY_INFOA)
                                Marshal.PtrToStructure(buffer, typeof(INTERNET_CACHE_ENTRY_INFOA));
                        //One of the entries is the URI
                        string uri = Marshal.PtrToStringAnsi(internetCacheEntry.lpszSourceUrlName);
                        //bufferSize needs set prior to each call
                        bufferSize = allocatedSize;
                        // ToLower makes the match case-insensitive; entries without "cookie" in
                        // their URL are left in place.
                        if (uri.ToLower().Contains("cookie"))
                        {
                            //delete uri
                            DeleteUrlCacheEntry(internetCacheEntry.lpszSourceUrlName);
                        }

                        //Continue to next file
                        next = FindNextUrlCacheEntry(urlCacheHandle, buffer, ref bufferSize);

                        //If the next file is empty and the last error is 259 (no more entries) break out of the loop
                        if (!next && 259 == Marshal.GetLastWin32Error())
                        {
                            break;
                        }

                        //If the next file is emptly and the bufferSize is bigger than the buffer, resize the buffer
                        if (!next && bufferSize > allocatedSize)
                        {
                            // The buffer grows to the size the failed call reported, for example
                            // from 600 to 900 bytes, and the same entry is requested again.
                            allocatedSize = bufferSize;
                            buffer = Marshal.ReAllocHGlobal(buffer, (IntPtr)allocatedSize);
                            next = FindNextUrlCacheEntry(urlCacheHandle, buffer, ref bufferSize);
                        }
                    }
                    while (true);

                    //Free the handle on the memory taken up by the buffer
                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch
            {

            }
        }

        #region SSO

        /// <summary>
        /// Fire-and-forget wrapper so the button handler can start sign-out; exceptions from
        /// SignOutAsync are not observed here.
        /// </summary>
        private async void SSOSignOut()
        {
            await SignOutAsync();
        }

        /// <summary>
        /// Runs the SSO path that LogIn starts after showing the progress bar. It looks up the
        /// domain hint for the typed user name and signs in through the authentication service. It
        /// then fetches the linked user for the site's app id, stores it locally and runs
        /// DoLoginSSO. The finally block hides the progress bar on every outcome.
        /// </summary>
        private async void SSOSignIn()
        {
            wndHome wh = Utils.TryFindParent<wndHome>(this);
            string uid = this.txtUserName.Text;
            string token = string.Empty;
            try
            {
                TORRERIO.IdentityServices.ClientSdk.Api.IdentityProviderApi idpApi = new TORRERIO.IdentityServices.ClientSdk.Api.IdentityProviderApi(ConfigurationManager.AppSettings["TORRERIOIdentityServiceBaseUrl"]);
                var domainHint = await idpApi.IdentityProviderFederatedIdentityProviderGetAsync(uid);
                // Only the two accepted domain hints continue. Any other hint skips the whole
                // sign-in, and only the finally block runs, with no message raised. A null result
                // throws inside hasDomainHint and ends in the general catch.
                if (hasDomainHint(domainHint))
                {
                    var ssoLoginRequest = new SsoLoginRequestParameters
                    {
                        EmailAddress = this.txtUserName.Text,
                        DomainHint = domainHint.AzureB2CDomainHint
                    };
                    // The signed-in identity is kept in the login state store; its access token
                    // authorises the linked-user call below.
                    _loginStateStore.SsoIdentity = await _authService.SignInAsync(ssoLoginRequest);
                    token = _loginStateStore.SsoIdentity.AccessToken;

                    //verify email exists for enterpriseid

                    TORRERIO.IdentityServices.ClientSdk.Api.AuthenticationApi authapi = new TORRERIO.IdentityServices.ClientSdk.Api.AuthenticationApi(ConfigurationManager.AppSettings["TORRERIOIdentityServiceBaseUrl"]);
                    authapi.Configuration.AccessToken = token;
                    // The app id is derived from the site code text, so the linked user is looked
                    // up for the site currently typed.
                    int appid = PADDataManager.DataUtil.CommonDataUtils.GetAppIdFromSitecode(txtwebUrl.Text);
                    var login = await authapi.AuthenticationLinkedUserGetAsync(appid);
                    // The local user row is keyed by the identity service's user id. Its profile
                    // fields are overwritten from the service, and USER_ACTIVE_IN is set to true.
                    User usr = new User(login.User.Id.Value, PADDataManager.DataUtil.DBFactory);
                    usr.Row.PRI_ACCT_CD = login.User.PrimaryLocationId;
                    usr.Row.FRANID = login.User.SecondaryLocationId;
                    usr.Row.USER_NAME = login.User.UserName;
                    usr.Row.FIRST_NAME = login.User.FirstName;
                    usr.Row.LAST_NAME = login.User.LastName;
                    usr.Row.EMAIL_ID = login.User.Email;
                    usr.Row.USER_ACTIVE_IN = true;
                    usr.Row.PHONE_N = login.User.Phone;
                    usr.Row.FRAN_LIST = login.User.LocationList;
                    usr.Row.ACCESS_TOKEN = login.User.Token;
                    usr.Save();
                    //download
                    ReturnMessage<bool> ssoLogin = new ReturnMessage<bool>();
                    // Failures in the update, the download or DoLoginSSO are swallowed. ssoLogin
                    // then keeps the value it was constructed with, and its ExceptionMessage is
                    // reported as the failure.
                    try
                    {

                        UserManagement uobj = new UserManagement(PADDataManager.DataUtil.UserManagement.Bridge);
                        uobj.UpdateUserData(usr);
                        PADDataManager.DataUtil.DownLoadDataUtil.DownloadFranchiseInfo();
                        ssoLogin = this.DoLoginSSO();
                    }
                    catch { }
                    // Runs whether or not the local SSO login succeeded.
                    ReSetLossUserInfo();
                    if (ssoLogin.Status)
                        OnMessageReceived(Application.Current.Resources["rKeyauthsuccess"] as string, true);
                    else
                        OnMessageReceived(ssoLogin.ExceptionMessage, false);
                }
            }
            catch (MsalException ex)
            {
                try
                {
                    // On this B2C error code, a message box is shown and interactive acquisition
                    // is run again on the shared client. It uses account selection and the local
                    // sign-up/sign-in authority. The returned result is not used, and no success
                    // message is raised.
                    if (ex.Message.Contains("AADB2C90118"))
                    {
                        WPFWindow.wndMessageBox.Instance.ShowMessage("err");
                        // The client that the sign-in made (B2CAuthenticationService)
                        AuthenticationResult authResult = await PADDataManager.PublicClientApp.AcquireTokenInteractive(B2CConstants.Scopes)
                                                    .WithParentActivityOrWindow(new System.Windows.Interop.WindowInteropHelper(wh).Handle)
                                                    .WithPrompt(Prompt.SelectAccount)
                                                    .WithB2CAuthority(B2CConstants.LocalB2CSignUpSignInAuthority)
                                                    .ExecuteAsync();
                    }
                    else
                    {
                        ResultText.Text = $"Error Acquiring Token:{System.Environment.NewLine}{ex}";
                    }
                }
                catch (Exception exe)
                {
                    ResultText.Text = $"Error Acquiring Token:{System.Environment.NewLine}{exe}";
                }

            }
            catch (Exception ex)
            {
                ResultText.Text = $"Error Acquiring Token:{System.Environment.NewLine}{ex}";
            }
            finally
            {
                // Hides the progress bar that LogIn made visible, on success, on failure and when
                // the hint check skips sign-in.
                cpb.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Authenticates locally with the stored SSO user name and credential, synchronously on the
        /// calling thread. IsUserValidated is cleared first and set again only on success, so a
        /// failure leaves the user unvalidated.
        /// </summary>
        private ReturnMessage<bool> DoLoginSSO()
        {
            ReturnMessage<bool> ret = new ReturnMessage<bool>();
            try
            {
                bool IsLoggedIn;
                PADDataManager.DataUtil.UserManagement.IsUserValidated = false;
                string licenceNumber = CommonDataUtils.GetLicence(PADDataManager.DataUtil.DBFactory);
                // The stored credential is base64-decoded; malformed text throws FormatException,
                // which the catch turns into a failed result.
                string decodedpwd = ZenveTo.Common.Utils.Encodings.DecodeFrom64(UserData.UserChabikathi);
                IsLoggedIn = PADDataManager.DataUtil.UserManagement.AuthenticateSSOUserInfo(UserData.Username, decodedpwd, licenceNumber, true);
                if (IsLoggedIn)
                {
                    PADDataManager.DataUtil.UserManagement.IsUserValidated = true;
                    // On success the licence number from UserData is saved and
                    // Utils.CurrentLicence is cleared.
                    PADDataManager.DataUtil.CommonDataUtils.SaveLicence(UserData.LicenceNumber);
                    Utils.CurrentLicence = null;
                    ret.Status = true;
                }
                else
                {
                    // On rejection the service handler's last message becomes the failure text.
                    ret.ExceptionMessage = PADDataManager.DataUtil.ServiceHandler.Message;
                    ret.Status = false;
                }
            }
            catch (Exception ex)
            {
                ret.ExceptionMessage = ex.Message;
                ret.Status = false;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Returns the ID token's claims as JSON. A JWT is header.payload.signature, so segment 1
        /// is the claims payload. A token without a second segment throws IndexOutOfRangeException.
        /// </summary>
        private JObject ParseIdToken(string idToken)
        {
            // Remove claims from JWT that are not required
            idToken = idToken.Split('.')[1];
            idToken = Base64UrlDecode(idToken);
            // Parse JSON for B2C UserIdentifier
            return JObject.Parse(idToken);
        }

        private string Base64UrlDecode(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            // Base64url drops the padding, so '=' is added up to the next multiple of 4. For
            // example, length 10 gives (4 - 2) % 4 = 2 pad characters, while length 12 gives (4 -
            // 0) % 4 = 0.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            var byteArray = Convert.FromBase64String(s);
            return System.Text.Encoding.UTF8.GetString(byteArray, 0, byteArray.Count());
        }

        #endregion

        #region ManualLogin
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            LogIn();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: user name, site code,
        /// site-code validity, then the SSO or password path.
        /// </summary>
        private void LogIn()
        {

            // CheckServiceUri can rewrite and save the service URL before any authentication
            // starts.
            if (txtUserName.Text.Length <= 0)
            {
                this.OnInvokeMessage(string.Format(Application.Current.Resources["rKeyvalidationerror"] as string, Application.Current.Resources["rKeyusername"]), MessageSensitivity.Cancelable);
                txtUserName.Focus();
                
            }
            else if (txtwebUrl.Text.Length <= 0)
            {
                this.OnInvokeMessage(string.Format("Uri Token is mandatory", Application.Current.Resources["rKeylicence"]), MessageSensitivity.Cancelable);
                txtwebUrl.Focus();
            }
            else if (!CheckServiceUri()) { this.OnInvokeMessage("Please check site code.", MessageSensitivity.Cancelable); }
            else if (IsSSOUser)
            {
                // IsSSOUser was set by the last linkage lookup in SSOLogin; the password box is
                // not checked on this path.
                cpb.Visibility = Visibility.Visible;
                PADDataManager.DataUtil.CommonDataUtils.IsHomeScreenRefreshRequired = true;
                SSOSignIn();
            }
            else 
            {
                if (txtPassword.Password.Length <= 0)
                {
                    this.OnInvokeMessage(string.Format(Application.Current.Resources["rKeyvalidationerror"] as string, Application.Current.Resources["rKeypassword"]), MessageSensitivity.Cancelable);
                    txtPassword.Focus();
                }
                else
                DoLogin();
            }
                
        }



        /// <summary>
        /// Starts the manual login. The credential check runs on a thread-pool thread, and
        /// OnLoginSuccessCallback finishes the work on the dispatcher. The login button stays
        /// disabled until the callback reports a failure.
        /// </summary>
        private void DoLogin()
        {
            try
            {

                

                // Without a connection nothing is reset, and the button stays enabled.
                if (!Utils.IsConnectedToInternet)
                {
                    this.OnInvokeMessage(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"), MessageSensitivity.Cancelable);
                    return;
                }
                // IsUserValidated is cleared before the check, so a failed login leaves the user
                // unvalidated.
                PADDataManager.DataUtil.UserManagement.IsUserValidated = false;
                PADDataManager.DataUtil.CommonDataUtils.IsHomeScreenRefreshRequired = true;
                btnLogin.IsEnabled = false;
                // Control values are read here on the UI thread because the lambda runs on a pool
                // thread, where WPF controls cannot be accessed.
                string userName = txtUserName.Text;
                string chabikathi = txtPassword.Password;
                string licence = txtLicence.Text; 
                // With no language selected this is null. The lambda then throws at Culture after
                // a successful check, and EndInvoke rethrows that in the callback.
                ResourceDescriptionAttribute currentAttribute = cmbLanguage.SelectedItem as ResourceDescriptionAttribute;
                cpb.Visibility = Visibility.Visible;
                this.OnInvokeMessage("Please wait, while we log you in...", MessageSensitivity.CannotCancel);
                Func<ReturnMessage<bool>> func = new Func<ReturnMessage<bool>>(() =>
                {
                    ReturnMessage<bool> retMessage = new ReturnMessage<bool>();
                    if (PADDataManager.DataUtil.UserManagement.AuthenticateUserInfo(userName, chabikathi, licence, true))
                    {
                        PADDataManager.DataUtil.UserManagement.IsUserValidated = true;
                        PADDataManager.DataUtil.CommonDataUtils.SaveLicence(licence);
                        PADDataManager.DataUtil.CommonDataUtils.SaveLanguage(currentAttribute.Culture.Name);
                        Utils.CurrentLicence = null;
                        PADDataManager.NeedMyLossReload = true;
                        retMessage.ReturnValue = true;
                        retMessage.Status = true;
                    }
                    else
                    {
                        retMessage.TextMessage = PADDataManager.DataUtil.ServiceHandler.Message;
                        retMessage.Status = false;
                    }
                    return retMessage;
                });
                // Delegate BeginInvoke queues the lambda on the thread pool;
                // OnLoginSuccessCallback also runs on a pool thread.
                func.BeginInvoke(new AsyncCallback(OnLoginSuccessCallback), null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens the MFA login page in the web view. It needs InitializeWebView to have finished,
        /// since CoreWebView2 is null before then. The URL is ServerUri passed through HttpToHttps,
        /// plus login.aspx with the user name and mfa=true. A fixed user agent replaces the default
        /// one before navigation.
        /// </summary>
        private void CallTORRERIOWebForMFA()
        {
            string url = "";
            string homepageurl = ZenveTo.Common.Utils.Strings.HttpToHttps(ServerUri); 
            url = $"{homepageurl}login.aspx?un={txtUserName.Text}&mfa=true"; 
            wbvMFA.CoreWebView2.Settings.UserAgent = "MITIGATE_WINDOWS_APP";
            wbvMFA.CoreWebView2.Navigate(url);
        }

        /// <summary>
        /// Creates the WebView2 environment, with its user data folder under the temp path named
        /// after this assembly, and binds it to the MFA view. It is async void and is started from
        /// UserControl_Loaded without being awaited. Failures are only written to the console.
        /// </summary>
        private async void InitializeWebView()
        {
            try
            {
                string userDataFolder = Path.Combine(Path.GetTempPath(), Assembly.GetExecutingAssembly().GetName().Name);
                Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions options = null;
                Microsoft.Web.WebView2.Core.CoreWebView2Environment cwv2Environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, userDataFolder, options);
                await wbvMFA.EnsureCoreWebView2Async(cwv2Environment);

                // CoreWebView2 exists only after EnsureCoreWebView2Async completes, so handlers
                // are attached here.
                wbvMFA.CoreWebView2.WebResourceResponseReceived += WebResourceResponseReceived;
                wbvMFA.NavigationCompleted += wbvMFA_NavigationCompleted;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void wbvMFA_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
        }

        private void wbvMFA_Loaded(object sender, RoutedEventArgs e)
        {
            cpb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reads the body of each response the MFA page receives and looks for three markers. A
        /// trusted-device token ends the MFA step: the token is stored, franchise data is
        /// downloaded and success is raised. The two error markers register a page script that
        /// posts a message.
        /// </summary>
        private async void WebResourceResponseReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            try
            {
                Stream stream = await e.Response.GetContentAsync();
                TextReader tr = new StreamReader(stream);
                string responsedata = tr.ReadToEnd();
                if (responsedata.Contains("TrustedDeviceToken"))
                {
                    wbvMFA.Visibility = Visibility.Hidden;
                    brdWbv.Visibility = Visibility.Hidden;
                    cpb.Visibility = Visibility.Visible;
                    responseJSON = responsedata;
                    if (!string.IsNullOrEmpty(responseJSON))
                    {
                        // The marker "Token":" is 9 characters long, so +9 starts just after it,
                        // and the trailing "}} is then removed. For example,
                        // {"TrustedDeviceToken":{"Token":"abc"}} gives abc.
                        string token = responseJSON.Substring(responseJSON.IndexOf("\"Token\":\"") + 9).Replace("\"}}", "");
                        responseJSON = token;
                        // The config key joins the primary account, franchise id and user id with
                        // the fixed suffix, for example "A1_F2_U3_MFATOKEN".
                        string fulluserid = $"{UserData.PrimaryAccount}_{UserData.FranId}_{UserData.UserId}_{"MFATOKEN"}";
                        UserConfiguration uconfig = new UserConfiguration(fulluserid, "MFATOKEN", PADDataManager.DataUtil.DBFactory);
                        // An empty token is not saved to the user configuration, but MFAToken is
                        // still assigned below.
                        if (!string.IsNullOrEmpty(token))
                        {
                            uconfig.Row.CONFIG_VALUE = token;
                            uconfig.Save();
                        }
                        PADDataManager.DataUtil.UserManagement.MFAToken = token;
                    }

                    try
                    {
                        // A failed franchise download does not stop the login from completing.
                        PADDataManager.DataUtil.DownLoadDataUtil.DownloadFranchiseInfo();
                    }
                    catch
                    {
                    }
                    
                    ReSetLossUserInfo();

                    PADDataManager.DataUtil.UserManagement.MFAToken = responseJSON;
                    OnMessageReceived(Application.Current.Resources["rKeyauthsuccess"] as string, true);
                }
                else if (responsedata.Contains("ERR_MFA_TOKEN_EXPIRED"))
                {
                    // AddScriptToExecuteOnDocumentCreatedAsync runs the script on documents
                    // created after this call, so the message is posted on the next page load, not
                    // the current one.
                    await wbvMFA.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome.webview.postMessage('MFA token has expired. Please login again.');");
                }
                else if (responsedata.Contains("ERR_MFA_REQUIRED"))
                {
                    await wbvMFA.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome.webview.postMessage('MFA token required. Please check.');");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading response: " + ex.Message);
            }
        }

        /// <summary>
        /// Completes the manual login on a pool thread. It recovers the delegate to call EndInvoke,
        /// and an exception from the lambda becomes a message holding only the exception text. All
        /// UI work is then marshalled to the dispatcher.
        /// </summary>
        private void OnLoginSuccessCallback(IAsyncResult result)
        {
            // EndInvoke needs the original delegate, which is reachable only through the Remoting
            // AsyncResult that delegate BeginInvoke returns.
            System.Runtime.Remoting.Messaging.AsyncResult asyncResut = result as System.Runtime.Remoting.Messaging.AsyncResult;
            Func<ReturnMessage<bool>> func = asyncResut.AsyncDelegate as Func<ReturnMessage<bool>>;
            if (asyncResut.IsCompleted)
            {
                ReturnMessage<bool> retMsg;
                try
                {
                    retMsg = func.EndInvoke(result);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    retMsg = new ReturnMessage<bool> { TextMessage = ex.Message };
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    cpb.Visibility = Visibility.Hidden;


                    // The MFA flag is checked before retMsg.Status, so an MFA user always gets the
                    // web page. The login button stays disabled on that path.
                    if (PADDataManager.DataUtil.UserManagement.IsUserMFA)
                    {
                        wbvMFA.Visibility = Visibility.Visible;
                        CallTORRERIOWebForMFA();
                    }
                    else
                    {
                        if (retMsg.Status)
                        {
                            try
                            {
                                PADDataManager.DataUtil.DownLoadDataUtil.DownloadFranchiseInfo();
                            }
                            catch
                            {
                            }

                            ReSetLossUserInfo();

                            this.OnMessageReceived(Application.Current.Resources["rKeyauthsuccess"] as string, true);
                        }
                        else
                        {
                            this.OnMessageReceived(retMsg.TextMessage, false);
                            // The button is re-enabled only after a failure; success hands control
                            // to the MessageReceived subscriber.
                            btnLogin.IsEnabled = true;
                        }
                    }

                }));
            }
        }

        /// <summary>
        /// Sets each LOSS row's USER_ID_NB to the USER_ID of the matching user. Users are matched
        /// through LOCATIONS rows with the same user name and primary account and a fixed
        /// SECURITY_TOKEN value. Loss rows are joined on primary account and franchise id. Any
        /// database error is swallowed.
        /// </summary>
        private void ReSetLossUserInfo()
        {
            try
            {
                string sql = @"UPDATE LS SET LS.USER_ID_NB=U.USER_ID FROM USERS U 
                        INNER JOIN LOCATIONS L ON U.USER_NAME=L.USER_NAME AND U.PRI_ACCT_CD=L.PRI_ACCT_CD AND L.SECURITY_TOKEN='ScopeIt_Estimator' 
                        INNER JOIN LOSS LS ON L.PRI_ACCT_CD=LS.PRI_ACCT_CD AND L.FRANID=LS.FRANID";
                PADDataManager.DataUtil.DBFactory.ExecuteNonQuery(sql);
            }
            catch
            {
            }
        }
        #endregion

        private void CloseWindow()
        {
            this.OnCloseWindow();
        }

        private string _serverurl;
        /// <summary>
        /// Caches the service URL on first read. Later changes to ServiceHandler.Url, such as those
        /// made by CheckServiceUri, are not seen once the cache is filled.
        /// </summary>
        private string ServerUri
        {
            get
            {
                if (string.IsNullOrEmpty(_serverurl))
                    _serverurl = PADDataManager.DataUtil.ServiceHandler.Url;
                return _serverurl.Substring(0, _serverurl.LastIndexOf("/") + 1);
            }
        }

        /// <summary>
        /// The site code in effect. It is set from the service URL on load and replaced by
        /// CheckServiceUri whenever it rewrites the URL.
        /// </summary>
        public string Token
        {
            get;
            set;
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the form from stored settings: licence, language list, site host, version
            // texts and the site code.
            txtLicence.Text = PADDataManager.DataUtil.CommonDataUtils.GetLicence();
            GetLanguageKeys(cmbLanguage);
            string url = PADDataManager.DataUtil.ServiceHandler.Url;
            tbSite.Text = string.Format("https://{0}/", GetHost(url));
            Token = Utils.GetUriToken(url);
            // testLicence is true when no LICENCESTAT value is stored. Only when a value exists is
            // the site code box pre-filled with Token.
            bool testLicence = string.IsNullOrEmpty(CommonDataUtils.GetConfigValue("LICENCESTAT", "LS", "", DataManager.DbFactory));
            if (!testLicence)
            {
                txtwebUrl.Text = Token;
            }
            tbVersion.Text = AssemblyVersion;
            tbDbVersion.Text = PADDataManager.DataUtil.DatabaseVersion;

            InitializeWebView();
        }

        /// <summary>
        /// Carries progress and validation text with a sensitivity flag; the explicit accessors
        /// forward subscriptions to this private field.
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { this._invokeMessage += value; }
            remove { this._invokeMessage -= value; }
        }

        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
            {
                this._invokeMessage(message, sensitivity);
            }
        }

        /// <summary>
        /// The last linkage status returned by SSOLogin; a failed lookup leaves it false.
        /// </summary>
        protected bool LinkedStatus { get; set; }

        private void btnLogin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return in the login button runs the same validation chain as a click.
            if (e.Key == Key.Return)
            {
                LogIn();
            }
        }

        /// <summary>
        /// Validates the typed site code and, when needed, rewrites and saves the service URL. The
        /// result is false only when the code contains one of the listed characters. Every other
        /// input returns true, whether or not the URL changed.
        /// </summary>
        private bool CheckServiceUri()
        {
            #region invalid variable
            List<string> invalidvar = new List<string>
                {"@",":",">","<","\"","|","[","]","{","}","(",")","=","*","^","!","'","~"};
            bool validValue = false;
            string site = txtwebUrl.Text;
            foreach (string invalidvalue in invalidvar)
            {
                if (site.Contains(invalidvalue))
                {
                    validValue = true;
                }
            }
            if (validValue)
            {
                return false;
            }
            #endregion

            // Spaces are removed before the suffix test, so "abc +qa" becomes "abc+qa", which is
            // detected as QA with site "abc".
            site = site.Replace(" ", "");
            bool isQATest = false;
            if (site.Trim().EndsWith("+qa"))
            {
                isQATest = true;
                site = site.Replace("+qa", "").Trim();
            }
            
            bool isUATTest = false;
            if (site.Trim().Equals("uat"))
            {
                isUATTest = true;
            }

            string url = GetHost(PADDataManager.DataUtil.ServiceHandler.Url);
            bool IsHostNameDifferent = url.Contains(@"qa.service.example");

            bool IsSignedUatDifferent = url.Contains(@"https://uat.service.example/demo/micaservice.asmx");
            // The URL is rebuilt unless the site equals Token with no QA or UAT markers and the
            // host is not QA; the UAT address always forces a rebuild. For example, with Token
            // "abc", typing "abc" keeps the URL, while typing "xyz" builds the production URL for
            // "xyz".
            if (!(site.Equals(this.Token) && !isQATest && !IsHostNameDifferent && !isUATTest) || IsSignedUatDifferent)
            {
                string host = string.Format("https://service.example/{0}/micaservice.asmx", site);
                if (isQATest)
                {
                    host = string.Format("https://qa.service.example/{0}/micaservice.asmx", site);
                }

                if (isUATTest)
                {
                    host = "https://uat.service.example/demo/micaservice.asmx";
                    
                }

                // The new URL takes effect immediately and is persisted, and Token is updated so
                // the next check with the same code skips the rebuild.
                PADDataManager.DataUtil.ServiceHandler.Url = host;
                PADDataManager.DataUtil.CommonDataUtils.SaveConfig("ServiceUrl", "SU", host);
                this.Token = site;
            }
            return true;
        }

        private void txtwebUrl_GotFocus(object sender, RoutedEventArgs e)
        {
            txtwebUrl.SelectAll();
        }
        private void tbFrgtPwd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The popup starts with the current site code as its access code.
            txtAccessCode.Text = txtwebUrl.Text;
            pupFrgtPwd.IsOpen = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            pupFrgtPwd.IsOpen = false;
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            pupFrgtPwd.IsOpen = false;
            // Opens the help window modally with the access code and the forgot-password mode
            // string.
            PAD.Wizards.winHelp wn = new PAD.Wizards.winHelp(this.txtAccessCode.Text,"FRGTPWD");
            wn.ShowDialog();
        }

        /// <summary>
        /// Fires on every key release, so each keystroke goes to the debouncer in SSOLogin.
        /// </summary>
        private void txtUserName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SSOLogin();
        }

        private void txtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            SSOLogin();
        }

        private bool _isSSOUser = false;
        public bool IsSSOUser
        {
            get { return _isSSOUser; }
            set { _isSSOUser = value; }
        }

        /// <summary>
        /// Asks the identity service whether the typed user is linked for the site's app id, then
        /// switches the form. A linked user gets the SSO button with the password hidden; otherwise
        /// the password form is shown. IsSSOUser records the choice for LogIn.
        /// </summary>
        private void SSOLogin()
        {
            _debouncer.Run(async () =>
            {
                bool? ret = null;
                try
                {
                    int appid = PADDataManager.DataUtil.CommonDataUtils.GetAppIdFromSitecode(txtwebUrl.Text);
                    ret = await _api.AuthenticationLinkageStatusGetAsync(appid, txtUserName.Text);
                }
                catch (Exception ex)
                {
                    // The identity service cannot be reached: the ordinary log-in
                    ex.LogThis();
                }
                // A failed or null lookup counts as not linked, so the password form is shown.
                LinkedStatus = ret ?? default(bool);
                Console.WriteLine("Link status updated to: " + LinkedStatus.ToString());
                if (LinkedStatus)
                {
                    tbPassword.Visibility = Visibility.Hidden;
                    txtPassword.Visibility = Visibility.Hidden;
                    btnLogin.Content = "Login with SSO";
                    IsSSOUser = true;
                }
                else
                {
                    tbPassword.Visibility = Visibility.Visible;
                    txtPassword.Visibility = Visibility.Visible;
                    btnLogin.Content = "Login";
                    IsSSOUser = false;
                }
            });
        }
        /// <summary>
        /// True only for the two fixed domain hints, compared case-sensitively; a null result
        /// throws at the property access.
        /// </summary>
        private bool hasDomainHint(TORRERIO.IdentityServices.ClientSdk.Model.FederatedIdentityProviderResult result)
        {
            return ("vendor.example".Equals(result.AzureB2CDomainHint) || "parent.example".Equals(result.AzureB2CDomainHint));
        }

        /// <summary>
        /// Builds a new public client application on each call, so its token cache is separate from
        /// PADDataManager.PublicClientApp. It returns only the access token from an interactive
        /// acquisition.
        /// </summary>
        private async Task<string> CallMsalAuthenticationService()
        {
            var app = PublicClientApplicationBuilder.Create(B2CConstants.ClientID)
             .WithRedirectUri(B2CConstants.RedirectUri)
             .Build();


            var scopes = B2CConstants.Scopes;

            var result1 = await app.AcquireTokenInteractive(scopes).ExecuteAsync();
            return result1.AccessToken;
        }
    }
}
