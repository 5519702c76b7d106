/*
 * Declares table-order reads: a list that excludes the given hall ids and also takes terminal
 * height and width, one table's data by id, or data for several table ids.
 */
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{   
    public interface ITableOrderService
    {
        Task<IEnumerable<GetTableOrder>> GetTableOrders(IEnumerable<int> excludeHallsIdList, int terminalHeight, int terminalWidth);
        Task<TableOrderData> GetTableOrder(int tableId);
        Task<IEnumerable<TableOrderData>> GetTablesOrders(IEnumerable<int> tablesIdList);
    }
}
