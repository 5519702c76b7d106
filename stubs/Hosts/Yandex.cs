// Stand-in for Yandex Maps geocoding and suggestions (prefix /yandex; the program's MapController calls the fixed hosts
// https://suggest-maps.yandex.ru and https://geocode-maps.yandex.ru, whose paths sit here under /yandex):
// GET /yandex/v1/suggest?text=&ll= answers the text itself as the one suggestion, its uri carrying the ll sent;
// GET /yandex/v1/?geocode=|uri= answers one geo object named by the text, at the ll of that uri or of the last
// suggestion of the same text (none when the place was never suggested). No places are made up.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using System.Web;

namespace TelviDor.Stubs;

public static class Yandex
{
    public static void MapYandex(this WebApplication app)
    {
        var places = new ConcurrentDictionary<string, string>();
        app.MapGet("/yandex/v1/suggest", (string text, string ll) =>
        {
            places[text ?? ""] = ll;
            var uri = $"ymapsbm1://geo?ll={Uri.EscapeDataString(ll ?? "")}&text={Uri.EscapeDataString(text ?? "")}";
            return Results.Json(new JsonObject
            {
                ["results"] = new JsonArray(new JsonObject { ["title"] = new JsonObject { ["text"] = text }, ["text"] = text, ["uri"] = uri })
            });
        });
        app.MapGet("/yandex/v1", (string geocode, string uri) =>
        {
            var query = uri == null ? null : HttpUtility.ParseQueryString(new Uri(uri).Query);
            var name = query?["text"] ?? geocode ?? "";
            var ll = query?["ll"] ?? places.GetValueOrDefault(name);
            var members = new JsonArray();
            if (ll != null)
                members.Add(new JsonObject
                {
                    ["GeoObject"] = new JsonObject
                    {
                        ["name"] = name,
                        ["Point"] = new JsonObject { ["pos"] = ll.Replace(',', ' ') },
                        ["metaDataProperty"] = new JsonObject { ["GeocoderMetaData"] = new JsonObject { ["precision"] = "other", ["text"] = name } }
                    }
                });
            return Results.Json(new JsonObject { ["response"] = new JsonObject { ["GeoObjectCollection"] = new JsonObject { ["featureMember"] = members } } });
        });
    }
}
