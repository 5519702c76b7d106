/*
 * Runs a one-window updater for a server installation hosted in IIS. Update_Click moves the work
 * to a background task, where StartUpdate checks the stored key, asks the update API for the
 * latest patch, downloads it as updater.zip into the parent of the executable's folder, stops IIS,
 * extracts the archive over that folder, restarts IIS, records the new version, reports it to the
 * API and then shuts the application down. Any early return leaves the window open showing its
 * last message. Progress text goes through AddInfo, which marshals to the UI thread and also
 * appends to log.txt.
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
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Telvidor.Web.Updater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Source of the stored key, build version and update API address; created once in the
        /// constructor and read again at several steps of the update.
        /// </summary>
        private IRegEditValueProvider _regEditValueProvider;

        public MainWindow()
        {
            InitializeComponent();
            _regEditValueProvider = new RegEditValueProvider();
        }

        /// <summary>
        /// Public so App can call it with null arguments for the "-u" start. The UI is locked on
        /// the calling thread, the update runs on the thread pool, and the continuation runs
        /// whether StartUpdate finishes, returns early or faults, restoring the button, progress
        /// bar and window style through the dispatcher.
        /// </summary>
        public void Update_Click(object sender, RoutedEventArgs e)
        {
            AddLog("auto log started");
            Info.Text = string.Empty;
            Update.IsEnabled = false;
            ProggressBar.Visibility = Visibility.Visible;
            this.WindowStyle = WindowStyle.None;
            Task.Run(async () => { await StartUpdate(); })
                .ContinueWith(data =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Update.IsEnabled = true;
                        ProggressBar.Visibility = Visibility.Collapsed;
                        this.WindowStyle = WindowStyle.ToolWindow;
                    });
                });
        }

        private async Task StartUpdate()
        {
            // Without a stored key nothing is requested from the server and no file is touched.
            if (string.IsNullOrWhiteSpace(_regEditValueProvider.GetUniqueServerKeyValue()))
            {
                AddInfo("Ключ отсутсвует, необходимо для начала активировать сервер");
                return;

            };

            // A null patch means the installed build already matches the latest one, so the update
            // stops here.
            var patch = await TryDownloadFile();
            if (patch == null) return;

            await LoadFile(patch.FileUrl);

            // LoadFile reports download failures but never throws, so this existence check is what
            // stops the update when no archive arrived.
            if (!ValidateDownloadedFile())
            {
                return;
            }

            // Extraction sits between stopping and starting IIS, so the files are replaced while
            // the server is stopped; ExtractToDirectory keeps retrying on IOException, so StartIIS
            // runs only after a complete pass or an exception that ends the update.
            StopIIS();
            await ExtractToDirectory();
            StartIIS();

            SetPatchVersion(patch);
            await UpdateApiVersion(patch);

            AddInfo("Обновление прошло успешно!");

            // The archive is removed only after a full run; if extraction throws it stays on disk
            // until the next LoadFile deletes it.
            DeleteIfExistLastUpdateZipFile();

            await CloseApplication();
        }

        private async Task CloseApplication()
        {
            AddInfo("Программа автоматически закроется через 5 секунд");
            await Task.Delay(5000);
            // Shutdown goes through the dispatcher because this method is reached from the
            // background task, not the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown();
            });
        }

        private async Task<Patch> TryDownloadFile()
        {
            AddInfo("Проверка обновлений");
            var key = _regEditValueProvider.GetUniqueServerKeyValue();
            var version = _regEditValueProvider.GetServerBuildVersion();
            var bp = await GetLastPatch("server", key);
            // Plain string equality: stored "1.4.2" and patch "1.4.2" give null, while any
            // difference, even an older patch version, goes on to download.
            if (version == bp.PatchVersion)
            {
                AddInfo("Обновлений нет...\nТекущая версия " + version);
                return null;
            }

            return bp;
        }

        public static async Task<Patch> GetLastPatch(string type, string key)
        {
            string url = new RegEditValueProvider().GetUpdateServerApi();

            url += "software/";
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(url);

                // Resolved against the base ending in "software/", this becomes
                // ".../software/last-patch/?patch_type=server&key=K" for the call from
                // TryDownloadFile.
                string query = $"last-patch/?patch_type={type}&key={key}";

                var response = await client.GetAsync(query);
                var responseString = await response.Content.ReadAsStringAsync();

                var data = JsonConvert.DeserializeObject<Patch>(responseString);
                return data;
            }
        }

        public async Task LoadFile(string file)
        {
            try
            {
                AddInfo("Файлы скачиваются");

                // The archive lives in the parent of the executable's folder, the same place
                // ExtractToDirectory later unpacks it into.
                var path = Path.Combine(Utils.GetFullPath(), "updater.zip");

                // Removing the previous archive first ensures a leftover file cannot pass
                // ValidateDownloadedFile after a failed download.
                DeleteIfExistLastUpdateZipFile();
                var isSuccess = await HttpClientExtensions.DownloadNewFiles(file, path, null);
                
                if (isSuccess)
                    AddInfo("Файлы успешно скачались");
                else
                    AddInfo("Не удалось скачать файлы");
            }
            catch(Exception e)
            {
                // An exception replaces the whole Info text instead of appending, and is not
                // rethrown, so the caller goes on to the existence check.
                Application.Current.Dispatcher.Invoke(() => { Info.Text = e.ToString(); });
                
            }
        }

        private  static void DeleteIfExistLastUpdateZipFile()
        {
            var path = Path.Combine(Utils.GetFullPath(), "updater.zip");


            if (File.Exists(path))
                File.Delete(path);
        }

        private  bool ValidateDownloadedFile()
        {
            if (!Utils.HasUpdaterFileFile())
            {
                Application.Current.Dispatcher.Invoke(() => { Info.Text = "Файл отсутствует"; });
                return false;
            }

            return true;
        }

        public  void StopIIS()
        {
            try
            {
                AddInfo("Попытка остановки сервера, может потребоваться  чуть больше времени");
                string iisString = "iisreset /stop";

                // cmd /c runs iisreset and exits; WaitForExit blocks the background thread until
                // the command returns, and a failed launch is only reported, so the update
                // continues.
                ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + iisString);
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;

                Process process = new Process { StartInfo = processInfo };

                process.Start();

                process.WaitForExit();
            }
            catch (Exception ex)
            {
                AddInfo(ex.ToString());
            }
        }

        public void StartIIS()
        {
            AddInfo("Запуск сервера");
            try
            {
                string iisString = "iisreset /start";

                // Same launch pattern as StopIIS; waiting keeps SetPatchVersion from running
                // before iisreset has returned.
                ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + iisString);
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;

                Process process = new Process { StartInfo = processInfo };

                process.Start();

                process.WaitForExit();
            }
            catch (Exception ex)
            {
                AddInfo(ex.ToString());
            }

        }

        public  void SetPatchVersion(Patch patch)
        {
            var patchVersion = _regEditValueProvider.GetServerBuildVersion();

            if (string.IsNullOrWhiteSpace(patch.PatchVersion))
            {
                char lastChar = patchVersion[patchVersion.Length - 1];
                int intVer = int.Parse(lastChar.ToString());
                patch.PatchVersion = patchVersion.Substring(0, patchVersion.Length - 1) + intVer.ToString();
            }

            // The patch version is stored unconditionally, while the recommended client version
            // below is written only when the server sent a non-blank one.
            _regEditValueProvider.SetServerPatchVersion(patch.PatchVersion);

            if (!string.IsNullOrWhiteSpace(patch.RecommendedClientVersion))
            {
                _regEditValueProvider.SetRecommenedClientBuildVersion(patch.RecommendedClientVersion);
            }
        }

        public  async Task ExtractToDirectory()
        {
            AddInfo("Процесс обновления файлов");
            // The folder that holds updater.zip is also the extraction target.
            string zipPath = Utils.GetFullPath();

            var path = Path.Combine(zipPath, "updater.zip");

            using (FileStream stream = System.IO.File.OpenRead(path))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                // CreateDirectory returns the existing folder; a trailing separator is added so
                // the prefix check below cannot accept a sibling such as C:\srv2 for C:\srv.
                DirectoryInfo directoryInfo = Directory.CreateDirectory(zipPath);
                string destinationDirectoryFullPath = directoryInfo.FullName;
                if (!destinationDirectoryFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    destinationDirectoryFullPath += Path.DirectorySeparatorChar;
                AddLog("archive found");
                // Each pass walks every entry; a pass that finishes without an exception breaks
                // out of the loop.
                while (true)
                {
                    AddLog("while");
                    try
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            // GetFullPath resolves ".." segments, so with destination C:\srv\ an
                            // entry "../x.dll" becomes C:\x.dll and fails the prefix test.
                            string fileDestinationPath = Path.GetFullPath(Path.Combine(destinationDirectoryFullPath, entry.FullName));

                            if (!fileDestinationPath.StartsWith(destinationDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
                            {
                                throw new InvalidDataException("Trying to extract file outside of destination directory. See this link for more info: https://snyk.io/research/zip-slip-vulnerability");
                            }

                            // Directory entries have an empty Name because their FullName ends in
                            // '/', so only the folder is created for them.
                            if (entry.Name == "")
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(fileDestinationPath));
                                continue;
                            }

                            // Overwrite is on, so files written by an earlier, interrupted pass
                            // are simply replaced on retry.
                            entry.ExtractToFile(fileDestinationPath, true);
                        }

                        break;
                    }
                    catch (IOException ioe)
                    {

                        AddLog(ioe.ToString());
                        // An IOException restarts the whole pass from the first entry after 1.5 s,
                        // with no limit on attempts.
                        await Task.Delay(1500);
                        Console.WriteLine(ioe.Message);
                    }
                    catch (Exception e)
                    {
                        // Any other error, including the prefix check above, is logged and
                        // rethrown, ending StartUpdate; the continuation in Update_Click still
                        // restores the UI.
                        AddLog(e.ToString());
                        throw;
                    }
                }


            }

        }

        private  void AddInfo(string text)
        {
            // Invoke blocks the worker until the UI thread has appended the text, so messages
            // appear in call order; AddLog runs on the UI thread here.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Info.Text += text + "\n";
                AddLog(text + "\n");
            });

        }

        private void AddLog(string log)
        {
            // The relative name puts log.txt in the process's current directory; the file is
            // opened in append mode and closed again on every call.
            using (StreamWriter file = new StreamWriter("log.txt", true))
            {
                file.WriteLine(log);
            }
        }

        /// <summary>
        /// Builds its own provider and HttpClient. Every outcome, including exceptions, goes only
        /// to the console, so a failed notification never stops the update from being reported as
        /// successful.
        /// </summary>
        private  static async Task UpdateApiVersion(Patch patch)
        {
            try
            {
                RegEditValueProvider provider = new RegEditValueProvider();
                string uniqueServerKeyValue = provider.GetUniqueServerKeyValue();
                    
                string onlineServerApi = provider.GetUpdateServerApi();

                onlineServerApi += "organization/";
                using (var client = new HttpClient())
                {

                    client.BaseAddress = new Uri(onlineServerApi);

                    var query = $"update-version/";

                    // The API receives the stored key as software_key and the patch Id as id, e.g.
                    // {"software_key":"K","id":7}.
                    var data = new { software_key = uniqueServerKeyValue, id = patch.Id };

                    HttpContent content =
                        new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(query, content);
            
                    if (response.IsSuccessStatusCode)
                    {
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("Успешно обновлено");
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("Не удалось оповестить сервер об обновлении код ошибки {0}",response.StatusCode);
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                           
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
