/*
 * Shared base for entity clients. It holds the HTTP client and a BaseUrl route prefix, and builds
 * delete-by-id and paged-search requests from them.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Entities.DTO;
using System;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public abstract class GetAndDeleteApiService<TModel> : IGetAndDeleteApiService<TModel> where TModel : BaseEntity
    {
        protected readonly TelviDorHttpClient _client;

        public string BaseUrl { get; set; }

        public GetAndDeleteApiService(TelviDorHttpClient httpClient)
        {
            _client = httpClient;
            // The default route is the entity's type name. Derived constructors run after this and
            // may overwrite it, as CategoryApiService does with "category".
            BaseUrl = typeof(TModel).Name;
        }

        public virtual async Task<bool> Delete(TModel model)
        {
            // Only model.Id is read, so model must not be null. Id 5 under "deliver" gives
            // "deliver/5/".
            var url = $"{BaseUrl}/{model.Id}/";

            var res = await _client.DeleteAsync(url);

            return res.IsSuccessStatusCode;
        }

        public virtual async Task<PaginationObject<TModel>> Get(int currentPage, int pageSize, string searchingString)
        {
            // searchingString is escaped before it is inserted into the query;
            // a null value becomes an empty string.
            var url = $"{BaseUrl}/?currentPage={currentPage}&pageSize={pageSize}&searchingString={Uri.EscapeDataString(searchingString ?? string.Empty)}";

            return await _client.GetAsync<PaginationObject<TModel>>(url);
        }
    }
}
