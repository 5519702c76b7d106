// Stand-in for the synchronization cloud (prefix /sync): REST under /sync/api/v1 and /sync/api/v2 that keeps
// what the program sends and gives it back, and the SignalR hub /sync/companyHub.
// POST /sync/push/{event} sends its JSON body to every connected hub client as that event, so the handlers can be tried.
// GET api/v1/desktop/MxikPrefix/all answers the Mxik prefixes ({"title","value"}, one or a list) POSTed to that same
// path, inside the object the program reads ({"mxikList":[...]}).
// Read back in the shapes the program reads, from the latest body kept per SyncId (else Id):
// - GET api/v1/category/v2 (the menu): Categories, Products and Printers sent to api/v1/category, product, printerPlace;
//   GET api/v1/SynchronizationMenu/by-product?p=..: the products of those ids (Id or ArticulId) and their categories;
// - GET api/v1/desktop/hall/: Halls, Tables, HallLayouts and the global setting sent to api/v1/hall, table, hallLayout,
//   halllayout/setting.
// Call-centre orders, api/v2/call-center-order ({Success, Value, Error}; an unknown id gets Success false):
// POST keeps the order under a new id (Value.OrderId), PUT {id} replaces it (pending again), PUT {id}/accept keeps the
// food point's answer, PUT {id}/cancel marks it canceled, GET {id}/status?version= answers Pending until an answer for
// that version came, then OK with its order number or Rejected with its error; GET filter/ pages the kept orders by
// order number and customer phone (with or without a leading '+').
// PUT api/v1/callCenterOrder/assign-courier and unassign-courier keep the courier's orders sent (a GET gives them back)
// and answer {Success: true}.
// The lists the program reads (api/v1/worker/, paymentMethod/list, ...) answer an array of what was sent there, also
// when one item was sent.
using System.Collections.Concurrent;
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

        JsonArray Latest(string key, Action<JsonNode> complete = null) => new(store.Get("api/v1/" + key).OfType<JsonObject>()
            .GroupBy(t => (t["SyncId"] ?? t["Id"])?.ToJsonString()).Select(g => { var node = g.Last().DeepClone(); complete?.Invoke(node); return node; }).ToArray());
        // What the menu's product needs beyond the product the program sends.
        static void Product(JsonNode p) { p["PrintersId"] ??= new JsonArray(); p["WarehouseId"] ??= 0; }
        app.MapGet("/sync/api/v1/category/v2", () => Results.Json(new JsonObject
        {
            ["Categories"] = Latest("category"),
            ["Products"] = Latest("product", Product),
            ["Printers"] = Latest("printerPlace"),
            ["FavouriteProducts"] = new JsonArray()
        }));
        app.MapGet("/sync/api/v1/SynchronizationMenu/by-product", (int[] p) =>
        {
            var products = Latest("product", Product)
                .Where(t => p.Contains((int)t["Id"]) || p.Contains((int?)t["ArticulId"] ?? 0)).Select(t => t.DeepClone()).ToArray();
            var categories = products.Select(t => t["ProductCategorySyncId"]?.ToJsonString()).ToHashSet();
            return Results.Json(new JsonObject
            {
                ["Categories"] = new JsonArray(Latest("category").Where(t => categories.Contains(t["SyncId"]?.ToJsonString())).Select(t => t.DeepClone()).ToArray()),
                ["Products"] = new JsonArray(products), ["Printers"] = new JsonArray(), ["FavouriteProducts"] = new JsonArray()
            });
        });
        app.MapGet("/sync/api/v1/desktop/hall", () => Results.Json(new JsonObject
        {
            ["Halls"] = Latest("hall"),
            ["Tables"] = Latest("table"),
            ["HallLayouts"] = Latest("hallLayout"),
            ["HallLayoutGlobalSetting"] = store.Get("api/v1/halllayout/setting").LastOrDefault()?.DeepClone()
        }));

        var orders = new ConcurrentDictionary<int, JsonObject>();
        const string path = "/sync/api/v2/call-center-order";
        IResult Answer(int id, JsonNode value = null) => orders.ContainsKey(id)
            ? Results.Json(new JsonObject { ["Success"] = true, ["Value"] = value ?? new JsonObject { ["OrderId"] = id } })
            : Results.Json(new JsonObject { ["Success"] = false, ["ErrorCode"] = 404, ["Error"] = $"order {id} not found" });
        async Task<IResult> Keep(int id, HttpRequest request)
        {
            var order = (JsonObject)await Store.ReadBody(request);
            order["Id"] = id;
            orders[id] = order;
            return Answer(id);
        }
        app.MapPost(path, (HttpRequest request) => Keep(store.NextId(), request));
        app.MapPut(path + "/{id:int}", (int id, HttpRequest request) => orders.ContainsKey(id) ? Keep(id, request) : Task.FromResult(Answer(id)));
        app.MapPut(path + "/{id:int}/{action:regex(^(accept|cancel)$)}", async (int id, string action, HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            if (orders.TryGetValue(id, out var order)) order[action == "accept" ? "Answer" : "Canceled"] = body;
            return Answer(id, new JsonObject());
        });
        app.MapGet(path + "/{id:int}/status", (int id, int version) =>
        {
            var answer = orders.TryGetValue(id, out var order) ? order["Answer"] : null;
            var answered = answer != null && (int)answer["Version"] >= version;
            var status = !answered ? 0 : (bool)answer["Success"] ? 4 : 2;
            return Answer(id, new JsonObject
            {
                ["OrderNumber"] = answered ? answer["OrderNumber"]?.DeepClone() : null,
                ["Status"] = status,
                ["ErrorData"] = status == 2 ? new JsonObject { ["Error"] = answer["ErrorMessage"]?.DeepClone(), ["ErrorCode"] = answer["ErrorCode"]?.DeepClone() } : null
            });
        });
        app.MapGet(path + "/filter", (int pageSize, int page, string orderNumber, string customerPhoneNumber) =>
        {
            var found = orders.Values.Where(t => string.IsNullOrEmpty(orderNumber) || (string)t["OrderNumber"] == orderNumber)
                .Where(t => string.IsNullOrEmpty(customerPhoneNumber) || ((string)t["Customer"]?["PhoneNumber"] ?? "").TrimStart('+').Contains(customerPhoneNumber.Trim().TrimStart('+')))
                .OrderByDescending(t => (int)t["Id"]).ToList();
            var size = Math.Max(pageSize, 1);
            return Results.Json(new JsonObject
            {
                ["Items"] = new JsonArray(found.Skip((Math.Max(page, 1) - 1) * size).Take(size).Select(t => (JsonNode)new JsonObject
                {
                    ["OrderId"] = (int)t["Id"],
                    ["OrderNumber"] = t["OrderNumber"]?.DeepClone(),
                    ["CustomerPhoneNumber"] = t["Customer"]?["PhoneNumber"]?.DeepClone(),
                    ["CustomerAddress"] = t["CustomerAddress"]?["Address"]?.DeepClone(),
                    ["Total"] = t["PayedTotal"]?.DeepClone(),
                    ["OrderCreatedAt"] = t["CreatedAt"]?.DeepClone()
                }).ToArray()),
                ["items_count"] = found.Count,
                ["pages_count"] = (found.Count + size - 1) / size
            });
        });
        app.MapPut("/sync/api/v1/callCenterOrder/{action:regex(^(assign|unassign)-courier$)}", async (string action, HttpRequest request) =>
        {
            store.Add("api/v1/callCenterOrder/" + action, await Store.ReadBody(request));
            return Results.Json(new JsonObject { ["Success"] = true });
        });
        store.MapEcho(app.MapGroup("/sync"), "api/v1/worker", "api/v1/worker/all-dto", "api/v1/category", "api/v1/paymentMethod/list",
            "api/v1/paymentTransactionCategory/list", "api/v1/ingredientCategory/list", "api/v1/ingredient/list2", "api/v1/recipe/list",
            "api/v1/unitType/list", "api/v1/company/connections", "api/v1/desktop/cancelReason/all");
    }
}
