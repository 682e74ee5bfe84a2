/*
 * Sends authenticated GET requests to the identity service for the Api subclasses, which pass a
 * path and query starting with '/'. Configuration holds the bearer token that GetAsync attaches
 * when it is not empty; the JSON body of the answer becomes T, and a status outside 2xx raises
 * HttpRequestException carrying the status code and body.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelviTro.NSwag;

namespace TORRERIO.IdentityServices.ClientSdk.Api
{
    /// <summary>
    /// The settings of a client of the identity service: the bearer token that its requests carry.
    /// </summary>
    public class Configuration
    {
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// A client of the identity service at a base address: sends GET requests and reads their JSON answers.
    /// </summary>
    public abstract class ApiBase : NSwagClientBase
    {
        protected ApiBase(string basePath) : base(new NSwagClientContext(basePath))
        {
            // Created here so that a request made before any token is set goes out without an
            // Authorization header instead of failing.
            Configuration = new Configuration();
        }

        public Configuration Configuration { get; set; }

        protected async Task<T> GetAsync<T>(string pathAndQuery)
        {
            INSwagHttpClient client = await CreateHttpClientAsync(CancellationToken.None).ConfigureAwait(false);
            using (HttpRequestMessage request = await CreateHttpRequestMessageAsync(CancellationToken.None).ConfigureAwait(false))
            {
                request.Method = HttpMethod.Get;
                request.RequestUri = new Uri(BaseUrl.TrimEnd('/') + pathAndQuery, UriKind.Absolute);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                if (!string.IsNullOrEmpty(Configuration.AccessToken))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Configuration.AccessToken);
                HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None).ConfigureAwait(false);
                // The body is read before the status check so that the error message can quote it.
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(string.Format("The identity service answered {0}: {1}", (int)response.StatusCode, body));
                return JsonConvert.DeserializeObject<T>(body);
            }
        }
    }
}
