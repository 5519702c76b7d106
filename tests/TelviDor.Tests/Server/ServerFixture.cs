using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Npgsql;
using TelviDor.WebApi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelviDor.Tests.Server
{
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>
    /// The whole server, in process on a free loopback port, as its own start builds it
    /// (AddServer/UseServer, scope and build validation on), over a fresh database that its
    /// migration hosted service migrates and seeds on start. The licence stays Expired.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        private const string Admin = "Host=localhost;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "telvidor_test_" + Guid.NewGuid().ToString("N");
        private readonly string _folder = Directory.CreateTempSubdirectory("telvidor-server-").FullName;
        private readonly string _workingFolder = Environment.CurrentDirectory;
        private WebApplication _app;

        public string ConnectionString => $"Server=localhost;port=5432;Database={_database};Uid=postgres;Pwd=postgres";
        public IServiceProvider Services => _app.Services;
        public HttpClient Client { get; private set; }

        public IServiceScope CreateScope() => Services.CreateScope();

        /// <summary>
        /// An action called as a request reaches it: the controller from a request scope (with the given services
        /// handed in besides), the request carrying the worker-id and terminal-id headers.
        /// </summary>
        public async Task<T> Call<TController, T>(Func<TController, Task<T>> action, int workerId = 1, string terminal = null, params object[] services) where TController : ControllerBase
        {
            using var scope = CreateScope();
            var controller = ActivatorUtilities.CreateInstance<TController>(scope.ServiceProvider, services);
            var context = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
            context.Request.Headers["worker-id"] = workerId.ToString();
            if (terminal != null) context.Request.Headers["terminal-id"] = terminal;
            controller.ControllerContext = new ControllerContext { HttpContext = context };
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
            return await action(controller);
        }

        public async Task InitializeAsync()
        {
            // What the server's Program does before Npgsql's first use (here, the next line).
            AppContext.SetSwitch("Npgsql.DisableDateTimeInfinityConversions", true);
            await Execute($"CREATE DATABASE \"{_database}\"");

            // The machine settings of a plain offline food point; no server key and no activation cipher.
            var registry = Path.Combine(_folder, "registry.json");
            File.WriteAllText(registry, JsonConvert.SerializeObject(new Dictionary<string, string> { ["OrgCode"] = "test", ["SyncType"] = "offline", ["SBV"] = "1.0.0.0" }));
            Environment.SetEnvironmentVariable("TELVIDOR_REGISTRY_FILE", registry);

            // The server's folder layout: its images go under wwwroot; it runs from its folder
            // (the backup job makes a folder beside it).
            Directory.CreateDirectory(Path.Combine(_folder, "wwwroot"));
            Environment.CurrentDirectory = _folder;
            // What the server's Program does before anything else.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(ServerStartup).Assembly.GetName().Name,
                ContentRootPath = _folder,
                Args = new[] { "--urls", "http://127.0.0.1:0" }
            });
            builder.Configuration.AddJsonFile(SettingsFile(), optional: false).AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:con"] = ConnectionString,
                ["Updates:RootPath"] = Path.Combine(_folder, "Updates"),
                ["Updates:UpdaterRootPath"] = Path.Combine(_folder, "UpdaterStorage")
            });
            builder.Host.UseDefaultServiceProvider(options => { options.ValidateScopes = true; options.ValidateOnBuild = true; });
            builder.Services.AddServer(builder.Configuration);

            _app = builder.Build();
            _app.UseServer();
            await _app.StartAsync();

            var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Client = new HttpClient { BaseAddress = new Uri(address) };
        }

        public async Task DisposeAsync()
        {
            Client?.Dispose();
            if (_app != null)
            {
                await _app.StopAsync();
                await _app.DisposeAsync();
            }
            Environment.CurrentDirectory = _workingFolder;
            NpgsqlConnection.ClearAllPools();
            await Execute($"DROP DATABASE IF EXISTS \"{_database}\" WITH (FORCE)");
            Directory.Delete(_folder, true);
        }

        private static async Task Execute(string sql)
        {
            await using var connection = new NpgsqlConnection(Admin);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand(sql, connection);
            await command.ExecuteNonQueryAsync();
        }

        private static string SettingsFile([CallerFilePath] string source = null) =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "../../../019_TelviDorWebApi/appsettings.json"));
    }
}
