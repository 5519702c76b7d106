// Stand-in for the synchronization cloud (prefix /sync): REST under /sync/api/v1 and /sync/api/v2 that keeps
// what the program sends and gives it back, and the SignalR hub /sync/companyHub.
// POST /sync/push/{event} sends its JSON body to every connected hub client as that event, so the handlers can be tried.
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace TelviDor.Stubs;

public class CompanyHub : Hub
{
}

public static class Sync
{
    public static void MapSync(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        app.MapHub<CompanyHub>("/sync/companyHub");
        app.MapPost("/sync/push/{eventName}", async (string eventName, JsonElement body, IHubContext<CompanyHub> hub) =>
        {
            await hub.Clients.All.SendAsync(eventName, body);
            return Results.Ok();
        });
        store.MapEcho(app.MapGroup("/sync"));
    }
}
