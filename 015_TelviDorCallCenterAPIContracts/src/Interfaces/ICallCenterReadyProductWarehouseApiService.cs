/*
 * Declares async warehouse stock changes: a batch of ready-product counts returns a Result<int>, a
 * batch of ingredient counts returns a plain Result, and a ready product is removed by product id
 * and food point key.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterReadyProductWarehouseApiService
    {
        Task<Result<int>> ChangeReadyProductWarehouseCount(IEnumerable<WarehouseProductCountDto> warehouseProductCounts);
        Task<Result> ChnageIngredientWarehouseCount(IEnumerable<WarehouseIngredientCountDto> warehouseProductCounts);
        Task<Result> DeleteReadyProductInWarehouse(int productId, string foodPointKey);
    }
}
