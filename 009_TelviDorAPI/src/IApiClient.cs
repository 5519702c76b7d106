/*
 * Declares one client contract that combines the per-area API service interfaces, so a single
 * implementation serves every area. IGetAndDeleteApiService is inherited twice, once for UnitType
 * and once for Hall, so an implementer must provide it for both types. On top of these it adds the
 * base address, UpdateProductsRange, ValidateMarkedProductBeforeSale, GetTallTables,
 * SyncFromWebEvnovikHallData, and the worker shift migration count and migration calls.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using System;
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API
{
    public interface IApiClient : IAccountApiService, IApplicationApiService, IUnitTypeApiService, IGetAndDeleteApiService<UnitType>,
        IWorkerPercentApiService, IHallApiService, IGetAndDeleteApiService<Hall>, IServiceApiService,
        ITariffApiService, ICustomerScreenApiService, ISuggestionCommentApiService, ITerminalApiService, IPreOrderApiService,
        IMarketPlaceApiService, IWarehouseApiClient, IInventoryWriteoffApiService, ICustomerApiService, IDebtApiService,
        IFavouriteProductApiService, IStopListService, IWorkerShiftApiService, IReturnOrderService, IMapApiService, IDeliveryAggregatorOrderApiService,
        IHallLayoutApiService, ICallCenterOrderApiService, IRelayControllerApi, ISmsApiService, ISmsLogService, IKDSApiService, IMxikPrefixApiService, IDeleteReasonApiService,
        ITillaApiService, IDeliveryAggregatoryApiService, IYandexMapTokenApiService, ILoyaltyLocalApiService
    {
        Uri BaseAddress { get; }
        Task<Result> UpdateProductsRange(UpdateRangeProductDto updateRangeProductDto);
        Task<Result> ValidateMarkedProductBeforeSale(ProductValidationOnkm productValidationOnkm);
        Task<System.Collections.Generic.IEnumerable<GetTableDto>> GetTallTables();

        Task<Result> SyncFromWebEvnovikHallData();

        Task<ShiftMigrationDto> GetWorkerShiftLeftToMigrateCount();
        Task<Result> MigrateWorkerShift();
    }
}
