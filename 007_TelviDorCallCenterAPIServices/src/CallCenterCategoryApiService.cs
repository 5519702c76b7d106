/*
 * Manages menu categories on the call-center API. Create and update send the DTO wrapped as
 * {"category": ...} and read the body only on a 2xx status; Value and IsSuccess are set only then,
 * and a non-2xx status returns an empty Result. Delete reports the status as a bool. Loading goes
 * through CallCenterHttpClient.GetAsync, which throws on a non-2xx status. None of these methods
 * catch exceptions, so network and JSON errors reach the caller.
 */
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Services
{
    public class CallCenterCategoryApiService : ICallCenterCategoryApiService
    {
        private readonly CallCenterHttpClient _client;

        public CallCenterCategoryApiService(CallCenterHttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// The created category is read from the Results member of a CallCenterApiParent envelope.
        /// UpdateCategory instead reads Result from a ModelForServerRoot envelope, so changing
        /// either envelope type changes which JSON property supplies the value.
        /// </summary>
        public async Task<Result<CallCenterCategoryDto>> CreateCategory(CallCenterCategoryDto category)
        {
            var uri = "categories/";
            var content = new StringContent(JsonConvert.SerializeObject(new { category = category }), Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(uri, content);
            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<CallCenterApiParent<CallCenterCategoryDto>>(str);

                return new Result<CallCenterCategoryDto>()
                {
                    Value = result.Results,
                    IsSuccess = true
                };
            }
            return new Result<CallCenterCategoryDto>();
        }

        public async Task<bool> DeleteCategory(int categoryid)
        {
            // With categoryid 7 the request goes to "categories/7/".
            var uri = string.Format("categories/{0}/", categoryid);
            var response = await _client.DeleteAsync(uri);
            return response.IsSuccessStatusCode;
        }

        public async Task<IEnumerable<CallCenterCategory>> LoadCategories()
        {
            // Categories are fetched from a different path than the one that create, update and
            // delete use. The list comes from the Result member of the envelope, not from
            // Task.Result, since the call is awaited first.
            var uri = "desktop_categories/";
            return (await _client.GetAsync<ModelForServerRoot<IEnumerable<CallCenterCategory>>>(uri)).Result;
        }

        public async Task<Result<CallCenterCategoryDto>> UpdateCategory(CallCenterCategoryDto category)
        {
            var uri = string.Format("categories/{0}/", category.Id);
            var content = new StringContent(JsonConvert.SerializeObject(new { category = category }), Encoding.UTF8, "application/json");
            var response = await _client.PutAsync(uri, content);
            if (response.IsSuccessStatusCode)
            {
                var str = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<ModelForServerRoot<CallCenterCategoryDto>>(str);

                return new Result<CallCenterCategoryDto>()
                {
                    Value = result.Result,
                    IsSuccess = true
                };
            }
            return new Result<CallCenterCategoryDto>();
        }
    }
}
