/*
 * Manages ingredients on the call-center API through the shared CallCenterHttpClient. Unlike the
 * category and product services, the DTO is sent as the bare JSON body, not wrapped, and the reply
 * is parsed straight into the DTO. Every method catches exceptions and logs them as errors.
 * Callers therefore see a Result with a Message, an empty list, or a Result without success rather
 * than an exception. Create and list use "ingredient/", while update and delete use
 * "ingredient/{id}/".
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterIngredientApiService : ICallCenterIngredientApiService
    {
        private readonly CallCenterHttpClient _client;
        private readonly ILogger<CallCenterIngredientApiService> _logger;

        public CallCenterIngredientApiService(CallCenterHttpClient client, ILogger<CallCenterIngredientApiService> logger)
        {
            _client = client;
            _logger = logger;
        }

        /// <summary>
        /// On success, Value is what the server returned, not the object passed in. On failure,
        /// Message holds either the status code or the exception text, and IsSuccess is not set.
        /// </summary>
        public async Task<Result<CallCenterIngredientDto>> CreateIngredient(CallCenterIngredientDto ingredientDto)
        {
            try
            {
                var uri = "ingredient/";
                var content = new StringContent(JsonConvert.SerializeObject(ingredientDto), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(uri, content);
                // The body is read before the status check, so a failing reply is still consumed,
                // but its text is not included in the logged message.
                var str = await response.Content.ReadAsStringAsync();
                // A non-success status is reported as a failure without deserializing the body.
                if (!response.IsSuccessStatusCode)
                {
                    var statusMessage = $"Error while creating ingredient {response.StatusCode}";
                    _logger.LogError(statusMessage);
                    return new Result<CallCenterIngredientDto> { Message = statusMessage };
                }
                var ingridientResponse = JsonConvert.DeserializeObject<CallCenterIngredientDto>(str);
                return new Result<CallCenterIngredientDto>
                {
                    Value = ingridientResponse,
                    IsSuccess = true,
                };
            }
            catch (Exception ex)
            {
                var errorMessage = $"Error while creating ingredient {ex.Message}";
                _logger.LogError(errorMessage);
                return new Result<CallCenterIngredientDto>
                {
                    Message = errorMessage
                };
            }

        }

        /// <summary>
        /// The result's IsSuccess mirrors the HTTP status. A thrown exception is logged and falls
        /// through to a new Result with nothing set. With id 12 the DELETE goes to
        /// "ingredient/12/".
        /// </summary>
        public async Task<Result> DeleteIngredient(int id)
        {
            try
            {
                var uri = $"ingredient/{id}/";
                var response = await _client.DeleteAsync(uri);
                return new Result<CallCenterIngredientDto>
                {
                    IsSuccess = response.IsSuccessStatusCode
                };
            }
            catch (Exception ex)
            {
                var errorMessage = $"Error while deleting ingredient {ex.Message}";
                _logger.LogError(errorMessage); 
            }
            return new Result();
        }

        /// <summary>
        /// Reads the Results list from the envelope. Because GetAsync throws on a non-2xx status,
        /// both HTTP errors and parse errors end in the catch, and on any exception the caller
        /// receives an empty sequence rather than null.
        /// </summary>
        public async Task<IEnumerable<CallCenterIngredientListDto>> GetCallCenterIngredientsList()
        {
            try
            {
                var uri = "ingredient/";
                var response = await _client.GetAsync<CallCenterApiParent<IEnumerable<CallCenterIngredientListDto>>>(uri);
                return response.Results;
            }
            catch (Exception ex)
            {
                var errorMessage = $"Error while get ingredient response {ex.Message}";
                _logger.LogError(errorMessage);
            }
            return Enumerable.Empty<CallCenterIngredientListDto>();
        }

        /// <summary>
        /// Same contract as CreateIngredient: a non-success status is reported as a failure.
        /// </summary>
        public async Task<Result<CallCenterIngredientDto>> UpdateIngredient(CallCenterIngredientDto ingredientDto)
        {
            try
            {
                // The id goes into the path, so an ingredient with Id 0 is sent to
                // "ingredient/0/".
                var uri = $"ingredient/{ingredientDto.Id}/";
                var content = new StringContent(JsonConvert.SerializeObject(ingredientDto), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(uri, content);
                var str = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    var statusMessage = $"Error while updating ingredient {response.StatusCode}";
                    _logger.LogError(statusMessage);
                    return new Result<CallCenterIngredientDto> { Message = statusMessage };
                }
                var ingridientResponse = JsonConvert.DeserializeObject<CallCenterIngredientDto>(str);
                return new Result<CallCenterIngredientDto>
                {
                    Value = ingridientResponse,
                    IsSuccess = true,
                };
            }
            catch (Exception ex)
            {
                // Unlike the status branch above, this message carries the exception text, not a
                // status code.
                var errorMessage = $"Error while updating ingredient {ex.Message}";
                _logger.LogError(errorMessage);
                return new Result<CallCenterIngredientDto>() { Message = errorMessage };
            }
        }
    }
}
