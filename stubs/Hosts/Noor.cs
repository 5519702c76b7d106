// Stand-in for the Noor courier service as the synchronization cloud relays it (prefix /sync/api/v1/desktop/noor).
// Answers {Success, Error, ErrorCode, Value}. The price and the times are computed from the delivery address sent:
// price 5000 plus 2000 per started kilometre from the restaurant (Courier.Origin), courier at the restaurant in 10
// minutes, at the customer 3 minutes per kilometre later; an address without coordinates is refused. POST create keeps
// the order under a new online id (stage Created); POST update?onlineOrderId= keeps the address, items and comments
// sent in place of a kept order's; GET detail?onlineOrderId= gives a kept order: its stage, the restaurant and the
// customer's address, the price of its address (Total and Order) and the sum of its items (Products), its distance in
// metres; POST cancel?onlineOrderId= cancels a kept order and POST reorder?onlineOrderId= puts a cancelled one back to
// stage Created. GET on the prefix lists them.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Noor
{
    public static void MapNoor(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        var orders = new ConcurrentDictionary<int, JsonObject>();
        const string path = "/sync/api/v1/desktop/noor";
        IResult Answer(JsonNode value, string error = null) =>
            Results.Json(new JsonObject { ["Success"] = error == null, ["Error"] = error, ["ErrorCode"] = error == null ? 0 : 400, ["Value"] = value });

        app.MapPost(path + "/evaluate", async (HttpRequest request) =>
        {
            var to = (await Store.ReadBody(request))?["DeliveryAddress"];
            var km = Courier.Kilometres(to?["Latitude"], to?["Longitude"]);
            if (km == null) return Answer(null, "address without coordinates");
            var now = DateTime.UtcNow;
            return Answer(new JsonObject
            {
                ["TotalDeliveryPrice"] = Courier.Price(km.Value), ["AdditionalFixedPrice"] = 0,
                ["EtaToPu"] = now.AddMinutes(10), ["EtaToDel"] = now.AddMinutes(10 + 3 * km.Value),
                ["OrderDistance"] = (int)(km.Value * 1000), ["DeadHeadDistance"] = 0, ["EvaluatedStage"] = 0
            });
        });
        app.MapPost(path + "/create", async (HttpRequest request) =>
        {
            var order = (JsonObject)await Store.ReadBody(request);
            if (Courier.Kilometres(order) == null)
                return Answer(null, "address without coordinates");
            var id = store.NextId();
            order["Created"] = new JsonObject { ["OnlineOrderId"] = id, ["Stage"] = 0, ["NoorOrderId"] = Guid.NewGuid().ToString(), ["NoorDisplayId"] = id.ToString(CultureInfo.InvariantCulture) };
            orders[id] = order;
            return Answer(order["Created"].DeepClone());
        });
        app.MapPost(path + "/cancel", (int onlineOrderId) =>
        {
            if (!orders.TryGetValue(onlineOrderId, out var order)) return Answer(null, $"order {onlineOrderId} not found");
            order["Created"]!["Stage"] = 3;
            return Answer(null);
        });
        app.MapPost(path + "/update", async (int onlineOrderId, HttpRequest request) =>
        {
            if (!orders.TryGetValue(onlineOrderId, out var kept)) return Answer(null, $"order {onlineOrderId} not found");
            var order = (JsonObject)await Store.ReadBody(request);
            if (Courier.Kilometres(order) == null)
                return Answer(null, "address without coordinates");
            order["Created"] = kept["Created"]!.DeepClone();
            orders[onlineOrderId] = order;
            return Answer(order["Created"].DeepClone());
        });
        app.MapGet(path + "/detail", (int onlineOrderId) =>
        {
            if (!orders.TryGetValue(onlineOrderId, out var order)) return Answer(null, $"order {onlineOrderId} not found");
            var destination = order["DeliveryAddress"]!.DeepClone();
            destination["Comment"] = order["CommentToDestination"]?.DeepClone();
            destination["Client"] = order["Client"]?.DeepClone();
            var km = Courier.Kilometres(order)!.Value;
            return Answer(new JsonObject
            {
                ["Id"] = onlineOrderId, ["DisplayId"] = onlineOrderId, ["Stage"] = order["Created"]!["Stage"]!.DeepClone(), ["PaymentType"] = order["PaymentType"]?.DeepClone(),
                ["Origin"] = new JsonObject
                {
                    ["Address"] = FormattableString.Invariant($"{Courier.OriginLatitude}, {Courier.OriginLongitude}"),
                    ["Comment"] = order["CommentToOrigin"]?.DeepClone(), ["Client"] = new JsonObject()
                },
                ["Destination"] = destination,
                ["Pricing"] = new JsonObject
                {
                    ["Total"] = Courier.Price(km), ["Order"] = Courier.Price(km),
                    ["Products"] = (int)Courier.ItemSum(order)
                },
                ["Distance"] = new JsonObject { ["Order"] = (int)(km * 1000) }
            });
        });
        app.MapPost(path + "/reorder", (int onlineOrderId) =>
        {
            if (!orders.TryGetValue(onlineOrderId, out var order)) return Answer(null, $"order {onlineOrderId} not found");
            if ((int)order["Created"]!["Stage"] == 0) return Answer(null, $"order {onlineOrderId} is not cancelled");
            order["Created"]["Stage"] = 0;
            return Answer(order["Created"].DeepClone());
        });
        app.MapGet(path, () => Results.Json(new JsonArray(orders.Values.Select(t => t.DeepClone()).ToArray())));
    }
}

// What both courier stand-ins compute from an address: the restaurant they start from and the price of the way.
public static class Courier
{
    public const double OriginLatitude = 41.311081, OriginLongitude = 69.240562;

    public static int Price(double kilometres) => 5000 + 2000 * (int)Math.Ceiling(kilometres);

    // Distance to an order's delivery address, and the sum of its items.
    public static double? Kilometres(JsonNode order) => Kilometres(order["DeliveryAddress"]?["Latitude"], order["DeliveryAddress"]?["Longitude"]);

    public static decimal ItemSum(JsonNode order) => order["Items"]?.AsArray().Sum(t => (decimal)t["Amount"]) ?? 0;

    // Straight-line (haversine) distance from the restaurant; null when a coordinate is missing or not a number
    // (sent as a number or as a string with '.' or ',').
    public static double? Kilometres(JsonNode latitude, JsonNode longitude)
    {
        static double? Read(JsonNode node) => node == null ? null
            : double.TryParse(node.ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : null;
        if (Read(latitude) is not { } lat || Read(longitude) is not { } lon) return null;
        double Rad(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(lat - OriginLatitude) / 2), 2)
                + Math.Cos(Rad(lat)) * Math.Cos(Rad(OriginLatitude)) * Math.Pow(Math.Sin(Rad(lon - OriginLongitude) / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Sqrt(a));
    }
}
