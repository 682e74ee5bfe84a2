using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelviTro.NSwag
{
    /// <summary>
    /// The HTTP sender that NSwag clients use: the shared one by default, or one handed in through <see cref="NSwagClientContext"/>.
    /// </summary>
    public interface INSwagHttpClient
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
    }
}
