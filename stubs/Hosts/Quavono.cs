// Stand-in for Quavono payments as the synchronization cloud relays them (prefix /sync/api/v1/order). Answers
// {Success, Error, ErrorCode, Value, ErrorData: {Code, Details}}.
// POST quavono keeps a Quavono order for the order sent (its id in the cloud: the order's ArticulId, a new one when it
// has none) with the order's Total as its amount and a checkout link /sync/quavono/{id}; POST quavono/pay
// ({SynchronizationOrderId, OTP}) pays it, POST quavono/create-and-pay/ ({Order, OTP}) keeps the order and pays it.
// A payment needs an OTP and an order neither paid nor canceled. GET {id}/quavono/status/ reports it unpaid until a
// payment came, paid after, canceled after PUT {id}/quavono/cancel/; POST {id}/quavono/send-sms/ keeps the SMS (the
// order's customer phone and the link); PUT quavono/{EvnovikOrderId}/payment-accept marks the payment accepted.
// GET on the checkout link gives the Quavono order back; a POST on it pays it as the customer does and sends the hub
// event QuavonoOrderPayed. GET quavono lists them.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

namespace TelviDor.Stubs;

public static class Quavono
{
    public static void MapQuavono(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var orders = new ConcurrentDictionary<int, JsonObject>();
        const string path = "/sync/api/v1/order";
        IResult Answer(JsonNode value, string error = null, int code = 400) => Results.Json(new JsonObject
        {
            ["Success"] = error == null, ["Error"] = error, ["ErrorCode"] = error == null ? 0 : code, ["Value"] = value,
            ["ErrorData"] = error == null ? null : new JsonObject { ["Code"] = code.ToString(), ["Details"] = error }
        });
        JsonObject Find(int id) => orders.TryGetValue(id, out var order) ? order : null;
        JsonObject Keep(JsonNode sent, HttpRequest request)
        {
            var id = (int?)sent?["ArticulId"] is > 0 and int known ? known : store.NextId();
            return orders[id] = new JsonObject
            {
                ["SynchronizationOrderId"] = id, ["EvnovikOrderId"] = id.ToString(), ["QuavonoOrderId"] = Guid.NewGuid().ToString(),
                ["CheckoutUrl"] = $"{request.Scheme}://{request.Host}/sync/quavono/{id}", ["Amount"] = sent?["Total"]?.DeepClone(),
                ["Canceled"] = false, ["Accepted"] = false, ["Payment"] = null, ["Sms"] = new JsonArray(), ["Order"] = sent?.DeepClone()
            };
        }
        static string Refusal(JsonObject order, string otp) => string.IsNullOrWhiteSpace(otp) ? "no OTP" : order == null ? "order not found"
            : (bool)order["Canceled"] ? "order canceled" : order["Payment"] != null ? "order already paid" : null;
        JsonObject Pay(JsonObject order, string by) => (JsonObject)(order["Payment"] = new JsonObject
        {
            ["payment_id"] = store.NextId(), ["payment_system"] = "Quavono", ["card_type"] = null, ["payment_time"] = DateTime.Now,
            ["transaction"] = Guid.NewGuid().ToString(), ["amount"] = order["Amount"]?.DeepClone(), ["by"] = by
        });

        app.MapPost(path + "/quavono", async (HttpRequest request) =>
        {
            var order = Keep(await Store.ReadBody(request), request);
            return Answer(new JsonObject
            {
                ["EvnovikOrderId"] = order["EvnovikOrderId"]?.DeepClone(), ["QuavonoOrderId"] = order["QuavonoOrderId"]?.DeepClone(),
                ["CheckoutUrl"] = order["CheckoutUrl"]?.DeepClone(), ["SynchronizationOrderId"] = order["SynchronizationOrderId"]?.DeepClone()
            });
        });
        app.MapPost(path + "/quavono/pay", async (HttpRequest request) =>
        {
            var sent = await Store.ReadBody(request);
            var order = Find((int?)sent?["SynchronizationOrderId"] ?? 0);
            var refusal = Refusal(order, (string)sent?["OTP"]);
            return refusal != null
                ? Answer(new JsonObject { ["Error"] = new JsonObject { ["Code"] = "400", ["Details"] = refusal } }, refusal)
                : Answer(new JsonObject { ["Data"] = Pay(order, (string)sent["OTP"]).DeepClone() });
        });
        app.MapPost(path + "/quavono/create-and-pay", async (HttpRequest request) =>
        {
            var sent = await Store.ReadBody(request);
            var order = Keep(sent?["Order"], request);
            var refusal = Refusal(order, (string)sent?["OTP"]);
            if (refusal != null) return Answer(null, refusal);
            var payment = Pay(order, (string)sent["OTP"]);
            return Answer(new JsonObject
            {
                ["QuavonoOrderId"] = order["QuavonoOrderId"]?.DeepClone(), ["EvnovikOrderId"] = order["EvnovikOrderId"]?.DeepClone(),
                ["CheckoutUrl"] = order["CheckoutUrl"]?.DeepClone(), ["Transaction"] = payment["transaction"]?.DeepClone(),
                ["OrderId"] = order["SynchronizationOrderId"]?.DeepClone(), ["PaymentId"] = payment["payment_id"]?.DeepClone(),
                ["PaymentSystem"] = payment["payment_system"]?.DeepClone(), ["PaymentTime"] = payment["payment_time"]?.DeepClone(),
                ["PaymentStatus"] = "success"
            });
        });
        app.MapGet(path + "/{id:int}/quavono/status", (int id) => Find(id) is not { } order ? Answer(null, $"order {id} not found", 404)
            : Answer(new JsonObject
            {
                ["Canceled"] = order["Canceled"]?.DeepClone(), ["Paid"] = order["Payment"] != null, ["InProgress"] = false,
                ["Status"] = (bool)order["Canceled"] ? "canceled" : order["Payment"] != null ? "paid" : "created",
                ["PaymentSystem"] = order["Payment"]?["payment_system"]?.DeepClone(), ["PaymentTime"] = order["Payment"]?["payment_time"]?.DeepClone()
            }));
        app.MapPut(path + "/{id:int}/quavono/cancel", (int id) =>
        {
            if (Find(id) is not { } order) return Answer(null, $"order {id} not found", 404);
            if ((bool)order["Canceled"]) return Answer(null, "order already canceled");
            order["Canceled"] = true;
            return Answer(new JsonObject());
        });
        app.MapPost(path + "/{id:int}/quavono/send-sms", (int id) =>
        {
            if (Find(id) is not { } order) return Answer(null, $"order {id} not found", 404);
            order["Sms"]!.AsArray().Add(new JsonObject
            {
                ["Phone"] = order["Order"]?["Customer"]?["PhoneNumber"]?.DeepClone(), ["Link"] = order["CheckoutUrl"]?.DeepClone(), ["At"] = DateTime.Now
            });
            return Answer(null);
        });
        app.MapPut(path + "/quavono/{evnovikOrderId}/payment-accept", (string evnovikOrderId) =>
        {
            if (orders.Values.FirstOrDefault(t => (string)t["EvnovikOrderId"] == evnovikOrderId) is not { } order)
                return Answer(null, $"order {evnovikOrderId} not found", 404);
            order["Accepted"] = true;
            return Answer(null);
        });
        app.MapGet(path + "/quavono", () => Results.Json(new JsonArray(orders.Values.Select(t => t.DeepClone()).ToArray())));
        app.MapGet("/sync/quavono/{id:int}", (int id) => Find(id) is { } order ? Results.Json(order) : Results.NotFound());
        app.MapPost("/sync/quavono/{id:int}", async (int id, IHubContext<CompanyHub> hub) =>
        {
            var order = Find(id);
            var refusal = Refusal(order, "checkout link");
            if (refusal != null) return Answer(null, refusal);
            var payment = Pay(order, "checkout link");
            await hub.Clients.All.SendAsync("QuavonoOrderPayed", new JsonObject
            {
                ["EvnovikOrderId"] = order["EvnovikOrderId"]?.DeepClone(), ["QuavonoOrderId"] = order["QuavonoOrderId"]?.DeepClone(),
                ["CheckoutUrl"] = order["CheckoutUrl"]?.DeepClone(), ["Transaction"] = payment["transaction"]?.DeepClone(),
                ["TransactionTime"] = payment["payment_time"]?.DeepClone()
            });
            return Answer(payment.DeepClone());
        });
    }
}
