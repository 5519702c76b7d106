/*
 * Links SignalR service events to the desktop UI for the lifetime of the host. ExecuteAsync only
 * subscribes two handlers, so all the work happens inside the event callbacks. A courier-not-found
 * event opens a dialog. An update request downloads an update, reports each stage to the API,
 * starts the external updater with quoted arguments and exits the application. The update services
 * come from a new DI scope for each request; the rest come from the constructor.
 */
using TelviDor.Shared.DTO;
using TelviDor.WPF.Dialog;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace TelviDor.WPF.HostedService
{
    public class SignalRBackgroundUiNotifier : BackgroundService
    {

        private readonly IUiDispatcher _uiDispatczher;
        private readonly SignalRService _signalRService;
        private readonly IDialogNavigationService _dialogNavigationService;

        private readonly IServiceScopeFactory _serviceScopeFactory;
        
        private readonly ILogger<SignalRBackgroundUiNotifier> _logger;
        public SignalRBackgroundUiNotifier(IUiDispatcher uiDispatczher,
            SignalRService signalRService, 
            IDialogNavigationService dialogNavigationService,
            IServiceScopeFactory serviceScopeFactory,
            ILogger<SignalRBackgroundUiNotifier> logger)
        {
            _uiDispatczher = uiDispatczher;
            _signalRService = signalRService;
            _dialogNavigationService = dialogNavigationService;
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _signalRService.DeliveryAggregatorUnableFindCourierEvent += _signalRService_DeliveryAggregatorUnableFindCourierEvent;
            _signalRService.UpdateRequestEvent += _signalRService_UpdateRequestEvent;
            // A completed task is returned at once. The subscriptions keep the handlers attached,
            // and nothing watches stoppingToken.
            return Task.CompletedTask;
        }

        private void _signalRService_DeliveryAggregatorUnableFindCourierEvent(DeliverOrderDTO obj)
        {
            // The dialog is created inside _uiDispatczher.Invoke rather than directly on the
            // thread that raised the event.
            _uiDispatczher.Invoke(() =>
            {
                // The DTO is wrapped in a DeliverOrder with an Account of id 0, an empty name,
                // WorkerType.INVO and no entries, and with the last flag set to false.
                DeliveryAggregatorCourierNotFoundViewModelParam param = new DeliveryAggregatorCourierNotFoundViewModelParam
                {
                    DeliverOrder = new Models.Infrastructure.DeliverOrder(obj, new Models.Account(0, "", Domain.Entities.WorkerType.INVO, new string[] {}), false)
                };
                _dialogNavigationService.ShowDialog<DeliveryAggregatorCourierNotFoundViewModel, DeliveryAggregatorCourierNotFoundViewModelParam>(param);
            });
        }

        public override Task StopAsync(CancellationToken cancellationToken)
        {
            _signalRService.DeliveryAggregatorUnableFindCourierEvent -= _signalRService_DeliveryAggregatorUnableFindCourierEvent;
            return base.StopAsync(cancellationToken);
        }

        private async void _signalRService_UpdateRequestEvent(UpdateRequestDto dto)
        {
            // The scope lasts until the method ends, so these services stay usable across all the
            // awaits below.
            using var scope = _serviceScopeFactory.CreateScope();

            var apiService = scope.ServiceProvider.GetRequiredService<TelviDor.API.IApiClient>();
            var updateService = scope.ServiceProvider.GetRequiredService<IApplicationUpdateService>();
            var regEditValueProvider = scope.ServiceProvider.GetRequiredService<TelviDor.Shared.Services.IRegEditValueProvider>();
            try
            {
                _logger.LogError("Запрос на обновление");
                // The steps run strictly in order: UpdateUpdaterIfNeededAsync, report
                // StartUpdating, download, check for the updater executable, report UpdateStarted,
                // launch the updater, exit.
                await updateService.UpdateUpdaterIfNeededAsync();

                await apiService.ReportUpdateStage(new TerminalUpdateStageRequest { Stage = Domain.Entities.TerminalUpdateStage.StartUpdating });

                var exeFolder = Extenstions.ModelExtensions.GetPathToExe();
                var zipPath = Path.Combine(exeFolder, "updater.zip");

                // dto.Url is resolved against the API base address by the standard Uri rules, so
                // an absolute dto.Url is used as given.
                var fileUrl = new Uri(apiService.BaseAddress, dto.Url);
                var progress = new Progress<float>();
                // A failed download is reported as ErrorUpdating and ends the handler without
                // throwing.
                if (!await updateService.DownloadFile(fileUrl.ToString(), progress))
                {
                    await apiService.ReportUpdateStage(new TerminalUpdateStageRequest { Stage = Domain.Entities.TerminalUpdateStage.ErrorUpdating });
                    _logger.LogError("Ошибка скачивания обновления");
                    return;
                }

                string updaterExe = Path.Combine(exeFolder, "updater", "TelviDor.Updater.exe");
                // A missing updater is only logged before returning; no stage is reported to the
                // server in this case.
                if (!File.Exists(updaterExe))
                {
                    _logger.LogError("Updater не найден");
                    return;
                }
                // --- СОБИРАЕМ ДАННЫЕ ДЛЯ UPDATER ---

                // Версию и номер патча берем из DTO, который пришел с сервера
                string version = dto.Version;
                int patchId = dto.PatchId;

                // Адрес репорта строится от базового адреса API
                string reportUrl = new Uri(apiService.BaseAddress, "terminalUpdater/report-updated").ToString();

                // Данные терминала берем из провайдера реестра
                string guid = regEditValueProvider.GetGuidId();
                string clientKey = regEditValueProvider.GetUniqueClientKeyValue();

                // patchId is an int and goes unquoted. Every string is wrapped by Escape, so the
                // updater gets exactly five arguments even when a value contains spaces or quotes.
                string arguments = String.Join(" ",
                   Escape(version),
                   patchId,
                   Escape(reportUrl),
                   Escape(guid),
                   Escape(clientKey));

                await apiService.ReportUpdateStage(new TerminalUpdateStageRequest { Stage = Domain.Entities.TerminalUpdateStage.UpdateStarted });
                
                _logger.LogError("Файлы обновления скачались, попытка полного обновление с запуском updater");

                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = updaterExe,
                    Arguments = arguments,
                    UseShellExecute = false,
                    WorkingDirectory = exeFolder
                };
                System.Diagnostics.Process.Start(psi);
                // Exit ends the process right after the updater starts, without waiting for it, so
                // the using scope and any later code never run.
                Environment.Exit(0);

            }
            catch(Exception ex)
            {
                // A failure to report the error is logged on its own, so it cannot hide the
                // original exception, which is logged afterwards.
                try
                {
                    await apiService.ReportUpdateStage(new TerminalUpdateStageRequest { Stage = Domain.Entities.TerminalUpdateStage.ErrorUpdating });
                }
                catch (Exception reportEx)
                {
                    _logger.LogError(reportEx, "Updater");
                }
                _logger.LogError(ex, "Updater");
            }
        }

        // Вспомогательный метод для оборачивания в кавычки
        internal static string Escape(string s)
        {
            // Backslashes directly before a double quote are doubled and the quote itself gets a
            // backslash, so ab"c becomes ab\"c. A null string is treated as empty and ends up as a
            // pair of quotes.
            string value = Regex.Replace(s ?? string.Empty, @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled because the closing quote follows them, so C:\dir\
            // is emitted as "C:\dir\\".
            value = Regex.Replace(value, @"(\\+)$", "$1$1");
            return "\"" + value + "\"";
        }
    }
}
