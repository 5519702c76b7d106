// Stand-in for the synchronization cloud (prefix /sync): REST under /sync/api/v1 and /sync/api/v2 that keeps
// what the program sends and gives it back, and the SignalR hub /sync/companyHub.
// POST /sync/push/{event} sends its JSON body to every connected hub client as that event, so the handlers can be tried.
// GET api/v1/desktop/MxikPrefix/all answers the Mxik prefixes ({"title","value"}, one or a list) POSTed to that same
// path, inside the object the program reads ({"mxikList":[...]}).
using System.Text.Json;
using System.Text.Json.Nodes;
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
        const string mxik = "api/v1/desktop/MxikPrefix/all";
        app.MapGet("/sync/" + mxik, () => Results.Json(new JsonObject
        {
            ["mxikList"] = new JsonArray(store.Get(mxik).SelectMany(n => n is JsonArray list ? list.ToArray() : new[] { n }).Select(n => n?.DeepClone()).ToArray())
        }));
        store.MapEcho(app.MapGroup("/sync"));
    }
}
