/*
 * Declares the asynchronous single sign-on operations: sign-in, interactive sign-in, silent token
 * acquisition, sign-out and password reset, each completing with an SsoIdentity.
 */
using System.Threading.Tasks;

namespace SampleSsoMobileApp.Features.LogOn
{
    /// <summary>
    /// Authentication service contract
    /// </summary>
    public interface IAuthenticationService
    {
        Task<SsoIdentity> SignInAsync(SsoLoginRequestParameters loginRequestParameters);

        Task<SsoIdentity> SignInInteractively(SsoLoginRequestParameters loginRequestParameters);

        Task<SsoIdentity> AcquireTokenSilent();

        Task<SsoIdentity> SignOutAsync();

        Task<SsoIdentity> ResetPasswordAsync();
    }
}
