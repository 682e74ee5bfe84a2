/*
 * Adapts an HttpClient to INSwagHttpClient and passes each send straight through. Whether disposal
 * also disposes the wrapped HttpClient depends on the ownership flag given at construction.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelviTro.NSwag
{
    internal class NSwagHttpClient : INSwagHttpClient, IDisposable
    {
        private readonly bool _isHttpClientOwned;

        private HttpClient _httpClient;
        private bool _isDiposed;

        public NSwagHttpClient(HttpClient httpClient, bool takeOwnershipOfHttpClient)
        {
            _httpClient = httpClient;
            _isHttpClientOwned = takeOwnershipOfHttpClient;
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            return _httpClient.SendAsync(request, completionOption, cancellationToken);
        }

        public void Dispose()
        {
            // This flag makes every Dispose call after the first do nothing.
            if (!_isDiposed)
            {
                // A client that is not owned is left open, as the shared default in
                // NSwagClientBase is.
                if(_isHttpClientOwned && _httpClient != null)
                {
                    _httpClient.Dispose();
                    _httpClient = null;
                }

                _isDiposed = true;
            }
        }
    }
}
