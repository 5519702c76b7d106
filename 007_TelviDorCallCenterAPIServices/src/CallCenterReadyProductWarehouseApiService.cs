/*
 * Sends a food point's warehouse changes to the call-center HTTP API through the shared
 * CallCenterHttpClient. It sends one DELETE for a single product and two POSTs that carry lists of
 * product or ingredient counts. Before the two POST methods serialize a list as JSON, they stamp
 * every item with the Key read once in the constructor from IRegEditValueProvider. Each method
 * turns the HTTP status into IsSuccess. It also catches any exception, logs it and returns a
 * fallback result instead of throwing, so callers must inspect the returned Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using Microsoft.Extensions.Logging;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterReadyProductWarehouseApiService : ICallCenterReadyProductWarehouseApiService
    {
        private readonly CallCenterHttpClient _client;
        private readonly ILogger<CallCenterReadyProductWarehouseApiService> _logger;
        /// <summary>
        /// Read once at construction and never reassigned; it is copied into ActivationKey of every
        /// DTO sent by the two count methods.
        /// </summary>
        public string Key { get; }
        public CallCenterReadyProductWarehouseApiService(CallCenterHttpClient client, ILogger<CallCenterReadyProductWarehouseApiService> logger, IRegEditValueProvider regEditValueProvider)
        {
            _client = client;
            _logger = logger;
            Key = regEditValueProvider.GetUniqueClientKeyValue();
        }

        /// <summary>
        /// Удалит товары или ингридиенты со склада, основываяь на данных из Call Center.
        /// </summary>
        /// <param name="productId">идентификатор Product</param>
        /// <param name="foodPointKey">Идентификатор точки</param>
        /// <returns>Результат запроса</returns>
        public async Task<Result> DeleteReadyProductInWarehouse(int productId, string foodPointKey)

        {
            try
            {
                // The product id and food point key go into the query string exactly as given, so
                // productId 5 and key "x" give product_id=5&a_key=x.
                var url = $"food_point_warehouse_products/1/?product_id={productId}&a_key={foodPointKey}";
                var response = await _client.DeleteAsync(url);
                return new Result()
                {
                    IsSuccess = response.IsSuccessStatusCode
                };
            }
            catch (Exception exception)
            {
                var message = "Error while deleting ready product in warehouse " + exception.Message;
                _logger.LogError(message);
            }

            // Reached only when the request threw; the caller gets a fresh Result with no fields
            // set here.
            return new Result();
        }

        /// <summary>
        /// Обновит предгоовообразные блюда на складе
        /// </summary>
        /// <param name="warehouseProductCounts">Лист счетч</param>
        /// <returns>Результат запроса</returns>
        public async Task<Result<int>> ChangeReadyProductWarehouseCount(IEnumerable<WarehouseProductCountDto> warehouseProductCounts)
        {
            try
            {
                // An empty list returns early without sending a request and without the ErrorCode
                // used on the exception path.
                if (warehouseProductCounts.Count() == 0)
                {
                    return new Result<int>();
                }

                // The sequence is materialized so the loop stamps the same objects that are
                // serialized below; a lazily projected sequence could yield new objects on the
                // second pass, and those would lack ActivationKey.
                warehouseProductCounts = warehouseProductCounts.ToList();
                foreach (WarehouseProductCountDto warehouseProductCountDto in warehouseProductCounts)
                {
                    warehouseProductCountDto.ActivationKey = Key;
                }
                var url = "change_food_point_warehouse_product/";
                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(warehouseProductCounts), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(url, content);
                // IsSuccess follows the HTTP status the server returns;
                // only thrown exceptions reach the error code.
                return new Result<int>()
                {
                    IsSuccess = response.IsSuccessStatusCode
                };
            }
            catch (Exception exception)
            {
                _logger.LogError("Error while ChangeWarehouseProductsCount {0}", exception.Message);
            }

            // The ErrorCode lets callers tell a thrown request apart from a non-success status,
            // which returns above without an ErrorCode.
            return new Result<int>()
            {
                ErrorCode = Constants.ErrorWhileReqeustToChangeWarehouseCount
            };
        }

        /// <summary>
        /// Mirrors ChangeReadyProductWarehouseCount for ingredient counts and posts to its own
        /// endpoint. Empty input and completed requests return Result&lt;int&gt; instances through
        /// the Result return type. An exception yields a plain Result with no error code.
        /// </summary>
        public async Task<Result> ChnageIngredientWarehouseCount(IEnumerable<WarehouseIngredientCountDto> warehouseProductCounts)
        {
            try
            {
                if (warehouseProductCounts.Count() == 0)
                {
                    return new Result<int>();
                }

                // As above, the list is materialized before stamping so the serialized items carry
                // the key.
                warehouseProductCounts = warehouseProductCounts.ToList();
                foreach (WarehouseIngredientCountDto productCountDto in warehouseProductCounts)
                {
                    productCountDto.ActivationKey = Key;
                }
                var url = "change_food_point_ingridient/";
                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(warehouseProductCounts), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(url, content);
                // As with products, success follows the HTTP status.
                return new Result<int>()
                {
                    IsSuccess = response.IsSuccessStatusCode
                };
            }
            catch (Exception exception)
            {
                _logger.LogError("Error while ChangeWarehouseProductsCount {0}", exception.Message);
            }

            return new Result();
        }
    }



}
