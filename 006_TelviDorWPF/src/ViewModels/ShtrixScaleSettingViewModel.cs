/*
 * Edits the connection settings for a network scale, stores them in the application settings, and
 * pushes catch-weight products from the product API to the scale as PLU entries. The constructor
 * reads the saved settings. Connect opens the scale client, after which LoadProducts can run, and
 * each step adds a newest-first entry to Logs. IsConnected and IsLoading gate the connect,
 * disconnect and load commands, so loading is possible only while connected and none of the three
 * can run during a load. Dispose disconnects the client.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.Scale;
using TelviDor.WPF.Localization;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels;

public class ShtrixScaleSettingViewModel : ViewModelBase, ISettingNavigationViewModel
{
    private readonly IProductApiService _productApiService;
    private readonly IApplicationSettingService _applicationSettingService;
    
    public string PageId => "8A3F2B1E-5C4D-4E6F-9A8B-7C6D5E4F3A2B";

    public string PageTitle => SettingStrings.ShtrixMScale;

    private string _ipAddress;
    public string IpAddress
    {
        get => _ipAddress;
        set => SetProperty(ref _ipAddress, value);
    }

    private int _remotePort;
    public int RemotePort
    {
        get => _remotePort;
        set => SetProperty(ref _remotePort, value);
    }

    private int _localPort;
    public int LocalPort
    {
        get => _localPort;
        set => SetProperty(ref _localPort, value);
    }

    private string _password;
    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    private int _maxHotkeys;
    public int MaxHotkeys
    {
        get => _maxHotkeys;
        set => SetProperty(ref _maxHotkeys, value);
    }

    private bool _isConnected;
    public bool IsConnected
    {
        get => _isConnected;
        set => SetProperty(ref _isConnected, value);
    }

    private bool _isLoading;
    public bool IsLoading
    {
        get => _isLoading;
        set => SetProperty(ref _isLoading, value);
    }

    private int _totalProducts;
    public int TotalProducts
    {
        get => _totalProducts;
        set => SetProperty(ref _totalProducts, value);
    }

    private int _loadedProducts;
    public int LoadedProducts
    {
        get => _loadedProducts;
        set => SetProperty(ref _loadedProducts, value);
    }

    private string _connectionStatus;
    public string ConnectionStatus
    {
        get => _connectionStatus;
        set => SetProperty(ref _connectionStatus, value);
    }

    public ObservableCollection<ScaleLogEntry> Logs { get; set; }
    private readonly IShtrixScaleClient _scaleClient;

    public DelegateCommand ConnectCommand { get; }
    public DelegateCommand DisconnectCommand { get; }
    public DelegateCommand LoadProductsCommand { get; }
    public DelegateCommand SaveSettingsCommand { get; }
    public DelegateCommand ClearLogsCommand { get; }

    public ShtrixScaleSettingViewModel(
        IProductApiService productApiService,
        IApplicationSettingService applicationSettingService,
        IShtrixScaleClient scaleClient)
    {
        _productApiService = productApiService;
        _applicationSettingService = applicationSettingService;
        _scaleClient = scaleClient;
        Logs = new ObservableCollection<ScaleLogEntry>();

        // ObservesProperty re-evaluates each can-execute method whenever IsConnected or IsLoading
        // is raised, so the buttons follow connection and load state.
        ConnectCommand = new DelegateCommand(ExecuteConnect, CanConnect)
            .ObservesProperty(() => IsConnected)
            .ObservesProperty(() => IsLoading);
        DisconnectCommand = new DelegateCommand(ExecuteDisconnect, CanDisconnect)
            .ObservesProperty(() => IsConnected)
            .ObservesProperty(() => IsLoading);
        LoadProductsCommand = new DelegateCommand(async () => await ExecuteLoadProducts(), CanLoadProducts)
            .ObservesProperty(() => IsConnected)
            .ObservesProperty(() => IsLoading);
        SaveSettingsCommand = new DelegateCommand(async () => await ExecuteSaveSettings());
        ClearLogsCommand = new DelegateCommand(() => Logs.Clear());

        LoadSettings();
    }

    private void LoadSettings()
    {
        // When no settings are saved, the defaults of a new ShtrixScaleSettings instance are used.
        var setting = _applicationSettingService.ApplicationSetting.ShtrixScaleSettings ?? new ShtrixScaleSettings();
        IpAddress = setting.IpAddress;
        RemotePort = setting.RemotePort;
        LocalPort = setting.LocalPort;
        Password = setting.Password;
        MaxHotkeys = setting.MaxHotkeys;
        ConnectionStatus = "Disconnected";
    }

    private async Task ExecuteSaveSettings()
    {
        // Builds a fresh settings object from the fields and marks it enabled, replacing whatever
        // was stored before.
        var setting = new ShtrixScaleSettings
        {
            IpAddress = IpAddress,
            RemotePort = RemotePort,
            LocalPort = LocalPort,
            Password = Password,
            MaxHotkeys = MaxHotkeys,
            IsEnabled = true
        };

        _applicationSettingService.ApplicationSetting.ShtrixScaleSettings = setting;
        await _applicationSettingService.UpdateApplicationSetting(false);
        
        // Log entries that are not about a product use PLU number 0.
        AddLog("Settings", 0, true, "Settings saved successfully");
    }

    /// <summary>
    /// Connect and Disconnect exclude each other through IsConnected, and a running load blocks all
    /// three commands.
    /// </summary>
    private bool CanConnect() => !IsConnected && !IsLoading;
    private bool CanDisconnect() => IsConnected && !IsLoading;
    private bool CanLoadProducts() => IsConnected && !IsLoading;

    private void ExecuteConnect()
    {
        try
        {
            // IsConnected becomes true only if Connect returns without throwing; a failure keeps
            // the view disconnected and shows the exception message.
            _scaleClient.Connect(IpAddress, RemotePort, LocalPort, Password);
            IsConnected = true;
            ConnectionStatus = $"Connected to {IpAddress}:{RemotePort}";

            AddLog("Connection", 0, true, $"Connected to {IpAddress}:{RemotePort}");
        }
        catch (Exception ex)
        {
            IsConnected = false;
            ConnectionStatus = $"Connection failed: {ex.Message}";
            AddLog("Connection", 0, false, ex.Message);
        }
    }

    private void ExecuteDisconnect()
    {
        _scaleClient.Disconnect();
        IsConnected = false;
        ConnectionStatus = "Disconnected";
        AddLog("Connection", 0, true, "Disconnected");
    }

    private async Task ExecuteLoadProducts()
    {
        // Setting IsLoading disables connect, disconnect and load until the finally block clears
        // it, which also happens on the early return and on an exception.
        IsLoading = true;
        LoadedProducts = 0;

        try
        {
            var products = await _productApiService.GetIsCatchWeightProducts();
            
            // A null or empty list ends the load with a failure entry, and TotalProducts keeps its
            // previous value.
            if (products == null || products.Count == 0)
            {
                AddLog("Load", 0, false, "No catch weight products found");
                return;
            }

            TotalProducts = products.Count;
            AddLog("Load", 0, true, $"Found {TotalProducts} products to load");

            foreach (var product in products)
            {
                // The product's BarCodePrinterId serves as the PLU number and, when allowed, also
                // as the hotkey number.
                var pluNumber = product.BarCodePrinterId;
                ScaleResponse response;

                // PLU numbers above MaxHotkeys are loaded without a hotkey. Example: with
                // MaxHotkeys 50, PLU 12 gets hotkey 12 and PLU 75 gets none.
                if (pluNumber > MaxHotkeys)
                {
                    response = await _scaleClient.LoadPluAsync(pluNumber, product.Title, product.Price, 0);
                    if (response.IsSuccess)
                    {
                        AddLog(product.Title, pluNumber, true, $"PLU loaded (no hotkey, PLU {pluNumber} > MaxHotkeys {MaxHotkeys})", response.RawResponse);
                    }
                    else
                    {
                        AddLog(product.Title, pluNumber, false, response.Message, response.RawResponse);
                    }
                }
                else
                {
                    response = await _scaleClient.LoadPluWithHotkeyAsync(
                        pluNumber, product.Title, product.Price, pluNumber, 0);
                    AddLog(product.Title, pluNumber, response.IsSuccess, response.Message, response.RawResponse);
                }

                // Counts every attempted product, including ones the scale rejected.
                LoadedProducts++;
                // Waits 100 ms after each product before sending the next one.
                await Task.Delay(100);
            }

            AddLog("Load", 0, true, $"Completed: {LoadedProducts}/{TotalProducts} products loaded");
        }
        catch (Exception ex)
        {
            AddLog("Load", 0, false, $"Error: {ex.Message}");
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void AddLog(string productName, int pluNumber, bool isSuccess, string message, byte[] rawResponse = null)
    {
        // Marshals the insert onto the UI thread because Logs is bound to the view; inserting at
        // index 0 keeps the newest entry first.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Logs.Insert(0, new ScaleLogEntry(productName, pluNumber, isSuccess, message, rawResponse));
        });
    }

    public override void Dispose()
    {
        // Calls Disconnect on the client whether or not IsConnected is set.
        _scaleClient?.Disconnect();
        base.Dispose();
    }
}
