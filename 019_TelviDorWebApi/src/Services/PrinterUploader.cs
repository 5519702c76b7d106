/*
 * Uploads the local printer places and the product-to-printer assignments to the synchronization
 * API. The "PrintersSynced" settings flag makes this a one-time upload unless forceSync is passed.
 */
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Services
{
    public class PrinterUploader
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IApplicationStateProvider _applicationStateProvider;
        private readonly ISettingsService _settingsService;
        private readonly ISynchronizationApiClient _syncApi;

        public PrinterUploader(TelviDorDbContext dbContext, IApplicationStateProvider applicationStateProvider, ISettingsService settingsService, ISynchronizationApiClient syncApi)
        {
            _dbContext = dbContext;
            _applicationStateProvider = applicationStateProvider;
            _settingsService = settingsService;
            _syncApi = syncApi;
        }

        public async Task<Result> UploadPrinters(bool forceSync = false)
        {
            // With no synchronization configured, the call fails rather than being skipped.
            if (_applicationStateProvider.SynchronizationType == SynchronizationType.None)
            {
                return Result.CreateFail(Constants.SomethingWentWrong);
            }

            var printersSynced = await _settingsService.GetBoolAsync("PrintersSynced");

            if (!printersSynced || forceSync)
            {
                // Printers are identified to the remote side by their SyncId, not by their local
                // key.
                var printers = await _dbContext.PrinterPlaces.Select(t => new TelviDor.Synchronization.Api.Contracts.Models.V2.PrinterPlaceDto
                {
                    SyncId = t.SyncId,
                    Title = t.Title,
                    PrinterName = t.PrinterName
                }).ToListAsync();
                // Products are sent by ArticulId, and printers by their SyncId, matching the
                // printer list above.
                var productPrinters = await _dbContext.ProductPrinterPlaces.Select(t => new TelviDor.Synchronization.Api.Contracts.Models.V2.ProductPrinterPlaceDto
                {
                    ProductId = t.Product.ArticulId,
                    PrinterPlaceSyncId = t.PrinterPlace.SyncId
                }).ToListAsync();

                var result = await _syncApi.UploadCurrentPrinters(new TelviDor.Synchronization.Api.Contracts.Models.SynchronizationPrinterRequest()
                {
                    Printers = printers,
                    ProductPrinters = productPrinters
                });

                if (result.Success)
                {
                    // The flag is set only after a successful upload, so a failed upload is
                    // retried on the next call.
                    await _settingsService.SetBoolAsync("PrintersSynced", true);
                }
                else
                {
                    return Result.CreateFail(Constants.SomethingWentWrong);
                }
            }

            // Success is also returned when the printers were already synced and nothing was sent.
            return Result.Success;
        }
    }
}
