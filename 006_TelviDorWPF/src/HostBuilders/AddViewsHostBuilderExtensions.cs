/*
 * Registers the main window as a singleton, built on first request, with its DataContext resolved
 * as MainViewModel. GetRequiredService throws if MainViewModel is not registered in the container.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.WPF.ViewModels;
using Serilog;

namespace TelviDor.WPF.HostBuilders;

public static class AddViewsHostBuilderExtensions
{
    public static IHostBuilder AddViews(this IHostBuilder host)
    {
        host.ConfigureServices(services =>
        {
            services.AddSingleton(s => new MainWindow()
            {
                DataContext = s.GetRequiredService<MainViewModel>()
            });
            
        });

        return host;
    }
}
