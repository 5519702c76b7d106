/*
 * Queries organizations and warehouse stock through CallCenterHttpClient. Organization lists come
 * from food_points, filtered by org_type or by activation key, and only the Results of the
 * envelope are returned. The paged warehouse queries build limit and page parameters, add each
 * filter only when its argument is set, and return the whole envelope with an empty sequence in
 * place of missing Results.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class FoodPointApiService : IFoodPointApiService
    {
        private readonly CallCenterHttpClient _httpClient;
        public FoodPointApiService(CallCenterHttpClient httpClient) => _httpClient = httpClient;

        public async Task<IEnumerable<FoodPoint>> GetCallCenters()
        {
            var url = "food_points/?org_type=call_center";
            var result = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPoint>>>(url);
            // Results is passed on as it was deserialized. Only the paged warehouse queries put an
            // empty sequence in place of a missing list.
            return result.Results;
        }

        public async Task<IEnumerable<FoodPoint>> GetFoodPoints()
        {
            var url = "food_points/?org_type=food_point";
            var result = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPoint>>>(url);
            return result.Results;
        }

        public async Task<CallCenterApiParent<IEnumerable<FoodPointWarehouseIngredient>>> GetFoodPointWarehouseIngredients(int currentPage, int pageSize, int foodPointId = 0, string ingredientString = null)
        {
            // pageSize maps to limit and currentPage maps to page. For example, currentPage 2,
            // pageSize 20, foodPointId 5 and a blank search give
            // food_point_ingredients/?limit=20&page=2&food_point=5.
            var url = $"food_point_ingredients/?limit={pageSize}&page={currentPage}";

            // Zero, the default, sends no food_point filter.
            if (foodPointId != 0)
            {
                url += $"&food_point={foodPointId}";
            }

            if (!string.IsNullOrWhiteSpace(ingredientString))
            {
                // The search text is escaped, so '&' or '#' in it stay part of the value.
                url += $"&ingredient_title_icontains={System.Uri.EscapeDataString(ingredientString)}";
            }

            var response = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPointWarehouseIngredient>>>(url);
            // Callers can enumerate Results without a null check.
            response.Results ??= Enumerable.Empty<FoodPointWarehouseIngredient>();
            return response;
        }

        public async Task<CallCenterApiParent<IEnumerable<FoodPointWarehouseProduct>>> GetFoodPointWarehouseProducts(int currentPage, int pageSize, int categoryId = 0, int foodPointId = 0, string productString = null)
        {
            var url = $"food_point_warehouse_products/?limit={pageSize}&page={currentPage}";

            if (foodPointId != 0)
            {
                url += $"&food_point={foodPointId}";
            }

            // With categoryId 3 and foodPointId 5, the query gains
            // &food_point=5&product__category=3, in that order after limit and page.
            if (categoryId != 0)
            {
                url += $"&product__category={categoryId}";
            }

            // Null, empty or whitespace-only search text adds no filter.
            if (!string.IsNullOrWhiteSpace(productString))
            {
                url += $"&product_title_icontains={productString}";
            }

            var response = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPointWarehouseProduct>>>(url);
            response.Results ??= Enumerable.Empty<FoodPointWarehouseProduct>();
            return response;
        }

        public async Task<IEnumerable<FoodPointWarehouseProduct>> GetFoodPointWarehouseProductsById(int productId)
        {
            // This query filters only by product id and sends no limit or page, so the paging of
            // the reply is left to the server.
            var url = $"food_point_warehouse_products/?product={productId}";
            var response = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPointWarehouseProduct>>>(url);
            return response.Results;
        }

        public async Task<IEnumerable<FoodPoint>> GetOrganization(string key)
        {
            // Looks up organizations by activation key. The returned list can hold several matches
            // or none.
            var url = $"food_points/?activation_key={key}";
            var result = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPoint>>>(url);
            return result.Results;
        }

        public async Task<IEnumerable<FoodPoint>> GetWarehouses()
        {
            var url = "food_points/?org_type=warehouse";
            var result = await _httpClient.GetAsync<CallCenterApiParent<IEnumerable<FoodPoint>>>(url);
            return result.Results;
        }
    }
}
