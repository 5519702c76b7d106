/*
 * Console updater that fetches the latest patch description from an update API, unpacks the
 * downloaded archive "updater.zip" into the directory one level above the running assembly,
 * records the new patch version through RegEditValueProvider and then reports the installed patch
 * back to the API. With no arguments it runs the server path: it compares versions, downloads the
 * archive, stops the web services with "net stop WAS /y" around the extraction and then starts
 * W3SVC again. With an argument it runs the client path: it unpacks an archive that is already
 * there and launches the client executable. GetFullPath is the shared location for the archive and
 * the extraction target.
 */
using TelviDor.Shared.Extensions;
using TelviDor.Shared.Models;
using TelviDor.Shared.Services;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Process = System.Diagnostics.Process;

namespace TelviDor.Updater
{
    public class Program
    {

        /// <summary>
        /// Returns the directory of the executing assembly, keeping its trailing separator, by
        /// cutting the file name out of the assembly location.
        /// </summary>
        private static string GetPath()
        {
            Assembly codeBase = Assembly.GetExecutingAssembly();
            var fileName = Path.GetFileName(codeBase.Location);
            var path = codeBase.Location;
            path = path.Replace(fileName, "");
            return path;
        }
        /// <summary>
        /// Same as GetPath, then one level up, e.g. "C:\app\bin\Updater.dll" gives "C:\app\bin\"
        /// and then "C:\app"; the archive and the extracted files live there.
        /// </summary>
        public static string GetFullPath()
        {
            Assembly codeBase = Assembly.GetExecutingAssembly();
            var fileName = Path.GetFileName(codeBase.Location);
            var path = codeBase.Location;
            path = path.Replace(fileName, "");
            path = MoveUp(path, 1);
            return path;
        }

