/*
 * Mirrors the SignalR connection state into HasError for binding. A lost connection sets HasError
 * to true, and a reconnect clears it. Each change runs through the application dispatcher, so the
 * property-change notification is raised on the UI thread.
 */
using TelviDor.WPF.Services;
using TelviDor.WPF.Views.Helpers;

namespace TelviDor.WPF.ViewModels;

public class StatusViewModel : ViewModelBase
{
    public StatusViewModel(SignalRService signalRService)
    {
        signalRService.Reconnected += SignalRService_Reconnected;
        signalRService.ConnectionLost += SignalRService_ConnectionLost;
    }

    private bool _hasError;

    public bool HasError
    {
        get => _hasError;
        set => SetProperty(ref _hasError, value);
    }

    private void SignalRService_ConnectionLost()
    {
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            HasError = true;
        });
    }

    private void SignalRService_Reconnected()
    {
        System.Windows.Application.Current.Dispatcher.Invoke(() =>
        {
            HasError = false;
        });
    }
}
