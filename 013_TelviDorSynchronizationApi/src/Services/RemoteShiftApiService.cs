/*
 * Sends a shift to the remote service as a JSON POST and turns the outcome into a Result instead
 * of throwing. The overload that takes a worker shift throws when called.
 */
using TelviDor.Shared.Responses;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.Synchronization.Api.Services
{
    public class RemoteShiftApiService : IRemoteShiftApiService
    {
        private readonly SynchronizationHttpClient _client;
        public RemoteShiftApiService(SynchronizationHttpClient client)
        {
            _client = client;
        }
        /// <summary>
        /// The caller gets a fail result with no detail, so it cannot tell a rejected status from a
        /// network or parse error.
        /// </summary>
        public async Task<Result<ShiftSync>> CreateOrUpdateShift(ShiftSync shiftSync)
        {
            try
            { 
                var url = $"shift/";               
                string body = JsonConvert.SerializeObject(shiftSync);
                // A non-success status code fails the call. An exception from sending, reading
                // or parsing also leads to CreateFail.
                var result = await _client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
                if (!result.IsSuccessStatusCode)
                    return Result<ShiftSync>.CreateFail();
                // A reply body that is not valid JSON throws here and ends in CreateFail. On
                // success the result wraps the shiftSync passed in, not the server's reply.
                JsonConvert.DeserializeObject(await result.Content.ReadAsStringAsync());
                return Result<ShiftSync>.CreateSuccess(shiftSync);

            }

            catch (Exception)
            {
                return Result<ShiftSync>.CreateFail();
            }

        }

        public Task<Result<WorkerShiftSync>> CreateOrUpdateShift(WorkerShiftSync shiftSync)
        {
            throw new NotImplementedException();
        }
    }
}
