using System;
using System.Threading.Tasks;
using TORRERIO.IdentityServices.ClientSdk.Model;

namespace TORRERIO.IdentityServices.ClientSdk.Api
{
    /// <summary>
    /// The identity providers that users sign in with.
    /// </summary>
    public class IdentityProviderApi : ApiBase
    {
        public IdentityProviderApi(string basePath) : base(basePath) { }

        /// <summary>
        /// The federated identity provider of the e-mail address's domain.
        /// </summary>
        public Task<FederatedIdentityProviderResult> IdentityProviderFederatedIdentityProviderGetAsync(string email)
        {
            return GetAsync<FederatedIdentityProviderResult>("/api/IdentityProvider/FederatedIdentityProvider?email=" + Uri.EscapeDataString(email ?? string.Empty));
        }
    }
}
