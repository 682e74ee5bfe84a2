/*
 * Immutable client settings: base URL, an optional bearer token and an optional HTTP client, all
 * fixed by the constructors.
 */
using System.Net.Http;

namespace VelviTro.NSwag
{
    public class NSwagClientContext
    {
        public NSwagClientContext(string baseUrl)
            : this(baseUrl, token: null, useHttpClient: null) { }


        public NSwagClientContext(string baseUrl, string token)
            : this(baseUrl, token, useHttpClient: null) { }


        /// <summary>
        /// The shorter constructors chain here, passing null for whatever they omit. A null token
        /// means no Authorization header, and a null client means the shared default.
        /// </summary>
        public NSwagClientContext(string baseUrl, string token, INSwagHttpClient useHttpClient)
        {
            BaseUrl = baseUrl;
            Token = token;
            UseHttpClient = useHttpClient;
        }

        public string BaseUrl
        {
            get;
            private set;
        }


        public string Token
        {
            get;
            private set;
        }

        public INSwagHttpClient UseHttpClient
        {
            get;
            private set;
        }
    }
}
