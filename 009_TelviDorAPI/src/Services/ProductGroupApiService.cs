/*
 * Wraps the server's productGroup endpoints for client code. Each method builds its URL from the
 * group id and sends the request through the injected TelviDorHttpClient held in _client. Reads go
 * through the client's typed GetAsync and return its task as is. Writes serialize their DTO to a
 * UTF-8 JSON body with Newtonsoft and answer in one of two ways: some report only whether the
 * status code was 2xx, and the rest parse the response body into a Result whatever the status, so
 * a failure can carry its error details. The class keeps no state beyond the client, and no call
 * depends on another having run first.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Services
{
    public class ProductGroupApiService : IProductGroupApiService
    {
        private readonly TelviDorHttpClient _client;

        public ProductGroupApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        /// <summary>
        /// Lists the category entries of one group; for id 5 the path is productGroup/5/categories.
        /// </summary>
        public Task<IEnumerable<ProductCategoryGroupItemDto>> GetProductCategoryGroupItems(int productGroupId)
        {
            return _client.GetAsync<IEnumerable<ProductCategoryGroupItemDto>>($"productGroup/{productGroupId}/categories");
        }

        public Task<ProductGroupMenuDto> GetProductGroup(int productGroupId)
        {
            return _client.GetAsync<ProductGroupMenuDto>($"productGroup/{productGroupId}");
        }

        public async Task<List<ProductGroup>> GetProductGroups()
        {
            string url = "productGroup";

            return await _client.GetAsync<List<ProductGroup>>(url);
        }

        /// <summary>
        /// Posts the whole menu DTO to the same path that GetProductGroup reads, so reading and
        /// saving a group's menu differ only by HTTP method.
        /// </summary>
        public async Task<bool> UpdateProductGroupItems(int productGroupId, ProductGroupMenuDto productGroupMenuDto)
        {
            string url = $"productGroup/{productGroupId}";

            StringContent content = new StringContent(JsonConvert.SerializeObject(productGroupMenuDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(url, content);

            // Only the status is checked and the response body is never read, so the caller learns
            // nothing about why a save failed.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CategorizeProductGroup(int productGroupId)
        {
            string url = $"productGroup/{productGroupId}/categorize";

            // Categorizing needs no payload, so an empty string is sent, still labelled
            // application/json.
            StringContent content = new StringContent("", Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> Create(RequestProductGroupDto requestProductGroupDto)
        {
            string url = "productGroup";

            // Create posts to the bare collection path, while Update below puts to
            // productGroup/{Id}/, so the DTO's Id goes into the URL only for updates.
            StringContent content = new StringContent(JsonConvert.SerializeObject(requestProductGroupDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(url, content);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> Update(RequestProductGroupDto requestProductGroupDto)
        {
            string url = $"productGroup/{requestProductGroupDto.Id}/";

            StringContent content = new StringContent(JsonConvert.SerializeObject(requestProductGroupDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);

            return response.IsSuccessStatusCode;
        }

        public Task<IEnumerable<ProductGroupInOrderDto>> GetProductGroupInOrderDtos()
        {
            return _client.GetAsync<IEnumerable<ProductGroupInOrderDto>>("productGroup/orders");
        }

        public async Task<Result<ProductGroupMenuDto>> Initialize(int productGroupId)
        {
            string url = $"productGroup/{productGroupId}/initialize";

            StringContent content = new StringContent("", Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(url, content);

            // The body is parsed whatever the status code, so a failed request returns the
            // server's Result with its error details instead of a bare flag. An empty body
            // deserializes to null.
            Result<ProductGroupMenuDto> result = JsonConvert.DeserializeObject<Result<ProductGroupMenuDto>>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> UpdateProductGroupItem(int productGroupId, ProductGroupItemDto productGroupItemDto)
        {
            string url = $"productGroup/{productGroupId}/product";

            StringContent content = new StringContent(JsonConvert.SerializeObject(productGroupItemDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);

            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> UpdateProductCategoryGroup(int productGroupId, ProductCategoryGroupItemDto productCategoryGroupItemDto)
        {
            string url = $"productGroup/{productGroupId}/category";

            StringContent content = new StringContent(JsonConvert.SerializeObject(productCategoryGroupItemDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);

            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> UpdateProductGroupCategoryPrice(UpdateProductGroupCategoryPriceDto updateProductGroupCategoryPriceDto)
        {
            // Both ids are taken from the DTO, which is also sent whole as the body. With
            // ProductGroupId 4 and ProductGroupCategoryId 9 the path is
            // productGroup/4/category/9/update-price.
            string url = $"productGroup/{updateProductGroupCategoryPriceDto.ProductGroupId}/category/{updateProductGroupCategoryPriceDto.ProductGroupCategoryId}/update-price";

            StringContent content = new StringContent(JsonConvert.SerializeObject(updateProductGroupCategoryPriceDto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(url, content);

            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }

        public async Task<Result> DeleteProductGroup(int productGroupId)
        {
            string url = $"productGroup/{productGroupId}";
            HttpResponseMessage response = await _client.DeleteAsync(url);

            // Unlike DeleteProvider, which returns Result.Success on a 2xx without reading the
            // body, this parses the body on every status. A successful delete therefore yields
            // whatever Result the server sends, or null if the body is empty.
            Result result = JsonConvert.DeserializeObject<Result>(
                await response.Content.ReadAsStringAsync());

            return result;
        }
    }
}
