using System;
using System.Threading.Tasks;
using TORRERIO.IdentityServices.ClientSdk.Model;

namespace TORRERIO.IdentityServices.ClientSdk.Api
{
    /// <summary>
    /// The users of an application who sign in through single sign-on.
    /// </summary>
    public class AuthenticationApi : ApiBase
    {
        public AuthenticationApi(string basePath) : base(basePath) { }

        /// <summary>
        /// Whether the user of the application signs in through single sign-on (is linked to an identity).
        /// </summary>
        public Task<bool?> AuthenticationLinkageStatusGetAsync(int appId, string userName)
        {
            return GetAsync<bool?>(string.Format("/api/Authentication/LinkageStatus?appId={0}&userName={1}", appId, Uri.EscapeDataString(userName ?? string.Empty)));
        }

        /// <summary>
        /// The application's user linked to the identity of the access token (Configuration.AccessToken).
        /// </summary>
        public Task<LinkedUserResult> AuthenticationLinkedUserGetAsync(int appId)
        {
            return GetAsync<LinkedUserResult>(string.Format("/api/Authentication/LinkedUser?appId={0}", appId));
        }
    }
}
