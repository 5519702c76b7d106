/*
 * Calls the product endpoints, adding create, update, import, status and label calls to the
 * get-and-delete operations inherited from GetAndDeleteApiService<Product>. Reads use the
 * inherited _client member's typed GetAsync. Writes use the _httpClient field kept here, sending
 * UTF-8 JSON bodies with PUT or POST and parsing the reply as Result or Result<int>. No write
 * checks the status code, so the outcome is whatever the reply body parses to, and a non-JSON body
 * throws to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;

namespace TelviDor.API.Services
{
    public class ProductApiService : GetAndDeleteApiService<Product>, IProductApiService
    {
        /// <summary>
        /// Used by every write below for PutAsync and PostAsync, while the reads go through the
        /// inherited _client instead.
        /// </summary>
        private readonly TelviDorHttpClient _httpClient;

        public ProductApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Update and create share the "product/" path and the ProductDto body; only the verb
        /// differs, PUT here and POST in CreateProduct.
        /// </summary>
        public async Task<Result> UpdateProduct(ProductDto productDTO)
        {
            string uri = "product/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(productDTO), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<Result> CreateProduct(ProductDto productDTO)
        {
            string uri = $"product/";
            var httpContent = new StringContent(JsonConvert.SerializeObject(productDTO), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        /// <summary>
        /// categoryId and labelFilter default to 0 and are still sent. For example, page 1, size
        /// 20, inSaleSearch 1 and the search "tea cup" give
        /// "?currentPage=1&amp;pageSize=20&amp;categoryId=0&amp;searchingString=tea%20cup&amp;inSaleSearch=1&amp;labelFilter=0".
        /// </summary>
        public async Task<PaginationObject<ProductViewDto>> GetProducts(int currentPage, int pageSize, int inSaleSearch, int categoryId = 0, string searchingString = null, int labelFilter = 0)
        {
            // A null searchingString is sent as empty, giving "searchingString=&"; the value
            // is URL-encoded, so spaces or "&" in the search text stay part of the value.
            string url = $"product/?currentPage={currentPage}&pageSize={pageSize}&categoryId={categoryId}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}&inSaleSearch={inSaleSearch}&labelFilter={labelFilter}";
            var result = await _client.GetAsync<PaginationObject<ProductViewDto>>(url);
            return result;
        }

        public async Task<IEnumerable<Product>> GetAllProducts()
        {
            string uri = "product/all";
            var result = await _client.GetAsync<IEnumerable<Product>>(uri);
            return result;
        }

        public async Task<GetProductDto> GetProductDto(int id)
        {
            string uri = $"product/dto/{id}";
            var result = await _client.GetAsync<GetProductDto>(uri);
            return result;
        }

        /// <summary>
        /// Requests the same "product/dto/{id}" path as GetProductDto but reads the reply as
        /// Product, so only the fields matching Product's shape are filled.
        /// </summary>
        public Task<Product> GetProduct(int id)
        {
            return _client.GetAsync<Product>($"product/dto/{id}");
        }

        public async Task<Result> CreateRecipeProduct(CreateRecipeProduct createRecipeProduct)
        {
            string uri = "product/create-recipe";
            var httpContent = new StringContent(JsonConvert.SerializeObject(createRecipeProduct), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        /// <summary>
        /// Sends every category in one JSON body and parses the reply as Result&lt;int&gt;.
        /// </summary>
        public async Task<Result<int>> ImportProducts(IEnumerable<CategoryImport> categories)
        {
            string uri = "product/import";
            var httpContent = new StringContent(JsonConvert.SerializeObject(categories), Encoding.UTF8, "application/json");
            var response = await _httpClient.PostAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result<int>>(responseContent);
            return result;
        }

        /// <summary>
        /// Returns the client's task without awaiting it, typed as a List rather than an
        /// IEnumerable.
        /// </summary>
        public Task<List<GetProductDto>> GetIsCatchWeightProducts()
        {
            string url = "product/is-catch-weight";
            var result = _client.GetAsync<List<GetProductDto>>(url);
            return result;
        }

        public async Task<IEnumerable<ProductStatusDto>> GetProductsWithStatus()
        {
            var result = await _client.GetAsync<IEnumerable<ProductStatusDto>>("product/status");
            return result;
        }

        public async Task<Result> UpdateProductsStatus(IEnumerable<UpdateProductStatusDto> updateProductStatusDtos)
        {
            string uri = "product/status";
            var httpContent = new StringContent(JsonConvert.SerializeObject(updateProductStatusDtos), Encoding.UTF8, "application/json");
            var response = await _httpClient.PutAsync(uri, httpContent);
            var responseContent = await response.Content.ReadAsStringAsync();
            // The body is read as Result<int> but returned through the Result return type, so
            // callers get no typed access to the int value.
            var result = JsonConvert.DeserializeObject<Result<int>>(responseContent);
            return result;
        }

        public async Task<IEnumerable<GetProductDto>> GetProductsHavingRecipes()
        {
            var result = await _client.GetAsync<IEnumerable<GetProductDto>>("product/has-recipes");
            return result;
        }

        public async Task<Result> UpdateProductLabels()
        {
            // Passes null as the content, so this POST builds no body, unlike the empty-string
            // bodies used elsewhere.
            var response = await _httpClient.PostAsync("product/update-labels", null);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<Result>(responseContent);
            return result;
        }

        public async Task<LabelUpdateStatusDto> GetLabelUpdateStatus()
        {
            var result = await _client.GetAsync<LabelUpdateStatusDto>("product/label-update-status");
            return result;
        }

        public async Task<IEnumerable<ProductKDSDto>> GetKDSProducts()
        {
            var result = await _client.GetAsync<IEnumerable<ProductKDSDto>>($"product/kds");
            return result;
        }

        public async Task<IEnumerable<ComboProductWithItemsDto>> GetComboProductsWithItems()
        {
            var result = await _client.GetAsync<IEnumerable<ComboProductWithItemsDto>>($"product/combo-with-items");
            return result;
        }
    }
}
