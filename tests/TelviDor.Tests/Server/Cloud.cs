/*
 * Serves a local HTTP endpoint whose replies come from a callback. For the object's lifetime, it
 * also points the synchronization URL in the shared configuration at that endpoint.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace TelviDor.Tests.Server
{
    /// <summary>
    /// The synchronization cloud for one test: answers what answer gives for a path (404 for null) and keeps
    /// the requests; SynchronizationOption:Url points at it until disposed.
    /// </summary>
    internal sealed class Cloud : IAsyncDisposable
    {
        private readonly LocalHost _host;
        private readonly IConfiguration _configuration;
        private readonly string _url;
        public List<(string Path, JObject Body)> Requests { get; } = new();

        public Cloud(IServiceProvider services, Func<string, JObject, object> answer)
        {
            _host = new LocalHost((request, text) =>
            {
                // Bodies that do not start with a brace, such as empty text or arrays, reach
                // answer as an empty object.
                var body = text.StartsWith('{') ? JObject.Parse(text) : new JObject();
                var value = answer(request.Url!.AbsolutePath, body);
                if (value == null) return (404, "application/json", Array.Empty<byte>());
                // Only answered requests are recorded, so a 404 leaves Requests unchanged.
                lock (Requests) Requests.Add((request.Url.AbsolutePath, body));
                return LocalHost.Json(value);
            });
            _configuration = services.GetRequiredService<IConfiguration>();
            _url = _configuration["SynchronizationOption:Url"];
            _configuration["SynchronizationOption:Url"] = _host.Url + "api/v1/";
        }

        public ValueTask DisposeAsync()
        {
            // Puts back the URL read at construction, so overlapping instances must be disposed in
            // reverse order.
            _configuration["SynchronizationOption:Url"] = _url;
            _host.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
