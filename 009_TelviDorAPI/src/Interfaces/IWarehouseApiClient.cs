/*
 * Declares async warehouse operations over ingredient stock, semi-product creation and warehouse
 * records. Ingredient stock comes as a paged, filterable list or as current remainders per
 * warehouse. Semi-product creations are managed through container DTOs, cancelled through a delete
 * request and read as a paged display list, a single container or a detail view. Warehouse
 * entities themselves have plain list, create, update and delete members returning Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IWarehouseApiClient
    {
        /// <summary>
        /// Only the first three arguments are required; warehouseId 0, hasLowStock false,
        /// searchingString null and skipPagination false are the defaults.
        /// </summary>
        Task<PaginationObjectWithTotal<UnionedWarehousesDto>> GetIngredientWarehouses(int currentPage, int pageSize, int categoryId, int warehouseId = 0, bool hasLowStock = false, string searchingString = null, bool skipPagination = false);
        Task<IEnumerable<IngredienWarehouseCountDto>> GetWarehouseCurrentRemainder(int warehoseId);
        Task<Result> ManageSemiProduct(SemiProductContainerDto semiProductCreationDto);
        Task<Result> CancelSemiProductsCreation(SemiProductDeleteRequest semiProductDeleteRequest);
        /// <summary>
        /// Takes a sequence of ids rather than one, together with the date range, page and search
        /// text.
        /// </summary>
        Task<PaginationObject<SemiProductDisplayDto>> GetSemiProductCreations(IEnumerable<int> id, DateTime from, DateTime to, int currentPage, int pageSize, string searchingString);
        Task<SemiProductContainerDto> GetSemiProductCreation(int id);
        Task<SemiProductCreationContainerDetailDto> GetSemiProductCreationDetail(int id);
        Task<IEnumerable<Warehouse>> GetAllWarehouses();
        Task<Result> CreateWarehouse(Warehouse warehouse);
        Task<Result> UpdateWarehouse(Warehouse warehouse);
        Task<Result> DeleteWarehouse(int id);
    }
}
