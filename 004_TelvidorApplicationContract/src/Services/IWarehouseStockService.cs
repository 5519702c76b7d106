/*
 * Declares stock reservation from the requested and the removed stock models, with an optional
 * saveIfOutStock flag that defaults to false.
 */
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IWarehouseStockService
    {
        Task<ReserveResult> ReserveProductsAsync(
            IEnumerable<StockModel> stockModels,
            IEnumerable<StockModel> removedStocks,
            bool saveIfOutStock = false);
    }
}
