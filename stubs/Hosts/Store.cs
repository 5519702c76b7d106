// Memory of the stand-ins: what the program sent, kept by path, so that a later read gives it back.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public class Store
{
    private readonly ConcurrentDictionary<string, List<JsonNode>> _items = new();
    private int _lastId;

    public int NextId() => Interlocked.Increment(ref _lastId);

    public void Add(string key, JsonNode body)
    {
        var list = _items.GetOrAdd(key.Trim('/').ToLowerInvariant(), _ => new List<JsonNode>());
        lock (list) list.Add(body);
    }

    public List<JsonNode> Get(string key) =>
        _items.TryGetValue(key.Trim('/').ToLowerInvariant(), out var list) ? list : new List<JsonNode>();

    public static async Task<JsonNode> ReadBody(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text)) return null;
        try { return JsonNode.Parse(text); }
        catch (System.Text.Json.JsonException) { return JsonValue.Create(text); }
    }

    // Keeps what a POST/PUT/DELETE sends and answers it back; a GET answers what was sent to the path before: one item as
    // itself, several as an array. A path of lists (one the program reads as a list) always answers an array of every
    // item sent there (a list sent counts as its items).
    public void MapEcho(RouteGroupBuilder group, params string[] lists)
    {
        group.MapMethods("/{**path}", new[] { "POST", "PUT", "PATCH", "DELETE" }, async (string path, HttpRequest request) =>
        {
            var body = await ReadBody(request);
            Add(path, body?.DeepClone());
            if (body is JsonObject obj && obj["id"] is null) obj["id"] = NextId();
            return Results.Json(body ?? new JsonObject { ["id"] = NextId() });
        });
        group.MapGet("/{**path}", (string path) =>
        {
            var items = Get(path);
            if (lists.Contains(path.Trim('/'), StringComparer.OrdinalIgnoreCase))
                return Results.Json(new JsonArray(items.SelectMany(i => i is JsonArray list ? list.ToArray() : new[] { i }).Select(i => i?.DeepClone()).ToArray()));
            return items.Count == 1 ? Results.Json(items[0]) : Results.Json(new JsonArray(items.Select(i => i?.DeepClone()).ToArray()));
        });
    }
}
