/*
 * Reads the API server URL, printer view and kitchen flag from configuration so that a settings
 * dialog can edit them, and writes the changes back to appsettings.json. The constructor splits
 * the configured URL into protocol, address and port. Digits entered on a keypad build a password,
 * and Success becomes true only while that password equals a shared constant. Confirm checks that
 * the address is "localhost" or a dotted IPv4 address and that the port is positive. It then
 * rewrites the settings file and asks the user to restart. Cancel closes the modal through the
 * navigation store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Properties;
using TelviDor.WPF.Services;
using TelviDor.WPF.Stores;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Prism.Commands;
using Shared = TelviDor.Shared;

namespace TelviDor.WPF.ViewModels
{
    public class BaseSettingViewModel : ViewModelBase
    {
        private readonly ModalNavigationStore _modalNavigationStore;
        private readonly IApplicationUpdateService _applicationUpdateService;
        private readonly IConfiguration _configuration;
        private string _ipAddress;
        private int _port;
        private bool _success;
        private string _password;

        public string Protocol { get; set; }
        public string IpAddress
        {
            get { return _ipAddress; }
            set { SetProperty(ref _ipAddress, value); }
        }
        public int Port
        {
            get { return _port; }
            set { SetProperty(ref _port, value); }
        }
        public bool Success
        {
            get { return _success; }
            set { SetProperty(ref _success, value); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value);OnPasswordChanged(); }
        }
        public bool IsKitchen { get; set; }
        public List<PrinterSettingOption> PrinterViews { get; set; }
        public PrinterSettingOption SelectedPrinterView { get; set; }

        public DelegateCommand<string> SelectNumberCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }
        public DelegateCommand CheckUpdateCommand { get; set; }

        public BaseSettingViewModel(ModalNavigationStore modalNavigationStore,
            IApplicationUpdateService applicationUpdateService,
            IConfiguration configuration)
        {
            _modalNavigationStore = modalNavigationStore;
            _applicationUpdateService = applicationUpdateService;
            _configuration = configuration;

            CancelCommand = new DelegateCommand(() => { _modalNavigationStore.Close(); });
            ConfirmCommand = new DelegateCommand(ExecuteConfirmCommand);
            SelectNumberCommand = new DelegateCommand<string>(ExecuteSelectNumberCommand);
            CheckUpdateCommand = new DelegateCommand(ExecuteCheckUpdateCommand);


            // A missing Server:api key gives null here, and Regex.Match then throws, so the
            // constructor needs the key to be present.
            var apiServer = _configuration.GetSection("Server")["api"];
            var match = Regex.Match(apiServer, @"(\/{2})(.*?)(\/)");

            if (match.Success)
            {
                Protocol = Regex.Match(apiServer, @"(.*?)(\:)").Groups[1].Value;
                // A host without a port takes the whole authority as the address and the
                // scheme's default port.
                var matchIpAndPort = Regex.Match(match.Groups[2].Value, @"(.*?)(\:)(.*)");
                IpAddress = matchIpAndPort.Success ? matchIpAndPort.Groups[1].Value : match.Groups[2].Value;
                // A non-numeric port text makes int.Parse throw a FormatException, which the
                // constructor does not catch.
                Port = matchIpAndPort.Success ? int.Parse(matchIpAndPort.Groups[3].Value) : new Uri(apiServer).Port;
            }

            PrinterViews = new()
            {
                new PrinterSettingOption{View = "default"},
                new PrinterSettingOption{View = "mini"}
            };

            var view = "default";
            var section = configuration.GetSection(PrinterSettingOption.Key);

            if (section.Exists())
            {
                var v = section.GetSection(PrinterSettingOption.ViewKey).Value;
                view = string.IsNullOrWhiteSpace(v) ? view : v;
            }

            // A configured view other than "default" or "mini" leaves this null. Inner then throws
            // when it reads View, and the confirm handler shows that error.
            SelectedPrinterView = PrinterViews.FirstOrDefault(x=>x.View == view);

            var p = _configuration.GetSection("IsKitchen");

            // IsKitchen keeps its default of false unless the value parses as a bool.
            if(p.Exists() && bool.TryParse(p.Value,out bool isKitchen))
            {
                IsKitchen = isKitchen;
            }
        }

        private void ExecuteCheckUpdateCommand()
        {
            // The update check starts on a thread-pool task that is not awaited, so this method
            // neither waits for it nor sees its exceptions.
            Task.Run(async () => await _applicationUpdateService.CheckForUpdate());
        }

        private void ExecuteSelectNumberCommand(string n)
        {
            // Appending to a null Password gives just the digit. The setter then reruns the match
            // against the shared password.
            Password += n;
        }

        private void ExecuteConfirmCommand()
        {
            try
            {
                if(IpAddress != "localhost" && !Regex.IsMatch(IpAddress, "^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$"))
                {
                    System.Windows.Forms.MessageBox.Show("Не удалось привести строку к валидному адресу");
                    return;
                }

                // A port of zero or less skips saving and the restart message without any notice
                // to the user.
                if(Port > 0)
                {
                    Inner();
                    System.Windows.Forms.MessageBox.Show(Resources.MustRestartTheApplication);
                }

            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        private void OnPasswordChanged()
        {
            if (Shared.Constants.DefaultPasswordForBaseSetting == Password)
            {
                Success = true;
                return;
            }

            Success = false;
        }

        private void Inner()
        {
            // The path depends on the process's current directory, not on where the executable
            // lives.
            var path = Path.Combine(Directory.GetCurrentDirectory(), "appsettings.json");
            AppSettingJson json = null;

            using (StreamReader reader = new StreamReader(path))
            {
                // Only properties declared on AppSettingJson survive this round trip. Other keys
                // in the file are dropped when it is written back.
                json = JsonConvert.DeserializeObject<AppSettingJson>(reader.ReadToEnd());
            }

            json.Server.Api = $"{Protocol}://{IpAddress}:{Port}/api/v1/";
            json.PrinterSetting = new() { View = SelectedPrinterView.View };
            json.IsKitchen = IsKitchen;

            // StreamWriter replaces the file's contents, and the JSON is written unindented.
            using (StreamWriter writer = new StreamWriter(path))
            {
                var jsonString = JsonConvert.SerializeObject(json);
                writer.Write(jsonString);
            }
        }
    }
}
