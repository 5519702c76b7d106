/*
 * Wraps the server's warehouse and ready-product-warehouse routes over the shared
 * TelviDorHttpClient. Reads build query strings, escaping only the free-text search values, and
 * let the typed GetAsync deserialize the reply. Writes serialize their argument to UTF-8 JSON and
 * reduce the reply to a bool. Some writes accept only status 200, others any 2xx. The accept and
 * return batches instead parse the reply body into a Result, falling back to a default-constructed
 * one.
 */
namespace TelviDor.API.Services
{
    using TelviDor.API.Interfaces;
    using TelviDor.Domain.Entities.DTO;
    using TelviDor.Shared.DTO;
    using TelviDor.Shared.DTO.Warehouse;
    using TelviDor.Shared.Enumerations;
    using TelviDor.Shared.Models;
    using TelviDor.Shared.Responses;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Request = TelviDor.Shared.Request;

    public class WarehouseApiService : IWarehouseApiService
    {
        private readonly TelviDorHttpClient _client;

        public WarehouseApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
        }

        public async Task<PaginationObject<ReadyProductWarehouseDto>> GetReadyProductWarehouse(int currentPage, int pageSize, int categoryId = 0, string productString = null, string sortOrder = null, bool ignorePagination = false)
        {
            // A null productString becomes an empty value and the text is percent-escaped, so "red
            // tea" is sent as red%20tea. sortOrder goes in unescaped. The bool renders as True or
            // False, and a zero categoryId is still sent as 0 rather than omitted.
            var uri = $"ready-product-warehouse/?currentPage={currentPage}&pageSize={pageSize}&categoryId={categoryId}&productString={System.Uri.EscapeDataString(productString ?? string.Empty)}&sortOrder={sortOrder}&ignorePagination={ignorePagination}";
            return await _client.GetAsync<PaginationObject<ReadyProductWarehouseDto>>(uri);
        }

        public async Task<bool> ChangeReadyProudctWarehouseRemainder(Domain.Entities.ReadyProductWarehouse readyProductWarehouse)
        {
            var uri = $"ready-product-warehouse/change-remainder";
            var content = new StringContent(JsonConvert.SerializeObject(readyProductWarehouse), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, content);
            // Only status 200 counts as success; a 201 or 204 reply would return false.
            return response.StatusCode == HttpStatusCode.OK;
        }

        public async Task<Result<IEnumerable<AcceptedReadyProduct>>> AcceptReadyProducts(IEnumerable<AcceptedReadyProduct> acceptedReadyProducts)
        {
            var uri = $"ready-product-warehouse/accept-ready-products";
            var content = new StringContent(JsonConvert.SerializeObject(acceptedReadyProducts), System.Text.Encoding.UTF8, "application/json");
            var respone = await _client.PostAsync(uri, content);

            // The status code is not checked: whatever body comes back, including an error reply,
            // is parsed as a Result. A body that cannot be parsed yields a default-constructed
            // Result instead of an exception.
            try
            {
                return JsonConvert.DeserializeObject<Result<IEnumerable<AcceptedReadyProduct>>>(await respone.Content.ReadAsStringAsync());
            }
            catch (System.Exception)
            {
                return new Result<IEnumerable<AcceptedReadyProduct>>();
            }
        }

        public async Task<Result<int>> ReturnReadyProducts(IEnumerable<ReturnReadyProduct> returnReadyProducts)
        {
            var uri = $"ready-product-warehouse/return-ready-products";
            var content = new StringContent(JsonConvert.SerializeObject(returnReadyProducts), System.Text.Encoding.UTF8, "application/json");
            // Same pattern as AcceptReadyProducts, but sent with PUT, and the parsed Result
            // carries a single int.
            var respone = await _client.PutAsync(uri, content);

            try
            {
                return JsonConvert.DeserializeObject<Result<int>>(await respone.Content.ReadAsStringAsync());
            }
            catch (System.Exception)
            {
                return new Result<int>();
            }
        }

