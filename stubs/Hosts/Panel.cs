// Stand-in for the panel: the licence, activation and update server (root of port 5081).
// Every licence check and activation is refused; the update routes serve the patches kept in
// {content root}/patches/{patch_type}/{version}.zip (or the folder the setting "patches" names); the database
// clearing log accepts the user name and password of its settings (appsettings.json).
using System.Text;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Panel
{
    public static void MapPanel(this WebApplication app)
    {
        var panel = app.MapGroup("").RequireHost("*:5081");
        var store = app.Services.GetRequiredService<Store>();
        var folder = app.Configuration["patches"] ?? Path.Combine(app.Environment.ContentRootPath, "patches");

        panel.MapPost("/organization/check-key/", () => Results.Json(new JsonObject
        {
            ["is_expired"] = true, ["time_left"] = -1, ["active_to"] = null, ["is_debt"] = false, ["org_data"] = null
        }));
        panel.MapPost("/organization/points/", () => Results.Json(new JsonObject { ["message"] = "refused" }));
        // The database page's sign-in (no licence check): accepted for the user name and password of the settings
        // Panel:UserName and Panel:Password (Basic authentication), refused for any other or when none is set.
        panel.MapPost("/organization/create-clear-database-action-log/", async (HttpRequest request) =>
        {
            var user = app.Configuration["Panel:UserName"];
            var basic = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{app.Configuration["Panel:Password"]}"));
            if (string.IsNullOrEmpty(user) || request.Headers.Authorization.ToString() != "Basic " + basic) return Results.StatusCode(403);
            store.Add("organization/create-clear-database-action-log", await Store.ReadBody(request));
            return Results.Ok(new JsonObject { ["message"] = "ok" });
        });
        panel.MapGet("/organization/create-clear-database-action-log/", () => Results.Json(new JsonArray(store.Get("organization/create-clear-database-action-log").Select(n => n?.DeepClone()).ToArray())));
        panel.MapGet("/api/app-settings/image/", () => Results.NotFound());

        panel.MapGet("/software/last-patch/", (string patch_type, HttpRequest request) =>
        {
            var files = Directory.Exists(Path.Combine(folder, patch_type ?? ""))
                ? Directory.GetFiles(Path.Combine(folder, patch_type), "*.zip") : Array.Empty<string>();
            var versions = files.Select(f => Path.GetFileNameWithoutExtension(f))
                .OrderBy(v => Version.TryParse(v, out var parsed) ? parsed : new Version()).ToList();
            var last = versions.LastOrDefault();
            if (last == null) return Results.NotFound();
            return Results.Json(new JsonObject
            {
                ["id"] = versions.Count,
                ["patch_version"] = last,
                ["patch_note"] = $"{patch_type} {last}",
                ["files"] = $"{request.Scheme}://{request.Host}/patches/{patch_type}/{last}.zip",
                ["software_type"] = patch_type
            });
        });
        panel.MapGet("/patches/{type}/{file}", (string type, string file) =>
        {
            var path = Path.Combine(folder, Path.GetFileName(type), Path.GetFileName(file));
            return File.Exists(path) ? Results.File(path, "application/zip") : Results.NotFound();
        });
        panel.MapPost("/organization/update-version/", async (HttpRequest request) =>
        {
            store.Add("organization/update-version", await Store.ReadBody(request));
            return Results.Ok(new JsonObject { ["message"] = "ok" });
        });
        panel.MapGet("/organization/update-version/", () => Results.Json(new JsonArray(store.Get("organization/update-version").Select(n => n?.DeepClone()).ToArray())));
    }
}
