// Stand-in for DorroRa, the worker payment service (prefix /dorrora): POST WorkerPaymentOrder/ keeps a worker's payment
// for an order (a second POST for the same OrderId replaces it), DELETE WorkerPaymentOrder/by-order-id/{id} removes it
// (404 if none), GET WorkerPaymentOrder/ lists them. GET worker/external answers the workers a try POSTed to that path.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class DorroRa
{
    public static void MapDorroRa(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var payments = new ConcurrentDictionary<long, JsonNode>();
        app.MapPost("/dorrora/WorkerPaymentOrder", async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            if (body?["OrderId"] is not JsonValue orderId) return Results.BadRequest("no OrderId");
            payments[FiscalRegister.Num(orderId)] = body;
            return Results.Json(body);
        });
        app.MapDelete("/dorrora/WorkerPaymentOrder/by-order-id/{id:long}", (long id) =>
            payments.TryRemove(id, out _) ? Results.Ok() : Results.NotFound());
        app.MapGet("/dorrora/WorkerPaymentOrder", () => Results.Json(new JsonArray(payments.Values.Select(n => n.DeepClone()).ToArray())));
        app.MapPost("/dorrora/worker/external", async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            foreach (var worker in body is JsonArray list ? list.ToArray() : new[] { body }) store.Add("dorrora/worker/external", worker?.DeepClone());
            return Results.Ok();
        });
        app.MapGet("/dorrora/worker/external", () => Results.Json(new JsonArray(store.Get("dorrora/worker/external").Select(n => n?.DeepClone()).ToArray())));
    }
}
