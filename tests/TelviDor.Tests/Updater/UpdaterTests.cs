/*
 * Runs the updater's entry point end to end against a local HTTP panel and a temporary registry
 * file, both wired in through environment variables. RunServerUpdate prepares the panel, the
 * registry and PATH, invokes Main by reflection, and returns the version recorded afterwards. The
 * test runs it twice with the same patch archive: first with the registry already at the patch
 * version, then with an older version. It checks whether the archive's marker file was unpacked.
 */
using System.IO.Compression;
using System.Reflection;
using Newtonsoft.Json;
using TelviDor.Tests.Server;
using TelviDor.Updater;
using Xunit;

namespace TelviDor.Tests.Updater
{
    /// <summary>
    /// Tests in this collection never run in parallel, which matters because this class changes
    /// process-wide environment variables.
    /// </summary>
    [Collection("registry")]
    public class UpdaterTests
    {
        // Runs the updater's Main with no arguments against a panel that offers patch "1.0.1".
        // Gives the server version the registry holds afterwards.
        private static async Task<string> RunServerUpdate(string registryVersion, byte[] patchZip)
        {
            // prefix is set only after the host starts and its URL is known; the handler reads it
            // on each request, so last-patch points the patch file back at this same host.
            string prefix = null;
            using var panel = new LocalHost((request, _) =>
            {
                var path = request.Url.AbsolutePath;
                // A path ending in .zip gets the archive, a path containing last-patch gets the
                // patch description, and anything else gets an empty JSON object.
                return path.EndsWith(".zip") ? (200, "application/zip", patchZip)
                    : path.Contains("last-patch") ? LocalHost.Json(new { id = 7, patch_version = "1.0.1", files = prefix + "patch.zip" })
                    : LocalHost.Json(new { });
            });
            prefix = panel.Url + "panel/";
            var registry = Path.GetTempFileName();
            // USA holds the panel address the updater calls; SBV holds the installed server
            // version, which is the key read back at the end.
            File.WriteAllText(registry, JsonConvert.SerializeObject(new Dictionary<string, string> { ["USA"] = prefix, ["SBV"] = registryVersion }));
            Environment.SetEnvironmentVariable("TELVIDOR_REGISTRY_FILE", registry);
            // cmd.exe and the IIS commands it is given: the stand-in in stubs/cmd
            var stubs = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs", "cmd"))) stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
            // Walks up from the test output directory until it finds a stubs/cmd folder.
            stubs = Path.Combine(stubs, "stubs", "cmd");
            // The folder goes first on PATH, using the ':' separator, so its cmd is found before
            // any other.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));

            // Main is non-public and static, so reflection finds it; it is invoked with no
            // arguments and returns a Task.
            var main = typeof(TelviDor.Updater.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // The updater waits for a key at its end; with no console to read, that wait throws.
            await Assert.ThrowsAsync<InvalidOperationException>(() => (Task)main.Invoke(null, new object[] { Array.Empty<string>() }));
            // Reads the registry file again to see the version the updater wrote, or left
            // untouched.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(registry))["SBV"];
        }

        [Fact]
        public async Task Main_UnpacksANewerPatchAndRecordsItsVersion_AndSkipsTheSameVersion()
        {
            // The marker is looked for under the updater's own target path, where the patch is
            // unpacked.
            var target = TelviDor.Updater.Program.GetFullPath();
            var marker = Path.Combine(target, "patched", "marker.txt");
            // A marker left by an earlier run is deleted so it cannot make the first check fail.
            if (File.Exists(marker)) File.Delete(marker);
            using var zip = new MemoryStream();
            // leaveOpen is true so the MemoryStream stays readable after the archive is disposed;
            // disposing the archive first is what completes the zip before ToArray.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                archive.CreateEntry("patched/");
                using var writer = new StreamWriter(archive.CreateEntry("patched/marker.txt").Open());
                writer.Write("1.0.1");
            }

            // The same-version run comes first, while the marker is absent: nothing is unpacked
            // and SBV stays "1.0.1".
            var same = await RunServerUpdate("1.0.1", zip.ToArray());
            Assert.False(File.Exists(marker));
            Assert.Equal("1.0.1", same);

            // Starting from "1.0.0", the patch is unpacked, so the marker holds its text and SBV
            // becomes "1.0.1".
            var updated = await RunServerUpdate("1.0.0", zip.ToArray());
            Assert.Equal("1.0.1", File.ReadAllText(marker));
            Assert.Equal("1.0.1", updated);
        }
    }
}
