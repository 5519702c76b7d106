using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.Pages;
using TelviDor.WebApi.Pages.Models;
using TelviDor.WebApi.Services;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The jobs that ask the panel (the update server; a panel here, reached through the
    // server's named HTTP clients): the terminal update check and the database page.
    [Collection("server")]
    public class PanelJobTests(ServerFixture fixture)
    {
        private static readonly (int, string, byte[]) NotFound = (404, "text/plain", Array.Empty<byte>());

        // With a server key in the registry (read, sent to the panel, not verified here), the check gives the client
        // patch the panel serves and keeps its zip for the terminals.
        [Fact]
        public async Task TerminalUpdateCheck_GivesAndKeepsTheClientPatchOfThePanel()
        {
            var zip = Encoding.UTF8.GetBytes("PK client 2.0.7");
            using var panel = new LocalHost((request, _) => request.Url!.PathAndQuery switch
            {
                "/software/last-patch/?patch_type=client&key=made-up-key" =>
                    LocalHost.Json(new { id = 7, patch_version = "2.0.7", files = "patches/client/2.0.7.zip", software_type = "client" }),
                "/patches/client/2.0.7.zip" => (200, "application/zip", zip),
                _ => NotFound
            });
            var registry = Environment.GetEnvironmentVariable("TELVIDOR_REGISTRY_FILE")!;
            var saved = await File.ReadAllTextAsync(registry);
            var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(saved)!;
            values[ReestrConstants.ServerKey] = "made-up-key";
            await File.WriteAllTextAsync(registry, JsonConvert.SerializeObject(values));
            try
            {
                using var scope = fixture.CreateScope();
                var updater = ActivatorUtilities.CreateInstance<TerminalUpdater>(scope.ServiceProvider, (IHttpClientFactory)panel);
                var result = await ActivatorUtilities.CreateInstance<TerminalUpdaterController>(scope.ServiceProvider, (ITerminalUpdater)updater).DownloadUpdate();

                var info = ((Result<ClientPatchLoadedInfo>)Assert.IsType<OkObjectResult>(result).Value!).Value;
                Assert.Equal(("2.0.7", "/files/updates/2.0.7/update.zip"), (info.Version, info.Url));
                Assert.Equal(zip, await File.ReadAllBytesAsync(scope.ServiceProvider.GetRequiredService<IUpdateStorageService>().GetTerminalZipPath("2.0.7")));
            }
            finally
            {
                await File.WriteAllTextAsync(registry, saved);
            }
        }

        // The page clears the data only when the panel accepts the user name and password typed in it. The clearing
        // runs in a transaction that the test undoes (the database is shared).
        [Fact]
        public async Task DatabaseOperation_ClearsTheTables_OnlyWithTheUserAndPasswordThePanelAccepts()
        {
            var accepted = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("support:secret"));
            using var panel = new LocalHost((request, _) =>
                request.Url!.AbsolutePath != "/organization/create-clear-database-action-log/" ? NotFound
                : request.Headers["Authorization"] == accepted ? LocalHost.Json(new { message = "ok" }) : LocalHost.Json(new { detail = "refused" }, 403));

            async Task<(object, int)> Post(string password)
            {
                using var scope = fixture.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
                await using var transaction = await db.Database.BeginTransactionAsync();
                var page = ActivatorUtilities.CreateInstance<DatabaseOperationModel>(scope.ServiceProvider, (IHttpClientFactory)panel);
                page.PageContext = new PageContext { HttpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider } };
                await page.OnPostAsync(new AuthorizationModel { UserName = "support", Password = password });
                return (page.TempData["Success"], await db.Orders.IgnoreQueryFilters().CountAsync() + await db.Workers.IgnoreQueryFilters().CountAsync());
            }

            var (refused, rowsLeft) = await Post("wrong");
            Assert.Equal(0, refused);
            Assert.NotEqual(0, rowsLeft);
            Assert.Equal(((object)1, 0), await Post("secret"));
        }
    }
}
