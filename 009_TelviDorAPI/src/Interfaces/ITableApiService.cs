/*
 * Declares table calls on top of the generic get and delete contract for TableModel. Create and
 * open-all return a bool; the other calls return a Result or a DTO.
 */
using System.Threading.Tasks;
using TelviDor.Shared.DTO;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface ITableApiService : IGetAndDeleteApiService<TableModel>
    {
        Task<bool> CreateTable(CreateTableDto createTableDto);

        Task<Result> DeleteTable(int tableId);

        Task<bool> OpenAllTables();

        Task<TableModelDTO> GetTableWithActiveOrder(int tableId);

        Task<Result> UpdateTableActiveStatus(int tableId, bool isActive);

        Task<Result> SwapTable(SwapTableRequest swap);

    }
}
