using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelviTro.NSwag;

namespace VelviTro.Dash.B2C.TokenExchange.ClientSdk
{
    /// <summary>
    /// The identity provider of a domain, as the token-exchange service knows it: the domain hint of its sign-in page.
    /// </summary>
    public class FederatedIdentityProvider
    {
        [JsonProperty("azureB2CDomainHint")]
        public string AzureB2CDomainHint { get; set; }
    }

    /// <summary>
    /// Asks the token-exchange service for the federated identity provider of an e-mail address.
    /// </summary>
    public class IdentityProviderClient : NSwagClientBase
    {
        public IdentityProviderClient(NSwagClientContext clientContext) : base(clientContext) { }

        public async Task<FederatedIdentityProvider> GetFederatedIdentityProviderAsync(string emailAddress)
        {
            INSwagHttpClient client = await CreateHttpClientAsync(CancellationToken.None).ConfigureAwait(false);
            using (HttpRequestMessage request = await CreateHttpRequestMessageAsync(CancellationToken.None).ConfigureAwait(false))
            {
                request.Method = HttpMethod.Get;
                request.RequestUri = new Uri(BaseUrl.TrimEnd('/') + "/api/IdentityProvider?emailAddress=" + Uri.EscapeDataString(emailAddress ?? string.Empty), UriKind.Absolute);
                HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<FederatedIdentityProvider>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }
}
