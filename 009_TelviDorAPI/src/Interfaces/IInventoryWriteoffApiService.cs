/*
 * Declares inventory write-off operations: paged listing by date range, reads of a single record
 * and of its detail lines, and several writes. CreateInventory takes a CreateInventoryRequest,
 * while Create, Update and ManageInventory take an InventoryWriteoffDto. Every write, and the
 * cancel, returns a Result.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IInventoryWriteoffApiService
    {
        Task<PaginationObject<InventoryWriteoffDisplayDto>> GetInventories(DateTime from, DateTime to, int currentPage, int pageSize);

        Task<InventoryWriteoffDto> GetInventory(int id);

        Task<IEnumerable<InventoryWriteoffDetailDto>> GetInventoryDetail(int id);
        Task<Result> ManageInventory(InventoryWriteoffDto inventoryWriteoffDto);

        Task<Result> CreateInventory(CreateInventoryRequest inventory);

        Task<Result> CancelInventory(int id);

        /// <summary>
        /// The inventory sheet of the stock list: the counted quantities become the stock.
        /// </summary>
        Task<Result> Create(InventoryWriteoffDto inventoryWriteoffDto);

        Task<Result> Update(InventoryWriteoffDto inventoryWriteoffDto);
    }
}
