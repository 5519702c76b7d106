// Stand-in for the PlayMobile SMS gateway (prefix /sms): POST to the base URL with Basic auth and {"messages": [...]}
// keeps the messages and answers 200 (401 without Basic credentials); GET /sms/messages gives them back.
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Sms
{
    public static void MapSms(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        app.MapPost("/sms", async (HttpRequest request) =>
        {
            if (!request.Headers.Authorization.ToString().StartsWith("Basic ")) return Results.Unauthorized();
            if ((await Store.ReadBody(request))?["messages"] is not JsonArray messages) return Results.BadRequest("no messages");
            foreach (var message in messages) store.Add("sms/messages", message?.DeepClone());
            return Results.Ok();
        });
        app.MapGet("/sms/messages", () => Results.Json(new JsonArray(store.Get("sms/messages").Select(n => n?.DeepClone()).ToArray())));
    }
}
