/*
 * Base class for API clients that takes the base URL, the HTTP client and each request's auth
 * header from one context set at construction. Requests use the context's own client when it has
 * one, and otherwise a single client shared by every instance.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http;

namespace VelviTro.NSwag
{
    public class NSwagClientBase
    {
        public NSwagClientBase(NSwagClientContext clientContext)
        {
            ClientContext = clientContext;
        }

        public NSwagClientContext ClientContext
        {
            get;
            private set;
        }


        public string BaseUrl
        {
            get
            {
                return ClientContext.BaseUrl;
            }
        }

        protected Task<INSwagHttpClient> CreateHttpClientAsync(CancellationToken cancellationToken)
        {
            // A null context and a context without a client both fall back to the shared default.
            return Task.FromResult(ClientContext?.UseHttpClient ?? _defaultSharedHttpClient);
        }

        protected Task<HttpRequestMessage> CreateHttpRequestMessageAsync(CancellationToken cancellationToken)
        {
            // Add AuthenticationHeaderValue if the Token is available.
            var requestMessage = new HttpRequestMessage();
            if (ClientContext != null && ClientContext.Token != null)
            {
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", ClientContext.Token);
            }

            return Task.FromResult(requestMessage);
        }

        /// <summary>
        /// This field is static, so every instance reuses one HttpClient, and ownership is not
        /// taken, so disposing the wrapper leaves that HttpClient open.
        /// </summary>
        private static readonly INSwagHttpClient _defaultSharedHttpClient = new NSwagHttpClient(new System.Net.Http.HttpClient(), takeOwnershipOfHttpClient:false);
    }
}
