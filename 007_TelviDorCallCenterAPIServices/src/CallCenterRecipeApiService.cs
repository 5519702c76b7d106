/*
 * Wraps recipe calls to the call-center API: POST to recipes/ to create, PUT and DELETE on
 * recipes/{id}/, and GET on recipes/ for the list. Bodies are read and written as JSON with
 * Newtonsoft.Json. Every method catches exceptions, logs the message and returns a fallback
 * instead of throwing. Create and update return a Result carrying the message, delete returns a
 * default Result, and the list returns an empty sequence.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http;

namespace TelviDor.CallCenterAPI.Services
{
	public class CallCenterRecipeApiService : ICallCenterRecipeApiService
    {
        private readonly CallCenterHttpClient _client;
		private readonly ILogger<CallCenterRecipeApiService> _logger;

		public CallCenterRecipeApiService(CallCenterHttpClient client, ILogger<CallCenterRecipeApiService> logger)
		{
            _client = client;
			_logger = logger;
        }

        /// <summary>
        /// Value holds whatever recipe the server returns in its body, not the object passed in.
        /// </summary>
        public async Task<Result<CallCenterRecipeDto>> CreateRecipe(CallCenterRecipeDto recipeResponse)
		{
            try
            {
                var url = "recipes/";
                var content = new StringContent(JsonConvert.SerializeObject(recipeResponse), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(url, content);
                var resultString = await response.Content.ReadAsStringAsync();
                // The body is deserialized whatever the status code; the status code decides
                // whether the result is marked successful.
                var result = JsonConvert.DeserializeObject<CallCenterRecipeDto>(resultString);

                return new Result<CallCenterRecipeDto>()
                {
                    Value = result,

                    IsSuccess = response.IsSuccessStatusCode,
                };
            }
            catch (Exception exception)
            {
                // The message, prefixed with the operation, is both logged and placed in
                // Result.Message; IsSuccess is not set here.
                var message = "Error while creating recipe " + exception.Message;
                _logger.LogError(message);

                return new Result<CallCenterRecipeDto>()
                {
                    Message = message,
                };
            }
        }

        public async Task<Result<CallCenterRecipeDto>> UpdateRecipe(CallCenterRecipeDto recipeResponse)
        {
            try
            {
                // The recipe's Id selects the resource, so Id 42 gives recipes/42/, and the PUT
                // sends the whole serialized DTO.
                var url = $"recipes/{recipeResponse.Id}/";
                var content = new StringContent(JsonConvert.SerializeObject(recipeResponse), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(url, content);
                var resultString = await response.Content.ReadAsStringAsync();
                // As in CreateRecipe, the body is parsed even for error statuses, so an error body
                // that is not valid JSON throws and lands in the catch.
                var result = JsonConvert.DeserializeObject<CallCenterRecipeDto>(resultString);

                return new Result<CallCenterRecipeDto>()
                {
                    Value = result,

                    IsSuccess = response.IsSuccessStatusCode,
                };
            }
            catch (Exception exception)
            {
                var message = "Error while updating recipe " + exception.Message;
                _logger.LogError(message);

                return new Result<CallCenterRecipeDto>()
                {
                    Message = message,
                };
            }
        }

        public async Task<Result> DeleteRecipe(int id)
        {
            try
            {
                var url = $"recipes/{id}/";
                var response = await _client.DeleteAsync(url);

                // For deletes the HTTP status decides success, as for create and update.
                return new Result()
                {
                    IsSuccess = response.IsSuccessStatusCode
                };
            }
            catch (Exception exception)
            {
                var message = "Error while deleting ingredient " + exception.Message;
                _logger.LogError(message);
            }

            // Reached only after an exception; the failure is logged but, unlike create and
            // update, not passed back in Message.
            return new Result();
        }

        public async Task<IEnumerable<CallCenterRecipeDto>> GetCallCenterRecipesList()
		{
            try
            {
                var url = "recipes/";
                // The JSON is read as a CallCenterApiParent wrapper, and only its Results
                // collection is returned.
                var response = await _client.GetAsync<CallCenterApiParent<IEnumerable<CallCenterRecipeDto>>>(url);
                return response.Results;
            }
            catch (Exception exception)
            {
                var message = "Error while get recipe response " + exception.Message;
                _logger.LogError(message);
            }

            // An empty sequence rather than null comes back on error, so a failed fetch looks the
            // same as an empty recipe list.
            return Enumerable.Empty<CallCenterRecipeDto>();
        }

       
    }
}