        static async Task Main(string[] args)
        {
            var provider = new RegEditValueProvider();
            try
            {

                string uniqueKey = string.Empty;
                Patch patch;
                string version;

                // No arguments selects the server update; any argument selects the client update,
                // with args[0] used as the key for the patch lookup.
                if (args == null || args.Length == 0)
                {
                    uniqueKey = provider.GetUniqueServerKeyValue();

                    version = provider.GetServerBuildVersion();
                    patch = await GetLastPatch("server", uniqueKey);
                    // Equal versions mean the server is current, so the method returns before the
                    // download and before the archive cleanup at the end.
                    if (version == patch.PatchVersion)
                    {
                        Console.WriteLine("Обновлений нет...");
                        Console.WriteLine($"Версия {version}");
                        Console.ReadKey();
                        return;
                    }

                    await Load(patch.FileUrl);

                    if (!HasFile())
                    {
                        Console.WriteLine("Файл отсутствует");
                        Console.ReadKey();
                        return;
                    }

                    //stop IIS
                    var commands = "net stop WAS /y";
                    // "/y" answers the confirmation prompt, and WaitForExit makes sure the
                    // services are down before their files are overwritten.
                    var procStartInfo = new ProcessStartInfo("cmd.exe", "/c " + commands);
                    var proc = new Process
                    {
                        StartInfo = procStartInfo
                    };
                    proc.Start();
                    proc.WaitForExit();

                    //trye unpack zip archive
                    await ExtractToDirectory();

                    // Only W3SVC is started again, and only after the extraction has finished.
                    commands = "net start W3SVC";
                    procStartInfo = new ProcessStartInfo("cmd.exe", "/c " + commands);
                    proc = new Process
                    {
                        StartInfo = procStartInfo
                    };
                    proc.Start();
                    proc.WaitForExit();

                    if (string.IsNullOrWhiteSpace(patch.PatchVersion))
                    {
                        // With no patch version from the API, one is rebuilt from the registry
                        // version: "1.2.7" gives '7', which parses to 7, and "1.2." + "7" yields
                        // "1.2.7". A last character that is not a digit makes int.Parse throw, and
                        // an empty version makes the indexer throw; both land in the catch below.
                        var itemCodeLast = version[version.Length - 1];
                        var codeLast = int.Parse(itemCodeLast.ToString());
                        patch.PatchVersion = version.Substring(0, version.Length - 1) + codeLast.ToString();

                    }
                    provider.SetServerPatchVersion(patch.PatchVersion);

                    if (!string.IsNullOrWhiteSpace(patch.RecommendedClientVersion))
                    {
                        provider.SetRecommenedClientBuildVersion(patch.RecommendedClientVersion);
                    }
                }
                else
                {
                    //Если нет архива выйти нет распаковывать и запустить
                    if (!HasFile())
                        return;


                    // The registry client key is what gets reported in UpdateApiVersion, while the
                    // patch lookup uses the key passed on the command line.
                    uniqueKey = provider.GetUniqueClientKeyValue();

                    patch = await GetLastPatch("client", args[0]);

                    version = provider.GetClientBuildVersion();

                    await ExtractToDirectory();
                    // The client is launched from the parent directory after the extraction,
                    // before the patch version is written.
                    Process.Start(Path.Combine(GetFullPath(), "TelviDor.WPF.exe"));
                    if (string.IsNullOrWhiteSpace(patch.PatchVersion))
                    {
                        var itemCodeLast = version[version.Length - 1];
                        var codeLast = int.Parse(itemCodeLast.ToString());
                        patch.PatchVersion = version.Substring(0, version.Length - 1) + codeLast.ToString();

                    }

                    provider.SetClientPatchVersion(patch.PatchVersion);

                }

                await UpdateApiVersion(patch, uniqueKey);
            }
            catch (Exception ex)
            {
                // Any failure, including a null patch from a failed lookup, is only printed, and
                // execution carries on to the cleanup below.
                Console.WriteLine(ex.Message);

            }

            // The archive is removed whether the update succeeded or not, so a failed run needs a
            // fresh download.
            File.Delete(Path.Combine(GetFullPath(), "updater.zip"));
            Console.WriteLine("Нажмите любую клавишу чтобы выйти...");
            Console.ReadKey();

        }
        /// <summary>
        /// Попытка распаковать с задержкой для завершения процессов
        /// </summary>
        /// <returns></returns>
        public static async Task ExtractToDirectory()
        {
            // The archive and the extraction target are the same directory, so the archive's
            // entries overwrite the installed files in place.
            var path = GetFullPath();

            var pathFile = Path.Combine(path, "updater.zip");



            using (FileStream zipToOpen = File.OpenRead(pathFile))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
                {
                    DirectoryInfo directoryInfo = Directory.CreateDirectory(path);
                    string destinationDirectoryFullPath = directoryInfo.FullName;
                    // The trailing separator keeps the prefix check below from accepting a sibling
                    // such as "C:\app2" for the target "C:\app".
                    if (!destinationDirectoryFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        destinationDirectoryFullPath += Path.DirectorySeparatorChar;

                    // The loop ends only when every entry has been written or when a non-IO
                    // exception is rethrown.
                    while (true)
                    {
                        try
                        {
                            foreach (ZipArchiveEntry file in archive.Entries)
                            {
                                // GetFullPath resolves ".." segments, so an entry that climbs out
                                // of the target fails the prefix check.
                                string completeFileName = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, file.FullName));

                                if (!completeFileName.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
                                {
                                    throw new InvalidDataException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
                                }

                                // An empty Name marks a directory entry (the full name ends in a
                                // slash), so only the folder is created.
                                if (file.Name == "")
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(completeFileName));
                                    continue;
                                }
                                file.ExtractToFile(completeFileName, true);
                            }

                            return;
                        }
                        catch (IOException ex)
                        {

                            // An IOException, such as a file still locked by a process that is
                            // shutting down, waits 500 ms and restarts from the first entry; the
                            // overwrite flag lets entries already written be written again.
                            await Task.Delay(500);
                            Console.WriteLine(ex.Message);
                        }
                        catch (Exception ex)
                        {
                            // InvalidDataException from the path check is not an IOException, so
                            // it ends up here and is rethrown to Main.
                            Console.WriteLine("ERROR: {0}", ex.Message);
                            throw;
                        }

                    }

                }
            }


        }
        public static async Task<Patch> GetLastPatch(string type, string key)
        {

            // The base address needs a trailing slash for "software/" to be kept when the relative
            // URL below is resolved.
            var hostPath = new RegEditValueProvider().GetUpdateServerApi();
            hostPath += "software/";
            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(hostPath)
            };

            string url = $"last-patch/?patch_type={type}&key={key}";


            using (var client = httpClient)
            {
                // The status code is not checked, so an error body is deserialized as it stands,
                // and an empty body yields a null Patch.
                var result = await client.GetAsync(url);
                var json = await result.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<Patch>(json);
            }
        }
        /// <summary>
        /// Загружает новую версию приложения
        /// </summary>
        /// <param name="file">Новый файл обновления приложения</param>
        public static async Task Load(string file)
        {
            try
            {

                string updaterPath = Path.Combine(GetFullPath(), "updater.zip");
                // This deletes updater.zip from the assembly's own directory (GetPath), while the
                // download goes to the parent directory.
                DeleteIfExistLastUpdateZipFile();
                var isSuccess = await HttpClientExtensions.DownloadNewFiles(file, updaterPath, null);

                Console.WriteLine($"Download to {GetFullPath()} isSuccess ={isSuccess}");

            }
            catch (Exception)
            {

                throw;
            }


        }

        /// <summary>
        /// Example: "C:\app\bin\" with one level is trimmed to "C:\app\bin" and then becomes
        /// "C:\app". At the root, GetParent returns null and ToString throws.
        /// </summary>
        public static string MoveUp(string path, int noOfLevels)
        {
            // remove trailing separators
            // e.g.    "a/b/c/" -> "a/b/c" (linux)    or   "a\b\c\" -> "a\b\c" (windows)
            string cleanPath = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            for (int i = 0; i < noOfLevels; i++)
                cleanPath = Directory.GetParent(cleanPath).ToString();
            return cleanPath;
        }
        /// <summary>
        /// Looks for the archive in the parent directory, the same place Load writes it and
        /// ExtractToDirectory reads it.
        /// </summary>
        public static bool HasFile()
        {
            if (File.Exists(Path.Combine(GetFullPath(), "updater.zip")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Оповещение API сервера о обновлении клиента
        /// </summary>
        /// <param name="patch"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static async Task UpdateApiVersion(Patch patch, string key)
        {
            try
            {
                var hostPath = new RegEditValueProvider().GetUpdateServerApi();
                hostPath += "organization/";
                var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(hostPath)
                };

                string url = $"update-version/";

                using (var client = httpClient)
                {
                    // Newtonsoft keeps the anonymous property names as they are, so the body is
                    // {"Key":...,"PatchId":...}.
                    var json = JsonConvert.SerializeObject(new
                    {
                        Key = key,
                        PatchId = patch.Id
                    });

                    var jsonContext = new StringContent(json, Encoding.UTF8, "application/json");
                    var result = await client.PostAsync(url, jsonContext);



                    // The console color is reset to gray on both branches so later output is not
                    // left colored.
                    if (result.IsSuccessStatusCode)
                    {
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("Успешно обновлено");
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine($"Не удалось оповестить сервер об обновлении код ошибки {result.StatusCode}");
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }


                }
            }
            catch (Exception ex)
            {

                // Errors here are printed with their stack trace and are not passed on, so a
                // failed notification never undoes the version already written to the registry.
                Console.WriteLine(ex.ToString());
            }



        }

        private static void DeleteIfExistLastUpdateZipFile()
        {
            var updaterPath = Path.Combine(GetPath(), "updater.zip");
            if (File.Exists(updaterPath))
            {
                File.Delete(updaterPath);
            }
        }
    }
}
