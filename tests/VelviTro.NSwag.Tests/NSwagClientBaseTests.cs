/*
 * Checks the NSwag client base against a local HttpListener. A free port is found by binding a
 * TcpListener to port 0 and releasing it. A background task then answers exactly two requests: 200
 * with "ok", or 500 with an error body for /fail. ProbeClient uses the base the way generated
 * clients do, sends both requests and returns either the body or the decoded error id. The last
 * Authorization header the server saw must carry the context's token as a bearer token.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using VelviTro.NSwag;
using Xunit;

namespace VelviTro.NSwag.Tests
{
    public class NSwagClientBaseTests
    {
        /// <summary>A client as NSwag generates them on this base: one GET that reads the error body on failure.</summary>
        private class ProbeClient : NSwagClientBase
        {
            public ProbeClient(NSwagClientContext context) : base(context) { }

            public async Task<string> GetAsync(string path)
            {
                var client = await CreateHttpClientAsync(CancellationToken.None);
                using (var request = await CreateHttpRequestMessageAsync(CancellationToken.None))
                {
                    request.Method = HttpMethod.Get;
                    request.RequestUri = new Uri(BaseUrl + path);
                    // ResponseContentRead buffers the whole body before SendAsync returns.
                    var response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
                    var body = await response.Content.ReadAsStringAsync();
                    return response.IsSuccessStatusCode ? body : "error " + ErrorResponseUtils.DecodeErrorID(body);
                }
            }
        }

        [Fact]
        public async Task RequestCarriesTheBearerTokenAndTheErrorIdIsRead()
        {
            // Port 0 lets the system pick a free port, which is released at once so HttpListener
            // can take it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();

            using (var listener = new HttpListener())
            {
                // HttpListener prefixes must end with a slash.
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                string seenAuthorization = null;
                var serve = Task.Run(() =>
                {
                    // Two requests, one for each GetAsync call below; a third call would never be
                    // answered, and fewer calls would leave serve waiting.
                    for (int i = 0; i < 2; i++)
                    {
                        var ctx = listener.GetContext();
                        // This is overwritten on each request, so after both it holds the header
                        // of the /fail request.
                        seenAuthorization = ctx.Request.Headers["Authorization"];
                        bool fail = ctx.Request.Url.AbsolutePath == "/fail";
                        ctx.Response.StatusCode = fail ? 500 : 200;
                        // Disposing the writer closes the output stream, which ends the response
                        // the client is waiting for.
                        using (var w = new StreamWriter(ctx.Response.OutputStream))
                            w.Write(fail ? "{\"ErrorID\":\"E-42\"}" : "ok");
                    }
                });

                var probe = new ProbeClient(new NSwagClientContext("http://127.0.0.1:" + port, "tok123"));
                Assert.Equal("ok", await probe.GetAsync("/ok"));
                Assert.Equal("error E-42", await probe.GetAsync("/fail"));
                // Awaiting the server task surfaces its exceptions and ensures seenAuthorization
                // is written before it is read.
                await serve;
                Assert.Equal("Bearer tok123", seenAuthorization);
            }
        }
    }
}
