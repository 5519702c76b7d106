/*
 * Wraps the category endpoints of the HTTP API. The paged search and delete come from the base
 * class under the "category" path, while the methods here build their own fixed URLs. Create and
 * update send a ProductMultiCategory as JSON and read a Result<ProductCategory> from the response
 * body whatever the status. The food-point and printer updates report only whether the status was
 * 2xx. The read methods pass their URL to the client's typed GetAsync.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class CategoryApiService : GetAndDeleteApiService<ProductCategory>, ICategoryApiService
    {
        public CategoryApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
            // Replaces the "ProductCategory" default set by the base constructor, so the inherited
            // Get and Delete hit "category/". The base constructor runs first, so this assignment
            // wins.
            BaseUrl = "category";
        }

        public async Task<Result<ProductCategory>> UpdateCategory(ProductMultiCategory productMultiCategory)
        {
            var url = "category/";

            var content = new StringContent(
                JsonConvert.SerializeObject(productMultiCategory),
                Encoding.UTF8,
                "application/json");

            // This is the same route as CreateCategory, and PUT rather than POST marks it as an
            // update. The body is parsed even on a failed status, so the server's Result carries
            // the outcome.
            var res = await _client.PutAsync(url, content);

            return JsonConvert.DeserializeObject<Result<ProductCategory>>(await res.Content.ReadAsStringAsync());
        }

        public async Task<Result<ProductCategory>> CreateCategory(ProductMultiCategory productMultiCategory)
        {
            var url = "category/";

            var content = new StringContent(
                JsonConvert.SerializeObject(productMultiCategory),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PostAsync(url, content);

            return JsonConvert.DeserializeObject<Result<ProductCategory>>(await res.Content.ReadAsStringAsync());
        }

        public async Task<DesktopMenu> GetDesktopMenu()
        {
            var url = "category/desktop";

            return await _client.GetAsync<DesktopMenu>(url);
        }

        public async Task<DesktopMenu> GetCategoriesByProductGroupId(int productGroupId)
        {
            var url = $"category/by-product-group/{productGroupId}";

            return await _client.GetAsync<DesktopMenu>(url);
        }

        /// <summary>
        /// bool values interpolate as "True"/"False", so (true, false) yields
        /// "category/ingredient/?ingredient=True&amp;includeProducts=False".
        /// </summary>
        public async Task<List<ProductCategory>> GetCategoriesByIngredient(bool isIngredient, bool includeProducts = false)
        {
            var url = $"category/ingredient/?ingredient={isIngredient}&includeProducts={includeProducts}";
            return await _client.GetAsync<List<ProductCategory>>(url);
        }

        public async Task<bool> UpdateFoodPointCategory(ProductCategory productCategory)
        {
            var url = "category/food-point";

            var content = new StringContent(
                JsonConvert.SerializeObject(productCategory),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PutAsync(url, content);

            // Only the status is read and any response body is ignored, so any 2xx counts as
            // success.
            return res.IsSuccessStatusCode;
        }

        public async Task<bool> SetPrinterSettingToCategories(CategoryPrinter categoryPrinter)
        {
            var url = "category/set-category-printer";

            var content = new StringContent(
                JsonConvert.SerializeObject(categoryPrinter),
                Encoding.UTF8,
                "application/json");

            var res = await _client.PutAsync(url, content);

            return res.IsSuccessStatusCode;
        }

        public async Task<List<ProductCategory>> GetAllCategories(bool includeProducts = false)
        {
            var url = $"category/all/?includeProducts={includeProducts}";

            return await _client.GetAsync<List<ProductCategory>>(url);
        }
    }
}
