/*
 * Manages courier records on the call-center API under couriers/. It creates with a POST, updates
 * and deletes through couriers/{id}/, and syncs in bulk with a PUT to couriers/sync/. Create and
 * update deserialize the reply only on a success status, so Value is null for error responses.
 * Exceptions are caught and logged in every method, but the fallback differs: a Result with
 * Message for create and update, Result.Fail for delete, and null for sync.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;

namespace TelviDor.CallCenterAPI.Services
{
	public class CallCenterWorkerApiService : ICallCenterWorkerApiService
    {
        private readonly CallCenterHttpClient _client;
        private readonly ILogger<CallCenterWorkerApiService> _logger;

        public CallCenterWorkerApiService(CallCenterHttpClient client, ILogger<CallCenterWorkerApiService> logger)
		{
            _client = client;
            _logger = logger;
        }

        public async Task<Result<CallCenterWorkerDto>> CreateWorker(CallCenterWorkerDto workerDto)
		{
            try
            {
                var url = "couriers/";
                var content = new StringContent(JsonConvert.SerializeObject(workerDto), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(url, content);
                var resultString = await response.Content.ReadAsStringAsync();
                // Skipping deserialization on error statuses keeps an error body that does not
                // match the DTO from throwing; a failed request yields Value null with IsSuccess
                // false.
                var result = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<CallCenterWorkerDto>(resultString) : null;

                return new Result<CallCenterWorkerDto>()
                {
                    Value = result,

                    IsSuccess = response.IsSuccessStatusCode,
                };
            }
            catch (Exception exception)
            {
                var message = "Error while creating worker " + exception.Message;
                _logger.LogError(message);

                // IsSuccess is left unset here; Message holds the same text that was logged.
                return new Result<CallCenterWorkerDto>()
                {
                    Message = message,
                };
            }
        }

        public async Task<Result<CallCenterWorkerDto>> UpdateWorker(CallCenterWorkerDto workerDto)
        {
            try
            {
                // The Id of the passed DTO selects the courier, so Id 7 targets couriers/7/.
                var url = $"couriers/{workerDto.Id}/";
                var content = new StringContent(JsonConvert.SerializeObject(workerDto), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(url, content);
                var resultString = await response.Content.ReadAsStringAsync();
                var result = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<CallCenterWorkerDto>(resultString) : null;

                return new Result<CallCenterWorkerDto>()
                {
                    Value = result,

                    IsSuccess = response.IsSuccessStatusCode,
                };
            }
            catch (Exception exception)
            {
                var message = "Error while updating worker " + exception.Message;
                _logger.LogError(message);

                return new Result<CallCenterWorkerDto>()
                {
                    Message = message,
                };
            }
        }

        /// <summary>
        /// Only workerDto.Id is used to build the URL; the rest of the DTO is not sent.
        /// </summary>
        public async Task<Result> DeleteWorker(CallCenterWorkerDto workerDto)
        {
            try
            {
                var url = $"couriers/{workerDto.Id}/";
                var response = await _client.DeleteAsync(url);

                // A Result<CallCenterWorkerDto> is returned through the Result return type, with
                // only IsSuccess filled.
                return new Result<CallCenterWorkerDto>()
                {
                    IsSuccess = response.IsSuccessStatusCode
                };
            }
            catch (Exception exception)
            {
                var message = "Error while deleting worker " + exception.Message;
                _logger.LogError(message);
            }

            return Result.Fail;
        }

        /// <summary>
        /// Sends the whole list in one PUT and returns the list the server sends back, parsed
        /// regardless of the status code.
        /// </summary>
        public async Task<IEnumerable<CallCenterWorkerDto>> SyncWokrers(IEnumerable<CallCenterWorkerDto> workerDtos)
        {
            try
            {
                var url = "couriers/sync/";
                var content = new StringContent(JsonConvert.SerializeObject(workerDtos), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(url, content);
                var resultString = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<IEnumerable<CallCenterWorkerDto>>(resultString);
                return result;
            }
            catch (Exception exception)
            {
                var message = "Error while sync workers " + exception.Message;
                _logger.LogError(message);
            }

            // A failed sync is signalled by null, not by an empty sequence, so callers must check
            // for null before enumerating.
            return null;
        }
    }
}
