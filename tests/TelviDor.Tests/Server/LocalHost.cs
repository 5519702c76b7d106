/*
 * Runs a small HTTP server on a loopback port for tests. The constructor reserves a free port,
 * starts an HttpListener on it, and answers requests on a background loop with the given handler.
 * Json builds handler answers, and as an IHttpClientFactory the class hands out clients aimed at
 * the same Url. Dispose stops the listener, which also ends the loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace TelviDor.Tests.Server
{
    /// <summary>
    /// An outside host for a test, on a free loopback port: each request is answered by the handler from the
    /// request and its body. Clients gives the server's named HTTP clients pointed at it.
    /// </summary>
    internal sealed class LocalHost : IDisposable, IHttpClientFactory
    {
        private readonly HttpListener _listener = new();

        public string Url { get; }

        public LocalHost(Func<HttpListenerRequest, string, (int Status, string Type, byte[] Body)> answer)
        {
            // Port 0 lets the system pick a free port, which is released at once so the
            // HttpListener prefix can use that fixed port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // One request is handled at a time; once Dispose stops the listener, GetContextAsync
            // throws and the loop returns.
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); } catch { return; }
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        // The whole body is read as text before the handler runs.
                        var body = await reader.ReadToEndAsync();
                        var (status, type, bytes) = Answer(answer, context.Request, body);
                        context.Response.StatusCode = status;
                        context.Response.ContentType = type;
                        await context.Response.OutputStream.WriteAsync(bytes);
                        context.Response.Close();
                    }
                }
            });
        }

        private static (int, string, byte[]) Answer(Func<HttpListenerRequest, string, (int, string, byte[])> answer, HttpListenerRequest request, string body)
        {
            // A handler that throws produces a 500 with the exception text, so the client still
            // gets an answer and the loop goes on.
            try { return answer(request, body); }
            catch (Exception e) { return (500, "text/plain", Encoding.UTF8.GetBytes(e.ToString())); }
        }

        public static (int, string, byte[]) Json(object value, int status = 200) =>
            (status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));

        /// <summary>
        /// Every name gets a new client based on Url.
        /// </summary>
        public HttpClient CreateClient(string name) => new() { BaseAddress = new Uri(Url) };

        public void Dispose() => _listener.Stop();
    }
}
