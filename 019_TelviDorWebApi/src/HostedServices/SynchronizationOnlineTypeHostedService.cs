/*
 * When the application runs with a synchronization type set, aligns local data with the online
 * account at start-up. It marks locally created workers as deleted and pulls remote workers if
 * none with an ArticulId exist. It re-imports transaction categories when any local category item
 * lacks an ArticulId, and finally uploads printers. All steps share one scope and database
 * context, and any exception stops the remaining steps, is logged and lets start-up continue.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Synchronization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.HostedServices
{
    public class SynchronizationOnlineTypeHostedService : CustomHostedService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ILogger<SynchronizationOnlineTypeHostedService> _logger;
        private readonly IApplicationStateProvider _applicationStateProvider;

        public SynchronizationOnlineTypeHostedService(IServiceScopeFactory serviceScopeFactory,
            ILogger<SynchronizationOnlineTypeHostedService> logger,
            IApplicationStateProvider applicationStateProvider)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _logger = logger;
            _applicationStateProvider = applicationStateProvider;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            // The default SynchronizationType value skips every step below.
            if (_applicationStateProvider.SynchronizationType != default(SynchronizationType))
            {
                try
                {
                    using (var scope = _serviceScopeFactory.CreateScope())
                    {
                        var client = scope.ServiceProvider.GetRequiredService<ISynchronizationApiClient>();
                        var settingsService = scope.ServiceProvider.GetRequiredService<ISettingsService>();
                        var printerUploader = scope.ServiceProvider.GetRequiredService<PrinterUploader>();

                        using (var context = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>())
                        {
                            // Workers with ArticulId 0 are soft-deleted by setting IsDeleted and
                            // saving, not removed from the table.
                            var localWorkers = await context.Workers.Where(x => x.ArticulId == 0)
                                .Where(x => !x.IsDeleted).ToListAsync();
                            foreach (var worker in localWorkers)
                            {
                                worker.IsDeleted = true;
                                // Setting the entry state marks every property as modified, so the
                                // save writes the whole row.
                                context.Entry(worker).State = EntityState.Modified;
                            }

                            await context.SaveChangesAsync();

                            // This check does not filter on IsDeleted, so any worker with a
                            // positive ArticulId, deleted or not, is enough to skip the remote
                            // pull.
                            var anyWorker = await context.Workers.AnyAsync(x => x.ArticulId > 0);
                            if (!anyWorker)
                            {
                                var syncService = scope.ServiceProvider.GetRequiredService<IRemoteWorkerSynchronizationService>();
                                await syncService.SynchronizeRemoteWorkers();
                            }

                            // A single category item with ArticulId 0 triggers loading all
                            // categories from the API.
                            var anyCategoryItems = await context.PaymentTransactionCategoryItems.AnyAsync(f => f.ArticulId == 0);

                            if (anyCategoryItems)
                            {
                                var onlineTransactionsApi = scope.ServiceProvider.GetRequiredService<ISynchronizationApiClient>();
                                var websocketCRUDService = scope.ServiceProvider.GetRequiredService<IWebsocketCRUDService>();

                                var loadedTransactionCategories = await onlineTransactionsApi.LoadTransactionCategories();
                                foreach (var transactionCategory in loadedTransactionCategories)
                                {
                                    // Each category is handled before its items. The item results
                                    // are not checked, so a failing item does not stop the rest.
                                    var transactionCategoryResult = await websocketCRUDService.HandleTransactionCategory(transactionCategory);
                                    if (!transactionCategoryResult.IsSuccess)
                                    {
                                        break; // не получилось добавить транзакцию, бессмысленно предыдущие удалять
                                    }

                                    foreach (var categoryItem in transactionCategory.Items)
                                    {
                                        await websocketCRUDService.HandleTransactionCategoryItem(categoryItem);
                                    }
                                }
                            }

                            // Printers are uploaded last, so an exception in the worker or
                            // category steps skips the upload.
                            await printerUploader.UploadPrinters(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Eror while handle onine hosted service");
                }
            }
        }
    }
}
