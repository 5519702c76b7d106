// Stand-in for the Yumio courier service as the synchronization cloud relays it (prefix /sync/api/v1/desktop/yumio).
// Answers in its envelope {Error, ErrorCode, Value} (no Error means success). The delivery price is computed from the
// address sent: 5000 plus 2000 per started kilometre from the restaurant (Courier.Origin); an address without
// coordinates is refused. POST create keeps the order under a new online id and answers it with the price and the sum
// of its items; POST update?onlineOrderId= keeps the address and items sent in place of a kept order's and answers it
// priced again the same way; POST cancel?onlineOrderId= cancels a kept order (both 404 for an unknown one). GET on the
// prefix lists them.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Yumio
{
    public static void MapYumio(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var orders = new ConcurrentDictionary<int, JsonObject>();
        const string path = "/sync/api/v1/desktop/yumio";
        IResult Answer(JsonNode value, string error = null) => Results.Json(new JsonObject { ["Error"] = error, ["ErrorCode"] = error == null ? 0 : 400, ["Value"] = value });

        app.MapPost(path + "/evaluate", async (HttpRequest request) =>
        {
            var to = (await Store.ReadBody(request))?["AddressTo"];
            var km = Courier.Kilometres(to?["latitude"], to?["longitude"]);
            return km == null ? Answer(null, "address without coordinates") : Answer(new JsonObject { ["DeliveringPrice"] = Courier.Price(km.Value) });
        });
        app.MapPost(path + "/create", async (HttpRequest request) =>
        {
            var order = (JsonObject)await Store.ReadBody(request);
            var km = Courier.Kilometres(order);
            if (km == null) return Answer(null, "address without coordinates");
            var id = store.NextId();
            var price = Courier.Price(km.Value);
            order["Created"] = new JsonObject
            {
                ["OnlineOrderId"] = id, ["ExternalId"] = Guid.NewGuid().ToString(), ["OrderUuid"] = Guid.NewGuid().ToString(),
                ["Status"] = "created", ["YumioOrderNumber"] = $"Y-{id}", ["DeliveryPrice"] = price, ["Stage"] = 2, // 0 canceled, 1 failed
                ["TotalSum"] = price + Courier.ItemSum(order)
            };
            orders[id] = order;
            return Answer(order["Created"].DeepClone());
        });
        app.MapPost(path + "/cancel", (int onlineOrderId) =>
        {
            if (!orders.TryGetValue(onlineOrderId, out var order)) return Results.NotFound();
            order["Created"]!["Status"] = "canceled";
            order["Created"]["Stage"] = 0;
            return Answer(null);
        });
        app.MapPost(path + "/update", async (int onlineOrderId, HttpRequest request) =>
        {
            if (!orders.TryGetValue(onlineOrderId, out var kept)) return Results.NotFound();
            var order = (JsonObject)await Store.ReadBody(request);
            var km = Courier.Kilometres(order);
            if (km == null) return Answer(null, "address without coordinates");
            var price = Courier.Price(km.Value);
            order["Created"] = kept["Created"]!.DeepClone();
            order["Created"]["DeliveryPrice"] = price;
            order["Created"]["TotalSum"] = price + Courier.ItemSum(order);
            orders[onlineOrderId] = order;
            return Answer(order["Created"].DeepClone());
        });
        app.MapGet(path, () => Results.Json(new JsonArray(orders.Values.Select(t => t.DeepClone()).ToArray())));
    }
}
