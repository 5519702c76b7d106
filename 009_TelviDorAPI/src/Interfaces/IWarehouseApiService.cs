/*
 * Declares the warehouse client operations. Two paged listings cover combined warehouse stock and
 * ready-product stock. Writes create, update, re-count or remove ready products, and batch calls
 * accept or return ready products. Other calls toggle a warehouse's active state, read current
 * ingredient remainders, and create, cancel or list semi-product creations. Most writes report
 * only a bool. The accept and return batches instead return a Result carrying the accepted items
 * or an int.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Warehouse;
using TelviDor.Shared.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;
using Request = TelviDor.Shared.Request;

namespace TelviDor.API.Interfaces
{
    public interface IWarehouseApiService
    {
        Task<PaginationObject<UnionedWarehousesDto>> GetUnionedWarehouses(int currentPage, int pageSize, WarehouseType warehouseType, string searchingString = null, bool skipPagination = false);

        /// <summary>
        /// The two listings name their fetch-everything flag differently: skipPagination for
        /// combined warehouses, ignorePagination here.
        /// </summary>
        Task<PaginationObject<ReadyProductWarehouseDto>> GetReadyProductWarehouse(int currentPage, int pageSize, int categoryId = 0, string productString = null, string sortOrder = null,
            bool ignorePagination = false);

        Task<bool> CreateOrUpdateReadyProduct(Domain.Entities.ReadyProductWarehouse readyProductWarehouse);
        Task<bool> CreateOrUpdateReadyProducts(Request.CreateReadyProductFromIngredientRequest readyProductWarehouses);

        Task<bool> ChangeReadyProudctWarehouseRemainder(Domain.Entities.ReadyProductWarehouse readyProductWarehouse);

        Task<bool> DeleteReadyProductFromWarehouse(Request.RemoveReadyProductFromWarehouseRequest request);

        Task<Result<IEnumerable<AcceptedReadyProduct>>> AcceptReadyProducts(IEnumerable<AcceptedReadyProduct> acceptedReadyProducts);

        /// <summary>
        /// Unlike AcceptReadyProducts, this returns only an int inside its Result rather than the
        /// items themselves.
        /// </summary>
        Task<Result<int>> ReturnReadyProducts(IEnumerable<ReturnReadyProduct> acceptedReadyProducts);

        Task<bool> ChangeWarehouseIsActiveState(WarehouseStateDto warehouseStateDto);

        Task<IEnumerable<IngredienWarehouseCountDto>> GetWarehouseCurrentRemainder();

        Task<bool> CreateSemiProducts(SemiProductCreationDto semiProductCreationDto);

        Task<bool> CancelSemiProductsCreation(SemiProductDeleteRequest semiProductDeleteRequest);
        Task<PaginationObject<SemiProductCreationDto>> GetSemiProductCreations(System.DateTime from, System.DateTime to, int currentPage, int pageSize, string searchingString);
    }
}
