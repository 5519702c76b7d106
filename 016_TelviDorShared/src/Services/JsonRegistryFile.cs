// Stand-in for the Windows registry: where the OS has no registry (e.g. Linux), RegEditValueProvider
// reads and writes its values here instead, in a JSON file named by TELVIDOR_REGISTRY_FILE.
using Newtonsoft.Json;

namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Stand-in for the Windows registry on systems that have none: the same value names, kept as
    /// one JSON object of strings in the file named by TELVIDOR_REGISTRY_FILE (default
    /// registry.json in the application's base directory). A missing file reads as empty.
    /// </summary>
    internal static class JsonRegistryFile
    {
        private const string PathVariable = "TELVIDOR_REGISTRY_FILE";
        private static readonly object Sync = new();

        private static string FilePath =>
            Environment.GetEnvironmentVariable(PathVariable) is { Length: > 0 } path
                ? path
                : Path.Combine(AppContext.BaseDirectory, "registry.json");

        public static string Read(string name)
        {
            lock (Sync)
            {
                return Load().TryGetValue(name, out var value) ? value : null;
            }
        }

        public static void Write(string name, string value)
        {
            lock (Sync)
            {
                var values = Load();
                values[name] = value ?? string.Empty;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }

            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                   ?? new Dictionary<string, string>();
        }
    }
}
