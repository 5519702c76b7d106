// Stand-in for Tasnif, the product classifier (prefix /tasnif): POST marking/validation-onkm keeps the marks sent and
// answers success; GET integration-mxik/get/information?mxikCode=... answers the classifier entries (TasnifProductDto)
// whose mxik starts with that code, from those a try POSTed to the same path. A GET on marking/validation-onkm
// gives back what was validated.
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Tasnif
{
    public static void MapTasnif(this WebApplication app)
    {
        var store = app.Services.GetRequiredService<Store>();
        const string marks = "tasnif/marking/validation-onkm", products = "tasnif/integration-mxik/get/information";
        app.MapPost("/" + marks, async (HttpRequest request) =>
        {
            store.Add(marks, await Store.ReadBody(request));
            return Results.Json(new JsonObject { ["success"] = true, ["message"] = null });
        });
        app.MapGet("/" + marks, () => Results.Json(new JsonArray(store.Get(marks).Select(n => n?.DeepClone()).ToArray())));
        app.MapPost("/" + products, async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            foreach (var product in body is JsonArray list ? list.ToArray() : new[] { body }) store.Add(products, product?.DeepClone());
            return Results.Ok();
        });
        app.MapGet("/" + products, (string mxikCode) => Results.Json(new JsonObject
        {
            ["success"] = true,
            ["data"] = new JsonArray(store.Get(products)
                .Where(p => ((string)p?["mxik"] ?? (string)p?["Mxik"] ?? "").StartsWith(mxikCode ?? ""))
                .Select(p => p.DeepClone()).ToArray())
        }));
    }
}
