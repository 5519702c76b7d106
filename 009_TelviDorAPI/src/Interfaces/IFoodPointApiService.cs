/*
 * Declares lookups of food points, call centers, warehouses and organizations, plus stock queries
 * for warehouse products and ingredients. The two paged stock queries wrap their results in
 * CallCenterApiParent. Their optional filters default to zero or null.
 */
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IFoodPointApiService
    {
        Task<IEnumerable<FoodPoint>> GetFoodPoints();
        Task<IEnumerable<FoodPoint>> GetCallCenters();
        Task<IEnumerable<FoodPoint>> GetWarehouses();
        Task<IEnumerable<FoodPoint>> GetOrganization(string key);
        Task<IEnumerable<FoodPointWarehouseProduct>> GetFoodPointWarehouseProductsById(int productId);
        Task<CallCenterApiParent<IEnumerable<FoodPointWarehouseProduct>>> GetFoodPointWarehouseProducts(int currentPage, int pageSize, int categoryId = 0, int foodPoinid = 0, string productString = null);
        Task<CallCenterApiParent<IEnumerable<FoodPointWarehouseIngredient>>> GetFoodPointWarehouseIngredients(int currentPage, int pageSize, int foodPoinid = 0, string ingredientString = null);
    }
}