        /// <summary>
        /// Posts the entities as a bare JSON array to the same route as the request-typed overload
        /// below. This overload is not part of IWarehouseApiService. CreateOrUpdateReadyProduct
        /// does not reach it either, because it passes a request object.
        /// </summary>
        public async Task<bool> CreateOrUpdateReadyProducts(IEnumerable<Domain.Entities.ReadyProductWarehouse> readyProductWarehouses)
        {
            var uri = $"ready-product-warehouse/";
            var content = new StringContent(JsonConvert.SerializeObject(readyProductWarehouses), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, content);
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// One product through the batch route; the server takes the worker from the request
        /// header.
        /// </summary>
        public Task<bool> CreateOrUpdateReadyProduct(Domain.Entities.ReadyProductWarehouse readyProductWarehouse)
        {
            // Passing a request object makes overload resolution pick the request-typed
            // CreateOrUpdateReadyProducts, so the body has the request's shape with a one-element
            // ReadyProductWarehouses array.
            return CreateOrUpdateReadyProducts(new Request.CreateReadyProductFromIngredientRequest { ReadyProductWarehouses = new[] { readyProductWarehouse } });
        }

        public async Task<bool> DeleteReadyProductFromWarehouse(Request.RemoveReadyProductFromWarehouseRequest request)
        {
            // Both ids travel in the path and no body is sent; ProductId 7 with WorkerId 3 gives
            // ready-product-warehouse/7/3. Only status 200 counts as success.
            var uri = $"ready-product-warehouse/{request.ProductId}/{request.WorkerId}";
            var response = await _client.DeleteAsync(uri);
            return response.StatusCode == HttpStatusCode.OK;
        }

        public async Task<bool> CreateOrUpdateReadyProducts(Request.CreateReadyProductFromIngredientRequest request)
        {
            var uri = $"ready-product-warehouse/";
            // Serializes the whole request, so the entities sit under the request's property names
            // instead of forming the bare array that the entity overload sends.
            var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, content);
            return response.StatusCode == HttpStatusCode.OK;
        }

        public async Task<bool> ChangeWarehouseIsActiveState(WarehouseStateDto warehouseStateDto)
        {
            // Sent with PUT to the is-active sub-route; only a 200 reply counts as success.
            var uri = $"ready-product-warehouse/is-active";
            var content = new StringContent(JsonConvert.SerializeObject(warehouseStateDto), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, content);
            return response.StatusCode == HttpStatusCode.OK;
        }
        public async Task<IEnumerable<IngredienWarehouseCountDto>> GetWarehouseCurrentRemainder()
        {
            // Reads from the warehouse route rather than ready-product-warehouse, and the typed
            // GetAsync returns the deserialized list directly.
            var uri = $"warehouse/current-remainder";
            return await _client.GetAsync<IEnumerable<IngredienWarehouseCountDto>>(uri);
        }

        public async Task<PaginationObject<UnionedWarehousesDto>> GetUnionedWarehouses(int currentPage, int pageSize, WarehouseType warehouseType, string searchingString = null, bool skipPagination = false)
        {
            // The stock of every warehouse (the action GetIngredientWarehouses calls); it has no
            // filter by warehouse type, so warehouseType is not sent.
            var uri = $"warehouse/ingredient/?currentPage={currentPage}&pageSize={pageSize}&searchingString={System.Uri.EscapeDataString(searchingString ?? string.Empty)}&skipPagination={skipPagination}";
            return await _client.GetAsync<PaginationObject<UnionedWarehousesDto>>(uri);
        }

        public async Task<bool> CreateSemiProducts(SemiProductCreationDto semiProductCreationDto)
        {
            var uri = $"warehouse/semi-product-creation";
            var content = new StringContent(JsonConvert.SerializeObject(semiProductCreationDto), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, content);
            // Any 2xx status counts as success here, unlike the 200-only ready-product writes.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CancelSemiProductsCreation(SemiProductDeleteRequest semiProductDeleteRequest)
        {
            // The creation id goes in the path and the worker id in the query, so creation 12 with
            // worker 5 gives warehouse/semi-product-creation/cancel/12/?workerId=5. The PUT below
            // carries no body.
            var uri = $"warehouse/semi-product-creation/cancel/{semiProductDeleteRequest.SemiProductCreationId}/?workerId={semiProductDeleteRequest.WorkerId}";
            var response = await _client.PutAsync(uri,null);
            return response.IsSuccessStatusCode;
        }

        public async Task<PaginationObject<SemiProductCreationDto>> GetSemiProductCreations(System.DateTime from, System.DateTime to, int currentPage, int pageSize, string searchingString)
        {
            // The quoted slashes in the format are literal, so the current culture's date
            // separator cannot replace them. Each date is sent as year/month/day with two-digit
            // month and day, and the time of day is dropped.
            var uri = $"warehouse/semi-product-creation/?from={from:yyyy'/'MM'/'dd}&to={to:yyyy'/'MM'/'dd}&currentPage={currentPage}&pageSize={pageSize}&searchingString={System.Uri.EscapeDataString(searchingString ?? string.Empty)}";
            return await _client.GetAsync<PaginationObject<SemiProductCreationDto>>(uri);
        }
    }
}
