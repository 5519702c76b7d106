/*
 * Activates this machine by collecting form input and hardware identifiers into a request model
 * and posting it through ActivatorService to the organization points endpoint. The returned key is
 * then written to the registry through RegEditValueProvider, in a slot chosen by the selected
 * point type, and the result is shown in the Message block. The last request model is kept in a
 * field so that a Ctrl+T shortcut can later write its identifiers and derived hashes to a text
 * file. The text-changed handlers only show or hide each input's hint label.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Net;
using System.Windows.Input;
using TelviDor.Shared.Services;
using TelviDor.Shared.Request;

namespace TelviDor.Activation
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Null until the first click builds a request; SaveSuccessData later copies the returned
        /// key into it, and Window_PreviewKeyDown reads it.
        /// </summary>
        ActivatorRequestModel? _model = null;
        public string Version
        {
            get
            {
                Version version = new Version(1, 2, 0);
                // For 1.2.0 this gives "1.2.0", which the constructor appends to the window title.
                return version.ToString();
            }
        }
        /// <summary>
        /// IsChecked is a bool?, and the null-forgiving Value assumes the box is never
        /// indeterminate; IsVCR instead compares with true, so null counts as false there.
        /// </summary>
        public bool IsServer
        {
            get
            {
                return Server.IsChecked!.Value;
            }
        }
        public bool IsClient
        {
            get
            {
                return Client.IsChecked!.Value;
            }
        }

        public bool IsVCR
        {
            get
            {
                return VCR.IsChecked == true;
            }
        }
        public MainWindow()
        {
            InitializeComponent();
            Title = "EvnoVik Activator v:" + Version;
            // ServicePointManager settings apply to the whole process, not just this window.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
        async void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabling the button stops a second activation from starting mid-request; the
                // finally block re-enables it on every path.
                ActivateAppBtn.IsEnabled = false;
                ProggressBar.Visibility = Visibility.Visible;
                Message.Visibility = Visibility.Hidden;
                var regedit = new RegEditValueProvider();
                string baseUri = regedit.GetUpdateServerApi()!;
                if (string.IsNullOrWhiteSpace(baseUri))
                {
                    baseUri = "https://panel.example/";
                }
                baseUri += "organization/";
                string uri = "points/";
                // The checks run in sequence, so VCR overrides Server and Server overrides Client;
                // if none is checked, the type stays null.
                string? pointType = null;
                if (IsClient)
                {
                    pointType = "client";
                }
                if (IsServer)
                {
                    pointType = "server";
                }
                if (IsVCR)
                {
                    pointType = "vcr";
                }
                // The text boxes are read here because WPF controls may only be touched on the UI
                // thread, not inside the Task.Run below.
                string manKey = KeyId.Text?.Trim()!;
                string orgName = OrgNameId.Text.Trim()!;
                string orgCode = OrganiztionId.Text?.Trim()!;
                string anydeskId = AnydeskId.Text?.Trim()!;

                // The hardware ID lookups run on the thread pool so the window stays responsive
                // while they execute.
                _model = await Task.Run(() =>
                {
                    return new ActivatorRequestModel
                    {
                        ManKey = manKey,
                        OrganizationKey = orgCode,
                        OrgName = orgName,
                        PointType = pointType,
                        AnyDesk = anydeskId,
                        BaseId = KeyParserHelper.BaseId()?.Trim(),
                        BIOSId = KeyParserHelper.BiosId()?.Trim(),
                        CPUId = KeyParserHelper.CpuId()?.Trim()
                    };
                });
                var result = await Task.Run(async () =>
                {
                    return await ActivatorService.TryActivateApplication(baseUri, uri, _model);
                });

                // Saving depends only on a non-empty Key, and the message depends only on
                // ErrorMessage, so a reply can carry both a saved key and an error.
                if (!string.IsNullOrWhiteSpace(result.Key))
                {
                    SaveSuccessData(regedit, _model, result);
                }

                if (string.IsNullOrWhiteSpace(result.ErrorMessage))
                {
                    Message.Text = "Successfully";
                    Message.Foreground = Brushes.DarkGreen;
                    Message.Visibility = Visibility.Visible;
                }
                else
                {
                    ShowError(result.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to set.txt in the user's Documents folder, while
                // the user sees only a generic message.
                SaveToDocument(ex.ToString());
                ShowError("Error");
            }
            finally
            {
                ActivateAppBtn.IsEnabled = true;
                ProggressBar.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The else-if chain checks Server first, then Client, then VCR, and only the first match
        /// gets the key. Copying the key into the model lets the Ctrl+T dump include it.
        /// </summary>
        private void SaveSuccessData(RegEditValueProvider rgd, ActivatorRequestModel model, ActivatorRequestModel result)
        {
            if (IsVCR)
            {
                if (!rgd.HasEvnovikFolder())
                    rgd.CreateEvnovikFolder();
            }
            bool isServer = IsServer;
            rgd.SetDealerCode(model.ManKey?.Trim());
            rgd.SetOrganizationCode(model.OrganizationKey?.Trim());
            rgd.SetOrganizationName(model.OrgName);
            model.Key = result.Key;
            if (isServer)
            {
                if (!result.ActivatedTo.HasValue)
                {
                    // A missing expiry is stored as DateTime.MinValue, so a cipher is always
                    // written for a server activation.
                    result.ActivatedTo = DateTime.MinValue;
                }
                // The date is formatted with the current culture and encrypted using the returned
                // key, then stored together with that key.
                var cipher = HashDecryptor.EncryptPlainTextToCipherText(result.ActivatedTo.ToString()!,result.Key!);
                rgd.SetServerActivationCipher(cipher);
                rgd.SetServerUniqueValue(result.Key);
            }
            else if (IsClient)
            {
                rgd.SetClientUniqueValue(result.Key);
            }
            else if (IsVCR)
            {
                rgd.SetVCRUniqueValue(result.Key);
            }
        }

        private void ShowError(string message)
        {
            Message.Text = message;
            Message.Foreground = Brushes.Red;
            Message.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The hint label stays visible while the box is empty or contains only whitespace.
        /// </summary>
        private void KeyId_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(KeyId.Text))
            {
                ManId.Visibility = Visibility.Visible;
                return;
            }
            ManId.Visibility = Visibility.Hidden;
        }

        private void OrganiztionId_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(OrganiztionId.Text))
            {
                OrganiztionIdTextBlock.Visibility = Visibility.Visible;
                return;
            }
            OrganiztionIdTextBlock.Visibility = Visibility.Hidden;
        }

        private void OrgNameId_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(OrgNameId.Text))
            {
                OrgNameTextBlock.Visibility = Visibility.Visible;
                return;
            }
            OrgNameTextBlock.Visibility = Visibility.Hidden;
        }

        private void SaveToDocument(string text)
        {
            // Personal maps to the user's Documents folder.
            string personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string appData = Path.Combine(personalPath, "set.txt");
            if (File.Exists(appData))
            {
                File.Create(appData).Close();
            }
            // This StreamWriter overwrites the file, so set.txt holds only the most recent text.
            using (var writer = new StreamWriter(appData))
            {
                writer.Write(text);
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only left Ctrl is tested, and nothing is written until a click has built _model.
            if (e.Key == Key.T && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if (_model != null)
                {
                    // With CPU "c", BIOS "b", base "m", organization "o" and dealer key "k", the
                    // message is "c-b-m-o-k", and both the server and client HMACs are computed
                    // over it.
                    string message = string.Join("-", _model.CPUId, _model.BIOSId, _model.BaseId, _model.OrganizationKey, _model.ManKey);
                    var server = KeyParserHelper.HmacSHA256Client(KeyParserHelper.ServerKey, message);
                    var client = KeyParserHelper.HmacSHA256Client(KeyParserHelper.ClientKey, message);
                    var text = _model.BaseId + "\n" + _model.BIOSId + "\n" + _model.CPUId + "\n" + _model.Key + "\n" + "server:" + server + "\nclient:" + client;
                    SaveToDocument(text);
                }
            }
        }

        private void AnydestId_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(AnydeskId.Text))
            {
                AnydeskTextblock.Visibility = Visibility.Visible;
                return;
            }
            AnydeskTextblock.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Sends a GET to a local service on port 8888 and ignores the response; a failure is
        /// logged to set.txt and reported in a message box.
        /// </summary>
        private async Task SendServerRequest()
        {
            var newHttp = new HttpClient();
            newHttp.BaseAddress = new Uri("http://localhost:8888");
            try
            {
                var newHttpResult = await newHttp.GetAsync("/api/v1/magic/recheck-key");
            }
            catch (Exception ex)
            {
                SaveToDocument(ex.ToString());
                MessageBox.Show("Сервер активирован но не удалось отправить запрос на сервер");
            }
        }
    }
}
