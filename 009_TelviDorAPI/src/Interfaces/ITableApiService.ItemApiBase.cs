/*
 * Extends IItemApiService<TableModel> with table creation, a single-table view with its active
 * order, swapping, bulk opening, deletion and active-status toggling.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Models;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ITableApiService : IItemApiService<TableModel>
    {
        /// <summary>
        /// Creation returns bool, while deletion and status updates below return Result.
        /// </summary>
        Task<bool> CreateTable(CreateTableDto createTableDto);
        Task<TableModelDTO> GetTableWithActiveOrder(int tableId);
        Task<Result> SwapTable(SwapTableRequest swap);
        Task<bool> OpenAllTables();
        Task<Result> DeleteTable(int tableId);
        Task<Result> UpdateTableActiveStatus(int tableId, bool isActive);
    }
}
