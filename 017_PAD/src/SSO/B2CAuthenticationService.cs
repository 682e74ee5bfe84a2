using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using PAD.DataAccessors;
using SampleSsoMobileApp.Features.LogOn;
using SampleSsoMobileApp.Models;

namespace PAD.SSO
{
    /// <summary>
    /// Single sign-on through Azure AD B2C with MSAL: the program's public client application (PADDataManager.PublicClientApp)
    /// signs the user in on the sign-in page of the domain hint's identity provider.
    /// </summary>
    public class B2CAuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// The public client application, made from the B2C settings when an SSO sign-in first needs it (so that the
        /// log-in screen is built whatever the settings are, and a failure falls to the sign-in's own handling).
        /// </summary>
        private IPublicClientApplication App
        {
            get
            {
                if (PADDataManager.PublicClientApp == null)
                    PADDataManager.PublicClientApp = PublicClientApplicationBuilder.Create(B2CConstants.ClientID)
                        .WithB2CAuthority(B2CConstants.FederatedSignUpSignInAuthority)
                        .WithRedirectUri(B2CConstants.RedirectUri)
                        .Build();
                return PADDataManager.PublicClientApp;
            }
        }

        /// <summary>
        /// The token of a stored account when there is one, else the sign-in page.
        /// </summary>
        public async Task<SsoIdentity> SignInAsync(SsoLoginRequestParameters loginRequestParameters)
        {
            try
            {
                return await AcquireTokenSilent();
            }
            catch (MsalUiRequiredException)
            {
                return await SignInInteractively(loginRequestParameters);
            }
        }

        public async Task<SsoIdentity> SignInInteractively(SsoLoginRequestParameters loginRequestParameters)
        {
            AuthenticationResult result = await App.AcquireTokenInteractive(B2CConstants.Scopes)
                .WithLoginHint(loginRequestParameters.EmailAddress)
                .WithExtraQueryParameters("domain_hint=" + Uri.EscapeDataString(loginRequestParameters.DomainHint ?? string.Empty))
                .ExecuteAsync();
            return new SsoIdentity { AccessToken = result.AccessToken };
        }

        public async Task<SsoIdentity> AcquireTokenSilent()
        {
            IAccount account = (await App.GetAccountsAsync()).FirstOrDefault();
            if (account == null)
                throw new MsalUiRequiredException(MsalError.UserNullError, "No account is signed in.");
            AuthenticationResult result = await App.AcquireTokenSilent(B2CConstants.Scopes, account).ExecuteAsync();
            return new SsoIdentity { AccessToken = result.AccessToken };
        }

        /// <summary>
        /// Removes the stored accounts.
        /// </summary>
        public async Task<SsoIdentity> SignOutAsync()
        {
            foreach (IAccount account in await App.GetAccountsAsync())
                await App.RemoveAsync(account);
            return new SsoIdentity();
        }

        /// <summary>
        /// Not offered by the program's log-in (its forgotten-password page is the site's).
        /// </summary>
        public Task<SsoIdentity> ResetPasswordAsync()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The state of the single sign-on during the program's run.
    /// </summary>
    public class LoginStateStore : ILoginStateStore
    {
        public SsoIdentity SsoIdentity { get; set; }

        public ApplicationAccount SelectedAppAccount { get; set; }

        public string DashJwtAccessToken { get; set; }
    }
}
